/*
 * Supplies the enabling, checking, visibility, text, tooltip and execution handlers for the
 * contact list's group commands (add to, move to and remove from a group) and its relationship
 * commands, plus a helper that builds a command toolbar. The AddCommand methods fill each toolbar
 * entry's container with values such as "group_guid", "group_name", "group_ids", "command" and
 * "selected_contact_tuple", and the other handlers read those values back through GetCommandData.
 * Add and move entries register the same command object and differ only in the "command" value,
 * which both the tooltip and the execute handler branch on. The relationship handlers combine the
 * per-entry "relationship" value with toolbar-wide data such as "own_relationship",
 * "disabled_relationships", "default_cmd_text" and "default_relationships". The source group for
 * move and remove comes from the "selected_contact_tuple" that the root toolbar must already hold
 * when the AddCommand methods run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.VDir.Contacts;
using ContactList = CALBEREL.Atlas.ContactList;
using VDir = CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.XPhone.Model
{
    public partial class XPContactListCommandProvider
        : IXPCommandProvider<ContactList.CLSGroup>,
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
        #region Commands
        #region Execute
        /// <summary>
        /// Only the target group from "group_guid" decides the result; the selected tuples are not
        /// inspected, so even an empty selection can execute when the target is a valid user group.
        /// </summary>
        private bool ContactAddExistingToGroupMultiselect_CanExecute(List<Tuple<CLSGroup, XPContact>> a_tuples, IATCommandData a_data)
        {
            Guid group_guid;
            a_data.GetCommandData("group_guid", out group_guid);
            return IsValidUserGroup(group_guid);
        }

        /// <summary>
        /// Enumerable.All returns true for an empty list, so an empty selection is enabled;
        /// otherwise every tuple's source group (Item1) must pass IsValidUserGroup.
        /// </summary>
        private bool ContactRemoveFromGroupMultiselect_CanExecute(List<Tuple<CLSGroup, XPContact>> a_tuples, IATCommandData a_data)
        {
            return a_tuples.All(a_tuple => IsValidUserGroup(a_tuple.Item1));
        }

        /// <summary>
        /// Same rule as the multiselect remove: each selected tuple's source group must be a valid
        /// user group, and an empty list passes.
        /// </summary>
        private bool ContactMoveToGroupMultiselect_CanExecute(List<Tuple<CLSGroup, XPContact>> a_tuples, IATCommandData a_data)
        {
            return a_tuples.All(a_tuple => IsValidUserGroup(a_tuple.Item1));
        }

        /// <summary>
        /// Picks one of two resource texts: shared server groups and groups with Entra
        /// synchronization get the second text, all other groups the first; a null group yields an
        /// empty string.
        /// </summary>
        private string GetContactGroupAddNewContactToolTip(CLSGroup a_group)
        {
            if (a_group == null)
            {
                return String.Empty;
            }

            if (a_group.Features.HasFlag(ContactList.CLSGroup.Feature.IsSharedServerGroup) ||
                a_group.Features.HasFlag(ContactList.CLSGroup.Feature.EntraSynchronization))
            {
                return ResX.Ids_ContactList_GroupAddNewContactTooltipText2;
            }

            return ResX.Ids_ContactList_GroupAddNewContactTooltipText;
        }

        #endregion

        #region Single-Commands
        /// <summary>
        /// Returns null when no command manager exists, so callers must cope with a missing
        /// toolbar. Up to two key/value pairs are seeded into ToolbarData, and each pair is skipped
        /// if its key or its value is null.
        /// </summary>
        private XPCommandToolbar GetCommandToolbar<T>(T a_t, XPCommandToolbarId a_toolbarId,
            string a_key = null, object a_value = null, string a_key2 = null, object a_value2 = null) where T : class
        {
            var commandManager = this.Parent.Root.Main.CommandManager;
            if (commandManager == null)
            {
                XPLog.ContactList.WARNING("NULL CommandManager (Toolbar ID: {0})", new object[] { a_toolbarId });
                return null;
            }

            // SynchronizationContext.Current is taken from the calling thread and is null on a
            // thread that has none.
            var toolbar = commandManager.CreateCommandToolbar<T>(a_toolbarId, null, null, null, null, System.Threading.SynchronizationContext.Current);

            // The seeding happens before GetCommands, so the values are already present in
            // ToolbarData when the commands for a_t are gathered.
            if (a_key != null && a_value != null)
            {
                toolbar.ToolbarData.SetValue(a_key, a_value);
            }
            if (a_key2 != null && a_value2 != null)
            {
                toolbar.ToolbarData.SetValue(a_key2, a_value2);
            }

            toolbar.GetCommands(a_t, false);
            return toolbar;
        }
        #endregion

        #region AddToGroupCommand
        // ==========================================================================================
        // Add to Group Command (Contact)

        private bool ContactAddExistingToGroup_CanExecute(XPContact a_xpContact, IATCommandData a_atCommandData)
        {
            // Disabled when the contact's ClsGroupIds already contain the target group, when the
            // target is in "group_ids" (the directory groups collected in
            // ContactAddExistingToGroup_AddCommand), or when the target is not a valid user group.
            // Example: ClsGroupIds {A} and target A gives false; target B with "group_ids" {B}
            // also gives false.
            if (a_xpContact == null)
                throw new ArgumentNullException("a_xpContact");

            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            Guid group_guid;
            a_atCommandData.GetCommandData("group_guid", out group_guid);

            var result = !a_xpContact.ClsGroupIds.Contains(group_guid);

            // The extra checks run only while the result is still true, because the first failing
            // check already decides it.
            if (result)
            {
                IReadOnlyList<Guid> cls_group_ids = null;
                a_atCommandData.GetCommandData("group_ids", out cls_group_ids);
                // A null "group_ids" is treated as "no extra groups"; move entries never set this
                // key.
                if (cls_group_ids != null && cls_group_ids.Contains(group_guid))
                {
                    result = false;
                }

                if (!IsValidUserGroup(group_guid))
                {
                    result = false;
                }
            }
            return result;
        }

        private bool ContactAddExistingToGroup_IsChecked(XPContact a_xpContact, IATCommandData a_atCommandData)
        {
            // Checked when the contact belongs to the target group directly, to the group that the
            // target's ViewReference points at, or to a group listed in "group_ids". Group
            // validity plays no part here, unlike in the matching CanExecute.
            if (a_xpContact == null)
                throw new ArgumentNullException("a_xpContact");

            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            Guid group_guid;
            a_atCommandData.GetCommandData("group_guid", out group_guid);

            var result = a_xpContact.ClsGroupIds.Contains(group_guid);

            if (!result)
            {
                // The cached group is needed only to follow ViewReference; a group missing from
                // the cache or with an empty ViewReference adds no match.
                var l_grp = Parent.ContactList.GetGroupFromCache(group_guid);
                if ((l_grp != null) && (l_grp.ViewReference != Guid.Empty))
                {
                    result = a_xpContact.ClsGroupIds.Contains(l_grp.ViewReference);
                }
            }

            if (!result)
            {
                IReadOnlyList<Guid> cls_group_ids = null;
                a_atCommandData.GetCommandData("group_ids", out cls_group_ids);
                if (cls_group_ids != null && cls_group_ids.Contains(group_guid))
                {
                    result = true;
                }
            }
            return result;
        }

        private bool ContactAddExistingToGroup_IsVisible(XPContact a_xpContact, IATCommandData a_atCommandData)
        {
            // After the argument checks the entry is always visible; enabling is left to
            // ContactAddExistingToGroup_CanExecute.
            if (a_xpContact == null)
                throw new ArgumentNullException("a_xpContact");

            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            return true;
        }

        private object ContactAddExistingToGroup_CmdText(XPContact a_xpContact, IATCommandData a_atCommandData)
        {
            // Returns the display name stored as "group_name" by the AddCommand methods, where the
            // default and favourites groups already carry their resource names instead of the raw
            // group names.
            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            var group_name = String.Empty;
            a_atCommandData.GetCommandData("group_name", out group_name);
            return group_name;
        }

        private object ContactAddExistingToGroup_TooltipText(XPContact a_xpContact, IATCommandData a_atCommandData)
        {
            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            ATCommandId cmdid;
            a_atCommandData.GetCommandData("command", out cmdid);

            // Any "command" value other than add or move falls back to the add tooltip.
            if (cmdid == ATCommandId.ContactAddExistingToGroup)
            {
                return ResX.Ids_ContactList_AddToGroupDropDownTooltipText;
            }

            if (cmdid == ATCommandId.ContactMoveExistingToGroup)
            {
                return ResX.Ids_ContactList_MoveToGroupDropDownTooltipText;
            }

            return ResX.Ids_ContactList_AddToGroupDropDownTooltipText;
        }


        private Task ContactAddExistingToGroup_Execute(XPContact a_xpContact, IATCommandData a_atCommandData)
        {
            // Add and move entries share this handler, and the "command" value decides which
            // contact list call runs. The exceptions below are thrown directly by this method
            // rather than returned as a faulted Task.
            if (a_xpContact == null)
                throw new ArgumentNullException("a_xpContact");

            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            Guid group_guid;
            a_atCommandData.GetCommandData("group_guid", out group_guid);

            ATCommandId cmdid;
            a_atCommandData.GetCommandData("command", out cmdid);

            if (cmdid == ATCommandId.ContactAddExistingToGroup)
            {
                return Parent.ContactList.AddContactAsync(a_xpContact, group_guid);
            }

            if (cmdid == ATCommandId.ContactMoveExistingToGroup)
            {
                // A move needs the source group from the selected contact tuple; an empty result
                // means no source group is known, and the move is refused with a CLSException.
                var srcGroupID = GetGroupFromSelectedTuple(a_atCommandData);
                if (srcGroupID != Guid.Empty)
                {
                    return Parent.ContactList.MoveContactToGroupAsync(a_xpContact, srcGroupID, group_guid);
                }
                throw new ContactList.CLSException(ResX.Ids_CannotMoveContactObj);
            }
            // Reached only for a "command" value that is neither add nor move.
            throw new ArgumentOutOfRangeException();
        }


        private void ContactAddExistingToGroup_AddCommand(XPContact a_xpContact, IXPCommandToolbar a_toolbar)
        {
            // Adds one add-to-group entry for each merged group of the contact list. Default and
            // favourites groups get resource names and their own command ids, and all other groups
            // share the ...Other id.
            if (a_xpContact == null)
                throw new ArgumentNullException("a_xpContact");

            if (a_toolbar == null)
                throw new ArgumentNullException("a_toolbar");

            Tuple<ContactList.CLSGroup, XPContact> tupleSourceGroup = null;
            // The selected tuple is read once from the root toolbar and captured by every entry's
            // lambda, so all entries carry the same source selection.
            a_toolbar.RootToolbar.ToolbarData.GetValue("selected_contact_tuple", out tupleSourceGroup);

            var l_GroupIDs = a_xpContact.ClsGroupIds;
            // Filled only for contacts whose BaseContact comes from an adapter other than
            // CLSAdapter; it then holds the groups looked up by the contact's distinguished name.
            IReadOnlyList<Guid> l_uvrGroupIds = null;
            try
            {
                if ((a_xpContact.BaseContact != null) && (a_xpContact.BaseContact.AdapterRef.Id != CLSAdapter.Instance.Id))
                    l_uvrGroupIds = Parent.ContactList.GetGroupsOfContact(a_xpContact.BaseContact.DistinguishedName.GetValueOrDefault(""));
            }
            catch { }

            foreach (var l_grp in Parent.ContactList.GetAllMergedGroups())
            {
                // These per-iteration locals are captured by the lambda, so each entry's container
                // gets its own group's id and name.
                var l_cref_group = l_grp;
                var l_strName = l_grp.Name;
                ATCommandId l_cmdId = ATCommandId.ContactAddExistingToGroupOther;
                if (l_cref_group.Features.HasFlag(ContactList.CLSGroup.Feature.IsDefault))
                {
                    l_strName = ResX.Ids_GroupName_Default;  // rename default group
                    l_cmdId = ATCommandId.ContactAddExistingToGroupDefault;
                }
                else if (l_cref_group.Features.HasFlag(ContactList.CLSGroup.Feature.IsFavourites))
                {
                    l_strName = ResX.Ids_GroupName_Favourites;
                    l_cmdId = ATCommandId.ContactAddExistingToGroupFavourites;
                }

                // The lambda fills the entry's command data container, which the handlers above
                // read back by the same keys. l_cmdId, passed last, is what tells the default,
                // favourites and other entries apart.
                a_toolbar.AddCommand(m_cmdContactAddExistingToGroup, a_xpContact, null,
                    (a_contact, a_container) =>
                    {
                        a_container.SetValue("selected_contact_tuple", tupleSourceGroup);

                        a_container.SetValue("group_guid", l_cref_group.Id);

                        a_container.SetValue("group_name", l_strName);

                        a_container.SetValue("group_ids", l_uvrGroupIds);

                        a_container.SetValue("command", ATCommandId.ContactAddExistingToGroup);
                    },
                    l_cmdId);
            }
        }


        private void ContactMoveExistingToGroup_AddCommand(XPContact a_xpContact, IXPCommandToolbar a_toolbar)
        {
            // Builds the move-to-group entries the same way as the add entries, on the same
            // command object, but with "command" set to move and without "group_ids". So for move
            // entries CanExecute checks only direct membership and group validity, and Execute
            // takes the move branch.
            if (a_xpContact == null)
                throw new ArgumentNullException("a_xpContact");

            if (a_toolbar == null)
                throw new ArgumentNullException("a_toolbar");

            Tuple<ContactList.CLSGroup, XPContact> tupleSourceGroup = null;
            a_toolbar.RootToolbar.ToolbarData.GetValue("selected_contact_tuple", out tupleSourceGroup);

            foreach (var l_grp in Parent.ContactList.GetAllMergedGroups())
            {
                var l_cref_group = l_grp;
                var l_strName = l_grp.Name;
                ATCommandId l_cmdId = ATCommandId.ContactMoveExistingToGroupOther;
                if (l_cref_group.Features.HasFlag(ContactList.CLSGroup.Feature.IsDefault))
                {
                    l_strName = ResX.Ids_GroupName_Default;  // rename default group
                    l_cmdId = ATCommandId.ContactMoveExistingToGroupDefault;
                }
                else if (l_cref_group.Features.HasFlag(ContactList.CLSGroup.Feature.IsFavourites))
                {
                    l_strName = ResX.Ids_GroupName_Favourites;
                    l_cmdId = ATCommandId.ContactMoveExistingToGroupFavourites;
                }

                a_toolbar.AddCommand(m_cmdContactAddExistingToGroup, a_xpContact, null,
                    (a_contact, a_container) =>
                    {
                        a_container.SetValue("selected_contact_tuple", tupleSourceGroup);

                        a_container.SetValue("group_guid", l_cref_group.Id);

                        a_container.SetValue("group_name", l_strName);

                        a_container.SetValue("command", ATCommandId.ContactMoveExistingToGroup);
                    },
                    l_cmdId);
            }
        }

        private bool ContactAddToGroupDropDown_CanExecute(XPContact a_xpContact, IATCommandData a_atCommandData)
        {
            // The add-to-group dropdown itself is always enabled and visible after the argument
            // checks; its individual entries decide their own state.
            if (a_xpContact == null)
                throw new ArgumentNullException("a_xpContact");

            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            return true;
        }

        private bool ContactAddToGroupDropDown_IsVisible(XPContact a_xpContact, IATCommandData a_atCommandData)
        {
            if (a_xpContact == null)
                throw new ArgumentNullException("a_xpContact");

            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            return true;
        }

        #endregion
        #region MoveToGroupCommand
        // ==========================================================================================
        // Move to Group Command (Contact)

        private bool ContactMoveToGroupDropDown_CanExecute(XPContact a_contact, IATCommandData a_atCommandData)
        {
            // Enabled only when the source group from the selected tuple is a valid user group and
            // not empty, and the contact belongs to at least one group.
            if (a_contact == null)
                throw new ArgumentNullException("a_contact");

            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            // has group ?
            var group_guid = GetGroupFromSelectedTuple(a_atCommandData);
            // IsValidUserGroup is called before the empty check, so it also receives Guid.Empty
            // when no tuple is selected.
            if (!IsValidUserGroup(group_guid))
            {
                return false;
            }

            return ((a_contact.ClsGroupIds.Any()) && (group_guid != Guid.Empty));
        }


        private bool ContactMoveToGroupDropDown_IsVisible(XPContact a_contact, IATCommandData a_atCommandData)
        {
            // Visibility skips the validity check, so a contact in some group with a selected
            // source group that is not a valid user group shows the dropdown disabled.
            if (a_contact == null)
                throw new ArgumentNullException("a_contact");

            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            return (a_contact.ClsGroupIds.Any()) && (GetGroupFromSelectedTuple(a_atCommandData) != Guid.Empty);
        }
        #endregion

        #region RemoveFromGroupCommand

        // ==========================================================================================
        // Remove from Group Command (Contact)

        private bool ContactRemoveFromGroup_CanExecute(XPContact a_contact, IATCommandData a_atCommandData)
        {
            // Enabled only when a non-empty source group comes from the selected tuple and that
            // group is a valid user group.
            if (a_contact == null)
                throw new ArgumentNullException("a_contact");

            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            // has group ?
            Guid group_guid = GetGroupFromSelectedTuple(a_atCommandData);
            bool result = (group_guid != Guid.Empty);

            if (!IsValidUserGroup(group_guid))
            {
                result = false;
            }

            return result;
        }


        private bool ContactRemoveFromGroup_IsVisible(XPContact a_contact, IATCommandData a_atCommandData)
        {
            if (a_contact == null)
                throw new ArgumentNullException("a_contact");

            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            // Contacts without a ClsId never show the remove entry, whatever the selection.
            if (a_contact.ClsId == Guid.Empty)
            {
                return false;
            }

            // has group ?
            return (GetGroupFromSelectedTuple(a_atCommandData) != Guid.Empty);
        }


        private Task ContactRemoveFromGroup_Execute(XPContact a_contact, IATCommandData a_atCommandData)
        {
            // Passes the selected tuple as is (null when the key is absent) to
            // RemoveContactFromGroupAsync.
            if (a_contact == null)
                throw new ArgumentNullException("a_contact");

            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            Tuple<ContactList.CLSGroup, XPContact> tupleSourceGroup = null;
            a_atCommandData.GetCommandData("selected_contact_tuple", out tupleSourceGroup);

            // Only an ArgumentException thrown while the call is started is turned into a
            // CLSException with the resource message; the returned Task is handed back without
            // awaiting, so failures inside it pass through unchanged.
            try
            {
                return Parent.ContactList.RemoveContactFromGroupAsync(tupleSourceGroup);
            }
            catch (ArgumentException l_exc)
            {
                throw new ContactList.CLSException(ResX.Ids_CannotRemoveContactFromGroupObj);
            }
        }


        private void ContactRemoveFromGroup_AddCommand(XPContact a_xpContact, IXPCommandToolbar a_toolbar)
        {
            // Adds a single remove entry in PostDialog mode and copies the root toolbar's selected
            // tuple into its container for the execute handler.
            if (a_xpContact == null)
                throw new ArgumentNullException("a_xpContact");

            if (a_toolbar == null)
                throw new ArgumentNullException("a_toolbar");

            Tuple<ContactList.CLSGroup, XPContact> tupleSourceGroup = null;
            a_toolbar.RootToolbar.ToolbarData.GetValue("selected_contact_tuple", out tupleSourceGroup);

            a_toolbar.AddCommand(m_cmdContactRemoveFromGroup, a_xpContact, ATCommandMode.PostDialog,
                (a_contact, a_container) =>
                {
                    a_container.SetValue("selected_contact_tuple", tupleSourceGroup);
                });
        }
        #endregion


        // ==========================================================================================
        #region ClsGroup.ContextmenuCommand

        private Task ContactGroupAddNewContact_Execute(CLSGroup a_clsGroup, IATCommandData a_atCommandData)
        {
            // Adds the contact given as "contact" in the command data to the group the context
            // menu belongs to; the contact is passed on as read, without a null check.
            if (a_clsGroup == null)
                throw new ArgumentNullException("a_clsGroup");

            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            XPContact contact = null;
            a_atCommandData.GetCommandData("contact", out contact);

            return Parent.ContactList.AddContactAsync(contact, a_clsGroup.Id);
        }
        #endregion        // ==========================================================================================
        #region ContactRelationship
        private bool ContactRelationshipSet_CanExecute(XPContact a_xpContact, IATCommandData a_atCommandData)
        {
            // An entry is disabled when its relationship appears in the toolbar's
            // "disabled_relationships" set; a null set disables nothing. Entries with relationship
            // None are never enabled.
            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            ATUserRelationshipType l_relationship = ATUserRelationshipType.None;
            a_atCommandData.GetCommandData("relationship", out l_relationship);

            HashSet<ATUserRelationshipType> l_relationshipTypes;
            a_atCommandData.GetToolbarData("disabled_relationships", out l_relationshipTypes);

            if (l_relationshipTypes != null)
            {
                if (l_relationshipTypes.Contains(l_relationship))
                    return false;
            }

            return (l_relationship != ATUserRelationshipType.None);
        }

        private Task ContactRelationshipSet_Execute(XPContact a_contact, IATCommandData a_atCommandData)
        {
            // Outside the federation contact request dialog, setting a blocking relationship on a
            // contact that is on the info-when-available alert list is refused with a user-facing
            // XPException.
            if (a_contact == null)
                throw new ArgumentNullException("a_contact");

            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            ATUserRelationshipType l_relationship = ATUserRelationshipType.None;
            a_atCommandData.GetCommandData("relationship", out l_relationship);

            if (!IsFederationDialogSourceOfCommand(a_atCommandData) &&
                IsBlockedRelationshipAndInfoWhenAvailable(a_contact, a_atCommandData))
            {
                throw new XPException(ResX.Ids_Relationship_InfoWhenAvailableCanNotBlock, XPException.UXFeatureFlags.IsError | XPException.UXFeatureFlags.IsUserFail);
            }

            // The target URI prefers the user GUID and falls back to the IM address. Example: an
            // empty GUID with an IM address uses the IM address, and a non-empty GUID wins even
            // when an IM address exists.
            ATGuid l_userGuid = XPContactList.GetUserGuid(a_contact);
            ATUri l_imAddress = a_contact.IMAddress;

            // empty guid + no XMPP Address -> goto "Unknown User"
            if (l_userGuid.IsEmptyGuid && l_imAddress == null)
            {
                XPLog.ContactList.TRACE("ContactId and XMPP-Address are empty -> cannot set relationship");
                return Parent.ContactList.SetRelationshipAsync(ATUri.FromUserGuid(l_userGuid), l_relationship);
            }
            else
            {
                ATUri l_userUri = !l_userGuid.IsEmptyGuid
                    ? ATUri.FromUserGuid(l_userGuid)
                    : l_imAddress;

                return Parent.ContactList.SetRelationshipAsync(l_userUri, l_relationship);
            }
        }

        private bool IsFederationDialogSourceOfCommand(IATCommandData a_atCommandData)
        {
            // Only a present "execution-source-name" equal to "FederationContactRequestDialog"
            // counts; null data, a missing key or any other name gives false.
            if (a_atCommandData == null)
                return false;

            string l_executionSourceName;
            if (a_atCommandData.GetCommandData("execution-source-name", out l_executionSourceName) &&
                l_executionSourceName == "FederationContactRequestDialog")
            {
                return true;
            }

            return false;
        }

        private object ContactRelationshipSet_CmdText(XPContact a_contact, IATCommandData a_atCommandData)
        {
            // Entries with relationship None show the toolbar's "default_cmd_text"; all others
            // look up m_relationshipCmdText, and a relationship missing from that map yields null.
            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            ATUserRelationshipType l_relationship = ATUserRelationshipType.None;
            a_atCommandData.GetCommandData("relationship", out l_relationship);

            XPRelationshipData l_text = null;
            if (l_relationship == ATUserRelationshipType.None)
            {
                a_atCommandData.GetToolbarData("default_cmd_text", out l_text);
            }
            else
            {
                m_relationshipCmdText.TryGetValue(l_relationship, out l_text);
            }
            return l_text;
        }

        private object ContactRelationshipSet_TooltipText(XPContact a_contact, IATCommandData a_atCommandData)
        {
            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            ATUserRelationshipType l_relationship = ATUserRelationshipType.None;
            a_atCommandData.GetCommandData("relationship", out l_relationship);

            // The empty string is returned only for None; for other relationships TryGetValue
            // overwrites l_text, so a relationship missing from m_relationshipTooltipText yields
            // null.
            string l_text = String.Empty;
            if (l_relationship == ATUserRelationshipType.None)
            {
                return l_text;
            }

            m_relationshipTooltipText.TryGetValue(l_relationship, out l_text);
            return l_text;
        }

        private bool ContactRelationshipSet_IsChecked(XPContact a_xpContact, IATCommandData a_atCommandData)
        {
            // An entry is checked when the toolbar's "own_relationship" equals the entry's
            // relationship; a None entry is never checked, even when the own relationship is also
            // None.
            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            ATUserRelationshipType l_ownRelationship = ATUserRelationshipType.None;
            a_atCommandData.GetToolbarData("own_relationship", out l_ownRelationship);

            ATUserRelationshipType l_relationship = ATUserRelationshipType.None;
            a_atCommandData.GetCommandData("relationship", out l_relationship);

            if (l_relationship == ATUserRelationshipType.None)
            {
                return false;
            }

            if (l_ownRelationship == l_relationship)
            {
                return true;
            }

            return false;
        }

        private object ContactRelationshipSetDefault_CmdText(XPContact a_contact, IATCommandData a_atCommandData)
        {
            // The default entry always shows the toolbar's "default_cmd_text", whatever
            // relationship the entry carries.
            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            XPRelationshipData l_text = null;
            a_atCommandData.GetToolbarData("default_cmd_text", out l_text);
            return l_text;
        }

        private bool ContactRelationshipSetDefault_IsChecked(XPContact a_xpContact, IATCommandData a_atCommandData)
        {
            // The default entry is checked exactly when the toolbar's "own_relationship" is None,
            // so it and the specific entries are never checked at the same time.
            if (a_atCommandData == null)
                throw new ArgumentNullException("a_atCommandData");

            ATUserRelationshipType l_ownRelationship = ATUserRelationshipType.None;
            a_atCommandData.GetToolbarData("own_relationship", out l_ownRelationship);

            if (l_ownRelationship == ATUserRelationshipType.None)
            {
                return true;
            }
            return false;
        }

        private Task ContactRelationshipSetDefault_Execute(XPContact a_contact, IATCommandData a_atCommandData)
        {
            // Only the contact is null-checked; null command data makes both helper checks return
            // false, so the call proceeds.
            if (a_contact == null)
                throw new ArgumentNullException("a_contact");

            // Uses the same blocking guard and the same URI choice as
            // ContactRelationshipSet_Execute, but resets the relationship to the default instead
            // of setting a given one.
            if (!IsFederationDialogSourceOfCommand(a_atCommandData) &&
                IsBlockedRelationshipAndInfoWhenAvailable(a_contact, a_atCommandData))
            {
                throw new XPException(ResX.Ids_Relationship_InfoWhenAvailableCanNotBlock, XPException.UXFeatureFlags.IsError | XPException.UXFeatureFlags.IsUserFail);
            }

            ATGuid l_userGuid = XPContactList.GetUserGuid(a_contact);
            ATUri l_imAddress = a_contact.IMAddress;

            // empty guid + no XMPP Address -> goto "Unknown User"
            if (l_userGuid.IsEmptyGuid && l_imAddress == null)
            {
                XPLog.ContactList.TRACE("ContactId and XMPP-Address are empty -> cannot set default relationship");
                return Parent.ContactList.SetDefaultRelationshipAsync(ATUri.FromUserGuid(l_userGuid));
            }
            else
            {
                ATUri l_userUri = !l_userGuid.IsEmptyGuid
                    ? ATUri.FromUserGuid(l_userGuid)
                    : l_imAddress;

                return Parent.ContactList.SetDefaultRelationshipAsync(l_userUri);
            }
        }


        private bool IsBlockedRelationshipAndInfoWhenAvailable(XPContact a_contact, IATCommandData a_atCommandData)
        {
            // With a per-entry "relationship", only that value counts: blocked plus a contact on
            // the alert list gives true. Without one, the toolbar's "default_relationships" list
            // is searched for BlockedPerson. Example: no "relationship" key and defaults
            // {Colleague, BlockedPerson} for an alerted contact gives true; an empty or null list
            // gives false.
            if (a_contact == null || a_atCommandData == null)
                return false;

            bool isBlocked;
            ATUserRelationshipType relationship;
            // The return value of GetCommandData decides the branch, so a present "relationship"
            // key bypasses "default_relationships" even when its value is None.
            if (a_atCommandData.GetCommandData("relationship", out relationship))
            {
                isBlocked = (relationship == ATUserRelationshipType.BlockedPerson);
                return (isBlocked && Parent.InfoWhenAvailableToastManager.ContainsContactToAlertWhenAvailable(a_contact));
            }

            List<ATUserRelationshipType> relationships;
            if (a_atCommandData.GetToolbarData("default_relationships", out relationships) &&
                    relationships != null && relationships.Count > 0)
            {
                isBlocked = relationships.Any(a_x => a_x == ATUserRelationshipType.BlockedPerson);
                return (isBlocked && Parent.InfoWhenAvailableToastManager.ContainsContactToAlertWhenAvailable(a_contact));
            }

            return false;
        }

        // ==========================================================================================
        #endregion
        #endregion

    }
}
