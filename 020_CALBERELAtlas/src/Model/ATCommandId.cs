/*
 * Gives every toolbar, menu and drop-down entry a numeric identity. Zero and the negative members
 * mark structural entries such as separators, row breaks, groups and an empty drop-down
 * placeholder, while real commands start at FirstCommonCommandId and count upward one by one in
 * declaration order. Members are grouped loosely by area, such as dialing, call control, agents,
 * presence, conversations, chat, contacts, team panel, journal and reminders, and blocks for the
 * client model, controls and view models follow at the end. Since almost every value comes from
 * its position, the order of the members is part of their meaning.
 */
using System.Xml.Serialization;
using System.Windows;

namespace CALBEREL.Atlas.Model
{
    /// <summary>
    /// No underlying type is given, so the values are int, which lets the markers be negative. Only
    /// the six markers and FirstCommonCommandId carry an explicit value; every other member is the
    /// one before it plus one, and blank lines or comments between members do not change that.
    /// default(ATCommandId) is None.
    /// </summary>
    public enum ATCommandId
    {
        None = 0,                              // Command is not set
        /// <summary>
        /// Every structural marker lies below zero and every command lies above 99, so the sign
        /// alone tells a marker from a command. The next free negative value is -6, which keeps
        /// that split.
        /// </summary>
        Separator = -1,                        // Toolbar separator
        ToolbarBreak = -2,                     // Toolbar break => new row
        NoAction = -3,                         // No action to be executed.
        Grp = -4,                              // Group of commands
        DropDownDummy = -5,                    // Empty dropdown command needed for atlas. Atlas doesn't allow an empty dropdown menu.

        /// <summary>
        /// FirstCommonCommandId is itself a member with value 100, and no member uses 1 to 99. It
        /// anchors the count: DropDownDial is 101, DropDownSignalling is 102, and Dial, twelve
        /// places after the anchor, is 112.
        /// </summary>
        FirstCommonCommandId = 100,
        /// <summary>
        /// Inserting, removing or reordering a member anywhere below this point shifts the value of
        /// every member after it by one. Anything that keeps a command as a number, such as a cast
        /// int or a stored value, would then name a different command, while names used through
        /// ToString or Enum.Parse stay valid; appending after the last member leaves every existing
        /// value as it is.
        /// </summary>
        DropDownDial,
        DropDownSignalling,
        DropDownDrop,
        GroupDialCTI,
        DialCTIDefault,
        DialOffice,
        DialMobile,
        DialPrivate,
        DialHomeOffice,
        DialVoicemail,
        DialFax,
        Dial,
        /// <summary>
        /// The enum has no Flags attribute and its values run consecutively, so combining members
        /// with | gives another, unrelated member rather than a set. For example, Dial (112) |
        /// DialDigits (113) is 113, which is just DialDigits.
        /// </summary>
        DialDigits,
        DialCommandSelector,
        Drop,
		DropSignalling,
		DropSignallingPrepareChat,
        /// <summary>
        /// Worked example: Answer sits eighteen places after the anchor, so (int)ATCommandId.Answer
        /// is 118 and AnswerWithLocalSoftphone is 119.
        /// </summary>
        Answer,
        AnswerWithLocalSoftphone,
        Hold,
        Unhold,
        Swaphold,
        Consultation,
        ConsultationRelease,
        ConsultationTransfer,
        ConsultationConference,
        ConferenceMemberAdd,
        ConferenceMemberRemove,
        Redirect,
        RedirectMobile,
        RedirectHomeOffice,
        RedirectVoicemail,
        RedirectAnyDevice,
        BlindTransfer,
        SetupConference,
        SetupMeeting,
        SetupConferenceMemberAdd,
        PhoneMute,
        PhoneHandover,
        DropDownCallControl,
        ConferenceMemberMute,
        ConferenceRoomMuteAll,
        ConferenceRoomUnmuteAll,
        ConferenceRoomLock,
        ConferenceMemberHide,
        TeamCallPickup,
        TeamLineForwarding,

        /// <summary>
        /// The blank line above does not break the count: TeamLineForwarding is 147 and AgentLogin
        /// continues at 148.
        /// </summary>
        AgentLogin,
        AgentLogoff,
        AgentReady,
        AgentWorkingAfterCall,
        AgentBusy,
        AgentNotReady,

