/*
 * Holds the string constants that name configuration entries, grouped into one nested class per
 * section. Most sections pair a Prefix constant ending in "/" with bare entry names. Nested groups
 * such as Fax.CoverPage, Ums.Gateway and the ClientTemplate groups instead write their own path
 * segment into each value, and the AppData classes carry no Prefix at all. The same bare name
 * recurs in several sections, so a name is only unique together with its section. Every key is a
 * const, so C# copies its value into each calling assembly at compile time, and changing a value
 * means rebuilding those callers.
 */
namespace CALBEREL.Atlas.ClientConfig
{
    /// <summary>
    /// Strongly typed look up keys. Each key references a configuration value at a specific configuration origin.
    /// </summary>
    public abstract partial class CCKeys
    {
        /// <summary>Version of configuration entries that are provided by the general server instance. </summary>
        public const string VersionServer = "!VersionServer";

        /// <summary>Version of configuration entries that are provided by this client instance. </summary>
        public const string VersionClient = "!VersionClient";

        /// <summary>
        /// Workplace entries sit under "wp/". Its Features value is the same string as
        /// License.Features, so only the prefix keeps the two apart.
        /// </summary>
        public abstract class Workplace
        {
            /// <summary>Common key prefix for all workplace settings</summary>
            public const string Prefix = "wp/";

            public const string Features = "Features";
            /// <summary>
            /// The four IntegrationType keys follow one pattern, IntegrationType followed by a
            /// channel name. Nothing builds these names from a list, so a further channel would
            /// need its own constant.
            /// </summary>
            public const string IntegrationTypeTelephony = "IntegrationTypeTelephony";
            public const string IntegrationTypeFax = "IntegrationTypeFax";
            public const string IntegrationTypeSms = "IntegrationTypeSms";
            public const string IntegrationTypeVoicemail = "IntegrationTypeVoicemail";
        }

        /// <summary>
        /// License holds a single entry beside its "lic/" prefix.
        /// </summary>
        public abstract class License
        {
            /// <summary>Common key prefix for all license settings</summary>
            public const string Prefix = "lic/";

            public const string Features = "Features";
        }

        /// <summary>
        /// Every value in MasterData equals its constant's name, so the identifier seen in code is
        /// exactly the stored entry name under "md/". FaxNumber here is the same string as
        /// Fax.FaxNumber, and only the prefix separates them.
        /// </summary>
        public abstract class MasterData
        {
            /// <summary>Common key prefix for all masterdata settings</summary>
            public const string Prefix = "md/";

            public const string Guid = "Guid";
            public const string FirstName = "FirstName";
            public const string LastName = "LastName";
            public const string AccountName = "AccountName";
            public const string XmppAddress = "XmppAddress";
            public const string XmppAccount = "XmppAccount";
            public const string WindowsSid = "WindowsSid";
            public const string Language = "Language";
            public const string TelephoneNumber = "TelephoneNumber";
            public const string MobileTelephoneNumber = "MobileTelephoneNumber";
            public const string HomeOfficeNumber = "HomeOfficeNumber";
            public const string HomePhoneNumber = "HomePhoneNumber";
            public const string FaxNumber = "FaxNumber";
            public const string Email = "Email";
            public const string Department = "Department";
            public const string Company = "Company";
            public const string Street = "Street";
            public const string PostalCode = "PostalCode";
            public const string City = "City";
            public const string Country = "Country";
            public const string Salutation = "Salutation";
            public const string Title = "Title";
            public const string Position = "Position";
            public const string RoomNumber = "RoomNumber";
            /// <summary>
            /// HasPhoto and Photo are two separate entries, so reading one never yields the other.
            /// </summary>
            public const string HasPhoto = "HasPhoto";
            public const string Photo = "Photo";
            public const string LoginMode = "LoginMode";
            public const string SecurityMode = "SecurityMode";
            public const string RelationshipRole = "RelationshipRole";

            /// <summary>
            /// The four UserDefined entries are numbered constants rather than a generated series,
            /// and each number is its own fixed string.
            /// </summary>
            public const string UserDefined1 = "UserDefined1";
            public const string UserDefined2 = "UserDefined2";
            public const string UserDefined3 = "UserDefined3";
            public const string UserDefined4 = "UserDefined4";
        }

