namespace CALBEREL.XPhone.Properties {
    public partial class Resource {

        public static string Principal_WindowCaptionClose {
            get {
                return ResourceManager.GetString("Principal_WindowCaptionClose", resourceCulture);
            }
        }

        public static string Principal_WindowCaptionMaximize {
            get {
                return ResourceManager.GetString("Principal_WindowCaptionMaximize", resourceCulture);
            }
        }

        public static string Principal_WindowCaptionMinimize {
            get {
                return ResourceManager.GetString("Principal_WindowCaptionMinimize", resourceCulture);
            }
        }

        public static string Principal_WindowCaptionPin {
            get {
                return ResourceManager.GetString("Principal_WindowCaptionPin", resourceCulture);
            }
        }

        public static string Principal_WindowCaptionPopIn {
            get {
                return ResourceManager.GetString("Principal_WindowCaptionPopIn", resourceCulture);
            }
        }

        public static string Principal_WindowCaptionRestore {
            get {
                return ResourceManager.GetString("Principal_WindowCaptionRestore", resourceCulture);
            }
        }

        public static string Principal_XPhoneMeeting {
            get {
                return ResourceManager.GetString("Principal_XPhoneMeeting", resourceCulture);
            }
        }

        public static string Reminder_DeleteEntryMessage {
            get {
                return ResourceManager.GetString("Reminder_DeleteEntryMessage", resourceCulture);
            }
        }

        public static string Reminder_DeleteEntryTitle {
            get {
                return ResourceManager.GetString("Reminder_DeleteEntryTitle", resourceCulture);
            }
        }

        public static string Reminder_PresenceNotAvailableReason_NoContact {
            get {
                return ResourceManager.GetString("Reminder_PresenceNotAvailableReason_NoContact", resourceCulture);
            }
        }

        public static string Reminder_PresenceNotAvailableReason_NoReminderDate {
            get {
                return ResourceManager.GetString("Reminder_PresenceNotAvailableReason_NoReminderDate", resourceCulture);
            }
        }

        public static string Reminder_PresenceNotAvailableReason_PresenceFeatureNotActivated {
            get {
                return ResourceManager.GetString("Reminder_PresenceNotAvailableReason_PresenceFeatureNotActivated", resourceCulture);
            }
        }

        public static string Reminder_PresenceNotAvailableReason_PresenceNotSupportedByContact {
            get {
                return ResourceManager.GetString("Reminder_PresenceNotAvailableReason_PresenceNotSupportedByContact", resourceCulture);
            }
        }

        public static string ReminderDialog_CheckBox_NotifyWhenPresent {
            get {
                return ResourceManager.GetString("ReminderDialog_CheckBox_NotifyWhenPresent", resourceCulture);
            }
        }

        public static string ReminderDialog_Label_AddContact {
            get {
                return ResourceManager.GetString("ReminderDialog_Label_AddContact", resourceCulture);
            }
        }

        public static string ReminderDialog_Label_Description {
            get {
                return ResourceManager.GetString("ReminderDialog_Label_Description", resourceCulture);
            }
        }

        public static string ReminderDialog_Label_Subject {
            get {
                return ResourceManager.GetString("ReminderDialog_Label_Subject", resourceCulture);
            }
        }

        public static string ReminderDialog_PleaseProvideDate {
            get {
                return ResourceManager.GetString("ReminderDialog_PleaseProvideDate", resourceCulture);
            }
        }

        public static string ReminderDialog_PleaseProvideDateInFuture {
            get {
                return ResourceManager.GetString("ReminderDialog_PleaseProvideDateInFuture", resourceCulture);
            }
        }

        public static string ReminderDialog_PleaseProvideSubject {
            get {
                return ResourceManager.GetString("ReminderDialog_PleaseProvideSubject", resourceCulture);
            }
        }

        public static string ReminderDialog_PleaseProvideTime {
            get {
                return ResourceManager.GetString("ReminderDialog_PleaseProvideTime", resourceCulture);
            }
        }

        public static string ReminderDialog_PleaseProvideTimeInCorrectFormat {
            get {
                return ResourceManager.GetString("ReminderDialog_PleaseProvideTimeInCorrectFormat", resourceCulture);
            }
        }

