/*
 * Posts a caller-built remove request for one recurring-appointment occurrence as JSON and returns
 * the reply whatever its Result; MeetingService.RemoveRecurringAppointmentItem does the result
 * check. Transport errors, non-2xx status codes and malformed JSON are logged with the URL,
 * trigger ReInitialize and return null.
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
    internal class RemoveRecurringAppointmentItem
    {
        private const string LogPrefix = nameof(RemoveRecurringAppointmentItem);
        private readonly MeetingService m_meetingService;

        public RemoveRecurringAppointmentItem(MeetingService a_meetingService)
        {
            m_meetingService = a_meetingService;
        }

        public async Task<RemoveRecurringAppointmentItemReply> Execute(RemoveRecurringAppointmentItemRequest a_removeRecurringAppointmentItemRequest)
        {
            var l_authUrl = "";
            try
            {
                var l_baseUrl = m_meetingService.BaseUri().ToString();
                // Inserts one slash only when the base URI does not already end with one.
                l_authUrl = l_baseUrl + (l_baseUrl.EndsWith("/") ? "" : "/") + "api/v10/MeetingPlanning/RemoveRecurringAppointmentItem";

                var l_jsonContent = JsonConvert.SerializeObject(a_removeRecurringAppointmentItemRequest);

                var l_content = new StringContent(l_jsonContent, Encoding.UTF8, "application/json");

                HttpResponseMessage l_response = await m_meetingService.GetClient().PostAsync(l_authUrl, l_content);

                (RemoveRecurringAppointmentItemReply l_removeRecurringAppointmentItemReply, long l_bodySize) = await MeetingService.GetResponse<RemoveRecurringAppointmentItemReply>(l_response.EnsureSuccessStatusCode());

                return l_removeRecurringAppointmentItemReply;
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR(string.Format("{0}.{1} {2} URL: {3}", LogPrefix, nameof(Execute), e, l_authUrl));
                // Rebuilds the shared client and re-authenticates before returning null; after
                // three rebuilds without a successful Authenticate this does nothing.
                await m_meetingService.ReInitialize();
            }

            return null;
        }
    }
}