        DropDownAgent,

        DropDownPresence,
        DropDownPresenceSetProfile,
        DropDownPresenceSetProfileOffline,
        DropDownPresenceSetProfileOnline,
        DropDownPresenceSetProfileDoNotDisturb,
        DropDownPresenceSetProfileBusy,
        DropDownPresenceSetProfileAway,
        PresenceSetStatus,
        PresenceSetInfoText,
        PresenceShowAppointments,
        PresenceSetProfile,

        SetContactPresence,

        /// <summary>
        /// Casting any int to ATCommandId succeeds even without a matching member. For example,
        /// (ATCommandId)99 is accepted and prints as 99. Enum.IsDefined tells whether a value names
        /// a member.
        /// </summary>
        ConversationNew,
        ConversationMeetingNew,
        ConversationClose,
        ConversationTerminate,
        ConversationAddContact,

        ConversationMemberRemove,
        DropDownConversationMemberRemove,

        ConversationLeaveMeeting,

        ConversationMemberWdsSetCtrlLevelView,
        ConversationMemberWdsSetCtrlLevelInteract,
        ConversationMemberSetRoleModerator,

        DropDownConversationMember,

        ConversationCallNotification,
        ConversationSubmitToDatev,
        DropDownToast,

        OpenDialPad,
        ConversationCopyCallNumber,

        DropDownInfoWhenAvailableToast,
        DummyInfoWhenAvailableToast,
        DialInfoWhenAvailableToast,

        ChatShow,
        ChatStart,
        ChatHide,
        ChatClose,
        ChatAccept,
        ChatOpen,
        ChatMemberRemove,
        ChatLoadRecentMessages,

        ChatConnect,

        /// <summary>
        /// A C# switch statement over ATCommandId gives no compile-time notice when a member has no
        /// case. A new member therefore falls to the default branch, or to nothing, in every such
        /// switch until a case is added.
        /// </summary>
        Email,

        WdsSharerStartPresentation,
        WdsSharerStopPresentation,
        WdsViewerOpen,
        WdsViewerClose,
        WdsViewerUnhold,
        WdsViewerHideArea,
        WdsViewerSmartSizingOn,
        WdsViewerSmartSizingOff,

        InfoWhenAccessibleAgain,

        SearchJournal,

        ContactCardOpen,     
        ContactMoreDropDown,
        ContactRemoveFromGroup,
        ContactAddToGroupDropDown,
        ContactMoveToGroupDropDown,
        ContactAddExistingToGroup,   // create menu from groups
        ContactMoveExistingToGroup,  // create menu from groups
        ContactAddExistingToGroupFavourites,  // add to existing favourites team
        ContactAddExistingToGroupDefault,
        ContactAddExistingToGroupOther,
        ContactMoveExistingToGroupFavourites,
        ContactMoveExistingToGroupDefault,
        ContactMoveExistingToGroupOther,
        ShowContactGroups,
        AddContactToGroup,   // create new group
        AddContactToFavoriteGroup,
        OpenCreateGroup,
        ContactGroupDropDown,
        ContactGroupRename,
        ContactGroupRemove,
        ContactGroupAddNewContact,
        ContactGroupAdd,
        ContactGroupManagement,
        ContactTeamGroupManagement,
        ContactTeamPanelTabContextMenuDropDown,
        ContactTeamDisplayOptionSet,
        ContactTeamDisplayOptionOneLine,
        ContactTeamDisplayOptionTwoLine,
        ContactTeamDisplayPositionIsCustomized,   // Only for command mode
        ContactTeamSortHeader,
        ContactTeamSortByName,
        ContactTeamSortByNumber,
        ContactTeamViewHeader,
        ContactTeamViewLongFirstnameLongLastname,
        ContactTeamViewLongLastnameLongFirstname,
        ContactTeamViewShortFirstnameLongLastname,
        ContactTeamViewShortLastnameLongFirstname,
        ContactTeamViewFirstname,
        ContactTeamViewLastname,
        ContactTeamViewDisplayname,
        ContactTeamViewLongFirstnameShortLastname,           
        ContactTeamViewTeamDisplayNumber,
        ContactTeamViewDepartment,                            
        ContactTeamViewPosition,                            
        ContactTeamViewCity,                                   
        ContactTeamViewCompany,                               
        ContactTeamViewInfoText,
        TeamPanelViewDropDown,
        TeamPanelDisplayDropDown,
        TeamPanelSearchResultsDisplayDropDown,
        TeamPanelSearchResultsViewDropDown,
        TeamPanelGroupPlusDropDown,
        TeamPanelSortDropDown,
        ContactTeamPhoneOneClickActionSet,
        ContactTeamPhoneHangUp,
        ContactTeamRegisterSet,
        ContactRelationshipDropDown,
        ContactRelationshipSet,
        ContactRelationshipSetDefault,
        ContactRelationshipSetNone,
        ContactRelationshipSetBlockedPerson,
        ContactRelationshipSetUnknownPerson,
        ContactRelationshipSetExternalPerson,
        ContactRelationshipSetCoworker,
        ContactRelationshipSetTeamMember,
        ContactRelationshipSetAssistant,
        ContactRelationshipDiagnostic,
        /// <summary>
        /// The Multiselect members are separate commands with their own values, not a mode bit over
        /// the single-selection ones. ContactAddToGroupDropDownMultiselect and
        /// ContactAddToGroupDropDown are many values apart, so only their names tie them together.
        /// </summary>
        ContactAddToGroupDropDownMultiselect,
        ContactMoveToGroupDropDownMultiselect,
        ContactRemoveFromGroupMultiselect,
        ContactRelationshipDropDownMultiselect,
        ContactAddExistingToGroupMultiselect,   // create menu from groups
        ContactMoveExistingToGroupMultiselect,  // create menu from groups
        ContactRelationshipSetMultiselect,
        ContactRelationshipSetDefaultMultiselect,

