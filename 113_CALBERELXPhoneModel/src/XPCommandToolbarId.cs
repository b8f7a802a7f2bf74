namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Ids of toolbars, menus and drop-downs that commands are added to; providers and overrides
    /// pick commands by these ids.
    /// </summary>
    public enum XPCommandToolbarId
    {
        /// <summary>
        /// Unknown is 0, the value of an unset id.
        /// </summary>
        Unknown,
        ContactListItem,
        ContactListItemMenu,

        JournalItem,
        JournalItemMenu,

        ConversationMember,
        ConversationMedia,
        ConversationMediaConference,
        ConversationMediaChat,
        ConversationMediaScreenSharing,
        ConversationMedia_Offering,

        ConversationMediaControl,
        /// <summary>
        /// Drop-down ids belong to the nested toolbar created by AddDropDownCommand.
        /// </summary>
        DropDownConversationMediaControl,

        ConversationCallControl,
        ConversationConferenceControl,
        ConversationChatControl,

        ConversationFrame,
        ContactGroupItem,

        Toast,
        MeetingToast,
        DropDownToast,
        DropDownConversationMember,
        ConversationChatAccept,

        /// <summary>
        /// Multiselect ids serve commands that act on several selected items at once.
        /// </summary>
        ContactListMultiselect,
        ContactListMultiselectMenu,
        ContactListWithHotlineMultiselectMenu,
        ContactAddToGroupDropDownMultiselect,
        ContactMoveToGroupDropDownMultiselect,
        ContactRelationshipDropDownMultiselect,

        JournalItemMultiselect,
        JournalItemMultiselectMenu,

        JournalToast,

        DropDownDial,
        DropDownPresence, // V6.8
        DropDownPresenceSetProfile,
        DropDownJournal,
        DropDownSignalling, //V10.0
        DropDownDrop, //V6.5
        DropDownConversationMemberRemove, //V6.5
        DropDownAgent, //V8.0
        DropDownSetupTransferOrConference, //V8.0

        MainWindow,
        MainWindowDropDown, //V6.5

        WdsViewer, // V7.0

        ConversationWdsControl, // V7.0

        ContactGroups,
        ContactGroupDropDown,
        ContactRelationshipDropDown,
        ContactMoreDropDown,
        ContactAddToGroupDropDown,
        ContactMoveToGroupDropDown,

        UmSendFaxDropDown, //V6.8

        ContactCardMediaButtons,
        ContactCardDetailsDial,
        ContactCardDetailsSendFax,
        ContactCardDetailsSendSms,
        ContactCardDetailsSendMail,
        ContactCardDetailsOpenUrl,

        /// <summary>
        /// Test toolbars and sub-menus, kept apart from user-facing ids.
        /// </summary>
        TestMenu,
        TestSubmenu1,
        TestSubmenu2,
        TestSubmenu3,

        TestDashboardContact, // V6.5
        CommonTextBoxOperations, //V6.5
        VoicemailFileDropDown, //V6.5
        CommonImageOperations, // V7.6

        TeamPanelContactContextMenu, //V7.8

        TeamPanelLabelContextMenu, //V7.8
        TeamPanelFreePositioningContextMenu, //V7.8

        TeamPanelContactFromSearchResultContextMenu, //V7.8
        TeamPanelContactMultiSelectContextMenu, //V7.8
        TeamPanelContactFromSearchResultMultiSelectContextMenu, //V7.8

        TeamPanelContactItemMenu, //V13.2
        TeamPanelTabContextMenu, //V13.2
        TeamPanelDetailsMenuMain, //V13.2
        TeamPanelSearchResultsDetailsMenuMain, //V13.2

        TeamPanelSortDropDown, //V13.2
        TeamPanelTabContextMenuDropDown, //V13.2

        TeamPanelMainToolbar, //V13.2
        TeamPanelMain2Toolbar, //V13.2
        TeamPanelContactRegisterToolbar, //V13.2

        TeamPanelViewDropDown, //V13.2
        TeamPanelDisplayDropDown, //V13.2
        TeamPanelSearchResultsViewDropDown, //V13.2
        TeamPanelSearchResultsDisplayDropDown, //V13.2

        TeamPanelGroupPlusToolbar, //V13.2
        TeamPanelGroupPlusDropDown, //V13.2

        TeamPanelDropDownPresence, //V13.2

        /// <summary>
        /// A placeholder toolbar id.
        /// </summary>
        DummyToolbar,

        DblClickContactToolbar, //V9.0

        /// <summary>
        /// Toast and its drop-down for the info-when-available feature.
        /// </summary>
        InfoWhenAvailableToast, //V9.
        DropDownInfoWhenAvailableToast, //V9.0

        JournalMeetingItem, //V10.0
        JournalMeetingItemMenu, //V10.0
        DropDownJournalMeeting, //V10.0

        ContactListQueueItem, //V10.0

        ReminderEntryToolbar, //V10.0
        ReminderEntryToolbarDropDown, //V10.0
        ReminderEntryMenu, //V10.0
        ReminderEntryMultiMenu, //V10.0
        ReminderToastWithContact, //V10.0
        ReminderToastDropDownWithContact, //V10.0
        ReminderToastWithoutContact, //V10.0
        ReminderToastDropDownWithoutContact, //V10.0
        JournalAppointmentItem,
        ReminderGroupItem, //V10.0

        CallCenterAgentListItem, //V10.0
        CallCenterAgentListItemDropDown, //V10.0
        CallCenterAgentListMenu, //V10.0
        CallCenterSupervisorOnlyListMenu, //V10.0
        CallCenterSupervisorListItemDropDown, //V10.0
        CallCenterQueueCommands, //V10.0

        ReminderWindow, //V10.0
        ReminderWindowToolbarDropDown, //V10.0

        MeetingGroupItem, //V10.0

        FederationContactRequestsToolbar, //V10.0 Fed
        FederationContactRequestsMultiSelectToolbar, //V10.0 Fed

        /// <summary>
        /// A web meeting drop-down that is hidden.
        /// </summary>
        WebMeetingDropDownHidden, //V10.0 WebMeetings

        /// <summary>
        /// The URL commands offered for a contact; the text of the first one names the contact's data
        /// store.
        /// </summary>
        URLToolbar,
    }
}
