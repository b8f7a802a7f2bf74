/*
 * Wraps a journal toast for binding. The constructor builds the media command toolbar and
 * refreshes the partner contact. After any toolbar command runs, the journal entry is marked read
 * and the toast is removed. Errors are logged and not rethrown.
 */
using System;
using GalaSoft.MvvmLight.Command;
using CALBEREL.Atlas.Journal;
using CALBEREL.XPhone.Model;
using System.Collections.Generic;
using CALBEREL.XPhone.Extensions;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
	public sealed class JournalToasterViewModel : ViewModel
	{
		private IReadOnlyList<XPCommand>	m_mediaToolbarCommands;

		public JournalToasterViewModel(XPJournalToast a_journalToast)
		{
			Toast = a_journalToast;

			// The toolbar is built before the partner contact is refreshed. Toast is already set
			// because GetCommands reads it.
			CreateMediaToolbar();
			Toast.RefreshPartnerContact();
		}

		public IReadOnlyList<XPCommand> MediaToolbarCommands
		{
			get => m_mediaToolbarCommands;
			private set
			{
				if (Equals(m_mediaToolbarCommands, value))
				{
					return;
				}
				m_mediaToolbarCommands = value;
				RaisePropertyChanged(() => MediaToolbarCommands);
			}
		}

		public XPJournalToast Toast { get; }

		/// <summary>
		/// Falls back to Unknown when Toast is null.
		/// </summary>
		public ATComType ComType => Toast?.JournalEntry.BaseEntry.ComState.GetComType() ?? ATComType.Unknown;

		#region [DP] Methoden

		/// <summary>
		/// Because this method is public, it can be called again to rebuild the toolbar. The setter
		/// then notifies only if a different collection comes back.
		/// </summary>
		public void CreateMediaToolbar()
		{
			try
			{
				const XPCommandToolbarId l_toolbarId	= XPCommandToolbarId.JournalToast;
				var l_commandToolbar					= MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPJournalToast>(
					l_toolbarId, null, null, OnAfterExecute, null, System.Threading.SynchronizationContext.Current);
				l_commandToolbar.GetCommands(Toast, true);
				MediaToolbarCommands					= l_commandToolbar.Collection;
			}
			catch (Exception l_ex)
			{
				// This uses the inherited Logger rather than the master view model's logger. On
				// failure, MediaToolbarCommands keeps its previous value.
				Logger.WARNING(l_ex);
			}
		}

		/// <summary>
		/// This handler is async void, so exceptions are caught here because no caller can observe
		/// them.
		/// </summary>
		private async void OnAfterExecute(XPCommandToolbar a_xpCommandToolbar, XPCommand a_xpCommand)
		{
			try
			{
				// Removal waits until marking as read completes. If SetToRead throws, Remove is
				// skipped and the error goes to the journal log.
				await Toast.SetToRead();
				Toast.Remove();
			}
			catch (Exception l_ex)
			{
				XPLog.Journal.ERROR(l_ex);
			}
		}

		#endregion
	}
}
