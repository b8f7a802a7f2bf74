/*
 * Exposes localized strings as public static read-only properties of the partial Resource class,
 * with one property per resource key. Each getter passes a string-literal key and the class's
 * resourceCulture to ResourceManager.GetString and returns the result directly. Nothing here
 * caches or formats the text, so every read does a fresh lookup under whatever culture
 * resourceCulture holds at that moment. All getters share only those two members and keep no state
 * of their own, so they can be read in any order. In every property but
 * Team_Mitglied_mit_den_wenigsten_Anrufen, the key literal is identical to the property name.
 */
namespace CALBEREL.XPhone.Properties {
    public partial class Resource {
        
        /// <summary>
        /// There is no backing field, so this getter runs the lookup on each access. A caller that
        /// reads it again after resourceCulture changes gets the text for the new culture. A caller
        /// that stored an earlier result keeps the old text until it reads the property again.
        /// </summary>
        public static string ScreenReader_TeamsSyncPhoneStatusHelpText {
            get {
                // The key is a string literal rather than nameof. Renaming the property leaves the
                // lookup key unchanged. Editing the literal means the resource entry must be
                // renamed to the same characters, because the key has to match that entry exactly.
                return ResourceManager.GetString("ScreenReader_TeamsSyncPhoneStatusHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is a separate entry from ScreenReader_TeamsSyncPhoneStatusHelpText. The two keys
        /// share a prefix, but neither getter builds its text from the other, so each key must
        /// exist on its own in the resource data.
        /// </summary>
        public static string ScreenReader_TeamsSyncPresenceAndPhoneStatusHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_TeamsSyncPresenceAndPhoneStatusHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        /// The HelpText suffix is part of the key literal. A property ending in Help, one ending in
        /// HelpText and one with no suffix are different keys and are never substituted for one
        /// another.
        /// </summary>
        public static string ScreenReader_TerminalLockCheckBoxHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_TerminalLockCheckBoxHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_TestCallButton {
            get {
                return ResourceManager.GetString("ScreenReader_TestCallButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_TogglePanelButton {
            get {
                return ResourceManager.GetString("ScreenReader_TogglePanelButton", resourceCulture);
            }
        }
        
        /// <summary>
        /// This pairs with ScreenReader_TogglePanelButton by name only. Nothing in the class ties a
        /// Help key to its base key, so either can be added, removed or renamed alone. A caller
        /// that needs both strings has to read both properties.
        /// </summary>
        public static string ScreenReader_TogglePanelButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_TogglePanelButtonHelp", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every getter here, this one hands back exactly what the lookup produces. No
        /// fallback text is chosen in this class, so any default for an absent entry comes from the
        /// lookup itself or from the caller.
        /// </summary>
        public static string ScreenReader_UnknownContact {
            get {
                return ResourceManager.GetString("ScreenReader_UnknownContact", resourceCulture);
            }
        }
        
        public static string ScreenReader_UpdateIntervalComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_UpdateIntervalComboBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_UpdateIntervalComboBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_UpdateIntervalComboBoxHelp", resourceCulture);
            }
        }
        
        /// <summary>
        /// This and ScreenReader_UpdateNowButtonHelp below are two independent lookups, following
        /// the same name and Help pattern as the UpdateInterval pair above.
        /// </summary>
        public static string ScreenReader_UpdateNowButton {
            get {
                return ResourceManager.GetString("ScreenReader_UpdateNowButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_UpdateNowButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_UpdateNowButtonHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_UseDefaultPatternCheckBoxHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_UseDefaultPatternCheckBoxHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_UsernameTextBox {
            get {
                return ResourceManager.GetString("ScreenReader_UsernameTextBox", resourceCulture);
            }
        }
        
        public static string ScreenReader_UseSubjectAsTeamInfoCheckBoxHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_UseSubjectAsTeamInfoCheckBoxHelpText", resourceCulture);
            }
        }
        
        public static string ScreenReader_ValidationError {
            get {
                return ResourceManager.GetString("ScreenReader_ValidationError", resourceCulture);
            }
        }
        
        /// <summary>
        /// This begins a run of ScreenReader_Voicemail keys. Each is its own entry, and the shared
        /// prefix only groups them by name. Nothing reads the group as a whole or enumerates it.
        /// </summary>
        public static string ScreenReader_VoicemailAccessGroup {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailAccessGroup", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailBasicInfo {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailBasicInfo", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailCallerNumber {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailCallerNumber", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailConfigurationControl {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailConfigurationControl", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailConfigurationControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailConfigurationControlHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailDescription {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailDescription", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailDuration {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailDuration", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailFunctionNotAvailable {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailFunctionNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        /// There are five ScreenReader_VoicemailLoading keys (Animation, Complete, Indicator,
        /// Message and Started), and each is fetched separately. Changing the wording of one entry
        /// has no effect on the other four.
        /// </summary>
        public static string ScreenReader_VoicemailLoadingAnimation {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailLoadingAnimation", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailLoadingComplete {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailLoadingComplete", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailLoadingIndicator {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailLoadingIndicator", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailLoadingMessage {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailLoadingMessage", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailLoadingStarted {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailLoadingStarted", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailPage {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailPage", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailPlayerContent {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailPlayerContent", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailPlayerContentHelp {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailPlayerContentHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailPlayerControl {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailPlayerControl", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailPlayerControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailPlayerControlHelp", resourceCulture);
            }
        }
        
        /// <summary>
        /// The KeyboardHelp suffix makes this a third key alongside
        /// ScreenReader_VoicemailPlayerControl and its Help variant, not a variant of either.
        /// </summary>
        public static string ScreenReader_VoicemailPlayerKeyboardHelp {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailPlayerKeyboardHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailPlayerLoaded {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailPlayerLoaded", resourceCulture);
            }
        }
        
        /// <summary>
        /// The literal keeps the exact run of letters in the property name, including the PlayPause
        /// joining. A resource entry spelled any other way is not found by this getter.
        /// </summary>
        public static string ScreenReader_VoicemailPlayPauseTriggered {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailPlayPauseTriggered", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailRewindTriggered {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailRewindTriggered", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailSettingsGroup {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailSettingsGroup", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailStateIcon {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailStateIcon", resourceCulture);
            }
        }
        
        public static string ScreenReader_VoicemailTime {
            get {
                return ResourceManager.GetString("ScreenReader_VoicemailTime", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is the only Volume key among these properties. Like the others, it returns the raw
        /// resource text, so any formatting with values happens wherever the string is used.
        /// </summary>
        public static string ScreenReader_VolumeSliderHelp {
            get {
                return ResourceManager.GetString("ScreenReader_VolumeSliderHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_WindowCaptionAppBarMode {
            get {
                return ResourceManager.GetString("ScreenReader_WindowCaptionAppBarMode", resourceCulture);
            }
        }
        
        public static string ScreenReader_WindowCaptionPin {
            get {
                return ResourceManager.GetString("ScreenReader_WindowCaptionPin", resourceCulture);
            }
        }
        
        public static string ScreenReader_WindowIcon {
            get {
                return ResourceManager.GetString("ScreenReader_WindowIcon", resourceCulture);
            }
        }
        
        /// <summary>
        /// This begins the ScreenReader_XExpander keys. XExpander is taken as it stands in both the
        /// names and the literals, so the resource entries must use that same prefix.
        /// </summary>
        public static string ScreenReader_XExpanderAccessibleName {
            get {
                return ResourceManager.GetString("ScreenReader_XExpanderAccessibleName", resourceCulture);
            }
        }
        
        /// <summary>
        /// ScreenReader_XExpanderCollapsed and ScreenReader_XExpanderCollapsed_Short are two
        /// unrelated lookups. The _Short text is not cut from the longer one, so both entries must
        /// be kept in step by hand for every culture.
        /// </summary>
        public static string ScreenReader_XExpanderCollapsed {
            get {
                return ResourceManager.GetString("ScreenReader_XExpanderCollapsed", resourceCulture);
            }
        }
        
        public static string ScreenReader_XExpanderCollapsed_Short {
            get {
                return ResourceManager.GetString("ScreenReader_XExpanderCollapsed_Short", resourceCulture);
            }
        }
        
        public static string ScreenReader_XExpanderContent {
            get {
                return ResourceManager.GetString("ScreenReader_XExpanderContent", resourceCulture);
            }
        }
        
        public static string ScreenReader_XExpanderContentHelp {
            get {
                return ResourceManager.GetString("ScreenReader_XExpanderContentHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_XExpanderDefaultHeader {
            get {
                return ResourceManager.GetString("ScreenReader_XExpanderDefaultHeader", resourceCulture);
            }
        }
        
        public static string ScreenReader_XExpanderExpanded {
            get {
                return ResourceManager.GetString("ScreenReader_XExpanderExpanded", resourceCulture);
            }
        }
        
        /// <summary>
        /// The _Short suffix, with its underscore, is part of the key, matching
        /// ScreenReader_XExpanderCollapsed_Short. An entry named without the underscore would not
        /// be found.
        /// </summary>
        public static string ScreenReader_XExpanderExpanded_Short {
            get {
                return ResourceManager.GetString("ScreenReader_XExpanderExpanded_Short", resourceCulture);
            }
        }
        
        public static string ScreenReader_XExpanderHelp {
            get {
                return ResourceManager.GetString("ScreenReader_XExpanderHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_XExpanderIndicator {
            get {
                return ResourceManager.GetString("ScreenReader_XExpanderIndicator", resourceCulture);
            }
        }
        
        public static string ScreenReader_XExpanderIndicatorHelp {
            get {
                return ResourceManager.GetString("ScreenReader_XExpanderIndicatorHelp", resourceCulture);
            }
        }
        
        public static string ScreenReader_XExpanderKeyboardHint {
            get {
                return ResourceManager.GetString("ScreenReader_XExpanderKeyboardHint", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is a single key. Any expanded or collapsed wording inside it comes from the
        /// resource text itself, since the getter takes no argument and inserts no state.
        /// </summary>
        public static string ScreenReader_XExpanderStateChanged {
            get {
                return ResourceManager.GetString("ScreenReader_XExpanderStateChanged", resourceCulture);
            }
        }
        
        public static string ScreenReader_XExpanderToggleButton {
            get {
                return ResourceManager.GetString("ScreenReader_XExpanderToggleButton", resourceCulture);
            }
        }
        
        public static string ScreenReader_XExpanderToggleButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_XExpanderToggleButtonHelp", resourceCulture);
            }
        }
        
        /// <summary>
        /// The literal begins Screensharing_, not ScreenReader_. The lookup uses the key as
        /// written, so this entry sits outside the ScreenReader_ run in the resource data and in
        /// searches by that prefix.
        /// </summary>
        public static string Screensharing_ResolutionLimitExceeded {
            get {
                return ResourceManager.GetString("Screensharing_ResolutionLimitExceeded", resourceCulture);
            }
        }
        
        public static string SendAttachmentPicture {
            get {
                return ResourceManager.GetString("SendAttachmentPicture", resourceCulture);
            }
        }
        
        public static string SendAttachmentScreenshot {
            get {
                return ResourceManager.GetString("SendAttachmentScreenshot", resourceCulture);
            }
        }
        
        /// <summary>
        /// The digits and trailing s are part of the key text. SendAttachmentScreenshot,
        /// SendAttachmentScreenshot5s and SendAttachmentScreenshot10s are three unrelated lookups,
        /// and no getter builds one from another by inserting a number.
        /// </summary>
        public static string SendAttachmentScreenshot10s {
            get {
                return ResourceManager.GetString("SendAttachmentScreenshot10s", resourceCulture);
            }
        }
        
        public static string SendAttachmentScreenshot5s {
            get {
                return ResourceManager.GetString("SendAttachmentScreenshot5s", resourceCulture);
            }
        }
        
        /// <summary>
        /// This begins the ServerVersionCheck_ keys, seven in all: Caption, ClientUpdate,
        /// ClientVersion, CloseConnection, ServerIsTooNew, ServerIsTooOld and ServerVersion. Each
        /// is looked up alone. Any version numbers shown with them are not supplied by these
        /// getters, which take no parameters.
        /// </summary>
        public static string ServerVersionCheck_Caption {
            get {
                return ResourceManager.GetString("ServerVersionCheck_Caption", resourceCulture);
            }
        }
        
        public static string ServerVersionCheck_ClientUpdate {
            get {
                return ResourceManager.GetString("ServerVersionCheck_ClientUpdate", resourceCulture);
            }
        }
        
        public static string ServerVersionCheck_ClientVersion {
            get {
                return ResourceManager.GetString("ServerVersionCheck_ClientVersion", resourceCulture);
            }
        }
        
        public static string ServerVersionCheck_CloseConnection {
            get {
                return ResourceManager.GetString("ServerVersionCheck_CloseConnection", resourceCulture);
            }
        }
        
        /// <summary>
        /// ServerVersionCheck_ServerIsTooNew and ServerVersionCheck_ServerIsTooOld are separate
        /// entries. Nothing in this class compares versions or picks between them.
        /// </summary>
        public static string ServerVersionCheck_ServerIsTooNew {
            get {
                return ResourceManager.GetString("ServerVersionCheck_ServerIsTooNew", resourceCulture);
            }
        }
        
        public static string ServerVersionCheck_ServerIsTooOld {
            get {
                return ResourceManager.GetString("ServerVersionCheck_ServerIsTooOld", resourceCulture);
            }
        }
        
        public static string ServerVersionCheck_ServerVersion {
            get {
                return ResourceManager.GetString("ServerVersionCheck_ServerVersion", resourceCulture);
            }
        }
        
        public static string SnippingToolInfo {
            get {
                return ResourceManager.GetString("SnippingToolInfo", resourceCulture);
            }
        }
        
        /// <summary>
        /// SpellCheck_AddToDictionary and SpellCheck_NoSuggestions are the only SpellCheck_ keys
        /// here, and each is fetched independently.
        /// </summary>
        public static string SpellCheck_AddToDictionary {
            get {
                return ResourceManager.GetString("SpellCheck_AddToDictionary", resourceCulture);
            }
        }
        
        public static string SpellCheck_NoSuggestions {
            get {
                return ResourceManager.GetString("SpellCheck_NoSuggestions", resourceCulture);
            }
        }
        
        public static string Team_AddNewTeamGroupConfirmation {
            get {
                return ResourceManager.GetString("Team_AddNewTeamGroupConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is the one property whose name is not its key. The key contains spaces and a
        /// hyphen, which a C# identifier cannot hold, so the name replaces each of them with an
        /// underscore.
        /// </summary>
        public static string Team_Mitglied_mit_den_wenigsten_Anrufen {
            get {
                // A search of the resource data for the property name will not find this entry;
                // search for the literal instead. If the entry is renamed, this literal must
                // change. Changing the identifier alone does not affect the lookup.
                return ResourceManager.GetString("Team-Mitglied mit den wenigsten Anrufen", resourceCulture);
            }
        }
        
        public static string Team_NewGroupName {
            get {
                return ResourceManager.GetString("Team_NewGroupName", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key literal is identical to this property name, which begins TeamDeak rather than
        /// the TeamDesk used by the keys around it. The resource entry must carry exactly this
        /// spelling, and a search by the TeamDesk prefix will miss it.
        /// </summary>
        public static string TeamDeakAssignOptionsDesc {
            get {
                return ResourceManager.GetString("TeamDeakAssignOptionsDesc", resourceCulture);
            }
        }
        
        /// <summary>
        /// The TeamDesk_ keys with an underscore and the TeamDesk keys without one are different
        /// prefixes in the literals. Both forms appear in this class and must be matched exactly.
        /// </summary>
        public static string TeamDesk_LastUserStateChangeFromStateReady {
            get {
                return ResourceManager.GetString("TeamDesk_LastUserStateChangeFromStateReady", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Caption entry is a separate key from the entry above. Nothing here combines the two;
        /// a caller that shows both reads both.
        /// </summary>
        public static string TeamDesk_LastUserStateChangeFromStateReadyCaption {
            get {
                return ResourceManager.GetString("TeamDesk_LastUserStateChangeFromStateReadyCaption", resourceCulture);
            }
        }
        
        public static string TeamDeskAgentHeaderDragDrop {
            get {
                return ResourceManager.GetString("TeamDeskAgentHeaderDragDrop", resourceCulture);
            }
        }
        
        public static string TeamDeskAgents {
            get {
                return ResourceManager.GetString("TeamDeskAgents", resourceCulture);
            }
        }
        
        public static string TeamDeskAnalytics {
            get {
                return ResourceManager.GetString("TeamDeskAnalytics", resourceCulture);
            }
        }
        
        public static string TeamDeskAssigned {
            get {
                return ResourceManager.GetString("TeamDeskAssigned", resourceCulture);
            }
        }
        
        public static string TeamDeskAssignOptions {
            get {
                return ResourceManager.GetString("TeamDeskAssignOptions", resourceCulture);
            }
        }
        
        public static string TeamDeskAssignOptionsDisabledDesc {
            get {
                return ResourceManager.GetString("TeamDeskAssignOptionsDisabledDesc", resourceCulture);
            }
        }
        
        public static string TeamDeskAutomaticAddMembersToGroup {
            get {
                return ResourceManager.GetString("TeamDeskAutomaticAddMembersToGroup", resourceCulture);
            }
        }
        
        public static string TeamDeskAvailable {
            get {
                return ResourceManager.GetString("TeamDeskAvailable", resourceCulture);
            }
        }
        
        public static string TeamDeskBusinessHours {
            get {
                return ResourceManager.GetString("TeamDeskBusinessHours", resourceCulture);
            }
        }
        
        public static string TeamDeskCallDuration {
            get {
                return ResourceManager.GetString("TeamDeskCallDuration", resourceCulture);
            }
        }
        
        public static string TeamDeskCaller {
            get {
                return ResourceManager.GetString("TeamDeskCaller", resourceCulture);
            }
        }
        
        public static string TeamDeskCancelEditMode {
            get {
                return ResourceManager.GetString("TeamDeskCancelEditMode", resourceCulture);
            }
        }
        
        public static string TeamDeskClosed {
            get {
                return ResourceManager.GetString("TeamDeskClosed", resourceCulture);
            }
        }
        
        public static string TeamDeskDistributionStrategy {
            get {
                return ResourceManager.GetString("TeamDeskDistributionStrategy", resourceCulture);
            }
        }
        
        public static string TeamDeskExcludingBusinessHours {
            get {
                return ResourceManager.GetString("TeamDeskExcludingBusinessHours", resourceCulture);
            }
        }
        
        public static string TeamDeskHotline {
            get {
                return ResourceManager.GetString("TeamDeskHotline", resourceCulture);
            }
        }
        
        /// <summary>
        /// TeamDeskHotlineCallsPutNotThrough and TeamDeskHotlineCallsPutThrough are two entries
        /// whose keys differ only by the word Not. Any choice between them is made wherever these
        /// properties are read, not in this class.
        /// </summary>
        public static string TeamDeskHotlineCallsPutNotThrough {
            get {
                return ResourceManager.GetString("TeamDeskHotlineCallsPutNotThrough", resourceCulture);
            }
        }
        
        public static string TeamDeskHotlineCallsPutThrough {
            get {
                return ResourceManager.GetString("TeamDeskHotlineCallsPutThrough", resourceCulture);
            }
        }
        
        /// <summary>
        /// There are four TeamDeskHotlineToolTip keys (Agent, Busy, CallsArrive and Status), each
        /// fetched on its own. None of them composes the tooltip text from the others.
        /// </summary>
        public static string TeamDeskHotlineToolTipAgent {
            get {
                return ResourceManager.GetString("TeamDeskHotlineToolTipAgent", resourceCulture);
            }
        }
        
        public static string TeamDeskHotlineToolTipBusy {
            get {
                return ResourceManager.GetString("TeamDeskHotlineToolTipBusy", resourceCulture);
            }
        }
        
        public static string TeamDeskHotlineToolTipCallsArrive {
            get {
                return ResourceManager.GetString("TeamDeskHotlineToolTipCallsArrive", resourceCulture);
            }
        }
        
        public static string TeamDeskHotlineToolTipStatus {
            get {
                return ResourceManager.GetString("TeamDeskHotlineToolTipStatus", resourceCulture);
            }
        }
        
        public static string TeamDeskInCall {
            get {
                return ResourceManager.GetString("TeamDeskInCall", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key's letters differ from the TeamDeskKpiDescription prefix shared by the next
        /// three keys. A search or rename that goes by that prefix will skip this entry, and the
        /// literal must stay as written to keep matching.
        /// </summary>
        public static string TeamDeskKpiDescriotionSpeaking {
            get {
                return ResourceManager.GetString("TeamDeskKpiDescriotionSpeaking", resourceCulture);
            }
        }
        
        public static string TeamDeskKpiDescriptionLongestWaitingCall {
            get {
                return ResourceManager.GetString("TeamDeskKpiDescriptionLongestWaitingCall", resourceCulture);
            }
        }
        
        public static string TeamDeskKpiDescriptionReady {
            get {
                return ResourceManager.GetString("TeamDeskKpiDescriptionReady", resourceCulture);
            }
        }
        
        public static string TeamDeskKpiDescriptionWaitingCallers {
            get {
                return ResourceManager.GetString("TeamDeskKpiDescriptionWaitingCallers", resourceCulture);
            }
        }
        
        /// <summary>
        /// TeamDeskKpiWaitingCaller and TeamDeskKpiWaitingCallers are separate singular and plural
        /// entries. Nothing here picks between them by count, so that choice belongs to the code
        /// that reads them.
        /// </summary>
        public static string TeamDeskKpiWaitingCaller {
            get {
                return ResourceManager.GetString("TeamDeskKpiWaitingCaller", resourceCulture);
            }
        }
        
        public static string TeamDeskKpiWaitingCallers {
            get {
                return ResourceManager.GetString("TeamDeskKpiWaitingCallers", resourceCulture);
            }
        }
        
        public static string TeamDeskMaintainAgents {
            get {
                return ResourceManager.GetString("TeamDeskMaintainAgents", resourceCulture);
            }
        }
        
        public static string TeamDeskManuallyAddMembersToGroup {
            get {
                return ResourceManager.GetString("TeamDeskManuallyAddMembersToGroup", resourceCulture);
            }
        }
        
        /// <summary>
        /// This begins the TeamDeskMemberNotReachable keys, ten in all, one per reason:
        /// HotlineNumberNotConfigured, HotlineOffline, HotlineUnavailable, InAQueueCall, LoggedOff,
        /// OnBreak, OnWrapUp, Receiving, SupervisorOnly and Unassigned. No getter maps a member
        /// state to one of them; each simply returns its own entry.
        /// </summary>
        public static string TeamDeskMemberNotReachableHotlineNumberNotConfigured {
            get {
                return ResourceManager.GetString("TeamDeskMemberNotReachableHotlineNumberNotConfigured", resourceCulture);
            }
        }
        
        public static string TeamDeskMemberNotReachableHotlineOffline {
            get {
                return ResourceManager.GetString("TeamDeskMemberNotReachableHotlineOffline", resourceCulture);
            }
        }
        
        public static string TeamDeskMemberNotReachableHotlineUnavailable {
            get {
                return ResourceManager.GetString("TeamDeskMemberNotReachableHotlineUnavailable", resourceCulture);
            }
        }
        
        public static string TeamDeskMemberNotReachableInAQueueCall {
            get {
                return ResourceManager.GetString("TeamDeskMemberNotReachableInAQueueCall", resourceCulture);
            }
        }
        
        public static string TeamDeskMemberNotReachableLoggedOff {
            get {
                return ResourceManager.GetString("TeamDeskMemberNotReachableLoggedOff", resourceCulture);
            }
        }
        
        public static string TeamDeskMemberNotReachableOnBreak {
            get {
                return ResourceManager.GetString("TeamDeskMemberNotReachableOnBreak", resourceCulture);
            }
        }
        
        public static string TeamDeskMemberNotReachableOnWrapUp {
            get {
                return ResourceManager.GetString("TeamDeskMemberNotReachableOnWrapUp", resourceCulture);
            }
        }
        
        public static string TeamDeskMemberNotReachableReceiving {
            get {
                return ResourceManager.GetString("TeamDeskMemberNotReachableReceiving", resourceCulture);
            }
        }
        
        public static string TeamDeskMemberNotReachableSupervisorOnly {
            get {
                return ResourceManager.GetString("TeamDeskMemberNotReachableSupervisorOnly", resourceCulture);
            }
        }
        
        public static string TeamDeskMemberNotReachableUnassigned {
            get {
                return ResourceManager.GetString("TeamDeskMemberNotReachableUnassigned", resourceCulture);
            }
        }
        
        /// <summary>
        /// TeamDeskMemberReachable is a single key, separate from all the NotReachable keys above.
        /// It is not produced by dropping the Not from any of them.
        /// </summary>
        public static string TeamDeskMemberReachable {
            get {
                return ResourceManager.GetString("TeamDeskMemberReachable", resourceCulture);
            }
        }
        
        public static string TeamDeskMyTeamState {
            get {
                return ResourceManager.GetString("TeamDeskMyTeamState", resourceCulture);
            }
        }
        
        public static string TeamDeskNoAgentsAssigned {
            get {
                return ResourceManager.GetString("TeamDeskNoAgentsAssigned", resourceCulture);
            }
        }
        
        public static string TeamDeskNoCallerInQueue {
            get {
                return ResourceManager.GetString("TeamDeskNoCallerInQueue", resourceCulture);
            }
        }
        
        public static string TeamDeskNoProspectiveAgentsAssigned {
            get {
                return ResourceManager.GetString("TeamDeskNoProspectiveAgentsAssigned", resourceCulture);
            }
        }
        
        public static string TeamDeskNotAssigned {
            get {
                return ResourceManager.GetString("TeamDeskNotAssigned", resourceCulture);
            }
        }
        
        public static string TeamDeskNotReachableToday {
            get {
                return ResourceManager.GetString("TeamDeskNotReachableToday", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key literal is identical to the property name, as spelled here. An entry spelled
        /// differently in the resource data will not be found.
        /// </summary>
        public static string TeamDeskNoTreshold {
            get {
                return ResourceManager.GetString("TeamDeskNoTreshold", resourceCulture);
            }
        }
        
        public static string TeamDeskOptions {
            get {
                return ResourceManager.GetString("TeamDeskOptions", resourceCulture);
            }
        }
        
        public static string TeamDeskQueue {
            get {
                return ResourceManager.GetString("TeamDeskQueue", resourceCulture);
            }
        }
        
        public static string TeamDeskQueueCaller {
            get {
                return ResourceManager.GetString("TeamDeskQueueCaller", resourceCulture);
            }
        }
        
        public static string TeamDeskQueueCallerWaitingTime {
            get {
                return ResourceManager.GetString("TeamDeskQueueCallerWaitingTime", resourceCulture);
            }
        }
        
        public static string TeamDeskQueues {
            get {
                return ResourceManager.GetString("TeamDeskQueues", resourceCulture);
            }
        }
        
        public static string TeamDeskReachability {
            get {
                return ResourceManager.GetString("TeamDeskReachability", resourceCulture);
            }
        }
        
        public static string TeamDeskReachableToday {
            get {
                return ResourceManager.GetString("TeamDeskReachableToday", resourceCulture);
            }
        }
        
        public static string TeamDeskReady {
            get {
                return ResourceManager.GetString("TeamDeskReady", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is another singular and plural pair, like the TeamDeskKpiWaitingCaller pair above.
        /// The two lookups are independent and nothing in this class chooses between them.
        /// </summary>
        public static string TeamDeskReadyMember {
            get {
                return ResourceManager.GetString("TeamDeskReadyMember", resourceCulture);
            }
        }
        
        public static string TeamDeskReadyMembers {
            get {
                return ResourceManager.GetString("TeamDeskReadyMembers", resourceCulture);
            }
        }
        
        public static string TeamDeskSaveEditMode {
            get {
                return ResourceManager.GetString("TeamDeskSaveEditMode", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is a single message key. The getter takes no input, so it has no way to list which
        /// changes were made while editing.
        /// </summary>
        public static string TeamDeskSaveWarningDueChangesWhileEdit {
            get {
                return ResourceManager.GetString("TeamDeskSaveWarningDueChangesWhileEdit", resourceCulture);
            }
        }
        
        /// <summary>
        /// This returns only the text for this key. The getter takes no number, so any count of
        /// seconds is combined with it outside this class.
        /// </summary>
        public static string TeamDeskSeconds {
            get {
                return ResourceManager.GetString("TeamDeskSeconds", resourceCulture);
            }
        }
        
        public static string TeamDeskShowHotlineDetails {
            get {
                return ResourceManager.GetString("TeamDeskShowHotlineDetails", resourceCulture);
            }
        }
        
        public static string TeamDeskStartEditMode {
            get {
                return ResourceManager.GetString("TeamDeskStartEditMode", resourceCulture);
            }
        }
        
        /// <summary>
        /// This begins the TeamDeskStrategy keys. Most strategy names here have a matching Desc
        /// key, and each pair is two independent lookups. Renaming a strategy's entry therefore
        /// means changing two literals if both are to keep matching.
        /// </summary>
        public static string TeamDeskStrategyAgentWithFewestCalls {
            get {
                return ResourceManager.GetString("TeamDeskStrategyAgentWithFewestCalls", resourceCulture);
            }
        }
        
        public static string TeamDeskStrategyAgentWithFewestCallsDesc {
            get {
                return ResourceManager.GetString("TeamDeskStrategyAgentWithFewestCallsDesc", resourceCulture);
            }
        }
        
        public static string TeamDeskStrategyAgentWithLeastTalkTime {
            get {
                return ResourceManager.GetString("TeamDeskStrategyAgentWithLeastTalkTime", resourceCulture);
            }
        }
        
        public static string TeamDeskStrategyAgentWithLeastTalkTimeDesc {
            get {
                return ResourceManager.GetString("TeamDeskStrategyAgentWithLeastTalkTimeDesc", resourceCulture);
            }
        }
        
        public static string TeamDeskStrategyLongestIdleAgent {
            get {
                return ResourceManager.GetString("TeamDeskStrategyLongestIdleAgent", resourceCulture);
            }
        }
        
        public static string TeamDeskStrategyLongestIdleAgentDesc {
            get {
                return ResourceManager.GetString("TeamDeskStrategyLongestIdleAgentDesc", resourceCulture);
            }
        }
        
        public static string TeamDeskStrategyRandom {
            get {
                return ResourceManager.GetString("TeamDeskStrategyRandom", resourceCulture);
            }
        }
        
        public static string TeamDeskStrategyRandomDesc {
            get {
                return ResourceManager.GetString("TeamDeskStrategyRandomDesc", resourceCulture);
            }
        }
        
        public static string TeamDeskStrategyRingAll {
            get {
                return ResourceManager.GetString("TeamDeskStrategyRingAll", resourceCulture);
            }
        }
        
        public static string TeamDeskStrategyRingAllDesc {
            get {
                return ResourceManager.GetString("TeamDeskStrategyRingAllDesc", resourceCulture);
            }
        }
        
        /// <summary>
        /// A few strategy keys, such as this one, are not paired with a Desc property among these
        /// members. A Desc entry added to the resource data for it would need its own getter to be
        /// reachable through this class.
        /// </summary>
        public static string TeamDeskStrategyRingProgressively {
            get {
                return ResourceManager.GetString("TeamDeskStrategyRingProgressively", resourceCulture);
            }
        }
        
        public static string TeamDeskStrategyRoundRobin {
            get {
                return ResourceManager.GetString("TeamDeskStrategyRoundRobin", resourceCulture);
            }
        }
        
        public static string TeamDeskStrategyRoundRobinDesc {
            get {
                return ResourceManager.GetString("TeamDeskStrategyRoundRobinDesc", resourceCulture);
            }
        }
        
        public static string TeamDeskStrategySequentiallyByAgentOrder {
            get {
                return ResourceManager.GetString("TeamDeskStrategySequentiallyByAgentOrder", resourceCulture);
            }
        }
        
        public static string TeamDeskStrategyTopDown {
            get {
                return ResourceManager.GetString("TeamDeskStrategyTopDown", resourceCulture);
            }
        }
        
        public static string TeamDeskStrategyTopDownDesc {
            get {
                return ResourceManager.GetString("TeamDeskStrategyTopDownDesc", resourceCulture);
            }
        }
        
        /// <summary>
        /// TeamDeskSupervisor is a separate key from TeamDeskSupervisorToolTip and
        /// TeamDeskSupervisorNotReachableHotlineNumberNotConfigured. Sharing the prefix does not
        /// make any of them fall back to this one.
        /// </summary>
        public static string TeamDeskSupervisor {
            get {
                return ResourceManager.GetString("TeamDeskSupervisor", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is the Supervisor counterpart of
        /// TeamDeskMemberNotReachableHotlineNumberNotConfigured. The two are distinct entries, so a
        /// wording change to one is not carried over to the other.
        /// </summary>
        public static string TeamDeskSupervisorNotReachableHotlineNumberNotConfigured {
            get {
                return ResourceManager.GetString("TeamDeskSupervisorNotReachableHotlineNumberNotConfigured", resourceCulture);
            }
        }
        
        public static string TeamDeskSupervisorToolTip {
            get {
                return ResourceManager.GetString("TeamDeskSupervisorToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// There are five TeamDeskTab keys (Configuration, Exclusions, History, Member and
        /// Overview), each looked up independently. Their order in this class does not set any
        /// order elsewhere.
        /// </summary>
        public static string TeamDeskTabConfiguration {
            get {
                return ResourceManager.GetString("TeamDeskTabConfiguration", resourceCulture);
            }
        }
        
        public static string TeamDeskTabExclusions {
            get {
                return ResourceManager.GetString("TeamDeskTabExclusions", resourceCulture);
            }
        }
        
        public static string TeamDeskTabHistory {
            get {
                return ResourceManager.GetString("TeamDeskTabHistory", resourceCulture);
            }
        }
        
        public static string TeamDeskTabMember {
            get {
                return ResourceManager.GetString("TeamDeskTabMember", resourceCulture);
            }
        }
        
        public static string TeamDeskTabOverview {
            get {
                return ResourceManager.GetString("TeamDeskTabOverview", resourceCulture);
            }
        }
        
        public static string TeamDeskThresholds {
            get {
                return ResourceManager.GetString("TeamDeskThresholds", resourceCulture);
            }
        }
        
        public static string TeamDeskTime {
            get {
                return ResourceManager.GetString("TeamDeskTime", resourceCulture);
            }
        }
        
        public static string TeamDeskWaitingCaller {
            get {
                return ResourceManager.GetString("TeamDeskWaitingCaller", resourceCulture);
            }
        }
        
        /// <summary>
        /// TeamPanel_ContactsEmptyGroupInfo and TeamPanel_ContactsFreePositioningEmptyGroupInfo are
        /// two separate entries. Nothing here selects between them based on how contacts are
        /// positioned.
        /// </summary>
        public static string TeamPanel_ContactsEmptyGroupInfo {
            get {
                return ResourceManager.GetString("TeamPanel_ContactsEmptyGroupInfo", resourceCulture);
            }
        }
        
        public static string TeamPanel_ContactsFreePositioningEmptyGroupInfo {
            get {
                return ResourceManager.GetString("TeamPanel_ContactsFreePositioningEmptyGroupInfo", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Hint and HintTitle entries are fetched separately, as are the RenameGroupNotAllowed
        /// text and its Title below. A caller that shows a title with its message reads two
        /// properties.
        /// </summary>
        public static string TeamPanel_FirstCloseHint {
            get {
                return ResourceManager.GetString("TeamPanel_FirstCloseHint", resourceCulture);
            }
        }
        
        public static string TeamPanel_FirstCloseHintTitle {
            get {
                return ResourceManager.GetString("TeamPanel_FirstCloseHintTitle", resourceCulture);
            }
        }
        
        public static string TeamPanel_MoreMenu {
            get {
                return ResourceManager.GetString("TeamPanel_MoreMenu", resourceCulture);
            }
        }
        
        public static string TeamPanel_NoContactInGroup {
            get {
                return ResourceManager.GetString("TeamPanel_NoContactInGroup", resourceCulture);
            }
        }
        
        public static string TeamPanel_RenameGroupNotAllowed {
            get {
                return ResourceManager.GetString("TeamPanel_RenameGroupNotAllowed", resourceCulture);
            }
        }
        
        public static string TeamPanel_RenameGroupNotAllowedTitle {
            get {
                return ResourceManager.GetString("TeamPanel_RenameGroupNotAllowedTitle", resourceCulture);
            }
        }
        
        public static string TeamPanel_Title {
            get {
                return ResourceManager.GetString("TeamPanel_Title", resourceCulture);
            }
        }
        
        /// <summary>
        /// The TeamPanel_ keys with an underscore and the TeamPanel keys without one, starting
        /// here, are distinct prefixes in the literals. An entry under one form is not found by a
        /// getter using the other.
        /// </summary>
        public static string TeamPanelAddLabel {
            get {
                return ResourceManager.GetString("TeamPanelAddLabel", resourceCulture);
            }
        }
        
        public static string TeamPanelAddLabelHint {
            get {
                return ResourceManager.GetString("TeamPanelAddLabelHint", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every getter in this class, this one takes no parameters and returns the raw entry
        /// text for resourceCulture. Confirmation handling and any values mentioned in the text
        /// come from the code that reads it.
        /// </summary>
        public static string TeamPanelConfirmDisplayOptionChangeOnFreePositioning {
            get {
                return ResourceManager.GetString("TeamPanelConfirmDisplayOptionChangeOnFreePositioning", resourceCulture);
            }
        }
    }
}
