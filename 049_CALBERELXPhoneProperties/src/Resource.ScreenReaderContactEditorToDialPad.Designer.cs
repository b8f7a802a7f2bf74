namespace CALBEREL.XPhone.Properties {
    
    
    public partial class Resource {
        
        public static string ScreenReader_ContactEditorCity {
            get {
                return ResourceManager.GetString("ScreenReader_ContactEditorCity", resourceCulture);
            }
        }

        public static string ScreenReader_ContactEditorClearPicture {
            get {
                return ResourceManager.GetString("ScreenReader_ContactEditorClearPicture", resourceCulture);
            }
        }

        public static string ScreenReader_ContactEditorErrorMessage {
            get {
                return ResourceManager.GetString("ScreenReader_ContactEditorErrorMessage", resourceCulture);
            }
        }

        public static string ScreenReader_ContactEditorFormArea {
            get {
                return ResourceManager.GetString("ScreenReader_ContactEditorFormArea", resourceCulture);
            }
        }

        public static string ScreenReader_ContactEditorGroupsHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ContactEditorGroupsHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_ContactEditorHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ContactEditorHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_ContactEditorNoteFieldHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ContactEditorNoteFieldHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_ContactEditorPhoto {
            get {
                return ResourceManager.GetString("ScreenReader_ContactEditorPhoto", resourceCulture);
            }
        }

        public static string ScreenReader_ContactEditorPostalCode {
            get {
                return ResourceManager.GetString("ScreenReader_ContactEditorPostalCode", resourceCulture);
            }
        }

        public static string ScreenReader_ContactEditorSaveButton {
            get {
                return ResourceManager.GetString("ScreenReader_ContactEditorSaveButton", resourceCulture);
            }
        }

        public static string ScreenReader_ContactEditorSaveButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ContactEditorSaveButtonHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_ContactEditorSearchContact {
            get {
                return ResourceManager.GetString("ScreenReader_ContactEditorSearchContact", resourceCulture);
            }
        }

        public static string ScreenReader_ContactEditorSelectPicture {
            get {
                return ResourceManager.GetString("ScreenReader_ContactEditorSelectPicture", resourceCulture);
            }
        }

        public static string ScreenReader_ContactFinderCallButton {
            get {
                return ResourceManager.GetString("ScreenReader_ContactFinderCallButton", resourceCulture);
            }
        }

        public static string ScreenReader_ContactFinderCallButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactFinderCallButtonHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactFinderControl {
            get {
                return ResourceManager.GetString("ScreenReader_ContactFinderControl", resourceCulture);
            }
        }

        public static string ScreenReader_ContactFinderControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactFinderControlHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactFinderNoResults {
            get {
                return ResourceManager.GetString("ScreenReader_ContactFinderNoResults", resourceCulture);
            }
        }

        public static string ScreenReader_ContactFinderPhoneNumbersList {
            get {
                return ResourceManager.GetString("ScreenReader_ContactFinderPhoneNumbersList", resourceCulture);
            }
        }

        public static string ScreenReader_ContactFinderPhoneNumbersListHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactFinderPhoneNumbersListHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactFinderResultsCount {
            get {
                return ResourceManager.GetString("ScreenReader_ContactFinderResultsCount", resourceCulture);
            }
        }

        public static string ScreenReader_ContactFinderResultsList {
            get {
                return ResourceManager.GetString("ScreenReader_ContactFinderResultsList", resourceCulture);
            }
        }

        public static string ScreenReader_ContactFinderResultsListHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactFinderResultsListHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactFinderSearchBox {
            get {
                return ResourceManager.GetString("ScreenReader_ContactFinderSearchBox", resourceCulture);
            }
        }

        public static string ScreenReader_ContactFinderSearchBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactFinderSearchBoxHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactFinderSearching {
            get {
                return ResourceManager.GetString("ScreenReader_ContactFinderSearching", resourceCulture);
            }
        }

        public static string ScreenReader_ContactFinderSearchingHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactFinderSearchingHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactFinderWelcome {
            get {
                return ResourceManager.GetString("ScreenReader_ContactFinderWelcome", resourceCulture);
            }
        }

        public static string ScreenReader_ContactIcon {
            get {
                return ResourceManager.GetString("ScreenReader_ContactIcon", resourceCulture);
            }
        }

        public static string ScreenReader_ContactInfoArea {
            get {
                return ResourceManager.GetString("ScreenReader_ContactInfoArea", resourceCulture);
            }
        }

        public static string ScreenReader_ContactInfoAreaHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactInfoAreaHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactInfoDetails {
            get {
                return ResourceManager.GetString("ScreenReader_ContactInfoDetails", resourceCulture);
            }
        }

        public static string ScreenReader_ContactInfoDetailsHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactInfoDetailsHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactNamePrimary {
            get {
                return ResourceManager.GetString("ScreenReader_ContactNamePrimary", resourceCulture);
            }
        }

        public static string ScreenReader_ContactNameSecondary {
            get {
                return ResourceManager.GetString("ScreenReader_ContactNameSecondary", resourceCulture);
            }
        }

        public static string ScreenReader_ContactPictureEditorOpened {
            get {
                return ResourceManager.GetString("ScreenReader_ContactPictureEditorOpened", resourceCulture);
            }
        }

        public static string ScreenReader_ContactPosition {
            get {
                return ResourceManager.GetString("ScreenReader_ContactPosition", resourceCulture);
            }
        }

        public static string ScreenReader_ContactPresenceContactPresenceChanged1 {
            get {
                return ResourceManager.GetString("ScreenReader_ContactPresenceContactPresenceChanged1", resourceCulture);
            }
        }

        public static string ScreenReader_ContactPresenceContactPresenceChanged2 {
            get {
                return ResourceManager.GetString("ScreenReader_ContactPresenceContactPresenceChanged2", resourceCulture);
            }
        }

        public static string ScreenReader_ContactPresenceContactPresenceHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactPresenceContactPresenceHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactPresenceContactProfileHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactPresenceContactProfileHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactPresenceHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactPresenceHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactPresenceHelp1 {
            get {
                return ResourceManager.GetString("ScreenReader_ContactPresenceHelp1", resourceCulture);
            }
        }

        public static string ScreenReader_ContactPresenceImage {
            get {
                return ResourceManager.GetString("ScreenReader_ContactPresenceImage", resourceCulture);
            }
        }

        public static string ScreenReader_ContactPresenceImageEditableFor {
            get {
                return ResourceManager.GetString("ScreenReader_ContactPresenceImageEditableFor", resourceCulture);
            }
        }

        public static string ScreenReader_ContactPresenceImageFor {
            get {
                return ResourceManager.GetString("ScreenReader_ContactPresenceImageFor", resourceCulture);
            }
        }

        public static string ScreenReader_ContactPresenceImageHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactPresenceImageHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactPresenceStatus {
            get {
                return ResourceManager.GetString("ScreenReader_ContactPresenceStatus", resourceCulture);
            }
        }

        public static string ScreenReader_ContactPresenceUpdatedHelp1 {
            get {
                return ResourceManager.GetString("ScreenReader_ContactPresenceUpdatedHelp1", resourceCulture);
            }
        }

        public static string ScreenReader_ContactRequestsTabHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactRequestsTabHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsActionsMenu {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsActionsMenu", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsActionsMenuHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsActionsMenuHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsCallButton {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsCallButton", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsCallButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsCallButtonHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsContactsTab {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsContactsTab", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsContextMenuOpened {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsContextMenuOpened", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsControl {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsControl", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsControlHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsControlWithCount {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsControlWithCount", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsControlWithFilter {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsControlWithFilter", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsDialPadButton {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsDialPadButton", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsDialPadButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsDialPadButtonHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsDialPadPopup {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsDialPadPopup", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsDialPadPopupHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsDialPadPopupHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsFederationRequests {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsFederationRequests", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsFederationRequestsHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsFederationRequestsHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsFilterChanged {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsFilterChanged", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsInfoButton {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsInfoButton", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsInfoButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsInfoButtonHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsList {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsList", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsListFocused {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsListFocused", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsListHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsListHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsNoResultsFound {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsNoResultsFound", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsNoSearchResults {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsNoSearchResults", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsNoSearchResultsHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsNoSearchResultsHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsNoVisibleGroups {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsNoVisibleGroups", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsNoVisibleGroupsHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsNoVisibleGroupsHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactSource {
            get {
                return ResourceManager.GetString("ScreenReader_ContactSource", resourceCulture);
            }
        }

        public static string ScreenReader_ContactSourceHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactSourceHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsRequestsContent {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsRequestsContent", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsRequestsContentHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsRequestsContentHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsRequestsFocused {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsRequestsFocused", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsRequestsTab {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsRequestsTab", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsResultsFound {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsResultsFound", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsSearchBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsSearchBoxHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsSearchCompleted {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsSearchCompleted", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsSearchIndicator {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsSearchIndicator", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsSearchIndicatorHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsSearchIndicatorHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsSearchInProgress {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsSearchInProgress", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsTabChanged {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsTabChanged", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsTabControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsTabControlHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsTabHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsTabHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ContactsTabSelected {
            get {
                return ResourceManager.GetString("ScreenReader_ContactsTabSelected", resourceCulture);
            }
        }

        public static string ScreenReader_ContinueButton {
            get {
                return ResourceManager.GetString("ScreenReader_ContinueButton", resourceCulture);
            }
        }

        public static string ScreenReader_ContinueButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ContinueButtonHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ControlDisabled {
            get {
                return ResourceManager.GetString("ScreenReader_ControlDisabled", resourceCulture);
            }
        }

        public static string ScreenReader_ControlEnabled {
            get {
                return ResourceManager.GetString("ScreenReader_ControlEnabled", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderActiveSpeaker {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderActiveSpeaker", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderAlternativeContacts {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderAlternativeContacts", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderAlternativeContactsHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderAlternativeContactsHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderCity {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderCity", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderCompany {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderCompany", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderConferenceSubject {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderConferenceSubject", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderConferenceSubjectHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderConferenceSubjectHelp", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderConferenceSubjectPlaceholder {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderConferenceSubjectPlaceholder", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderConferenceTitle {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderConferenceTitle", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderContactName {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderContactName", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderContactPicture {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderContactPicture", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderContactPictureAndPresence {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderContactPictureAndPresence", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderControlHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderControlHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderControlName {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderControlName", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderDataSource {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderDataSource", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderDataSourceIcon {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderDataSourceIcon", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderDepartment {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderDepartment", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderEnquiryInfo {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderEnquiryInfo", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderMeetingDuration {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderMeetingDuration", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderName {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderName", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderPhoneNumber {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderPhoneNumber", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderPresenceInfo {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderPresenceInfo", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderRedirectionDetails {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderRedirectionDetails", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderRedirectionInfo {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderRedirectionInfo", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationHeaderSectionName {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationHeaderSectionName", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationMainGridName {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationMainGridName", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationToasterActions {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationToasterActions", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationToasterClose {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationToasterClose", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationToasterHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationToasterHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationToasterLastChatMessage {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationToasterLastChatMessage", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationToasterNotification {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationToasterNotification", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationToasterOpenChatHint {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationToasterOpenChatHint", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationToasterScreensharingInvitation {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationToasterScreensharingInvitation", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationToasterViewMessage {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationToasterViewMessage", resourceCulture);
            }
        }

        public static string ScreenReader_ConversationToasterViewMoreMessages {
            get {
                return ResourceManager.GetString("ScreenReader_ConversationToasterViewMoreMessages", resourceCulture);
            }
        }

        public static string ScreenReader_CpbxPasswordWindow {
            get {
                return ResourceManager.GetString("ScreenReader_CpbxPasswordWindow", resourceCulture);
            }
        }

        public static string ScreenReader_CpbxResetPasswordLink {
            get {
                return ResourceManager.GetString("ScreenReader_CpbxResetPasswordLink", resourceCulture);
            }
        }

        public static string ScreenReader_CreateLabelButton {
            get {
                return ResourceManager.GetString("ScreenReader_CreateLabelButton", resourceCulture);
            }
        }

        public static string ScreenReader_CtrlConversationHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CtrlConversationHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_CtrlConversationName {
            get {
                return ResourceManager.GetString("ScreenReader_CtrlConversationName", resourceCulture);
            }
        }

        public static string ScreenReader_CustomValidityPeriodCancelButton {
            get {
                return ResourceManager.GetString("ScreenReader_CustomValidityPeriodCancelButton", resourceCulture);
            }
        }

        public static string ScreenReader_CustomValidityPeriodCancelButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_CustomValidityPeriodCancelButtonHelp", resourceCulture);
            }
        }

        public static string ScreenReader_CustomValidityPeriodDatePicker {
            get {
                return ResourceManager.GetString("ScreenReader_CustomValidityPeriodDatePicker", resourceCulture);
            }
        }

        public static string ScreenReader_CustomValidityPeriodDatePickerHelp {
            get {
                return ResourceManager.GetString("ScreenReader_CustomValidityPeriodDatePickerHelp", resourceCulture);
            }
        }

        public static string ScreenReader_CustomValidityPeriodSaveButton {
            get {
                return ResourceManager.GetString("ScreenReader_CustomValidityPeriodSaveButton", resourceCulture);
            }
        }

        public static string ScreenReader_CustomValidityPeriodSaveButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_CustomValidityPeriodSaveButtonHelp", resourceCulture);
            }
        }

        public static string ScreenReader_CustomValidityPeriodTimeComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_CustomValidityPeriodTimeComboBox", resourceCulture);
            }
        }

        public static string ScreenReader_CustomValidityPeriodTimeComboBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_CustomValidityPeriodTimeComboBoxHelp", resourceCulture);
            }
        }

        public static string ScreenReader_DatePickerOpenCalendar {
            get {
                return ResourceManager.GetString("ScreenReader_DatePickerOpenCalendar", resourceCulture);
            }
        }

        public static string ScreenReader_DefaultPatternComboBoxHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_DefaultPatternComboBoxHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_DeleteAddressbook {
            get {
                return ResourceManager.GetString("ScreenReader_DeleteAddressbook", resourceCulture);
            }
        }

        public static string ScreenReader_DeleteAddressbookHelp {
            get {
                return ResourceManager.GetString("ScreenReader_DeleteAddressbookHelp", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceChanged {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceChanged", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceIconComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceIconComboBox", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceIconHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceIconHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceList {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceList", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceListHelp {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceListHelp", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceManagerButton {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceManagerButton", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceManagerButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceManagerButtonHelp", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceManagerConfigurationControl {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceManagerConfigurationControl", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceManagerConfigurationControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceManagerConfigurationControlHelp", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceNameHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceNameHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceNameTextBox {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceNameTextBox", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceNumberHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceNumberHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceNumberTextBox {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceNumberTextBox", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceSelected {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceSelected", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceSelectionDropdown {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceSelectionDropdown", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceSelector {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceSelector", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceSelectorAudioDeviceHelp {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceSelectorAudioDeviceHelp", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceSelectorClosed {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceSelectorClosed", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceSelectorHelp {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceSelectorHelp", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceSelectorItemHelp {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceSelectorItemHelp", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceSelectorOpened {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceSelectorOpened", resourceCulture);
            }
        }

        public static string ScreenReader_DeviceSelectorWithSelection {
            get {
                return ResourceManager.GetString("ScreenReader_DeviceSelectorWithSelection", resourceCulture);
            }
        }

        public static string ScreenReader_DialPad {
            get {
                return ResourceManager.GetString("ScreenReader_DialPad", resourceCulture);
            }
        }

        public static string ScreenReader_DialPadButton0 {
            get {
                return ResourceManager.GetString("ScreenReader_DialPadButton0", resourceCulture);
            }
        }

        public static string ScreenReader_DialPadButton1 {
            get {
                return ResourceManager.GetString("ScreenReader_DialPadButton1", resourceCulture);
            }
        }
    }
}
