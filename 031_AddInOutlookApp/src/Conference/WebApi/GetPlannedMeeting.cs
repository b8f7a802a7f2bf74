/*
 * Posts the caller's GetPlannedMeetingRequest to the meeting-planning web API through
 * MeetingService's shared client and returns the deserialised reply without checking its result
 * code. Exceptions, including non-success HTTP statuses, are logged with the URL, cause
 * MeetingService to reinitialise, and yield null.
 */
using static CALBEREL.ClientSDK.Model.MeetingPlanningService;
using AddinOutlookApp;

using System;
using System.Threading.Tasks;

namespace AddInOutlookApp.Conference.WebApi
{
    internal class GetPlannedMeeting
    {
        private const string LogPrefix = "GetPlannedMeeting";
        private readonly MeetingService m_meetingService;

        public GetPlannedMeeting(MeetingService a_meetingService)
        {
            m_meetingService = a_meetingService;
        }

        public async Task<GetPlannedMeetingReply> Execute(GetPlannedMeetingRequest a_getPlannedMeetingRequest)
        {
            string authUrl = "";

            try
            {
                string baseUrl = m_meetingService.BaseUri().ToString();
                authUrl = baseUrl + (!baseUrl.EndsWith("/") ? "/" : "") + "api/v10/MeetingPlanning/GetPlannedMeeting";

                // The caller's request is serialised exactly as given. This method fills in no
                // fields.
                var jsonData = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(a_getPlannedMeetingRequest), System.Text.Encoding.UTF8, "application/json");
                var response = await m_meetingService.GetClient().PostAsync(authUrl, jsonData);

                // A non-2xx status throws here and ends in the catch below.
                var (getPlannedMeetingReply, _) = await MeetingService.GetResponse<GetPlannedMeetingReply>(response.EnsureSuccessStatusCode());

                return getPlannedMeetingReply;
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.Execute {ex} URL: {authUrl}");
                await m_meetingService.ReInitialize();
            }

            // Null here always means an exception occurred.
            return null;
        }
    }
}
