namespace CALBEREL.XPhone.Properties
{
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Security.Permissions;
    public partial class Resource
    {
        public static string ScreenReader_DialPadButton2 {
            get {
                return ResourceManager.GetString("ScreenReader_DialPadButton2", resourceCulture);
            }
        }

        public static string ScreenReader_DialPadButton3 {
            get {
                return ResourceManager.GetString("ScreenReader_DialPadButton3", resourceCulture);
            }
        }

        public static string ScreenReader_DialPadButton4 {
            get {
                return ResourceManager.GetString("ScreenReader_DialPadButton4", resourceCulture);
            }
        }

        public static string ScreenReader_DialPadButton5 {
            get {
                return ResourceManager.GetString("ScreenReader_DialPadButton5", resourceCulture);
            }
        }

        public static string ScreenReader_DialPadButton6 {
            get {
                return ResourceManager.GetString("ScreenReader_DialPadButton6", resourceCulture);
            }
        }

        public static string ScreenReader_DialPadButton7 {
            get {
                return ResourceManager.GetString("ScreenReader_DialPadButton7", resourceCulture);
            }
        }

        public static string ScreenReader_DialPadButton8 {
            get {
                return ResourceManager.GetString("ScreenReader_DialPadButton8", resourceCulture);
            }
        }

        public static string ScreenReader_DialPadButton9 {
            get {
                return ResourceManager.GetString("ScreenReader_DialPadButton9", resourceCulture);
            }
        }

        public static string ScreenReader_DialPadButtonHash {
            get {
                return ResourceManager.GetString("ScreenReader_DialPadButtonHash", resourceCulture);
            }
        }

        public static string ScreenReader_DialPadButtonStar {
            get {
                return ResourceManager.GetString("ScreenReader_DialPadButtonStar", resourceCulture);
            }
        }

        public static string ScreenReader_DialPadPopup {
            get {
                return ResourceManager.GetString("ScreenReader_DialPadPopup", resourceCulture);
            }
        }

        public static string ScreenReader_DialPadWindow {
            get {
                return ResourceManager.GetString("ScreenReader_DialPadWindow", resourceCulture);
            }
        }

        public static string ScreenReader_EditAddressbook {
            get {
                return ResourceManager.GetString("ScreenReader_EditAddressbook", resourceCulture);
            }
        }

        public static string ScreenReader_EditAddressbookHelp {
            get {
                return ResourceManager.GetString("ScreenReader_EditAddressbookHelp", resourceCulture);
            }
        }

        public static string ScreenReader_EditAnnouncement {
            get {
                return ResourceManager.GetString("ScreenReader_EditAnnouncement", resourceCulture);
            }
        }

        public static string ScreenReader_EmailAddress {
            get {
                return ResourceManager.GetString("ScreenReader_EmailAddress", resourceCulture);
            }
        }

        public static string ScreenReader_EmailAddressHelp {
            get {
                return ResourceManager.GetString("ScreenReader_EmailAddressHelp", resourceCulture);
            }
        }

        public static string ScreenReader_EmailNotification {
            get {
                return ResourceManager.GetString("ScreenReader_EmailNotification", resourceCulture);
            }
        }

        public static string ScreenReader_EmojiSelection_CancelSearch {
            get {
                return ResourceManager.GetString("ScreenReader_EmojiSelection_CancelSearch", resourceCulture);
            }
        }

        public static string ScreenReader_EmojiSelection_Categories {
            get {
                return ResourceManager.GetString("ScreenReader_EmojiSelection_Categories", resourceCulture);
            }
        }

        public static string ScreenReader_EmojiSelection_EmojiGrid {
            get {
                return ResourceManager.GetString("ScreenReader_EmojiSelection_EmojiGrid", resourceCulture);
            }
        }

        public static string ScreenReader_EmojiSelection_Panel {
            get {
                return ResourceManager.GetString("ScreenReader_EmojiSelection_Panel", resourceCulture);
            }
        }

        public static string ScreenReader_EmojiSelection_SearchBox {
            get {
                return ResourceManager.GetString("ScreenReader_EmojiSelection_SearchBox", resourceCulture);
            }
        }

