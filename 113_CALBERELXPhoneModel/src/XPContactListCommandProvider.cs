/*
 * Holds the state of a command provider that builds and keeps commands for a contact list, its
 * groups, search results, reminders, journal entries and conversations. The class implements
 * IXPCommandProvider for ten context types, and each command field's type parameter fixes which of
 * those contexts it acts on. Instance fields hold one command object per action; the static tables
 * and register constants are shared by every instance. Fields marked readonly can only be assigned
 * in a constructor, while the others may be replaced later. The class also implements
 * IATSmartDisposable, so it takes part in that disposal contract.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.User;
using System.Collections.Generic;

namespace CALBEREL.XPhone.Model
{
  using Model = CALBEREL.Atlas.Model;

  public partial class XPContactListCommandProvider : IXPCommandProvider<CLSGroup>
                                            , IXPCommandProvider<XPContact>
                                            , IXPCommandProvider<List<System.Tuple<CLSGroup, XPContact>>>
                                            , IXPCommandProvider<XPEmptyContext>
                                            , IXPCommandProvider<XPJournalEntry>
                                            , IXPCommandProvider<XPConversation>
                                            , IXPCommandProvider<XPReminderEntry>
                                            , IXPCommandProvider<XPReminderGroup>
                                            , IXPCommandProvider<XPAppointmentGroup>
                                            , IXPCommandProvider<List<XPReminderEntry>>
                                            , CALBEREL.Atlas.IATSmartDisposable
  {
    #region Klassenvariablen

    /// <summary>
    /// Reminder commands that take a single XPReminderEntry, such as adding from the reminder
    /// window, closing it and opening its dropdown, work on the one entry that is passed in.
    /// </summary>
    private Model.ATCommand<XPReminderEntry> m_cmdReminderAddFromReminderWindow;
    private Model.ATCommand<XPReminderEntry> m_cmdReminderCloseWindow;
    private Model.ATCommand<XPReminderEntry> m_cmdReminderWindowDropdown;
    /// <summary>
    /// Each "add reminder" command is typed to the context it starts from (contact, empty context,
    /// reminder group, appointment group, journal entry or conversation), so a separate field is
    /// needed for each starting point.
    /// </summary>
    private Model.ATCommand<XPContact> m_cmdReminderAddFromContact;
    private Model.ATCommand<XPEmptyContext> m_cmdReminderAddFromEmptyContext;
    private Model.ATCommand<XPReminderGroup> m_cmdReminderAddFromReminderGroup;
    private Model.ATCommand<XPAppointmentGroup> m_cmdReminderAddFromAppointmentGroup;
    private Model.ATCommand<XPJournalEntry> m_cmdReminderAddFromJournalEntry;
    private Model.ATCommand<XPConversation> m_cmdReminderAddFromConversation;
    private Model.ATCommand<XPReminderEntry> m_cmdReminderEdit;
    /// <summary>
    /// Done, not-done and delete take a List&lt;XPReminderEntry&gt;, so a single call acts on every
    /// entry in the list rather than on one reminder.
    /// </summary>
    private Model.ATCommand<List<XPReminderEntry>> m_cmdReminderSetDone;
    private Model.ATCommand<List<XPReminderEntry>> m_cmdReminderSetNotDone;
    private Model.ATCommand<List<XPReminderEntry>> m_cmdReminderDelete;
    /// <summary>
    /// The delay commands (15, 30 and 60 minutes, till tomorrow, until available) and both toast
    /// dropdowns each take one XPReminderEntry as their context.
    /// </summary>
    private Model.ATCommand<XPReminderEntry> m_cmdReminderEntryToolbarDropdown;
    private Model.ATCommand<XPReminderEntry> m_cmdReminderDelayBy15Minutes;
    private Model.ATCommand<XPReminderEntry> m_cmdReminderDelayBy30Minutes;
    private Model.ATCommand<XPReminderEntry> m_cmdReminderDelayBy60Minutes;
    private Model.ATCommand<XPReminderEntry> m_cmdReminderDelayTillTomorrow;
    private Model.ATCommand<XPReminderEntry> m_cmdReminderDelayUntilAvailable;
    private Model.ATCommand<XPReminderEntry> m_cmdReminderToastDropdownWithContact;
    private Model.ATCommand<XPReminderEntry> m_cmdReminderToastDropdownWithoutContact;

    /// <summary>
    /// Stored as the non-generic ATCommand type. The field is not readonly and has no initializer,
    /// so it stays null until something assigns it.
    /// </summary>
    private Model.ATCommand[] m_allConnectionDependetendCommands;
    #endregion

      #region Command implementation

      /// <summary>
      /// Team commands typed to CLSGroup act on one contact-list group. They cover sorting, view,
      /// info text, register and display options, and the dropdowns that offer them.
      /// </summary>
      private Model.ATCommand<CLSGroup> m_cmdTeamSortHeader;

      private Model.ATCommand<CLSGroup> m_cmdTeamSortByName;

      private Model.ATCommand<CLSGroup> m_cmdTeamSortByNumber;

      private Model.ATCommand<CLSGroup> m_cmdTeamViewHeader;

      private Model.ATCommand<CLSGroup> m_cmdTeamSetView;

      private Model.ATCommand<CLSGroup> m_cmdTeamSetInfoTextType;

      private Model.ATCommand<CLSGroup> m_cmdTeamSetRegister;

      private Model.ATCommand<CLSGroup> m_cmdTeamSetDisplayOptions;

      private Model.ATCommand<CLSGroup> m_cmdTeamDisplayGroupDropDown;

      private Model.ATCommand<CLSGroup> m_cmdTeamTabContextMenuDropDown;

      private Model.ATCommand<CLSGroup> m_cmdTeamGroupPlusDropDown;

      private Model.ATCommand<CLSGroup> m_cmdTeamViewGroupDropDown;

      private Model.ATCommand<CLSGroup> m_cmdTeamSortGroupDropDown;

      private Model.ATCommand<CLSGroup> m_cmdTeamDisplayPositionIsCustomizedDropDown;

      /// <summary>
      /// m_cmdContactGroupAdd is not readonly, unlike the group commands declared further down, so
      /// it can be replaced after construction.
      /// </summary>
      private Model.ATCommand<CLSGroup> m_cmdContactGroupAdd;

      /// <summary>
      /// The search-results sort, view and header commands use the non-generic ATCommand type, so
      /// they carry no typed context object.
      /// </summary>
      private Model.ATCommand m_cmdTeamSortSearchResultsDropDown;

      private Model.ATCommand m_cmdTeamViewSearchResultsDropDown;

      /// <summary>
      /// Setting the search-results view or info text type works on XPEmptyContext rather than on a
      /// group.
      /// </summary>
      private Model.ATCommand<XPEmptyContext> m_cmdTeamSetSearchResultsView;

      private Model.ATCommand<XPEmptyContext> m_cmdTeamSetSearchResultsInfoTextType;

      private Model.ATCommand m_cmdTeamViewSearchResultsHeader;

      /// <summary>
      /// Two register character sets: one made of the ten digits and one made of "%" followed by
      /// the letters A to Z.
      /// </summary>
      private const string RegisterSetByNumber = "1234567890";
      private const string RegisterSetByName = "%ABCDEFGHIJKLMNOPQRSTUVWXYZ";
      /// <summary>
      /// "%" is the first character of RegisterSetByName. Going by the names, it is the key shown
      /// with the display text "123", which stands for entries that hold digits in the name
      /// register.
      /// </summary>
      private const string RegisterNumbersInNameKey = "%";
      private const string RegisterNumbersInNameDisplay = "123";

      /// <summary>
      /// Group management commands are readonly, so each one is created exactly once, in a
      /// constructor, and keeps the same instance for as long as the provider lives.
      /// </summary>
      private readonly Model.ATCommand<CLSGroup> m_cmdContactGroupDropDown;

      private readonly Model.ATCommand<CLSGroup> m_cmdContactGroupManagement;

      private readonly Model.ATCommand<CLSGroup> m_cmdContactGroupRemove;

      private readonly Model.ATCommand<CLSGroup> m_cmdContactGroupRename;

      private readonly Model.ATCommand<CLSGroup> m_cmdContactGroupAddNewContact;

      /// <summary>
      /// Single-contact commands for the "more" dropdown, setting a relationship, group membership,
      /// and "info when available". Each acts on the one XPContact it is given.
      /// </summary>
      private readonly Model.ATCommand<XPContact> m_cmdContactMoreDropDown;

      private readonly Model.ATCommand<XPContact> m_cmdContactRelationshipDropDown;

      private readonly Model.ATCommand<XPContact> m_cmdContactRelationshipSet;

      private readonly Model.ATCommand<XPContact> m_cmdContactRelationshipSetDefault;

      private readonly Model.ATCommand<XPContact> m_cmdContactRelationshipDiagnostic;

      private readonly Model.ATCommand<XPContact> m_cmdContactAddToGroupDropDown;

      private readonly Model.ATCommand<XPContact> m_cmdContactMoveToGroupDropDown;

      private readonly Model.ATCommand<XPContact> m_cmdContactAddExistingToGroup;

      private readonly Model.ATCommand<XPContact> m_cmdContactRemoveFromGroup;

      private readonly Model.ATCommand<XPContact> m_cmdContactInfoWhenAvailable;

      private readonly Model.ATCommand<XPContact> m_cmdContactInfoWhenAvailableRemove;


      /// <summary>
      /// Taken together with m_dblClickDialLookup, ContactDblClickDialOffice is one of the three
      /// command ids grouped for double-click dialing of the office number.
      /// </summary>
      private readonly Model.ATCommand<XPContact> m_cmdContactDblClickDialOffice;

      /// <summary>
      /// The multiselect variants take a list of (CLSGroup, XPContact) tuples. Each element pairs a
      /// selected contact with a group, so a single call can act on several contacts that may
      /// belong to different groups.
      /// </summary>
      private readonly Model.ATCommand<List<System.Tuple<CLSGroup, XPContact>>> m_cmdContactAddToGroupDropDownMultiselect;
      private readonly Model.ATCommand<List<System.Tuple<CLSGroup, XPContact>>> m_cmdContactMoveToGroupDropDownMultiselect;
      private readonly Model.ATCommand<List<System.Tuple<CLSGroup, XPContact>>> m_cmdContactRemoveFromGroupMultiselect;
      private readonly Model.ATCommand<List<System.Tuple<CLSGroup, XPContact>>> m_cmdContactRelationshipDropDownMultiselect;
      private readonly Model.ATCommand<List<System.Tuple<CLSGroup, XPContact>>> m_cmdContactRelationshipSetMultiselect;
      private readonly Model.ATCommand<List<System.Tuple<CLSGroup, XPContact>>> m_cmdContactRelationshipSetDefaultMultiselect;
      private readonly Model.ATCommand<List<System.Tuple<CLSGroup, XPContact>>> m_cmdContactAddExistingToGroupMultiselect;
      private readonly Model.ATCommand<List<System.Tuple<CLSGroup, XPContact>>> m_cmdContactListMoreDropDownMultiselect;

      /// <summary>
      /// All commands and their command ids
      /// One receiver get's ownership of the whole array.
      /// </summary>
      private static readonly Dictionary<System.Type, Model.ATCommandId[]> m_allCommandIds;

      /// <summary>
      /// Maps each relationship type to its command text and tooltip. Both strings are built by
      /// putting the CO_RELATIONSHIP prefix in front of a type-specific string. Both relationship
      /// tables cover the same six types, so any type outside them has no entry.
      /// </summary>
      private static readonly Dictionary<ATUserRelationshipType, XPRelationshipData> m_relationshipCmdText =
       new Dictionary<ATUserRelationshipType, XPRelationshipData>
       {
      {ATUserRelationshipType.None, new XPRelationshipData($"{XPCTStrings.CO_RELATIONSHIP}{XPCTStrings.CO_RELATIONSHIP_NONE}", $"{XPCTStrings.CO_RELATIONSHIP}{XPCTStrings.CO_RELATIONSHIP_NONE_TOOLTIP}")},
      {ATUserRelationshipType.Coworker, new XPRelationshipData($"{XPCTStrings.CO_RELATIONSHIP}{XPCTStrings.CO_RELATIONSHIP_COLLEAGUE}", $"{XPCTStrings.CO_RELATIONSHIP}{XPCTStrings.CO_RELATIONSHIP_COLLEAGUE_TOOLTIP}")},
      {ATUserRelationshipType.Boss, new XPRelationshipData($"{XPCTStrings.CO_RELATIONSHIP}{XPCTStrings.CO_RELATIONSHIP_UNTERGEBENEN}", $"{XPCTStrings.CO_RELATIONSHIP}{XPCTStrings.CO_RELATIONSHIP_UNTERGEBENEN_TOOLTIP}")},
      {ATUserRelationshipType.ExternalPerson, new XPRelationshipData($"{XPCTStrings.CO_RELATIONSHIP}{XPCTStrings.CO_RELATIONSHIP_KUNDE}", $"{XPCTStrings.CO_RELATIONSHIP}{XPCTStrings.CO_RELATIONSHIP_KUNDE_TOOLTIP}")},
      {ATUserRelationshipType.Friend, new XPRelationshipData($"{XPCTStrings.CO_RELATIONSHIP}{XPCTStrings.CO_RELATIONSHIP_FAMILY}", $"{XPCTStrings.CO_RELATIONSHIP}{XPCTStrings.CO_RELATIONSHIP_FAMILY_TOOLTIP}")},
      {ATUserRelationshipType.TeamMember, new XPRelationshipData($"{XPCTStrings.CO_RELATIONSHIP}{XPCTStrings.CO_RELATIONSHIP_ARBEITSGRUPPE}", $"{XPCTStrings.CO_RELATIONSHIP}{XPCTStrings.CO_RELATIONSHIP_ARBEITSGRUPPE_TOOLTIP}")},
       };

      /// <summary>
      /// Contains the specialized relationship tooltips which only refer to XPhone itself, not to e.g. Desktop.
      /// </summary>
      private static readonly Dictionary<ATUserRelationshipType, string> m_relationshipTooltipText =
        new Dictionary<ATUserRelationshipType, string>
        {
      {ATUserRelationshipType.None, $"{XPCTStrings.CO_RELATIONSHIP}{XPCTStrings.CO_RELATIONSHIP_NONE_TOOLTIP_XPHONE}"},
      {ATUserRelationshipType.Coworker, $"{XPCTStrings.CO_RELATIONSHIP}{XPCTStrings.CO_RELATIONSHIP_COLLEAGUE_TOOLTIP_XPHONE}"},
      {ATUserRelationshipType.Boss, $"{XPCTStrings.CO_RELATIONSHIP}{XPCTStrings.CO_RELATIONSHIP_UNTERGEBENEN_TOOLTIP_XPHONE}"},
      {ATUserRelationshipType.ExternalPerson, $"{XPCTStrings.CO_RELATIONSHIP}{XPCTStrings.CO_RELATIONSHIP_KUNDE_TOOLTIP_XPHONE}"},
      {ATUserRelationshipType.Friend, $"{XPCTStrings.CO_RELATIONSHIP}{XPCTStrings.CO_RELATIONSHIP_FAMILY_TOOLTIP_XPHONE}"},
      {ATUserRelationshipType.TeamMember, $"{XPCTStrings.CO_RELATIONSHIP}{XPCTStrings.CO_RELATIONSHIP_ARBEITSGRUPPE_TOOLTIP_XPHONE}"},
        };

      /// <summary>
      /// Contains a subset of commands that will be enabled if trying to dial in dblClick mode "call" using the primary office number.
      /// </summary>
      private static readonly Model.ATCommandId[] m_dblClickDialLookup = new Model.ATCommandId[]
      {
            Model.ATCommandId.DialOffice,
            Model.ATCommandId.ContactDblClickDialOffice,
            Model.ATCommandId.CallComHistoryContactOffice
      };

      /// <summary>
      /// Defaults to false, so it reads as no connection until it is set.
      /// </summary>
      private bool m_connectionForCommandsAvailable;

      // TeamCommands
      private Model.ATCommand m_cmdTeamPhoneHangUp;
      /// <summary>
      /// Takes an XPContact as its context, while m_cmdTeamPhoneHangUp above uses the non-generic
      /// command type and takes none.
      /// </summary>
      private Model.ATCommand<XPContact> m_cmdConversationCallNotification;

      #endregion
  } // class XPContactListCommandProvider

} // namespace