        ContactListMoreDropDownMultiselect,
        ContactDblClickDialOffice,
        ContactDblClickSend,

        ContactInfoWhenAvailable,
        ContactInfoWhenAvailableRemove,

        VideoOpen,
        VideoClose,

        DashboardOpen,
        DashboardClose,
        OpenUrl,
        DashboardOpenOriginalContact,

        JournalRemoveEntry,
        JournalDial,
        JournalOpenDropDown,
        JournalSetReadOrUnread,
        JournalOpenVoiceMail,
        JournalOpenFaxViewer,
        JournalOpenChat,
        JournalContinueChat,
        JournalContinueGroupChat,
        JournalContinueConference,
        JournalRemoveEntryMultiselect,
        JournalSetReadMultiselect,
        JournalSetUnReadMultiselect,
        JournalCallNotification,
        JournalAnswerToastVoiceMail,
        JournalAnswerToastFax,
        JournalCreateContact,
        JournalCopyCallNumber,
        JournalSubmitEntryToDatev,
        JournalDefaultAction,
        JournalSearchAgain,
        /// <summary>
        /// Members marked deprecated still hold their slots. Deleting them would lower the value of
        /// every member below them by one for each line removed.
        /// </summary>
        JournalOpenPastMeetingOrConference,                 // Deprecated
        JournalOpenScheduledMeeting,                        // Deprecated
        JournalOpenActiveMeeting,                           // Deprecated
        JournalOpenOriginalOutlookMeeting,                  // Deprecated
        JournalOpenOriginalOffice365Meeting,                // Deprecated
        JournalOpenOriginalNotesMeeting,                    // Deprecated
        JournalMeetingOpenDropDown,
        JournalParticipantsNewGroupChat,
        JournalOpenOutlookAppointment,
        JournalOpenOffice365Appointment,
        JournalOpenNotesAppointment,

        SendContactAsVcf,
        ContactCardMediaButtonDial,
        ContactCardMediaButtonOpenChat,
        ContactCardMediaButtonOpenVideo,

        UmSendFax,
        UmSendFaxDropDown,
        UmSendFaxDropDownSet,
        UmSendSms,
        UmNewFax,
        UmNewSms,

        MainWindowDropDown,
        UserConfiguration,
        VideoTutorials,
        Feedback,
        Help,
        NewEmptySms,
        NewEmptyFax,
        StartTeamPanel,
        OpenAnalyticsWebsite,
        CreateOutlookMeeting,                               // deprecated
        CreateOffice365Meeting,                             // deprecated
        CreateNotesMeeting,                                 // deprecated

