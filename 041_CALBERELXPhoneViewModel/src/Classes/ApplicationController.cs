/*
 * Registers one shared command provider with the main command manager for many context types, and
 * dispatches UI requests that arrive as messages. `ApplicationControllerArgs` messages are moved
 * onto the UI thread and passed to `OnAction`, which switches on the state to exit the client,
 * activate the main window, open the configuration, contact card, federation request or presence
 * dialogs, or start and stop the team panel. Each window is obtained by sending a
 * `ViewFactoryCallbackMessage` whose callback stores the created window. The code right after each
 * send uses that window, so the callback must have run by the time `Send` returns. The team panel
 * window and the open configuration dialog are kept in fields, and `Dispose` unregisters every
 * messenger handler the constructor added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Events;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.User;
using CALBEREL.XPhone.DesktopSharing;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Converter;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel.CommandProviders;
using CALBEREL.XPhone.ViewModel.MessengerArgs;
using CALBEREL.XPhone.ViewModel.ViewModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Threading;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;

namespace CALBEREL.XPhone.ViewModel.Classes
{
	public sealed class ApplicationController : IDisposable
	{
		#region Constructor

		/// <summary>
		/// In design mode this returns before anything is registered. If command-manager setup
		/// throws, the error is logged and the constructor returns early, so none of the messenger
		/// handlers below are registered.
		/// </summary>
		public ApplicationController()
		{
			if (ViewModelBase.IsInDesignModeStatic)
			{
				return;
			}

			try
			{
			    var commander = MasterViewModel.Instance;
			    var cmdManager = commander.Model.Main.CommandManager;

                // With no command manager, no providers or observer are set up, but the messenger
                // handlers below are still registered.
                if(cmdManager != null) {
                    m_commandProvider = new CommandProvider();
                    // The same `m_commandProvider` instance serves every context type listed here,
                    // and `Dispose` disposes it once.
                    cmdManager.RegisterCommandProvider<XPContact>(m_commandProvider);
                    cmdManager.RegisterCommandProvider<IEnumerable<XPContact>>(m_commandProvider);
                    cmdManager.RegisterCommandProvider<XPJournalEntry>(m_commandProvider);
                    cmdManager.RegisterCommandProvider<XPJournalToast>(m_commandProvider);
                    cmdManager.RegisterCommandProvider<XPCMember>(m_commandProvider);
                    cmdManager.RegisterCommandProvider<XPConversation>(m_commandProvider);
                    cmdManager.RegisterCommandProvider<Tuple<XPContact, String>>(m_commandProvider);
                    cmdManager.RegisterCommandProvider<String>(m_commandProvider);
                    cmdManager.RegisterCommandProvider<CLSGroup>(m_commandProvider);
                    cmdManager.RegisterCommandProvider<XPEmptyContext>(m_commandProvider);
                    cmdManager.RegisterCommandProvider<XPFederationContactRequest>(m_commandProvider);
                    cmdManager.RegisterCommandProvider<XPCToast>(m_commandProvider);

                    // `XPContact` and `String` contexts get a second provider from the dashboard
                    // on top of the shared one.
                    cmdManager.RegisterCommandProvider<XPContact>(commander.Dashboard.CommandProvider);
                    cmdManager.RegisterCommandProvider<Label>(m_commandProvider);
                    cmdManager.RegisterCommandProvider<String>(commander.Dashboard.CommandProvider);

                    // <WDS>
                    var dashboardWdsCommandProvider = new XPWdsCommandProvider(commander.Model.Main);
                    // The WDS provider is added for conversation, member and toast contexts, which
                    // therefore have two providers each.
                    cmdManager.RegisterCommandProvider<XPConversation>(dashboardWdsCommandProvider);
                    cmdManager.RegisterCommandProvider<XPCMember>(dashboardWdsCommandProvider);
                    cmdManager.RegisterCommandProvider<XPCToast>(dashboardWdsCommandProvider);
                    // </WDS>

                    m_observer.RegisterHandler<XPCommandManager>(XPCommandManager.CommandLongRunningProperty, (a_cmdManager, a_args) => OnAction(new ApplicationControllerArgs(this, ApplicationControllerState.ProcessLongRunningExecutionNotification, cmdManager.CommandLongRunning)));
                    m_observer.AddSource(cmdManager, ATPropertyObserver.SourceReference.Default);
                }
			}
			catch (Exception ex)
			{
				MasterViewModel.Instance.Logger.ERROR(ex);
				return;
			}

			// Messages from any thread are queued onto the UI dispatcher, or run at once if
			// already on it. Every `Send` call that does not execute directly ends up here.
			Messenger.Default.Register<ApplicationControllerArgs>(this, a_arg => DispatcherHelper.CheckBeginInvokeOnUI(() => OnAction(a_arg)));
			// Unlike the handler above, this one calls `OnAction` directly on the sender's thread,
			// without dispatching.
			Messenger.Default.Register<Tuple<XPContact, XPUserPresence, Window>>(this, a_arg => OnAction(new ApplicationControllerArgs(this, ApplicationControllerState.OpenContactPresenceInfo, a_arg)));
			// The device selector asks for the device settings with this token.
			Messenger.Default.Register<bool>(this, ApplicationControllerState.OpenDeviceManager, a_open => Send(this, ApplicationControllerState.OpenDeviceManager));
			// The `Boolean` payload is ignored; only the token selects which configuration page
			// set opens.
			Messenger.Default.Register<Boolean>(this, ApplicationControllerState.ShowConfigurationDialog, a_selector => ProcessConfiguration(ConfigurationOption.ConfigurationPages));
			Messenger.Default.Register<Boolean>(this, ApplicationControllerState.SwitchInterpreterLanguage, a_selector => ProcessConfiguration(ConfigurationOption.InterpreterExtension));
		}

		#endregion

		#region Commands

		/// <summary>
		/// True only while `ProcessConfiguration` is blocked inside `ShowDialog`.
		/// </summary>
		public Boolean IsConfigurationDialogOpen { get; set; }

		/// <summary>
		/// Runs the action synchronously only when asked to and when already on the UI thread.
		/// Otherwise it goes through the messenger and the dispatcher handler. For example,
		/// `Send(x, Exit)` from a worker thread is always queued.
		/// </summary>
		public void Send(Object a_sender, ApplicationControllerState a_state, Object a_value = null, Boolean a_executeNowIfPossible = false)
		{
			var arg = new ApplicationControllerArgs(a_sender, a_state, a_value);
			if (a_executeNowIfPossible && DispatcherHelper.UIDispatcher.CheckAccess())
				OnAction(arg);
			else
				Messenger.Default.Send(arg);
		}

		/// <summary>
		/// Because this is async void, every exception is caught here, logged and shown through the
		/// `ShowError` token. States with no case are ignored.
		/// </summary>
		private async void OnAction(ApplicationControllerArgs a_arg)
		{
			try
			{
				if (a_arg == null) throw new Exception("Null ApplicationControllerArgs argument on OnAction(...) call.");

				switch (a_arg.State)
				{
					// Exit is the only case that is awaited, so any code after the switch
					// would run after the client has shut down.
					case ApplicationControllerState.Exit: await MasterViewModel.Instance.ShutdownClientAndDisableAppbarMode(); break;
					case ApplicationControllerState.OpenPrincipal: ProcessPrincipal(a_arg); break;
					case ApplicationControllerState.OpenDeviceManager: ProcessConfiguration(ConfigurationOption.DeviceManager); break;
					case ApplicationControllerState.OpenConfiguration:
						// Any other value, including null, opens all configuration options.
						if (a_arg.Value is ConfigurationOption)
						{
							var option = (ConfigurationOption)a_arg.Value;
							ProcessConfiguration(option);
						}
						else
						{
							ProcessConfiguration(ConfigurationOption.All);
						}
						break;
					case ApplicationControllerState.ShowConfigurationDialog: ProcessConfiguration(ConfigurationOption.ConfigurationPages); break;
					case ApplicationControllerState.OpenContactCard: ProcessOpenContactCard(a_arg); break;
					case ApplicationControllerState.FederationOpenContactRequest: ProcessOpenFederationContactRequest(a_arg); break;
					case ApplicationControllerState.OpenContactPresenceInfo: ProcessOpenContactPresenceInfo(a_arg); break;
					case ApplicationControllerState.BringIntoFront: ConversationsViewManager.BringToTop(a_arg.Value); break;
					case ApplicationControllerState.ProcessLongRunningExecutionNotification: ProcessLongRunningExecutionNotification(a_arg); break;
					case ApplicationControllerState.StartTeamPanel: ProcessStartTeamPanel(a_arg.Value); break;
					case ApplicationControllerState.ExitTeamPanel: ProcessTeamPanelShutDown(a_arg.Value); break;
				}
			}
			catch (Exception ex)
			{
				MasterViewModel.Instance.Logger.ERROR(ex);
				Messenger.Default.Send<Exception>(ex, MessengerToken.ShowError);
			}
		}

		/// <summary>
		/// Restores a minimized main window before activating it. It does nothing when there is no
		/// main window.
		/// </summary>
		private static void ProcessPrincipal(ApplicationControllerArgs a_arg)
		{
			if (a_arg.State == ApplicationControllerState.OpenPrincipal)
			{
				var wnd = Application.Current.MainWindow;
				if (wnd != null)
				{
					if (wnd.WindowState == WindowState.Minimized)
					{
						wnd.WindowState = WindowState.Normal;
					}
					wnd.Activate();
				}
			}
		}

		private void ProcessLongRunningExecutionNotification(ApplicationControllerArgs a_arg)
		{
			// The value must be a `Boolean`, or the cast throws and `OnAction` reports the error.
			var longRunningNotificationMessage = new LongRunningNotificationMessage(Application.Current.MainWindow, (Boolean)a_arg.Value);
			Messenger.Default.Send(longRunningNotificationMessage);
		}

		/// <summary>
		/// Only one configuration dialog at a time: while one is open, further requests return
		/// without effect.
		/// </summary>
		private void ProcessConfiguration(ConfigurationOption a_option)
		{
			if (m_configurationDialog != null) return;
			// The callback stores the dialog, which the next lines rely on being non-null.
			Messenger.Default.Send(ViewFactoryCallbackMessage.CreateConfigurationDialog(a_wnd => m_configurationDialog = (IConfigurationDialog)a_wnd, Application.Current.MainWindow, MasterViewModel.Instance.Logger));
			IsConfigurationDialogOpen = true;
			// `ShowDialog` blocks until the dialog closes. Only then are the field and flag reset,
			// which re-enables later requests.
			m_configurationDialog.ShowDialog(a_option, IntPtr.Zero);
			m_configurationDialog = null;
			IsConfigurationDialogOpen = false;
		}

		private void ProcessOpenContactCard(ApplicationControllerArgs a_arg)
		{
			// A value of the wrong type is dropped silently.
			if (!(a_arg.Value is OpenContactCardArgs contactCardArgs)) return;
			var viewmodel = new ContactCardViewModel(contactCardArgs.Model);
		    Window contactCardWindow = null;

			Messenger.Default.Send(
			    ViewFactoryCallbackMessage.CreateContactCard(a_wnd => contactCardWindow = a_wnd, viewmodel, contactCardArgs.Owner,
			        contactCardArgs.ExecutedFromTeamPanel));
		 
		 	// preload the photo
		 	XPContactToImageConverter.Instance.Convert(contactCardArgs.Model.Contact);		 
		 
		 	// The contact card opens modeless, while the federation request below opens modally.
		 	contactCardWindow.Show();
		}

		private void ProcessOpenFederationContactRequest(ApplicationControllerArgs a_arg)
		{
			if (!(a_arg.Value is OpenFederationContactRequestArgs requestArgs)) return;
		    var viewmodel = new FederationContactRequestDialogViewModel(requestArgs.Request, requestArgs.Model);
		    Window requestWindow = null;

			Messenger.Default.Send(
			    ViewFactoryCallbackMessage.CreateFederationContactRequestDialog(a_wnd => requestWindow = a_wnd, viewmodel, requestArgs.Owner,
			        requestArgs.ExecutedFromTeamPanel));

		 	// preload the photo
		 	XPContactToImageConverter.Instance.Convert(requestArgs.Request.Contact);		 
		 
			requestWindow.ShowDialog();
		}

		private void ProcessTeamPanelShutDown(Object a_disableAppbarMode)
		{
			try
			{
				var disableAppBarMode = false;
				// A value that is not a `Boolean` leaves app-bar mode enabled (`false`).
				if (a_disableAppbarMode is Boolean dasABoolean)
				{
					disableAppBarMode = dasABoolean;
				}

				// Settings are saved before the exit message, and only for a panel that has
				// actually started.
				if (m_teamPanelMainWindow != null && m_teamPanelMainWindow.TeamPanelIsStarted)
				{
					MasterViewModel.Instance.Logger.TRACE("Shutting down Team Panel");
					SaveTeamPanelSettings();
					Messenger.Default.Send(TeamPanelMessage.ExitTeamPanel(disableAppBarMode));
				}
			}
			catch (Exception ex)
			{
				MasterViewModel.Instance.Logger.ERROR(ex);
			}
		}

		private void SaveTeamPanelSettings()
		{
			// The same started-panel check protects callers other than the shutdown path.
			if (m_teamPanelMainWindow != null && m_teamPanelMainWindow.TeamPanelIsStarted)
			{
			    var userSettings =
			        MasterViewModel.Instance.Configuration?.AppDataRoaming;
			    if (userSettings != null) {
			        // Any start mode other than StartByRequest is stored as StartWithConnectClient.
			        Messenger.Default.Send(TeamPanelMessage.SaveTeamPanelSettings(TeamPanelHelper.IsAppBarModeActive,
			            userSettings.StartTeamPanelWithXPhoneClient == ATUserTeamPanelStartMode.StartByRequest
			                ? ATUserTeamPanelStartMode.StartByRequest
			                : ATUserTeamPanelStartMode.StartWithConnectClient));
			    }
			}
		}

		private void ProcessStartTeamPanel(Object a_showAsActivated)
		{
			// A missing or non-`Boolean` value means the panel is shown activated.
			var showAsActivated = true;
			if (a_showAsActivated is Boolean aDasBoolean)
			{
				showAsActivated = aDasBoolean;
			}

			ProcessStartTeamPanel(showAsActivated);
		}

		private void ProcessStartTeamPanel(Boolean a_showAsActivated)
		{
			MasterViewModel.Instance.Logger.TRACE("Start Team Panel");

			// An existing panel is never recreated. It is only shown again when it is not already
			// extended.
			if (m_teamPanelMainWindow != null)
			{
				if (!TeamPanelHelper.IsPanelExtended)
				{
					Messenger.Default.Send(TeamPanelMessage.TeamPanelShowPanel());
				}
				return;
			}

			try
			{
			    Window window = null;
			    Messenger.Default.Send(
			        ViewFactoryCallbackMessage.CreateTeamPanelMain(a_wnd => window = a_wnd));
			    // If the factory yields no `ITeamPanelMain`, the field stays null and a later
			    // start tries again.
			    m_teamPanelMainWindow = window as ITeamPanelMain;
			    if (m_teamPanelMainWindow == null) {
			        return;
			    }
			    ((Window)m_teamPanelMainWindow).Closing += TeamPanelWindowClosing;

				// `ShowActivated` is cleared only for this first `Show` and then set back to true,
				// so later shows activate the window.
				if (!a_showAsActivated)
				{
					window.ShowActivated = false;
				}
				window.Show();
				window.ShowActivated = true;
			}
			catch (Exception ex)
			{
				MasterViewModel.Instance.Logger.ERROR(ex);

				// On failure the closing handler is detached, the view model is disposed, and the
				// field is cleared, so the next start builds a fresh window.
				if (m_teamPanelMainWindow != null)
				{
					((Window)m_teamPanelMainWindow).Closing -= TeamPanelWindowClosing;
					ATCSServices.SafeDispose(m_teamPanelMainWindow.DataContext);
					m_teamPanelMainWindow = null;
				}
			}
		}

		/// <summary>
		/// Runs when the panel window closes. Clearing the field here lets the next start create a
		/// new panel. Exceptions are swallowed so closing is not interrupted.
		/// </summary>
		private void TeamPanelWindowClosing(Object a_sender, CancelEventArgs a_args)
		{
			try
			{
				if (!(a_sender is Window window))
				{
					return;
				}

				window.Closing -= TeamPanelWindowClosing;
				ATCSServices.SafeDispose(window.DataContext);
				m_teamPanelMainWindow = null;
			}
			catch (Exception)
			{
				//ignored
			}
		}

		private static void ProcessOpenContactPresenceInfo(ApplicationControllerArgs a_arg)
		{
			if (!(a_arg.Value is Tuple<XPContact, XPUserPresence, Window> arg)) return;
		    Window contactPresenceDataSetterdlg = null;

			// The dialog is owned by the window in the tuple, or by the main window when that is
			// null, and is shown modally.
			Messenger.Default.Send(new ContactPresenceDataSetterCallbackMessage(
			    arg.Item3 ?? Application.Current.MainWindow,
			    Tuple.Create(arg.Item1, arg.Item2), w => contactPresenceDataSetterdlg = w));

			contactPresenceDataSetterdlg.ShowDialog();
		}

		#endregion
		
		#region Properties
		
		/// <summary>
		/// Used by the `BringIntoFront` action and disposed together with the controller.
		/// </summary>
		public ConversationsViewManager ConversationsViewManager { get; } = new ConversationsViewManager();
		
		#endregion
		
		#region Fields
		
		private ITeamPanelMain m_teamPanelMainWindow;
		private IConfigurationDialog m_configurationDialog;
	    private CommandProvider m_commandProvider;
		/// <summary>
		/// Holds its sources weakly and captures the synchronization context of the thread that
		/// constructs the controller.
		/// </summary>
		private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, SynchronizationContext.Current, true, true);
		
		#endregion

		/// <summary>
		/// The unregister calls use the same message types and tokens as the constructor's
		/// registrations, so each handler is removed.
		/// </summary>
		public void Dispose()
		{
			ConversationsViewManager.Dispose();
			ATCSServices.SafeDispose(m_observer);
		    ATCSServices.SafeDispose(m_commandProvider);
		    m_commandProvider = null;

            Messenger.Default.Unregister<ApplicationControllerArgs>(this);
			Messenger.Default.Unregister<Tuple<XPContact, XPUserPresence, Window>>(this);
			Messenger.Default.Unregister<bool>(this, ApplicationControllerState.OpenDeviceManager);
			Messenger.Default.Unregister<Boolean>(this, ApplicationControllerState.ShowConfigurationDialog);
			Messenger.Default.Unregister<Boolean>(this, ApplicationControllerState.SwitchInterpreterLanguage);

			MasterViewModel.Instance.Logger.TRACE("ApplicationController disposed");
		}
	}
}
