/*
 * Describes a template for conference and collaboration services. It covers screen sharing,
 * meeting, video, chat and meeting screen-sharing toggles, dial-in use of the conference service,
 * a TURN server chosen from a supplied list, and a bandwidth cap. The constructor sets defaults
 * and takes web-meeting availability and the TURN server choices from the caller.
 * AddChangeListener registers the editable parameter names to watch, WebMeetingMaxBandwidths
 * offers the selectable bandwidth values with display texts, and ToString returns the localized
 * label.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.Template
{
    /// <summary>
    /// Configuration template for: UMS conference (collaboration) services.
    /// </summary>
    [DataContractAttribute]
    public class CFGTemplateUMSCollaboration : CFGTemplateBase
    {
        public const string ParamEnableScreenSharing = "EnableScreenSharing";
        public const string ParamEnableWebMeeting = "EnableWebMeeting";
        public const string ParamTurnServer = "TurnServer";
        public const string ParamTurnServerEnabled = "TurnServerEnabled";
        public const string ParamMeetingEnabled = "MeetingEnabled";
        public const string ParamMeetingVideoEnabled = "MeetingVideoEnabled";
        public const string ParamMeetingChatEnabled = "MeetingChatEnabled";
        public const string ParamMeetingScreensharingEnabled = "MeetingScreensharingEnabled";
        public const string ParamUseConferenceServiceForDialInTelephony = "UseConferenceServiceForDialInTelephony";
        public const string ParamLimitScreenSharingResolution = "LimitScreenSharingResolution";

        private List<ATVisualListItem> turnServers;

        /// <summary>
        /// Defaults turn on screen sharing, meetings with video and meeting screen sharing, and
        /// resolution limiting. Chat, dial-in through the conference service, the TURN server and
        /// the obsolete web-meeting flag stay off. The list argument is kept exactly as given, even
        /// when it is null.
        /// </summary>
        public CFGTemplateUMSCollaboration
        (
            bool webMeetingAvailable,
            bool webMeetingEnabled,
            List<ATVisualListItem> listTurnservers
        )
        {
            EnableScreenSharing = true;
            EnableWebMeeting = false;
            WebMeetingAvailable = webMeetingAvailable;
            WebMeetingEnabled = webMeetingEnabled;
            TurnServer = CALBEREL.Atlas.ATGuid.Empty;
            turnServers = listTurnservers;
            TurnServerEnabled = false;

            MeetingEnabled = true;
            MeetingVideoEnabled = true;
            MeetingScreensharingEnabled = true;
            MeetingChatEnabled = false;
            UseConferenceServiceForDialInTelephony = false;
            LimitScreenSharingResolution = true;
        }

        [DataMemberAttribute]
        public bool EnableScreenSharing { get; set; }

        /// <summary>
        /// Still serialized and watched even though it is marked obsolete; the constructor sets it
        /// to false.
        /// </summary>
        [DataMemberAttribute]
        [System.Obsolete]
        public bool EnableWebMeeting { get; set; }

        /// <summary>
        /// Like WebMeetingEnabled, this is set only at construction and is not among the watched
        /// parameters, so outside code cannot assign it.
        /// </summary>
        [DataMemberAttribute]
        public bool WebMeetingAvailable { get; private set; }

        [DataMemberAttribute]
        public bool WebMeetingEnabled { get; private set; }

        [DataMemberAttribute]
        public bool LimitScreenSharingResolution { get; set; }


        /// <summary>
        /// The constructor leaves this at 0. The offered choices are the keys of
        /// WebMeetingMaxBandwidths.
        /// </summary>
        [DataMemberAttribute]
        public int WebMeetingMaxBandwidth { get; set; }

        /// @fn Dictionary<int, string> WebMeetingMaxBandwidths
        /// ---------------------------------------------------------------------------
        /// @property WebMeetingMaxBandwidths
        /// @brief Max. serverseitige Bandbreitenbeschränkung für Medienströme.
        /// Es werden gängige Bitraten angeboten, beginnend mit den kleinsten.
        /// ---------------------------------------------------------------------------
        public Dictionary<int, string> WebMeetingMaxBandwidths
        {
            get
            {
                // A new dictionary is built on every read. Keys are 1024-based multiples, so the
                // 512 KBit entry is 524288 and the 8 MBit entry is 8388608; int.MaxValue stands
                // for no limit.
                return new Dictionary<int, string>
                {
                    { 1024*512 , ResX.Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_512KBit},
                    { 1024*1024 , ResX.Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_1MBit},
                    { 1024*1024*2 , ResX.Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_2MBit},
                    { 1024*1024*3 , ResX.Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_3MBit},
                    { 1024*1024*4 , ResX.Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_4MBit},
                    { 1024*1024*8 , ResX.Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_8MBit},
                    { int.MaxValue , ResX.Ids_CFGTemplateUMSCollaboration_WebMeetingMaxBandwidth_Unlimited},
                };
            }
        }

        [DataMemberAttribute]
        public bool TurnServerEnabled { get; set; }

        [DataMemberAttribute]
        public CALBEREL.Atlas.ATGuid TurnServer { get; set; }

        [DataMemberAttribute]
        public List<ATVisualListItem> TurnServers
        {
            get
            {
                // When no list was supplied, each read returns a fresh empty list that is not
                // stored, so items added to it are lost.
                return turnServers ?? new List<ATVisualListItem>();
            }
            set
            {
                turnServers = value;
            }
        }

        [DataMemberAttribute]
        public bool MeetingEnabled { get; set; }


        [DataMemberAttribute]
        public bool MeetingVideoEnabled { get; set; }


        [DataMemberAttribute]
        public bool MeetingScreensharingEnabled { get; set; }

        [DataMemberAttribute]
        public bool MeetingChatEnabled { get; set; }


        [DataMemberAttribute]
        public bool UseConferenceServiceForDialInTelephony { get; set; }

        /// <summary>
        /// Registers the watched parameter names under this template's name, including the obsolete
        /// web-meeting flag. A second listener under "CFGTemplateBase" watches only the function
        /// parameter. The bandwidth cap, the TURN server list and the availability flags are not
        /// watched.
        /// </summary>
        public void AddChangeListener()
        {
            base.AddChangeListener(new ATVisualParamChangeListener("CFGTemplateUMSCollaboration", new string[]
            {
                ParamDescription, 
                ParamEnableScreenSharing, 
                ParamEnableWebMeeting, 
                ParamName, 
                ParamTurnServer, 
                ParamTurnServerEnabled,                 
                ParamMeetingEnabled,
                ParamMeetingVideoEnabled,
                ParamMeetingChatEnabled,
                ParamUseConferenceServiceForDialInTelephony,
                ParamMeetingScreensharingEnabled,
                ParamLimitScreenSharingResolution,
             }));

            base.AddChangeListener(new ATVisualParamChangeListener("CFGTemplateBase", new string[]
            {
                ParamFunction
            }));
        }

        public override string ToString()
        {
            return ResX.Ids_Settings_TemplateUMSCollaboration;
        }
    }
}
