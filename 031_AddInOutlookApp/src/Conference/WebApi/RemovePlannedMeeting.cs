/*
 * Sends one remove request for a planned meeting, identified only by its GUID, as a JSON POST to
 * the meeting planning API. The reply is passed back only when it reports Succeeded. Any exception
 * is logged with the URL and triggers MeetingService.ReInitialize, and every failure returns null.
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
    internal class RemovePlannedMeeting
    {
        private const string LogPrefix = nameof(RemovePlannedMeeting);
        private readonly MeetingService m_meetingService;

        public RemovePlannedMeeting(MeetingService a_meetingService)
        {
            m_meetingService = a_meetingService;
        }


        public async Task<RemovePlannedMeetingReply> Execute(string a_meetingGuid)
        {
            // Starts empty so the catch can still log a URL when the failure happens before it is
            // built.
            var l_authUrl = "";
            try
            {

                var l_baseUrl = m_meetingService.BaseUri().ToString();
                // Adds a slash only when the base lacks one, so bases with and without a trailing
                // slash give the same endpoint.
                l_authUrl = l_baseUrl + (l_baseUrl.EndsWith("/") ? "" : "/") + "api/v10/MeetingPlanning/RemovePlannedMeeting";

                var l_request = new RemovePlannedMeetingRequest
                {
                    MeetingGuid = a_meetingGuid
                };

                var l_jsonContent = JsonConvert.SerializeObject(l_request);

                var l_content = new StringContent(l_jsonContent, Encoding.UTF8, "application/json");

                HttpResponseMessage l_response = await m_meetingService.GetClient().PostAsync(l_authUrl, l_content);

                (RemovePlannedMeetingReply l_removePlannedMeetingReply, long l_bodySize) = await MeetingService.GetResponse<RemovePlannedMeetingReply>(l_response.EnsureSuccessStatusCode());

                // A non-2xx status has already thrown into the catch; a 2xx reply with another
                // result is only logged and does not trigger ReInitialize.
                if (l_removePlannedMeetingReply.Result == RemovePlannedMeetingResult.Succeeded)
                {
                    return l_removePlannedMeetingReply;
                }
                else
                {
                    AddinModule.CurrentInstance.DI.GetLogger().ERROR(string.Format("{0}.{1} result was not successful: {2}", LogPrefix, nameof(Execute), l_removePlannedMeetingReply.Result));
                }
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR(string.Format("{0}.{1} {2} URL: {3}", LogPrefix, nameof(Execute), e, l_authUrl));
                await m_meetingService.ReInitialize();
            }
            return null;
        }
    }
}
