/*
 * Builds command toolbars for the journal's list views (journal entries, meetings, appointments,
 * reminders and their group headers) and uses them for context menus, row drop-downs, default
 * actions and deletion. An entry point first resolves the clicked item or the ListBox selection.
 * It then asks the shared CommandManager for an XPCommandToolbar with an id and item type that
 * fit, and loads the commands for the item. The toolbar is then handed to the CommandsMenuHelper,
 * or one of its commands is run, and it is disposed in a finally block. The callbacks attached to
 * these toolbars come from this class: they confirm deletions, open reminder or adapter dialogs,
 * stamp command data such as the execution source and owner window, and post status messages.
 * Besides the cached commands and the menu helper, the only state is an optional set-to-read
 * action, which runs on journal entries before their commands execute.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Common;

using CALBEREL.XPhone.Classes.CommonDeclarations;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewControllerMessages;


namespace CALBEREL.XPhone.ViewModel.Classes
{
	/// <summary>
	/// ToolbarHelper for Journal, Appointment, Reminder, Group Visual Elements
	/// </summary>
	public class JournalDataToolbarHelper
	{
		#region ICommand-Properties

		/// <summary>
		/// The ICommand properties create their RelayCommand on first read and cache it in the
		/// matching m_ field, so bindings get the same instance on every later read. This one
		/// expects the control that shows the menu, paired with the journal entry it belongs to.
		/// </summary>
		public ICommand ShowJournalEntryActionsMenuCommand { get {
			return m_showJournalEntryActionsMenuCommand ?? (m_showJournalEntryActionsMenuCommand = new RelayCommand<Tuple<Control, XPJournalEntry>>(ShowJournalEntryActionsMenu)); } }
		/// <summary>
		/// Bound to a journal row's default action; the entry is the parameter and the work runs
		/// through the async void wrapper ExecuteJournalEntryDefaultActionAsync.
		/// </summary>
		public ICommand JournalEntryDefaultActionCommand { get {
			return m_journalEntryDefaultActionCommand ?? (m_journalEntryDefaultActionCommand = new RelayCommand<XPJournalEntry>(ExecuteJournalEntryDefaultActionAsync)); } }

		/// <summary>
		/// The parameter pairs the menu control with the meeting list item, which is itself a
		/// (group, entry) tuple as stored in the list.
		/// </summary>
		public ICommand ShowMeetingEntryActionsMenuCommand { get {
			return m_showMeetingEntryActionsMenuCommand ?? (m_showMeetingEntryActionsMenuCommand = new RelayCommand<Tuple<Control, Tuple<XPMeetingGroup, XPMeetingEntry>>>(ShowMeetingEntryActionsMenu)); } }
		public ICommand ShowAppointmentEntryActionsMenuCommand { get {
			return m_showAppointmentEntryActionsMenuCommand ?? (m_showAppointmentEntryActionsMenuCommand = new RelayCommand<Tuple<Control, Tuple<XPAppointmentGroup, XPAppointmentEntry>>>(ShowAppointmentEntryActionsMenu)); } }
		/// <summary>
		/// Default action for an appointment row; only Item2 of the tuple is used.
		/// </summary>
		public ICommand AppointmentEntryDefaultActionCommand { get
			{ return m_appointmentEntryDefaultActionCommand ?? (m_appointmentEntryDefaultActionCommand = new RelayCommand<Tuple<XPAppointmentGroup, XPAppointmentEntry>>(ExecuteAppointmentEntryDefaultActionAsync)); } }
		public ICommand MeetingEntryDefaultActionCommand { get {
			return m_meetingEntryDefaultActionCommand ?? (m_meetingEntryDefaultActionCommand = new RelayCommand<Tuple<XPMeetingGroup, XPMeetingEntry>>(ExecuteMeetingEntryDefaultActionAsync)); } }

		public ICommand ShowReminderEntryActionsMenuCommand { get { return m_showReminderEntryActionsMenuCommand ?? (m_showReminderEntryActionsMenuCommand = new RelayCommand<Tuple<Control, Tuple<XPReminderGroup, XPReminderEntry>>>(ShowReminderEntryActionsMenu)); } }

		/// <summary>
		/// Group headers pass their CollectionViewGroup; ShowGroupActionsMenu detects the kind of
		/// group from its first item.
		/// </summary>
		public ICommand ShowGroupActionsMenuCommand { get
			{ return m_showGroupActionsMenuCommand ?? (m_showGroupActionsMenuCommand = new RelayCommand<Tuple<Control, CollectionViewGroup>>(ShowGroupActionsMenu)); } }

		public ICommand ReminderEntryDefaultActionCommand { get
			{ return m_reminderEntryDefaultActionCommand ?? (m_reminderEntryDefaultActionCommand = new RelayCommand<XPReminderEntry>(ExecuteReminderEntryDefaultActionAsync)); } }

		/// <summary>
		/// Takes an object so the view can pass the ListBox itself; ExecuteDeleteEntry ignores any
		/// other parameter.
		/// </summary>
		public ICommand DeleteEntryCommand { get { return m_deleteEntryCommand ?? (m_deleteEntryCommand = new RelayCommand<object>(ExecuteDeleteEntry)); } }

		#endregion ICommand-Properties


		#region Constructors

		/// <summary>
		///	Konstruktor
		/// </summary>
		public JournalDataToolbarHelper()
		{
		}


		/// <summary>
		/// The callback marks a journal entry as read, and TryExecuteSetToRead calls it before
		/// commands execute. With the parameterless constructor it stays null and marking is
		/// skipped.
		/// </summary>
		public JournalDataToolbarHelper(Action<XPJournalEntry> a_executeSetToRead)
		{
			m_executeSetToRead = a_executeSetToRead;
		}

		#endregion // Constructors


		#region Public methods

		/// <summary>
		/// Opens a context menu for one journal entry at its ListBox row. The row container must
		/// already be generated: for an item that has not been realized, ContainerFromItem returns
		/// null and no menu opens.
		/// </summary>
		public void OpenJournalContextMenu((ListBox listBox, XPJournalEntry entry, PlacementMode placementMode) a_param)
		{
			XPCommandToolbar selectedToolbar = null;

			try
			{
				// A missing ListBox or entry is ignored quietly rather than reported.
				if(a_param.listBox == null || a_param.entry == null) { return; }

				ListBoxItem selectedItem = a_param.listBox.ItemContainerGenerator.ContainerFromItem(a_param.entry) as ListBoxItem;
				if(selectedItem == null) { return; }

				// Context-menu variant for an entry that is not a past meeting. When several rows
				// are selected, this yields the multiselect toolbar, or null if this entry is not
				// among them.
				selectedToolbar = GetJournalToolbarCommands(a_param.listBox, a_param.entry, true, false);

				// The toolbar exists only for this call: the finally clause disposes it once
				// OpenContextMenu returns, and also on an early return or an exception.
				m_commandsMenuHelper.OpenContextMenu(selectedToolbar, a_param.listBox, selectedItem, a_param.placementMode);
			}
			catch(Exception ex) { Messenger.Default.Send(ex, MessengerToken.ShowError); }
			finally { selectedToolbar?.SmartDispose(); }
		}


		/// <summary>
		/// Appointment rows are (group, entry) tuples. The container lookup uses the tuple because
		/// that is the list item, while the menu is chosen from the entry's type.
		/// </summary>
		public void OpenAppointmentContextMenu((ListBox listBox, Tuple<XPAppointmentGroup, XPAppointmentEntry> appointmentEntry, PlacementMode placementMode) a_param)
		{
			XPCommandToolbar selectedToolbar = null;

			try
			{
				if(a_param.listBox == null || a_param.appointmentEntry == null) { return; }

				ListBoxItem selectedItem = a_param.listBox.ItemContainerGenerator.ContainerFromItem(a_param.appointmentEntry) as ListBoxItem;
				if(selectedItem == null) { return; }

				XPAppointmentEntry appointmentEntry = a_param.appointmentEntry.Item2;
				if(appointmentEntry == null) { return; }

				// Meetings need their matching meeting entry, reminders use their own reminder
				// menu, and groupware (Outlook, Office 365, Notes) appointments the appointment menu; other types
				// open no menu.
				if (appointmentEntry.Type == XPAppointmentType.Meeting)
				{
					// A meeting appointment is matched to its meeting list entry through its
					// conference guid; without a match no menu opens.
					Tuple<XPMeetingGroup, XPMeetingEntry> entry = FindMeetingEntryFromAppointment(appointmentEntry);
					if(entry == null) { return; }

					selectedToolbar = GetMeetingToolbarCommands(a_param.listBox, entry.Item2, true);
					m_commandsMenuHelper.OpenContextMenu(selectedToolbar, a_param.listBox, selectedItem, a_param.placementMode);
				}
				else if (appointmentEntry.Type == XPAppointmentType.Reminder)
				{
					// Uses the reminder attached to the appointment, not a reminder list item.
					selectedToolbar = GetReminderToolbarCommands(a_param.listBox, appointmentEntry.Reminder, true);
					m_commandsMenuHelper.OpenContextMenu(selectedToolbar, a_param.listBox, selectedItem, a_param.placementMode);
				}
				else if (appointmentEntry.Type == XPAppointmentType.Outlook || appointmentEntry.Type == XPAppointmentType.Office365 || appointmentEntry.Type == XPAppointmentType.Notes)
				{
					selectedToolbar = GetAppointmentToolbarCommands(a_param.listBox, appointmentEntry);
					m_commandsMenuHelper.OpenContextMenu(selectedToolbar, a_param.listBox, selectedItem, a_param.placementMode);
				}
			}
			catch(Exception ex) { Messenger.Default.Send(ex, MessengerToken.ShowError); }
			finally { selectedToolbar?.SmartDispose(); }
		}


		/// <summary>
		/// Menu for a single reminder row; GetReminderToolbarCommands returns null when more than
		/// one row is selected.
		/// </summary>
		public void OpenReminderContextMenu((ListBox listBox, Tuple<XPReminderGroup, XPReminderEntry> entry, PlacementMode placementMode) a_param)
		{
			XPCommandToolbar selectedToolbar = null;

			try
			{
				if(a_param.listBox == null || a_param.entry == null) { return; }

				ListBoxItem selectedItem = a_param.listBox.ItemContainerGenerator.ContainerFromItem(a_param.entry) as ListBoxItem;
				if(selectedItem == null) { return; }

				XPReminderEntry entry = a_param.entry.Item2;
				if(entry == null) { return; }

				selectedToolbar = GetReminderToolbarCommands(a_param.listBox, entry, true);
				m_commandsMenuHelper.OpenContextMenu(selectedToolbar, a_param.listBox, selectedItem, a_param.placementMode);
			}
			catch(Exception ex) { Messenger.Default.Send(ex, MessengerToken.ShowError); }
			finally { selectedToolbar?.SmartDispose(); }
		}


		/// <summary>
		/// Multi-select reminder menu, anchored at the row of the first tuple in the list.
		/// </summary>
		public void OpenAppointmentsContextMenuMulti((ListBox listBox, IList<Tuple<XPReminderGroup, XPReminderEntry>> entries, PlacementMode placementMode) a_param)
		{
			XPCommandToolbar selectedToolbar = null;

			try
			{
				if(a_param.listBox == null || a_param.entries == null) { return; }

				// First throws on an empty list, and the catch below reports that exception
				// through ShowError.
				var first = a_param.entries.First();

				ListBoxItem selectedItem = a_param.listBox.ItemContainerGenerator.ContainerFromItem(first) as ListBoxItem;
				if(selectedItem == null) { return; }

				// Tuples without an entry are dropped. For example, three tuples with one null
				// entry give two entries, which still meet the two-entry minimum of
				// GetReminderToolbarCommandsMulti.
				List<XPReminderEntry> entries = a_param.entries.Where(a_t => a_t.Item2 != null).Select(a_t => a_t.Item2).ToList();
				if(!entries.Any()) { return; }

				selectedToolbar = GetReminderToolbarCommandsMulti(a_param.listBox, entries);
				m_commandsMenuHelper.OpenContextMenu(selectedToolbar, a_param.listBox, selectedItem, a_param.placementMode);
			}
			catch(Exception ex) { Messenger.Default.Send(ex, MessengerToken.ShowError); }
			finally { selectedToolbar?.SmartDispose(); }
		}


		/// <summary>
		/// Meetings in the Past group are offered the journal commands of their journal entry; all
		/// other meetings get the meeting commands.
		/// </summary>
		public void OpenMeetingContextMenu((ListBox listBox, Tuple<XPMeetingGroup, XPMeetingEntry> selectedEntry, PlacementMode placementMode) a_param)
		{
			XPCommandToolbar selectedToolbar = null;

			try
			{
				if(a_param.listBox == null || a_param.selectedEntry == null) { return; }

				ListBoxItem selectedItem = a_param.listBox.ItemContainerGenerator.ContainerFromItem(a_param.selectedEntry) as ListBoxItem;
				if(selectedItem == null) { return; }

				XPMeetingEntry entry = a_param.selectedEntry.Item2;
				if(entry == null) { return; }

				if(a_param.selectedEntry.Item2.Group == XPMeetingEntry.MeetingGroup.Past)
				{
					// Passing a_isPastMeeting as true keeps a multi-selection on the plain
					// JournalItemMultiselect toolbar instead of the multiselect menu variant.
					selectedToolbar = GetJournalToolbarCommands(a_param.listBox, entry.JournalEntry, true, true);
				}
				else
				{
					selectedToolbar = GetMeetingToolbarCommands(a_param.listBox, entry, true);
				}

				m_commandsMenuHelper.OpenContextMenu(selectedToolbar, a_param.listBox, selectedItem, a_param.placementMode);
			}
			catch(Exception ex) { Messenger.Default.Send(ex, MessengerToken.ShowError); }
			finally { selectedToolbar?.SmartDispose(); }
		}

		#endregion // Public methods


		#region Toolbar-Helper

		/// <summary>
		/// FindMeetingEntryFromAppointment
		/// </summary>
		public Tuple<XPMeetingGroup, XPMeetingEntry> FindMeetingEntryFromAppointment(XPAppointmentEntry a_appointmentEntry)
		{
			//
			// 1. If a Conversation exists then there is already (meeting-setup) journal entry for the guid.
			// 2. If no Conversation exists then we can compare with setup conference-dbguid
			//
			if(!a_appointmentEntry.ConferenceDbGuid.HasValue) { return null; }
			ATGuid conferenceId = a_appointmentEntry.ConferenceDbGuid.Value;
			// Pass one compares meetings that already have a conversation by the conversation's
			// meeting guid. The null-conditional chain skips entries that lack any link in it.
			Tuple<XPMeetingGroup, XPMeetingEntry> tuple1 = MasterViewModel.Instance.Journal.MeetingEntries.FirstOrDefault(a_m =>
				a_m?.Item2?.Conversation?.MeetingInfo?.MeetingGuid == conferenceId);
			if(tuple1 != null) { return tuple1; }

			// Pass two runs only when pass one found nothing and compares the set-up conference's
			// database guid. The method returns null if neither pass matches.
			Tuple<XPMeetingGroup, XPMeetingEntry> tuple2 = MasterViewModel.Instance.Journal.MeetingEntries.FirstOrDefault(a_m =>
				a_m?.Item2?.SetupConference?.DBGuid == conferenceId);
			return tuple2;
		}


		/// <summary>
		/// OnAfterExecute - Nach Kommandoausführung od. wenn im Kommando-Menü ein Kommando ausgewählt wird - Vor dem Command.Execute()
		/// </summary>
		internal void OnAfterExecute(XPCommandToolbar a_commandToolbar, XPCommand a_command)
		{
			//
			// Notes starten wenn gewählt und nicht gestartet ist daher vor der Kommando-Ausführung
			//
			if(a_command.CommandId == ATCommandId.Email)
			{
				// The running-process list is scanned only when the default mail client is Notes.
				// A process whose lower-cased name equals either spelling suppresses the message.
				if(GetDefaultMailClient.Execute() == EnDefaultMailClient.Notes)
				{
					//Wenn Notes-Client nicht läuft den Notes starten
					if(!Process.GetProcesses().Any(a_process => a_process.ProcessName.ToLower().Equals("nlnotes") ||
					                                                     a_process.ProcessName.ToLower().Equals("nlnotes.exe")))
					{
						// Sends the start-Notes text on the ShowError channel; the command itself
						// is not stopped here.
						Messenger.Default.Send(CALBEREL.XPhone.Properties.Resource.Msg_StartNotes, MessengerToken.ShowError);
					}
				}
			}
		}


		/// <summary>
		/// OnBeforeExecute - Vor der Kommandoausführung
		/// </summary>
		internal void OnBeforeExecute(XPCommandToolbar a_toolbar, XPCommand a_command)
		{
			// Marking as read comes first, so it happens for any command run through a toolbar
			// with this callback, whatever the command's id.
			TryExecuteSetToRead(a_toolbar);

			// Every command gets the toolbar execution source; the dialog-opening commands listed
			// below also get the main window as owner.
			a_command.SetCommandData("CommandExecutionSource", CommandExecutionSource.XPCommandToolbarViewModels);
			switch(a_command.CommandId)
			{
				case ATCommandId.ConversationMeetingNew:
				case ATCommandId.JournalOpenOutlookAppointment:
				case ATCommandId.SetupMeeting:
				case ATCommandId.PresenceShowAppointments:
				case ATCommandId.MeetingAgendaWizardShow:
				case ATCommandId.CalendarExport:
					a_command.SetCommandData("CommandOwnerWindow", Application.Current.MainWindow);
					a_command.SetCommandData("CommandExecutionSource", CommandExecutionSource.XPCommandToolbarViewModels);
					break;
			}
		}


		/// <summary>
		/// OnNewContext - Bevor der Kontext für ein Kommando erstellt wird
		/// </summary>
		internal Task<bool> OnNewContext(XPCommandToolbar a_commandToolbar, XPCommand a_command)
		{
			// Branches that show their own dialog, or where the user picks no adapter or does not
			// confirm, return false. All other ids return true.
			switch(a_command.CommandId)
			{
				case ATCommandId.JournalCreateContact:
				{
					// The adapters to choose from come from the command's data. The view factory
					// creates the selector window and hands it back through the callback, which
					// has to happen during Send so that ShowDialog has a window.
					a_command.GetCommandData("ContactShowAdapters", out IList<IVDCAdapter> adapters);
					Window selectorDlg = null;
					Messenger.Default.Send(ViewFactoryCallbackMessage.CreateEditAdapterSelector(a_wnd => selectorDlg = a_wnd, Application.Current.MainWindow, a_command.CommandText.ToString(), adapters));
					// ShowDialog returns true only when the dialog was accepted; cancel or close
					// gives false or null, and the command stops.
					if(selectorDlg.ShowDialog() == true)
					{
						if(((IEditAdapterSelector)selectorDlg).SelectedAdapter != null) //no crash if no adapter selected
						{
							// The chosen adapter is stored on the command for the contact creation
							// to use.
							a_command.SetCommandData("ContactGetSelectedAdapter", ((IEditAdapterSelector)selectorDlg).SelectedAdapter);
							return Task.FromResult(true);
						}
						else
						{
							return Task.FromResult(false);	//Return false if no adapter selected
						}
					}
					else
					{
						return Task.FromResult(false);
					}
				}

				case ATCommandId.ConversationShortNote:
				{
					return Task.FromResult(true);
				}

				case ATCommandId.JournalRemoveEntry:
				case ATCommandId.JournalRemoveEntryMultiselect:
				{
					// Asks for confirmation; only a Yes answer lets the removal run.
					return Task.FromResult(AskForCanDeleteJournalEntry(a_command.CommandId));
				}

				case ATCommandId.ConversationMeetingNew:
				{
					// Unlike OnBeforeExecute, this sets the owner window while the context is
					// being built.
					a_command.SetCommandData("CommandOwnerWindow", Application.Current.MainWindow);
					return Task.FromResult(true);
				}
				

				case ATCommandId.Email:
				{
					return Task.FromResult(true);
				}

				case ATCommandId.ReminderAdd:
				{
					// ReminderAdd from a journal toolbar needs the journal entry as its context;
					// any other context throws.
					XPJournalEntry entry = a_command.CommandContext as XPJournalEntry;
					if(entry == null)
					{
						throw new Exception("Null XPJournalEntry object");
					}
					else
					{
						Window reminderDialog = null;
						var reminderMessage = new ReminderCallbackMessage(Application.Current.MainWindow, entry, a_wnd => reminderDialog = a_wnd);
						Messenger.Default.Send(reminderMessage);
						// The dialog is shown modeless with Show, so this returns at once, and
						// false keeps the command from running its own action.
						reminderDialog.Show();
	
						//We handle showing on our own
						return Task.FromResult(false);
					}
				}

				default:
					return Task.FromResult(true);
			}
		}


		/// <summary>
		/// OnDropDown - Wenn das Kommando-Dropdown-Menü angezeigt wird - Vor dem Generieren der Kommandos
		/// </summary>
		internal void OnDropDown(XPCommandToolbar a_toolbar)
		{
			// Opening the journal drop-down itself does not mark the entry as read; drop-downs of
			// other toolbars do.
			if(a_toolbar.ToolbarId != XPCommandToolbarId.DropDownJournal)
			{
				TryExecuteSetToRead(a_toolbar);
			}
		}


		#region JournalEntry Toolbar-Helper

		/// <summary>
		/// Fills the actions drop-down of a row's button. The ListBox is found by walking up the
		/// visual tree from the control, so the selection count can choose between the single and
		/// multi toolbars.
		/// </summary>
		void ShowJournalEntryActionsMenu(Tuple<Control, XPJournalEntry> a_param)
		{
			XPCommandToolbar selectedToolbar = null;

			try
			{
				XPJournalEntry selectedEntry = a_param.Item2;
				if(selectedEntry == null) { return; }

				// If the control has no ListBox ancestor, listbox is null and
				// GetJournalToolbarCommands takes the single-entry path.
				var listbox = a_param.Item1.FindVisualAncestor<ListBox>();
				selectedToolbar = GetJournalToolbarCommands(listbox, selectedEntry, false, false);
				m_commandsMenuHelper.SetCommandsMenuItemsSource(a_param.Item1, selectedToolbar);
			}
			catch(Exception ex) { Messenger.Default.Send(ex, MessengerToken.ShowError); }
			finally { selectedToolbar?.SmartDispose(); }
		}


		void ShowReminderEntryActionsMenu(Tuple<Control, Tuple<XPReminderGroup, XPReminderEntry>> a_param)
		{
			XPCommandToolbar selectedToolbar = null;

			try
			{
				Tuple<XPReminderGroup, XPReminderEntry> selectedEntry = a_param.Item2;
				if(selectedEntry == null) { return; }

				var listbox = a_param.Item1.FindVisualAncestor<ListBox>();
				// Returns null when more than one reminder row is selected.
				selectedToolbar = GetReminderToolbarCommands(listbox, selectedEntry.Item2, false);
				m_commandsMenuHelper.SetCommandsMenuItemsSource(a_param.Item1, selectedToolbar);
			}
			catch(Exception ex) { Messenger.Default.Send(ex, MessengerToken.ShowError); }
			finally { selectedToolbar?.SmartDispose(); }
		}


		void ShowGroupActionsMenu(Tuple<Control, CollectionViewGroup> a_param)
		{
			try
			{
				// A null parameter, control or group ends here without a menu.
				if (a_param?.Item1 == null || a_param.Item2 == null)
				{
					return;
				}

				// An empty group has no item to identify its kind, so no menu is built.
				var entries = a_param.Item2.Items;
				if (entries == null || entries.Count == 0)
				{
					return;
				}

				// Only the first item identifies the group type. Each of the three helpers casts
				// it and returns at once unless it is its own tuple type, so at most one of them
				// builds a menu.
				var firstListEntry = entries[0];
				//XPMeetingGroup
				ShowMeetingGroupToolbar(a_param, firstListEntry);
				//XPReminderGroup
				ShowReminderGroupToolbar(a_param, firstListEntry);

				ShowAppointmentGroupToolbar(a_param, firstListEntry);
			}
			catch(Exception ex) { Messenger.Default.Send(ex, MessengerToken.ShowError); }
		}


		/// <summary>
		/// Has no catch of its own: exceptions reach the catch in ShowGroupActionsMenu, and this
		/// method only ensures the toolbar is disposed.
		/// </summary>
		void ShowMeetingGroupToolbar(Tuple<Control, CollectionViewGroup> a_param, object a_firstListEntry)
		{
			var first = a_firstListEntry as Tuple<XPMeetingGroup, XPMeetingEntry>;
			if (first == null) { return; }
			XPMeetingGroup meetingGroup = first.Item1;
			if (meetingGroup == null) {return; }
			// Meeting groups offer a group menu only for the active and scheduled position.
			if (meetingGroup.Position != XPMeetingGroup.Positions.ActiveAndScheduled){return;}

			XPCommandToolbar selectedToolbar = null;
			try
			{
				// No callbacks from this class are attached to the meeting group toolbar.
				selectedToolbar = GetMeetingGroupToolbarCommands(meetingGroup);
				m_commandsMenuHelper.SetCommandsMenuItemsSource(a_param.Item1, selectedToolbar);
			}
			finally
			{
				selectedToolbar?.SmartDispose();
			}
		}


		void ShowReminderGroupToolbar(Tuple<Control, CollectionViewGroup> a_param, object a_firstListEntry)
		{
			var first = a_firstListEntry as Tuple<XPReminderGroup, XPReminderEntry>;
			if (first == null) { return; }
			XPReminderGroup reminderGroup = first.Item1;
			if (reminderGroup == null) { return; }
			// Reminder groups offer a menu only for the Open group.
			if (reminderGroup.Group != XPReminderGroup.ReminderGroup.Open) {return;}

			XPCommandToolbar selectedToolbar = null;
			try
			{
				selectedToolbar = GetReminderGroupToolbarCommands(reminderGroup);
				var uiElement = a_param.Item1;
				m_commandsMenuHelper.SetCommandsMenuItemsSource(uiElement, selectedToolbar);
			}
			finally
			{
				selectedToolbar?.SmartDispose();
			}
		}


		void ShowAppointmentGroupToolbar(Tuple<Control, CollectionViewGroup> a_param, object a_firstListEntry)
		{
			var first = a_firstListEntry as Tuple<XPAppointmentGroup, XPAppointmentEntry>;
			if (first == null) { return; }
			XPAppointmentGroup appointmentGroup = first.Item1;
			if (appointmentGroup == null) { return; }
			// Every appointment group except the additional group gets a menu.
			if (appointmentGroup.Group == XPAppointmentGroup.AdditionalGroup) {return;}

			XPCommandToolbar selectedToolbar = null;
			try
			{
				selectedToolbar = GetAppointmentGroupToolbarCommands(appointmentGroup);
				var uiElement = a_param.Item1;
				m_commandsMenuHelper.SetCommandsMenuItemsSource(uiElement, selectedToolbar);
			}
			finally
			{
				selectedToolbar?.SmartDispose();
			}
		}


		void ShowMeetingEntryActionsMenu(Tuple<Control, Tuple<XPMeetingGroup, XPMeetingEntry>> a_param)
		{
			XPCommandToolbar selectedToolbar = null;

			try
			{
				Tuple<XPMeetingGroup, XPMeetingEntry> selectedEntry = a_param.Item2;
				if(selectedEntry == null) { return; }

				var listbox = a_param.Item1.FindVisualAncestor<ListBox>();
				// Non-context-menu variant, giving the JournalMeetingItem toolbar; the result is
				// null when several rows are selected.
				selectedToolbar = GetMeetingToolbarCommands(listbox, selectedEntry.Item2, false);
				m_commandsMenuHelper.SetCommandsMenuItemsSource(a_param.Item1, selectedToolbar);
			}
			catch(Exception ex) { Messenger.Default.Send(ex, MessengerToken.ShowError); }
			finally { selectedToolbar?.SmartDispose(); }
		}


		void ShowAppointmentEntryActionsMenu(Tuple<Control, Tuple<XPAppointmentGroup, XPAppointmentEntry>> a_param)
		{
			XPCommandToolbar selectedToolbar = null;

			try
			{
				Tuple<XPAppointmentGroup, XPAppointmentEntry> selectedEntry = a_param.Item2;
				if(selectedEntry == null) { return; }

				var listbox = a_param.Item1.FindVisualAncestor<ListBox>();
				// Uses the appointment toolbar only; unlike OpenAppointmentContextMenu, it does
				// not switch to meeting or reminder menus by appointment type.
				selectedToolbar = GetAppointmentToolbarCommands(listbox, selectedEntry.Item2);
				m_commandsMenuHelper.SetCommandsMenuItemsSource(a_param.Item1, selectedToolbar);
			}
			catch(Exception ex) { Messenger.Default.Send(ex, MessengerToken.ShowError); }
			finally { selectedToolbar?.SmartDispose(); }
		}


		/// <summary>
		/// Meeting-Eintrag im Journal
		/// </summary>
		/// <param name="a_listbox"></param>
		/// <param name="a_entry"></param>
		/// <param name="a_isContextMenu"></param>
		/// <returns></returns>
		XPCommandToolbar GetMeetingToolbarCommands(ListBox a_listbox, XPMeetingEntry a_entry, bool a_isContextMenu)
		{
			// Meeting commands apply to one entry only; a multi-selection yields null.
			if(a_listbox == null || a_listbox.SelectedItems.Count > 1) { return null; }

			XPCommandToolbarId id = a_isContextMenu ? XPCommandToolbarId.JournalMeetingItemMenu : XPCommandToolbarId.JournalMeetingItem;
			// Context creation goes through JournalMeetingToolbar_NewContext so that
			// conversation-ending commands can be prepared; before execution, the appointment view
			// model source is stamped.
			var toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPMeetingEntry>(
				id, JournalMeetingToolbar_NewContext, AppointmentToolbar_BeforeExecute, null, null, SynchronizationContext.Current);
			toolbar.GetCommands(a_entry, true);
			return toolbar;
		}


		XPCommandToolbar GetAppointmentToolbarCommands(ListBox a_listbox, XPAppointmentEntry a_entry)
		{
			// Appointment toolbars take no context callback, only the source stamp before
			// execution.
			if(a_listbox == null || a_listbox.SelectedItems.Count > 1) { return null; }

			XPCommandToolbarId id = XPCommandToolbarId.JournalAppointmentItem;
			var toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPAppointmentEntry>(
				id, null, AppointmentToolbar_BeforeExecute, null, null, SynchronizationContext.Current);
			toolbar.GetCommands(a_entry, true);
			return toolbar;
		}


		async Task<bool> JournalMeetingToolbar_NewContext(XPCommandToolbar a_commandToolbar, XPCommand a_command)
		{
			// Returns true, letting the command run unchanged, when the toolbar is not typed for
			// meeting entries or has no context.
			var toolbar = a_commandToolbar as XPCommandToolbar<XPMeetingEntry>;
			if(toolbar == null) { return true; }
			var contextEntry = toolbar.Context;
			if(contextEntry == null) { return true; }
			// Otherwise the shared conversation-terminate helper decides, given the meeting's
			// conversation.
			return await CommandHelper.ConversationTerminate_NewContext(contextEntry.Conversation, a_commandToolbar, a_command, null);
		}


		/// <summary>
		/// Combine with CommonCommandHelper
		/// </summary>
		/// <param name="a_toolbar"></param>
		/// <param name="a_command"></param>
		void AppointmentToolbar_BeforeExecute(XPCommandToolbar a_toolbar, XPCommand a_command)
		{
			a_command.SetCommandData("CommandExecutionSource", CommandExecutionSource.XPAppointmentViewModel);
		}


		/// <summary>
		/// Journal-Eintrag
		/// </summary>
		/// <param name="a_listbox"></param>
		/// <param name="a_entry"></param>
		/// <param name="a_isContextMenu"></param>
		/// <returns></returns>
		XPCommandToolbar GetJournalToolbarCommands(ListBox a_listbox, XPJournalEntry a_entry, bool a_isContextMenu, bool a_isPastMeeting)
		{
			//
			// Einzelselektion
			//
			if(a_listbox == null || a_listbox.SelectedItems.Count <= 1)
			{
				// With no ListBox, or zero or one selected row, the single-entry toolbar gets all
				// four callbacks, so set-to-read, deletion confirmation and the Notes check all
				// apply.
				XPCommandToolbarId id = a_isContextMenu ? XPCommandToolbarId.JournalItemMenu : XPCommandToolbarId.JournalItem;
				var toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPJournalEntry>(
					id, OnNewContext, OnBeforeExecute, OnAfterExecute, OnDropDown, SynchronizationContext.Current);
				toolbar.GetCommands(a_entry, true);
				return toolbar;
			}
			//
			// Mehrfachselektion: Verwendet vorhandene "DELETE-Commands" um als PopUp zu laufen :-)
			//
			else
			{
				// The multiselect menu id is used only for a context menu that is not a past
				// meeting. For example, a past meeting's context menu with three rows selected
				// uses JournalItemMultiselect.
				XPCommandToolbarId id = a_isContextMenu && !a_isPastMeeting ? XPCommandToolbarId.JournalItemMultiselectMenu : XPCommandToolbarId.JournalItemMultiselect;
				var toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<List<XPJournalEntry>>(
					id, OnNewContext, OnBeforeExecute, null, null, SynchronizationContext.Current);
				var entryList = new List<XPJournalEntry>(a_listbox.SelectedItems.Count);
				// Selected rows may be journal entries or meeting tuples. Meetings contribute
				// their journal entry, and other items are skipped.
				foreach(object item in a_listbox.SelectedItems)
				{
					XPJournalEntry jEntry1 = item as XPJournalEntry;
					if(jEntry1 != null) { entryList.Add(jEntry1); }
					else
					{
						Tuple<XPMeetingGroup, XPMeetingEntry> jEntry2 = item as Tuple<XPMeetingGroup, XPMeetingEntry>;
						if(jEntry2 != null)
						{
							if(jEntry2.Item2?.JournalEntry != null) { entryList.Add(jEntry2.Item2?.JournalEntry); }
						}
					}
				}
				// When the entry the menu was opened for is not part of the selection, no toolbar
				// is returned and no menu is shown.
				if (!entryList.Contains(a_entry)){return null;}
				// The whole list goes in as the toolbar's context, so its commands act on every
				// collected entry.
				toolbar.GetCommands(entryList, true);
				return toolbar;
			}
		}
		#endregion // JournalEntry Toolbar-Helper


		#region MeetingGroup Toolbar-Helper

		/// <summary>
		/// 
		/// </summary>
		XPCommandToolbar GetMeetingGroupToolbarCommands(XPMeetingGroup a_group)
		{
			XPCommandToolbarId id = XPCommandToolbarId.MeetingGroupItem;
			var toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPMeetingGroup>(
				id, null, null, null, null, SynchronizationContext.Current);
			// Groups load their commands with false as the second argument, as the group toolbars
			// here all do.
			toolbar.GetCommands(a_group, false);
			return toolbar;
		}
		#endregion // MeetingGroup Toolbar-Helper


		#region ReminderEntry Toolbar-Helper

		/// <summary>
		/// Reminder-Eintrag im Journal
		/// </summary>
		/// <param name="a_listbox"></param>
		/// <param name="a_entry"></param>
		/// <returns></returns>
		XPCommandToolbar GetReminderToolbarCommands(ListBox a_listbox, XPReminderEntry a_entry, bool a_isContextMenu)
		{
			// Handles one reminder at a time; several selected rows yield null, which the delete
			// path tolerates.
			if(a_listbox == null || a_listbox.SelectedItems.Count > 1) { return null; }

			XPCommandToolbarId id = a_isContextMenu ? XPCommandToolbarId.ReminderEntryMenu : XPCommandToolbarId.ReminderEntryToolbar;
			// The context, before and after callbacks are the reminder ones: confirmation and
			// dialogs, the execution source, and the status-bar message.
			XPCommandToolbar<XPReminderEntry> toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPReminderEntry>(
				id, ReminderToolbar_NewContext, ReminderToolbar_BeforeExecute, ReminderToolbar_AfterExecute, null, SynchronizationContext.Current);
			toolbar.GetCommands(a_entry, true);
			return toolbar;
		}


		/// <summary>
		/// All-Reminder im Journal
		/// </summary>
		/// <param name="a_group"></param>
		/// <returns></returns>
		XPCommandToolbar GetReminderGroupToolbarCommands(XPReminderGroup a_group)
		{
			// Group toolbars get no after-execute callback, so no status-bar message follows their
			// commands.
			var toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPReminderGroup>(
				XPCommandToolbarId.ReminderGroupItem, ReminderToolbar_NewContext, ReminderToolbar_BeforeExecute, null, null, SynchronizationContext.Current);
			toolbar.GetCommands(a_group, false);
			return toolbar;
		}


		/// <summary>
		/// All-Reminder im Journal
		/// </summary>
		/// <param name="a_group"></param>
		/// <returns></returns>
		XPCommandToolbar GetAppointmentGroupToolbarCommands(XPAppointmentGroup a_group)
		{
			// Uses the reminder group toolbar id, with the appointment group as its context.
			var toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPAppointmentGroup>(
				XPCommandToolbarId.ReminderGroupItem, ReminderToolbar_NewContext, ReminderToolbar_BeforeExecute, null, null, SynchronizationContext.Current);
			toolbar.GetCommands(a_group, false);
			//Set the started information in XPCommand
			foreach(var command in toolbar.Collection)
			{
				// ReminderToolbar_NewContext reads this key as a DateTime for ReminderAdd and uses
				// it as the time at which to create the reminder.
				command.SetCommandData("CreateReminderCommandData", a_group.Group);
			}
			return toolbar;
		}


		/// <summary>
		///  Reminder-Multi-Selection im Journal
		/// </summary>
		/// <param name="a_listbox"></param>
		/// <param name="a_entries"></param>
		/// <returns></returns>
		XPCommandToolbar GetReminderToolbarCommandsMulti(ListBox a_listbox, List<XPReminderEntry> a_entries)
		{
			// Needs at least two selected rows and two entries. For example, three selected rows
			// with only one reminder entry give null.
			if(a_listbox == null || a_listbox.SelectedItems.Count < 2 || a_entries.Count < 2) { return null; }

			var toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<List<XPReminderEntry>>(
				XPCommandToolbarId.ReminderEntryMultiMenu, ReminderToolbar_NewContext, ReminderToolbar_BeforeExecute, ReminderToolbar_AfterExecute, null, SynchronizationContext.Current);
			toolbar.GetCommands(a_entries, true);
			return toolbar;
		}

		#endregion // ReminderEntry Toolbar-Helper

		#endregion // Toolbar-Helper


		#region Default Action

		/// <summary>
		/// ExecuteJournalEntryDefaultActionAsync
		/// </summary>
		/// <param name="a_journalEntry"></param>
		async void ExecuteJournalEntryDefaultActionAsync(XPJournalEntry a_journalEntry)
		{
			// The RelayCommand calls this as async void. The awaited method catches its own
			// exceptions and receives the SynchronizationContext captured here for the toolbar.
			await ExecuteJournalEntryDefaultAction(a_journalEntry, SynchronizationContext.Current);
		}


		async Task ExecuteJournalEntryDefaultAction(XPJournalEntry a_journalEntry, SynchronizationContext a_synchronizationContext)
		{
			XPCommandToolbar<XPJournalEntry> toolbar = null;
			try
			{
				// The entry's base guid is logged, and logged again if no toolbar could be
				// created.
				MasterViewModel.Instance.Logger.INFO("Execute default action for JournalEntry: {0}", a_journalEntry.BaseEntry.Guid);
				// Only OnBeforeExecute is attached, so the default command marks the entry as read
				// and gets the execution source, but no OnNewContext callback runs.
				toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPJournalEntry>(
					XPCommandToolbarId.JournalItem, null, OnBeforeExecute, null, null, a_synchronizationContext);
				if(toolbar == null)
				{
					MasterViewModel.Instance.Logger.INFO("Execute default action for JournalEntry: {0}: Toolbar is EMPTY!!!", a_journalEntry.BaseEntry.Guid);
					return;
				}

				// With no default command, ExecuteAsync is called on null; the resulting
				// exception is logged and shown below.
				await toolbar.GetDefaultCommand(a_journalEntry, true).ExecuteAsync();
			}
			catch (Exception ex)
			{
				// Errors are both logged as warnings and shown to the user.
				MasterViewModel.Instance.Logger.WARNING(ex);
				Messenger.Default.Send(ex, MessengerToken.ShowError);
			}
			finally
			{
				// The toolbar is disposed on every path, including the early return and a failed
				// command.
				toolbar?.SmartDispose();
			}
		}


		async void ExecuteMeetingEntryDefaultActionAsync(Tuple<XPMeetingGroup, XPMeetingEntry> a_meetingEntry)
		{
			// Only the meeting entry from the tuple is used.
			await ExecuteMeetingEntryDefaultAction(a_meetingEntry.Item2, SynchronizationContext.Current);
		}


		async Task ExecuteMeetingEntryDefaultAction(XPMeetingEntry a_meetingEntry, SynchronizationContext a_synchronizationContext)
		{
			XPCommandToolbar<XPMeetingEntry> toolbar = null;
			try
			{
				// No callbacks are attached; the toolbar only supplies the open command for the
				// entry.
				toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPMeetingEntry>(
					XPCommandToolbarId.JournalMeetingItem, null, null, null, null, a_synchronizationContext);
				if(toolbar == null) { return; }
				// Commands are loaded first so that the Active or Scheduled open command can be
				// picked from the collection; entries in other groups run nothing.
				toolbar.GetCommands(a_meetingEntry, true);

				//Show "MeetingJournalEntries" window instead of "EditAppointment" window
				if(a_meetingEntry.Group == XPMeetingEntry.MeetingGroup.Active)
				{
					// If the collection lacks that command, FirstOrDefault gives null and the call
					// throws into the catch below.
					await toolbar.Collection.FirstOrDefault(a_cmd => a_cmd.CommandId == ATCommandId.JournalOpenActiveMeeting).ExecuteAsync();
				}
				else if(a_meetingEntry.Group == XPMeetingEntry.MeetingGroup.Scheduled)
				{
					await toolbar.Collection.FirstOrDefault(a_cmd => a_cmd.CommandId == ATCommandId.JournalOpenScheduledMeeting).ExecuteAsync();
				}
			}
			catch(Exception ex)
			{
				MasterViewModel.Instance.Logger.WARNING(ex);
				Messenger.Default.Send(ex, MessengerToken.ShowError);
			}
			finally
			{
				toolbar?.SmartDispose();
			}
		}


		async void ExecuteAppointmentEntryDefaultActionAsync(Tuple<XPAppointmentGroup, XPAppointmentEntry> a_appointmentEntry)
		{
			await ExecuteAppointmentEntryDefaultAction(a_appointmentEntry.Item2, SynchronizationContext.Current);
		}


		async Task ExecuteAppointmentEntryDefaultAction(XPAppointmentEntry a_appointmentEntry, SynchronizationContext a_synchronizationContext)
		{
			XPCommandToolbar<XPAppointmentEntry> toolbar = null;

			try
			{
				toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPAppointmentEntry>(
					XPCommandToolbarId.JournalAppointmentItem, null, null, null, null, a_synchronizationContext);
				if(toolbar == null) { return; }
				// Loads the appointment commands so that the one matching the appointment type can
				// be looked up.
				toolbar.GetCommands(a_appointmentEntry, true);

				// An Outlook or Office 365 appointment opens in its own client, a Notes appointment shows
				// the reminder; other types do nothing.
				if(a_appointmentEntry.Type == XPAppointmentType.Outlook)
				{
					await toolbar.Collection.FirstOrDefault(a_cmd => a_cmd.CommandId == ATCommandId.JournalOpenOutlookAppointment).ExecuteAsync();
				}
				else if (a_appointmentEntry.Type == XPAppointmentType.Office365)
				{
					await toolbar.Collection.FirstOrDefault(a_cmd => a_cmd.CommandId == ATCommandId.JournalOpenOffice365Appointment).ExecuteAsync();
				}
				else if (a_appointmentEntry.Type == XPAppointmentType.Notes)
				{
					await toolbar.Collection.FirstOrDefault(a_cmd => a_cmd.CommandId == ATCommandId.ReminderShow).ExecuteAsync();
				}
			}
			catch(Exception ex)
			{
				MasterViewModel.Instance.Logger.WARNING(ex);
				Messenger.Default.Send(ex, MessengerToken.ShowError);
			}
			finally
			{
				toolbar?.SmartDispose();
			}
		}


		async void ExecuteReminderEntryDefaultActionAsync(XPReminderEntry a_reminderEntry)
		{
			// Same wrapper pattern as the journal entry default action.
			await ExecuteReminderEntryDefaultAction(a_reminderEntry, SynchronizationContext.Current);
		}


		async Task ExecuteReminderEntryDefaultAction(XPReminderEntry a_reminderEntry, SynchronizationContext a_synchronizationContext)
		{
			XPCommandToolbar<XPReminderEntry> toolbar = null;
			try
			{
				MasterViewModel.Instance.Logger.INFO("Execute default action for ReminderEntry: {0}", a_reminderEntry.Id);
				// Uses the ReminderEntryMenu toolbar with all reminder callbacks, so whichever
				// default command runs goes through the reminder dialog, confirmation and
				// status-bar handling.
				toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPReminderEntry>(
					XPCommandToolbarId.ReminderEntryMenu, ReminderToolbar_NewContext, ReminderToolbar_BeforeExecute, ReminderToolbar_AfterExecute, null, a_synchronizationContext);
				if(toolbar == null)
				{
					MasterViewModel.Instance.Logger.INFO("Execute default action for ReminderEntry: {0}: Toolbar is EMPTY!!!", a_reminderEntry.Id);
					return;
				}

				// As with journal entries, a missing default command ends in the catch.
				await toolbar.GetDefaultCommand(a_reminderEntry, true).ExecuteAsync();
			}
			catch(Exception ex)
			{
				MasterViewModel.Instance.Logger.WARNING(ex);
				Messenger.Default.Send(ex, MessengerToken.ShowError);
			}
			finally
			{
				toolbar?.SmartDispose();
			}
		}


		/// <summary>
		/// ReminderToolbar GetCommandList: NewContext
		/// </summary>
		Task<bool> ReminderToolbar_NewContext(XPCommandToolbar a_commandToolbar, XPCommand a_command)
		{
			// Filled by the window-creating callback of a ReminderCallbackMessage; the message
			// handler has to create the window during Send before Show is called.
			Window reminderDialog = null;
			switch(a_command.CommandId)
			{
				case ATCommandId.ReminderDelete:
					// Confirmation is asked with YesNoCancel; only Yes lets the delete run.
					return Task.FromResult(AskForCanDeleteReminder(a_command.CommandId));

				case ATCommandId.ReminderEdit:
				{
					// Edit opens the reminder dialog for the command's entry; the cast requires
					// the context to be a single reminder entry.
					var reminderMessage = new ReminderCallbackMessage(Application.Current.MainWindow, (XPReminderEntry) a_command.CommandContext, a_wnd => reminderDialog = a_wnd);
					Messenger.Default.Send(reminderMessage);
					reminderDialog.Show();
					//We handle showing on our own
					return Task.FromResult(false);
				}
				case ATCommandId.ReminderAdd:
				{
					DateTime? createReminderParam = null;	//Reminder calendar create at clicked time
					// GetAppointmentGroupToolbarCommands stores this value on its commands; when
					// it is absent, the dialog gets null and no preset time.
					if(a_command.GetCommandData("CreateReminderCommandData", out DateTime param))
					{
						createReminderParam = param;
					}
	
					// Creates a new reminder against the whole model rather than against a
					// particular entry.
					var message = new ReminderCallbackMessage(Application.Current.MainWindow, MasterViewModel.Instance.Model, a_wnd => reminderDialog = a_wnd, createReminderParam);
					Messenger.Default.Send(message);
					reminderDialog.Show();
					//We handle showing on our own
					return Task.FromResult(false);
				}
				default:
					return Task.FromResult(true);
			}
		}


		static void ReminderToolbar_BeforeExecute(XPCommandToolbar a_commandToolbar, XPCommand a_command)
		{
			// Same source stamp as AppointmentToolbar_BeforeExecute; it is static because it uses
			// no instance state.
			a_command.SetCommandData("CommandExecutionSource", CommandExecutionSource.XPAppointmentViewModel);
		}


		/// <summary>
		/// Shows Messages
		/// </summary>
		void ReminderToolbar_AfterExecute(XPCommandToolbar a_commandToolbar, XPCommand a_command)
		{
			try
			{
				// The subject comes from a single reminder or from a one-element list; larger
				// lists and other contexts leave it empty.
				string subject = "";
				if (a_command.CommandContext is XPReminderEntry)
				{
					subject = ((XPReminderEntry)a_command.CommandContext).Subject;
				}
				else
				{
					List<XPReminderEntry> entries = a_command.CommandContext as List<XPReminderEntry>;
					if (entries != null && entries.Count == 1)
					{
						subject = entries[0].Subject;
					}
				}

				string messageFormat = "";
				// Only delete and set done or not done produce a message; other commands leave the
				// format empty and nothing is sent.
				switch (a_command.CommandId)
				{
					case ATCommandId.ReminderDelete:
					messageFormat = CALBEREL.XPhone.Properties.Resource.ReminderMessage_Deleted;
					break;
					case ATCommandId.ReminderSetDone:
					messageFormat = CALBEREL.XPhone.Properties.Resource.ReminderMessage_SetDone;
					break;
					case ATCommandId.ReminderSetNotDone:
					messageFormat = CALBEREL.XPhone.Properties.Resource.ReminderMessage_SetNotDone;
					break;
				}

				string message = "";
				if (!string.IsNullOrEmpty(messageFormat))
				{
					if (string.IsNullOrEmpty(subject))
					{
						// Without a subject, the quoted placeholder and its trailing space are cut
						// out; for example, a format like "Reminder '{0}' deleted" becomes
						// "Reminder deleted".
						message = messageFormat.Replace("'{0}' ", "");
					}
					else
					{
						message = string.Format(messageFormat, subject);
					}
				}
				if(!string.IsNullOrEmpty(message))
				{
					Messenger.Default.Send(message, MessengerToken.NotificationMessage);	//Only for Status-Bar
				}
			}
			catch(Exception a_e)
			{
				// Failures while building the message are only traced, not shown.
				MasterViewModel.Instance.Logger.TRACE(a_e);
			}
		}
		#endregion Default Action


		#region Helper-Methods

		/// <summary>
		/// TryExecuteSetToRead
		/// </summary>
		void TryExecuteSetToRead(XPCommandToolbar a_toolbar)
		{
			try
			{
				// A single-entry journal toolbar passes its context entry, and a multiselect one
				// passes each entry of its list; other toolbars do nothing.
				var jTB = a_toolbar as XPCommandToolbar<XPJournalEntry>;
				if(jTB != null)
				{
					// With the null-conditional invoke, nothing happens when the helper was built
					// without a callback.
					m_executeSetToRead?.Invoke(jTB.Context);
				}
				else // Multi-Select
				{
					var jTB2 = a_toolbar as XPCommandToolbar<List<XPJournalEntry>>;
					if(jTB2 != null)
					{
						// Each selected entry is marked in list order.
						foreach(XPJournalEntry jEntry in jTB2.Context) { m_executeSetToRead?.Invoke(jEntry); }
					}
				}
			}
			catch(Exception a_e)
			{
				// A failure to mark an entry as read is traced and does not stop the command.
				MasterViewModel.Instance.Logger.TRACE(a_e);
			}
		}


		/// <summary>
		/// AskForCanDeleteJournalEntry
		/// </summary>
		/// <param name="a_commandId"></param>
		/// <returns></returns>
		static bool AskForCanDeleteJournalEntry(ATCommandId a_commandId)
		{
			// The dialog reports its answer through the callback, and result is read right after
			// Send. Only an answer given during Send counts; None, No and Cancel all return false.
			var result = MessageBoxResult.None;
			switch(a_commandId)
			{
				case ATCommandId.JournalRemoveEntry:
					Messenger.Default.Send(new MessageDialogMessage(CALBEREL.XPhone.Properties.Resource.Journal_DeleteEntryMessage, CALBEREL.XPhone.Properties.Resource.Journal_DeleteEntryTitle,
						MessageBoxButton.YesNoCancel, a_result => result = a_result));
					return result == MessageBoxResult.Yes;
				case ATCommandId.JournalRemoveEntryMultiselect:
					Messenger.Default.Send(new MessageDialogMessage(CALBEREL.XPhone.Properties.Resource.Journal_DeleteMultiEntryMessage, CALBEREL.XPhone.Properties.Resource.Journal_DeleteMultiEntryTitle,
						MessageBoxButton.YesNoCancel, a_result => result = a_result));
					return result == MessageBoxResult.Yes;
			}
			// Any other command id is refused.
			return false;
		}


		/// <summary>
		/// AskForCanDeleteReminder
		/// </summary>
		/// <param name="a_commandId"></param>
		/// <returns></returns>
		static bool AskForCanDeleteReminder(ATCommandId a_commandId)
		{
			// Same pattern as AskForCanDeleteJournalEntry, for the single reminder delete id.
			var result = MessageBoxResult.None;
			switch(a_commandId)
			{
				case ATCommandId.ReminderDelete:
					Messenger.Default.Send(new MessageDialogMessage(CALBEREL.XPhone.Properties.Resource.Reminder_DeleteEntryMessage, CALBEREL.XPhone.Properties.Resource.Reminder_DeleteEntryTitle,
						MessageBoxButton.YesNoCancel, a_result => result = a_result));
					return result == MessageBoxResult.Yes;
			}
			return false;
		}


		/// <summary>
		/// ExecuteDeleteEntry: Ausgewählten Eintrag oder alle ausgewählen Einträge löschen
		/// </summary>
		void ExecuteDeleteEntry(object a_param)
		{
			try
			{
				// The view passes the ListBox as the command parameter so that the selection can
				// be read here.
				ListBox listBox = a_param as ListBox;
				if(listBox == null) { return; }

				// Single and multiple selection are handled separately; with nothing selected,
				// neither branch runs.
				bool multiSelect = listBox.SelectedItems.Count > 1;
				//
				// Einzelselektion
				//
				if(!multiSelect && listBox.SelectedItem != null)
				{
					// The row type decides the delete path: journal entry, meeting (through its
					// journal entry) or reminder; the first match returns.
					XPJournalEntry jEntry1 = listBox.SelectedItem as XPJournalEntry;
					if(jEntry1 != null) { ExecuteDeleteJournalEntry(jEntry1); return; }

					Tuple<XPMeetingGroup, XPMeetingEntry> jEntry2 = listBox.SelectedItem as Tuple<XPMeetingGroup, XPMeetingEntry>;
					if(jEntry2 != null) { ExecuteDeleteJournalEntry(jEntry2.Item2.JournalEntry); return; }

					Tuple<XPReminderGroup, XPReminderEntry> jEntry3 = listBox.SelectedItem as Tuple<XPReminderGroup, XPReminderEntry>;
					if(jEntry3 != null) { ExecuteDeleteReminderEntry(listBox, jEntry3.Item2); return; }
				}

				//
				// Mehrfachselektion
				//
				else if(multiSelect)
				{
					//
					// Journaleinträge
					//
					List<XPJournalEntry> jEntryList1 = listBox.SelectedItems.OfType<XPJournalEntry>().ToList();
					// For a multiple selection, only the first kind found is deleted, checked in
					// the order journal, meeting, reminder. For example, a selection holding
					// journal entries and reminders removes only the journal entries.
					if(jEntryList1.Any()) { ExecuteDeleteJournalEntries(jEntryList1); return; }

					//
					// Meetingeinträge - Hier Journaleinträge verwenden
					//
					List<Tuple<XPMeetingGroup, XPMeetingEntry>> jEntryList2 = listBox.SelectedItems.OfType<Tuple<XPMeetingGroup, XPMeetingEntry>>().ToList();
					// Meetings without a journal entry are left out of the list.
					if(jEntryList2.Any()) { ExecuteDeleteJournalEntries(jEntryList2.Where(a_m => a_m.Item2?.JournalEntry != null).Select(a_m => a_m.Item2.JournalEntry).ToList()); return; }

					//
					// Reminder-Einträge
					//
					List<Tuple<XPReminderGroup, XPReminderEntry>> jEntryList3 = listBox.SelectedItems.OfType<Tuple<XPReminderGroup, XPReminderEntry>>().ToList();
					// Reminder tuples without an entry are dropped before the multi toolbar is
					// built, and that toolbar still needs two entries.
					if(jEntryList3.Any()) { ExecuteDeleteReminderEntries(listBox, jEntryList3.Where(a_m => a_m.Item2 != null).Select(a_m => a_m.Item2).ToList()); }
				}
			}
			catch(Exception ex) { Messenger.Default.Send(ex, MessengerToken.ShowError); }
		}


		void ExecuteDeleteJournalEntry(XPJournalEntry a_entryToDelete)
		{
			XPCommandToolbar<XPJournalEntry> toolbar = null;
			try
			{
				// Builds the single-entry context-menu toolbar for the entry so that its
				// JournalRemoveEntry command can be run.
				toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPJournalEntry>(
					XPCommandToolbarId.JournalItemMenu, OnNewContext, OnBeforeExecute, OnAfterExecute, null, SynchronizationContext.Current);
				toolbar.GetCommands(a_entryToDelete, true);
				// FirstOrDefault gives null when the toolbar does not offer removal for this
				// entry, and TryExecuteCommand then does nothing.
				var cmd = toolbar.Collection.FirstOrDefault(a_command => a_command.CommandId == ATCommandId.JournalRemoveEntry);
				TryExecuteCommand(cmd, a_entryToDelete);
			}
			finally
			{
				toolbar?.SmartDispose();
			}
		}


		void ExecuteDeleteJournalEntries(List<XPJournalEntry> a_entriesToDelete)
		{
			XPCommandToolbar<List<XPJournalEntry>> toolbar = null;
			try
			{
				// The multiselect toolbar takes the whole list as its context and is searched for
				// JournalRemoveEntryMultiselect.
				toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<List<XPJournalEntry>>(
					XPCommandToolbarId.JournalItemMultiselect, OnNewContext, OnBeforeExecute, OnAfterExecute, null, SynchronizationContext.Current);
				toolbar.GetCommands(a_entriesToDelete, true);
				var cmd = toolbar.Collection.FirstOrDefault(a_command => a_command.CommandId == ATCommandId.JournalRemoveEntryMultiselect);
				TryExecuteCommand(cmd, a_entriesToDelete);
			}
			finally
			{
				toolbar?.SmartDispose();
			}
		}


		void ExecuteDeleteReminderEntry(ListBox a_listBox, XPReminderEntry a_entryToDelete)
		{
			XPCommandToolbar toolbar = null;
			try
			{
				// Relies on the single-selection case of ExecuteDeleteEntry; with several rows
				// selected, the toolbar is null and nothing is deleted.
				toolbar = GetReminderToolbarCommands(a_listBox, a_entryToDelete, false);
				//Fire Delete command item, if exists in collection
				var cmd = toolbar?.Collection.FirstOrDefault(a_command => a_command.CommandId == ATCommandId.ReminderDelete);
				TryExecuteCommand(cmd, a_entryToDelete);
			}
			finally
			{
				toolbar?.SmartDispose();
			}
		}


		void ExecuteDeleteReminderEntries(ListBox a_listBox, List<XPReminderEntry> a_entriesToDelete)
		{
			XPCommandToolbar toolbar = null;
			try
			{
				// The toolbar is null when fewer than two entries remain, in which case nothing is
				// deleted.
				toolbar = GetReminderToolbarCommandsMulti(a_listBox, a_entriesToDelete);
				//Fire Delete command item, if exists in collection
				var cmd = toolbar?.Collection.FirstOrDefault(a_command => a_command.CommandId == ATCommandId.ReminderDelete);
				TryExecuteCommand(cmd, a_entriesToDelete);
			}
			finally
			{
				toolbar?.SmartDispose();
			}
		}


		void TryExecuteCommand(XPCommand a_cmd, object a_delete)
		{
			// The entry or list is passed as the parameter to both CanExecute and Execute; a
			// missing command or a refusal does nothing.
			if(a_cmd != null && a_cmd.CanExecute(a_delete)) { a_cmd.Execute(a_delete); }
		}

		#endregion Helper-Methods


		#region Data-Classes

		/// <summary>
		/// One menu helper serves every menu opened by this instance.
		/// </summary>
		readonly CommandsMenuHelper m_commandsMenuHelper = new CommandsMenuHelper();
		/// <summary>
		/// Optional; it is null when the parameterless constructor was used.
		/// </summary>
		readonly Action<XPJournalEntry> m_executeSetToRead;

		#endregion Data-Classes


		#region ViewModelProperty-Fields

		/// <summary>
		/// Backing fields for the lazily created ICommand properties; each is null until its
		/// property is first read.
		/// </summary>
		ICommand m_showJournalEntryActionsMenuCommand;
		ICommand m_journalEntryDefaultActionCommand;
		ICommand m_showMeetingEntryActionsMenuCommand;
		ICommand m_meetingEntryDefaultActionCommand;
		ICommand m_showReminderEntryActionsMenuCommand;
		ICommand m_showGroupActionsMenuCommand;
		ICommand m_reminderEntryDefaultActionCommand;
		ICommand m_showAppointmentEntryActionsMenuCommand;
		ICommand m_appointmentEntryDefaultActionCommand;
		ICommand m_deleteEntryCommand;

		#endregion ViewModelProperty-Fields
	}
}
