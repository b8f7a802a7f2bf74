namespace CALBEREL.XPhone.Properties {
    public partial class Resource {
        
        public static string ConfigurationGeneral_TeamDeskTelephoneBusyAutoBreakHeader {
            get {
                return ResourceManager.GetString("ConfigurationGeneral_TeamDeskTelephoneBusyAutoBreakHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationGeneral_Title {
            get {
                return ResourceManager.GetString("ConfigurationGeneral_Title", resourceCulture);
            }
        }
        
        public static string ConfigurationGeneral_UserPresence {
            get {
                return ResourceManager.GetString("ConfigurationGeneral_UserPresence", resourceCulture);
            }
        }
        
        public static string ConfigurationGeneral_Voicemail {
            get {
                return ResourceManager.GetString("ConfigurationGeneral_Voicemail", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_ActivatePrincipal {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_ActivatePrincipal", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_AltKey {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_AltKey", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_AnswerCall {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_AnswerCall", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_BlindTransfer {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_BlindTransfer", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_Consultation {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_Consultation", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_ConsultationConference {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_ConsultationConference", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_ControlKey {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_ControlKey", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_DropCall {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_DropCall", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_HoldCall {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_HoldCall", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_HotkeyAlreadyRegistered {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_HotkeyAlreadyRegistered", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_HotkeyHeader {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_HotkeyHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_Info {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_Info", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_InfoHint {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_InfoHint", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_MakeCall {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_MakeCall", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_ShiftKey {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_ShiftKey", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_ShiftNavigationItems {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_ShiftNavigationItems", resourceCulture);
            }
        }
        
        public static string ConfigurationHotKey_SpaceKey {
            get {
                return ResourceManager.GetString("ConfigurationHotKey_SpaceKey", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_SwapHold {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_SwapHold", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_TeamDeskAvailableNotAvailable {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_TeamDeskAvailableNotAvailable", resourceCulture);
            }
        }
        
        public static string ConfigurationHotkey_TeamDeskWrapUp {
            get {
                return ResourceManager.GetString("ConfigurationHotkey_TeamDeskWrapUp", resourceCulture);
            }
        }
        
        public static string ConfigurationInfo_AdditionalInfo {
            get {
                return ResourceManager.GetString("ConfigurationInfo_AdditionalInfo", resourceCulture);
            }
        }
        
        public static string ConfigurationInfo_FileVersion {
            get {
                return ResourceManager.GetString("ConfigurationInfo_FileVersion", resourceCulture);
            }
        }
        
        public static string ConfigurationInfo_InfoAvailableLicenses {
            get {
                return ResourceManager.GetString("ConfigurationInfo_InfoAvailableLicenses", resourceCulture);
            }
        }
        
        public static string ConfigurationInfo_InfoClientVersion {
            get {
                return ResourceManager.GetString("ConfigurationInfo_InfoClientVersion", resourceCulture);
            }
        }
        
        public static string ConfigurationInfo_InfoHardwareID {
            get {
                return ResourceManager.GetString("ConfigurationInfo_InfoHardwareID", resourceCulture);
            }
        }
        
        public static string ConfigurationInfo_InfoHeader {
            get {
                return ResourceManager.GetString("ConfigurationInfo_InfoHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationInfo_InfoServerName {
            get {
                return ResourceManager.GetString("ConfigurationInfo_InfoServerName", resourceCulture);
            }
        }
        
        public static string ConfigurationInfo_InfoServerVersion {
            get {
                return ResourceManager.GetString("ConfigurationInfo_InfoServerVersion", resourceCulture);
            }
        }
        
        public static string ConfigurationInfo_InfoUp2Date {
            get {
                return ResourceManager.GetString("ConfigurationInfo_InfoUp2Date", resourceCulture);
            }
        }
        
        public static string ConfigurationInfo_InfoUp2DateAvailable {
            get {
                return ResourceManager.GetString("ConfigurationInfo_InfoUp2DateAvailable", resourceCulture);
            }
        }
        
        public static string ConfigurationInfo_InfoUp2DateExpired {
            get {
                return ResourceManager.GetString("ConfigurationInfo_InfoUp2DateExpired", resourceCulture);
            }
        }
        
        public static string ConfigurationInfo_InfoUp2DateNotAvailable {
            get {
                return ResourceManager.GetString("ConfigurationInfo_InfoUp2DateNotAvailable", resourceCulture);
            }
        }
        
        public static string ConfigurationInfo_Note1 {
            get {
                return ResourceManager.GetString("ConfigurationInfo_Note1", resourceCulture);
            }
        }
        
        public static string ConfigurationInfo_Note2 {
            get {
                return ResourceManager.GetString("ConfigurationInfo_Note2", resourceCulture);
            }
        }
        
        public static string ConfigurationInfo_Note3 {
            get {
                return ResourceManager.GetString("ConfigurationInfo_Note3", resourceCulture);
            }
        }
        
        public static string ConfigurationInfo_ServiceRelease {
            get {
                return ResourceManager.GetString("ConfigurationInfo_ServiceRelease", resourceCulture);
            }
        }
        
        public static string ConfigurationInfo_Version {
            get {
                return ResourceManager.GetString("ConfigurationInfo_Version", resourceCulture);
            }
        }
        
        public static string ConfigurationInfo_Warning {
            get {
                return ResourceManager.GetString("ConfigurationInfo_Warning", resourceCulture);
            }
        }
        
        public static string ConfigurationInstantMessaging_ArchiveFinishedChats {
            get {
                return ResourceManager.GetString("ConfigurationInstantMessaging_ArchiveFinishedChats", resourceCulture);
            }
        }
        
        public static string ConfigurationInstantMessaging_ArchiveGroupChatsOnly {
            get {
                return ResourceManager.GetString("ConfigurationInstantMessaging_ArchiveGroupChatsOnly", resourceCulture);
            }
        }
        
        public static string ConfigurationInstantMessaging_ArchivingHeader {
            get {
                return ResourceManager.GetString("ConfigurationInstantMessaging_ArchivingHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationInstantMessaging_FunctionNotAvailable {
            get {
                return ResourceManager.GetString("ConfigurationInstantMessaging_FunctionNotAvailable", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_AllCategoriesChecked {
            get {
                return ResourceManager.GetString("ConfigurationLogging_AllCategoriesChecked", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_AudioDevice {
            get {
                return ResourceManager.GetString("ConfigurationLogging_AudioDevice", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_Dashboard {
            get {
                return ResourceManager.GetString("ConfigurationLogging_Dashboard", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_DashboardOption {
            get {
                return ResourceManager.GetString("ConfigurationLogging_DashboardOption", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_DashboardOptionDescription {
            get {
                return ResourceManager.GetString("ConfigurationLogging_DashboardOptionDescription", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_Description {
            get {
                return ResourceManager.GetString("ConfigurationLogging_Description", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_FlushingLogfiles {
            get {
                return ResourceManager.GetString("ConfigurationLogging_FlushingLogfiles", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_Maintenance {
            get {
                return ResourceManager.GetString("ConfigurationLogging_Maintenance", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_Microphone {
            get {
                return ResourceManager.GetString("ConfigurationLogging_Microphone", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_OpenLogFolder {
            get {
                return ResourceManager.GetString("ConfigurationLogging_OpenLogFolder", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_ProblemReport {
            get {
                return ResourceManager.GetString("ConfigurationLogging_ProblemReport", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_RegisterForms {
            get {
                return ResourceManager.GetString("ConfigurationLogging_RegisterForms", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_RegisterOutlookFormsNotFound {
            get {
                return ResourceManager.GetString("ConfigurationLogging_RegisterOutlookFormsNotFound", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_SendLogsBtn {
            get {
                return ResourceManager.GetString("ConfigurationLogging_SendLogsBtn", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_SendLogsClientVersion {
            get {
                return ResourceManager.GetString("ConfigurationLogging_SendLogsClientVersion", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_SendLogsDescription {
            get {
                return ResourceManager.GetString("ConfigurationLogging_SendLogsDescription", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_SendLogsHardwareId {
            get {
                return ResourceManager.GetString("ConfigurationLogging_SendLogsHardwareId", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_SendLogsMailBodyDesc {
            get {
                return ResourceManager.GetString("ConfigurationLogging_SendLogsMailBodyDesc", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_SendLogsMailSubject {
            get {
                return ResourceManager.GetString("ConfigurationLogging_SendLogsMailSubject", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_SendLogsOfficeVersion {
            get {
                return ResourceManager.GetString("ConfigurationLogging_SendLogsOfficeVersion", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_SendLogsOperatingSystem {
            get {
                return ResourceManager.GetString("ConfigurationLogging_SendLogsOperatingSystem", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_SendLogsServerVersion {
            get {
                return ResourceManager.GetString("ConfigurationLogging_SendLogsServerVersion", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_SendLogsSystemInfo {
            get {
                return ResourceManager.GetString("ConfigurationLogging_SendLogsSystemInfo", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_SendLogsUp2Date {
            get {
                return ResourceManager.GetString("ConfigurationLogging_SendLogsUp2Date", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_SendLogsUp2DateAvailable {
            get {
                return ResourceManager.GetString("ConfigurationLogging_SendLogsUp2DateAvailable", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_SendLogsUp2DateExpired {
            get {
                return ResourceManager.GetString("ConfigurationLogging_SendLogsUp2DateExpired", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_SendLogsUp2DateNotAvailable {
            get {
                return ResourceManager.GetString("ConfigurationLogging_SendLogsUp2DateNotAvailable", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_Speaker {
            get {
                return ResourceManager.GetString("ConfigurationLogging_Speaker", resourceCulture);
            }
        }
        
        public static string ConfigurationLogging_UnregisterOutlookFormsNotFound {
            get {
                return ResourceManager.GetString("ConfigurationLogging_UnregisterOutlookFormsNotFound", resourceCulture);
            }
        }
        
        public static string ConfigurationMobileClient_ChangePassword {
            get {
                return ResourceManager.GetString("ConfigurationMobileClient_ChangePassword", resourceCulture);
            }
        }
        
        public static string ConfigurationMobileClient_Credentials {
            get {
                return ResourceManager.GetString("ConfigurationMobileClient_Credentials", resourceCulture);
            }
        }
        
        public static string ConfigurationMobileClient_Header {
            get {
                return ResourceManager.GetString("ConfigurationMobileClient_Header", resourceCulture);
            }
        }
        
        public static string ConfigurationMobileClient_Note1 {
            get {
                return ResourceManager.GetString("ConfigurationMobileClient_Note1", resourceCulture);
            }
        }
        
        public static string ConfigurationMobileClient_Note2 {
            get {
                return ResourceManager.GetString("ConfigurationMobileClient_Note2", resourceCulture);
            }
        }
        
        public static string ConfigurationMobileClient_NoteXPhoneConnectMobile {
            get {
                return ResourceManager.GetString("ConfigurationMobileClient_NoteXPhoneConnectMobile", resourceCulture);
            }
        }
        
        public static string ConfigurationMobileClient_NoXPhoneServerLogin {
            get {
                return ResourceManager.GetString("ConfigurationMobileClient_NoXPhoneServerLogin", resourceCulture);
            }
        }
        
        public static string ConfigurationMobileClient_Password {
            get {
                return ResourceManager.GetString("ConfigurationMobileClient_Password", resourceCulture);
            }
        }
        
        public static string ConfigurationMobileClient_PasswordHint {
            get {
                return ResourceManager.GetString("ConfigurationMobileClient_PasswordHint", resourceCulture);
            }
        }
        
        public static string ConfigurationMobileClient_Username {
            get {
                return ResourceManager.GetString("ConfigurationMobileClient_Username", resourceCulture);
            }
        }
        
        public static string ConfigurationMobileClient_WebAddress {
            get {
                return ResourceManager.GetString("ConfigurationMobileClient_WebAddress", resourceCulture);
            }
        }
        
        public static string ConfigurationMobileClient_XPhoneConnectMobileCredentials {
            get {
                return ResourceManager.GetString("ConfigurationMobileClient_XPhoneConnectMobileCredentials", resourceCulture);
            }
        }
        
        public static string ConfigurationNotifications_AllowTonesInGeneral {
            get {
                return ResourceManager.GetString("ConfigurationNotifications_AllowTonesInGeneral", resourceCulture);
            }
        }
        
        public static string ConfigurationNotifications_PlayRingtone {
            get {
                return ResourceManager.GetString("ConfigurationNotifications_PlayRingtone", resourceCulture);
            }
        }
        
        public static string ConfigurationNotifications_RingtoneExtern {
            get {
                return ResourceManager.GetString("ConfigurationNotifications_RingtoneExtern", resourceCulture);
            }
        }
        
        public static string ConfigurationNotifications_RingtoneIntern {
            get {
                return ResourceManager.GetString("ConfigurationNotifications_RingtoneIntern", resourceCulture);
            }
        }
        
        public static string ConfigurationNotifications_RingtoneMessage {
            get {
                return ResourceManager.GetString("ConfigurationNotifications_RingtoneMessage", resourceCulture);
            }
        }
        
        public static string ConfigurationNotifications_RingtoneOff {
            get {
                return ResourceManager.GetString("ConfigurationNotifications_RingtoneOff", resourceCulture);
            }
        }
        
        public static string ConfigurationNotifications_StopRingtonePlayback {
            get {
                return ResourceManager.GetString("ConfigurationNotifications_StopRingtonePlayback", resourceCulture);
            }
        }
        
        public static string ConfigurationNotifications_SuppressNewChatMessagesWhileOnDnD {
            get {
                return ResourceManager.GetString("ConfigurationNotifications_SuppressNewChatMessagesWhileOnDnD", resourceCulture);
            }
        }
        
        public static string ConfigurationNotifications_TonesHeader {
            get {
                return ResourceManager.GetString("ConfigurationNotifications_TonesHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_ACDControl {
            get {
                return ResourceManager.GetString("ConfigurationPresence_ACDControl", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_Activated {
            get {
                return ResourceManager.GetString("ConfigurationPresence_Activated", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_ActivatedChangeRestrictedAutomaticActivation {
            get {
                return ResourceManager.GetString("ConfigurationPresence_ActivatedChangeRestrictedAutomaticActivation", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_ActivatedChangeRestrictedCentralProfile {
            get {
                return ResourceManager.GetString("ConfigurationPresence_ActivatedChangeRestrictedCentralProfile", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_ActivateProfilesAutomatically {
            get {
                return ResourceManager.GetString("ConfigurationPresence_ActivateProfilesAutomatically", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_AddNewProfile {
            get {
                return ResourceManager.GetString("ConfigurationPresence_AddNewProfile", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_AppointmentSync {
            get {
                return ResourceManager.GetString("ConfigurationPresence_AppointmentSync", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_AppointmentSyncMethodClient {
            get {
                return ResourceManager.GetString("ConfigurationPresence_AppointmentSyncMethodClient", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_AppointmentSyncMethodServer {
            get {
                return ResourceManager.GetString("ConfigurationPresence_AppointmentSyncMethodServer", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_AutomaticCalenderSync {
            get {
                return ResourceManager.GetString("ConfigurationPresence_AutomaticCalenderSync", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_AutomaticProfileTemplates {
            get {
                return ResourceManager.GetString("ConfigurationPresence_AutomaticProfileTemplates", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_BtnCancel {
            get {
                return ResourceManager.GetString("ConfigurationPresence_BtnCancel", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_BtnOk {
            get {
                return ResourceManager.GetString("ConfigurationPresence_BtnOk", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_CalendarOptions {
            get {
                return ResourceManager.GetString("ConfigurationPresence_CalendarOptions", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_CalendarSyncIsRunning {
            get {
                return ResourceManager.GetString("ConfigurationPresence_CalendarSyncIsRunning", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_CalendarSyncOptionsTitle {
            get {
                return ResourceManager.GetString("ConfigurationPresence_CalendarSyncOptionsTitle", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_ChangeProfile {
            get {
                return ResourceManager.GetString("ConfigurationPresence_ChangeProfile", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_DefaultProfileTemplate {
            get {
                return ResourceManager.GetString("ConfigurationPresence_DefaultProfileTemplate", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_DeleteProfile {
            get {
                return ResourceManager.GetString("ConfigurationPresence_DeleteProfile", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_ExtendedActivateOfficePresence {
            get {
                return ResourceManager.GetString("ConfigurationPresence_ExtendedActivateOfficePresence", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_ExtendedHeader {
            get {
                return ResourceManager.GetString("ConfigurationPresence_ExtendedHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_Forwarding {
            get {
                return ResourceManager.GetString("ConfigurationPresence_Forwarding", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_InactivityMinutes {
            get {
                return ResourceManager.GetString("ConfigurationPresence_InactivityMinutes", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_MSTeamsLoginErrorText {
            get {
                return ResourceManager.GetString("ConfigurationPresence_MSTeamsLoginErrorText", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_MsTeamsRememberLogin {
            get {
                return ResourceManager.GetString("ConfigurationPresence_MsTeamsRememberLogin", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_MsTeamsSyncModeInfoText {
            get {
                return ResourceManager.GetString("ConfigurationPresence_MsTeamsSyncModeInfoText", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_NewPresenceProfilePattern {
            get {
                return ResourceManager.GetString("ConfigurationPresence_NewPresenceProfilePattern", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_NewProfileNote {
            get {
                return ResourceManager.GetString("ConfigurationPresence_NewProfileNote", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_NewProfileText {
            get {
                return ResourceManager.GetString("ConfigurationPresence_NewProfileText", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_NewProfileTitle {
            get {
                return ResourceManager.GetString("ConfigurationPresence_NewProfileTitle", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_NoDefaultMailClientHint {
            get {
                return ResourceManager.GetString("ConfigurationPresence_NoDefaultMailClientHint", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_NoNumber {
            get {
                return ResourceManager.GetString("ConfigurationPresence_NoNumber", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_NoSyncActive {
            get {
                return ResourceManager.GetString("ConfigurationPresence_NoSyncActive", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_NotAvailableInRemoteAppMode {
            get {
                return ResourceManager.GetString("ConfigurationPresence_NotAvailableInRemoteAppMode", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_O365RememberLogin {
            get {
                return ResourceManager.GetString("ConfigurationPresence_O365RememberLogin", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_Options {
            get {
                return ResourceManager.GetString("ConfigurationPresence_Options", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_PresenceOptionsAutoAwayMinutesErrorMessage {
            get {
                return ResourceManager.GetString("ConfigurationPresence_PresenceOptionsAutoAwayMinutesErrorMessage", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_PresenceOptionsTitle {
            get {
                return ResourceManager.GetString("ConfigurationPresence_PresenceOptionsTitle", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_PresenceStatus {
            get {
                return ResourceManager.GetString("ConfigurationPresence_PresenceStatus", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_ProfilesHeader {
            get {
                return ResourceManager.GetString("ConfigurationPresence_ProfilesHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_ProgramStartEnd {
            get {
                return ResourceManager.GetString("ConfigurationPresence_ProgramStartEnd", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_ScheduledInCalendar {
            get {
                return ResourceManager.GetString("ConfigurationPresence_ScheduledInCalendar", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SetToInactiveAfter {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SetToInactiveAfter", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SkypeSyncDeactivated {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SkypeSyncDeactivated", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SkypeSyncHeader {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SkypeSyncHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SkypeSyncLokalOneWay {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SkypeSyncLokalOneWay", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SkypeSyncLokalTwoWay {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SkypeSyncLokalTwoWay", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SkypeSyncOptions {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SkypeSyncOptions", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SkypeSyncOptionsHeader {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SkypeSyncOptionsHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SkypeSyncOptionsTitle {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SkypeSyncOptionsTitle", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SkypeSyncPhoneStatus {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SkypeSyncPhoneStatus", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SkypeSyncPresenceAndPhoneStatus {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SkypeSyncPresenceAndPhoneStatus", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SkypeSyncServerOneWay {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SkypeSyncServerOneWay", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SkypeSyncServerTwoWay {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SkypeSyncServerTwoWay", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_StartCalendarSync {
            get {
                return ResourceManager.GetString("ConfigurationPresence_StartCalendarSync", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SyncDaysInAdvance {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SyncDaysInAdvance", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SyncReceivedAppointmentsWithoutPatternsFalse {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SyncReceivedAppointmentsWithoutPatternsFalse", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SyncReceivedAppointmentsWithoutPatternsStateNotes {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SyncReceivedAppointmentsWithoutPatternsStateNotes", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SyncReceivedAppointmentsWithoutPatternsStateOutlook {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SyncReceivedAppointmentsWithoutPatternsStateOutlook", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SyncReceivedAppointmentsWithoutPatternsTrue {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SyncReceivedAppointmentsWithoutPatternsTrue", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SyncWithO365 {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SyncWithO365", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SyncWithO365Desc {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SyncWithO365Desc", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_SyncWithOnPrem {
            get {
                return ResourceManager.GetString("ConfigurationPresence_SyncWithOnPrem", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_TeamDesk {
            get {
                return ResourceManager.GetString("ConfigurationPresence_TeamDesk", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_TeamsSyncOptionsHeader {
            get {
                return ResourceManager.GetString("ConfigurationPresence_TeamsSyncOptionsHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_TeamsSyncOptionsPreviewHeader {
            get {
                return ResourceManager.GetString("ConfigurationPresence_TeamsSyncOptionsPreviewHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_UseDefaultProfileForMeetingInvitations {
            get {
                return ResourceManager.GetString("ConfigurationPresence_UseDefaultProfileForMeetingInvitations", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_UserPresenceRetrieveData {
            get {
                return ResourceManager.GetString("ConfigurationPresence_UserPresenceRetrieveData", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_UseSubjectAsTeamInfo {
            get {
                return ResourceManager.GetString("ConfigurationPresence_UseSubjectAsTeamInfo", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_UseSubjectAsTeamInfoDescription {
            get {
                return ResourceManager.GetString("ConfigurationPresence_UseSubjectAsTeamInfoDescription", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_WhenConsoleIsLocked {
            get {
                return ResourceManager.GetString("ConfigurationPresence_WhenConsoleIsLocked", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_WhenNoUserActivity {
            get {
                return ResourceManager.GetString("ConfigurationPresence_WhenNoUserActivity", resourceCulture);
            }
        }
    }
}