        ApplicationClose,

        HelpTeam,

        Undo,
        Cut,
        Copy,
        Paste,
        PasteExecute,
        Delete,
        SelectAll,

        CutImage,
        CopyImage,
        PasteImage,
        DeleteImage,

        UploadVoicemailFileCommand,
        DownloadVoicemailFileCommand,

        CallCenterQueueDetailsOpen,
        CallCenterAddAgentToQueue,
        CallCenterRemoveAgentFromQueue,
        CallCenterAgentListItemDropDown,
        CallCenterSupervisorListItemDropDown,
        CallCenterSetQueueAgents,
        CallCenterMoveQueueAgentsUp,
        CallCenterMoveQueueAgentsDown,

        ReminderAdd,
        ReminderCloseWindow,
        ReminderEdit,
        ReminderSetDone,
        ReminderDelete,
        ReminderSetNotDone,

        ReminderEntryToolbarDropDown,
        ReminderWindowToolbarDropDown,
        ReminderMakeCall,
        ReminderToastDropDownWithContact,
        ReminderToastDropDownWithoutContact,
        ReminderDelayBy15Minutes,
        ReminderDelayBy30Minutes,
        ReminderDelayBy60Minutes,
        ReminderDelayTillTomorrow,
        ReminderDelayUntilAvailable,
        ReminderOpenChat,
        ReminderOpenContactCard,
        ReminderSendContactAsVcf,

        FederationOpenContactRequest,
        FederationContactRequestDelete,
        FederationContactRequestDeleteMulti,

        TeamPanelLabelRename,
        TeamPanelLabelDelete,
        TeamPanelLabelAdd,

        JoinWebMeeting,
        CreateWebMeetingHidden,
        CopyWebMeetingUrl,

        /// <summary>
        /// The Test members sit between the shared commands and the client-model block. Every later
        /// value counts them, so removing them would shift all of those values.
        /// </summary>
        TestSubmenu1,
        TestSubmenu2,
        TestSubmenu3,
        TestCmd1,
        TestCmd2,
        TestCmd3,