        /// <summary>
        /// ClientData entries sit under "cd/". DeviceList here has the same value as
        /// AppDataRoaming.DeviceList, which has no prefix, so the two strings match while the
        /// sections they are looked up in differ.
        /// </summary>
        public abstract class ClientData
        {
            /// <summary>Common key prefix for all clientdata settings</summary>
            public const string Prefix = "cd/";

            public const string DeviceList = "DeviceList";
            public const string RecentForwarding = "RecentForwarding";
            public const string AgentLru = "AgentLru";
            public const string ForwardingLru = "ForwardingLru";
            public const string VmcalledLru = "VmcalledLru";
            public const string VoicemailConfigurationNumber = "VoicemailConfigurationNumber";
            public const string ShouldPinContactCardByOpening = "ShouldPinContactCardByOpening";

            /// <summary>
            /// These TeamPanel entries share a name stem with the TeamPanel entries in
            /// AppDataRoaming and with ContactListAppDataLocal.LastSelectedTeamPanelTab, but they
            /// live in a different section, under "cd/".
            /// </summary>
            public const string TeamPanelSelectedDataSourceForSearch = "TeamPanelSelectedDataSourceForSearch";
            public const string StartTeamPanelWithXPhoneClient = "StartTeamPanelWithXPhoneClient";
            public const string ShowJournalSearchBar = "ShowJournalSearchBar";
            public const string ShowAppointmentSearchBar = "ShowAppointmentSearchBar";


            /// <summary>
            /// CallCenterEnabled, CallCenterAgent and CallCenterTelephoneBusyAutoBreak share a name
            /// stem but are independent entries, and nothing in these constants ties one to
            /// another.
            /// </summary>
            public const string CallCenterEnabled = "CallCenterEnabled";
            public const string CallCenterAgent = "CallCenterAgent";
            public const string DatevAutomaticSubmitionEnabled = "DatevAutomaticSubmitionEnabled";
            public const string CallCenterTelephoneBusyAutoBreak = "CallCenterTelephoneBusyAutoBreak";

            public const string AllowEditLogSettings = "AllowEditLogSettings";
            public const string EnforceClientLogCommon = "EnforceClientLogCommon";
            /// <summary>
            /// The value is wrapped onto a second line only for width. It is still one string
            /// literal, equal to the constant's name like the rest of this section.
            /// </summary>
            public const string EnforceClientLogClientServerCommunication =
                "EnforceClientLogClientServerCommunication";
            public const string ClientLogsRequestedByServer = "ClientLogsRequestedByServer";
        }

        /// <summary>
        /// Fax entries sit under "fax/". Several values come with a permission partner: SmtpDomain
        /// with AllowEditSmtpDomain, Headline with AllowUserToModifyHeadLine, FaxCreation with
        /// AllowUserToModifyFaxCreation, ActiveCoverPage with AllowChangeCoverpage, and
        /// SmsNotification with AllowUserToModifySMSNotification. The partner names do not follow
        /// one spelling scheme, so they must be used through these constants exactly as written.
        /// </summary>
        public abstract class Fax
        {
            /// <summary>Common key prefix for all fax settings</summary>
            public const string Prefix = "fax/";

