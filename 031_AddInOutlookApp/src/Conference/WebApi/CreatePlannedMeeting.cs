/*
 * Posts a default CreatePlannedMeetingRequest to the meeting-planning web API through
 * MeetingService's shared client and returns the deserialised reply. The reply's result code is
 * not checked here. Any exception is logged with the URL and triggers MeetingService
 * reinitialisation, and null is returned instead.
 */
using static CALBEREL.ClientSDK.Model.MeetingPlanningService;
using AddinOutlookApp;

using System;
using System.Threading.Tasks;

namespace AddInOutlookApp.Conference.WebApi
{
    internal class CreatePlannedMeeting
    {
        private const string LogPrefix = "CreatePlannedMeeting";
        private readonly MeetingService m_meetingService;

        public CreatePlannedMeeting(MeetingService a_meetingService)
        {
            m_meetingService = a_meetingService;
        }

        public async Task<CreatePlannedMeetingReply> Execute()
        {
            // Holds the endpoint for the error log. It stays empty if building the URL itself
            // failed.
            string authUrl = "";

            try
            {
                string baseUrl = m_meetingService.BaseUri().ToString();
                authUrl = baseUrl + (!baseUrl.EndsWith("/") ? "/" : "") + "api/v10/MeetingPlanning/CreatePlannedMeeting";

                // The request body is a default-constructed request with no fields set by this
                // method.
                var jsonData = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new CreatePlannedMeetingRequest()), System.Text.Encoding.UTF8, "application/json");
                var response = await m_meetingService.GetClient().PostAsync(authUrl, jsonData);

                var (getPlannedMeetingReply, _) = await MeetingService.GetResponse<CreatePlannedMeetingReply>(response.EnsureSuccessStatusCode());

                return getPlannedMeetingReply;
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.Execute {ex} URL: {authUrl}");
                await m_meetingService.ReInitialize();
            }

            // Reached only after an exception, so null means the call failed, never that a reply
            // came back empty.
            return null;
        }
    }
}
