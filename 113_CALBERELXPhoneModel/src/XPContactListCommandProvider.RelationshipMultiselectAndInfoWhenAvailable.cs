/*
 * Decides which contact-list commands are offered and runs some of them. It checks whether a
 * multi-selection of contacts may have its relationship changed, reads the selected group from
 * command data, builds the group-management list, and gates the "info when available" alert
 * commands. The relationship check writes its verdict into the toolbar's data under
 * "has_relationship", plus a default command text giving the reason when it refuses. The
 * info-when-available visibility and execute methods share one availability check. They then read
 * or change the parent's toast manager, and the execute methods do that work on a thread-pool
 * task.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.UserService;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Model
{
    public partial class XPContactListCommandProvider : IXPCommandProvider<XPContact>, IXPCommandProvider<List<Tuple<CLSGroup, XPContact>>>, IXPCommandProvider<XPEmptyContext>, IXPCommandProvider<XPJournalEntry>, IXPCommandProvider<XPConversation>, IXPCommandProvider<XPReminderEntry>, IXPCommandProvider<XPReminderGroup>, IXPCommandProvider<XPAppointmentGroup>, IXPCommandProvider<List<XPReminderEntry>>, IXPCommandProvider<CLSGroup>, IATSmartDisposable
    {
        /// <summary>
        /// Runs its checks in a fixed order: configuration permission, at least one eligible
        /// contact, server connection, then server version. The first check that fails stores
        /// has_relationship=false and a text naming that reason. True is stored only when every
        /// check passes.
        /// </summary>
        void ContactRelationshipMultiselect_InitOnce (List<Tuple<CLSGroup, XPContact>> a_contacts, IXPCommandToolbar a_dropDownToolbar)
        {
            if (a_contacts == null) throw new System.ArgumentNullException("a_contacts");
            if (a_dropDownToolbar == null) throw new System.ArgumentNullException("a_dropDownToolbar");

            // Once a verdict is stored, whether true or false, later calls leave it untouched, so
            // the checks run once per toolbar data.
            if (a_dropDownToolbar.ToolbarData.ContainsKey ("has_relationship", false))
            {
                return;
            }

            try
            {
                // Refused only when the contact-list setting forbids changes and the user's
                // relationship role also lacks the Vip flag. Either condition alone is enough to
                // continue.
                if (!Parent.Root.GetComponent<XPComponentConfiguration>().ContactList.AllowChangingRelationship && 
                    !Parent.Root.GetComponent<XPComponentConfiguration>().MasterData.RelationshipRole.HasFlag(ATUserRelationshipRoleEnum.Vip))
                {
                    XPLog.ContactList.TRACE("Changing of the relationship is not allowed");
                    a_dropDownToolbar.ToolbarData.SetValue("has_relationship", false);
                    a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipData(ResX.Ids_Relationship_NoneCmdDescription, ResX.Ids_Relationship_ChangingRelationshipNotAllowed));
                    return;
                    }

                var selfGuid = Parent.Self.GetUserGuid();
                bool canChange = false;
                // One eligible entry is enough. It must have a non-null contact that is an XPhone
                // contact or a federation user, with a user GUID that is empty or differs from the
                // current user's. For example, selecting only yourself leaves canChange false,
                // while adding one colleague sets it true and ends the loop.
                foreach (var item in a_contacts)
                {
                    if (item.Item2 != null)
                    {
                        var guid = item.Item2.GetUserGuid();
                        var sipAddress = item.Item2.IMAddress;
                        if (item.Item2.IsXPhoneContact() || item.Item2.IsFederationUser)
                        {
                            if (guid.GetValueOrDefault().IsEmptyGuid || !(selfGuid == guid))
                            {
                                canChange = true;
                                break;
                            }
                        }
                    }
                }

                if (!canChange)
                {
                    XPLog.ContactList.TRACE("No user");
                    a_dropDownToolbar.ToolbarData.SetValue("has_relationship", false);
                    a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipData(ResX.Ids_Relationship_NoneCmdDescription, ResX.Ids_Relationship_NoUserCmdText));
                    return;
                }

                // Relationship changes need a live server connection.
                if (!Parent.ContactList.IsServerConnected)
                {
                    XPLog.ContactList.TRACE("Server not connected");
                    a_dropDownToolbar.ToolbarData.SetValue("has_relationship", false);
                    a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipData(ResX.Ids_Relationship_NoneCmdDescription, ResX.Ids_Relationship_NoServerCmdText));
                    return;
                }
                // Servers that report a client version below ClientXP345_SDK12 do not support
                // relationship changes.
                if (Parent.ContactList.ClientVersion < ATClientVersionInfo.ClientXP345_SDK12)
                {
                    XPLog.ContactList.TRACE("Wrong server version < {0}", ATClientVersionInfo.ClientXP345_SDK12);
                    a_dropDownToolbar.ToolbarData.SetValue("has_relationship", false);
                    a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipData(ResX.Ids_Relationship_NoneCmdDescription, ResX.Ids_Relationship_WrongServerVersionCmdText));
                    return;
                }

                a_dropDownToolbar.ToolbarData.SetValue("has_relationship", true);
            }
            catch (Exception ex)
            {
                // Any exception from the checks is logged and reported with the no-server text, so
                // the toolbar still ends with a definite false.
                XPLog.ContactList.ERROR(ex);
                a_dropDownToolbar.ToolbarData.SetValue("has_relationship", false);
                a_dropDownToolbar.ToolbarData.SetValue("default_cmd_text", new XPRelationshipData(ResX.Ids_Relationship_NoneCmdDescription, ResX.Ids_Relationship_NoServerCmdText));
            }
        }

        /// <summary>
        /// Returns the group Id from the "selected_contact_tuple" entry. It gives Guid.Empty when
        /// there is no tuple or no group, or when anything throws, including a null argument,
        /// because the throw sits inside the try and is only logged.
        /// </summary>
        Guid GetGroupFromSelectedTuple (IATCommandData a_atCommandData)
        {
            try
            {
                if (a_atCommandData == null) throw new System.ArgumentNullException("a_atCommandData");

                Tuple<CLSGroup, XPContact> tuple = null;
                a_atCommandData.GetCommandData<Tuple<CLSGroup, XPContact>>("selected_contact_tuple", out tuple);
                if (tuple?.Item1 != null)
                    return tuple.Item1.Id;        
            }
            catch (Exception ex)
            {
                XPLog.Contacts.WARNING(ex);
            }
            
            return Guid.Empty;
        }

        private ATClientVersionInfo GetClientVersionInfo()
        {
            return Parent.Root.GetComponent<XPComponentServer>().GetClientVersionInfo();
        }

        /// <summary>
        /// Builds the group-management list from either the team or the normal group configuration,
        /// keeping the configured order.
        /// </summary>
        void SetGroupManagementItems(CLSGroup a_group, ATCommandDataContainer a_container, bool a_isTeam)
        {
            try
            {
                Dictionary<Guid, bool> visibleState;
                List<Guid> groupSequence;

                if (a_isTeam)
                {
                    Parent.ContactList.GetTeamGroupConfiguration(out groupSequence, out visibleState);
                }
                else
                {
                    Parent.ContactList.GetGroupConfiguration(out groupSequence, out visibleState);
                }

                // IDs missing from the group cache are dropped. visibleState is indexed directly,
                // so an ID absent from it throws, and the catch below leaves the container
                // unchanged.
                List<XPContactGroupManagementItem> items = groupSequence.Where(a_groupGuid => Parent.ContactList.GetGroupFromCache(a_groupGuid) != null).Select(a_groupGuid =>
                {
                    return new XPContactGroupManagementItem(Parent.ContactList.GetGroupFromCache(a_groupGuid), visibleState[a_groupGuid]);
                }).ToList();

                // Collects every group that another entry points at through a non-empty
                // ViewReference.
                HashSet<Guid> clientGroupsWithViewReference = new HashSet<Guid>(items.Where(a_item => a_item.Group.ViewReference != Guid.Empty).Select(a_item => a_item.Group.ViewReference));

                // A server group with no ViewReference of its own is hidden when another listed
                // group references it. For example, client group C with ViewReference set to
                // server group S's Id keeps C and hides S.
                var ATObservableListItems = new ATObservableCollection<XPContactGroupManagementItem>(items.Where(a_item => !a_item.IsServerGroup || a_item.Group.ViewReference != Guid.Empty || !clientGroupsWithViewReference.Contains(a_item.Group.Id)), true);

                // These values are written only after the list is fully built, so a failure above
                // sets none of them.
                a_container.SetValue("is_team_context", a_isTeam);
                a_container.SetValue("group", a_group);
                a_container.SetValue("group_managementList", ATObservableListItems);
            }
            catch (Exception ex)
            {
                XPLog.Contacts.WARNING(ex);
            }
        }

        private bool ContactInfoWhenAvailable_CanExecute(XPContact a_xpContact, IATCommandData a_atCommandData)
        {
            return AreInfoWhenAvailableCommandsAvailable(a_xpContact, a_atCommandData);
        }

        /// <summary>
        /// Shown only when the commands are available, the contact is not marked blocked, and the
        /// contact is not yet registered for alerts. A missing PresenceRoleAndRights counts as not
        /// blocked.
        /// </summary>
        private bool ContactInfoWhenAvailable_IsVisible(XPContact a_xpContact, IATCommandData a_atCommandData)
        {
            if (AreInfoWhenAvailableCommandsAvailable(a_xpContact, a_atCommandData))
            {
                if (!(a_xpContact?.PresenceRoleAndRights?.IsBlockedContact == true))
                {
                    return !Parent.InfoWhenAvailableToastManager.ContainsContactToAlertWhenAvailable(a_xpContact);
                }
            }

            return false;
        }

        /// <summary>
        /// Mirror of the add command: shown exactly when the contact is already registered, with no
        /// blocked check.
        /// </summary>
        private bool ContactInfoWhenAvailableRemove_IsVisible(XPContact a_xpContact, IATCommandData a_atCommandData)
        {                        
            if (!AreInfoWhenAvailableCommandsAvailable(a_xpContact, a_atCommandData))
            {
                return false;
            }
            return Parent.InfoWhenAvailableToastManager.ContainsContactToAlertWhenAvailable(a_xpContact);
        }

        /// <summary>
        /// Availability is checked again at execution time, so a stale command fails with
        /// CLSException instead of registering the contact.
        /// </summary>
        private Task ContactInfoWhenAvailable_Execute( XPContact a_xpContact, IATCommandData a_atCommandData )
        {
            if ( !AreInfoWhenAvailableCommandsAvailable( a_xpContact, a_atCommandData ) )
            {
                throw new CLSException( ResX.Ids_CannotDoActionObj );
            }

            // Registration runs on the thread pool, and the returned task finishes when the toast
            // manager call returns.
            return Task.Run( () =>
            {
                if (Parent is not null)
                {
                    Parent.InfoWhenAvailableToastManager.AddContactsAlertWhenAvailable( a_xpContact );
                }
            } );
        }

        private Task ContactInfoWhenAvailableRemove_Execute( XPContact a_xpContact, IATCommandData a_atCommandData )
        {
            if ( !AreInfoWhenAvailableCommandsAvailable( a_xpContact, a_atCommandData ) )
            {
                throw new CLSException( ResX.Ids_CannotDoActionObj );
            }

            // Same pattern as the add command, removing the contact from the toast manager on a
            // pool thread.
            return Task.Run( () =>
            {
                if ( Parent is not null )
                {
                    Parent.InfoWhenAvailableToastManager.RemoveContactsAlertWhenAvailable( a_xpContact );
                }
            } );
        }

        /// <summary>
        /// Throws on null arguments and rejects the user's own entry and contacts whose presence
        /// flags lack Status.
        /// </summary>
        private bool AreInfoWhenAvailableCommandsAvailable(XPContact a_xpContact, IATCommandData a_atCommandData)
        {
            if (a_xpContact == null) throw new System.ArgumentNullException("a_xpContact");
            if (a_atCommandData == null) throw new System.ArgumentNullException("a_atCommandData");

            if (a_xpContact.IsSelf)
            {
                return false;
            }

            if (!a_xpContact.PresenceFlags.HasFlag(USMPresenceState.Status))
            {
                return false;
            }

            // With a Root, the commands are refused only when a configuration with a client
            // template exists and the workplace lacks the Presence feature. A missing
            // configuration still yields true. Without a Root they are unavailable.
            if (Parent.Root is not null)
            {
                XPComponentConfiguration config = Parent.Root.GetComponent<XPComponentConfiguration>();
                if (config is not null && config.ClientTemplate is not null && !config.Workplace.HasFeature(ATFeature.Presence))
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Tears down the observer and logs any exception as a warning instead of throwing, so
        /// disposal does not fail.
        /// </summary>
        public void SmartDispose()
        {
            try
            {
                DeinitObserver();
            }
            catch (Exception ex)
            {
                XPLog.Contacts.WARNING(ex);
            }
        }
    }
}