            public const string SmtpDomain = "SmtpDomain";
            public const string AllowEditSmtpDomain = "AllowEditSmtpDomain";
            public const string AllowEditConfirmationWithFaxCopy = "AllowEditConfirmationWithFaxCopy";
            public const string FaxNumber = "FaxNumber";
            /// <summary>
            /// FaxCallingNumberSource follows the Source naming used for the calling number entries
            /// in Sms and Voicemail. FaxNumber is a separate entry.
            /// </summary>
            public const string FaxCallingNumberSource = "FaxCallingNumberSource";
            public const string Headline = "Headline";
            public const string AllowUserToModifyHeadLine = "AllowUserToModifyHeadLine";
            public const string FaxCreation = "FaxCreation";
            public const string AllowUserToModifyFaxCreation = "AllowUserToModifyFaxCreation";
            public const string ActiveCoverPage = "ActiveCoverPage";
            public const string AllowChangeCoverpage = "AllowChangeCoverpage";
            public const string SmsNotification = "SmsNotification";
            public const string AllowUserToModifySMSNotification = "AllowUserToModifySMSNotification";
            /// <summary>
            /// FaxReceiptSource, FaxReceiptEmailList and the two FaxReceiptAllowUserReceipt keys
            /// form one group by name. The own-address permission and the other-address permission
            /// are stored as two separate entries.
            /// </summary>
            public const string FaxReceiptSource = "FaxReceiptSource";
            public const string FaxReceiptEmailList = "FaxReceiptEmailList";
            public const string FaxReceiptAllowUserReceiptToOwnMailAddress =
                "FaxReceiptAllowUserReceiptToOwnMailAddress";
            public const string FaxReceiptAllowUserReceiptToOtherMailAddress =
                "FaxReceiptAllowUserReceiptToOtherMailAddress";
            /// <summary>
            /// NotificationIfSuccessSend and NotificationIfFailed reuse the exact strings of the
            /// Sms keys of the same name, so only the "fax/" or "sms/" prefix distinguishes them.
            /// </summary>
            public const string NotificationWithAttachment = "NotificationWithAttachment";
            public const string NotificationIfSuccessSend = "NotificationIfSuccessSend";
            public const string NotificationIfFailed = "NotificationIfFailed";

            /// <summary>
            /// CoverPage has no Prefix constant; instead "cp/" is written into each value. It
            /// offers one Count entry and six per-item entries named Item…, whose values drop the
            /// word Item; for example, ItemGuid maps to "cp/Guid".
            /// </summary>
            public class CoverPage
            {
                public const string Count = "cp/Count";
                public const string ItemGuid = "cp/Guid";
                public const string ItemName = "cp/Name";
                public const string ItemDescription = "cp/Description";
                public const string ItemLastModify = "cp/LastModify";
                public const string ItemFileName = "cp/FileName";
                public const string ItemIsDefault = "cp/IsDefault";
            }
        }

        /// <summary>
        /// Sms entries sit under "sms/". SmtpDomain, AllowEditSmtpDomain, NotificationIfSuccessSend
        /// and NotificationIfFailed have the same values as in Fax, so the prefix alone keeps them
        /// apart.
        /// </summary>
        public abstract class Sms
        {
            /// <summary>Common key prefix for all sms settings</summary>
            public const string Prefix = "sms/";

            public const string SmtpDomain = "SmtpDomain";
            public const string AllowEditSmtpDomain = "AllowEditSmtpDomain";
            public const string SenderNumber = "SenderNumber";
            public const string AllowEditSenderNumber = "AllowEditSenderNumber";
            /// <summary>
            /// LongSmsMaxNumberOfCombinedSms and MaxNumberOfCharacters are two separate entries,
            /// and neither value is derived from the other in these constants.
            /// </summary>
            public const string LongSmsMaxNumberOfCombinedSms = "LongSmsMaxNumberOfCombinedSms";
            public const string MaxNumberOfCharacters = "MaxNumberOfCharacters";
            public const string NotificationIfSuccessSend = "NotificationIfSuccessSend";
            public const string NotificationIfFailed = "NotificationIfFailed";
            /// <summary>
            /// Each SMS number setting comes as a pair: a CallingNumber entry and a matching
            /// CallingNumberSource entry. Voicemail uses the same pairing for its calling number
            /// and for remote access.
            /// </summary>
            public const string SmsSenderCallingNumber = "SmsSenderCallingNumber";
            public const string SmsSenderCallingNumberSource = "SmsSenderCallingNumberSource";
            public const string SmsNotificationCallingNumber = "SmsNotificationCallingNumber";
            public const string SmsNotificationCallingNumberSource = "SmsNotificationCallingNumberSource";
        }

        /// <summary>
        /// Voicemail entries sit under "vm/". Allow entries stand beside matching values, such as
        /// AllowSmsNotification with SmsNotification and AllowMailNotification with
        /// MailNotification, and each of those notifications has a further IfNoMessage variant.
        /// </summary>
        public abstract class Voicemail
        {
            /// <summary>
            /// Common key prefix for all voicemail settings
            /// </summary>
            public const string Prefix = "vm/";

