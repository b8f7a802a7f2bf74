namespace CALBEREL.XPhone.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resource {
        
        public static string ScreenReader_ChatViewerMessagesListName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerMessagesListName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerNewMessageReceived {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerNewMessageReceived", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerNewMessagesAnnouncement {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerNewMessagesAnnouncement", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerNewMessagesBannerName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerNewMessagesBannerName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerNewMessagesIcon {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerNewMessagesIcon", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerScrollAreaName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerScrollAreaName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerScrolledDown {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerScrolledDown", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerScrolledToBottom {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerScrolledToBottom", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerScrolledToTop {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerScrolledToTop", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerScrolledUp {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerScrolledUp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerSenderFormat {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerSenderFormat", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerShowNewMessagesButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerShowNewMessagesButtonHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerShowNewMessagesButtonName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerShowNewMessagesButtonName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerSystemNotificationItemType {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerSystemNotificationItemType", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerTimestampFormat {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerTimestampFormat", resourceCulture);
            }
        }
        
        public static string ScreenReader_ClearPhoneNumber {
            get {
                return ResourceManager.GetString("ScreenReader_ClearPhoneNumber", resourceCulture);
            }
        }
        
        public static string ScreenReader_ClientApiAddressTextBox {
            get {
                return ResourceManager.GetString("ScreenReader_ClientApiAddressTextBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_CloseConversation {
            get {
                return ResourceManager.GetString("ScreenReader_CloseConversation", resourceCulture);
            }
        }
        
        public static string ScreenReader_CloseDialPad {
            get {
                return ResourceManager.GetString("ScreenReader_CloseDialPad", resourceCulture);
            }
        }
        
        public static string ScreenReader_CloseWindow {
            get {
                return ResourceManager.GetString("ScreenReader_CloseWindow", resourceCulture);
            }
        }
        
        public static string ScreenReader_CloseWindowHelp {
            get {
                return ResourceManager.GetString("ScreenReader_CloseWindowHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ComboBoxClosed {
            get {
                return ResourceManager.GetString("ScreenReader_ComboBoxClosed", resourceCulture);
            }
        }
        
        public static string ScreenReader_ComboBoxOpened {
            get {
                return ResourceManager.GetString("ScreenReader_ComboBoxOpened", resourceCulture);
            }
        }
        
        public static string ScreenReader_ComposingIconName {
            get {
                return ResourceManager.GetString("ScreenReader_ComposingIconName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ComposingIndicatorName {
            get {
                return ResourceManager.GetString("ScreenReader_ComposingIndicatorName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigAddNewProfilePatternHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigAddNewProfilePatternHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigChangePasswordHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigChangePasswordHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigChangePictureHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigChangePictureHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigCopyImAddressHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigCopyImAddressHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigGeneralHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigGeneralHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigGeneralSettings {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigGeneralSettings", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigLanguageSelectionHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigLanguageSelectionHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigLoggingCategoriesList {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigLoggingCategoriesList", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigLoggingCategoriesListHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigLoggingCategoriesListHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigLoggingDashboardHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigLoggingDashboardHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigLoggingOpenFolderHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigLoggingOpenFolderHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigLoggingProblemReportHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigLoggingProblemReportHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigLoggingRegisterFormsHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigLoggingRegisterFormsHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigLoggingSendLogsHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigLoggingSendLogsHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigLoggingSettings {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigLoggingSettings", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationAddPresenceProfileButton {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationAddPresenceProfileButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationAddPresenceProfileButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationAddPresenceProfileButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationAgentIdComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationAgentIdComboBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationAgentIdComboBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationAgentIdComboBoxHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationAgentStateActionComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationAgentStateActionComboBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationAgentStateActionComboBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationAgentStateActionComboBoxHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationAppointmentsButton {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationAppointmentsButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationAppointmentsButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationAppointmentsButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationCalendarOptionsButton {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationCalendarOptionsButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationCalendarOptionsButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationCalendarOptionsButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationCallForwardingActionComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationCallForwardingActionComboBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationCallForwardingActionComboBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationCallForwardingActionComboBoxHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationCallForwardingTargetComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationCallForwardingTargetComboBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationCallForwardingTargetComboBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationCallForwardingTargetComboBoxHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationCancelButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationCancelButtonHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationCategoriesList {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationCategoriesList", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationCategoriesListHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationCategoriesListHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationCategorySelected {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationCategorySelected", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationDeletePresenceProfileButton {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationDeletePresenceProfileButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationDeletePresenceProfileButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationDeletePresenceProfileButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationDialogClosing {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationDialogClosing", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationDialogHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationDialogHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationDialogOpened {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationDialogOpened", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationGeneralOptionsButton {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationGeneralOptionsButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationGeneralOptionsButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationGeneralOptionsButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationMoveProfileDownButton {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationMoveProfileDownButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationMoveProfileDownButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationMoveProfileDownButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationMoveProfileUpButton {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationMoveProfileUpButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationMoveProfileUpButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationMoveProfileUpButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationOfficePresenceIntegrationCheckBox {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationOfficePresenceIntegrationCheckBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationOfficePresenceIntegrationCheckBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationOfficePresenceIntegrationCheckBoxHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationOkButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationOkButtonHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationPresenceProfilesList {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationPresenceProfilesList", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationPresenceProfilesListHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationPresenceProfilesListHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationPresenceProfileStatusIcon {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationPresenceProfileStatusIcon", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationPresenceStatusComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationPresenceStatusComboBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationPresenceStatusComboBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationPresenceStatusComboBoxHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationProfileActivatedCheckBox {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationProfileActivatedCheckBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationProfileActivatedCheckBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationProfileActivatedCheckBoxHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationSkypeSyncOptionsButton {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationSkypeSyncOptionsButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationSkypeSyncOptionsButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationSkypeSyncOptionsButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationTeamStatusTextBox {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationTeamStatusTextBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationTeamStatusTextBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationTeamStatusTextBoxHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConfigurationWindowCaption {
            get {
                return ResourceManager.GetString("ScreenReader_ConfigurationWindowCaption", resourceCulture);
            }
        }
        
        public static string ScreenReader_ConnectMobileWebAddressTextBox {
            get {
                return ResourceManager.GetString("ScreenReader_ConnectMobileWebAddressTextBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardAlternativeVoicemailTextHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardAlternativeVoicemailTextHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardCallCenterTranscriptionArea {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardCallCenterTranscriptionArea", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardCallCenterTranscriptionAreaHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardCallCenterTranscriptionAreaHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardCallCenterTranscriptionScrollViewer {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardCallCenterTranscriptionScrollViewer", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardCallCenterTranscriptionScrollViewerHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardCallCenterTranscriptionScrollViewerHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardCallDetails {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardCallDetails", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardCallDetailsHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardCallDetailsHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardCallDetailsScrollViewer {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardCallDetailsScrollViewer", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardCallDetailsScrollViewerHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardCallDetailsScrollViewerHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardCallDetailsTabHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardCallDetailsTabHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardContactDetailsArea {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardContactDetailsArea", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardContactDetailsAreaHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardContactDetailsAreaHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardContactTabActivated {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardContactTabActivated", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardContactTabHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardContactTabHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardDashboard {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardDashboard", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardDashboardHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardDashboardHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardDashboardTabActivated {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardDashboardTabActivated", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardDashboardTabHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardDashboardTabHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardDateTimeHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardDateTimeHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardDateTimeLabel {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardDateTimeLabel", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardEditButton {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardEditButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardEditButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardEditButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardEditMode {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardEditMode", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardEditModeHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardEditModeHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardEditor {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardEditor", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardEditorHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardEditorHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardFaxDetailsTabHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardFaxDetailsTabHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardFocusMovedTo {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardFocusMovedTo", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardHelp1 {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardHelp1", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardHelpFor {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardHelpFor", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardLabel {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardLabel", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardLoadingArea {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardLoadingArea", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardLoadingAreaHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardLoadingAreaHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardLoadingIndicator {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardLoadingIndicator", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardLoadingIndicatorHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardLoadingIndicatorHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardMainWindowHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardMainWindowHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardMessageDetailsTabHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardMessageDetailsTabHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardMissedCalls {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardMissedCalls", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardMissedCallsHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardMissedCallsHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardMissedCallsScrollViewer {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardMissedCallsScrollViewer", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardMissedCallsScrollViewerHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardMissedCallsScrollViewerHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardNowActive {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardNowActive", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardOpened {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardOpened", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardOpenedFor {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardOpenedFor", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardTabChanged {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardTabChanged", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardTabControl {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardTabControl", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardTabControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardTabControlHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardTitleFor {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardTitleFor", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardTranscribeButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardTranscribeButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardTranscriptionErrorArea {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardTranscriptionErrorArea", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardUnknownContact {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardUnknownContact", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardVoiceMailPlayer {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardVoiceMailPlayer", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardVoiceMailPlayerArea {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardVoiceMailPlayerArea", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardVoiceMailPlayerAreaHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardVoiceMailPlayerAreaHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardVoiceMailPlayerHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardVoiceMailPlayerHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardVoicemailTabActivated {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardVoicemailTabActivated", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardVoicemailTabHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardVoicemailTabHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardVoiceMailTranscriptionHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardVoiceMailTranscriptionHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardVoiceMailTranscriptionScrollViewer {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardVoiceMailTranscriptionScrollViewer", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardVoiceMailTranscriptionScrollViewerHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardVoiceMailTranscriptionScrollViewerHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardWindowControls {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardWindowControls", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCardWindowControlsHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCardWindowControlsHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCity {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCity", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactCompany {
            get {
                return ResourceManager.GetString("ScreenReader_ContactCompany", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactDepartment {
            get {
                return ResourceManager.GetString("ScreenReader_ContactDepartment", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactDetailActivatedAnnouncement {
            get {
                return ResourceManager.GetString("ScreenReader_ContactDetailActivatedAnnouncement", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactDetailFormat {
            get {
                return ResourceManager.GetString("ScreenReader_ContactDetailFormat", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactDetailGeneric {
            get {
                return ResourceManager.GetString("ScreenReader_ContactDetailGeneric", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactDetailSelectedAnnouncement {
            get {
                return ResourceManager.GetString("ScreenReader_ContactDetailSelectedAnnouncement", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactDetailsListHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ContactDetailsListHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactDetailsListName {
            get {
                return ResourceManager.GetString("ScreenReader_ContactDetailsListName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactEditor {
            get {
                return ResourceManager.GetString("ScreenReader_ContactEditor", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactEditorBirthdayHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ContactEditorBirthdayHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactEditorCancelButton {
            get {
                return ResourceManager.GetString("ScreenReader_ContactEditorCancelButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_ContactEditorCancelButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ContactEditorCancelButtonHelpText", resourceCulture);
            }
        }
    }
}
