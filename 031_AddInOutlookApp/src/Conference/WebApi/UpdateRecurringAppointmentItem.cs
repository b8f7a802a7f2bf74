/*
 * Posts a recurring-appointment update request as JSON to the meeting web API and returns the
 * parsed reply. The MeetingService supplies the base URI and the HTTP client. Any failure,
 * including a non-success status, is logged, makes the service re-initialize, and yields null, so
 * callers must treat null as a failed update.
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
    internal class UpdateRecurringAppointmentItem
    {
        private const string LogPrefix = nameof(UpdateRecurringAppointmentItem);
        private readonly MeetingService m_meetingService;

        public UpdateRecurringAppointmentItem(MeetingService a_meetingService)
        {
            m_meetingService = a_meetingService;
        }

        public async Task<UpdateRecurringAppointmentItemReply> Execute(UpdateRecurringAppointmentItemRequest a_updateRecurringAppointmentItemRequest)
        {
            // Starts empty so that the error log shows an empty URL when the failure happens
            // before the URL is built.
            var l_authUrl = "";
            try
            {
                var l_baseUrl = m_meetingService.BaseUri().ToString();

                // Adds a slash only when the base URI lacks one, so a base ending in "/" never
                // yields a double slash.
                l_authUrl = l_baseUrl + (l_baseUrl.EndsWith("/") ? "" : "/") + "api/v10/MeetingPlanning/UpdateRecurringAppointmentItem";

                var l_jsonContent = JsonConvert.SerializeObject(a_updateRecurringAppointmentItemRequest);

                var l_content = new StringContent(l_jsonContent, Encoding.UTF8, "application/json");

                HttpResponseMessage l_response = await m_meetingService.GetClient().PostAsync(l_authUrl, l_content);

                (UpdateRecurringAppointmentItemReply l_updateRecurringAppointmentItemReply, long l_bodySize) = await MeetingService.GetResponse<UpdateRecurringAppointmentItemReply>(l_response.EnsureSuccessStatusCode());

                return l_updateRecurringAppointmentItemReply;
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