            /// <summary>
            /// VmpPort and VoiceMailPort are two separate entries, just as VmpAddress is separate
            /// from the VoiceMail number entries.
            /// </summary>
            public const string VmpAddress = "VmpAddress";
            public const string VmpPort = "VmpPort";
            public const string VoiceMailPort = "VoiceMailPort";
            public const string VoiceMailPrefix = "VoiceMailPrefix";
            /// <summary>
            /// The Display, E164 and Info forms of the number are stored as three independent
            /// entries, and none is built from another here.
            /// </summary>
            public const string VoiceMailNumberDisplay = "VoiceMailNumberDisplay";
            public const string VoiceMailNumberE164 = "VoiceMailNumberE164";
            public const string VoiceMailNumberInfo = "VoiceMailNumberInfo";
            public const string VoiceMailCallingNumber = "VoiceMailCallingNumber";
            public const string VoiceMailCallingNumberSource = "VoiceMailCallingNumberSource";
            public const string AllowSmsNotification = "AllowSmsNotification";
            public const string SmsNotification = "SmsNotification";
            public const string SmsNotificationIfNoMessage = "SmsNotificationIfNoMessage";
            public const string AllowMailNotification = "AllowMailNotification";
            public const string MailNotification = "MailNotification";
            public const string MailNotificationIfNoMessage = "MailNotificationIfNoMessage";
            public const string AllowForwardToOwnMail = "AllowForwardToOwnMail";
            public const string AllowForwardToOtherMail = "AllowForwardToOtherMail";
            public const string MailForwardingAdress = "MailForwardingAdress";
            public const string MailForwardingSource = "MailForwardingSource";
            /// <summary>
            /// Remote access uses four entries: a user permission, an allow entry, an activation
            /// entry and a calling number with its source just below.
            /// </summary>
            public const string AllowUserToModifyRemoteAccess = "AllowUserToModifyRemoteAccess";
            public const string AllowRemoteAccess = "AllowRemoteAccess";
            public const string ActivateRemoteAccess = "ActivateRemoteAccess";
            public const string PinEnforceUser = "PinEnforceUser";
            public const string PinEnforceTemplateSetting = "PinEnforceTemplateSetting";
            public const string RemoteAccessCallingNumberSource = "RemoteAccessCallingNumberSource";
            public const string RemoteAccessCallingNumber = "RemoteAccessCallingNumber";
            public const string AllowUserToActivateRouting = "AllowUserToActivateRouting";
            public const string RoutingActive = "RoutingActive";
            public const string ActiveAnnouncement = "ActiveAnnouncement";
            public const string AudioFormat = "AudioFormat";
        }

        /// <summary>
        /// Ums entries sit under "ums/", with a nested Gateway group that writes "Gateway/" into
        /// each of its values.
        /// </summary>
        public abstract class Ums
        {
            /// <summary>Common key prefix for all ums settings</summary>
            public const string Prefix = "ums/";

            public const string ExternalMailServerType = "ExternalMailServerType";
            public const string InternalMailServer = "InternalMailServer";
            public const string ClientSendMailMethod = "ClientSendMailMethod";

            /// <summary>
            /// Gateway has no Prefix constant; each value starts with "Gateway/"; for example,
            /// CountryCode maps to "Gateway/CountryCode".
            /// </summary>
            public abstract class Gateway
            {
                public const string CountryCode = "Gateway/CountryCode";
                public const string AreaCode = "Gateway/AreaCode";
                public const string LengthOfInternalNumbers = "Gateway/LengthOfInternalNumbers";
                public const string DDINumberSize = "Gateway/DDINumberSize";
                public const string LocalAreaNumberSize = "Gateway/LocalAreaNumberSize";
                public const string BaseNumbers = "Gateway/BaseNumbers";
            }
        }

        /// <summary>
        /// ContactList entries sit under "cl/". Five DefaultRelationship entries cover a template
        /// default, a mode, and separate defaults for other branches, the own branch and external
        /// contacts, with two Allow entries beside them.
        /// </summary>
        public abstract class ContactList
        {
            /// <summary>Common key prefix for all contact list settings</summary>
            public const string Prefix = "cl/";

