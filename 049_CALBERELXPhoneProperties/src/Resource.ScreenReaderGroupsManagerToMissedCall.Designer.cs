namespace CALBEREL.XPhone.Properties {
    using System.Resources;
    using System.CodeDom.Compiler;
    
    public partial class Resource {
        
        public static string ScreenReader_GroupsManagerOkHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_GroupsManagerOkHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_GroupsManagerServersideGroupText {
            get {
                return ResourceManager.GetString("ScreenReader_GroupsManagerServersideGroupText", resourceCulture);
            }
        }
        
        public static string ScreenReader_GroupsTableHeader {
            get {
                return ResourceManager.GetString("ScreenReader_GroupsTableHeader", resourceCulture);
            }
        }
        
        public static string ScreenReader_GroupVisibilityCheckbox {
            get {
                return ResourceManager.GetString("ScreenReader_GroupVisibilityCheckbox", resourceCulture);
            }
        }
        
        public static string ScreenReader_GroupVisibilityHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_GroupVisibilityHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_HelpText_HideInfoNote {
            get {
                return ResourceManager.GetString("ScreenReader_HelpText_HideInfoNote", resourceCulture);
            }
        }
        
        public static string ScreenReader_HelpText_ShowInfoNote {
            get {
                return ResourceManager.GetString("ScreenReader_HelpText_ShowInfoNote", resourceCulture);
            }
        }
        
        public static string ScreenReader_HotkeyAltModifierFormat {
            get {
                return ResourceManager.GetString("ScreenReader_HotkeyAltModifierFormat", resourceCulture);
            }
        }
        
        public static string ScreenReader_HotkeyConfigurationControl {
            get {
                return ResourceManager.GetString("ScreenReader_HotkeyConfigurationControl", resourceCulture);
            }
        }
        
        public static string ScreenReader_HotkeyConfigurationControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_HotkeyConfigurationControlHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_HotkeyCtrlModifierFormat {
            get {
                return ResourceManager.GetString("ScreenReader_HotkeyCtrlModifierFormat", resourceCulture);
            }
        }
        
        public static string ScreenReader_HotkeyEnableHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_HotkeyEnableHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_HotkeyKeyInputFormat {
            get {
                return ResourceManager.GetString("ScreenReader_HotkeyKeyInputFormat", resourceCulture);
            }
        }
        
        public static string ScreenReader_HotkeyKeyInputHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_HotkeyKeyInputHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_HotkeyReservedShortcut {
            get {
                return ResourceManager.GetString("ScreenReader_HotkeyReservedShortcut", resourceCulture);
            }
        }
        
        public static string ScreenReader_HotkeySettings {
            get {
                return ResourceManager.GetString("ScreenReader_HotkeySettings", resourceCulture);
            }
        }
        
        public static string ScreenReader_HotkeyShiftModifierFormat {
            get {
                return ResourceManager.GetString("ScreenReader_HotkeyShiftModifierFormat", resourceCulture);
            }
        }
        
        public static string ScreenReader_InactivityCheckBoxHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_InactivityCheckBoxHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_InactivityComboBoxHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_InactivityComboBoxHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_InactivityMinutesError {
            get {
                return ResourceManager.GetString("ScreenReader_InactivityMinutesError", resourceCulture);
            }
        }
        
        public static string ScreenReader_InactivityMinutesTextBox {
            get {
                return ResourceManager.GetString("ScreenReader_InactivityMinutesTextBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_InactivityMinutesTextBoxHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_InactivityMinutesTextBoxHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_InactivityPresencePattern {
            get {
                return ResourceManager.GetString("ScreenReader_InactivityPresencePattern", resourceCulture);
            }
        }
        
        public static string ScreenReader_InfoAdditionalInfoButton {
            get {
                return ResourceManager.GetString("ScreenReader_InfoAdditionalInfoButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_InfoConfigurationControl {
            get {
                return ResourceManager.GetString("ScreenReader_InfoConfigurationControl", resourceCulture);
            }
        }
        
        public static string ScreenReader_InfoConfigurationControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_InfoConfigurationControlHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_InfoControl {
            get {
                return ResourceManager.GetString("ScreenReader_InfoControl", resourceCulture);
            }
        }
        
        public static string ScreenReader_InfoCopyrightText {
            get {
                return ResourceManager.GetString("ScreenReader_InfoCopyrightText", resourceCulture);
            }
        }
        
        public static string ScreenReader_InfoLegalNotes {
            get {
                return ResourceManager.GetString("ScreenReader_InfoLegalNotes", resourceCulture);
            }
        }
        
        public static string ScreenReader_InfoVersionText {
            get {
                return ResourceManager.GetString("ScreenReader_InfoVersionText", resourceCulture);
            }
        }
        
        public static string ScreenReader_InfoWebsiteLink {
            get {
                return ResourceManager.GetString("ScreenReader_InfoWebsiteLink", resourceCulture);
            }
        }
        
        public static string ScreenReader_InfoWhenAvailableToasterActions {
            get {
                return ResourceManager.GetString("ScreenReader_InfoWhenAvailableToasterActions", resourceCulture);
            }
        }
        
        public static string ScreenReader_InfoWhenAvailableToasterActionsHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_InfoWhenAvailableToasterActionsHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_InfoWhenAvailableToasterAvailabilityNotification {
            get {
                return ResourceManager.GetString("ScreenReader_InfoWhenAvailableToasterAvailabilityNotification", resourceCulture);
            }
        }
        
        public static string ScreenReader_InfoWhenAvailableToasterClose {
            get {
                return ResourceManager.GetString("ScreenReader_InfoWhenAvailableToasterClose", resourceCulture);
            }
        }
        
        public static string ScreenReader_InfoWhenAvailableToasterCloseHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_InfoWhenAvailableToasterCloseHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_InfoWhenAvailableToasterFullAnnouncement {
            get {
                return ResourceManager.GetString("ScreenReader_InfoWhenAvailableToasterFullAnnouncement", resourceCulture);
            }
        }
        
        public static string ScreenReader_InfoWhenAvailableToasterHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_InfoWhenAvailableToasterHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_InfoWhenAvailableToasterNotification {
            get {
                return ResourceManager.GetString("ScreenReader_InfoWhenAvailableToasterNotification", resourceCulture);
            }
        }
        
        public static string ScreenReader_InstantMessagingConfigurationControl {
            get {
                return ResourceManager.GetString("ScreenReader_InstantMessagingConfigurationControl", resourceCulture);
            }
        }
        
        public static string ScreenReader_InstantMessagingConfigurationControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_InstantMessagingConfigurationControlHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalChatTab {
            get {
                return ResourceManager.GetString("ScreenReader_JournalChatTab", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalChatTabHelp {
            get {
                return ResourceManager.GetString("ScreenReader_JournalChatTabHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalContextMenuOpened {
            get {
                return ResourceManager.GetString("ScreenReader_JournalContextMenuOpened", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalControl {
            get {
                return ResourceManager.GetString("ScreenReader_JournalControl", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_JournalControlHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalEntryFocused {
            get {
                return ResourceManager.GetString("ScreenReader_JournalEntryFocused", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalEntryList {
            get {
                return ResourceManager.GetString("ScreenReader_JournalEntryList", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalEntryListHelp {
            get {
                return ResourceManager.GetString("ScreenReader_JournalEntryListHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalEntrySelected {
            get {
                return ResourceManager.GetString("ScreenReader_JournalEntrySelected", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalFaxTab {
            get {
                return ResourceManager.GetString("ScreenReader_JournalFaxTab", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalFaxTabHelp {
            get {
                return ResourceManager.GetString("ScreenReader_JournalFaxTabHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalFilterTabs {
            get {
                return ResourceManager.GetString("ScreenReader_JournalFilterTabs", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalFilterTabsHelp {
            get {
                return ResourceManager.GetString("ScreenReader_JournalFilterTabsHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalListBox {
            get {
                return ResourceManager.GetString("ScreenReader_JournalListBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalListBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_JournalListBoxHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalListFocused {
            get {
                return ResourceManager.GetString("ScreenReader_JournalListFocused", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalMainGrid {
            get {
                return ResourceManager.GetString("ScreenReader_JournalMainGrid", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalMainGridHelp {
            get {
                return ResourceManager.GetString("ScreenReader_JournalMainGridHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalRefreshButton {
            get {
                return ResourceManager.GetString("ScreenReader_JournalRefreshButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalRefreshButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_JournalRefreshButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalSearchBox {
            get {
                return ResourceManager.GetString("ScreenReader_JournalSearchBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalSearchBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_JournalSearchBoxHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalSearchToggle {
            get {
                return ResourceManager.GetString("ScreenReader_JournalSearchToggle", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalSearchToggleHelp {
            get {
                return ResourceManager.GetString("ScreenReader_JournalSearchToggleHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalSetAllReadButton {
            get {
                return ResourceManager.GetString("ScreenReader_JournalSetAllReadButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalSetAllReadButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_JournalSetAllReadButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalTabControl {
            get {
                return ResourceManager.GetString("ScreenReader_JournalTabControl", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalTabControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_JournalTabControlHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalToasterActions {
            get {
                return ResourceManager.GetString("ScreenReader_JournalToasterActions", resourceCulture);
            }
        }

        public static string ScreenReader_JournalToasterActionsHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_JournalToasterActionsHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_JournalToasterClose {
            get {
                return ResourceManager.GetString("ScreenReader_JournalToasterClose", resourceCulture);
            }
        }

        public static string ScreenReader_JournalToasterCloseHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_JournalToasterCloseHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_JournalToasterContact {
            get {
                return ResourceManager.GetString("ScreenReader_JournalToasterContact", resourceCulture);
            }
        }

        public static string ScreenReader_JournalToasterFullAnnouncement {
            get {
                return ResourceManager.GetString("ScreenReader_JournalToasterFullAnnouncement", resourceCulture);
            }
        }

        public static string ScreenReader_JournalToasterHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_JournalToasterHelpText", resourceCulture);
            }
        }

        public static string ScreenReader_JournalToasterJournalNotification {
            get {
                return ResourceManager.GetString("ScreenReader_JournalToasterJournalNotification", resourceCulture);
            }
        }

        public static string ScreenReader_JournalToasterNotification {
            get {
                return ResourceManager.GetString("ScreenReader_JournalToasterNotification", resourceCulture);
            }
        }

        public static string ScreenReader_JournalToasterNotificationType {
            get {
                return ResourceManager.GetString("ScreenReader_JournalToasterNotificationType", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalView {
            get {
                return ResourceManager.GetString("ScreenReader_JournalView", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalViewActive {
            get {
                return ResourceManager.GetString("ScreenReader_JournalViewActive", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalViewHelp {
            get {
                return ResourceManager.GetString("ScreenReader_JournalViewHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalViewLoaded {
            get {
                return ResourceManager.GetString("ScreenReader_JournalViewLoaded", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalVoiceTab {
            get {
                return ResourceManager.GetString("ScreenReader_JournalVoiceTab", resourceCulture);
            }
        }
        
        public static string ScreenReader_JournalVoiceTabHelp {
            get {
                return ResourceManager.GetString("ScreenReader_JournalVoiceTabHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_LabelCreatorWindow {
            get {
                return ResourceManager.GetString("ScreenReader_LabelCreatorWindow", resourceCulture);
            }
        }
        
        public static string ScreenReader_LabelNameInput {
            get {
                return ResourceManager.GetString("ScreenReader_LabelNameInput", resourceCulture);
            }
        }
        
        public static string ScreenReader_LabelNameInputHelp {
            get {
                return ResourceManager.GetString("ScreenReader_LabelNameInputHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_LastChatMessage {
            get {
                return ResourceManager.GetString("ScreenReader_LastChatMessage", resourceCulture);
            }
        }
        
        public static string ScreenReader_LocalAddressbooksSection {
            get {
                return ResourceManager.GetString("ScreenReader_LocalAddressbooksSection", resourceCulture);
            }
        }
        
        public static string ScreenReader_LoggingConfigurationControl {
            get {
                return ResourceManager.GetString("ScreenReader_LoggingConfigurationControl", resourceCulture);
            }
        }
        
        public static string ScreenReader_LoggingConfigurationControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_LoggingConfigurationControlHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_MaintainMembersAssignedList {
            get {
                return ResourceManager.GetString("ScreenReader_MaintainMembersAssignedList", resourceCulture);
            }
        }
        
        public static string ScreenReader_MaintainMembersAssignedListEdit {
            get {
                return ResourceManager.GetString("ScreenReader_MaintainMembersAssignedListEdit", resourceCulture);
            }
        }
        
        public static string ScreenReader_MaintainMembersAssignedListEditHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_MaintainMembersAssignedListEditHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_MaintainMembersAssignedListHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_MaintainMembersAssignedListHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_MaintainMembersAssignedSection {
            get {
                return ResourceManager.GetString("ScreenReader_MaintainMembersAssignedSection", resourceCulture);
            }
        }
        
        public static string ScreenReader_MaintainMembersCancelHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_MaintainMembersCancelHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_MaintainMembersHeaderSection {
            get {
                return ResourceManager.GetString("ScreenReader_MaintainMembersHeaderSection", resourceCulture);
            }
        }
        
        public static string ScreenReader_MaintainMembersHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_MaintainMembersHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_MaintainMembersNotAssignedList {
            get {
                return ResourceManager.GetString("ScreenReader_MaintainMembersNotAssignedList", resourceCulture);
            }
        }
        
        public static string ScreenReader_MaintainMembersNotAssignedListEdit {
            get {
                return ResourceManager.GetString("ScreenReader_MaintainMembersNotAssignedListEdit", resourceCulture);
            }
        }
        
        public static string ScreenReader_MaintainMembersNotAssignedListEditHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_MaintainMembersNotAssignedListEditHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_MaintainMembersNotAssignedListHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_MaintainMembersNotAssignedListHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_MaintainMembersNotAssignedSection {
            get {
                return ResourceManager.GetString("ScreenReader_MaintainMembersNotAssignedSection", resourceCulture);
            }
        }
        
        public static string ScreenReader_MaintainMembersSaveHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_MaintainMembersSaveHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_MaintainMembersWarningButton {
            get {
                return ResourceManager.GetString("ScreenReader_MaintainMembersWarningButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_MaintainMembersWindowCaption {
            get {
                return ResourceManager.GetString("ScreenReader_MaintainMembersWindowCaption", resourceCulture);
            }
        }
        
        public static string ScreenReader_MakeCall {
            get {
                return ResourceManager.GetString("ScreenReader_MakeCall", resourceCulture);
            }
        }
        
        public static string ScreenReader_MaximizeWindow {
            get {
                return ResourceManager.GetString("ScreenReader_MaximizeWindow", resourceCulture);
            }
        }
        
        public static string ScreenReader_MccKpiTileAgentsInCall {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileAgentsInCall", resourceCulture);
            }
        }
        
        public static string ScreenReader_MccKpiTileAvailableAgents {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileAvailableAgents", resourceCulture);
            }
        }
        
        public static string ScreenReader_MccKpiTileBusinessHours {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileBusinessHours", resourceCulture);
            }
        }
        
        public static string ScreenReader_MccKpiTileCannotReceiveCalls {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileCannotReceiveCalls", resourceCulture);
            }
        }
        
        public static string ScreenReader_MccKpiTileCanReceiveCalls {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileCanReceiveCalls", resourceCulture);
            }
        }
        
        public static string ScreenReader_MccKpiTileCritical {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileCritical", resourceCulture);
            }
        }
        
        public static string ScreenReader_MccKpiTileDefault {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileDefault", resourceCulture);
            }
        }
        
        public static string ScreenReader_MccKpiTileDistributionStrategy {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileDistributionStrategy", resourceCulture);
            }
        }
        
        public static string ScreenReader_MccKpiTileExclusions {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileExclusions", resourceCulture);
            }
        }
        
        public static string ScreenReader_MccKpiTileHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_MccKpiTileLongestWaitingCall {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileLongestWaitingCall", resourceCulture);
            }
        }

        public static string ScreenReader_MccKpiTileLongestWaitingCallMinutes {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileLongestWaitingCallMinutes", resourceCulture);
            }
        }

        public static string ScreenReader_MccKpiTileLongestWaitingCallNone {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileLongestWaitingCallNone", resourceCulture);
            }
        }

        public static string ScreenReader_MccKpiTileLongestWaitingCallSeconds {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileLongestWaitingCallSeconds", resourceCulture);
            }
        }
        
        public static string ScreenReader_MccKpiTileNotReachableToday {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileNotReachableToday", resourceCulture);
            }
        }
        
        public static string ScreenReader_MccKpiTileQueueOffline {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileQueueOffline", resourceCulture);
            }
        }
        
        public static string ScreenReader_MccKpiTileReachabilityToday {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileReachabilityToday", resourceCulture);
            }
        }
        
        public static string ScreenReader_MccKpiTileSupervisor {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileSupervisor", resourceCulture);
            }
        }
        
        public static string ScreenReader_MccKpiTileWaitingCalls {
            get {
                return ResourceManager.GetString("ScreenReader_MccKpiTileWaitingCalls", resourceCulture);
            }
        }
        
        public static string ScreenReader_MediaActions {
            get {
                return ResourceManager.GetString("ScreenReader_MediaActions", resourceCulture);
            }
        }
        
        public static string ScreenReader_MediaActionsHelp {
            get {
                return ResourceManager.GetString("ScreenReader_MediaActionsHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_MediaControlToolbarHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_MediaControlToolbarHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_MediaControlToolbarName {
            get {
                return ResourceManager.GetString("ScreenReader_MediaControlToolbarName", resourceCulture);
            }
        }
        
        public static string ScreenReader_MediaPanelHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_MediaPanelHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_MediaPanelName {
            get {
                return ResourceManager.GetString("ScreenReader_MediaPanelName", resourceCulture);
            }
        }
        
        public static string ScreenReader_MediaToolbarFocused {
            get {
                return ResourceManager.GetString("ScreenReader_MediaToolbarFocused", resourceCulture);
            }
        }
        
        public static string ScreenReader_MediaToolbarHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_MediaToolbarHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_MediaToolbarName {
            get {
                return ResourceManager.GetString("ScreenReader_MediaToolbarName", resourceCulture);
            }
        }
        
        public static string ScreenReader_MeetingsList {
            get {
                return ResourceManager.GetString("ScreenReader_MeetingsList", resourceCulture);
            }
        }
        
        public static string ScreenReader_MeetingsListHelp {
            get {
                return ResourceManager.GetString("ScreenReader_MeetingsListHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_MeetingsTabSelected {
            get {
                return ResourceManager.GetString("ScreenReader_MeetingsTabSelected", resourceCulture);
            }
        }
        
        public static string ScreenReader_MeetingToastActions {
            get {
                return ResourceManager.GetString("ScreenReader_MeetingToastActions", resourceCulture);
            }
        }
        
        public static string ScreenReader_MeetingToastActionsHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_MeetingToastActionsHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_MeetingToastAnnouncementNoSubject {
            get {
                return ResourceManager.GetString("ScreenReader_MeetingToastAnnouncementNoSubject", resourceCulture);
            }
        }
        
        public static string ScreenReader_MeetingToastClose {
            get {
                return ResourceManager.GetString("ScreenReader_MeetingToastClose", resourceCulture);
            }
        }
        
        public static string ScreenReader_MeetingToastCloseHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_MeetingToastCloseHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_MeetingToastFullAnnouncement {
            get {
                return ResourceManager.GetString("ScreenReader_MeetingToastFullAnnouncement", resourceCulture);
            }
        }
        
        public static string ScreenReader_MeetingToastHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_MeetingToastHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_MeetingToastMeetingNotification {
            get {
                return ResourceManager.GetString("ScreenReader_MeetingToastMeetingNotification", resourceCulture);
            }
        }
        
        public static string ScreenReader_MeetingWindowAnnouncement {
            get {
                return ResourceManager.GetString("ScreenReader_MeetingWindowAnnouncement", resourceCulture);
            }
        }
        
        public static string ScreenReader_MeetingWindowDefaultName {
            get {
                return ResourceManager.GetString("ScreenReader_MeetingWindowDefaultName", resourceCulture);
            }
        }
        
        public static string ScreenReader_MeetingWindowWebContent {
            get {
                return ResourceManager.GetString("ScreenReader_MeetingWindowWebContent", resourceCulture);
            }
        }
        
        public static string ScreenReader_MeetingWindowWebContentHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_MeetingWindowWebContentHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_MemberToolbarHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_MemberToolbarHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_MemberToolbarName {
            get {
                return ResourceManager.GetString("ScreenReader_MemberToolbarName", resourceCulture);
            }
        }
        
        public static string ScreenReader_MessageDialogActivateButton {
            get {
                return ResourceManager.GetString("ScreenReader_MessageDialogActivateButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_MessageDialogActivateFocusedButton {
            get {
                return ResourceManager.GetString("ScreenReader_MessageDialogActivateFocusedButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_MessageDialogHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_MessageDialogHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_MessageDialogHyperling {
            get {
                return ResourceManager.GetString("ScreenReader_MessageDialogHyperling", resourceCulture);
            }
        }
        
        public static string ScreenReader_MessageDialogIcon {
            get {
                return ResourceManager.GetString("ScreenReader_MessageDialogIcon", resourceCulture);
            }
        }
        
        public static string ScreenReader_MicrophoneDeviceDropdown {
            get {
                return ResourceManager.GetString("ScreenReader_MicrophoneDeviceDropdown", resourceCulture);
            }
        }
        
        public static string ScreenReader_MicrophoneDeviceHelp {
            get {
                return ResourceManager.GetString("ScreenReader_MicrophoneDeviceHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_MicrophoneInputLevel {
            get {
                return ResourceManager.GetString("ScreenReader_MicrophoneInputLevel", resourceCulture);
            }
        }
        
        public static string ScreenReader_MicrophoneInputLevelHelp {
            get {
                return ResourceManager.GetString("ScreenReader_MicrophoneInputLevelHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_MicrophoneVolumeSliderWithHelp {
            get {
                return ResourceManager.GetString("ScreenReader_MicrophoneVolumeSliderWithHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_MinimizeWindow {
            get {
                return ResourceManager.GetString("ScreenReader_MinimizeWindow", resourceCulture);
            }
        }
        
        public static string ScreenReader_MissedCallActivatedAnnouncement {
            get {
                return ResourceManager.GetString("ScreenReader_MissedCallActivatedAnnouncement", resourceCulture);
            }
        }
        
        public static string ScreenReader_MissedCallAtTime {
            get {
                return ResourceManager.GetString("ScreenReader_MissedCallAtTime", resourceCulture);
            }
        }
        
        public static string ScreenReader_MissedCallDuration {
            get {
                return ResourceManager.GetString("ScreenReader_MissedCallDuration", resourceCulture);
            }
        }
        
        public static string ScreenReader_MissedCallFrom {
            get {
                return ResourceManager.GetString("ScreenReader_MissedCallFrom", resourceCulture);
            }
        }
        
        public static string ScreenReader_MissedCallFromUnknown {
            get {
                return ResourceManager.GetString("ScreenReader_MissedCallFromUnknown", resourceCulture);
            }
        }
        
        public static string ScreenReader_MissedCallGeneric {
            get {
                return ResourceManager.GetString("ScreenReader_MissedCallGeneric", resourceCulture);
            }
        }
        
        public static string ScreenReader_MissedCallItemHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_MissedCallItemHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_MissedCallOnDate {
            get {
                return ResourceManager.GetString("ScreenReader_MissedCallOnDate", resourceCulture);
            }
        }
    }
}
