namespace CALBEREL.XPhone.Properties {
    public partial class Resource {
        
        public static string ScreenReader_AppointmentsSearchToggleHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsSearchToggleHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_AppointmentsTabSelected {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsTabSelected", resourceCulture);
            }
        }
        
        public static string ScreenReader_AppointmentsViewActive {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsViewActive", resourceCulture);
            }
        }
        
        public static string ScreenReader_AppointmentsViewLoaded {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsViewLoaded", resourceCulture);
            }
        }
        
        public static string ScreenReader_AppointmentsWindowHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_AppointmentsWindowHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_AudioConfigurationControl {
            get {
                return ResourceManager.GetString("ScreenReader_AudioConfigurationControl", resourceCulture);
            }
        }
        
        public static string ScreenReader_AudioConfigurationControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AudioConfigurationControlHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_AudioDeviceManagerButton {
            get {
                return ResourceManager.GetString("ScreenReader_AudioDeviceManagerButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_AudioDeviceManagerButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AudioDeviceManagerButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_AudioDeviceSelection {
            get {
                return ResourceManager.GetString("ScreenReader_AudioDeviceSelection", resourceCulture);
            }
        }
        
        public static string ScreenReader_AudioDeviceSelectionHelp {
            get {
                return ResourceManager.GetString("ScreenReader_AudioDeviceSelectionHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_AudioSettings {
            get {
                return ResourceManager.GetString("ScreenReader_AudioSettings", resourceCulture);
            }
        }
        
        public static string ScreenReader_AutoCalendarSyncCheckBoxHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_AutoCalendarSyncCheckBoxHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_AutoDeviceSelectionComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_AutoDeviceSelectionComboBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_AutoDeviceSelectionHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_AutoDeviceSelectionHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_BackButton {
            get {
                return ResourceManager.GetString("ScreenReader_BackButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_BackButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_BackButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_BusylightSignalTuneComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_BusylightSignalTuneComboBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_BusylightUsageComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_BusylightUsageComboBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_BusylightVolumeSlider {
            get {
                return ResourceManager.GetString("ScreenReader_BusylightVolumeSlider", resourceCulture);
            }
        }
        
        public static string ScreenReader_CalendarSyncDialogHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CalendarSyncDialogHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CalendarSyncWindowHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CalendarSyncWindowHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallBasicInfo {
            get {
                return ResourceManager.GetString("ScreenReader_CallBasicInfo", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterAgentsInCallHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterAgentsInCallHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterAgentsList {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterAgentsList", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterAgentsListHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterAgentsListHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterAssigningOptions {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterAssigningOptions", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterAssigningOptionsCancelButton {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterAssigningOptionsCancelButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterAssigningOptionsCancelButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterAssigningOptionsCancelButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterAssigningOptionsDescription {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterAssigningOptionsDescription", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterAssigningOptionsHelp {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterAssigningOptionsHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterAssigningOptionsInfoPanel {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterAssigningOptionsInfoPanel", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterAssigningOptionsListBox {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterAssigningOptionsListBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterAssigningOptionsListBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterAssigningOptionsListBoxHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterAssigningOptionsOkButton {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterAssigningOptionsOkButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterAssigningOptionsOkButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterAssigningOptionsOkButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterAssigningOptionsOpened {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterAssigningOptionsOpened", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterAssigningOptionsTitle {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterAssigningOptionsTitle", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterAssignOptionsButton {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterAssignOptionsButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterAssignOptionsButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterAssignOptionsButtonHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterAvailableAgentsHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterAvailableAgentsHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterBusinessHours {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterBusinessHours", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterBusinessHoursHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterBusinessHoursHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterCallerCount {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterCallerCount", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterCallerList {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterCallerList", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterCallerListPanel {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterCallerListPanel", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterCallerWaitingSince {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterCallerWaitingSince", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterCallerWithName {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterCallerWithName", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterCallerWithNumber {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterCallerWithNumber", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterDistributionStrategyHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterDistributionStrategyHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterExclusions {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterExclusions", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterExclusionsHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterExclusionsHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterExclusionsOverview {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterExclusionsOverview", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterLongestWaitingCallHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterLongestWaitingCallHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterMemberOverview {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterMemberOverview", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterMemberOverviewHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterMemberOverviewHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterNoSupervisors {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterNoSupervisors", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterProspectiveAgentsList {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterProspectiveAgentsList", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterProspectiveAgentsListHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterProspectiveAgentsListHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterQueueDetailsAnalyticsButton {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterQueueDetailsAnalyticsButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterQueueDetailsAnalyticsButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterQueueDetailsAnalyticsButtonHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterQueueDetailsDefault {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterQueueDetailsDefault", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterQueueDetailsHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterQueueDetailsHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterQueueDetailsMyTeamState {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterQueueDetailsMyTeamState", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterQueueDetailsMyTeamStateHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterQueueDetailsMyTeamStateHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterQueueDetailsQueuePhoto {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterQueueDetailsQueuePhoto", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterQueueDetailsTabExclusions {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterQueueDetailsTabExclusions", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterQueueDetailsTabMember {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterQueueDetailsTabMember", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterQueueDetailsTabOverview {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterQueueDetailsTabOverview", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterQueueDetailsTabs {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterQueueDetailsTabs", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterQueueDetailsTabSupervisor {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterQueueDetailsTabSupervisor", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterQueueDetailsWindowCaption {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterQueueDetailsWindowCaption", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterQueueOverview {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterQueueOverview", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterQueueOverviewHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterQueueOverviewHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterReachabilityTodayHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterReachabilityTodayHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterSaveWarningButton {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterSaveWarningButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterSaveWarningButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterSaveWarningButtonHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterStartEditModeButton {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterStartEditModeButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterStartEditModeButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterStartEditModeButtonHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterSupervisorOverview {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterSupervisorOverview", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterSupervisorOverviewHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterSupervisorOverviewHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterSupervisorsList {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterSupervisorsList", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterSupervisorsListHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterSupervisorsListHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterToggleCallerList {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterToggleCallerList", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterToggleCallerListHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterToggleCallerListHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallCenterWaitingCallsHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CallCenterWaitingCallsHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallDescription {
            get {
                return ResourceManager.GetString("ScreenReader_CallDescription", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallDetailsCallInfo {
            get {
                return ResourceManager.GetString("ScreenReader_CallDetailsCallInfo", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallDetailsCallInfoHelp {
            get {
                return ResourceManager.GetString("ScreenReader_CallDetailsCallInfoHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallDetailsContentUpdated {
            get {
                return ResourceManager.GetString("ScreenReader_CallDetailsContentUpdated", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallDetailsControl {
            get {
                return ResourceManager.GetString("ScreenReader_CallDetailsControl", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallDetailsControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_CallDetailsControlHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallDetailsFaxInfo {
            get {
                return ResourceManager.GetString("ScreenReader_CallDetailsFaxInfo", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallDetailsFaxInfoHelp {
            get {
                return ResourceManager.GetString("ScreenReader_CallDetailsFaxInfoHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallDetailsLoaded {
            get {
                return ResourceManager.GetString("ScreenReader_CallDetailsLoaded", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallDetailsSmsInfo {
            get {
                return ResourceManager.GetString("ScreenReader_CallDetailsSmsInfo", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallDetailsSmsInfoHelp {
            get {
                return ResourceManager.GetString("ScreenReader_CallDetailsSmsInfoHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallDetailsVoicemailInfo {
            get {
                return ResourceManager.GetString("ScreenReader_CallDetailsVoicemailInfo", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallDetailsVoicemailInfoHelp {
            get {
                return ResourceManager.GetString("ScreenReader_CallDetailsVoicemailInfoHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallDevice {
            get {
                return ResourceManager.GetString("ScreenReader_CallDevice", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallDuration {
            get {
                return ResourceManager.GetString("ScreenReader_CallDuration", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallForwardingButton {
            get {
                return ResourceManager.GetString("ScreenReader_CallForwardingButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallForwardingButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_CallForwardingButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallForwardingSelector {
            get {
                return ResourceManager.GetString("ScreenReader_CallForwardingSelector", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallForwardingSelectorHelp {
            get {
                return ResourceManager.GetString("ScreenReader_CallForwardingSelectorHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallHistory {
            get {
                return ResourceManager.GetString("ScreenReader_CallHistory", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallStateIcon {
            get {
                return ResourceManager.GetString("ScreenReader_CallStateIcon", resourceCulture);
            }
        }
        
        public static string ScreenReader_CallTime {
            get {
                return ResourceManager.GetString("ScreenReader_CallTime", resourceCulture);
            }
        }
        
        public static string ScreenReader_CancelButton {
            get {
                return ResourceManager.GetString("ScreenReader_CancelButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_CancelButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_CancelButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_CancelButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_CancelButtonHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChangePasswordButton {
            get {
                return ResourceManager.GetString("ScreenReader_ChangePasswordButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_Chat {
            get {
                return ResourceManager.GetString("ScreenReader_Chat", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatAreaHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ChatAreaHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatAreaName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatAreaName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatConversationBehaviorComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_ChatConversationBehaviorComboBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatHistoryFocused {
            get {
                return ResourceManager.GetString("ScreenReader_ChatHistoryFocused", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatInputFocused {
            get {
                return ResourceManager.GetString("ScreenReader_ChatInputFocused", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatSectionName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatSectionName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxAttachmentAdded {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxAttachmentAdded", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxAttachmentButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxAttachmentButtonHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxAttachmentCleared {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxAttachmentCleared", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxAttachmentImageName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxAttachmentImageName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxAttachmentPopupClosed {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxAttachmentPopupClosed", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxAttachmentPopupName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxAttachmentPopupName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxAttachmentPopupOpened {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxAttachmentPopupOpened", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxClearImageHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxClearImageHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxClearImageName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxClearImageName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxControlHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxControlHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxControlName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxControlName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxEmojiButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxEmojiButtonHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxEmojiPopupClosed {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxEmojiPopupClosed", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxEmojiPopupName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxEmojiPopupName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxEmojiPopupOpened {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxEmojiPopupOpened", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxEmojiSelectionHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxEmojiSelectionHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxEmojiSelectionName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxEmojiSelectionName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxGridName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxGridName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxImagePreviewName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxImagePreviewName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxInputFocused {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxInputFocused", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxInputHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxInputHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxInputName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxInputName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxMessageSent {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxMessageSent", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxOpenImageHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxOpenImageHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxOpenImageName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxOpenImageName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxPreviewAreaName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxPreviewAreaName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxSendPictureHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxSendPictureHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatTextBoxSendScreenshotHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ChatTextBoxSendScreenshotHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerAvatarFormat {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerAvatarFormat", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerChatAttachmentItem {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerChatAttachmentItem", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerChatAttachmentItemType {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerChatAttachmentItemType", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerChatMessageItem {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerChatMessageItem", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerChatMessageItemType {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerChatMessageItemType", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerCloseNotificationButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerCloseNotificationButtonHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerCloseNotificationButtonName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerCloseNotificationButtonName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerControlHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerControlHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerControlName {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerControlName", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerDateSeparatorItemType {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerDateSeparatorItemType", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerImageAttachmentFormat {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerImageAttachmentFormat", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerImageAttachmentHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerImageAttachmentHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerImageContextMenu {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerImageContextMenu", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerLoadHistoryButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerLoadHistoryButtonHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ChatViewerMessageItemType {
            get {
                return ResourceManager.GetString("ScreenReader_ChatViewerMessageItemType", resourceCulture);
            }
        }
    }
}