            public const string ShowPicture = "ShowPicture";
            public const string ShowLocation = "ShowLocation";
            public const string DefaultRelationshipFromTemplate = "DefaultRelationshipFromTemplate";
            public const string AllowChangingRelationship = "AllowChangingRelationship";
            public const string AllowDefaultRelationship = "AllowDefaultRelationship";
            public const string DefaultRelationshipForOtherBranches = "DefaultRelationshipForOtherBranches";
            public const string DefaultRelationshipForOwnBranch = "DefaultRelationshipForOwnBranch";
            public const string DefaultRelationshipForExternal = "DefaultRelationshipForExternal";
            public const string DefaultRelationshipMode = "DefaultRelationshipMode";
        }

        /// <summary>
        /// CommonServer uses "commonServer/", a longer mixed-case prefix, unlike the short
        /// lower-case prefixes of the other sections. EnableWebMeeting has the same value as
        /// CollaborationTemplate.EnableWebMeeting, so the two are distinct entries only through
        /// their prefixes.
        /// </summary>
        public abstract class CommonServer
        {
            /// <summary>Common key prefix for all CommonServer settings</summary>
            public const string Prefix = "commonServer/";

            public const string XmppDomains = "XmppDomains";
            public const string UserXmppFormat = "UserXmppFormat";
            public const string UrlMobile = "UrlMobile";
            public const string UrlDocumentation = "UrlDocumentation";
            public const string UrlAnalytics = "UrlAnalytics";
            public const string UrlWebMeeting = "UrlWebMeeting";
            public const string UrlClientApi = "UrlClientApi";

            public const string EnableWebMeeting = "EnableWebMeeting";

            public const string IsFederationActivated = "IsFederationActivated";

            public const string WebMeetingRdpSamplingInterval = "WebMeetingRdpSamplingInterval";
            public const string WebMeetingFinalQuality = "WebMeetingFinalQuality";

            public const string HideUserPhoneNumber = "HideUserPhoneNumber";
        }

        /// <summary>
        /// ClientTemplate sits under "ct/" but declares no entries of its own. Each nested group
        /// writes its group name and "/" into every value, so Commander.AutoStart maps to
        /// "Commander/AutoStart".
        /// </summary>
        public abstract class ClientTemplate
        {
            /// <summary>Common key prefix for all client template settings</summary>
            public const string Prefix = "ct/";

            public abstract class Commander
            {
                public const string AutoStart = "Commander/AutoStart";
                public const string AutoStartAndQuitWithGroupwareClient = "Commander/AutoStartAndQuitWithGroupwareClient";
                public const string ReplaceOSPhoneDialer = "Commander/ReplaceOSPhoneDialer";
                public const string BringToFrontOnPhoneCall = "Commander/BringToFrontOnPhoneCall";
                public const string ShowToastOnPhoneCall = "Commander/ShowToastOnPhoneCall";
                public const string ChatBehaviour = "Commander/ChatBehaviour";
                public const string NotificationSound = "Commander/NotificationSound";

                /// <summary>
                /// The two Global entries keep the "Commander/" path like the rest of this group.
                /// </summary>
                public const string GlobalSuppressWelcomeScreen = "Commander/GlobalSuppressWelcomeScreen";
                public const string GlobalSuppressFeedbackMenu = "Commander/GlobalSuppressFeedbackMenu";
            }

            public abstract class Conversations
            {
                public const string PopOut = "Conversations/PopOut";
            }

            public abstract class Dashboard
            {
                /// <summary>
                /// Dashboard groups a Url entry with three further entries, all written under
                /// "Dashboard/".
                /// </summary>
                public const string Url = "Dashboard/Url";
                public const string AutoActivateInContactCard = "Dashboard/AutoActivateInContactCard";
                public const string AutoActivateInConversations = "Dashboard/AutoActivateInConversations";
                public const string ShowBeforePickup = "Dashboard/ShowBeforePickup";
            }

            public abstract class Addressbooks
            {
                /// <summary>
                /// The Addressbooks values repeat the full constant names after "Addressbooks/".
                /// </summary>
                public const string PrioritizeLocalAddressbooksHigherThanVDir = "Addressbooks/PrioritizeLocalAddressbooksHigherThanVDir";
                public const string ConnectToNotesDefaultContactsFolder = "Addressbooks/ConnectToNotesDefaultContactsFolder";
                public const string ConnectToOutlookDefaultContactsFolder = "Addressbooks/ConnectToOutlookDefaultContactsFolder";
            }

