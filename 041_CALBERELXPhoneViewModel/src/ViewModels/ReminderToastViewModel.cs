/*
 * Drives the toast shown for one due reminder: a toolbar of reminder actions plus close and edit
 * commands. The constructor that takes an entry watches the command manager for execution errors.
 * It reports an error only when the failing command was tagged as run from a toast, and
 * OnBeforeExecute applies that tag. After a command runs, a short notification describes the
 * outcome. The parameterless constructor sets none of this up and leaves ReminderEntry null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Res = CALBEREL.XPhone.Properties.Resource;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
	public sealed class ReminderToastViewModel : ViewModel
	{
		#region Fields

		IReadOnlyList<XPCommand> m_toolbarCommands;
		ICommand m_closeCommand;
		ICommand m_editCommand;

		readonly ATPropertyObserver m_observer
		= ATPropertyObserver.Create (ATPropertyObserver.SourceReference.Weak);

		#endregion Fields

		#region Ctors

		public ReminderToastViewModel ()
		{ }

		public ReminderToastViewModel (XPReminderEntry a_reminderEntry)
		{
			ReminderEntry = a_reminderEntry;

			// Errors from commands started elsewhere, such as the dialog, are ignored here because
			// their source tag differs.
			m_observer.RegisterHandler<XPCommandManager> (XPCommandManager.CommandExecuteExceptionProperty, (a_commandManager, a_args) =>
			{
				var tuple = a_commandManager.CommandExecuteException;
				var commandExecuteException = tuple?.Item1;
				var commandData = tuple?.Item2;

				if ( commandExecuteException != null && commandData != null )
				{
					if ( commandData.GetCommandData<XPhone.Classes.CommonDeclarations.CommandExecutionSource> ("CommandExecutionSource", out var source)
						&& source == XPhone.Classes.CommonDeclarations.CommandExecutionSource.EventToast )
					{
						Messenger.Default.Send (commandExecuteException.Message, MessengerToken.ShowError);
					}
				}
			});

			m_observer.AddSource (MasterViewModel.Instance.Model.Main.CommandManager);

			// Not awaited. The toolbar arrives later through the ToolbarCommands change
			// notification.
			CreateToolbarAsync ();
		}

		#endregion Ctors


		#region Properties

		public IReadOnlyList<XPCommand> ToolbarCommands
		{
			get { return m_toolbarCommands; }
			private set { Set (() => ToolbarCommands, ref m_toolbarCommands, value); }
		}

		public XPReminderEntry ReminderEntry { get; }

		public ICommand CloseCommand
		{
			get { return m_closeCommand ?? (m_closeCommand = new RelayCommand (CloseToastWindow)); }
		}

		public ICommand EditCommand
		{
			get { return m_editCommand ?? (m_editCommand = new RelayCommand (ExecuteEditEntry)); }
		}

		#endregion Proeprties


		/// <summary>
		/// The contact search must finish first, because the toolbar variant depends on whether a
		/// contact with a non-empty default number was found.
		/// </summary>
		private async void CreateToolbarAsync ()
		{
			try
			{
				await ReminderEntry.SearchContactAsync ();

				var toolbarId = (ReminderEntry.Contact != null && !ReminderEntry.Contact.DefaultCTINumber.IsEmpty)
					? XPCommandToolbarId.ReminderToastWithContact
					: XPCommandToolbarId.ReminderToastWithoutContact;

				var toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPReminderEntry>
				(
					toolbarId,
					OnToastNewContext,
					OnBeforeExecute,
					OnAfterExecute
				);

				toolbar.GetCommands (ReminderEntry, true);

				ToolbarCommands = toolbar.Collection;
			} catch (Exception e)
			{
				MasterViewModel.Instance.Logger.WARNING (e);
			}
		}

		/// <summary>
		/// For ReminderEdit, a recipient is expected to hand the dialog window back synchronously
		/// through the callback during Send, because Show is called right after it. The method
		/// returns true for every command.
		/// </summary>
		private Task<bool> OnToastNewContext (XPCommandToolbar a_commandToolbar, XPCommand a_command)
		{
			if ( a_command.CommandId == ATCommandId.ReminderEdit )
			{
				Window reminderDialog = null;
				var callbackMsg = new ReminderCallbackMessage(Application.Current.MainWindow, (XPReminderEntry)a_command.CommandContext, a_wnd => reminderDialog = a_wnd);
				Messenger.Default.Send(callbackMsg);

				reminderDialog.Show();
			}

			return Task.FromResult (true);
		}

		/// <summary>
		/// Builds a separate entry toolbar only to obtain and run its default command for this
		/// entry, with OnToastNewContext as the context handler.
		/// </summary>
		private async void ExecuteEditEntry ()
		{
			var cmd = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPReminderEntry>
			(
				XPCommandToolbarId.ReminderEntryToolbar,
				OnToastNewContext
			).GetDefaultCommand (ReminderEntry);

			await cmd.ExecuteAsync ();
		}

		/// <summary>
		/// Takes the subject from a single entry or from a one-element list. The message is
		/// produced only for done, delete and postpone commands. Without a subject, "'{0}' " is
		/// stripped from the template, so a hypothetical "'{0}' postponed" becomes "postponed".
		/// Failures are only traced.
		/// </summary>
		private void OnAfterExecute (XPCommandToolbar a_xpCommandToolbar, XPCommand a_xpCommand)
		{
			try
			{
				string subjectReminder = "";
				if ( a_xpCommand.CommandContext is XPReminderEntry reminderEntry )
					subjectReminder = reminderEntry.Subject;
				else if ( a_xpCommand.CommandContext is List<XPReminderEntry> list && list.Count == 1 )
					subjectReminder = list [0].Subject;

				string reminderToastInfo = "";

				switch ( a_xpCommand.CommandId )
				{
					case ATCommandId.ReminderSetDone:
						reminderToastInfo = Res.ReminderMessage_SetDone;
						break;
					case ATCommandId.ReminderDelete:
						reminderToastInfo = Res.ReminderMessage_Deleted;
						break;
					case ATCommandId.ReminderDelayBy15Minutes:
					case ATCommandId.ReminderDelayBy30Minutes:
					case ATCommandId.ReminderDelayBy60Minutes:
					case ATCommandId.ReminderDelayTillTomorrow:
						reminderToastInfo = Res.ReminderMessage_Postponed;
						break;
				}

				string msg = "";

				if ( !string.IsNullOrEmpty (reminderToastInfo) )
					msg = string.IsNullOrEmpty (subjectReminder) ? reminderToastInfo.Replace ("'{0}' ", "") : string.Format (reminderToastInfo, subjectReminder);

				if ( !string.IsNullOrEmpty (msg) )
					Messenger.Default.Send (msg, MessengerToken.NotificationMessage);
			} catch (Exception exc)
			{
				MasterViewModel.Instance.Logger.TRACE (exc);
			}
		}

		private static void OnBeforeExecute (XPCommandToolbar a_commandToolbar, XPCommand a_command)
		{
			a_command.SetCommandData ("CommandExecutionSource", XPhone.Classes.CommonDeclarations.CommandExecutionSource.EventToast);
		}

		/// <summary>
		/// Closing goes through the reminder module for this entry. Errors are logged and not
		/// rethrown.
		/// </summary>
		private void CloseToastWindow ()
		{
			try
			{
				MasterViewModel.Instance.Contacts.Reminder.CloseToast (ReminderEntry);
			} catch (Exception e)
			{
				MasterViewModel.Instance.Logger.ERROR (e);
			}
		}

		public override void Cleanup ()
		{
			m_observer.SmartDispose ();

			base.Cleanup ();
		}

	}
}
