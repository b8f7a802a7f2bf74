namespace CALBEREL.XPhone.Properties {
    public partial class Resource {
        
        public static string ConfigurationPresence_WhenProgramEnds {
            get {
                return ResourceManager.GetString("ConfigurationPresence_WhenProgramEnds", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_WhenProgramStarts {
            get {
                return ResourceManager.GetString("ConfigurationPresence_WhenProgramStarts", resourceCulture);
            }
        }
        
        public static string ConfigurationPresence_XpSyncNotesNotFound {
            get {
                return ResourceManager.GetString("ConfigurationPresence_XpSyncNotesNotFound", resourceCulture);
            }
        }
        
        public static string ConfigurationPresenseAppointments_AppointmentsList {
            get {
                return ResourceManager.GetString("ConfigurationPresenseAppointments_AppointmentsList", resourceCulture);
            }
        }
        
        public static string ConfigurationPresenseAppointments_Button {
            get {
                return ResourceManager.GetString("ConfigurationPresenseAppointments_Button", resourceCulture);
            }
        }
        
        public static string ConfigurationPresenseAppointments_Category {
            get {
                return ResourceManager.GetString("ConfigurationPresenseAppointments_Category", resourceCulture);
            }
        }
        
        public static string ConfigurationPresenseAppointments_CreatedBy {
            get {
                return ResourceManager.GetString("ConfigurationPresenseAppointments_CreatedBy", resourceCulture);
            }
        }
        
        public static string ConfigurationPresenseAppointments_Ok {
            get {
                return ResourceManager.GetString("ConfigurationPresenseAppointments_Ok", resourceCulture);
            }
        }
        
        public static string ConfigurationPresenseAppointments_PresenceState {
            get {
                return ResourceManager.GetString("ConfigurationPresenseAppointments_PresenceState", resourceCulture);
            }
        }
        
        public static string ConfigurationPresenseAppointments_Refresh {
            get {
                return ResourceManager.GetString("ConfigurationPresenseAppointments_Refresh", resourceCulture);
            }
        }
        
        public static string ConfigurationPresenseAppointments_Title {
            get {
                return ResourceManager.GetString("ConfigurationPresenseAppointments_Title", resourceCulture);
            }
        }
        
        public static string ConfigurationPresenseAppointments_ValidTo {
            get {
                return ResourceManager.GetString("ConfigurationPresenseAppointments_ValidTo", resourceCulture);
            }
        }
        
        public static string ConfigurationSms_ConfirmationMail {
            get {
                return ResourceManager.GetString("ConfigurationSms_ConfirmationMail", resourceCulture);
            }
        }
        
        public static string ConfigurationSms_ConfirmationMailOnFailure {
            get {
                return ResourceManager.GetString("ConfigurationSms_ConfirmationMailOnFailure", resourceCulture);
            }
        }
        
        public static string ConfigurationSms_ConfirmationMailOnSuccess {
            get {
                return ResourceManager.GetString("ConfigurationSms_ConfirmationMailOnSuccess", resourceCulture);
            }
        }
        
        public static string ConfigurationSms_NotificationExplanationText {
            get {
                return ResourceManager.GetString("ConfigurationSms_NotificationExplanationText", resourceCulture);
            }
        }

        public static string ConfigurationSms_OtherNumbersource {
            get {
                return ResourceManager.GetString("ConfigurationSms_OtherNumbersource", resourceCulture);
            }
        }
        
        public static string ConfigurationSms_ReceivingHeader {
            get {
                return ResourceManager.GetString("ConfigurationSms_ReceivingHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationSms_SenderExplanationText {
            get {
                return ResourceManager.GetString("ConfigurationSms_SenderExplanationText", resourceCulture);
            }
        }
        
        public static string ConfigurationSms_SendingHeader {
            get {
                return ResourceManager.GetString("ConfigurationSms_SendingHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationSms_UserMasterDataNumberSource {
            get {
                return ResourceManager.GetString("ConfigurationSms_UserMasterDataNumberSource", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_ActiveMessage {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_ActiveMessage", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_AddressMyName {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_AddressMyName", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_AllowRemoteAccess {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_AllowRemoteAccess", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_Always {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_Always", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_Announcement {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_Announcement", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_CentralAnnouncementPlayRecordDescrption {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_CentralAnnouncementPlayRecordDescrption", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_Description {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_Description", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_EmailHint {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_EmailHint", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_EmailsHint {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_EmailsHint", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_FunctionNotAvailable {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_FunctionNotAvailable", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_GreetingEditorActionAfterAnnouncementHeader {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorActionAfterAnnouncementHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_GreetingEditorActiveKeysWhileAnnouncementHeader {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorActiveKeysWhileAnnouncementHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_GreetingEditorAddressMyAnnouncement {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorAddressMyAnnouncement", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_GreetingEditorAnnouncementHeader {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorAnnouncementHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_GreetingEditorAnnouncementTextHeader {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorAnnouncementTextHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_GreetingEditorCloseButton {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorCloseButton", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_GreetingEditorHangUp {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorHangUp", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_GreetingEditorKey {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorKey", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_GreetingEditorNoAction {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorNoAction", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_GreetingEditorNoPreviewAvailable {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorNoPreviewAvailable", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_GreetingEditorRecord {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorRecord", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_GreetingEditorSaveButton {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorSaveButton", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_GreetingEditorSaveSettingsPrompt {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorSaveSettingsPrompt", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_GreetingEditorSaveSettingsPromptTitle {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorSaveSettingsPromptTitle", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_GreetingEditorSettingsNotSaved {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorSettingsNotSaved", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_GreetingEditorSettingsSaved {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorSettingsSaved", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_GreetingEditorTransferToAnnouncement {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorTransferToAnnouncement", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_GreetingEditorTransferToCustomnumber {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorTransferToCustomnumber", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_GreetingEditorTransferToHomeofficenumber {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorTransferToHomeofficenumber", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_GreetingEditorTransferToMobilenumber {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorTransferToMobilenumber", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_GreetingEditorTransferToOtherAnnounceme {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorTransferToOtherAnnounceme", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_GreetingEditorTransferToPrivatenumber {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorTransferToPrivatenumber", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_GreetingEditorWriteTextToRemindAnnouncement {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_GreetingEditorWriteTextToRemindAnnouncement", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_HangUp {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_HangUp", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_ManageAnnouncement {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_ManageAnnouncement", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_ManageAnnouncementTitle {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_ManageAnnouncementTitle", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_ModuleName {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_ModuleName", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_MyPhoneNumber {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_MyPhoneNumber", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_NoAnnouncementToDownload {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_NoAnnouncementToDownload", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_NoAnnouncementToDownloadTitle {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_NoAnnouncementToDownloadTitle", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_NoDirectAccessNumberEntered {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_NoDirectAccessNumberEntered", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_NotConfigured {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_NotConfigured", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_NotificationAlways {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_NotificationAlways", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_NotificationHeader {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_NotificationHeader", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_NotificationOff {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_NotificationOff", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_NotificationOnlyWithMessage {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_NotificationOnlyWithMessage", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_NotificationPerEmail {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_NotificationPerEmail", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_NotificationPerSMS {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_NotificationPerSMS", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_Only {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_Only", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_OwnNameNotRecordedHint {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_OwnNameNotRecordedHint", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_OwnNameNotRecordedYet {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_OwnNameNotRecordedYet", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_OwnNameRecorderCloseButton {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_OwnNameRecorderCloseButton", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_OwnNameRecorderDownload {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_OwnNameRecorderDownload", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_OwnNameRecorderDownloadBtn {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_OwnNameRecorderDownloadBtn", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_OwnNameRecorderHangUp {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_OwnNameRecorderHangUp", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_OwnNameRecorderHint {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_OwnNameRecorderHint", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_OwnNameRecorderPlayback {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_OwnNameRecorderPlayback", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_OwnNameRecorderRecord {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_OwnNameRecorderRecord", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_OwnNameRecorderSaveButton {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_OwnNameRecorderSaveButton", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_OwnNameRecorderStatusCanceled {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_OwnNameRecorderStatusCanceled", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_OwnNameRecorderStatusPressSave {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_OwnNameRecorderStatusPressSave", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_OwnNameRecorderStatusPressStop {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_OwnNameRecorderStatusPressStop", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_OwnNameRecorderStopRecording {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_OwnNameRecorderStopRecording", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_OwnNameRecorderTitle {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_OwnNameRecorderTitle", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_OwnNameRecorderUpload {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_OwnNameRecorderUpload", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_OwnNameRecorderUploadBtn {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_OwnNameRecorderUploadBtn", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_OwnNameRecorderVoiceFile {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_OwnNameRecorderVoiceFile", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_PARecorderTitle {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_PARecorderTitle", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_PersonalAnnouncementDownload {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_PersonalAnnouncementDownload", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_PersonalAnnouncementPlayback {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_PersonalAnnouncementPlayback", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_PersonalAnnouncementRecord {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_PersonalAnnouncementRecord", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_PersonalAnnouncementStatusPressSave {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_PersonalAnnouncementStatusPressSave", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_PersonalAnnouncementStatusPressStop {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_PersonalAnnouncementStatusPressStop", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_PersonalAnnouncementStopRecording {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_PersonalAnnouncementStopRecording", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_PersonalAnnouncementUpload {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_PersonalAnnouncementUpload", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_PesonalAnnouncementStatusCanceled {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_PesonalAnnouncementStatusCanceled", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_PinAlwaysCheck {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_PinAlwaysCheck", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_PinHint {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_PinHint", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_PlaybackCloseButton {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_PlaybackCloseButton", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_PlaybackGreetingHint {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_PlaybackGreetingHint", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_PlaybackGreetingTitle {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_PlaybackGreetingTitle", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RecordMessage {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RecordMessage", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RecordOrPlayOwnName {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RecordOrPlayOwnName", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RecordOrPlayPersonalAnnouncement {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RecordOrPlayPersonalAnnouncement", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RecordStatusCancel {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RecordStatusCancel", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RecordStatusListenToAnnouncement {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RecordStatusListenToAnnouncement", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RecordStatusListenToName {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RecordStatusListenToName", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RecordStatusOr {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RecordStatusOr", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RecordStatusPlayOwnName {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RecordStatusPlayOwnName", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RecordStatusPress {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RecordStatusPress", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RecordStatusRecordAgain {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RecordStatusRecordAgain", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RecordStatusRecordAnnouncement {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RecordStatusRecordAnnouncement", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RecordStatusRecordName {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RecordStatusRecordName", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RecordStatusSave {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RecordStatusSave", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RecordStatusStop {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RecordStatusStop", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RecordStatusTakeCallAndRecordAnnouncement {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RecordStatusTakeCallAndRecordAnnouncement", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RecordStatusTakeCallAndRecordName {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RecordStatusTakeCallAndRecordName", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RecordStatusToConfirmRecord {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RecordStatusToConfirmRecord", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RecordStatusToFinishRecord {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RecordStatusToFinishRecord", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RemoteAccessDenied {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RemoteAccessDenied", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RemoteAccessHeader {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RemoteAccessHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_RemoteAccessHint {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_RemoteAccessHint", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_ReplacementHint {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_ReplacementHint", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_SendEmailToAddress {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SendEmailToAddress", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_SendSmsToMobile {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SendSmsToMobile", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_SendSmsToMobileNoMessageLeft {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SendSmsToMobileNoMessageLeft", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_SetEmail {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SetEmail", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_SetPin {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SetPin", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_SetPinCancel {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SetPinCancel", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_SetPinExplanation {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SetPinExplanation", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_SetPinHint {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SetPinHint", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_SetPinNewPin {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SetPinNewPin", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_SetPinOldPin {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SetPinOldPin", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_SetPinPinConfirmation {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SetPinPinConfirmation", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_SetPinReset {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SetPinReset", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_SetPinTitle {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SetPinTitle", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_SetPostOfficeAddress {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SetPostOfficeAddress", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_SetPostOfficeCancel {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SetPostOfficeCancel", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_SetPostOfficeHint {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SetPostOfficeHint", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_SetPostOfficeNewPassword {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SetPostOfficeNewPassword", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_SetPostOfficePasswordConfirmation {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SetPostOfficePasswordConfirmation", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_SetPostOfficeReset {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SetPostOfficeReset", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_SetPostOfficeTitle {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_SetPostOfficeTitle", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_VoicemailAccess {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_VoicemailAccess", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_VoicemailAdditional {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_VoicemailAdditional", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_VoicemailAudioDataFormat {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_VoicemailAudioDataFormat", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_VoicemailAudioFormatALAW {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_VoicemailAudioFormatALAW", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_VoicemailAudioFormatGSM {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_VoicemailAudioFormatGSM", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_VoicemailAudioFormatMULAW {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_VoicemailAudioFormatMULAW", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_VoicemailAudioFormatPCM16 {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_VoicemailAudioFormatPCM16", resourceCulture);
            }
        }

        public static string ConfigurationVoicemail_VoicemailAudioFormatPCM8 {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_VoicemailAudioFormatPCM8", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_VoicemailEmailInbox {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_VoicemailEmailInbox", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_VoicemailHeader {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_VoicemailHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_VoicemailNumber {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_VoicemailNumber", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_VoicemailNumberHint {
            get {
                return ResourceManager.GetString("ConfigurationVoicemail_VoicemailNumberHint", resourceCulture);
            }
        }
    }
}