        public static string ReminderDialog_PrefilledSubjectTemplate {
            get {
                return ResourceManager.GetString("ReminderDialog_PrefilledSubjectTemplate", resourceCulture);
            }
        }

        public static string ReminderDialog_Selector_NoReminder {
            get {
                return ResourceManager.GetString("ReminderDialog_Selector_NoReminder", resourceCulture);
            }
        }

        public static string ReminderDialog_Selector_RemindAt {
            get {
                return ResourceManager.GetString("ReminderDialog_Selector_RemindAt", resourceCulture);
            }
        }

        public static string ReminderDialog_Title_ExistingReminder {
            get {
                return ResourceManager.GetString("ReminderDialog_Title_ExistingReminder", resourceCulture);
            }
        }

        public static string ReminderDialog_Title_NewReminder {
            get {
                return ResourceManager.GetString("ReminderDialog_Title_NewReminder", resourceCulture);
            }
        }

        public static string ReminderErrorMessage_DeletionFailed {
            get {
                return ResourceManager.GetString("ReminderErrorMessage_DeletionFailed", resourceCulture);
            }
        }

        public static string ReminderErrorMessage_SavingFailed {
            get {
                return ResourceManager.GetString("ReminderErrorMessage_SavingFailed", resourceCulture);
            }
        }

        public static string ReminderMessage_Created {
            get {
                return ResourceManager.GetString("ReminderMessage_Created", resourceCulture);
            }
        }

        public static string ReminderMessage_Deleted {
            get {
                return ResourceManager.GetString("ReminderMessage_Deleted", resourceCulture);
            }
        }

        public static string ReminderMessage_Postponed {
            get {
                return ResourceManager.GetString("ReminderMessage_Postponed", resourceCulture);
            }
        }

        public static string ReminderMessage_Saved {
            get {
                return ResourceManager.GetString("ReminderMessage_Saved", resourceCulture);
            }
        }

        public static string ReminderMessage_SetDone {
            get {
                return ResourceManager.GetString("ReminderMessage_SetDone", resourceCulture);
            }
        }

        public static string ReminderMessage_SetNotDone {
            get {
                return ResourceManager.GetString("ReminderMessage_SetNotDone", resourceCulture);
            }
        }

        public static string RenameGroup_BtnRename {
            get {
                return ResourceManager.GetString("RenameGroup_BtnRename", resourceCulture);
            }
        }

        public static string SaveGroup_SaveGroup {
            get {
                return ResourceManager.GetString("SaveGroup_SaveGroup", resourceCulture);
            }
        }

        public static string SaveGroup_SaveGroupTitle {
            get {
                return ResourceManager.GetString("SaveGroup_SaveGroupTitle", resourceCulture);
            }
        }

