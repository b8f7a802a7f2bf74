/*
 * Builds the command set that a contact-list UI binds to: commands for contact groups, single
 * contacts, multiselect lists of (group, contact) pairs, teams and reminders. Each ATCommand is
 * given an id and a fixed set of delegates, in this order: execute, can-execute, is-visible,
 * is-checked, command text and tooltip. A null execute marks a drop-down command that has nothing
 * to run itself. Constant lambdas such as "=> true" fix a state, while named handlers work out
 * that state from the argument each time it is asked.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Model
{
	// -------------------------------------------------------------------------------------------------------------------

	public partial class XPContactListCommandProvider : IXPCommandProvider<CLSGroup>, IXPCommandProvider<XPContact>, IXPCommandProvider<List<Tuple<CLSGroup, XPContact>>>, IXPCommandProvider<XPEmptyContext>,
		IXPCommandProvider<XPJournalEntry>, IXPCommandProvider<XPConversation>,
		IXPCommandProvider<XPReminderEntry>, IXPCommandProvider<XPReminderGroup>, IXPCommandProvider<XPAppointmentGroup>,
		IXPCommandProvider<List<XPReminderEntry>>, IATSmartDisposable
	{
		/// <summary>
		/// Property observer kept for the provider's lifetime. It is created through CreateWeak
		/// with a weak source reference.
		/// </summary>
		private readonly ATPropertyObserver m_observer = ATPropertyObserver.CreateWeak(ATPropertyObserver.SourceReference.Weak, null, true, true);
		/// <summary>
		/// Starts as an already completed task, so the first phone hang-up refresh finds a finished
		/// task rather than null.
		/// </summary>
		private Task m_refreshCanExecutePhoneHangUpTask = Task.CompletedTask;
		/// <summary>
		/// A private object used only as a lock target, so no outside code can lock on it and
		/// contend with this provider.
		/// </summary>
		private readonly object m_refreshCanExecutePhoneHangUpLock = new object();

		// ---------------------------------------------------------------------------------------------------------------

		public XPContactListCommandProvider(XPComponentContacts a_parent)
		{
			// Checked before anything else, so no command is ever built for a provider without a
			// parent.
			if (a_parent == null)
				throw new ArgumentNullException(nameof(a_parent));

			// Parent is assigned before any command is created, so the init methods called at the
			// end of the constructor can already use it.
			Parent = a_parent;
			// Both multiselect-running flags start cleared, so no multiselect command counts as
			// running when the provider is created.
			RelationshipMultiselectCommandRunning = false;
			ContactListMultiselectCommandRunning = false;

			// contact group commands

			m_cmdContactGroupDropDown = new ATCommand<CLSGroup>(ATCommandId.ContactGroupDropDown,
				null, (a_group, a_data) => true, (a_group, a_data) => true,
				null, null, (a_group, a_data) => ResX.Ids_ContactList_GroupDropDownTooltipText);

			// Remove is enabled only for groups that pass IsValidUserGroup, but it is always
			// visible, so for other groups it shows as disabled instead of being hidden.
			m_cmdContactGroupRemove = new ATCommand<CLSGroup>(ATCommandId.ContactGroupRemove,
				ContactGroupRemove_Execute, (a_group, a_data) => IsValidUserGroup(a_group), (a_group, a_data) => true,
				null, (a_group, a_data) => ResX.Ids_ContactList_GroupRemoveCmdText, (a_group, a_data) => ResX.Ids_ContactList_GroupRemoveTooltipText);

			// Rename decides enabling through its own handler rather than the plain
			// IsValidUserGroup check used by remove and add-new-contact.
			m_cmdContactGroupRename = new ATCommand<CLSGroup>(ATCommandId.ContactGroupRename,
				ContactGroupRename_Execute, ContactGroupRename_CanExecute, (a_group, a_data) => true,
				null, (a_group, a_data) => ResX.Ids_ContactList_GroupRenameCmdText, (a_group, a_data) => ResX.Ids_ContactList_GroupRenameTooltipText);

			// Management passes null instead of a can-execute delegate; how ATCommand treats null
			// there decides whether this command can be disabled.
			m_cmdContactGroupManagement = new ATCommand<CLSGroup>(ATCommandId.ContactGroupManagement,
				ContactGroupManagement_Execute, null, (a_group, a_data) => true,
				null, (a_group, a_data) => ResX.Ids_ContactList_GroupManagementCmdText, (a_group, a_data) => ResX.Ids_ContactList_GroupManagementTooltipText);

			// This is the only group command whose tooltip is built per group, by
			// GetContactGroupAddNewContactToolTip, instead of being a fixed resource string.
			m_cmdContactGroupAddNewContact = new ATCommand<CLSGroup>(ATCommandId.ContactGroupAddNewContact,
				ContactGroupAddNewContact_Execute, (a_group, a_data) => IsValidUserGroup(a_group), (a_group, a_data) => true,
				null, (a_group, a_data) => ResX.Ids_ContactList_GroupAddNewContactCmdText,
				(a_group, a_data) => GetContactGroupAddNewContactToolTip(a_group));

			// contact commands

			m_cmdContactMoreDropDown = new ATCommand<XPContact>(ATCommandId.ContactMoreDropDown,
				null, (a_group, a_data) => true, (a_group, a_data) => true,
				null, (a_group, a_data) => ResX.Ids_ContactList_MoreDropDownCmdText, (a_group, a_data) => ResX.Ids_ContactList_MoreDropDownTooltipText);

			// Add-to-group and move-to-group are drop-downs with no execute. Each one works out
			// its enabled state and visibility for the given contact through its own handlers.
			m_cmdContactAddToGroupDropDown = new ATCommand<XPContact>(ATCommandId.ContactAddToGroupDropDown,
				null, ContactAddToGroupDropDown_CanExecute, ContactAddToGroupDropDown_IsVisible,
				null, (a_group, a_data) => ResX.Ids_ContactList_AddToGroupDropDownCmdText, (a_group, a_data) => ResX.Ids_ContactList_AddToGroupDropDownTooltipText);

			m_cmdContactMoveToGroupDropDown = new ATCommand<XPContact>(ATCommandId.ContactMoveToGroupDropDown,
				null, ContactMoveToGroupDropDown_CanExecute, ContactMoveToGroupDropDown_IsVisible,
				null, (a_group, a_data) => ResX.Ids_ContactList_MoveToGroupDropDownCmdText, (a_group, a_data) => ResX.Ids_ContactList_MoveToGroupDropDownTooltipText);

			// Here every delegate is a named handler, including is-checked, command text and
			// tooltip, so each entry in the add-to-group list can show its own label and check
			// mark.
			m_cmdContactAddExistingToGroup = new ATCommand<XPContact>(ATCommandId.ContactAddExistingToGroup,
				ContactAddExistingToGroup_Execute, ContactAddExistingToGroup_CanExecute, ContactAddExistingToGroup_IsVisible, ContactAddExistingToGroup_IsChecked,
				ContactAddExistingToGroup_CmdText, ContactAddExistingToGroup_TooltipText);

			// Remove-from-group takes its enabling and visibility from per-contact handlers but
			// uses fixed resource strings for its text.
			m_cmdContactRemoveFromGroup = new ATCommand<XPContact>(ATCommandId.ContactRemoveFromGroup,
				ContactRemoveFromGroup_Execute, ContactRemoveFromGroup_CanExecute, ContactRemoveFromGroup_IsVisible,
				null, (a_group, a_data) => ResX.Ids_ContactList_RemoveFromGroupCmdText, (a_group, a_data) => ResX.Ids_ContactList_RemoveFromGroupTooltipText);

			// Visible only for person contacts. With "?." and "== true", a null contact yields
			// false and the drop-down is hidden.
			m_cmdContactRelationshipDropDown = new ATCommand<XPContact>(ATCommandId.ContactRelationshipDropDown,
				null, (a_group, a_data) => true, (a_group, a_data) => a_group?.IsPerson == true,
				null, (a_group, a_data) => ResX.Ids_ContactList_RelationshipDropDownCmdText, (a_group, a_data) => ResX.Ids_ContactList_RelationshipDropDownTooltipText);

			// Set-relationship takes is-checked, text and tooltip from handlers, so each
			// relationship entry can show its own label and check mark. It is always visible.
			m_cmdContactRelationshipSet = new ATCommand<XPContact>(ATCommandId.ContactRelationshipSet,
				ContactRelationshipSet_Execute, ContactRelationshipSet_CanExecute, (a_group, a_data) => true, ContactRelationshipSet_IsChecked,
				ContactRelationshipSet_CmdText, ContactRelationshipSet_TooltipText);

			// The set-default entry is always enabled and visible; only its check mark and text
			// come from handlers.
			m_cmdContactRelationshipSetDefault = new ATCommand<XPContact>(ATCommandId.ContactRelationshipSetDefault,
				ContactRelationshipSetDefault_Execute, (a_group, a_data) => true, (a_group, a_data) => true, ContactRelationshipSetDefault_IsChecked,
				ContactRelationshipSetDefault_CmdText, (a_group, a_data) => ResX.Ids_ContactList_RelationshipSetDefaultTooltipText);

			// The diagnostic entry is always enabled and visible, and it is never shown as
			// checked.
			m_cmdContactRelationshipDiagnostic = new ATCommand<XPContact>(ATCommandId.ContactRelationshipDiagnostic,
				ContactRelationshipDiagnostic_Execute, (a_group, a_data) => true, (a_group, a_data) => true, (a_group, a_data) => false,
				(a_group, a_data) => ResX.Ids_ContactList_RelationshipDiagnosticCmdText, (a_group, a_data) => ResX.Ids_ContactList_RelationshipDiagnosticTooltipText);

			// For double-click dialing, the text and the tooltip are the same office-number
			// resource string.
			m_cmdContactDblClickDialOffice = new ATCommand<XPContact>(ATCommandId.ContactDblClickDialOffice,
				ContactDblClickDialOffice_Execute,
				(a_group, a_data) => true,
				(a_group, a_data) => true,
				null,
				(a_group, a_data) => ResX.Ids_Number_Office, (a_group, a_data) => ResX.Ids_Number_Office);

			// Add and remove for info-when-available share ContactInfoWhenAvailable_CanExecute.
			// They differ only in their execute and visibility handlers.
			m_cmdContactInfoWhenAvailable = new ATCommand<XPContact>(ATCommandId.ContactInfoWhenAvailable,
				ContactInfoWhenAvailable_Execute,
				ContactInfoWhenAvailable_CanExecute,
				ContactInfoWhenAvailable_IsVisible,
				null,
				(a_group, a_data) => ResX.Ids_ContactList_InfoWhenAvailable, (a_group, a_data) => ResX.Ids_ContactList_InfoWhenAvailable	);

			// Reuses the add command's can-execute, so both entries are enabled or disabled under
			// the same condition.
			m_cmdContactInfoWhenAvailableRemove = new ATCommand<XPContact>(ATCommandId.ContactInfoWhenAvailableRemove,
				ContactInfoWhenAvailableRemove_Execute,
				ContactInfoWhenAvailable_CanExecute,
				ContactInfoWhenAvailableRemove_IsVisible,
				null,
				(a_group, a_data) => ResX.Ids_ContactList_InfoWhenAvailableRemove, (a_group, a_data) => ResX.Ids_ContactList_InfoWhenAvailableRemove);

			// multiselect commands for contact list

			m_cmdContactAddToGroupDropDownMultiselect = new ATCommand<List<Tuple<CLSGroup, XPContact>>>(ATCommandId.ContactAddToGroupDropDownMultiselect,
				null, (a_list, a_data) => true, (a_list, a_data) => true, null,
				(a_list, a_data) => ResX.Ids_ContactList_AddToGroupDropDownCmdText, (a_list, a_data) => ResX.Ids_ContactList_AddToGroupDropDownMultiselectTooltipText);

			// Move and remove for a multiselection share
			// ContactMultiselect_IsVisibleForContactList. The add drop-down above it is always
			// visible.
			m_cmdContactMoveToGroupDropDownMultiselect = new ATCommand<List<Tuple<CLSGroup, XPContact>>>(ATCommandId.ContactMoveToGroupDropDownMultiselect,
				null, ContactMoveToGroupMultiselect_CanExecute, ContactMultiselect_IsVisibleForContactList, null,
				(a_list, a_data) => ResX.Ids_ContactList_MoveToGroupDropDownCmdText, (a_list, a_data) => ResX.Ids_ContactList_MoveToGroupDropDownMultiselectTooltipText);

			// Unlike the move drop-down, this multiselect command has an execute, so it acts on
			// the whole selected list at once.
			m_cmdContactRemoveFromGroupMultiselect = new ATCommand<List<Tuple<CLSGroup, XPContact>>>(ATCommandId.ContactRemoveFromGroupMultiselect,
				ContactRemoveFromGroupMultiselect_Execute, ContactRemoveFromGroupMultiselect_CanExecute, ContactMultiselect_IsVisibleForContactList, null,
				(a_list, a_data) => ResX.Ids_ContactList_RemoveFromGroupCmdText, (a_list, a_data) => ResX.Ids_ContactList_RemoveFromGroupMultiselectTooltipText);

			// Always visible and never checked. Only the enabled state, the text and the tooltip
			// depend on the selected list.
			m_cmdContactAddExistingToGroupMultiselect = new ATCommand<List<Tuple<CLSGroup, XPContact>>>(ATCommandId.ContactAddExistingToGroupMultiselect,
				ContactAddExistingToGroupMultiselect_Execute, ContactAddExistingToGroupMultiselect_CanExecute, (a_list, a_data) => true, (a_list, a_data) => false,
				ContactAddExistingToGroupMultiselect_CmdText, ContactAddExistingToGroupMultiselect_TooltipText);

			// A drop-down container for relationship entries on a multiselection. It is always
			// enabled and visible.
			m_cmdContactRelationshipDropDownMultiselect = new ATCommand<List<Tuple<CLSGroup, XPContact>>>(ATCommandId.ContactRelationshipDropDownMultiselect,
				null, (a_list, a_data) => true, (a_list, a_data) => true, null,
				(a_list, a_data) => ResX.Ids_ContactList_RelationshipDropDownMultiselectCmdText, (a_list, a_data) => ResX.Ids_ContactList_RelationshipDropDownMultiselectTooltipText);

			// Never checked, because a single check mark cannot show relationships that may differ
			// across the selected contacts.
			m_cmdContactRelationshipSetMultiselect = new ATCommand<List<Tuple<CLSGroup, XPContact>>>(ATCommandId.ContactRelationshipSetMultiselect,
				ContactRelationshipSetMultiselect_Execute, (a_list, a_data) => true, (a_list, a_data) => true, (a_list, a_data) => false,
				ContactRelationshipSetMultiselect_CmdText, ContactRelationshipSetMultiselect_TooltipText);

			// This reuses the single-contact id ATCommandId.ContactRelationshipSetDefault rather than
			// a separate multiselect id, so the two commands can be told apart only by their
			// argument type.
			m_cmdContactRelationshipSetDefaultMultiselect = new ATCommand<List<Tuple<CLSGroup, XPContact>>>(ATCommandId.ContactRelationshipSetDefault,
				ContactRelationshipSetDefaultMultiselect_Execute, (a_list, a_data) => true, (a_list, a_data) => true, null,
				(a_list, a_data) => new XPRelationshipData(ResX.Ids_ContactList_RelationshipSetDefaultCmdText, ResX.Ids_ContactList_RelationshipSetDefaultCmdDescription),
				(a_list, a_data) => ResX.Ids_ContactList_RelationshipSetDefaultMultiselectTooltipText);

			// Uses the same command text and tooltip resources as the single-contact more
			// drop-down.
			m_cmdContactListMoreDropDownMultiselect = new ATCommand<List<Tuple<CLSGroup, XPContact>>>(ATCommandId.ContactListMoreDropDownMultiselect,
				null, (a_list, a_data) => true, (a_list, a_data) => true, null,
				(a_list, a_data) => ResX.Ids_ContactList_MoreDropDownCmdText, (a_list, a_data) => ResX.Ids_ContactList_MoreDropDownTooltipText);

			// Team commands are created by their own init method once all contact commands exist.
			InitTeamCommands();

			// Reminder commands are created last.
			Reminder_InitCommands();
		}
	}
}
