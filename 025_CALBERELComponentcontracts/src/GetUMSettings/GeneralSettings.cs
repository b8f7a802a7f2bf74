/*
 * Holds client-wide switches and addresses. These are which features the user may use (CTI, fax,
 * SMS, voice, conferences, the conference add-in and calendar sync), the mail sending method and
 * server choices, and the URLs for user settings, web meetings and the client API. It is built
 * with empty strings and false flags and then filled by callers, and ToString flattens it into one
 * log line.
 */
using CALBEREL.Atlas;
namespace CALBEREL.Component.contracts.GetUMSettings
{
    public class GeneralSettings
    {
        public string UserSettingsURL { get; set; }
        public bool AllowCTIUsage { get; set; }
        public bool AllowFaxUsage { get; set; }
        public bool AllowSMSUsage { get; set; }
        public bool AllowVoiceUsage { get; set; }
        public bool AllowConferenceUsage { get; set; }
        public bool AllowConferenceAddInUsage { get; set; }
        public bool AllowCalendarSyncUsage { get; set; }
        public string ClientSendMailMethod { get; set; }
        public string ExternalMailServerType { get; set; }
        public bool InternalMailServer { get; set; }
        public bool StartAndQuitCommanderWithGroupware { get; set; }
        public string UrlWebMeeting { get; set; }
        public bool WebMeetingEnabled { get; set; }
        public string UrlClientApi { get; set; }

        /// <summary>
        /// No property is left null here, so ToString prints empty text for unset strings; a null
        /// assigned later by a caller also prints as empty text through string.Format.
        /// </summary>
        public GeneralSettings()
        {
            UserSettingsURL = string.Empty;
            AllowCTIUsage = false;
            AllowFaxUsage = false;
            AllowSMSUsage = false;
            AllowVoiceUsage = false;
            AllowConferenceUsage = false;
            AllowConferenceAddInUsage = false;
            AllowCalendarSyncUsage = false;
            ClientSendMailMethod = string.Empty;
            ExternalMailServerType = string.Empty;
            InternalMailServer = false;
            StartAndQuitCommanderWithGroupware = false;
            UrlWebMeeting = string.Empty;
            UrlClientApi = string.Empty;
            WebMeetingEnabled = false;
        }

        /// <summary>
        /// Arguments follow the placeholder numbers, not declaration order: AllowCalendarSyncUsage
        /// is {11}, after StartAndQuitCommanderWithGroupware, and the InternalMailServer flag
        /// appears under the label InternalMailServerType. Adding a setting means adding
        /// placeholder {15} and its argument at the same position.
        /// </summary>
        public override string ToString()
        {
            return string.Format("UserSettingsURL: '{0}' AllowCTIUsage: '{1}'  AllowFaxUsage: '{2}' AllowSMSUsage: '{3}' AllowVoiceUsage: '{4}' AllowConferenceUsage: '{5}' AllowConferenceAddInUsage: '{6} ClientSendMailMethod: '{7}' ExternalMailServerType: '{8}' InternalMailServerType: '{9}' StartAndQuitCommanderWithGroupware '{10}' AllowCalendarSyncUsage: '{11}' UrlWebMeeting: '{12}' UrlClientApi: '{13}' WebMeetingEnabled: '{14}",
                UserSettingsURL,
                AllowCTIUsage,
                AllowFaxUsage,
                AllowSMSUsage,
                AllowVoiceUsage,
                AllowConferenceUsage,
                AllowConferenceAddInUsage,
                ClientSendMailMethod,
                ExternalMailServerType,
                InternalMailServer,
                StartAndQuitCommanderWithGroupware,
                AllowCalendarSyncUsage,
                UrlWebMeeting,
                UrlClientApi,
                WebMeetingEnabled);
        }
    }
}
