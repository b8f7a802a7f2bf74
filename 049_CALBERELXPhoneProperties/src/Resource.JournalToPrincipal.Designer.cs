namespace CALBEREL.XPhone.Properties {
    
    
    public partial class Resource {
        
        public static string Journal_DeleteEntryMessage {
            get {
                return ResourceManager.GetString("Journal_DeleteEntryMessage", resourceCulture);
            }
        }
        
        public static string Journal_DeleteEntryTitle {
            get {
                return ResourceManager.GetString("Journal_DeleteEntryTitle", resourceCulture);
            }
        }
        
        public static string Journal_DeleteMultiEntryMessage {
            get {
                return ResourceManager.GetString("Journal_DeleteMultiEntryMessage", resourceCulture);
            }
        }
        
        public static string Journal_DeleteMultiEntryTitle {
            get {
                return ResourceManager.GetString("Journal_DeleteMultiEntryTitle", resourceCulture);
            }
        }
        
        public static string Journal_SubmitEntryToDatev {
            get {
                return ResourceManager.GetString("Journal_SubmitEntryToDatev", resourceCulture);
            }
        }
        
        public static string Journal_SubmitEntryToDatevToolTip {
            get {
                return ResourceManager.GetString("Journal_SubmitEntryToDatevToolTip", resourceCulture);
            }
        }
        
        public static string Journal_SubmitToDatev {
            get {
                return ResourceManager.GetString("Journal_SubmitToDatev", resourceCulture);
            }
        }
        
        public static string JournalToast_NewFax {
            get {
                return ResourceManager.GetString("JournalToast_NewFax", resourceCulture);
            }
        }
        
        public static string JournalToast_NewVoicemail {
            get {
                return ResourceManager.GetString("JournalToast_NewVoicemail", resourceCulture);
            }
        }
        
        public static string JournalToast_Show {
            get {
                return ResourceManager.GetString("JournalToast_Show", resourceCulture);
            }
        }
        
        public static string JumpList_MeetingNew {
            get {
                return ResourceManager.GetString("JumpList_MeetingNew", resourceCulture);
            }
        }
        
        public static string JumpList_MeetingNewToolTip {
            get {
                return ResourceManager.GetString("JumpList_MeetingNewToolTip", resourceCulture);
            }
        }
        
        public static string JumpList_ReminderNew {
            get {
                return ResourceManager.GetString("JumpList_ReminderNew", resourceCulture);
            }
        }
        
        public static string JumpList_ReminderNewToolTip {
            get {
                return ResourceManager.GetString("JumpList_ReminderNewToolTip", resourceCulture);
            }
        }
        
        public static string MeetingOptionsAllMembers {
            get {
                return ResourceManager.GetString("MeetingOptionsAllMembers", resourceCulture);
            }
        }
        
        public static string MeetingOptionsInternalMembers {
            get {
                return ResourceManager.GetString("MeetingOptionsInternalMembers", resourceCulture);
            }
        }
        
        public static string MeetingOptionsInternalMembersOnly {
            get {
                return ResourceManager.GetString("MeetingOptionsInternalMembersOnly", resourceCulture);
            }
        }
        
        public static string MeetingOptionsModeratorsOnly {
            get {
                return ResourceManager.GetString("MeetingOptionsModeratorsOnly", resourceCulture);
            }
        }
        
        public static string MessageDialog_Cancel {
            get {
                return ResourceManager.GetString("MessageDialog_Cancel", resourceCulture);
            }
        }
        
        public static string MessageDialog_No {
            get {
                return ResourceManager.GetString("MessageDialog_No", resourceCulture);
            }
        }
        
        public static string MessageDialog_Ok {
            get {
                return ResourceManager.GetString("MessageDialog_Ok", resourceCulture);
            }
        }
        
        public static string MessageDialog_Save {
            get {
                return ResourceManager.GetString("MessageDialog_Save", resourceCulture);
            }
        }
        
        public static string MessageDialog_Yes {
            get {
                return ResourceManager.GetString("MessageDialog_Yes", resourceCulture);
            }
        }
        
        public static string Messenger_ExecutableNotFound {
            get {
                return ResourceManager.GetString("Messenger_ExecutableNotFound", resourceCulture);
            }
        }
        
        public static string Msg_StartNotes {
            get {
                return ResourceManager.GetString("Msg_StartNotes", resourceCulture);
            }
        }
        
        public static string NullItem {
            get {
                return ResourceManager.GetString("NullItem", resourceCulture);
            }
        }
        
        public static string Office365BodyPhoneInvitation {
            get {
                return ResourceManager.GetString("Office365BodyPhoneInvitation", resourceCulture);
            }
        }
        
        public static string Office365BodyWebInvitation {
            get {
                return ResourceManager.GetString("Office365BodyWebInvitation", resourceCulture);
            }
        }
        
        public static string Office365BodyWebParticipationBrowser {
            get {
                return ResourceManager.GetString("Office365BodyWebParticipationBrowser", resourceCulture);
            }
        }
        
        public static string Office365BodyWebParticipationBrowserStep1 {
            get {
                return ResourceManager.GetString("Office365BodyWebParticipationBrowserStep1", resourceCulture);
            }
        }
        
        public static string Office365BodyWebParticipationBrowserStep2 {
            get {
                return ResourceManager.GetString("Office365BodyWebParticipationBrowserStep2", resourceCulture);
            }
        }
        
        public static string Office365BodyWebParticipationBrowserStep3 {
            get {
                return ResourceManager.GetString("Office365BodyWebParticipationBrowserStep3", resourceCulture);
            }
        }
        
        public static string Office365BodyWebParticipationBrowserStep4 {
            get {
                return ResourceManager.GetString("Office365BodyWebParticipationBrowserStep4", resourceCulture);
            }
        }
        
        public static string Office365BodyWebParticipationPhone {
            get {
                return ResourceManager.GetString("Office365BodyWebParticipationPhone", resourceCulture);
            }
        }
        
        public static string Office365BodyWebParticipationPhoneDesc {
            get {
                return ResourceManager.GetString("Office365BodyWebParticipationPhoneDesc", resourceCulture);
            }
        }
        
        public static string Office365BodyWebParticipationPhoneStep1 {
            get {
                return ResourceManager.GetString("Office365BodyWebParticipationPhoneStep1", resourceCulture);
            }
        }
        
        public static string Office365BodyWebParticipationPhoneStep2 {
            get {
                return ResourceManager.GetString("Office365BodyWebParticipationPhoneStep2", resourceCulture);
            }
        }
        
        public static string Office365BodyWebParticipationPhoneStep3 {
            get {
                return ResourceManager.GetString("Office365BodyWebParticipationPhoneStep3", resourceCulture);
            }
        }
        
        public static string Office365MeetingCreateBtn {
            get {
                return ResourceManager.GetString("Office365MeetingCreateBtn", resourceCulture);
            }
        }
        
        public static string Office365MeetingDesc {
            get {
                return ResourceManager.GetString("Office365MeetingDesc", resourceCulture);
            }
        }
        
        public static string Office365MeetingEnd {
            get {
                return ResourceManager.GetString("Office365MeetingEnd", resourceCulture);
            }
        }
        
        public static string Office365MeetingLanguage {
            get {
                return ResourceManager.GetString("Office365MeetingLanguage", resourceCulture);
            }
        }
        
        public static string Office365MeetingStart {
            get {
                return ResourceManager.GetString("Office365MeetingStart", resourceCulture);
            }
        }
        
        public static string Office365MeetingSubject {
            get {
                return ResourceManager.GetString("Office365MeetingSubject", resourceCulture);
            }
        }
        
        public static string Office365MeetingWindowTitle {
            get {
                return ResourceManager.GetString("Office365MeetingWindowTitle", resourceCulture);
            }
        }
        
        public static string Office365Subject {
            get {
                return ResourceManager.GetString("Office365Subject", resourceCulture);
            }
        }
        
        public static string OutlookMail_BodyDescSendLogs {
            get {
                return ResourceManager.GetString("OutlookMail_BodyDescSendLogs", resourceCulture);
            }
        }
        
        public static string OutlookMail_BodyDescSendQoSParameters {
            get {
                return ResourceManager.GetString("OutlookMail_BodyDescSendQoSParameters", resourceCulture);
            }
        }
        
        public static string OutlookMail_ErrorSendingLogs {
            get {
                return ResourceManager.GetString("OutlookMail_ErrorSendingLogs", resourceCulture);
            }
        }
        
        public static string OutlookMail_ErrorSendingQoSParameters {
            get {
                return ResourceManager.GetString("OutlookMail_ErrorSendingQoSParameters", resourceCulture);
            }
        }
        
        public static string OutlookMail_SubjectSendLogs {
            get {
                return ResourceManager.GetString("OutlookMail_SubjectSendLogs", resourceCulture);
            }
        }
        
        public static string OutlookMail_SubjectSendQoSParameters {
            get {
                return ResourceManager.GetString("OutlookMail_SubjectSendQoSParameters", resourceCulture);
            }
        }
        
        public static string OutlookMail_SystemInfo_AudioDevice {
            get {
                return ResourceManager.GetString("OutlookMail_SystemInfo_AudioDevice", resourceCulture);
            }
        }
        
        public static string OutlookMail_SystemInfo_ClientVersion {
            get {
                return ResourceManager.GetString("OutlookMail_SystemInfo_ClientVersion", resourceCulture);
            }
        }
        
        public static string OutlookMail_SystemInfo_HardwareId {
            get {
                return ResourceManager.GetString("OutlookMail_SystemInfo_HardwareId", resourceCulture);
            }
        }
        
        public static string OutlookMail_SystemInfo_OfficeVersion {
            get {
                return ResourceManager.GetString("OutlookMail_SystemInfo_OfficeVersion", resourceCulture);
            }
        }
        
        public static string OutlookMail_SystemInfo_OperatingSystem {
            get {
                return ResourceManager.GetString("OutlookMail_SystemInfo_OperatingSystem", resourceCulture);
            }
        }
        
        public static string OutlookMail_SystemInfo_ServerVersion {
            get {
                return ResourceManager.GetString("OutlookMail_SystemInfo_ServerVersion", resourceCulture);
            }
        }
        
        public static string OutlookMail_SystemInfo_Up2Date {
            get {
                return ResourceManager.GetString("OutlookMail_SystemInfo_Up2Date", resourceCulture);
            }
        }
        
        public static string OutlookMail_SystemInfo_Up2DateAvailable {
            get {
                return ResourceManager.GetString("OutlookMail_SystemInfo_Up2DateAvailable", resourceCulture);
            }
        }
        
        public static string OutlookMail_SystemInfo_Up2DateExpired {
            get {
                return ResourceManager.GetString("OutlookMail_SystemInfo_Up2DateExpired", resourceCulture);
            }
        }
        
        public static string OutlookMail_SystemInfo_Up2DateNotAvailable {
            get {
                return ResourceManager.GetString("OutlookMail_SystemInfo_Up2DateNotAvailable", resourceCulture);
            }
        }
        
        public static string OutlookMail_TitleDescription {
            get {
                return ResourceManager.GetString("OutlookMail_TitleDescription", resourceCulture);
            }
        }
        
        public static string OutlookMail_TitleSystemInfo {
            get {
                return ResourceManager.GetString("OutlookMail_TitleSystemInfo", resourceCulture);
            }
        }
        
        public static string PhoneEntryType_Additional1 {
            get {
                return ResourceManager.GetString("PhoneEntryType_Additional1", resourceCulture);
            }
        }
        
        public static string PhoneEntryType_Additional2 {
            get {
                return ResourceManager.GetString("PhoneEntryType_Additional2", resourceCulture);
            }
        }
        
        public static string PhoneEntryType_Fax {
            get {
                return ResourceManager.GetString("PhoneEntryType_Fax", resourceCulture);
            }
        }
        
        public static string PhoneEntryType_Fax2 {
            get {
                return ResourceManager.GetString("PhoneEntryType_Fax2", resourceCulture);
            }
        }
        
        public static string PhoneEntryType_Fax3 {
            get {
                return ResourceManager.GetString("PhoneEntryType_Fax3", resourceCulture);
            }
        }
        
        public static string PhoneEntryType_Home {
            get {
                return ResourceManager.GetString("PhoneEntryType_Home", resourceCulture);
            }
        }
        
        public static string PhoneEntryType_Mobile {
            get {
                return ResourceManager.GetString("PhoneEntryType_Mobile", resourceCulture);
            }
        }
        
        public static string PhoneEntryType_Office {
            get {
                return ResourceManager.GetString("PhoneEntryType_Office", resourceCulture);
            }
        }
        
        public static string PhoneEntryType_Private {
            get {
                return ResourceManager.GetString("PhoneEntryType_Private", resourceCulture);
            }
        }
        
        public static string PhoneEntryType_Voicemail {
            get {
                return ResourceManager.GetString("PhoneEntryType_Voicemail", resourceCulture);
            }
        }
        
        public static string PopOutConversation_ScreensharingConnecting {
            get {
                return ResourceManager.GetString("PopOutConversation_ScreensharingConnecting", resourceCulture);
            }
        }
        
        public static string PopOutConversation_ScreensharingFullControl {
            get {
                return ResourceManager.GetString("PopOutConversation_ScreensharingFullControl", resourceCulture);
            }
        }
        
        public static string Principal_ACDProvider {
            get {
                return ResourceManager.GetString("Principal_ACDProvider", resourceCulture);
            }
        }
        
        public static string Principal_ACDStateAfterCall {
            get {
                return ResourceManager.GetString("Principal_ACDStateAfterCall", resourceCulture);
            }
        }
        
        public static string Principal_ACDStateBusy {
            get {
                return ResourceManager.GetString("Principal_ACDStateBusy", resourceCulture);
            }
        }
        
        public static string Principal_ACDStateNone {
            get {
                return ResourceManager.GetString("Principal_ACDStateNone", resourceCulture);
            }
        }
        
        public static string Principal_ACDStateNotAvailable {
            get {
                return ResourceManager.GetString("Principal_ACDStateNotAvailable", resourceCulture);
            }
        }
        
        public static string Principal_ACDStateReady {
            get {
                return ResourceManager.GetString("Principal_ACDStateReady", resourceCulture);
            }
        }
        
        public static string Principal_ActiveDevice {
            get {
                return ResourceManager.GetString("Principal_ActiveDevice", resourceCulture);
            }
        }
        
        public static string Principal_ApplicationClose {
            get {
                return ResourceManager.GetString("Principal_ApplicationClose", resourceCulture);
            }
        }
        
        public static string Principal_Appointments {
            get {
                return ResourceManager.GetString("Principal_Appointments", resourceCulture);
            }
        }
        
        public static string Principal_AppointmentsAllDayEvent {
            get {
                return ResourceManager.GetString("Principal_AppointmentsAllDayEvent", resourceCulture);
            }
        }
        
        public static string Principal_AttachmentTooltip {
            get {
                return ResourceManager.GetString("Principal_AttachmentTooltip", resourceCulture);
            }
        }
        
        public static string Principal_AutoDeviceChanged {
            get {
                return ResourceManager.GetString("Principal_AutoDeviceChanged", resourceCulture);
            }
        }
        
        public static string Principal_CannotRemoveContactFromWellKnownGroup {
            get {
                return ResourceManager.GetString("Principal_CannotRemoveContactFromWellKnownGroup", resourceCulture);
            }
        }
        
        public static string Principal_CannotRemoveWellKnownGroup {
            get {
                return ResourceManager.GetString("Principal_CannotRemoveWellKnownGroup", resourceCulture);
            }
        }
        
        public static string Principal_CannotRenameGroupToWellKnown {
            get {
                return ResourceManager.GetString("Principal_CannotRenameGroupToWellKnown", resourceCulture);
            }
        }
        
        public static string Principal_CannotRenameWellKnownGroup {
            get {
                return ResourceManager.GetString("Principal_CannotRenameWellKnownGroup", resourceCulture);
            }
        }
        
        public static string Principal_CannotStartNotesAgent_NotFound {
            get {
                return ResourceManager.GetString("Principal_CannotStartNotesAgent_NotFound", resourceCulture);
            }
        }
        
        public static string Principal_CannotStartNotesAgent_Repeat {
            get {
                return ResourceManager.GetString("Principal_CannotStartNotesAgent_Repeat", resourceCulture);
            }
        }
        
        public static string Principal_ChangeDeviceDeniedEndCalls {
            get {
                return ResourceManager.GetString("Principal_ChangeDeviceDeniedEndCalls", resourceCulture);
            }
        }
        
        public static string Principal_ClientDateTimeInvalid {
            get {
                return ResourceManager.GetString("Principal_ClientDateTimeInvalid", resourceCulture);
            }
        }
        
        public static string Principal_CompanyInfo {
            get {
                return ResourceManager.GetString("Principal_CompanyInfo", resourceCulture);
            }
        }
        
        public static string Principal_ConferenceActiveSpeaker {
            get {
                return ResourceManager.GetString("Principal_ConferenceActiveSpeaker", resourceCulture);
            }
        }
        
        public static string Principal_ConfigurationDialogOpenCommand {
            get {
                return ResourceManager.GetString("Principal_ConfigurationDialogOpenCommand", resourceCulture);
            }
        }
        
        public static string Principal_ConfigurationOpenTooltip {
            get {
                return ResourceManager.GetString("Principal_ConfigurationOpenTooltip", resourceCulture);
            }
        }
        
        public static string Principal_ContactAddedToGroup {
            get {
                return ResourceManager.GetString("Principal_ContactAddedToGroup", resourceCulture);
            }
        }
        
        public static string Principal_ContactEditorCompany {
            get {
                return ResourceManager.GetString("Principal_ContactEditorCompany", resourceCulture);
            }
        }
        
        public static string Principal_ContactEditorDepartment {
            get {
                return ResourceManager.GetString("Principal_ContactEditorDepartment", resourceCulture);
            }
        }
        
        public static string Principal_ContactEditorEmail {
            get {
                return ResourceManager.GetString("Principal_ContactEditorEmail", resourceCulture);
            }
        }
        
        public static string Principal_ContactEditorFax {
            get {
                return ResourceManager.GetString("Principal_ContactEditorFax", resourceCulture);
            }
        }
        
        public static string Principal_ContactEditorFirstName {
            get {
                return ResourceManager.GetString("Principal_ContactEditorFirstName", resourceCulture);
            }
        }
        
        public static string Principal_ContactEditorGroupName {
            get {
                return ResourceManager.GetString("Principal_ContactEditorGroupName", resourceCulture);
            }
        }
        
        public static string Principal_ContactEditorHomePhone {
            get {
                return ResourceManager.GetString("Principal_ContactEditorHomePhone", resourceCulture);
            }
        }
        
        public static string Principal_ContactEditorLastName {
            get {
                return ResourceManager.GetString("Principal_ContactEditorLastName", resourceCulture);
            }
        }
        
        public static string Principal_ContactEditorMobilePhone {
            get {
                return ResourceManager.GetString("Principal_ContactEditorMobilePhone", resourceCulture);
            }
        }
        
        public static string Principal_ContactEditorNewContactTitle {
            get {
                return ResourceManager.GetString("Principal_ContactEditorNewContactTitle", resourceCulture);
            }
        }
        
        public static string Principal_ContactEditorOfficePhone {
            get {
                return ResourceManager.GetString("Principal_ContactEditorOfficePhone", resourceCulture);
            }
        }
        
        public static string Principal_ContactEditorTitle {
            get {
                return ResourceManager.GetString("Principal_ContactEditorTitle", resourceCulture);
            }
        }
        
        public static string Principal_ContactList {
            get {
                return ResourceManager.GetString("Principal_ContactList", resourceCulture);
            }
        }
        
        public static string Principal_ContactRequest {
            get {
                return ResourceManager.GetString("Principal_ContactRequest", resourceCulture);
            }
        }
        
        public static string Principal_Contacts {
            get {
                return ResourceManager.GetString("Principal_Contacts", resourceCulture);
            }
        }
        
        public static string Principal_ContactsAddedToGroup {
            get {
                return ResourceManager.GetString("Principal_ContactsAddedToGroup", resourceCulture);
            }
        }
        
        public static string Principal_ContactsAddedToGroup2 {
            get {
                return ResourceManager.GetString("Principal_ContactsAddedToGroup2", resourceCulture);
            }
        }
        
        public static string Principal_ContactsAddNewContactToGroupTooltip {
            get {
                return ResourceManager.GetString("Principal_ContactsAddNewContactToGroupTooltip", resourceCulture);
            }
        }
        
        public static string Principal_ContactsChangePresenceAndTeamInfo {
            get {
                return ResourceManager.GetString("Principal_ContactsChangePresenceAndTeamInfo", resourceCulture);
            }
        }
        
        public static string Principal_ContactsContactRemovalConfirmation {
            get {
                return ResourceManager.GetString("Principal_ContactsContactRemovalConfirmation", resourceCulture);
            }
        }
        
        public static string Principal_ContactsContactsRemovalConfirmation {
            get {
                return ResourceManager.GetString("Principal_ContactsContactsRemovalConfirmation", resourceCulture);
            }
        }
        
        public static string Principal_ContactsConversationTheme {
            get {
                return ResourceManager.GetString("Principal_ContactsConversationTheme", resourceCulture);
            }
        }
        
        public static string Principal_ContactsCreateNewGroupTooltip {
            get {
                return ResourceManager.GetString("Principal_ContactsCreateNewGroupTooltip", resourceCulture);
            }
        }
        
        public static string Principal_ContactsEmptyGroupInfo {
            get {
                return ResourceManager.GetString("Principal_ContactsEmptyGroupInfo", resourceCulture);
            }
        }
        
        public static string Principal_ContactsGroupRemovalConfirmation {
            get {
                return ResourceManager.GetString("Principal_ContactsGroupRemovalConfirmation", resourceCulture);
            }
        }
        
        public static string Principal_ContactsMovedToGroup {
            get {
                return ResourceManager.GetString("Principal_ContactsMovedToGroup", resourceCulture);
            }
        }
        
        public static string Principal_ContactsMovedToGroup2 {
            get {
                return ResourceManager.GetString("Principal_ContactsMovedToGroup2", resourceCulture);
            }
        }
        
        public static string Principal_ContactsOpenChatTooltip {
            get {
                return ResourceManager.GetString("Principal_ContactsOpenChatTooltip", resourceCulture);
            }
        }
        
        public static string Principal_ContactsOpenContactTooltip {
            get {
                return ResourceManager.GetString("Principal_ContactsOpenContactTooltip", resourceCulture);
            }
        }
        
        public static string Principal_ContactsRemoveContactFromGroup {
            get {
                return ResourceManager.GetString("Principal_ContactsRemoveContactFromGroup", resourceCulture);
            }
        }
        
        public static string Principal_ContactsRemovedFromGroup {
            get {
                return ResourceManager.GetString("Principal_ContactsRemovedFromGroup", resourceCulture);
            }
        }
        
        public static string Principal_ContactsRemovedFromGroup2 {
            get {
                return ResourceManager.GetString("Principal_ContactsRemovedFromGroup2", resourceCulture);
            }
        }
        
        public static string Principal_ContactsRemoveGroup {
            get {
                return ResourceManager.GetString("Principal_ContactsRemoveGroup", resourceCulture);
            }
        }
        
        public static string Principal_ContactsRemoveGroupTooltip {
            get {
                return ResourceManager.GetString("Principal_ContactsRemoveGroupTooltip", resourceCulture);
            }
        }
        
        public static string Principal_ContactsSaveContact {
            get {
                return ResourceManager.GetString("Principal_ContactsSaveContact", resourceCulture);
            }
        }
        
        public static string Principal_ContactsSendEmail {
            get {
                return ResourceManager.GetString("Principal_ContactsSendEmail", resourceCulture);
            }
        }
        
        public static string Principal_ContactsSendFax {
            get {
                return ResourceManager.GetString("Principal_ContactsSendFax", resourceCulture);
            }
        }
        
        public static string Principal_ContactsSendSms {
            get {
                return ResourceManager.GetString("Principal_ContactsSendSms", resourceCulture);
            }
        }
        
        public static string Principal_ContactsShareDesktop {
            get {
                return ResourceManager.GetString("Principal_ContactsShareDesktop", resourceCulture);
            }
        }
        
        public static string Principal_ConversationAcceptCall {
            get {
                return ResourceManager.GetString("Principal_ConversationAcceptCall", resourceCulture);
            }
        }
        
        public static string Principal_ConversationActiveCall {
            get {
                return ResourceManager.GetString("Principal_ConversationActiveCall", resourceCulture);
            }
        }
        
        public static string Principal_ConversationAppointToModerator {
            get {
                return ResourceManager.GetString("Principal_ConversationAppointToModerator", resourceCulture);
            }
        }
        
        public static string Principal_ConversationBlindTransfer {
            get {
                return ResourceManager.GetString("Principal_ConversationBlindTransfer", resourceCulture);
            }
        }
        
        public static string Principal_ConversationBlindTransferTooltip {
            get {
                return ResourceManager.GetString("Principal_ConversationBlindTransferTooltip", resourceCulture);
            }
        }
        
        public static string Principal_ConversationCallOnHold {
            get {
                return ResourceManager.GetString("Principal_ConversationCallOnHold", resourceCulture);
            }
        }
        
        public static string Principal_ConversationChatClosedByModerator {
            get {
                return ResourceManager.GetString("Principal_ConversationChatClosedByModerator", resourceCulture);
            }
        }
        
        public static string Principal_ConversationChatFriday {
            get {
                return ResourceManager.GetString("Principal_ConversationChatFriday", resourceCulture);
            }
        }
        
        public static string Principal_ConversationChatMonday {
            get {
                return ResourceManager.GetString("Principal_ConversationChatMonday", resourceCulture);
            }
        }
        
        public static string Principal_ConversationChatNewMessagesArrived {
            get {
                return ResourceManager.GetString("Principal_ConversationChatNewMessagesArrived", resourceCulture);
            }
        }
        
        public static string Principal_ConversationChatRunningOnOtherClient {
            get {
                return ResourceManager.GetString("Principal_ConversationChatRunningOnOtherClient", resourceCulture);
            }
        }
        
        public static string Principal_ConversationChatRunningOnOtherClient1 {
            get {
                return ResourceManager.GetString("Principal_ConversationChatRunningOnOtherClient1", resourceCulture);
            }
        }
        
        public static string Principal_ConversationChatSaturday {
            get {
                return ResourceManager.GetString("Principal_ConversationChatSaturday", resourceCulture);
            }
        }
        
        public static string Principal_ConversationChatShowNewMessages {
            get {
                return ResourceManager.GetString("Principal_ConversationChatShowNewMessages", resourceCulture);
            }
        }
        
        public static string Principal_ConversationChatSignalingInfo {
            get {
                return ResourceManager.GetString("Principal_ConversationChatSignalingInfo", resourceCulture);
            }
        }
        
        public static string Principal_ConversationChatSunday {
            get {
                return ResourceManager.GetString("Principal_ConversationChatSunday", resourceCulture);
            }
        }
        
        public static string Principal_ConversationChatThursday {
            get {
                return ResourceManager.GetString("Principal_ConversationChatThursday", resourceCulture);
            }
        }
        
        public static string Principal_ConversationChatTuesday {
            get {
                return ResourceManager.GetString("Principal_ConversationChatTuesday", resourceCulture);
            }
        }
        
        public static string Principal_ConversationChatWednesday {
            get {
                return ResourceManager.GetString("Principal_ConversationChatWednesday", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConference {
            get {
                return ResourceManager.GetString("Principal_ConversationConference", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConferenceAccessDataMember {
            get {
                return ResourceManager.GetString("Principal_ConversationConferenceAccessDataMember", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConferenceAccessDataMembers {
            get {
                return ResourceManager.GetString("Principal_ConversationConferenceAccessDataMembers", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConferenceAccessDataModerator {
            get {
                return ResourceManager.GetString("Principal_ConversationConferenceAccessDataModerator", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConferenceAdditionalInfo {
            get {
                return ResourceManager.GetString("Principal_ConversationConferenceAdditionalInfo", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConferenceDate {
            get {
                return ResourceManager.GetString("Principal_ConversationConferenceDate", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConferenceDialInId {
            get {
                return ResourceManager.GetString("Principal_ConversationConferenceDialInId", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConferenceDialInNumber {
            get {
                return ResourceManager.GetString("Principal_ConversationConferenceDialInNumber", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConferenceInvitation {
            get {
                return ResourceManager.GetString("Principal_ConversationConferenceInvitation", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConferenceNavigateToWebMeetingUrl {
            get {
                return ResourceManager.GetString("Principal_ConversationConferenceNavigateToWebMeetingUrl", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConferencePin {
            get {
                return ResourceManager.GetString("Principal_ConversationConferencePin", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConferenceRoom {
            get {
                return ResourceManager.GetString("Principal_ConversationConferenceRoom", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConferenceSubject {
            get {
                return ResourceManager.GetString("Principal_ConversationConferenceSubject", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConferenceWebMeetingUrl {
            get {
                return ResourceManager.GetString("Principal_ConversationConferenceWebMeetingUrl", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConferenceYourModeratorPin {
            get {
                return ResourceManager.GetString("Principal_ConversationConferenceYourModeratorPin", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConsultation {
            get {
                return ResourceManager.GetString("Principal_ConversationConsultation", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConsultationTooltip {
            get {
                return ResourceManager.GetString("Principal_ConversationConsultationTooltip", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConvertGroupChatToMeeting {
            get {
                return ResourceManager.GetString("Principal_ConversationConvertGroupChatToMeeting", resourceCulture);
            }
        }
        
        public static string Principal_ConversationConvertGroupChatToMeetingBy {
            get {
                return ResourceManager.GetString("Principal_ConversationConvertGroupChatToMeetingBy", resourceCulture);
            }
        }
        
        public static string Principal_ConversationCopyCallNumber {
            get {
                return ResourceManager.GetString("Principal_ConversationCopyCallNumber", resourceCulture);
            }
        }
        
        public static string Principal_ConversationCopyCallNumberToolTip {
            get {
                return ResourceManager.GetString("Principal_ConversationCopyCallNumberToolTip", resourceCulture);
            }
        }
        
        public static string Principal_ConversationDashboardClose {
            get {
                return ResourceManager.GetString("Principal_ConversationDashboardClose", resourceCulture);
            }
        }
        
        public static string Principal_ConversationDashboardCloseTooltip {
            get {
                return ResourceManager.GetString("Principal_ConversationDashboardCloseTooltip", resourceCulture);
            }
        }
        
        public static string Principal_ConversationDashboardOpen {
            get {
                return ResourceManager.GetString("Principal_ConversationDashboardOpen", resourceCulture);
            }
        }
        
        public static string Principal_ConversationDashboardOpenTooltip {
            get {
                return ResourceManager.GetString("Principal_ConversationDashboardOpenTooltip", resourceCulture);
            }
        }
        
        public static string Principal_ConversationErrorDownloadingImage {
            get {
                return ResourceManager.GetString("Principal_ConversationErrorDownloadingImage", resourceCulture);
            }
        }
        
        public static string Principal_ConversationEstablishingConnection {
            get {
                return ResourceManager.GetString("Principal_ConversationEstablishingConnection", resourceCulture);
            }
        }
        
        public static string Principal_ConversationGroupChatEnded {
            get {
                return ResourceManager.GetString("Principal_ConversationGroupChatEnded", resourceCulture);
            }
        }
        
        public static string Principal_ConversationHideChat {
            get {
                return ResourceManager.GetString("Principal_ConversationHideChat", resourceCulture);
            }
        }
        
        public static string Principal_ConversationHideChatTooltip {
            get {
                return ResourceManager.GetString("Principal_ConversationHideChatTooltip", resourceCulture);
            }
        }
        
        public static string Principal_ConversationHourAbbrevation {
            get {
                return ResourceManager.GetString("Principal_ConversationHourAbbrevation", resourceCulture);
            }
        }
    }
}