            public abstract class Misc
            {
                public const string OfficePresenceIntegrationActive = "Misc/OfficePresenceIntegrationActive";
            }

            public abstract class NavigationBar
            {
                public const string Collapsed = "NavigationBar/Collapsed";
            }

            /// <summary>
            /// Each SettingPages entry ends in Visible, one per settings page name, and each value
            /// repeats its constant name after "SettingPages/".
            /// </summary>
            public abstract class SettingPages
            {
                public const string FaxVisible = "SettingPages/FaxVisible";
                public const string GeneralVisible = "SettingPages/GeneralVisible";
                public const string HotkeyVisible = "SettingPages/HotkeyVisible";
                public const string InstantMessagingVisible = "SettingPages/InstantMessagingVisible";
                public const string LoggingVisible = "SettingPages/LoggingVisible";
                public const string PresenceVisible = "SettingPages/PresenceVisible";
                public const string SmsVisible = "SettingPages/SmsVisible";
                public const string TelephonyVisible = "SettingPages/TelephonyVisible";
                public const string VoicemailVisible = "SettingPages/VoicemailVisible";
                public const string AddressbooksVisible = "SettingPages/AddressbooksVisible";
            }

            /// <summary>
            /// Every hotkey action defines the same three entries, Active, Key and Modifiers, under
            /// a path of the form "Hotkeys/&lt;action&gt;/". These are the only values in this file
            /// with two path separators. Twelve actions are listed, each keeping its three
            /// constants together.
            /// </summary>
            public abstract class Hotkeys
            {
                public const string BringToFrontActive = "Hotkeys/BringToFront/Active";
                public const string BringToFrontKey = "Hotkeys/BringToFront/Key";
                public const string BringToFrontModifiers = "Hotkeys/BringToFront/Modifiers";

                public const string HoldCallActive = "Hotkeys/HoldCall/Active";
                public const string HoldCallKey = "Hotkeys/HoldCall/Key";
                public const string HoldCallModifiers = "Hotkeys/HoldCall/Modifiers";

                public const string BlindTransferActive = "Hotkeys/BlindTransfer/Active";
                public const string BlindTransferKey = "Hotkeys/BlindTransfer/Key";
                public const string BlindTransferModifiers = "Hotkeys/BlindTransfer/Modifiers";

                public const string DialSearchActive = "Hotkeys/DialSearch/Active";
                public const string DialSearchKey = "Hotkeys/DialSearch/Key";
                public const string DialSearchModifiers = "Hotkeys/DialSearch/Modifiers";

                public const string HangupActive = "Hotkeys/Hangup/Active";
                public const string HangupKey = "Hotkeys/Hangup/Key";
                public const string HangupModifiers = "Hotkeys/Hangup/Modifiers";

                public const string PickupActive = "Hotkeys/Pickup/Active";
                public const string PickupKey = "Hotkeys/Pickup/Key";
                public const string PickupModifiers = "Hotkeys/Pickup/Modifiers";

                public const string ConsultationActive = "Hotkeys/Consultation/Active";
                public const string ConsultationKey = "Hotkeys/Consultation/Key";
                public const string ConsultationModifiers = "Hotkeys/Consultation/Modifiers";

                /// <summary>
                /// ConsultationConference is its own action with its own path, not a child of
                /// Consultation; the two share only a name stem.
                /// </summary>
                public const string ConsultationConferenceActive = "Hotkeys/ConsultationConference/Active";
                public const string ConsultationConferenceKey = "Hotkeys/ConsultationConference/Key";
                public const string ConsultationConferenceModifiers = "Hotkeys/ConsultationConference/Modifiers";

                public const string SwapHoldActive = "Hotkeys/SwapHold/Active";
                public const string SwapHoldKey = "Hotkeys/SwapHold/Key";
                public const string SwapHoldModifiers = "Hotkeys/SwapHold/Modifiers";

