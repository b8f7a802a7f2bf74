/*
 * Builds the reminder entries of command toolbars and runs the reminder actions behind them, as
 * one part of a command provider class spread over several partial files. The public AddCommand
 * overloads switch on a command id and hand a prebuilt command field, the context and a mode to
 * the toolbar; ids they don't handle add nothing. Some ids are forwarded to contact-list commands,
 * passing the reminder's contact or a list of call numbers as context. The _Execute methods check
 * their arguments and pass the work to Parent.Reminder. Single reminders are wrapped in
 * one-element lists for done, not-done and delete, so the list handlers serve both single and bulk
 * use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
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
		#region Add commands

		/// <inheritdoc />
		public void AddCommand(ATCommandId a_commandId, XPReminderEntry a_context, IXPCommandToolbar a_toolbar)
		{
			// There is no default branch, so an id not listed here leaves the toolbar unchanged.
			switch (a_commandId)
			{
				case ATCommandId.ReminderEdit:
					XPCommand command = a_toolbar.AddCommand(m_cmdReminderEdit, a_context, ATCommandMode.ToolbarIcon);
					// On both reminder toast toolbars the edit command keeps its handler but is
					// relabelled with the open text; every other toolbar keeps the default label.
					if(a_toolbar.ToolbarId == XPCommandToolbarId.ReminderToastWithContact || a_toolbar.ToolbarId == XPCommandToolbarId.ReminderToastWithoutContact)
						command.ChangeCommandText(ResX.Ids_ReminderOpen);
					break;
				case ATCommandId.ReminderAdd:
					a_toolbar.AddCommand(m_cmdReminderAddFromReminderWindow, a_context, ATCommandMode.ToolbarIcon);
					break;
				case ATCommandId.ReminderCloseWindow:
					a_toolbar.AddCommand(m_cmdReminderCloseWindow, a_context, ATCommandMode.ToolbarIcon);
					break;
				case ATCommandId.ReminderSetDone:
					// The single entry is wrapped in a new list so that the same list-based
					// handler as the bulk overload runs it; only this variant changes the label to
					// the done text.
					a_toolbar.AddCommand(m_cmdReminderSetDone, new List<XPReminderEntry> { a_context }, ATCommandMode.ToolbarIcon)
							.ChangeCommandText(ResX.Ids_ReminderDone);
					break;
				case ATCommandId.ReminderSetNotDone:
					a_toolbar.AddCommand(m_cmdReminderSetNotDone, new List<XPReminderEntry> { a_context }, ATCommandMode.ToolbarIcon);
					break;
				case ATCommandId.ReminderDelete:
					a_toolbar.AddCommand(m_cmdReminderDelete, new List<XPReminderEntry> { a_context }, ATCommandMode.ToolbarIcon);
					break;

				case ATCommandId.ReminderEntryToolbarDropDown:
					a_toolbar.AddDropDownCommand(m_cmdReminderEntryToolbarDropdown, XPCommandToolbarId.ReminderEntryToolbarDropDown, a_context);
					break;
				case ATCommandId.ReminderDelayBy15Minutes:
					a_toolbar.AddCommand(m_cmdReminderDelayBy15Minutes, a_context, ATCommandMode.ToolbarIcon);
					break;
				case ATCommandId.ReminderDelayBy30Minutes:
					a_toolbar.AddCommand(m_cmdReminderDelayBy30Minutes, a_context, ATCommandMode.ToolbarIcon);
					break;
				case ATCommandId.ReminderDelayBy60Minutes:
					a_toolbar.AddCommand(m_cmdReminderDelayBy60Minutes, a_context, ATCommandMode.ToolbarIcon);
					break;
				case ATCommandId.ReminderDelayTillTomorrow:
					a_toolbar.AddCommand(m_cmdReminderDelayTillTomorrow, a_context, ATCommandMode.ToolbarIcon);
					break;
				case ATCommandId.ReminderDelayUntilAvailable:
					a_toolbar.AddCommand(m_cmdReminderDelayUntilAvailable, a_context, ATCommandMode.ToolbarIcon);
					break;
				
				case ATCommandId.ReminderContactAdd:
					// The contact may be null here and is forwarded as it is; only the extern
					// variant below skips the call when there is no contact.
					a_toolbar.ForwardAddCommand(ATCommandId.ContactList_ContactAdd, a_context?.Contact);
					break;
				case ATCommandId.ReminderContactAddExtern:
					if(a_context?.Contact != null)
						a_toolbar.ForwardAddCommand(ATCommandId.ContactList_ContactAddExtern, a_context.Contact);
					break;
				case ATCommandId.ReminderContactReminderAdd:
					a_toolbar.ForwardAddCommand(ATCommandId.ReminderAddFromContact, a_context?.Contact);
					break;
				
				case ATCommandId.ReminderCallNumberCall: 
					// A reminder without a contact gets no call commands, even if it has a partner
					// number.
					if (a_context.Contact == null) 
						break;

					XPCallNumber journalCallNumber = null;
					if(a_context.GetPartnerCallNumber() != null)
					{
						// The partner number is wrapped with type Any and the Journal display
						// format before it is merged with the contact's own numbers.
						journalCallNumber = new XPCallNumber(a_context.GetPartnerCallNumber(), XPCallNumberType.Any, XPCallNumberDisplayFormat.Journal);
					}

					// Copies the contact's numbers into a new list, so the inserts below leave the
					// contact's own collection unchanged.
					List<XPCallNumber> callNumberList = new List<XPCallNumber>(a_context.Contact.CallNumbers);
					if (journalCallNumber != null)
					{
						// Inserting at index 0 twice puts the partner number first and a null
						// entry second. For example, partner P and contact numbers [A, B] give [P,
						// null, A, B]. With no contact numbers the null entry is skipped and the
						// list is just [P].
						if (callNumberList.Count > 0)
						{
							callNumberList.Insert(0, null);
						}
						callNumberList.Insert(0, journalCallNumber);
					}

					IEnumerable<XPCallNumber> callNumberCollection = callNumberList;

					// special usage
					if (a_toolbar.ToolbarId == XPCommandToolbarId.ReminderToastWithContact)
					{
						// The forwarded call returns the commands it added. On the toast with a
						// contact, each one is given the dial text and the call icon, and its
						// action stays the same.
						foreach (XPCommand callCommand in a_toolbar.ForwardAddCommand(ATCommandId.ContactList_CallNumberCall, callNumberCollection))
						{
							// rename command only
							callCommand.ChangeCommandText(ResX.Ids_Dial);
							callCommand.ChangeIconId(ATCommandId.CC_Call);
						}
					}
					else
						a_toolbar.ForwardAddCommand(ATCommandId.ContactList_CallNumberCall, callNumberCollection);

					// add other call-number commands
					a_toolbar.ForwardAddCommand(ATCommandId.ContactList_CallNumberWithSubMenuAdd, callNumberCollection);

					break;
				case ATCommandId.ReminderToastDropDownWithContact:
					a_toolbar.AddDropDownCommand(m_cmdReminderToastDropdownWithContact, XPCommandToolbarId.ReminderToastDropDownWithContact, a_context);
					break;
				case ATCommandId.ReminderToastDropDownWithoutContact:
					a_toolbar.AddDropDownCommand(m_cmdReminderToastDropdownWithoutContact, XPCommandToolbarId.ReminderToastDropDownWithoutContact, a_context);
					break;
				case ATCommandId.ReminderWindowToolbarDropDown:
					a_toolbar.AddDropDownCommand(m_cmdReminderWindowDropdown, XPCommandToolbarId.ReminderWindowToolbarDropDown, a_context);
					break;
			}
		}

		/// <summary>
		/// The list overload only handles the bulk done, not-done and delete commands; the list is
		/// passed to the toolbar as it is.
		/// </summary>
		public void AddCommand(ATCommandId a_commandId, List<XPReminderEntry> a_context, IXPCommandToolbar a_toolbar)
		{
			switch (a_commandId)
			{
				case ATCommandId.ReminderSetDone:
					a_toolbar.AddCommand(m_cmdReminderSetDone, a_context, ATCommandMode.ToolbarIcon);
					break;
				case ATCommandId.ReminderSetNotDone:
					a_toolbar.AddCommand(m_cmdReminderSetNotDone, a_context, ATCommandMode.ToolbarIcon);
					break;
				case ATCommandId.ReminderDelete:
					a_toolbar.AddCommand(m_cmdReminderDelete, a_context, ATCommandMode.ToolbarIcon);
					break;
			}
		}

		/// <summary>
		/// Both group overloads pass the context on to the private Reminder_AddCommand overload
		/// that matches its type, and that overload handles only ReminderAdd.
		/// </summary>
		public void AddCommand(ATCommandId a_commandId, XPReminderGroup a_context, IXPCommandToolbar a_toolbar)
		{
			this.Reminder_AddCommand(a_context, a_toolbar, a_commandId);
		}

		public void AddCommand(ATCommandId a_commandId, XPAppointmentGroup a_context, IXPCommandToolbar a_toolbar)
		{
			this.Reminder_AddCommand(a_context, a_toolbar, a_commandId);
		}

		/// <summary>
		/// Each private Reminder_AddCommand overload maps ReminderAdd to the add command built for
		/// its context type. The argument order differs from the public AddCommand, with the
		/// context first and the id last.
		/// </summary>
		private void Reminder_AddCommand(XPContact a_context, IXPCommandToolbar a_toolbar, ATCommandId a_commandId)
		{
			switch (a_commandId)
			{
				case ATCommandId.ReminderAdd:
					a_toolbar.AddCommand(m_cmdReminderAddFromContact, a_context, ATCommandMode.ToolbarIcon);
					break;
			}
		}

		private void Reminder_AddCommand(XPJournalEntry a_context, IXPCommandToolbar a_toolbar, ATCommandId a_commandId)
		{
			switch (a_commandId)
			{
				case ATCommandId.ReminderAdd:
					a_toolbar.AddCommand(m_cmdReminderAddFromJournalEntry, a_context, ATCommandMode.ToolbarIcon);
					break;
			}
		}

		private void Reminder_AddCommand(XPEmptyContext a_context, IXPCommandToolbar a_toolbar, ATCommandId a_commandId)
		{
			switch (a_commandId)
			{
				case ATCommandId.ReminderAdd:
					a_toolbar.AddCommand(m_cmdReminderAddFromEmptyContext, a_context, ATCommandMode.ToolbarIcon);
					break;
			}
		}

		private void Reminder_AddCommand(XPReminderGroup a_context, IXPCommandToolbar a_toolbar, ATCommandId a_commandId)
		{
			switch (a_commandId)
			{
				case ATCommandId.ReminderAdd:
					a_toolbar.AddCommand(m_cmdReminderAddFromReminderGroup, a_context, ATCommandMode.ToolbarIcon);
					break;
			}
		}

		private void Reminder_AddCommand(XPAppointmentGroup a_context, IXPCommandToolbar a_toolbar, ATCommandId a_commandId)
		{
			switch (a_commandId)
			{
				case ATCommandId.ReminderAdd:
					a_toolbar.AddCommand(m_cmdReminderAddFromAppointmentGroup, a_context, ATCommandMode.ToolbarIcon);
					break;
			}
		}

		private void Reminder_AddCommand(XPConversation a_context, IXPCommandToolbar a_toolbar, ATCommandId a_commandId)
		{
			switch (a_commandId)
			{
				case ATCommandId.ReminderAdd:
					// Unlike the other add variants, this one passes null as the command mode.
					a_toolbar.AddCommand(m_cmdReminderAddFromConversation, a_context, null);
					break;
			}
		}

		#endregion

		#region IXPCommandProvider

		private Task ReminderAddFromContact_Execute(XPContact a_contact, IATCommandData a_commandData)
		{
			if (a_contact == null) throw new ArgumentNullException(nameof(a_contact));
			if (a_commandData == null) throw new ArgumentNullException(nameof(a_commandData));
			return null;
		}

		private Task ReminderAddFromJournalEntry_Execute(XPJournalEntry a_journalEntry, IATCommandData a_commandData)
		{
			if (a_journalEntry == null) throw new ArgumentNullException(nameof(a_journalEntry));
			if (a_commandData == null) throw new ArgumentNullException(nameof(a_commandData));
			return null;
		}

		/// <summary>
		/// Only the command data is checked; the empty context itself is not used. The method
		/// returns a completed Task&lt;bool&gt; holding false.
		/// </summary>
		private Task ReminderAddFromEmptyContext_Execute(XPEmptyContext a_empty, IATCommandData a_commandData)
		{
			if (a_commandData == null) throw new ArgumentNullException(nameof(a_commandData));
			return Task.FromResult(false);
		}

		/// <summary>
		/// The group argument is not checked; like the empty-context handler, it returns a
		/// completed false task after the command data check.
		/// </summary>
		private Task ReminderAddFromReminderGroup_Execute(XPReminderGroup a_group, IATCommandData a_commandData)
		{
			if (a_commandData == null) throw new ArgumentNullException(nameof(a_commandData));
			return Task.FromResult(false);
		}

		private Task ReminderAddFromAppointmentGroup_Execute(XPAppointmentGroup a_group, IATCommandData a_commandData)
		{
			if (a_commandData == null) throw new ArgumentNullException(nameof(a_commandData));
			return Task.FromResult(false);
		}

		private Task ReminderAddFromConversation_Execute(XPConversation a_conversation, IATCommandData a_commandData)
		{
			if (a_conversation == null) throw new ArgumentNullException(nameof(a_conversation));
			if (a_commandData == null) throw new ArgumentNullException(nameof(a_commandData));
			return Task.FromResult(false);
		}

		private Task ReminderEdit_Execute(XPReminderEntry a_reminderEntry, IATCommandData a_commandData)
		{
			if (a_reminderEntry == null) throw new ArgumentNullException(nameof(a_reminderEntry));
			if (a_commandData == null) throw new ArgumentNullException(nameof(a_commandData));
			return null;
		}

		/// <summary>
		/// The entries must be non-null and non-empty, and an empty list throws ArgumentException.
		/// Because the entry checks come first, an empty list together with null command data
		/// reports the list, not the command data.
		/// </summary>
		private Task ReminderSetDone_Execute(List<XPReminderEntry> a_reminderEntries, IATCommandData a_commandData)
		{
			if (a_reminderEntries == null) throw new ArgumentNullException(nameof(a_reminderEntries));
			if (!a_reminderEntries.Any()) throw new ArgumentException(nameof(a_reminderEntries));
			if (a_commandData == null) throw new ArgumentNullException(nameof(a_commandData));
			return Parent.Reminder.SetDoneReminderAsync(a_reminderEntries);
		}

		/// <summary>
		/// Same checks and order as the done handler; the whole list is passed in one call.
		/// </summary>
		private Task ReminderSetNotDone_Execute(List<XPReminderEntry> a_reminderEntries, IATCommandData a_commandData)
		{
			if (a_reminderEntries == null) throw new ArgumentNullException(nameof(a_reminderEntries));
			if (!a_reminderEntries.Any()) throw new ArgumentException(nameof(a_reminderEntries));
			if (a_commandData == null) throw new ArgumentNullException(nameof(a_commandData));
			return Parent.Reminder.SetNotDoneReminderAsync(a_reminderEntries);
		}

		/// <summary>
		/// Same argument rules as the done handlers; the whole list goes to
		/// Parent.Reminder.DeleteAsync in one call.
		/// </summary>
		private Task ReminderDelete_Execute(List<XPReminderEntry> a_reminderEntries, IATCommandData a_commandData)
		{
			if (a_reminderEntries == null) throw new ArgumentNullException(nameof(a_reminderEntries));
			if (!a_reminderEntries.Any()) throw new ArgumentException(nameof(a_reminderEntries));
			if (a_commandData == null) throw new ArgumentNullException(nameof(a_commandData));
			return Parent.Reminder.DeleteAsync(a_reminderEntries);
		}

		/// <summary>
		/// The three fixed delays all go through ReminderDelay_Execute and differ only in the
		/// minutes they pass: 15, 30 or 60.
		/// </summary>
		private Task ReminderDelayBy15Minutes_Execute(XPReminderEntry a_reminderEntry, IATCommandData a_commandData)
		{
			return ReminderDelay_Execute(a_reminderEntry, a_commandData, 15);
		}

		private Task ReminderDelayBy30Minutes_Execute(XPReminderEntry a_reminderEntry, IATCommandData a_commandData)
		{
			return ReminderDelay_Execute(a_reminderEntry, a_commandData, 30);
		}

		private Task ReminderDelayBy60Minutes_Execute(XPReminderEntry a_reminderEntry, IATCommandData a_commandData)
		{
			return ReminderDelay_Execute(a_reminderEntry, a_commandData, 60);
		}

		/// <summary>
		/// The entry is converted with GetUsmReminderEntry before the call, so Parent.Reminder
		/// receives that object and not the XPReminderEntry itself.
		/// </summary>
		private Task ReminderDelayTillTomorrow_Execute(XPReminderEntry a_reminderEntry, IATCommandData a_commandData)
		{
			if (a_reminderEntry == null) throw new ArgumentNullException(nameof(a_reminderEntry));
			if (a_commandData == null) throw new ArgumentNullException(nameof(a_commandData));
			return Parent.Reminder.DelayReminderTillTomorrowAsync(a_reminderEntry.GetUsmReminderEntry());
		}

		/// <summary>
		/// Shared by the fixed-delay handlers. It checks the arguments, converts the entry with
		/// GetUsmReminderEntry and passes the minute count on unchanged. For example, the 30-minute
		/// command arrives here with a_delayInMinutes = 30.
		/// </summary>
		private Task ReminderDelay_Execute(XPReminderEntry a_reminderEntry, IATCommandData a_commandData, int a_delayInMinutes)
		{
			if (a_reminderEntry == null) throw new ArgumentNullException(nameof(a_reminderEntry));
			if (a_commandData == null) throw new ArgumentNullException(nameof(a_commandData));
			return Parent.Reminder.DelayReminderByMinutesAsync(a_reminderEntry.GetUsmReminderEntry(), a_delayInMinutes);
		}

		/// <summary>
		/// Without a contact the command is disabled. Otherwise it depends on
		/// IsNotifyWhenPresentAllowed, which is given the configuration component found from the
		/// entry's Root. The availability out value is not used here.
		/// </summary>
		private bool ReminderDelayUntilAvailable_CanExecute(XPReminderEntry a_reminderEntry, IATCommandData a_arg)
		{
			if (a_reminderEntry.Contact == null)
				return false;

			Extensions.XPContactExtensions.PresenceAvailability availability;
			return
				a_reminderEntry.Contact.IsNotifyWhenPresentAllowed(a_reminderEntry.Root.GetComponent<XPComponentConfiguration>(), out availability);
		}

		private Task ReminderDelayUntilAvailable_Execute(XPReminderEntry a_reminderEntry, IATCommandData a_commandData)
		{
			if (a_reminderEntry == null) throw new ArgumentNullException(nameof(a_reminderEntry));
			if (a_commandData == null) throw new ArgumentNullException(nameof(a_commandData));
			// Both changes are made on the passed entry before it is saved, so the stored reminder
			// is marked notify-when-present and is no longer complete. If the save fails, the
			// in-memory entry still carries these changes.
			a_reminderEntry.IsNotifyWhenPresent = true;
			a_reminderEntry.Uncomplete();
			return Parent.Reminder.AddOrUpdateReminderAsync(a_reminderEntry);
		}

		/// <summary>
		/// Uses the same persistence call as delay-until-available but saves the entry without
		/// changing any of its flags.
		/// </summary>
		private Task ReminderSave_Execute(XPReminderEntry a_reminderEntry, IATCommandData a_commandData)
		{
			if (a_reminderEntry == null) throw new ArgumentNullException(nameof(a_reminderEntry));
			if (a_commandData == null) throw new ArgumentNullException(nameof(a_commandData));
			return Parent.Reminder.AddOrUpdateReminderAsync(a_reminderEntry);
		}

		private Task ReminderCloseWindow_Execute(XPReminderEntry a_reminderEntry, IATCommandData a_commandData)
		{
			return default;
		}
		#endregion
	}
}
