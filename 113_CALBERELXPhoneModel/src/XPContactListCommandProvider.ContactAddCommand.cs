/*
 * Registers toolbar commands for contact list selections, with one overload for a multiselect list
 * of (group, contact) pairs and one for a single contact. Each overload switches on the command id
 * and adds either a prepared command field, a drop-down that opens a named sub-toolbar, or the
 * work of a helper method. The relationship entries share a single command object per overload and
 * differ only in the command id and in the "relationship" value that a lambda writes into each
 * entry's container. The single-contact overload then hands every command id to
 * Reminder_AddCommand, whether or not the switch matched it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.User;
using CALBEREL.XPhone.Model.Extensions;


namespace CALBEREL.XPhone.Model
{
    public partial class XPContactListCommandProvider :
        IXPCommandProvider<CLSGroup>,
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
        #region AddCommand

        /// <see cref="IXPCommandProvider{CLSGroup}.AddCommand"/>
        public void AddCommand(ATCommandId a_commandId, List<Tuple<CLSGroup, XPContact>> a_context, IXPCommandToolbar a_toolbar)
        {
			// Command ids not listed here add nothing to the toolbar for a multiselect.
			switch (a_commandId)
			{
				case ATCommandId.ConversationStartChat:
				case ATCommandId.ConversationStartConference:
					// With a null selection nothing is forwarded for chat or conference.
					if (a_context != null)
					{
						// anything that can be done with a set of XPContacts becomes available in case of a multiselect.
						a_toolbar.ForwardAddCommand(a_commandId, a_context.Where(x => x.Item2.IsPersonContact()).Select(x => x.Item2));
					}
					break;

				case ATCommandId.ContactListMoreDropDownMultiselect:
					if (a_context != null)
					{
						// One call center queue anywhere in the selection is enough to switch the
						// whole menu to the hotline variant.
						if (a_context.Any(a_x => a_x.Item2.IsCallCenterQueue()))
						{
							a_toolbar.AddDropDownCommand(
								this.m_cmdContactListMoreDropDownMultiselect, XPCommandToolbarId.ContactListWithHotlineMultiselectMenu, a_context);
						}
						else
						{
							a_toolbar.AddDropDownCommand(
							this.m_cmdContactListMoreDropDownMultiselect, XPCommandToolbarId.ContactListMultiselectMenu, a_context);
						}
					}
					break;

				case ATCommandId.ContactAddToGroupDropDownMultiselect:
					// Unlike the cases above, these drop-down cases pass the selection on without
					// a null check.
					a_toolbar.AddDropDownCommand(m_cmdContactAddToGroupDropDownMultiselect, XPCommandToolbarId.ContactAddToGroupDropDownMultiselect, a_context);
					break;

				case ATCommandId.ContactMoveToGroupDropDownMultiselect:
					a_toolbar.AddDropDownCommand(m_cmdContactMoveToGroupDropDownMultiselect, XPCommandToolbarId.ContactMoveToGroupDropDownMultiselect, a_context);
					break;

				case ATCommandId.ContactRemoveFromGroupMultiselect:
					// DisabledToUnvisible is passed so that, going by its name, the entry is
					// hidden rather than greyed out when it cannot run.
					a_toolbar.AddCommand(m_cmdContactRemoveFromGroupMultiselect, a_context, ATCommandMode.DisabledToUnvisible);
					break;

				case ATCommandId.ContactAddExistingToGroupMultiselect:
					ContactAddExistingToGroupMultiselect_AddCommand(a_context, a_toolbar);
					break;

				case ATCommandId.ContactMoveExistingToGroupMultiselect:
					ContactMoveExistingToGroupMultiselect_AddCommand(a_context, a_toolbar);
					break;

				case ATCommandId.ContactRelationshipDropDownMultiselect:
					a_toolbar.AddDropDownCommand(m_cmdContactRelationshipDropDownMultiselect, XPCommandToolbarId.ContactRelationshipDropDownMultiselect, a_context);
					break;

				case ATCommandId.ContactRelationshipSetMultiselect:
					// Called before has_relationship is read from the toolbar data below, as in
					// the default-relationship case.
					ContactRelationshipMultiselect_InitOnce(a_context, a_toolbar);
					a_toolbar.ToolbarData.GetValue("has_relationship", out bool hasRelationship, false, false);
                    // All returns true for an empty list, so an empty selection counts as all
                    // XPhone contacts and, if has_relationship is set, receives all six
                    // relationship entries.
                    bool hasXPContact = a_context.All(x => x.Item2.IsXPhoneContact());
                    // Every contact that passes the first test also passes this one. Thus for
                    // three XPhone contacts and one federation user, hasXPContact is false and
                    // this is true.
                    bool hasXPOrFederatedContact = a_context.All(x => x.Item2.IsFederationUser || x.Item2.IsXPhoneContact());

					// Because hasXPContact implies hasXPOrFederatedContact, this condition is met
					// exactly when has_relationship is set and every contact is an XPhone or
					// federation contact.
					if (hasRelationship && (hasXPContact || hasXPOrFederatedContact))
					{
                        // Observe and ignore are offered only when no federation user is in the
                        // selection.
                        if (hasXPContact)
                        {
                            // Each entry reuses the same command, and the lambda stores the target
                            // relationship type in that entry's container. Ignore and the later
                            // hide entry both store UnknownPerson and differ only by command id.
                            a_toolbar.AddCommand(m_cmdContactRelationshipSetMultiselect, a_context, null, (a_contact, a_container) => a_container.SetValue("relationship", ATUserRelationshipType.ObservedUser), ATCommandId.ContactRelationshipSetContactObserveMultiselect);
                            a_toolbar.AddCommand(m_cmdContactRelationshipSetMultiselect, a_context, null, (a_contact, a_container) => a_container.SetValue("relationship", ATUserRelationshipType.UnknownPerson), ATCommandId.ContactRelationshipSetContactIgnoreMultiselect);
                        }

                        // These four entries apply to XPhone and federation contacts alike.
                        a_toolbar.AddCommand(m_cmdContactRelationshipSetMultiselect, a_context, null, (a_contact, a_container) => a_container.SetValue("relationship", ATUserRelationshipType.AssistantPlus), ATCommandId.ContactRelationshipSetContactRequiredMultiselect);
						a_toolbar.AddCommand(m_cmdContactRelationshipSetMultiselect, a_context, null, (a_contact, a_container) => a_container.SetValue("relationship", ATUserRelationshipType.Friend), ATCommandId.ContactRelationshipSetFavoriteMultiselect);
						a_toolbar.AddCommand(m_cmdContactRelationshipSetMultiselect, a_context, null, (a_contact, a_container) => a_container.SetValue("relationship", ATUserRelationshipType.Observer), ATCommandId.ContactRelationshipSetFollowMultiselect);
						a_toolbar.AddCommand(m_cmdContactRelationshipSetMultiselect, a_context, null, (a_contact, a_container) => a_container.SetValue("relationship", ATUserRelationshipType.ExternalPerson), ATCommandId.ContactRelationshipSetResolveMultiselect);
					}
					else
					{
						// Without a relationship, or with a mixed selection, only the hide entry
						// is offered.
						a_toolbar.AddCommand(m_cmdContactRelationshipSetMultiselect, a_context, null, (a_contact, a_container) => a_container.SetValue("relationship", ATUserRelationshipType.UnknownPerson), ATCommandId.ContactRelationshipSetHideMultiselect);
					}
					break;

				case ATCommandId.ContactRelationshipSetDefaultMultiselect:
					ContactRelationshipMultiselect_InitOnce(a_context, a_toolbar);
					a_toolbar.ToolbarData.GetValue("has_relationship", out bool hasDefaultRelationship, false, false);

					// The reset-to-default entry appears only when has_relationship reads true
					// after initialisation.
					if (hasDefaultRelationship)
					{
						a_toolbar.AddCommand(m_cmdContactRelationshipSetDefaultMultiselect, a_context);
					}
					break;

			}
		}

		/// <see cref="IXPCommandProvider{XPContact}.AddCommand"/>
		public void AddCommand(ATCommandId a_commandId, XPContact a_context, IXPCommandToolbar a_toolbar)
        {
            // Each case is wrapped in its own braces so that the local variables hasRelationship
            // and selectedTuple can be declared again in later cases.
            switch (a_commandId)
            {
                case ATCommandId.ConversationCallNotification:
                    {
                        // The command id is passed explicitly here, while most single-contact
                        // commands pass only the command and the contact.
                        a_toolbar.AddCommand(this.m_cmdConversationCallNotification, a_context, null, null, ATCommandId.ConversationCallNotification);
                        break;
                    }
                case ATCommandId.ContactMoreDropDown:
                    {
                        a_toolbar.AddDropDownCommand(this.m_cmdContactMoreDropDown, XPCommandToolbarId.ContactMoreDropDown, a_context);
                        break;
                    }
                case ATCommandId.ContactRelationshipDropDown:
                    {
                        a_toolbar.AddDropDownCommand(m_cmdContactRelationshipDropDown, XPCommandToolbarId.ContactRelationshipDropDown, a_context);
                        break;
                    }
                case ATCommandId.ContactRelationshipSet:
                    {
                        ContactRelationship_InitOnce(a_context, a_toolbar);
                        a_toolbar.ToolbarData.GetValue("has_relationship", out bool hasRelationship, false, false);
                        // A contact also counts here when the toolbar data holds is_external_user
                        // as true, a check the multiselect overload does not make.
                        var isXPhoneContact = (a_context.IsXPhoneContact() || a_context.IsFederationUser || a_toolbar.ToolbarData.GetValue("is_external_user", false));
                        var isXPhoneContactWithRelationship = hasRelationship && isXPhoneContact;

                        if (isXPhoneContactWithRelationship)
                        {
                            // As in the multiselect case, observe and ignore need a real XPhone
                            // contact. A federation user, or a user counted only through
                            // is_external_user, gets the remaining four entries.
                            if (a_context.IsXPhoneContact())
                            {
                                a_toolbar.AddCommand(this.m_cmdContactRelationshipSet, a_context, null, (a_contact, a_container) => a_container.SetValue("relationship", ATUserRelationshipType.ObservedUser), ATCommandId.ContactRelationshipSetContactObserve);
                                a_toolbar.AddCommand(this.m_cmdContactRelationshipSet, a_context, null, (a_contact, a_container) => a_container.SetValue("relationship", ATUserRelationshipType.UnknownPerson), ATCommandId.ContactRelationshipSetContactIgnore);
                            }
                            a_toolbar.AddCommand(this.m_cmdContactRelationshipSet, a_context, null, (a_contact, a_container) => a_container.SetValue("relationship", ATUserRelationshipType.AssistantPlus), ATCommandId.ContactRelationshipSetContactRequired);
							a_toolbar.AddCommand(this.m_cmdContactRelationshipSet, a_context, null, (a_contact, a_container) => a_container.SetValue("relationship", ATUserRelationshipType.Friend), ATCommandId.ContactRelationshipSetFavorite);
							a_toolbar.AddCommand(this.m_cmdContactRelationshipSet, a_context, null, (a_contact, a_container) => a_container.SetValue("relationship", ATUserRelationshipType.Observer), ATCommandId.ContactRelationshipSetFollow);
							a_toolbar.AddCommand(this.m_cmdContactRelationshipSet, a_context, null, (a_contact, a_container) => a_container.SetValue("relationship", ATUserRelationshipType.ExternalPerson), ATCommandId.ContactRelationshipSetResolve);
						}
                        else
                        {
							// Stores UnknownPerson, the same value as the ignore entry, under the
							// hide command id.
							a_toolbar.AddCommand(this.m_cmdContactRelationshipSet, a_context, null, (a_contact, a_container) => a_container.SetValue("relationship", ATUserRelationshipType.UnknownPerson), ATCommandId.ContactRelationshipSetHide);
						}
                        break;
                    }
                case ATCommandId.ContactRelationshipSetDefault:
                    {
                        ContactRelationship_InitOnce(a_context, a_toolbar);
                        a_toolbar.ToolbarData.GetValue("has_relationship", out bool hasRelationship, false, false);

                        if (hasRelationship)
                        {
                            a_toolbar.AddCommand(this.m_cmdContactRelationshipSetDefault, a_context);
                        }
						break;
                    }
                case ATCommandId.ContactRelationshipDiagnostic:
                    {
                        // Initialisation runs even though this branch reads no relationship data
                        // afterwards.
                        ContactRelationship_InitOnce(a_context, a_toolbar);
                        // Reads the live keyboard state when the toolbar is built. Despite the
                        // variable name, both left Ctrl and left Alt must be held, otherwise the
                        // diagnostic entry is not added.
                        bool isShiftPressed = Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt);

                        if (isShiftPressed)
                        {
                            a_toolbar.AddCommand(this.m_cmdContactRelationshipDiagnostic, a_context);
                        }
                        break;
                    }
                case ATCommandId.ContactAddToGroupDropDown:
                    {
                        var selectedTuple = default(Tuple<CLSGroup, XPContact>);
                        // The selected pair is read from the root toolbar rather than from this
                        // one, so a nested drop-down still sees the selection made at the top
                        // level.
                        a_toolbar.RootToolbar.ToolbarData.GetValue("selected_contact_tuple", out selectedTuple, false, false);
                        // The lambda captures the tuple read above and stores it as "tuple" in the
                        // drop-down's container, which gives the group commands inside it both the
                        // contact and its current group.
                        a_toolbar.AddDropDownCommand(this.m_cmdContactAddToGroupDropDown, XPCommandToolbarId.ContactAddToGroupDropDown, a_context, (a_contact, a_container) => a_container.SetValue("tuple", selectedTuple));
                        break;
                    }
                case ATCommandId.ContactMoveToGroupDropDown:
                    {
                        var selectedTuple = default(Tuple<CLSGroup, XPContact>);
                        // Same lookup as the add-to-group case, but the tuple goes to the move
                        // drop-down.
                        a_toolbar.RootToolbar.ToolbarData.GetValue("selected_contact_tuple", out selectedTuple, false, false);
                        a_toolbar.AddDropDownCommand(this.m_cmdContactMoveToGroupDropDown, XPCommandToolbarId.ContactMoveToGroupDropDown, a_context, (a_contact, a_container) => a_container.SetValue("tuple", selectedTuple));
                        break;
                    }
                case ATCommandId.ContactAddExistingToGroup:
                    {
                        // Adding existing contacts, moving them and removing from a group each go
                        // through their own helper, which receives only the contact and the
                        // toolbar.
                        ContactAddExistingToGroup_AddCommand(a_context, a_toolbar);
                        break;
                    }
                case ATCommandId.ContactMoveExistingToGroup:
                    {
                        ContactMoveExistingToGroup_AddCommand(a_context, a_toolbar);
                        break;
                    }
                case ATCommandId.ContactRemoveFromGroup:
                    {
                        ContactRemoveFromGroup_AddCommand(a_context, a_toolbar);
                        break;
                    }
                case ATCommandId.TeamPhone:
                    {
                        // The command id is passed on to this helper, unlike the other
                        // single-contact helpers.
                        ContactTeamPhone_AddCommand(a_commandId, a_context, a_toolbar);
                        break;
                    }
                case ATCommandId.ContactDblClickDialOffice:
                    {
                        a_toolbar.AddCommand(this.m_cmdContactDblClickDialOffice, a_context);
                        break;
                    }
                case ATCommandId.ContactInfoWhenAvailable:
                    {
                        // Adding and removing the when-available notice are two separate commands,
                        // each added whenever its id is requested.
                        a_toolbar.AddCommand(m_cmdContactInfoWhenAvailable, a_context);
                        break;
                    }
                case ATCommandId.ContactInfoWhenAvailableRemove:
                    {
                        a_toolbar.AddCommand(m_cmdContactInfoWhenAvailableRemove, a_context);
                        break;
                    }
            }

            // Runs after the switch for every command id, matched or not, so reminder commands can
            // be added for any single-contact request.
            this.Reminder_AddCommand(a_context, a_toolbar, a_commandId);
        }

        #endregion
    }
}