        public static string ScreenReader_AccessibilityFocusColorComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_AccessibilityFocusColorComboBox", resourceCulture);
            }
        }

        public static string ScreenReader_AccessibilityFocusColorComboBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AccessibilityFocusColorComboBoxHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AccessibilityFocusIndicatorCheckbox {
            get {
                return ResourceManager.GetString("ScreenReader_AccessibilityFocusIndicatorCheckbox", resourceCulture);
            }
        }

        public static string ScreenReader_AccessibilityFocusIndicatorCheckboxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AccessibilityFocusIndicatorCheckboxHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AccessibilityHotkeyGroup {
            get {
                return ResourceManager.GetString("ScreenReader_AccessibilityHotkeyGroup", resourceCulture);
            }
        }

        public static string ScreenReader_AccessibilitySettingsGroup {
            get {
                return ResourceManager.GetString("ScreenReader_AccessibilitySettingsGroup", resourceCulture);
            }
        }

        public static string ScreenReader_AccessiblityConfigurationControl {
            get {
                return ResourceManager.GetString("ScreenReader_AccessiblityConfigurationControl", resourceCulture);
            }
        }

        public static string ScreenReader_AccessiblityConfigurationControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AccessiblityConfigurationControlHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ACDHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ACDHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ACDHelp1 {
            get {
                return ResourceManager.GetString("ScreenReader_ACDHelp1", resourceCulture);
            }
        }

        public static string ScreenReader_AcdLogin {
            get {
                return ResourceManager.GetString("ScreenReader_AcdLogin", resourceCulture);
            }
        }

        public static string ScreenReader_AcdLoginAgentComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_AcdLoginAgentComboBox", resourceCulture);
            }
        }

        public static string ScreenReader_AcdLoginAgentComboBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AcdLoginAgentComboBoxHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AcdLoginCancelButton {
            get {
                return ResourceManager.GetString("ScreenReader_AcdLoginCancelButton", resourceCulture);
            }
        }

        public static string ScreenReader_AcdLoginCancelButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AcdLoginCancelButtonHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AcdLoginHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AcdLoginHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AcdLoginLoginButton {
            get {
                return ResourceManager.GetString("ScreenReader_AcdLoginLoginButton", resourceCulture);
            }
        }

        public static string ScreenReader_AcdLoginLoginButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AcdLoginLoginButtonHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AcdLoginOpened {
            get {
                return ResourceManager.GetString("ScreenReader_AcdLoginOpened", resourceCulture);
            }
        }

        public static string ScreenReader_AcdLoginTitle {
            get {
                return ResourceManager.GetString("ScreenReader_AcdLoginTitle", resourceCulture);
            }
        }

        public static string ScreenReader_ACDMenuCollapsed {
            get {
                return ResourceManager.GetString("ScreenReader_ACDMenuCollapsed", resourceCulture);
            }
        }

        public static string ScreenReader_ACDMenuOpened {
            get {
                return ResourceManager.GetString("ScreenReader_ACDMenuOpened", resourceCulture);
            }
        }

        public static string ScreenReader_ACDOpenMenu {
            get {
                return ResourceManager.GetString("ScreenReader_ACDOpenMenu", resourceCulture);
            }
        }

        public static string ScreenReader_ACDOpenMenuHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ACDOpenMenuHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ACDStatusChanged {
            get {
                return ResourceManager.GetString("ScreenReader_ACDStatusChanged", resourceCulture);
            }
        }

        public static string ScreenReader_ACDStatusControl {
            get {
                return ResourceManager.GetString("ScreenReader_ACDStatusControl", resourceCulture);
            }
        }

        public static string ScreenReader_ACDStatusOptions {
            get {
                return ResourceManager.GetString("ScreenReader_ACDStatusOptions", resourceCulture);
            }
        }

        public static string ScreenReader_ACDStatusText {
            get {
                return ResourceManager.GetString("ScreenReader_ACDStatusText", resourceCulture);
            }
        }

        public static string ScreenReader_ActionDlg {
            get {
                return ResourceManager.GetString("ScreenReader_ActionDlg", resourceCulture);
            }
        }

        public static string ScreenReader_ActionDlgHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ActionDlgHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ActionDlgOpened {
            get {
                return ResourceManager.GetString("ScreenReader_ActionDlgOpened", resourceCulture);
            }
        }

        public static string ScreenReader_ActionDlgSearchArea {
            get {
                return ResourceManager.GetString("ScreenReader_ActionDlgSearchArea", resourceCulture);
            }
        }

        public static string ScreenReader_ActionDlgSearchAreaHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ActionDlgSearchAreaHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ActionDlgTitle {
            get {
                return ResourceManager.GetString("ScreenReader_ActionDlgTitle", resourceCulture);
            }
        }

        public static string ScreenReader_ActivateRouting {
            get {
                return ResourceManager.GetString("ScreenReader_ActivateRouting", resourceCulture);
            }
        }

        public static string ScreenReader_ActiveAnnouncement {
            get {
                return ResourceManager.GetString("ScreenReader_ActiveAnnouncement", resourceCulture);
            }
        }

        public static string ScreenReader_AddContactToGroup {
            get {
                return ResourceManager.GetString("ScreenReader_AddContactToGroup", resourceCulture);
            }
        }

        public static string ScreenReader_AddContactToGroupHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AddContactToGroupHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AddContactToGroupNewContactButton {
            get {
                return ResourceManager.GetString("ScreenReader_AddContactToGroupNewContactButton", resourceCulture);
            }
        }

        public static string ScreenReader_AddContactToGroupNewContactButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AddContactToGroupNewContactButtonHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AddContactToGroupOpened {
            get {
                return ResourceManager.GetString("ScreenReader_AddContactToGroupOpened", resourceCulture);
            }
        }

        public static string ScreenReader_AddContactToGroupSearchArea {
            get {
                return ResourceManager.GetString("ScreenReader_AddContactToGroupSearchArea", resourceCulture);
            }
        }

        public static string ScreenReader_AddContactToGroupSearchAreaHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AddContactToGroupSearchAreaHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AddContactToGroupTitle {
            get {
                return ResourceManager.GetString("ScreenReader_AddContactToGroupTitle", resourceCulture);
            }
        }

        public static string ScreenReader_AdditionalInfoCloseButton {
            get {
                return ResourceManager.GetString("ScreenReader_AdditionalInfoCloseButton", resourceCulture);
            }
        }

        public static string ScreenReader_AdditionalInfoLicensesList {
            get {
                return ResourceManager.GetString("ScreenReader_AdditionalInfoLicensesList", resourceCulture);
            }
        }

        public static string ScreenReader_AdditionalInfoWindow {
            get {
                return ResourceManager.GetString("ScreenReader_AdditionalInfoWindow", resourceCulture);
            }
        }

        public static string ScreenReader_AdditionalPhoneNumber {
            get {
                return ResourceManager.GetString("ScreenReader_AdditionalPhoneNumber", resourceCulture);
            }
        }

        public static string ScreenReader_AdditionalPhoneNumberHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AdditionalPhoneNumberHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AddNewAddressbook {
            get {
                return ResourceManager.GetString("ScreenReader_AddNewAddressbook", resourceCulture);
            }
        }

        public static string ScreenReader_AddNewAddressbookHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AddNewAddressbookHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AddressbookActiveCheckbox {
            get {
                return ResourceManager.GetString("ScreenReader_AddressbookActiveCheckbox", resourceCulture);
            }
        }

        public static string ScreenReader_AddressbookList {
            get {
                return ResourceManager.GetString("ScreenReader_AddressbookList", resourceCulture);
            }
        }

        public static string ScreenReader_AddressbookMaintenanceDialog {
            get {
                return ResourceManager.GetString("ScreenReader_AddressbookMaintenanceDialog", resourceCulture);
            }
        }

        public static string ScreenReader_AddressbookNameTextBox {
            get {
                return ResourceManager.GetString("ScreenReader_AddressbookNameTextBox", resourceCulture);
            }
        }

        public static string ScreenReader_AddressbookNameTextBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AddressbookNameTextBoxHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AddressbookPropertiesSection {
            get {
                return ResourceManager.GetString("ScreenReader_AddressbookPropertiesSection", resourceCulture);
            }
        }

        public static string ScreenReader_AddressBooksConfigurationControl {
            get {
                return ResourceManager.GetString("ScreenReader_AddressBooksConfigurationControl", resourceCulture);
            }
        }

        public static string ScreenReader_AddressBooksConfigurationControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AddressBooksConfigurationControlHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AddressbooksPage {
            get {
                return ResourceManager.GetString("ScreenReader_AddressbooksPage", resourceCulture);
            }
        }

        public static string ScreenReader_AddressbooksSection {
            get {
                return ResourceManager.GetString("ScreenReader_AddressbooksSection", resourceCulture);
            }
        }

        public static string ScreenReader_AllowRemoteAccess {
            get {
                return ResourceManager.GetString("ScreenReader_AllowRemoteAccess", resourceCulture);
            }
        }

        public static string ScreenReader_AlternativeContacts {
            get {
                return ResourceManager.GetString("ScreenReader_AlternativeContacts", resourceCulture);
            }
        }

        public static string ScreenReader_AlternativeContactsHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AlternativeContactsHelp", resourceCulture);
            }
        }

        public static string ScreenReader_Announcements {
            get {
                return ResourceManager.GetString("ScreenReader_Announcements", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceBusyDesktopNumberExternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceBusyDesktopNumberExternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceBusyDesktopNumberInternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceBusyDesktopNumberInternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceBusyDesktopTargetExternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceBusyDesktopTargetExternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceBusyDesktopTargetInternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceBusyDesktopTargetInternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceBusyDesktopVoicemailExternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceBusyDesktopVoicemailExternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceBusyDesktopVoicemailInternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceBusyDesktopVoicemailInternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceBusyMobileNumberExternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceBusyMobileNumberExternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceBusyMobileNumberInternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceBusyMobileNumberInternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceBusyMobileTargetExternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceBusyMobileTargetExternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceBusyMobileTargetInternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceBusyMobileTargetInternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceBusyMobileVoicemailExternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceBusyMobileVoicemailExternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceBusyMobileVoicemailInternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceBusyMobileVoicemailInternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceBusyOtherNumberExternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceBusyOtherNumberExternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceBusyOtherNumberInternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceBusyOtherNumberInternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceBusyOtherTargetExternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceBusyOtherTargetExternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceBusyOtherTargetInternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceBusyOtherTargetInternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceBusyOtherVoicemailExternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceBusyOtherVoicemailExternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceBusyOtherVoicemailInternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceBusyOtherVoicemailInternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceDeactivateOneNumber {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceDeactivateOneNumber", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceErrorMessage {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceErrorMessage", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceExtendedSettings {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceExtendedSettings", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceForwardDelaySeconds {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceForwardDelaySeconds", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceNoAnswerNumberExternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceNoAnswerNumberExternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceNoAnswerNumberInternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceNoAnswerNumberInternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceNoAnswerTargetExternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceNoAnswerTargetExternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceNoAnswerTargetInternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceNoAnswerTargetInternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceNoAnswerVoicemailExternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceNoAnswerVoicemailExternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceNoAnswerVoicemailInternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceNoAnswerVoicemailInternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceUnavailableDesktopNumberExternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceUnavailableDesktopNumberExternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceUnavailableDesktopNumberInternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceUnavailableDesktopNumberInternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceUnavailableDesktopTargetExternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceUnavailableDesktopTargetExternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceUnavailableDesktopTargetInternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceUnavailableDesktopTargetInternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceUnavailableDesktopVoicemailExternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceUnavailableDesktopVoicemailExternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceUnavailableDesktopVoicemailInternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceUnavailableDesktopVoicemailInternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceUnavailableMobileNumberExternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceUnavailableMobileNumberExternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceUnavailableMobileNumberInternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceUnavailableMobileNumberInternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceUnavailableMobileTargetExternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceUnavailableMobileTargetExternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceUnavailableMobileTargetInternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceUnavailableMobileTargetInternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceUnavailableMobileVoicemailExternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceUnavailableMobileVoicemailExternal", resourceCulture);
            }
        }

        public static string ScreenReader_AnyDeviceUnavailableMobileVoicemailInternal {
            get {
                return ResourceManager.GetString("ScreenReader_AnyDeviceUnavailableMobileVoicemailInternal", resourceCulture);
            }
        }

        public static string ScreenReader_AppIcon {
            get {
                return ResourceManager.GetString("ScreenReader_AppIcon", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentDeleted {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentDeleted", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsCancelButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsCancelButtonHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsControl {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsControl", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsControlHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentSelected {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentSelected", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsFilterTabs {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsFilterTabs", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsFilterTabsHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsFilterTabsHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsList {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsList", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsListFocused {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsListFocused", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsListHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsListHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsListViewHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsListViewHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsMainGrid {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsMainGrid", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsMainGridHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsMainGridHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsMeetingTab {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsMeetingTab", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsMeetingTabHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsMeetingTabHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsOkButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsOkButtonHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsReminderTab {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsReminderTab", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsReminderTabHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsReminderTabHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsScheduledTab {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsScheduledTab", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsScheduledTabHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsScheduledTabHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsSearchBox {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsSearchBox", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsSearchBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsSearchBoxHelp", resourceCulture);
            }
        }

        public static string ScreenReader_AppointmentsSearchToggle {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsSearchToggle", resourceCulture);
            }
        }
    }
}