        public static string ScreenReader_EmojiSelection_SkinColor {
            get {
                return ResourceManager.GetString("ScreenReader_EmojiSelection_SkinColor", resourceCulture);
            }
        }

        public static string ScreenReader_EnableEchoCancellerCheckbox {
            get {
                return ResourceManager.GetString("ScreenReader_EnableEchoCancellerCheckbox", resourceCulture);
            }
        }

        public static string ScreenReader_EnableExtendedHeadsetCheckbox {
            get {
                return ResourceManager.GetString("ScreenReader_EnableExtendedHeadsetCheckbox", resourceCulture);
            }
        }

        public static string ScreenReader_EnableHIDPhoneCheckbox {
            get {
                return ResourceManager.GetString("ScreenReader_EnableHIDPhoneCheckbox", resourceCulture);
            }
        }

        public static string ScreenReader_EnableOnHookSignalCheckbox {
            get {
                return ResourceManager.GetString("ScreenReader_EnableOnHookSignalCheckbox", resourceCulture);
            }
        }

        public static string ScreenReader_EnableStreamDumpCheckbox {
            get {
                return ResourceManager.GetString("ScreenReader_EnableStreamDumpCheckbox", resourceCulture);
            }
        }

        public static string ScreenReader_ErrorIcon {
            get {
                return ResourceManager.GetString("ScreenReader_ErrorIcon", resourceCulture);
            }
        }

        public static string ScreenReader_ErrorMessage {
            get {
                return ResourceManager.GetString("ScreenReader_ErrorMessage", resourceCulture);
            }
        }

        public static string ScreenReader_ErrorMessageArea {
            get {
                return ResourceManager.GetString("ScreenReader_ErrorMessageArea", resourceCulture);
            }
        }

        public static string ScreenReader_ErrorMessageLabel {
            get {
                return ResourceManager.GetString("ScreenReader_ErrorMessageLabel", resourceCulture);
            }
        }

        public static string ScreenReader_ExtendedSettingsButton {
            get {
                return ResourceManager.GetString("ScreenReader_ExtendedSettingsButton", resourceCulture);
            }
        }

        public static string ScreenReader_ExtendedSettingsHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ExtendedSettingsHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_ExtendedTabControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ExtendedTabControlHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxAttachmentNotificationCheckBox {
            get {
                return ResourceManager.GetString("ScreenReader_FaxAttachmentNotificationCheckBox", resourceCulture);
            }
        }

        public static string ScreenReader_FaxAttachmentNotificationCheckBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxAttachmentNotificationCheckBoxHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxBasicInfo {
            get {
                return ResourceManager.GetString("ScreenReader_FaxBasicInfo", resourceCulture);
            }
        }

        public static string ScreenReader_FaxClientLabel {
            get {
                return ResourceManager.GetString("ScreenReader_FaxClientLabel", resourceCulture);
            }
        }

        public static string ScreenReader_FaxClientLabelHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxClientLabelHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxClientValueEmpty {
            get {
                return ResourceManager.GetString("ScreenReader_FaxClientValueEmpty", resourceCulture);
            }
        }

        public static string ScreenReader_FaxClientValueHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxClientValueHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxConfigurationControl {
            get {
                return ResourceManager.GetString("ScreenReader_FaxConfigurationControl", resourceCulture);
            }
        }

        public static string ScreenReader_FaxConfigurationControlDescription {
            get {
                return ResourceManager.GetString("ScreenReader_FaxConfigurationControlDescription", resourceCulture);
            }
        }

