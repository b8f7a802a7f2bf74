/*
 * Builds the toolbar and drop-down commands that the contact list offers for a contact group, for
 * an empty context (team search results), and for journal and conversation entries, and works out
 * the relationship data shown in a contact's relationship drop-down. The AddCommand overloads
 * switch on the requested command id and hand the toolbar a prebuilt command field, or they pass
 * the id on to a helper. ContactRelationship_InitOnce fills the drop-down's ToolbarData once per
 * toolbar, keyed by "has_relationship". It runs a chain of guards and then asks the server for the
 * relationship, blocking for up to two seconds. GetDisabledRelationships and
 * GetDefaultRelationshipNames turn the server's default relationships into a disabled set and
 * display names, both in the key order of m_relationshipCmdText.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.User;

namespace CALBEREL.XPhone.Model
{
    public partial class XPContactListCommandProvider: IXPCommandProvider<CLSGroup>,
                                               IXPCommandProvider<XPContact>,
                                               IXPCommandProvider<List<Tuple<CLSGroup, XPContact>>>,
                                               IXPCommandProvider<XPEmptyContext>,
                                               IXPCommandProvider<XPJournalEntry>,
                                               IXPCommandProvider<XPConversation>,
                                               IXPCommandProvider<XPReminderEntry>,
                                               IXPCommandProvider<XPReminderGroup>,
                                               IXPCommandProvider<XPAppointmentGroup>,
                                               IXPCommandProvider<List<XPReminderEntry>>,
                                               IATSmartDisposable
    {
        /// <summary>
        /// Adds the command for a_commandId to a_toolbar for a contact group. An id that no case
        /// lists adds nothing.
        /// </summary>
        public void AddCommand(ATCommandId a_commandId, CLSGroup a_context, IXPCommandToolbar a_toolbar)
        {
            switch (a_commandId)
            {
                // The code pairs each drop-down id with a command field and a toolbar id, and the
                // names do not have to match. For example, TeamPanelSortDropDown opens
                // m_cmdTeamDisplayGroupDropDown.
                case ATCommandId.TeamPanelSortDropDown:                    a_toolbar.AddDropDownCommand(m_cmdTeamDisplayGroupDropDown, XPCommandToolbarId.TeamPanelDisplayDropDown, a_context);   break;
                case ATCommandId.TeamSortGroupHeaderDropDown:               a_toolbar.AddDropDownCommand(m_cmdTeamViewGroupDropDown,    XPCommandToolbarId.TeamPanelViewDropDown,    a_context);   break;
                case ATCommandId.TeamGroupPlusDropDown:                     a_toolbar.AddDropDownCommand(m_cmdTeamSortGroupDropDown,    XPCommandToolbarId.TeamPanelSortDropDown,    a_context);   break;
                case ATCommandId.ContactTeamPanelTabContextMenuDropDown:                a_toolbar.AddDropDownCommand(m_cmdTeamTabContextMenuDropDown, XPCommandToolbarId.TeamPanelTabContextMenuDropDown,    a_context);   break;
                case ATCommandId.TeamPanelGroupPlusDropDown:                a_toolbar.AddDropDownCommand(m_cmdTeamGroupPlusDropDown, XPCommandToolbarId.TeamPanelGroupPlusDropDown,    a_context);   break;
                case ATCommandId.ContactGroupDropDown:             a_toolbar.AddDropDownCommand(m_cmdContactGroupDropDown,     XPCommandToolbarId.ContactGroupDropDown,     a_context);   break;
                // Group management needs a client version of at least SyncerVersion; below that no
                // button is added. The contact-group case and the team case share one command and
                // differ only in the last argument the item callback passes to
                // SetGroupManagementItems (false here, true for the team).
                case ATCommandId.ContactGroupManagement:   if (GetClientVersionInfo() >= ATClientVersionInfo.SyncerVersion) a_toolbar.AddCommand(m_cmdContactGroupManagement, a_context, ATCommandMode.ShortcutButton, (a_group, a_container) => SetGroupManagementItems(a_group, a_container, false)); break;
                case ATCommandId.ContactTeamGroupManagement: if (GetClientVersionInfo() >= ATClientVersionInfo.SyncerVersion) a_toolbar.AddCommand(m_cmdContactGroupManagement, a_context, ATCommandMode.ShortcutButton, (a_group, a_container) => SetGroupManagementItems(a_group, a_container, true));  break;
                case ATCommandId.ContactGroupRemove:               a_toolbar.AddCommand(m_cmdContactGroupRemove, a_context, ATCommandMode.ShortcutButton);    break;
                case ATCommandId.ContactGroupRename:               a_toolbar.AddCommand(m_cmdContactGroupRename, a_context, ATCommandMode.ShortcutButton);    break;
                case ATCommandId.ContactGroupAdd:                  a_toolbar.AddCommand(m_cmdContactGroupAdd,    a_context, ATCommandMode.ShortcutButton);    break;
                case ATCommandId.ContactGroupAddNewContact:        a_toolbar.AddCommand(m_cmdContactGroupAddNewContact,    a_context, ATCommandMode.ShortcutButton);    break;
                case ATCommandId.ContactTeamSortHeader:                     a_toolbar.AddCommand(m_cmdTeamSortHeader,     a_context);           break;
                case ATCommandId.ContactTeamSortByName:                       a_toolbar.AddCommand(m_cmdTeamSortByName,     a_context);           break;
                // The sort-by-number entry uses a generic text with the name of the info text the
                // team currently shows inserted. For example, a team showing Department gets the
                // sort text built from Ids_TeamList_ContactInfoTextDepartment. Any other type,
                // including the hidden one, falls back to the display-number text.
                case ATCommandId.ContactTeamSortByNumber:                 var displayNumberCmd = a_toolbar.AddCommand(m_cmdTeamSortByNumber, a_context);
                    string sortDisplayNumberTo;

                    switch (a_context.TeamContactInfoTextType)
                    {
                        case CLSContactInfoTextType.City:       sortDisplayNumberTo = ResX.Ids_TeamList_ContactInfoTextCity;       break;
                        case CLSContactInfoTextType.Department: sortDisplayNumberTo = ResX.Ids_TeamList_ContactInfoTextDepartment; break;
                        case CLSContactInfoTextType.Position:   sortDisplayNumberTo = ResX.Ids_TeamList_ContactInfoTextPosition;   break;
                        case CLSContactInfoTextType.Company:    sortDisplayNumberTo = ResX.Ids_TeamList_ContactInfoTextCompany;    break;
                        default:                                sortDisplayNumberTo = ResX.Ids_TeamList_ContactInfoTextDisplayNumber;       break;
                    }

                    displayNumberCmd.ChangeCommandText(ResX.Ids_TeamList_SortByCallnumber(sortDisplayNumberTo));
                    displayNumberCmd.ChangeToolTipText(ResX.Ids_TeamList_SortByCallnumberToolTip(sortDisplayNumberTo));
                    break;
                case ATCommandId.ContactTeamViewHeader:                     a_toolbar.AddCommand(m_cmdTeamViewHeader,     a_context);           break;
                case ATCommandId.TeamViewByGroupCallNumbers:
                case ATCommandId.TeamViewByGroupStatusText:
                case ATCommandId.TeamViewByGroupMobileLogin:
                case ATCommandId.TeamViewByGroupMobileLogInOut:
                case ATCommandId.TeamViewByGroupStatusAndCallNumbers:
                case ATCommandId.TeamViewByGroupMobileLogInOutAndCallNumbers:
                case ATCommandId.TeamViewByGroupCalendarQuickView:
                // All view-by-group ids share one helper, and the helper gets the id so it knows
                // which view to add.
                case ATCommandId.TeamViewByGroupFactoryId:                  ContactTeam_AddViewCommand(a_context, a_toolbar, a_commandId); break;
                case ATCommandId.TeamSetInfoTextToCountryCity:
                case ATCommandId.TeamSetInfoTextToHideInfo:
                case ATCommandId.TeamSetInfoTextToCompany:
                case ATCommandId.TeamSetInfoTextToDepartment:
                // The info-text variants share one helper, which takes the id to tell them apart.
                case ATCommandId.TeamSetInfoTextToPosition:                 ContactTeam_AddSetInfoTextTypeCommand(a_context, a_toolbar, a_commandId); break;
                case ATCommandId.ContactTeamRegisterSet:                           ContactTeam_AddRegisterCommand(a_context, a_toolbar); break;
                case ATCommandId.ContactTeamDisplayOptionSet:                        ContactTeamDisplayOptions_AddCommand(a_context, a_toolbar); break;
                case ATCommandId.ContactTeamDisplayPositionIsCustomized:           ContactTeamDisplayPositionIsCustomized_AddCommand(a_context, a_toolbar); break;
                // Help is forwarded to the toolbar with the contacts overview page id as a string
                // argument, not as a command of this provider.
                case ATCommandId.Help:                               a_toolbar.ForwardAddCommand(ATCommandId.Help, ((int)HelpPage.ContactsOverview).ToString()); break; 
            }

            return;
        }

        /// <summary>
        /// Adds commands for the empty context, which the team search results use. These cases use
        /// separate search-results command fields and helpers rather than the group ones.
        /// </summary>
        public void AddCommand(ATCommandId a_commandId, XPEmptyContext a_context, IXPCommandToolbar a_toolbar)
        {
            switch (a_commandId)
            {
                case ATCommandId.ContactTeamPhoneHangUp:                                a_toolbar.AddCommand(m_cmdTeamPhoneHangUp, a_context); break;
                case ATCommandId.TeamPanelSearchResultsDisplayDropDown:            a_toolbar.AddDropDownCommand(m_cmdTeamSortSearchResultsDropDown, XPCommandToolbarId.TeamPanelSearchResultsDisplayDropDown, a_context);        break;
                case ATCommandId.TeamPanelSearchResultsViewDropDown:            a_toolbar.AddDropDownCommand(m_cmdTeamViewSearchResultsDropDown, XPCommandToolbarId.TeamPanelSearchResultsViewDropDown,    a_context);        break;
                case ATCommandId.ContactTeamViewHeader:                          a_toolbar.AddCommand(m_cmdTeamViewSearchResultsHeader,     a_context);        break;

                case ATCommandId.TeamViewByGroupCallNumbers:
                case ATCommandId.TeamViewByGroupStatusText:
                case ATCommandId.TeamViewByGroupMobileLogin:
                case ATCommandId.TeamViewByGroupMobileLogInOut:
                case ATCommandId.TeamViewByGroupStatusAndCallNumbers:
                case ATCommandId.TeamViewByGroupMobileLogInOutAndCallNumbers:
                case ATCommandId.TeamViewByGroupCalendarQuickView:
                case ATCommandId.TeamViewByGroupFactoryId:                       ContactTeam_AddSearchResultsViewCommand(a_context, a_toolbar, a_commandId); break;

                case ATCommandId.TeamSetInfoTextToCountryCity:
                case ATCommandId.TeamSetInfoTextToHideInfo:
                case ATCommandId.TeamSetInfoTextToCompany:
                case ATCommandId.TeamSetInfoTextToDepartment:
                case ATCommandId.TeamSetInfoTextToPosition:                      ContactTeam_AddSearchResultsSetInfoTextTypeCommand(a_context, a_toolbar, a_commandId); break;
                case ATCommandId.Help:                                    a_toolbar.ForwardAddCommand(ATCommandId.Help, ((int)HelpPage.ContactsOverview).ToString());  break;

                // don't execute for switch
                case ATCommandId.ContactTeamViewInfoText:
                case ATCommandId.TeamSortGroupHeaderDropDown:
                case ATCommandId.TeamPanelSortDropDown:
                case ATCommandId.TeamPanelGroupPlusDropDown:
                case ATCommandId.TeamGroupPlusDropDown:
                case ATCommandId.TeamDynamicGroupSelectionChat:
                    break;
            }

            // This runs after the switch for every id, including the ids listed as no-ops above.
            // Reminder commands can therefore add their own entries for the same id in this
            // context.
            Reminder_AddCommand(a_context, a_toolbar, a_commandId);
        }

        /// <summary>
        /// Journal entries and conversations get only reminder commands.
        /// </summary>
        public void AddCommand(ATCommandId a_commandId, XPJournalEntry a_context, IXPCommandToolbar a_toolbar)   { Reminder_AddCommand(a_context, a_toolbar, a_commandId); }
        public void AddCommand(ATCommandId a_commandId, XPConversation a_context, IXPCommandToolbar a_toolbar)    { Reminder_AddCommand(a_context, a_toolbar, a_commandId); }

        /// <summary>
        /// Fills a_dropDownToolbar.ToolbarData with the relationship state for a_contact. The keys
        /// are "has_relationship", "default_cmd_text", and on a server answer also
        /// "is_external_user", "disabled_relationships", "own_relationship" and
        /// "default_relationships". Apart from the two argument checks, every path, including
        /// timeouts and exceptions, leaves "has_relationship" set. That makes the check below a
        /// one-time guard for each toolbar.
        /// </summary>
        private void ContactRelationship_InitOnce(XPContact a_contact, IXPCommandToolbar a_dropDownToolbar)
        {
            if (a_contact == null)
            {
                throw new ArgumentNullException(nameof(a_contact));
            }

            if (a_dropDownToolbar == null)
            {
                throw new ArgumentNullException(nameof(a_dropDownToolbar));
            }

            // The "has_relationship" key doubles as the init marker, so later calls on the same
            // toolbar return right away and do not query the server again.
            if (a_dropDownToolbar.ToolbarData.ContainsKey("has_relationship", false))
            {
                // already initialized, return
                return;
            }

            try
            {
                // The method stops only when changing is not allowed and the user's relationship
                // role also lacks ReadOnlyMode. A read-only role still goes on, so the current
                // relationship can be shown.
                if (!Parent.Root.GetComponent<XPComponentConfiguration>().ContactList.AllowChangingRelationship &&
                    !Parent.Root.GetComponent<XPComponentConfiguration>().MasterData.RelationshipRole.HasFlag(ATUserRelationshipRoleEnum.ReadOnlyMode))
                {
                    XPLog.ContactList.TRACE("Changing of the relationship is not allowed");

                    // Each early exit stores has_relationship=false and a description/text pair
                    // that gives the reason.
                    a_dropDownToolbar.ToolbarData.SetValue("has_relationship", false);
                    a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipData(ResX.Ids_Relationship_NoneCmdDescription, ResX.Ids_Relationship_ChangingRelationshipNotAllowed));
                    return;
                }

                ATGuid contactId = XPContactList.GetUserGuid(a_contact);
                ATUri contactUri = a_contact.IMAddress;

                // A contact with neither a user GUID nor an IM address cannot be looked up, so it
                // is treated as not being a user.
                if (contactId.IsEmptyGuid && ATUri.IsUriNullOrEmpty(contactUri))
                {
                    // contact is no user contact
                    XPLog.ContactList.TRACE("ContactId and XMPP-Address are empty -> cannot get relationship");
                    a_dropDownToolbar.ToolbarData.SetValue("has_relationship", false);
                    a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipData(ResX.Ids_Relationship_NoneCmdDescription, ResX.Ids_Relationship_NoUserCmdText));
                    return;
                }

                ATGuid selfId = XPContactList.GetUserGuid(Parent.Self);

                // The empty-GUID test matters here: without it, two empty GUIDs would make a
                // non-user contact look like the user themself.
                if (!contactId.IsEmptyGuid && selfId == contactId)
                {
                    XPLog.ContactList.TRACE("ContactId={0} is me", contactId);
                    a_dropDownToolbar.ToolbarData.SetValue("has_relationship", false);
                    a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipData(ResX.Ids_Relationship_NoneCmdDescription, ResX.Ids_Relationship_NoSelfCmdText));
                    return;
                }

                // A server connection is needed because the relationship is queried from the
                // server.
                if (!Parent.ContactList.IsServerConnected)
                {
                    XPLog.ContactList.TRACE("Server not connected, contactId={0}", contactId);
                    a_dropDownToolbar.ToolbarData.SetValue("has_relationship", false);
                    a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipData(ResX.Ids_Relationship_NoneCmdDescription, ResX.Ids_Relationship_NoServerCmdText));
                    return;
                }

                // This minimum applies to every lookup. A lookup by IM address also needs the
                // higher XMPP minimum checked further down.
                if (Parent.ContactList.ClientVersion < ATClientVersionInfo.RelationshipRequestMinVersion)
                {
                    XPLog.ContactList.TRACE("Wrong server version < {0}, contactId={1}", ATClientVersionInfo.RelationshipRequestMinVersion, contactId);
                    a_dropDownToolbar.ToolbarData.SetValue("has_relationship", false);
                    a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipData(ResX.Ids_Relationship_NoneCmdDescription, ResX.Ids_Relationship_WrongServerVersionCmdText));
                    return;
                }

                ATUri relationshipContact;

                // The user GUID is preferred and turned into a URI. The IM address is used only
                // when no GUID is known.
                if (!contactId.IsEmptyGuid)
                {
                    relationshipContact = ATUri.FromUserGuid(contactId);
                }
                else
                {
                    // contactId cannot be determined, so use xmppAddress, but consider the server version first
                    if (Parent.ContactList.ClientVersion < ATClientVersionInfo.RelationshipRequestXMPPMinVersion)
                    {
                        XPLog.ContactList.TRACE("Wrong server version < {0}, contactId={1}", ATClientVersionInfo.RelationshipRequestXMPPMinVersion, contactId);
                        a_dropDownToolbar.ToolbarData.SetValue("has_relationship", false);
                        a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipData(ResX.Ids_Relationship_NoneCmdDescription, ResX.Ids_Relationship_WrongServerVersionCmdText));
                        return;
                    }

                    relationshipContact = contactUri;
                }

                // The result tuple holds the own relationship, the list of default relationships
                // (which may be null), a flag that the log and the branch below treat as VIP, and
                // the external-user flag.
                Task<Tuple<ATUserRelationshipType, List<ATUserRelationshipType>, bool, bool>> relTask = Parent.ContactList.GetRelationshipV7Async(relationshipContact);

                // This blocks the calling thread for up to 2000 ms. A timeout goes to the else
                // branch. A faulted task makes Wait throw, which the catch handles, so both end as
                // has_relationship=false with the no-server text.
                if (relTask.Wait(2000) && relTask.IsCompleted && !relTask.IsFaulted)
                {
                    var relationship = relTask.Result;

                    XPLog.ContactList.TRACE(
                        "Relationship of contactId={0} is '{1} / {2} / Vip={3} / Is External User: {4}", relationshipContact, relationship.Item1, relationship.Item2 == null ? @"null" : string.Join(",", relationship.Item2), relationship.Item3, relationship.Item4);

                    var ownRelation = relationship.Item1;
                    var displayRelation = relationship.Item3;

                    // The external-user flag is stored before any further decision, so it is
                    // present even when the code then reports no relationship.
                    a_dropDownToolbar.ToolbarData.SetValue("is_external_user", relationship.Item4);

                    // Only one case counts as no relationship: no own relationship, no defaults,
                    // and no VIP flag. A VIP contact with neither still gets the drop-down.
                    if (ownRelation == ATUserRelationshipType.None &&
                        (relationship.Item2 == null || relationship.Item2.Count == 0))
                    {
                        // no default and no own 
                        if (!displayRelation)
                        {
                            a_dropDownToolbar.ToolbarData.SetValue("has_relationship", false);
                            a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipData(ResX.Ids_Relationship_NoneCmdDescription, ResX.Ids_Relationship_NoUserCmdText));
                            return;
                        }
                    }

                    a_dropDownToolbar.ToolbarData.SetValue("has_relationship", true);
                    List<string> defaultNames;

                    // For VIP contacts, or when the configured default mode is Unknown, nothing is
                    // disabled and the own relationship is kept as it is.
                    if (displayRelation || Parent.Root.GetComponent<XPComponentConfiguration>().ContactList.DefaultRelationshipMode == ATUserRelationshipMode.Unknown)
                    {
                        a_dropDownToolbar.ToolbarData.SetValue("disabled_relationships", new HashSet<ATUserRelationshipType>());
                        a_dropDownToolbar.ToolbarData.SetValue("own_relationship", ownRelation);
                    }
                    else
                    {
                        // Otherwise the defaults decide which entries are disabled. An own
                        // relationship that falls in that set is shown as None, so the drop-down
                        // never marks a disabled entry as selected.
                        HashSet<ATUserRelationshipType> disabledRelationships = GetDisabledRelationships(relationship.Item2);
                        a_dropDownToolbar.ToolbarData.SetValue("disabled_relationships", disabledRelationships);

                        if (ownRelation != ATUserRelationshipType.None && disabledRelationships.Contains(ownRelation))
                        {
                            ownRelation = ATUserRelationshipType.None;
                        }

                        a_dropDownToolbar.ToolbarData.SetValue("own_relationship", ownRelation);
                    }

                    // The list is stored as the server returned it and may be null.
                    a_dropDownToolbar.ToolbarData.SetValue("default_relationships", relationship.Item2);

                    // VIP contacts get the VIP wording, with the default names when there are any.
                    // The non-VIP branch picks a singular or plural text by the count of distinct
                    // names.
                    if (displayRelation)
                    {
                        // VIP
                        defaultNames = GetDefaultRelationshipNames(relationship.Item2);

                        if (defaultNames.Count > 0)
                        {
                            string names = string.Join(", ", defaultNames);
                            // The help variant carries a "more information" link built by
                            // GetRelationshipHelpCommand, plus the raw default list.
                            a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipDataWithHelp(ResX.Ids_Relationship_Default, ResX.Ids_Relationship_DefaultActiveVIP(names), ResX.Ids_Relationship_MoreInformations, GetRelationshipHelpCommand(), relationship.Item2));
                        }
                        else
                        {
                            a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipDataWithHelp(ResX.Ids_Relationship_Default, ResX.Ids_Relationship_DefaultNoActiveVIP, ResX.Ids_Relationship_MoreInformations, GetRelationshipHelpCommand(), relationship.Item2));
                        }
                    }
                    else
                    {
                        defaultNames = GetDefaultRelationshipNames(relationship.Item2);

                        if (defaultNames.Count > 0)
                        {
                            string names = string.Join(", ", defaultNames);

                            if (defaultNames.Count == 1)
                            {
                                a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipDataWithHelp(ResX.Ids_Relationship_Default, ResX.Ids_Relationship_DefaultActiveOne(names), ResX.Ids_Relationship_MoreInformations, GetRelationshipHelpCommand(), relationship.Item2));
                            }
                            else
                            {
                                a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipDataWithHelp(ResX.Ids_Relationship_Default, ResX.Ids_Relationship_DefaultActive(names), ResX.Ids_Relationship_MoreInformations, GetRelationshipHelpCommand(), relationship.Item2));
                            }
                        }
                        else
                        {
                            // Without any default names there is nothing to explain, so the plain
                            // data type without the help link is used.
                            a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipData(ResX.Ids_Relationship_Default, ResX.Ids_Relationship_DefaultNotActive));
                        }
                    }
                }
                else
                {
                    XPLog.ContactList.WARNING("Timeout, contactId={0}", relationshipContact);
                    a_dropDownToolbar.ToolbarData.SetValue("has_relationship", false);
                    a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipData(ResX.Ids_Relationship_NoneCmdDescription, ResX.Ids_Relationship_NoServerCmdText));
                }
            }
            catch (Exception ex)
            {
                XPLog.ContactList.WARNING("Exception {0}", ex);
                a_dropDownToolbar.ToolbarData.SetValue("has_relationship", false);
                a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipData(ResX.Ids_Relationship_NoneCmdDescription, ResX.Ids_Relationship_NoServerCmdText));
            }
        }

        /// <summary>
        /// Creates a Help command in the empty context and tags it with the VIP help page id. The
        /// relationship texts above attach it as their "more information" link.
        /// </summary>
        private ICommand GetRelationshipHelpCommand()
        {
            XPCommand cmd = Parent.Root.Main.CommandManager.CreateCommand(ATCommandId.Help, XPEmptyContext.Instance, XPCommandToolbarId.MainWindowDropDown);
            cmd.SetCommandData("HelpId", (int)HelpPage.VIP);

            if (cmd == null)
            {
                throw new Exception("Cannot create command Help");
            }

            return cmd;
        }

        /// <summary>
        /// Returns the display names of the default relationships in the key order of
        /// m_relationshipCmdText, not in the order of a_defaultRelationships. Types without an
        /// entry in that map are skipped. A null or empty list gives an empty result.
        /// </summary>
        private List<string> GetDefaultRelationshipNames(List<ATUserRelationshipType> a_defaultRelationships)
        {
            List<string> names = new List<string>();

            if (a_defaultRelationships != null && a_defaultRelationships.Count > 0)
            {
                foreach (var relationShip in m_relationshipCmdText.Keys)
                {
                    if (a_defaultRelationships.Contains(relationShip))
                    {
                        XPRelationshipData data = null;
                        if (m_relationshipCmdText.TryGetValue(relationShip, out data))
                        {
                            names.Add(data.Name);
                        }
                    }
                }
            }

            // Distinct drops repeated display names, so two types that share a name produce it
            // once. That changes the count the singular/plural choice above depends on.
            names = names.Distinct().ToList();

            return names;
        }


        /// <summary>
        /// Walks the keys of m_relationshipCmdText in order. The first key that is a default, and
        /// every key after it, is disabled. For example, keys None, A, B, C with defaults [B] give
        /// {B, C}. Null or empty defaults give an empty set.
        /// </summary>
        private HashSet<ATUserRelationshipType> GetDisabledRelationships(List<ATUserRelationshipType> a_defaultRelationships)
        {
            HashSet<ATUserRelationshipType> names = new HashSet<ATUserRelationshipType>();

            if (a_defaultRelationships != null && a_defaultRelationships.Count > 0)
            {
                foreach (var relationShip in m_relationshipCmdText.Keys)
                {     
                    if (names.Count > 0) // once the first default one is found, all following are disabled
                    {
                        names.Add(relationShip);
                    }
                    else if (a_defaultRelationships.Contains(relationShip))
                    {
                        names.Add(relationShip);
                    }
                }
            }

            // None and StayAnonymous are never disabled
            
            names.Remove(ATUserRelationshipType.None);
            // Both removals run after the scan. A default of None therefore still starts the
            // disabled run for the keys that follow it, while None and UnknownPerson themselves
            // are left out of the returned set.
            names.Remove(ATUserRelationshipType.UnknownPerson);

            return names;
        }
    }
}