        // Commands of the client model (CALBEREL.XPhone.Model) that have no counterpart above.
        AiChatMediaButtonWLM,
        /// <summary>
        /// The client-model block follows TestCmd3 with no explicit value, so its numbers depend on
        /// every member above. Names here keep their spelling as written, including underscores and
        /// lower-case prefixes such as xpCmd_. ToString returns exactly that spelling, and
        /// Enum.Parse matches it case-sensitively unless told to ignore case.
        /// </summary>
        CC_Call,
        Call,
        CallComHistoryContactOffice,
        CallConference,
        CallContact,
        ContactList_CallNumberCall,
        ContactList_CallNumberWithSubMenuAdd,
        ContactList_ContactAdd,
        ContactList_ContactAddExtern,
        ContactRelationshipSetContactIgnore,
        ContactRelationshipSetContactIgnoreMultiselect,
        ContactRelationshipSetContactObserve,
        ContactRelationshipSetContactObserveMultiselect,
        ContactRelationshipSetContactRequired,
        ContactRelationshipSetContactRequiredMultiselect,
        ContactRelationshipSetFavorite,
        ContactRelationshipSetFavoriteMultiselect,
        ContactRelationshipSetFollow,
        ContactRelationshipSetFollowMultiselect,
        ContactRelationshipSetHide,
        ContactRelationshipSetHideMultiselect,
        ContactRelationshipSetResolve,
        ContactRelationshipSetResolveMultiselect,
        ConversationChatRecentToggle,
        ConversationClipboard,
        ConversationForward,
        ConversationJoin,
        ConversationMemberModify,
        ConversationMemberRemoveSelf,
        ConversationSessionSwitch,
        ConversationStartChat,
        ConversationStartConference,
        DialPhoneNumber,
        GroupDefault,
        GroupFavorites,
        MakeCallMediaButtonPhone,
        MakeCallSplitButtonDefaultEntry,
        MakeCallSplitButtonEntry,
        MergeCommandAttended,
        MoveToGroupDefault,
        MoveToGroupFavorites,
        MoveToServerGroup,
        OneClick,
        PrepareForMessage,
        Redirect_Office,
        ReminderAddFromContact,
        ReminderCallNumberCall,
        ReminderContactAdd,
        ReminderContactAddExtern,
        ReminderContactReminderAdd,
        ServerContact,
        ServerGroup,
        SetInChatVisibility,
        TeamDynamicGroupSelectionChat,
        TeamPhone,
        TeamSetInfoTextToCompany,
        TeamSetInfoTextToCountryCity,
        TeamSetInfoTextToDepartment,
        TeamSetInfoTextToHideInfo,
        TeamSetInfoTextToPosition,
        TeamSortGroupHeaderDropDown,
        TeamViewByGroupCalendarQuickView,
        TeamViewByGroupCallNumbers,
        TeamViewByGroupFactoryId,
        TeamViewByGroupMobileLogInOut,
        TeamViewByGroupMobileLogInOutAndCallNumbers,
        TeamViewByGroupMobileLogin,
        TeamViewByGroupStatusAndCallNumbers,
        TeamViewByGroupStatusText,
        TransferCommandForward,
        TransferCommandReplaced,
        UserStatus_Cm,
        UserStatus_CmBusy,
        UserStatus_CmHome,
        UserStatus_CmOutlook,
        UserStatus_CmTalk,
        UserStatus_CmWeb,
        XPTeamListViewSetGroup,
        xpCmd_CallCenterAgentPositions,
        xpCmd_ClickToTalk,
        xpCmd_ConferenceRoomEnd,
        xpCmd_ConferenceRoomUnlock,
        xpCmd_DropDownCallCenterAgentAvailable,
        xpCmd_DropDownCallCenterAgentAvailableProspective,
        xpCmd_DropDownCallCenterAgentCurrentAvailability,
        xpCmd_DropDownCallCenterAgentCurrentAvailabilityProspective,
        xpCmd_FmcConference,
        xpCmd_Line_AllowCall,
        xpCmd_Line_Reset,
        xpCmd_NewCall,
        xpCmd_RequestCallCenterFeedback,
        xpCmd_StartConsultationVM_Transfer,
        xpCmd_StartConsultationVoiceMail,
        xpCmd_StartTeamConsultation,
        xpCreateTopic,
        TeamGroupPlusDropDown,
        DropDownConversationMediaControl,
        TeamSetFirstNameLastName,
        TeamSetFirstNameLongLastNameShort,
        TeamSetLastNameLongFirstNameLong,
        TeamSetLastNameLongFirstNameShort,
        TeamSetLastNameShortFirstNameLong,
        TeamSetOnlyFirstName,
        TeamSetOnlyLastName,

        // Client controls (CALBEREL.XPhone.Controls)
        ClearMessageText,
        TeamPanelCommandAvailable,
        TeamPanelCommandNotAvailableMeals,
        TeamPanelCommandNotAvailableMeeting,
        TeamPanelCommandNotAvailablePausedByMyself,
        TeamPanelCommandNotAvailableTainingOrTeambuilding,
        TeamPanelShowOptions,
        TeamPanelNotify,
        TeamPanelMore,
        TeamPanelShowMyCalls,
        TeamPanelCommandsCollapseAll,
        TeamPanelMainMore,
        TeamPanelDeactivateForwarding,
        OKPersonDetail_MoveFavoriteToEnd,
        OKPersonDetail_MoveFavoriteToFront,
        OSystemMenu_About,
        ODBase_Reload,
        ODBase_Reload_NotConnected,
        GenericDashboardCommand,
        /// <summary>
        /// ATCancel is an ordinary command id in the sequence and not a marker. Like every member
        /// after FirstCommonCommandId, its value is positive.
        /// </summary>
        ATCancel,

        // Client view models (CALBEREL.XPhone.ViewModel)
        /// <summary>Relationship that shares the basic status only, no presence.</summary>
        BasicStatus,
        /// <summary>Relationship without presence sharing that the user chose freely.</summary>
        FreeRelationship,
        /// <summary>Short note on a conversation's journal entry.</summary>
        ConversationShortNote,
        /// <summary>Shows the reminder of an appointment.</summary>
        ReminderShow,
        /// <summary>Opens the meeting agenda wizard.</summary>
        MeetingAgendaWizardShow,
        /// <summary>Exports the calendar.</summary>
        CalendarExport,
    }
}