                public const string ShiftNavigationItemsActive = "Hotkeys/ShiftNavigationItems/Active";
                public const string ShiftNavigationItemsKey = "Hotkeys/ShiftNavigationItems/Key";
                public const string ShiftNavigationItemsModifiers = "Hotkeys/ShiftNavigationItems/Modifiers";

                /// <summary>
                /// TeamDeskAvailableNotAvailable and TeamDeskWrapUp follow the same three-entry
                /// layout as the actions above.
                /// </summary>
                public const string TeamDeskAvailableNotAvailableActive = "Hotkeys/TeamDeskAvailableNotAvailable/Active";
                public const string TeamDeskAvailableNotAvailableKey = "Hotkeys/TeamDeskAvailableNotAvailable/Key";
                public const string TeamDeskAvailableNotAvailableModifiers = "Hotkeys/TeamDeskAvailableNotAvailable/Modifiers";

                public const string TeamDeskWrapUpActive = "Hotkeys/TeamDeskWrapUp/Active";
                public const string TeamDeskWrapUpKey = "Hotkeys/TeamDeskWrapUp/Key";
                public const string TeamDeskWrapUpModifiers = "Hotkeys/TeamDeskWrapUp/Modifiers";
            }

            /// <summary>
            /// FederationRequests breaks the pattern of its sibling groups: its value begins with
            /// "Federation/" rather than the class name. Its constant FederarionInfoVisible stores
            /// "Federation/ShowInfoFederationRequests", so neither the constant name nor the value
            /// can be derived from the other.
            /// </summary>
            public abstract class FederationRequests
            {
                public const string FederarionInfoVisible = "Federation/ShowInfoFederationRequests";
            }
        }

        /// <summary>
        /// IMTemplate entries sit under "im/". The two Archive entries and the two Attachments
        /// entries are separate values that only share a name stem.
        /// </summary>
        public abstract class IMTemplate
        {
            public const string Prefix = "im/";

            public const string ArchiveFinishedChats = "ArchiveFinishedChats";
            public const string ArchiveGroupChatsOnly = "ArchiveGroupChatsOnly";
            public const string AllowUserToModify = "AllowUserToModify";
            public const string AttachmentsAllow = "AttachmentsAllow";
            public const string AttachmentsMaxSize = "AttachmentsMaxSize";
            public const string IsFileTableEnabled = "IsFileTableEnabled";
        }

        /// <summary>
        /// CollaborationTemplate entries sit under "co/". EnableWebMeeting matches the value of the
        /// CommonServer key of that name.
        /// </summary>
        public abstract class CollaborationTemplate
        {
            public const string Prefix = "co/";

            public const string EnableScreenSharing = "EnableScreenSharing";
            public const string EnableWebMeeting = "EnableWebMeeting";
            public const string LimitScreenSharingResolution = "LimitScreenSharingResolution";
            public const string MeetingEnabled = "MeetingEnabled";
            public const string MeetingVideoEnabled = "MeetingVideoEnabled";
            public const string MeetingScreensharingEnabled = "MeetingScreensharingEnabled";
        }

        /// <summary>
        /// AppDataLocal, like the other AppData classes below, declares no Prefix, so its values
        /// are the entry names exactly as written.
        /// </summary>
        public abstract class AppDataLocal
        {
            public const string DesktopWallPaper = "DesktopWallPaper";
        }

        /// <summary>
        /// AppDataRoaming also has no Prefix. Window geometry is split into one entry per
        /// coordinate or size, for the main window, the contact card, the queue, the pop-out and
        /// the team panel.
        /// </summary>
        public abstract class AppDataRoaming
        {
            public const string ContactCardWindowSizeWidth = "ContactCardWindowSizeWidth";
            public const string ContactCardWindowSizeHeight = "ContactCardWindowSizeHeight";
            public const string QueueWindowSizeWidth = "QueueWindowSizeWidth";
            public const string QueueWindowSizeHeight = "QueueWindowSizeHeight";
            public const string WindowX = "WindowX";
            public const string WindowY = "WindowY";
            public const string WindowWidth = "WindowWidth";
            public const string WindowHeight = "WindowHeight";
            public const string PopoutWindowWidth = "PopoutWindowWidth";
            public const string PopoutWindowHeight = "PopoutWindowHeight";
            public const string WindowCollapsedNavigation = "WindowCollapsedNavigation";
            public const string ActiveDevice = "ActiveDevice";
            /// <summary>
            /// DeviceList has the same value as ClientData.DeviceList, but this class has no
            /// prefix, so the strings match while the sections differ.
            /// </summary>
            public const string DeviceList = "DeviceList";
            public const string CustomizedTeamPositionGroups = "CustomizedTeamPositionGroups";
            public const string DialParam = "DialParam";
            public const string ClientId = "ClientId";