        public static string ScreenReader_FaxConfigurationControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxConfigurationControlHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxDefaultCoverpageComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_FaxDefaultCoverpageComboBox", resourceCulture);
            }
        }

        public static string ScreenReader_FaxDefaultCoverpageComboBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxDefaultCoverpageComboBoxHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxDescription {
            get {
                return ResourceManager.GetString("ScreenReader_FaxDescription", resourceCulture);
            }
        }

        public static string ScreenReader_FaxDetailedInfo {
            get {
                return ResourceManager.GetString("ScreenReader_FaxDetailedInfo", resourceCulture);
            }
        }

        public static string ScreenReader_FaxDuration {
            get {
                return ResourceManager.GetString("ScreenReader_FaxDuration", resourceCulture);
            }
        }

        public static string ScreenReader_FaxEmailConfirmationHeader {
            get {
                return ResourceManager.GetString("ScreenReader_FaxEmailConfirmationHeader", resourceCulture);
            }
        }

        public static string ScreenReader_FaxEmailConfirmationHeaderHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxEmailConfirmationHeaderHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxEmailListTextBox {
            get {
                return ResourceManager.GetString("ScreenReader_FaxEmailListTextBox", resourceCulture);
            }
        }

        public static string ScreenReader_FaxEmailListTextBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxEmailListTextBoxHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxFailureNotificationCheckBox {
            get {
                return ResourceManager.GetString("ScreenReader_FaxFailureNotificationCheckBox", resourceCulture);
            }
        }

        public static string ScreenReader_FaxFailureNotificationCheckBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxFailureNotificationCheckBoxHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxFormatCreationComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_FaxFormatCreationComboBox", resourceCulture);
            }
        }

        public static string ScreenReader_FaxFormatCreationComboBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxFormatCreationComboBoxHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxForwardingSourceComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_FaxForwardingSourceComboBox", resourceCulture);
            }
        }

        public static string ScreenReader_FaxForwardingSourceComboBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxForwardingSourceComboBoxHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxHeadlineTextBox {
            get {
                return ResourceManager.GetString("ScreenReader_FaxHeadlineTextBox", resourceCulture);
            }
        }

        public static string ScreenReader_FaxHeadlineTextBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxHeadlineTextBoxHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxNewFaxConfirmationHeader {
            get {
                return ResourceManager.GetString("ScreenReader_FaxNewFaxConfirmationHeader", resourceCulture);
            }
        }

        public static string ScreenReader_FaxNewFaxConfirmationHeaderHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxNewFaxConfirmationHeaderHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxNumber {
            get {
                return ResourceManager.GetString("ScreenReader_FaxNumber", resourceCulture);
            }
        }

        public static string ScreenReader_FaxNumberLabel {
            get {
                return ResourceManager.GetString("ScreenReader_FaxNumberLabel", resourceCulture);
            }
        }

        public static string ScreenReader_FaxNumberLabelHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxNumberLabelHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxNumberValueEmpty {
            get {
                return ResourceManager.GetString("ScreenReader_FaxNumberValueEmpty", resourceCulture);
            }
        }

        public static string ScreenReader_FaxNumberValueHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxNumberValueHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxOpenSettingsButton {
            get {
                return ResourceManager.GetString("ScreenReader_FaxOpenSettingsButton", resourceCulture);
            }
        }

        public static string ScreenReader_FaxOpenSettingsButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxOpenSettingsButtonHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxPages {
            get {
                return ResourceManager.GetString("ScreenReader_FaxPages", resourceCulture);
            }
        }

        public static string ScreenReader_FaxPagesLabel {
            get {
                return ResourceManager.GetString("ScreenReader_FaxPagesLabel", resourceCulture);
            }
        }

        public static string ScreenReader_FaxResolution {
            get {
                return ResourceManager.GetString("ScreenReader_FaxResolution", resourceCulture);
            }
        }

        public static string ScreenReader_FaxResolutionLabel {
            get {
                return ResourceManager.GetString("ScreenReader_FaxResolutionLabel", resourceCulture);
            }
        }

        public static string ScreenReader_FaxSendCopiesText {
            get {
                return ResourceManager.GetString("ScreenReader_FaxSendCopiesText", resourceCulture);
            }
        }

        public static string ScreenReader_FaxSendCopiesTextHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxSendCopiesTextHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxSenderId {
            get {
                return ResourceManager.GetString("ScreenReader_FaxSenderId", resourceCulture);
            }
        }

        public static string ScreenReader_FaxSenderIdLabel {
            get {
                return ResourceManager.GetString("ScreenReader_FaxSenderIdLabel", resourceCulture);
            }
        }

        public static string ScreenReader_FaxSmsHintHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxSmsHintHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxSmsNotificationCheckBox {
            get {
                return ResourceManager.GetString("ScreenReader_FaxSmsNotificationCheckBox", resourceCulture);
            }
        }

        public static string ScreenReader_FaxSmsNotificationCheckBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxSmsNotificationCheckBoxHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxStateIcon {
            get {
                return ResourceManager.GetString("ScreenReader_FaxStateIcon", resourceCulture);
            }
        }

        public static string ScreenReader_FaxSubject {
            get {
                return ResourceManager.GetString("ScreenReader_FaxSubject", resourceCulture);
            }
        }

        public static string ScreenReader_FaxSubjectLabel {
            get {
                return ResourceManager.GetString("ScreenReader_FaxSubjectLabel", resourceCulture);
            }
        }

        public static string ScreenReader_FaxSuccessNotificationCheckBox {
            get {
                return ResourceManager.GetString("ScreenReader_FaxSuccessNotificationCheckBox", resourceCulture);
            }
        }

        public static string ScreenReader_FaxSuccessNotificationCheckBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FaxSuccessNotificationCheckBoxHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FaxTime {
            get {
                return ResourceManager.GetString("ScreenReader_FaxTime", resourceCulture);
            }
        }

        public static string ScreenReader_FaxTransmissionDuration {
            get {
                return ResourceManager.GetString("ScreenReader_FaxTransmissionDuration", resourceCulture);
            }
        }

        public static string ScreenReader_FaxTransmissionDurationLabel {
            get {
                return ResourceManager.GetString("ScreenReader_FaxTransmissionDurationLabel", resourceCulture);
            }
        }

        public static string ScreenReader_FederationContactRequestsControl {
            get {
                return ResourceManager.GetString("ScreenReader_FederationContactRequestsControl", resourceCulture);
            }
        }

        public static string ScreenReader_FederationContactRequestsControlEmpty {
            get {
                return ResourceManager.GetString("ScreenReader_FederationContactRequestsControlEmpty", resourceCulture);
            }
        }

        public static string ScreenReader_FederationContactRequestsControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FederationContactRequestsControlHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FederationContactRequestsControlWithCount {
            get {
                return ResourceManager.GetString("ScreenReader_FederationContactRequestsControlWithCount", resourceCulture);
            }
        }

        public static string ScreenReader_FederationInfoShown {
            get {
                return ResourceManager.GetString("ScreenReader_FederationInfoShown", resourceCulture);
            }
        }

        public static string ScreenReader_FederationNoRequests {
            get {
                return ResourceManager.GetString("ScreenReader_FederationNoRequests", resourceCulture);
            }
        }

        public static string ScreenReader_FederationRequestFocused {
            get {
                return ResourceManager.GetString("ScreenReader_FederationRequestFocused", resourceCulture);
            }
        }

        public static string ScreenReader_FederationRequestsCount {
            get {
                return ResourceManager.GetString("ScreenReader_FederationRequestsCount", resourceCulture);
            }
        }

        public static string ScreenReader_FederationRequestSelected {
            get {
                return ResourceManager.GetString("ScreenReader_FederationRequestSelected", resourceCulture);
            }
        }

        public static string ScreenReader_FederationRequestsHelpButton {
            get {
                return ResourceManager.GetString("ScreenReader_FederationRequestsHelpButton", resourceCulture);
            }
        }

        public static string ScreenReader_FederationRequestsHelpButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FederationRequestsHelpButtonHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FederationRequestsInfo {
            get {
                return ResourceManager.GetString("ScreenReader_FederationRequestsInfo", resourceCulture);
            }
        }

        public static string ScreenReader_FederationRequestsInfoHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FederationRequestsInfoHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FederationRequestsList {
            get {
                return ResourceManager.GetString("ScreenReader_FederationRequestsList", resourceCulture);
            }
        }

        public static string ScreenReader_FederationRequestsListHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FederationRequestsListHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FederationRequestsMainPanel {
            get {
                return ResourceManager.GetString("ScreenReader_FederationRequestsMainPanel", resourceCulture);
            }
        }

        public static string ScreenReader_FederationRequestsMainPanelHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FederationRequestsMainPanelHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FederationRequestsViewActive {
            get {
                return ResourceManager.GetString("ScreenReader_FederationRequestsViewActive", resourceCulture);
            }
        }

        public static string ScreenReader_FederationRequestsViewLoaded {
            get {
                return ResourceManager.GetString("ScreenReader_FederationRequestsViewLoaded", resourceCulture);
            }
        }

        public static string ScreenReader_FederationServerDisconnectedInfo {
            get {
                return ResourceManager.GetString("ScreenReader_FederationServerDisconnectedInfo", resourceCulture);
            }
        }

        public static string ScreenReader_FederationServerDisconnectedInfoHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FederationServerDisconnectedInfoHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FindContactPopup {
            get {
                return ResourceManager.GetString("ScreenReader_FindContactPopup", resourceCulture);
            }
        }

        public static string ScreenReader_FindContactPopupHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FindContactPopupHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FindContactPopupOpened {
            get {
                return ResourceManager.GetString("ScreenReader_FindContactPopupOpened", resourceCulture);
            }
        }

        public static string ScreenReader_FindContactPopupSearchArea {
            get {
                return ResourceManager.GetString("ScreenReader_FindContactPopupSearchArea", resourceCulture);
            }
        }

        public static string ScreenReader_FindContactPopupSearchAreaHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FindContactPopupSearchAreaHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FindContactPopupTitle {
            get {
                return ResourceManager.GetString("ScreenReader_FindContactPopupTitle", resourceCulture);
            }
        }

        public static string ScreenReader_FinishButton {
            get {
                return ResourceManager.GetString("ScreenReader_FinishButton", resourceCulture);
            }
        }

        public static string ScreenReader_FinishButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FinishButtonHelp", resourceCulture);
            }
        }

        public static string ScreenReader_FolderTreeView {
            get {
                return ResourceManager.GetString("ScreenReader_FolderTreeView", resourceCulture);
            }
        }

        public static string ScreenReader_FolderTreeViewHelp {
            get {
                return ResourceManager.GetString("ScreenReader_FolderTreeViewHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingConfiguration {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingConfiguration", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingConfigurationCloseBtn {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingConfigurationCloseBtn", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingConfigurationForwardingMode {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingConfigurationForwardingMode", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingConfigurationForwardingModeHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingConfigurationForwardingModeHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingConfigurationHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingConfigurationHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingConfigurationOptions {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingConfigurationOptions", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingConfigurationOptionsHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingConfigurationOptionsHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingConfigurationSaveBtn {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingConfigurationSaveBtn", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingConfigurationTargetNumber {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingConfigurationTargetNumber", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingConfigurationTargetNumberHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingConfigurationTargetNumberHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingSelector {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingSelector", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingSelectorActiveState {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingSelectorActiveState", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingSelectorConfigureHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingSelectorConfigureHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingSelectorCurrentTarget {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingSelectorCurrentTarget", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingSelectorForwardingOptions {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingSelectorForwardingOptions", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingSelectorHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingSelectorHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingSelectorItemPosition {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingSelectorItemPosition", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingSelectorItemType {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingSelectorItemType", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingSelectorMenuClosed {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingSelectorMenuClosed", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingSelectorMenuOpened {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingSelectorMenuOpened", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingSelectorOpenMenuHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingSelectorOpenMenuHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingSelectorSelectItem {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingSelectorSelectItem", resourceCulture);
            }
        }

        public static string ScreenReader_ForwardingSelectorTooltip {
            get {
                return ResourceManager.GetString("ScreenReader_ForwardingSelectorTooltip", resourceCulture);
            }
        }

        public static string ScreenReader_GeneralConfigurationControl {
            get {
                return ResourceManager.GetString("ScreenReader_GeneralConfigurationControl", resourceCulture);
            }
        }

        public static string ScreenReader_GeneralConfigurationControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_GeneralConfigurationControlHelp", resourceCulture);
            }
        }

        public static string ScreenReader_GeneralSettingsSection {
            get {
                return ResourceManager.GetString("ScreenReader_GeneralSettingsSection", resourceCulture);
            }
        }

        public static string ScreenReader_GreetingEditorActionAfterAnnouncementGroup {
            get {
                return ResourceManager.GetString("ScreenReader_GreetingEditorActionAfterAnnouncementGroup", resourceCulture);
            }
        }

        public static string ScreenReader_GreetingEditorActiveKeysGroup {
            get {
                return ResourceManager.GetString("ScreenReader_GreetingEditorActiveKeysGroup", resourceCulture);
            }
        }

        public static string ScreenReader_GreetingEditorAnnouncementGroup {
            get {
                return ResourceManager.GetString("ScreenReader_GreetingEditorAnnouncementGroup", resourceCulture);
            }
        }

        public static string ScreenReader_GreetingEditorAnnouncementText {
            get {
                return ResourceManager.GetString("ScreenReader_GreetingEditorAnnouncementText", resourceCulture);
            }
        }

        public static string ScreenReader_GreetingEditorAnnouncementTextGroup {
            get {
                return ResourceManager.GetString("ScreenReader_GreetingEditorAnnouncementTextGroup", resourceCulture);
            }
        }

        public static string ScreenReader_GreetingEditorCloseButton {
            get {
                return ResourceManager.GetString("ScreenReader_GreetingEditorCloseButton", resourceCulture);
            }
        }

        public static string ScreenReader_GreetingEditorDefaultAction {
            get {
                return ResourceManager.GetString("ScreenReader_GreetingEditorDefaultAction", resourceCulture);
            }
        }

        public static string ScreenReader_GreetingEditorDescription {
            get {
                return ResourceManager.GetString("ScreenReader_GreetingEditorDescription", resourceCulture);
            }
        }

        public static string ScreenReader_GreetingEditorHangUp {
            get {
                return ResourceManager.GetString("ScreenReader_GreetingEditorHangUp", resourceCulture);
            }
        }

        public static string ScreenReader_GreetingEditorKeyAction {
            get {
                return ResourceManager.GetString("ScreenReader_GreetingEditorKeyAction", resourceCulture);
            }
        }

        public static string ScreenReader_GreetingEditorPhoneNumber {
            get {
                return ResourceManager.GetString("ScreenReader_GreetingEditorPhoneNumber", resourceCulture);
            }
        }

        public static string ScreenReader_GreetingEditorPlay {
            get {
                return ResourceManager.GetString("ScreenReader_GreetingEditorPlay", resourceCulture);
            }
        }

        public static string ScreenReader_GreetingEditorRecord {
            get {
                return ResourceManager.GetString("ScreenReader_GreetingEditorRecord", resourceCulture);
            }
        }

        public static string ScreenReader_GreetingEditorSaveButton {
            get {
                return ResourceManager.GetString("ScreenReader_GreetingEditorSaveButton", resourceCulture);
            }
        }

        public static string ScreenReader_GreetingEditorSelectAnnouncement {
            get {
                return ResourceManager.GetString("ScreenReader_GreetingEditorSelectAnnouncement", resourceCulture);
            }
        }

        public static string ScreenReader_GreetingEditorWindow {
            get {
                return ResourceManager.GetString("ScreenReader_GreetingEditorWindow", resourceCulture);
            }
        }

        public static string ScreenReader_GroupChat {
            get {
                return ResourceManager.GetString("ScreenReader_GroupChat", resourceCulture);
            }
        }

        public static string ScreenReader_GroupCreatorCancelButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_GroupCreatorCancelButtonHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_GroupCreatorCreateButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_GroupCreatorCreateButtonHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_GroupCreatorErrorMessageLabel {
            get {
                return ResourceManager.GetString("ScreenReader_GroupCreatorErrorMessageLabel", resourceCulture);
            }
        }

        public static string ScreenReader_GroupCreatorGroupNameHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_GroupCreatorGroupNameHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_GroupsListHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_GroupsListHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_GroupsListLabel {
            get {
                return ResourceManager.GetString("ScreenReader_GroupsListLabel", resourceCulture);
            }
        }

        public static string ScreenReader_GroupsManagerCancelHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_GroupsManagerCancelHelpText", resourceCulture);
            }
        }
    }
}
