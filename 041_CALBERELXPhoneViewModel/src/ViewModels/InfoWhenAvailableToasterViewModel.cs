/*
 * Wraps an info-when-available toast for binding. It exposes a command toolbar built from the
 * command manager and a close command. Running any toolbar command closes the toast through the
 * same path as the close command. Failures while building the toolbar or closing are logged rather
 * than thrown.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
	public sealed class InfoWhenAvailableToasterViewModel : ViewModel
	{
		private IReadOnlyList<XPCommand> m_toolbarCommands;

		private RelayCommand m_closeCommand;

		public InfoWhenAvailableToasterViewModel()
		{
			// Required for Designer
		}

		public InfoWhenAvailableToasterViewModel(XPInfoWhenAvailableToast a_infoWhenAvailableToast)
		{
			Toast = a_infoWhenAvailableToast;
			// Toast must be assigned first, because CreateToolbar passes it to GetCommands.
			CreateToolbar();
		}

		public IReadOnlyList<XPCommand> ToolbarCommands
		{
			get => m_toolbarCommands;
			private set
			{
				// Equals on lists compares references, so assigning the same collection again
				// raises no PropertyChanged.
				if (Equals(m_toolbarCommands, value))
				{
					return;
				}
				m_toolbarCommands = value;
				RaisePropertyChanged(() => ToolbarCommands);
			}
		}

		public XPInfoWhenAvailableToast Toast { get; }

		/// <summary>
		/// The command is created on first access and then reused.
		/// </summary>
		public RelayCommand CloseCommand => m_closeCommand ?? (m_closeCommand = new RelayCommand(CloseToastWindow));

		private void CreateToolbar()
		{
			try
			{
				const XPCommandToolbarId l_toolbarId = XPCommandToolbarId.InfoWhenAvailableToast;
				// The synchronization context is captured on the constructing thread, and
				// OnAfterExecute is registered as the toolbar's after-execute callback.
				var l_commandToolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPInfoWhenAvailableToast>(
					l_toolbarId, null, null, OnAfterExecute, null, System.Threading.SynchronizationContext.Current);
				l_commandToolbar.GetCommands(Toast, true);
				ToolbarCommands = l_commandToolbar.Collection;
			}
			catch (Exception l_ex)
			{
				// If the toolbar cannot be built, ToolbarCommands stays null and the toast still
				// shows.
				MasterViewModel.Instance.Logger.WARNING(l_ex);
			}
		}

		/// <summary>
		/// Whichever command ran, the toast closes afterwards.
		/// </summary>
		private void OnAfterExecute(XPCommandToolbar a_xpCommandToolbar, XPCommand a_xpCommand)
		{
			CloseToastWindow();
		}

		private void CloseToastWindow()
		{
			try
			{
				// Backend Event muss nicht ausgelöst werden, Toaster wird vom Backend geschlossen
				Toast.Close();
			}
			catch (Exception l_ex)
			{
				MasterViewModel.Instance.Logger.ERROR(l_ex);
			}
		}
	}
}
