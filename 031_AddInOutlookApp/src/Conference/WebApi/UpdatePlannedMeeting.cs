/*
 * Posts an update request for a planned meeting as JSON and returns the reply whatever its Result;
 * MeetingService.UpdatePlannedMeeting turns error results into exceptions. Any exception here,
 * including a non-2xx status from EnsureSuccessStatusCode, is logged with the URL, triggers
 * ReInitialize and yields null. UpdateMeetingAsync reports that null as false.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using AddinOutlookApp;

using static CALBEREL.ClientSDK.Model.MeetingPlanningService;

using Newtonsoft.Json;

namespace AddInOutlookApp.Conference.WebApi
{
    internal class UpdatePlannedMeeting
    {
        private const string LogPrefix = nameof(UpdatePlannedMeeting);
        private readonly MeetingService m_meetingService;

        public UpdatePlannedMeeting(MeetingService a_meetingService)
        {
            m_meetingService = a_meetingService;
        }

        public async Task<UpdatePlannedMeetingReply> Execute(UpdatePlannedMeetingRequest a_updatePlannedMeetingRequest)
        {
            // Stays empty until the URL is built, so a failure while reading BaseUri logs an empty
            // URL.
            var l_authUrl = "";
            try
            {
                var l_baseUrl = m_meetingService.BaseUri().ToString();

                l_authUrl = l_baseUrl + (l_baseUrl.EndsWith("/") ? "" : "/") + "api/v10/MeetingPlanning/UpdatePlannedMeeting";

                var l_jsonContent = JsonConvert.SerializeObject(a_updatePlannedMeetingRequest);

                var l_content = new StringContent(l_jsonContent, Encoding.UTF8, "application/json");

                HttpResponseMessage l_response = await m_meetingService.GetClient().PostAsync(l_authUrl, l_content);

                (UpdatePlannedMeetingReply l_updatePlannedMeetingReply, long l_bodySize) = await MeetingService.GetResponse<UpdatePlannedMeetingReply>(l_response.EnsureSuccessStatusCode());

                return l_updatePlannedMeetingReply;
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR(string.Format("{0}.{1} {2} URL: {3}", LogPrefix, nameof(Execute), e, l_authUrl));
                // Later requests use the rebuilt client; this request is not retried.
                await m_meetingService.ReInitialize();
            }

            return null;
        }
    }
}
