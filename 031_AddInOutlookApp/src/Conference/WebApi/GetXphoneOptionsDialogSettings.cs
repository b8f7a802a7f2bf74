/*
 * Posts the caller's GetXphoneOptionsDialogSettingsRequest to the meeting-planning web API and
 * returns the reply only when its result is Succeeded. Any other result is logged and null is
 * returned without touching the connection. An exception, including a non-success HTTP status, is
 * logged with the URL, reinitialises MeetingService and also yields null, so callers cannot tell
 * the two failures apart.
 */
using static CALBEREL.ClientSDK.Model.MeetingPlanningService;
using AddinOutlookApp;

using System;
using System.Threading.Tasks;

namespace AddInOutlookApp.Conference.WebApi
{
    internal class GetXphoneOptionsDialogSettings
    {
        private const string LogPrefix = "GetXphoneOptionsDialogSettings";
        private readonly MeetingService m_meetingService;

        public GetXphoneOptionsDialogSettings(MeetingService a_meetingService)
        {
            m_meetingService = a_meetingService;
        }

        public async Task<GetXphoneOptionsDialogSettingsReply> Execute(GetXphoneOptionsDialogSettingsRequest a_getXphoneOptionsDialogSettingsRequest)
        {
            string authUrl = "";

            try
            {
                string baseUrl = m_meetingService.BaseUri().ToString();
                authUrl = baseUrl + (!baseUrl.EndsWith("/") ? "/" : "") + "api/v10/MeetingPlanning/GetXphoneOptionsDialogSettings";

                // The caller's request is serialised exactly as given, with no fields added here.
                var jsonData = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(a_getXphoneOptionsDialogSettingsRequest), System.Text.Encoding.UTF8, "application/json");
                var response = await m_meetingService.GetClient().PostAsync(authUrl, jsonData);

                var (getXphoneOptionsDialogSettingsReply, _) = await MeetingService.GetResponse<GetXphoneOptionsDialogSettingsReply>(response.EnsureSuccessStatusCode());

                // Unlike the other planning calls, this one filters on the reply's result code, so
                // callers never receive an unsuccessful reply.
                if (getXphoneOptionsDialogSettingsReply.Result == GetXphoneOptionsDialogSettingsResult.Succeeded)
                {
                    return getXphoneOptionsDialogSettingsReply;
                }

                // A rejected result falls through to the null return without reinitialising
                // MeetingService.
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.Execute result was not successful: {getXphoneOptionsDialogSettingsReply.Result}");
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.Execute {ex} URL: {authUrl}");
                // Only exceptions reset the connection. A rejected result alone does not.
                await m_meetingService.ReInitialize();
            }

            return null;
        }
    }
}
