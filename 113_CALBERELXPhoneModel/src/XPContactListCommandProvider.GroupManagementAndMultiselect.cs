/*
 * Handles the contact-list commands for group management, a relationship diagnostic and actions on
 * several selected contacts at once, passing the real work to Parent.ContactList. Most handlers
 * read their parameters from an IATCommandData container by key ("name", "group_guid",
 * "group_name", "command", "relationship") and then call the contact list. Multiselect commands
 * receive (group, contact) tuples: CompleteTupleForMultiselect fills in the group when the caller
 * gives none, and GetUriForSetRelationshipFromContacts turns the contacts into a set of URIs. The
 * ContactListMultiselectCommandRunning and RelationshipMultiselectCommandRunning flags are shared
 * between executors, so a command is rejected while another of the same kind is marked running.
 * The toolbar AddCommand methods store group_guid, group_name and command in each entry's
 * container, and the CmdText, TooltipText and Execute handlers read those keys back.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.User;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Model
{
    public partial class XPContactListCommandProvider : IXPCommandProvider<CLSGroup>,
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
        #region DERIVED CLASS INTERFACE

        /// <summary>
        /// Asks the contact list for a relationship diagnostic between the contact's user and the
        /// logged-in user, and writes every returned key/value pair to the contact-list log.
        /// Nothing is returned to the caller. The BEGIN and END lines are logged at WARNING and
        /// enclose the TRACE lines for the contact, the user and the entries.
        /// </summary>
        private async Task ContactRelationshipDiagnostic_Execute(XPContact a_contact, IATCommandData a_atCommandData)
        {
            if (a_contact == null)
            {
                throw new ArgumentNullException("a_contact");
            }

            // The contact's user GUID becomes a user URI, which is compared against Parent.Self's
            // URI.
            var userGuid = ATUri.FromUserGuid(XPContactList.GetUserGuid(a_contact));
            var myUri = Parent.Self.Uri;

            Dictionary<string, string> result = await Parent.ContactList.RelationshipDiagnostic(userGuid, myUri).ContinueWithThreadPool();

            XPLog.ContactList.WARNING("Relationship diagnostic BEGIN");
            XPLog.ContactList.TRACE("Contact: {0}", a_contact);
            XPLog.ContactList.TRACE("Me: {0}", Parent.Self);
            foreach (var entry in result)
            {
                XPLog.ContactList.TRACE("{0}: {1}", entry.Key, entry.Value);
            }
            XPLog.ContactList.WARNING("Relationship diagnostic END");
        }

        /// <summary>
        /// Deletes a group through the contact list. The default and favourites groups are refused
        /// with a CLSException that carries the localized name of that group.
        /// </summary>
        private Task ContactGroupRemove_Execute(CLSGroup a_clsGroup, IATCommandData a_atCommandData)
        {
            if (a_clsGroup == null)
            {
                throw new ArgumentNullException("a_clsGroup");
            }

            if (a_atCommandData == null)
            {
                throw new ArgumentNullException("a_atCommandData");
            }

            // Both well-known checks come before the contact-list call, so a refused group never
            // reaches RemoveGroupAsync.
            if (a_clsGroup.Features.HasFlag(CLSGroup.Feature.IsDefault))
            {
                throw new CLSException(ResX.Ids_CannotRemoveWellKnownGroupObj(ResX.Ids_GroupName_Default));
            }

            if (a_clsGroup.Features.HasFlag(CLSGroup.Feature.IsFavourites))
            {
                throw new CLSException(ResX.Ids_CannotRemoveWellKnownGroupObj(ResX.Ids_GroupName_Favourites));
            }

            return Parent.ContactList.RemoveGroupAsync(a_clsGroup);
        }

        /// <summary>
        /// Renames a group to the value stored under "name". The guards run in this order: null
        /// arguments, the default group, the favourites group, then the new name. The name is
        /// compared in lower case against WellKnownGroupNamesLower, so "MyGroup" is checked as
        /// "mygroup" and a well-known name in any casing is refused.
        /// </summary>
        private Task ContactGroupRename_Execute(CLSGroup a_clsGroup, IATCommandData a_atCommandData)
        {
            if (a_clsGroup == null)
            {
                throw new ArgumentNullException("a_clsGroup");
            }

            if (a_atCommandData == null)
            {
                throw new ArgumentNullException("a_atCommandData");
            }

            if (a_clsGroup.Features.HasFlag(CLSGroup.Feature.IsDefault))
            {
                throw new CLSException(ResX.Ids_CannotRenameWellKnownGroupObj(ResX.Ids_GroupName_Default));
            }

            if (a_clsGroup.Features.HasFlag(CLSGroup.Feature.IsFavourites))
            {
                throw new CLSException(ResX.Ids_CannotRenameWellKnownGroupObj(ResX.Ids_GroupName_Favourites));
            }

            string sGroupName = null;
            a_atCommandData.GetCommandData("name", out sGroupName);

            if (Parent.ContactList.WellKnownGroupNamesLower.Contains(sGroupName.ToLower()))
            {
                throw new CLSException(ResX.Ids_CannotRenameGroupToWellKnownObj);
            }

            return Parent.ContactList.RenameGroupAsync(a_clsGroup, sGroupName);
        }

        /// <summary>
        /// Enables renaming only for groups that are neither default nor favourites and are not
        /// server groups. Null arguments throw instead of returning false. Execute repeats the
        /// default and favourites checks as exceptions, so calling it directly still blocks those
        /// two groups.
        /// </summary>
        private bool ContactGroupRename_CanExecute(CLSGroup a_clsGroup, IATCommandData a_atCommandData)
        {
            if (a_clsGroup == null)
            {
                throw new ArgumentNullException("a_clsGroup");
            }

            if (a_atCommandData == null)
            {
                throw new ArgumentNullException("a_atCommandData");
            }

            if (a_clsGroup.Features.HasFlag(CLSGroup.Feature.IsDefault))
            {
                return false;
            }

            if (a_clsGroup.Features.HasFlag(CLSGroup.Feature.IsFavourites))
            {
                return false;
            }

            if (!IsValidUserGroup(a_clsGroup))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only user groups can be changed
        /// </summary>
        private bool IsValidUserGroup(Guid a_groupGuid)
        {
            // The group is looked up in the cache first. An id that is not in the cache gives
            // false rather than an exception.
            CLSGroup group = Parent.ContactList.GetGroupFromCache(a_groupGuid);
            return (group != null) && IsValidUserGroup(group);
        }

        /// <summary>
        /// A null group gives false. Any other group counts as a user group when it is not a server
        /// group. The multiselect removal uses this to drop tuples whose group is null or
        /// server-side.
        /// </summary>
        private bool IsValidUserGroup(CLSGroup a_group)
        {
            if (a_group == null)
            {
                return false;
            }

            return !a_group.IsServerGroup();
        }

        /// <summary>
        /// Saves the order and visibility of groups from the "group_managementList" collection. The
        /// "is_team_context" flag chooses between the team configuration call and the personal one.
        /// </summary>
        private Task ContactGroupManagement_Execute(CLSGroup a_clsGroup, IATCommandData a_atCommandData)
        {
            try
            {
                bool isTeamContext = false;
                a_atCommandData.GetCommandData<bool>("is_team_context", out isTeamContext);

                ATObservableCollection<XPContactGroupManagementItem> managementList;
                a_atCommandData.GetCommandData<ATObservableCollection<XPContactGroupManagementItem>>("group_managementList", out managementList);

                // orderedGuids keeps the list's own order, so the configuration call receives the
                // groups in their displayed sequence.
                List<Guid> orderedGuids = managementList.Select(
                    a_item =>
                    {
                        // Type is XPContactGroupManagementItem
                        return a_item.Group.Id;
                    }).ToList();

                // Each group id, and its ViewReference when that is not Guid.Empty, is mapped to
                // the item's IsVisible flag. Later items overwrite earlier ones. For example, item
                // A (visible, view V) followed by item B with Id V and not visible leaves cfg[V] =
                // false.
                Dictionary<Guid, bool> cfg = new Dictionary<Guid, bool>();
                foreach (XPContactGroupManagementItem item in managementList)
                {
                    cfg[item.Group.Id] = item.IsVisible;
                    if (item.Group.ViewReference != Guid.Empty)
                    {
                        cfg[item.Group.ViewReference] = item.IsVisible;
                    }
                }

                if (isTeamContext)
                {
                    return Parent.ContactList.SetTeamGroupConfigurationAsync(orderedGuids, cfg);
                }

                return Parent.ContactList.SetGroupConfigurationAsync(orderedGuids, cfg);
            }
            catch (Exception e)
            {
                // Any exception thrown while reading the data or starting the call is logged as a
                // warning and turned into a completed Task<bool> with false, so it does not reach
                // the caller.
                XPLog.Contacts.WARNING(e);
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Shows the multiselect command only for a non-empty list. Tuples without a contact are
        /// ignored, and tuples that already carry a group pass. A contact without a group must have
        /// exactly one group id, and that group must be in the cache; otherwise the whole selection
        /// is hidden. For example, a null group with two ClsGroupIds gives false.
        /// </summary>
        private bool ContactMultiselect_IsVisibleForContactList(List<Tuple<CLSGroup, XPContact>> a_xpContacts, IATCommandData a_atCommandData)
        {
            if (a_xpContacts == null)
            {
                throw new ArgumentNullException("a_xpContacts");
            }

            if (a_atCommandData == null)
            {
                throw new ArgumentNullException("a_atCommandData");
            }

            if (a_xpContacts.Count == 0)
            {
                return false;
            }

            foreach (Tuple<CLSGroup, XPContact> tuple in a_xpContacts)
            {
                if (tuple.Item2 != null)
                {
                    if (tuple.Item1 == null)
                    {
                        if (tuple.Item2.ClsGroupIds.Count != 1)
                        {
                            return false;
                        }
                        else if (Parent.ContactList.GetGroupFromCache(tuple.Item2.ClsGroupIds[0]) == null)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the input unchanged when it is empty or when its first tuple already has a
        /// group. Only index 0 decides whether the list counts as completed. Otherwise it builds a
        /// new list: tuples with null contacts are dropped, contacts with other than one group id
        /// are kept as they are, and the rest get their single group from the cache.
        /// </summary>
        private List<Tuple<CLSGroup, XPContact>> CompleteTupleForMultiselect(List<Tuple<CLSGroup, XPContact>> a_xpContacts, bool a_allowServerGroupContacts = true)
        {
            if (a_xpContacts == null)
            {
                throw new ArgumentNullException("a_xpContacts");
            }

            if (a_xpContacts.Count == 0)
            {
                return a_xpContacts;
            }

            if (a_xpContacts[0].Item1 != null)
            {
                return a_xpContacts;
            }

            List<Tuple<CLSGroup, XPContact>> xpContactlist = new List<Tuple<CLSGroup, XPContact>>();
            foreach (Tuple<CLSGroup, XPContact> tuple in a_xpContacts)
            {
                if (tuple.Item2 != null)
                {
                    if (tuple.Item2.ClsGroupIds.Count != 1)
                    {
                        // Not supported
                        xpContactlist.Add(tuple);
                    }
                    else
                    {
                        CLSGroup group = Parent.ContactList.GetGroupFromCache(tuple.Item2.ClsGroupIds[0]);
                        // When a_allowServerGroupContacts is false, a contact whose only group is
                        // a server group is left out of the result entirely rather than kept with
                        // a null group.
                        if (a_allowServerGroupContacts || (!group.IsServerGroup()))
                        {
                            Tuple<CLSGroup, XPContact> entry = new Tuple<CLSGroup, XPContact>(group, tuple.Item2);
                            xpContactlist.Add(entry);
                        }
                    }
                }
            }

            return xpContactlist;
        }

        /// <summary>
        /// Removes the selected contacts from their groups. Completion leaves out server-group
        /// contacts, and the filter then drops tuples whose group is null or server-side. Only
        /// tuples with a user group reach RemoveContactsFromGroupsAsync.
        /// </summary>
        private async Task ContactRemoveFromGroupMultiselect_Execute(List<Tuple<CLSGroup, XPContact>> a_xpContacts, IATCommandData a_atCommandData)
        {
            if (a_xpContacts == null)
            {
                throw new ArgumentNullException("a_xpContacts");
            }

            if (a_atCommandData == null)
            {
                throw new ArgumentNullException("a_atCommandData");
            }

            // This check runs before the try, so rejecting a second run does not clear the flag
            // set by the run already in progress.
            if (this.ContactListMultiselectCommandRunning)
            {
                throw new CLSException(ResX.Ids_ActionRunningObj);
            }

            try
            {
                ContactListMultiselectCommandRunning = true;

                try
                {
                    List<Tuple<CLSGroup, XPContact>> completed = CompleteTupleForMultiselect(a_xpContacts, false);

                    List<Tuple<CLSGroup, XPContact>> validContactGroupTuples = completed.Where(a_tuple => IsValidUserGroup(a_tuple.Item1)).ToList();

                    await Parent.ContactList.RemoveContactsFromGroupsAsync(validContactGroupTuples).ContinueWithThreadPool();
                }
                catch (ArgumentException)
                {
                    // An ArgumentException from completion or removal becomes a localized
                    // CLSException. The outer catch then logs whatever exception leaves the inner
                    // block and rethrows it, and finally clears the running flag.
                    throw new CLSException(ResX.Ids_CannotRemoveContactFromGroupMultiselectObj);
                }
            }
            catch (Exception e)
            {
                XPLog.ContactList.ERROR(e);
                throw;
            }
            finally
            {
                ContactListMultiselectCommandRunning = false;
            }
        }

        /// <summary>
        /// Sets the relationship type stored under "relationship" for every URI taken from the
        /// selection. An empty URI set throws a CLSException, which is logged and rethrown like any
        /// other failure. RelationshipMultiselectCommandRunning is shared with the set-default
        /// command, so each one blocks the other while it runs.
        /// </summary>
        private async Task ContactRelationshipSetMultiselect_Execute(List<Tuple<CLSGroup, XPContact>> a_xpContacts, IATCommandData a_atCommandData)
        {
            if (a_xpContacts == null)
            {
                throw new ArgumentNullException("a_xpContacts");
            }

            if (a_atCommandData == null)
            {
                throw new ArgumentNullException("a_atCommandData");
            }

            if (this.RelationshipMultiselectCommandRunning)
            {
                throw new CLSException(ResX.Ids_ActionRunningObj);
            }

            try
            {
                RelationshipMultiselectCommandRunning = true;

                ATUserRelationshipType relationship = ATUserRelationshipType.None;
                a_atCommandData.GetCommandData<ATUserRelationshipType>("relationship", out relationship);

                HashSet<ATUri> uris = GetUriForSetRelationshipFromContacts(a_xpContacts);
                if (uris.Count == 0)
                {
                    throw new CLSException(ResX.Ids_NoUserContactSelectedObj);
                }

                await Parent.ContactList.SetRelationshipMultipleAsync(uris, relationship).ContinueWithThreadPool();
            }
            catch (Exception e)
            {
                XPLog.ContactList.ERROR(e);
                throw;
            }
            finally
            {
                RelationshipMultiselectCommandRunning = false;
            }
        }

        /// <summary>
        /// Follows the same flow as the set command but asks the contact list to reset the URIs to
        /// the default relationship. It reads nothing from the command data and does not require
        /// it.
        /// </summary>
        private async Task ContactRelationshipSetDefaultMultiselect_Execute(List<Tuple<CLSGroup, XPContact>> a_xpContacts, IATCommandData a_atCommandData)
        {
            if (a_xpContacts == null)
            {
                throw new ArgumentNullException("a_xpContacts");
            }

            if (this.RelationshipMultiselectCommandRunning)
            {
                throw new CLSException(ResX.Ids_ActionRunningObj);
            }

            try
            {
                RelationshipMultiselectCommandRunning = true;

                HashSet<ATUri> uris = GetUriForSetRelationshipFromContacts(a_xpContacts);
                if (uris.Count == 0)
                {
                    throw new CLSException(ResX.Ids_NoUserContactSelectedObj);
                }

                await Parent.ContactList.SetDefaultRelationshipMultipleAsync(uris).ContinueWithThreadPool();
            }
            catch (Exception e)
            {
                XPLog.ContactList.ERROR(e);
                throw;
            }
            finally
            {
                RelationshipMultiselectCommandRunning = false;
            }
        }

        /// <summary>
        /// Turns the selection into URIs. It skips tuples without a contact, contacts with neither
        /// a user GUID nor an IM address, and the logged-in user. A contact with a user GUID is
        /// addressed by ATUri.FromUserGuid, and otherwise by its IMAddress. The HashSet merges URIs
        /// that ATUri's equality treats as equal, for example one contact selected in two groups.
        /// </summary>
        private HashSet<ATUri> GetUriForSetRelationshipFromContacts(List<Tuple<CLSGroup, XPContact>> a_xpContacts)
        {
            if (a_xpContacts == null)
            {
                throw new ArgumentNullException("a_xpContacts");
            }

            var myGuid = XPContactList.GetUserGuid(Parent.Self);

            HashSet<ATUri> uris = new HashSet<ATUri>();

            foreach (Tuple<CLSGroup, XPContact> tuple in a_xpContacts)
            {
                if (tuple.Item2 != null)
                {
                    var userGuid = XPContactList.GetUserGuid(tuple.Item2);
                    ATUri aduri = tuple.Item2.IMAddress;
                    if ((userGuid.IsEmptyGuid) && (aduri == null))
                    {
                        continue;
                    }

                    // The logged-in user is excluded only by comparing user GUIDs. A contact known
                    // only by its IM address is not checked against Parent.Self.
                    if (userGuid.IsEmptyGuid == false && myGuid == userGuid)
                    {
                        continue;
                    }

                    ATUri uri;
                    if (!userGuid.IsEmptyGuid)
                    {
                        uri = ATUri.FromUserGuid(userGuid);
                    }
                    else
                    {
                        uri = aduri;
                    }

                    uris.Add(uri);
                }
            }

            return uris;
        }

        /// <summary>
        /// Gives the command text. For the relationship None it reads "default_cmd_text" from the
        /// toolbar data; for any other value it looks up the text in m_relationshipCmdText.
        /// Whatever the lookup leaves in cmdtext is returned.
        /// </summary>
        private object ContactRelationshipSetMultiselect_CmdText(List<Tuple<CLSGroup, XPContact>> a_xpContacts, IATCommandData a_atCommandData)
        {
            if (a_atCommandData == null)
            {
                throw new ArgumentNullException("a_atCommandData");
            }

            ATUserRelationshipType relationship = ATUserRelationshipType.None;
            a_atCommandData.GetCommandData<ATUserRelationshipType>("relationship", out relationship);

            XPRelationshipData cmdtext = null;

            if (relationship == ATUserRelationshipType.None)
            {
                a_atCommandData.GetToolbarData<XPRelationshipData>("default_cmd_text", out cmdtext, false);
            }
            else
            {
                m_relationshipCmdText.TryGetValue(relationship, out cmdtext);
            }

            return cmdtext;
        }

        /// <summary>
        /// Returns an empty tooltip for None. For other types the out value of the
        /// m_relationshipTooltipText lookup replaces the empty default even when the lookup fails,
        /// so a missing key does not give string.Empty.
        /// </summary>
        private object ContactRelationshipSetMultiselect_TooltipText(List<Tuple<CLSGroup, XPContact>> a_xpContacts, IATCommandData a_atCommandData)
        {
            if (a_atCommandData == null)
            {
                throw new ArgumentNullException("a_atCommandData");
            }

            ATUserRelationshipType relationship = ATUserRelationshipType.None;
            a_atCommandData.GetCommandData<ATUserRelationshipType>("relationship", out relationship);

            string tooltip = string.Empty;

            if (relationship == ATUserRelationshipType.None)
            {
                return tooltip;
            }

            m_relationshipTooltipText.TryGetValue(relationship, out tooltip);

            return tooltip;
        }

        /// <summary>
        /// Adds one toolbar entry per merged group. The default and favourites groups show their
        /// localized names and their own icons; all other groups show group.Name with the
        /// server-group icon. The lambda stores group_guid, group_name and command, which the
        /// CmdText, TooltipText and Execute handlers read back.
        /// </summary>
        private void ContactAddExistingToGroupMultiselect_AddCommand(List<Tuple<CLSGroup, XPContact>> a_xpContacts, IXPCommandToolbar a_toolbar)
        {
            if (a_xpContacts == null)
            {
                throw new ArgumentNullException("a_xpContacts");
            }

            if (a_toolbar == null)
            {
                throw new ArgumentNullException("a_toolbar");
            }

            var addToGroupGroups = this.Parent.ContactList.GetAllMergedGroups();

            foreach (CLSGroup group in addToGroupGroups)
            {
                string sName = group.Name;
                ATCommandId iconId = ATCommandId.ServerGroup;

                if (group.Features.HasFlag(CLSGroup.Feature.IsDefault))
                {
                    sName = ResX.Ids_GroupName_Default;
                    iconId = ATCommandId.GroupDefault;
                }
                else if (group.Features.HasFlag(CLSGroup.Feature.IsFavourites))
                {
                    sName = ResX.Ids_GroupName_Favourites;
                    iconId = ATCommandId.GroupFavorites;
                }

                // group and sName are declared inside the loop body, so each entry's lambda
                // captures the values of its own iteration.
                a_toolbar.AddCommand(m_cmdContactAddExistingToGroupMultiselect,
                                     a_xpContacts,
                                     null,
                                     (a_contact, a_container) =>
                                     {
                                         a_container.SetValue("group_guid", group.Id);
                                         a_container.SetValue("group_name", sName);
                                         a_container.SetValue("command", ATCommandId.ContactAddExistingToGroupMultiselect);
                                     },
                                     iconId);
            }
        }

        /// <summary>
        /// Builds entries the same way as the add variant but uses the move icons and stores
        /// ContactMoveExistingToGroupMultiselect under "command". The entries are registered with
        /// m_cmdContactAddExistingToGroupMultiselect, whose Execute handler branches on that stored
        /// id.
        /// </summary>
        private void ContactMoveExistingToGroupMultiselect_AddCommand(List<Tuple<CLSGroup, XPContact>> a_xpContacts, IXPCommandToolbar a_toolbar)
        {
            if (a_xpContacts == null)
            {
                throw new ArgumentNullException("a_xpContacts");
            }

            if (a_toolbar == null)
            {
                throw new ArgumentNullException("a_toolbar");
            }

            var addToGroupGroups = this.Parent.ContactList.GetAllMergedGroups();

            foreach (CLSGroup group in addToGroupGroups)
            {
                string sName = group.Name;
                ATCommandId iconId = ATCommandId.MoveToServerGroup;

                if (group.Features.HasFlag(CLSGroup.Feature.IsDefault))
                {
                    sName = ResX.Ids_GroupName_Default;
                    iconId = ATCommandId.MoveToGroupDefault;
                }
                else if (group.Features.HasFlag(CLSGroup.Feature.IsFavourites))
                {
                    sName = ResX.Ids_GroupName_Favourites;
                    iconId = ATCommandId.MoveToGroupFavorites;
                }

                a_toolbar.AddCommand(m_cmdContactAddExistingToGroupMultiselect,
                                     a_xpContacts,
                                     null,
                                     (a_contact, a_container) =>
                                     {
                                         a_container.SetValue("group_guid", group.Id);
                                         a_container.SetValue("group_name", sName);
                                         a_container.SetValue("command", ATCommandId.ContactMoveExistingToGroupMultiselect);
                                     },
                                     iconId);
            }
        }

        /// <summary>
        /// The entry's text is the group name stored under "group_name" when the entry was added.
        /// </summary>
        private object ContactAddExistingToGroupMultiselect_CmdText(List<Tuple<CLSGroup, XPContact>> a_xpContacts, IATCommandData a_atCommandData)
        {
            if (a_atCommandData == null)
            {
                throw new ArgumentNullException("a_atCommandData");
            }

            string str = string.Empty;
            a_atCommandData.GetCommandData<string>("group_name", out str);

            return str;
        }

        /// <summary>
        /// Chooses the add or move tooltip from the stored "command" id. Any other id falls back to
        /// the add tooltip.
        /// </summary>
        private object ContactAddExistingToGroupMultiselect_TooltipText(List<Tuple<CLSGroup, XPContact>> a_xpContacts, IATCommandData a_atCommandData)
        {
            if (a_atCommandData == null)
            {
                throw new ArgumentNullException("a_atCommandData");
            }

            ATCommandId command;
            a_atCommandData.GetCommandData<ATCommandId>("command", out command);

            if (command == ATCommandId.ContactAddExistingToGroupMultiselect)
            {
                return ResX.Ids_ContactList_AddToGroupDropDownMultiselectTooltipText;
            }
            else if (command == ATCommandId.ContactMoveExistingToGroupMultiselect)
            {
                return ResX.Ids_ContactList_MoveToGroupDropDownMultiselectTooltipText;
            }

            return ResX.Ids_ContactList_AddToGroupDropDownMultiselectTooltipText;
        }

        /// <summary>
        /// Adds or moves the selected contacts to the group stored under "group_guid", branching on
        /// the stored "command" id. Any other id throws ArgumentOutOfRangeException, which is
        /// logged and rethrown.
        /// </summary>
        private Task ContactAddExistingToGroupMultiselect_Execute(List<Tuple<CLSGroup, XPContact>> a_xpContacts, IATCommandData a_atCommandData)
        {
            if (a_xpContacts == null)
            {
                throw new ArgumentNullException("a_xpContacts");
            }

            if (a_atCommandData == null)
            {
                throw new ArgumentNullException("a_atCommandData");
            }

            if (this.ContactListMultiselectCommandRunning)
            {
                throw new CLSException(ResX.Ids_ActionRunningObj);
            }

            try
            {
                ContactListMultiselectCommandRunning = true;

                Guid groupGuid = Guid.Empty;
                a_atCommandData.GetCommandData<Guid>("group_guid", out groupGuid);

                ATCommandId command;
                a_atCommandData.GetCommandData<ATCommandId>("command", out command);

                if (command == ATCommandId.ContactAddExistingToGroupMultiselect)
                {
                    // Adding uses only the contacts. Except removes null contacts and, because it
                    // is a set operation, also removes duplicate contacts. The source groups are
                    // ignored.
                    return Parent.ContactList.AddContactsAsync(a_xpContacts.Select(t => t.Item2).Except(new List<XPContact>() { null }).ToList(), groupGuid);

                }
                if (command == ATCommandId.ContactMoveExistingToGroupMultiselect)
                {
                    // Moving needs each contact's source group, so the tuples are completed first,
                    // keeping contacts in server groups.
                    List<Tuple<CLSGroup, XPContact>> completed = CompleteTupleForMultiselect(a_xpContacts, true);

                    return Parent.ContactList.MoveContactsToGroupAsync(completed, groupGuid);
                }

                throw new ArgumentOutOfRangeException();
            }
            catch (Exception e)
            {
                XPLog.ContactList.ERROR(e);
                throw;
            }
            finally
            {
                ContactListMultiselectCommandRunning = false;
            }
        }
        #endregion DERIVED CLASS INTERFACE

        /// <summary>
        /// Returns the command ids registered in m_allCommandIds for the context type. A type with
        /// no entry gets an empty array instead of a failed lookup.
        /// </summary>
        public IReadOnlyList<ATCommandId> GetSupportedCommands(Type a_contextType)
        {
            ATCommandId[] commands;
            if (!m_allCommandIds.TryGetValue(a_contextType, out commands))
            {
                return new ATCommandId[0];
            }
            return commands;
        }
    }
}