            /// <summary>
            /// The TeamPanel entries keep the panel's position, height, per-dock widths and last
            /// docking position apart from the main window entries above.
            /// </summary>
            public const string TeamPanelWindowX = "TeamPanelWindowX";
            public const string TeamPanelWindowY = "TeamPanelWindowY";
            public const string TeamPanelWindowHeight = "TeamPanelWindowHeight";
            public const string TeamPanelWidthDockLeft = "TeamPanelWidthDockLeft";
            public const string TeamPanelWidthDockRight = "TeamPanelWidthDockRight";
            public const string TeamPanelLastDockingPosition = "TeamPanelLastDockingPosition";
            public const string TeamPanelLascheX = "TeamPanelLascheX";
            public const string TeamPanelLascheY = "TeamPanelLascheY";
            public const string TeamPanelWasStartedOnThisMachine = "TeamPanelWasStartedOnThisMachine";
            public const string TeamPanelIsPinned = "TeamPanelIsPinned";

            public const string BusylightPresence = "BusylightPresence";
            public const string BusylightSignalTune = "BusylightSignalTune";
            public const string BusylightVolume = "BusylightVolume";

            public const string InfoWhenAvailable = "InfoWhenAvailable";
            public const string SelectedConfigurationTab = "SelectedConfigurationTab";
            public const string AlreadyMinimizedToTray = "AlreadyMinimizedToTray";
            public const string SelectedSkinColor = "SelectedSkinColor";
            public const string SelectedEmojiGroup = "SelectedEmojiGroup";
            public const string LastUsedEmojis = "LastUsedEmojis";

            public const string TeamListMyHotlinesExpanded = "TeamListMyHotlinesExpanded";
            public const string IsFederarionInfoVisible = "IsFederarionInfoVisible";
            public const string HideClientOnStartup = "HideClientOnStartup";
            public const string SpellcheckEnabled = "SpellcheckEnabled";
        }

        /// <summary>
        /// SoftphoneAppDataLocal holds one entry, which CCSectionAppDataSoftphone reads and writes
        /// through its AutoSelectedSoftphoneDeviceChange property.
        /// </summary>
        public abstract class SoftphoneAppDataLocal
        {
            public const string AutoSelectedSoftphoneDeviceChange = "AutoSelectedSoftphoneDeviceChange";
        }

        /// <summary>
        /// JournalAppDataLocal, IntegrationAppDataLocal, ContactListAppDataLocal,
        /// ReminderAppDataLocal and AppointmentAppDataLocal all declare OfflineCache with the same
        /// value, and three of them declare Log likewise. So the class used for a lookup, not the
        /// string, is what tells these entries apart.
        /// </summary>
        public abstract class JournalAppDataLocal
        {
            public const string OfflineCache = "OfflineCache";
        }

        public abstract class IntegrationAppDataLocal
        {
            public const string OfflineCache = "OfflineCache";
            /// <summary>
            /// TeamsConnectionToken and TeamsUserName are the only entries here besides the shared
            /// OfflineCache value.
            /// </summary>
            public const string TeamsConnectionToken = "TeamsConnectionToken";
            public const string TeamsUserName = "TeamsUserName";
        }

        public abstract class ContactListAppDataLocal
        {
            public const string OfflineCache = "OfflineCache";
            public const string Log = "Log";
            public const string LastSelectedTeamPanelTab = "LastSelectedTeamPanelTab";
        }

        public abstract class ReminderAppDataLocal
        {
            public const string OfflineCache = "OfflineCache";
            public const string Log = "Log";
        }

        public abstract class AppointmentAppDataLocal
        {
            public const string OfflineCache = "OfflineCache";
            public const string Log = "Log";
        }
    }
}
