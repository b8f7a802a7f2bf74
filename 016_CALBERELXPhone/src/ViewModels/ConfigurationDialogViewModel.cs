/*
 * Runs a settings dialog made of several option pages. Initialize builds the page list from a
 * flags value, sizes the window and restores the last selected page, while the save, cancel and
 * help commands act on the Window passed in as the command parameter. Saving and cancelling reach
 * the page view models only through the default messenger: true (save) or false (cancel) is sent
 * on the Configuration token. A handler for each page view model type stores the instance it
 * receives and sets a shared AutoResetEvent that the sending command waits on. Errors come back as
 * strings or exceptions on the ErrorMessage token, or as exceptions on the Configuration token
 * that are rethrown into the waiting command. Closing cleans up every stored page model and then
 * unregisters all handlers through Cleanup.
 */
using CALBEREL.Atlas;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.ViewModels
{
    /// <summary>
    /// ViewModelclass for the Configuration Dialog
    /// </summary>
    internal sealed class ConfigurationDialogViewModel : ViewModelBase
    {
        #region Private members

        /// <summary>
        /// Static, so every instance of this view model shares one event. Each page-model handler
        /// in RegisterMessenger sets it, and SaveChanges and CancelChangesAndCloseWindow wait on
        /// it. Because it is auto-reset, one Set releases one WaitOne and then turns the event
        /// unsignaled again, while a Set with no waiter stays pending until the next wait.
        /// </summary>
        private static readonly AutoResetEvent s_resetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Command objects are created by the property getters on first access and reused after
        /// that.
        /// </summary>
        private ICommand m_saveChangesCommand;
        private ICommand m_cancelChangesCommand;
        private ICommand m_openHelpCommand;
        // start settings
        private int m_selectedCategoryIndex;
        /// <summary>
        /// Bound error text. SaveChanges clears it first and closes the window only if it is still
        /// null or whitespace after the page models have replied.
        /// </summary>
        private string m_errorMessage;
        /// <summary>
        /// Set by ReleaseWindowResources. While it is true, CancelChangesAndCloseWindow returns at
        /// once, so a second cancel neither sends a message nor waits on the event.
        /// </summary>
        private bool m_resourcesReleased;
        /// <summary>
        /// Dialog size, assigned by Initialize from the number of listed options.
        /// </summary>
        private double m_windowHeight;
        private double m_windowWidth;

        /// <summary>
        /// Page view models received through the messenger handlers in RegisterMessenger. Each
        /// field stays null until its handler runs, and ReleaseWindowResources calls Cleanup on it
        /// and resets it to null.
        /// </summary>
        private ViewModelBase m_ctrlGeneralViewModel;
        private ViewModelBase m_ctrlPresenceProfilesViewModel;
        private ViewModelBase m_ctrlDeviceManagerViewModel;
        private ViewModelBase m_ctrlLoggingViewModel;
        private ViewModelBase m_ctrlFaxViewModel;
        private ViewModelBase m_ctrlSmsViewModel;
        private ViewModelBase m_ctrlVoicemailViewModel;
        private ViewModelBase m_ctrlInstantMessagingViewModel;
        private ViewModelBase m_ctrlHotkeyViewModel;
        private ViewModelBase m_ctrlMobileClientViewModel;
        private ViewModelBase m_ctrlPasswordManagementModel;
        private ViewModelBase m_ctrlAudioModel;
        private ViewModelBase m_ctrlNotificationsModel;
        private ViewModelBase m_ctrlAdressbooksModel;
        private ViewModelBase m_ctrlAccessibilityModel;

        #endregion

        #region Construction

        ///  <summary>
        /// Constructor
        ///  </summary>
        public ConfigurationDialogViewModel()
        {
            // Initialize list of available options
            Options = new ObservableCollection<ConfigurationOption>();

            // Register for messenger notifications
            RegisterMessenger();
        }

        #endregion

        #region Public propertiy

        /// <summary>
        /// Window height
        /// </summary>
        public double WindowHeight
        {
            get
            {
                return m_windowHeight;
            }
            set
            {
                // Double.Epsilon is the smallest positive double, so only an exactly equal value
                // is skipped. For example, assigning 650 when the height is already 650 gives a
                // difference of 0 and raises no PropertyChanged.
                if (Math.Abs(m_windowHeight - value) < Double.Epsilon)
                {
                    return;
                }

                m_windowHeight = value;
                RaisePropertyChanged(() => WindowHeight);
            }
        }

        /// <summary>
        /// Window width
        /// </summary>
        public double WindowWidth
        {
            get
            {
                return m_windowWidth;
            }
            set
            {
                if (Math.Abs(m_windowWidth - value) < Double.Epsilon)
                {
                    return;
                }

                m_windowWidth = value;
                RaisePropertyChanged(() => WindowWidth);
            }
        }

        /// <summary>
        /// List of configuration options
        /// </summary>
        public ObservableCollection<ConfigurationOption> Options { get; private set; }

        /// <summary>
        /// Selected index in the category list
        /// </summary>
        public int SelectedCategoryIndex
        {
            get
            {
                return m_selectedCategoryIndex;
            }
            set
            {
                // An unchanged index returns early so bindings get no redundant PropertyChanged.
                if (m_selectedCategoryIndex == value)
                {
                    return;
                }

                m_selectedCategoryIndex = value;
                RaisePropertyChanged(() => SelectedCategoryIndex);
            }
        }

        /// <summary>
        /// Error message (null on no error)
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return m_errorMessage;
            }
            internal set
            {
                // Plain string equality, so assigning the same text, or null again, raises no
                // notification.
                if (m_errorMessage == value)
                {
                    return;
                }

                m_errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        /// <summary>
        /// Gets the delegate command that saves changes and closes the configuration dialog
        /// </summary>
        public ICommand SaveChangesCommand
        {
            get
            {
                // The view passes the dialog Window as the command parameter, and SaveChanges
                // closes it only when saving succeeds.
                return m_saveChangesCommand ??
                       (m_saveChangesCommand = new RelayCommand<Window>(SaveChanges));
            }
        }

        /// <summary>
        /// Gets the command that closes the dialog without changes
        /// </summary>
        public ICommand CancelChangesCommand
        {
            get
            {
                return m_cancelChangesCommand ??
                       (m_cancelChangesCommand = new RelayCommand<Window>(CancelChangesAndCloseWindow));
            }
        }

        /// <summary>
        /// Gets the command to open the help documentation in the standard browser
        /// </summary>
        public ICommand OpenHelpCommand
        {
            get
            {
                // The command parameter is the option whose help page OpenHelp opens.
                return m_openHelpCommand ??
                       (m_openHelpCommand = new RelayCommand<ConfigurationOption>(OpenHelp));
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Initializes the viewmodel
        /// </summary>
        /// <param name="a_configurationOption">The option to configurate</param>
        public void Initialize(ConfigurationOption a_configurationOption)
        {
            try
            {
                // Cleared first so a repeated Initialize call rebuilds the list instead of
                // appending to it.
                Options.Clear();
                // Enum.GetValues returns the values ordered by magnitude. None, and every value
                // not fully contained in the argument's flags, are filtered out.
                foreach (var option in ((ConfigurationOption[])Enum.GetValues(typeof(ConfigurationOption))).Where(a_o => a_o != ConfigurationOption.None && a_configurationOption.HasFlag(a_o)))
                {
                    // FirstOrDefault returns an already listed option whose flags this option
                    // contains, or the enum's zero default when there is none. The option is added
                    // only when that result equals None, so a combined value is skipped once one
                    // of its parts is listed.
                    if (Options.FirstOrDefault(a_o => option.HasFlag(a_o)) == ConfigurationOption.None)
                    {
                        Options.Add(option);
                    }
                }

                // Example: an argument that yields one listed option gets a 560-wide window, while
                // two or more listed options get 720. The height is 650 in both cases.
                if (Options.Count == 1)
                {
                    WindowHeight = 650;
                    WindowWidth = 560;
                }
                else
                {
                    WindowHeight = 650;
                    WindowWidth = 720;
                }

                // Select configuration tab
                var xpConfig = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();
                // Without the configuration component, the selected index keeps its current value,
                // which is zero for a fresh instance.
                if (xpConfig != null)
                {
                    // Restores the tab index that SaveSelectedTab stored on the last successful
                    // save.
                    SelectedCategoryIndex = xpConfig.AppDataRoaming.SelectedConfigurationTab;
                }

                XPConfigLog.Main.INFO("ConfigurationDialogViewModel initialized");
            }
            catch (Exception e)
            {
                // A failure is shown in the dialog and logged instead of propagating to the
                // caller.
                ErrorMessage = e.Message;
                XPConfigLog.Main.ERROR(e);
            }
        }

        /// <summary>
        /// Cancels all settings and closes the configuration window
        /// </summary>
        /// <param name="a_window"></param>
        public void CancelChangesAndCloseWindow(Window a_window)
        {
            try
            {
                // After the resources are released, the messenger handlers are gone, so sending
                // and waiting again would only run into the 30-second timeout.
                if (m_resourcesReleased)
                {
                    return;
                }

                // Sends false on the Configuration token. Page models sent back on that token set
                // s_resetEvent through the handlers in RegisterMessenger, and an Exception sent on
                // that token is rethrown by its handler and can reach the catch blocks below.
                Messenger.Default.Send(false, MessengerToken.Configuration);

                // Wait for ReleaseWindowResources 
                s_resetEvent.WaitOne(30000);


                // The wait above returns after the first Set or after 30 seconds, and its result
                // is not checked. The page models are therefore released and the window closed in
                // either case.
                ReleaseWindowResources();
                a_window?.Close();
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown inside a messenger handler may arrive wrapped in
                // TargetInvocationException. On cancel, this exception and ATConnectionException
                // both show the fixed no-server-connection text, and the window stays open.
                XPConfigLog.Main.ERROR(e);
                ErrorMessage = Resource.Configuration_NoServerConnection;
            }
            catch (ATConnectionException e)
            {
                XPConfigLog.Main.ERROR(e);
                ErrorMessage = Resource.Configuration_NoServerConnection;
            }
            catch (Exception e)
            {
                // Any other failure shows its own message and also leaves the window open.
                XPConfigLog.Main.ERROR(e);
                ErrorMessage = e.Message;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Registers to all messages
        /// </summary>
        private void RegisterMessenger()
        {
            var messenger = Messenger.Default;
            // Without a default messenger nothing is registered, so this dialog never receives
            // page models or reported errors.
            if (messenger == null)
            {
                return;
            }

            // Error messages
            messenger.Register<string>(this,
                MessengerToken.ErrorMessage,
                a_errorMessage =>
                {
                    // A string sent on the ErrorMessage token always becomes the displayed error.
                    ErrorMessage = a_errorMessage;
                });

            messenger.Register<Exception>(this,
                MessengerToken.ErrorMessage,
                a_exception =>
                {
                    // An exception on the ErrorMessage token is shown only when its Source equals
                    // the string form of the Configuration token, so exceptions tagged with any
                    // other source are ignored here.
                    if (a_exception.Source == MessengerToken.Configuration.ToString())
                    {
                        ErrorMessage = a_exception.Message;
                    }
                });

            // Child viewmodels registration
            messenger.Register<Exception>(this, MessengerToken.Configuration,
                a_e => { throw a_e; });

            // Together with the Exception handler above, which rethrows whatever is sent on the
            // Configuration token, fifteen page-model handlers follow one pattern: signal
            // s_resetEvent, then remember the page model so ReleaseWindowResources can clean it
            // up.
            messenger.Register<CtrlAdressbooksViewModel>(this,
                MessengerToken.Configuration,
                a_o =>
                {
                    s_resetEvent.Set();
                    m_ctrlAdressbooksModel = a_o;
                });

            messenger.Register<CtrlAudioViewModel>(this,
                MessengerToken.Configuration,
                a_o =>
                {
                    s_resetEvent.Set();
                    m_ctrlAudioModel = a_o;
                });

            messenger.Register<CtrlDeviceManagerViewModel>(this,
                MessengerToken.Configuration,
                a_o =>
                {
                    s_resetEvent.Set();
                    m_ctrlDeviceManagerViewModel = a_o;
                });

            messenger.Register<CtrlFaxViewModel>(this,
                MessengerToken.Configuration,
                a_o =>
                {
                    s_resetEvent.Set();
                    m_ctrlFaxViewModel = a_o;
                });

            messenger.Register<CtrlGeneralViewModel>(this,
                MessengerToken.Configuration,
                a_o =>
                {
                    s_resetEvent.Set();
                    m_ctrlGeneralViewModel = a_o;
                });

            messenger.Register<CtrlHotkeyViewModel>(this,
                MessengerToken.Configuration,
                a_o =>
                {
                    s_resetEvent.Set();
                    m_ctrlHotkeyViewModel = a_o;
                });

            messenger.Register<CtrlInstantMessagingViewModel>(this,
                MessengerToken.Configuration,
                a_o =>
                {
                    s_resetEvent.Set();
                    m_ctrlInstantMessagingViewModel = a_o;
                });

            messenger.Register<CtrlLoggingViewModel>(this,
                MessengerToken.Configuration,
                a_o =>
                {
                    s_resetEvent.Set();
                    m_ctrlLoggingViewModel = a_o;
                });

            messenger.Register<CtrlAccessibilityViewModel>(this,
                MessengerToken.Configuration,
                a_o =>
                {
                    s_resetEvent.Set();
                    m_ctrlAccessibilityModel = a_o;
                });

            messenger.Register<CtrlMobileClientViewModel>(this,
                MessengerToken.Configuration,
                a_o =>
                {
                    s_resetEvent.Set();
                    m_ctrlMobileClientViewModel = a_o;
                });

            messenger.Register<CtrlNotificationsViewModel>(this,
                MessengerToken.Configuration,
                a_o =>
                {
                    s_resetEvent.Set();
                    m_ctrlNotificationsModel = a_o;
                });

            messenger.Register<CtrlPasswordManagementModel>(this,
                MessengerToken.Configuration,
                a_o =>
                {
                    s_resetEvent.Set();
                    m_ctrlPasswordManagementModel = a_o;
                });

            messenger.Register<CtrlPresenceProfilesViewModel>(this,
                MessengerToken.Configuration,
                a_o =>
                {
                    s_resetEvent.Set();
                    m_ctrlPresenceProfilesViewModel = a_o;
                });

            messenger.Register<CtrlSmsViewModel>(this,
                MessengerToken.Configuration,
                a_o =>
                {
                    s_resetEvent.Set();
                    m_ctrlSmsViewModel = a_o;
                });

            messenger.Register<CtrlVoicemailViewModel>(this,
                MessengerToken.Configuration,
                a_o =>
                {
                    s_resetEvent.Set();
                    m_ctrlVoicemailViewModel = a_o;
                });
        }

        /// <summary>
        /// Saves the changes of all settings
        /// </summary>
        /// <param name="a_window"></param>
        private async void SaveChanges(Window a_window)
        {
            try
            {
                // Cleared so that only errors reported during this save decide whether the window
                // closes.
                ErrorMessage = null;
                // The selected tab is persisted before the pages are notified. If this step
                // throws, no save message is sent and the window stays open.
                await SaveSelectedTab();

                // Sends true on the Configuration token. Page-model replies set s_resetEvent, and
                // error replies set ErrorMessage or throw, through the handlers in
                // RegisterMessenger.
                Messenger.Default.Send(true, MessengerToken.Configuration);

                // waiting until all messages received
                s_resetEvent.WaitOne();

                // The wait above has no timeout and returns after the first Set. Because the await
                // of SaveSelectedTab resumes on the caller's captured context, the wait runs
                // there. An error reported through the ErrorMessage token by then keeps the dialog
                // open with that text.
                if (string.IsNullOrWhiteSpace(ErrorMessage))
                {
                    ReleaseWindowResources();
                    a_window?.Close();
                }
            }
            catch (TargetInvocationException e)
            {
                // The inner exception is the one a messenger handler actually threw, so its
                // message is preferred. The wrapper's own message is used only when the inner
                // message is missing or empty.
                XPConfigLog.Main.ERROR(e);
                ErrorMessage = string.IsNullOrEmpty(e.InnerException?.Message) ? e.Message : e.InnerException.Message;
            }
            catch (ATConnectionException e)
            {
                XPConfigLog.Main.ERROR(e);
                // Connection failures show the fixed no-server-connection text instead of the
                // exception message.
                ErrorMessage = Resource.Configuration_NoServerConnection;
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                ErrorMessage = e.Message;
            }
        }

        /// <summary>
        /// Opens the documentation for a configuration option
        /// </summary>
        /// <param name="a_option">Option to open documentation for</param>
        private void OpenHelp(ConfigurationOption a_option)
        {
            try
            {
                var xpConfig = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();
                // Both the component and its CommonServer are needed because the documentation URL
                // comes from CommonServer. Without them, an error is logged and nothing opens.
                if (xpConfig?.CommonServer == null)
                {
                    XPConfigLog.Main.ERROR("Null XPComponentConfiguration object");
                    return;
                }

                int page;
                // Maps each option to the page number passed with the documentation URL. Any value
                // without its own case, None for example, logs an info entry and opens nothing.
                switch (a_option)
                {
                    case ConfigurationOption.General:
                        page = 164;
                        break;
                    case ConfigurationOption.UserPresence:
                        page = 165;
                        break;
                    case ConfigurationOption.DeviceManager:
                        page = 166;
                        break;
                    case ConfigurationOption.Audio:
                        page = 208;
                        break;
                    case ConfigurationOption.Notifications:
                        page = 209;
                        break;
                    case ConfigurationOption.Fax:
                        page = 167;
                        break;
                    case ConfigurationOption.Sms:
                        page = 168;
                        break;
                    case ConfigurationOption.Voicemail:
                        page = 169;
                        break;
                    case ConfigurationOption.AdressBooks:
                        page = 210;
                        break;
                    case ConfigurationOption.InstantMessaging:
                        page = 170;
                        break;
                    case ConfigurationOption.Hotkey:
                        page = 171;
                        break;
                    case ConfigurationOption.Logging:
                        page = 172;
                        break;
                    case ConfigurationOption.Info:
                        page = 173;
                        break;
                    case ConfigurationOption.MobileClient:
                        page = 174;
                        break;
                    case ConfigurationOption.Accessibility:
                        page = 243;
                        break;
                    default:
                        XPConfigLog.Main.INFO("No help support for configuration option {0}", a_option);
                        return;
                }

                // Any exception from DocumentationHelper is shown as ErrorMessage and logged by
                // the catch below.
                DocumentationHelper.Open(xpConfig.CommonServer.UrlDocumentation, page);
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                XPConfigLog.Main.ERROR(e);
            }
        }

        /// <summary>
        /// Clear resources
        /// </summary>
        private void ReleaseWindowResources()
        {
            // Each stored page model is cleaned up and its field cleared, so a repeated call skips
            // it. Fields whose handler never ran are still null and are skipped.
            if (m_ctrlGeneralViewModel != null)
            {
                m_ctrlGeneralViewModel.Cleanup();
                m_ctrlGeneralViewModel = null;
            }

            if (m_ctrlPresenceProfilesViewModel != null)
            {
                m_ctrlPresenceProfilesViewModel.Cleanup();
                m_ctrlPresenceProfilesViewModel = null;
            }

            if (m_ctrlDeviceManagerViewModel != null)
            {
                m_ctrlDeviceManagerViewModel.Cleanup();
                m_ctrlDeviceManagerViewModel = null;
            }

            if (m_ctrlLoggingViewModel != null)
            {
                m_ctrlLoggingViewModel.Cleanup();
                m_ctrlLoggingViewModel = null;
            }

            if (m_ctrlAccessibilityModel != null)
            {
                m_ctrlAccessibilityModel.Cleanup();
                m_ctrlAccessibilityModel = null;
            }

            if (m_ctrlFaxViewModel != null)
            {
                m_ctrlFaxViewModel.Cleanup();
                m_ctrlFaxViewModel = null;
            }

            if (m_ctrlSmsViewModel != null)
            {
                m_ctrlSmsViewModel.Cleanup();
                m_ctrlSmsViewModel = null;
            }

            if (m_ctrlVoicemailViewModel != null)
            {
                m_ctrlVoicemailViewModel.Cleanup();
                m_ctrlVoicemailViewModel = null;
            }

            if (m_ctrlInstantMessagingViewModel != null)
            {
                m_ctrlInstantMessagingViewModel.Cleanup();
                m_ctrlInstantMessagingViewModel = null;
            }

            if (m_ctrlHotkeyViewModel != null)
            {
                m_ctrlHotkeyViewModel.Cleanup();
                m_ctrlHotkeyViewModel = null;
            }

            if (m_ctrlMobileClientViewModel != null)
            {
                m_ctrlMobileClientViewModel.Cleanup();
                m_ctrlMobileClientViewModel = null;
            }

            if (m_ctrlPasswordManagementModel != null)
            {
                m_ctrlPasswordManagementModel.Cleanup();
                m_ctrlPasswordManagementModel = null;
            }

            if (m_ctrlAudioModel != null)
            {
                m_ctrlAudioModel.Cleanup();
                m_ctrlAudioModel = null;
            }

            if (m_ctrlNotificationsModel != null)
            {
                m_ctrlNotificationsModel.Cleanup();
                m_ctrlNotificationsModel = null;
            }

            if (m_ctrlAdressbooksModel != null)
            {
                m_ctrlAdressbooksModel.Cleanup();
                m_ctrlAdressbooksModel = null;
            }

            // The flag is set before Cleanup unregisters this instance. From then on,
            // CancelChangesAndCloseWindow does nothing, and no later reply reaches the handlers.
            m_resourcesReleased = true;
            Cleanup();
        }

        /// <summary>
        /// Saving the selected tab
        /// </summary>
        /// <returns></returns>
        private async Task SaveSelectedTab()
        {
            // Any exception here, including one from a missing component, propagates to
            // SaveChanges, which logs it and shows its message.
            var xpConfig = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();
            // A snapshot is edited and committed rather than the live object. A null snapshot
            // skips the save without an error.
            var appDataRoaming = xpConfig.AppDataRoaming.GetSnapshot();
            if (appDataRoaming != null)
            {
                appDataRoaming.SelectedConfigurationTab = SelectedCategoryIndex;
                // Awaited so that SaveChanges sends its save message only after the commit has
                // finished or failed.
                await appDataRoaming.CommitChangesAsync(false).ContinueWithThreadPool(false);
            }
        }

        /// <summary>
        /// Unregisters from the messenger
        /// </summary>
        public override void Cleanup()
        {
            // Removes every handler that RegisterMessenger added: the string and Exception
            // handlers on the ErrorMessage token, the fifteen page-model handlers and the
            // Exception rethrow handler on the Configuration token.
            var messenger = Messenger.Default;
            if (messenger != null)
            {
                messenger.Unregister<string>(this, MessengerToken.ErrorMessage);
                messenger.Unregister<Exception>(this, MessengerToken.ErrorMessage);

                messenger.Unregister<CtrlGeneralViewModel>(this, MessengerToken.Configuration);
                messenger.Unregister<CtrlPresenceProfilesViewModel>(this, MessengerToken.Configuration);
                messenger.Unregister<CtrlDeviceManagerViewModel>(this, MessengerToken.Configuration);
                messenger.Unregister<CtrlLoggingViewModel>(this, MessengerToken.Configuration);
                messenger.Unregister<CtrlAccessibilityViewModel>(this, MessengerToken.Configuration);
                messenger.Unregister<CtrlFaxViewModel>(this, MessengerToken.Configuration);
                messenger.Unregister<CtrlSmsViewModel>(this, MessengerToken.Configuration);
                messenger.Unregister<CtrlVoicemailViewModel>(this, MessengerToken.Configuration);
                messenger.Unregister<CtrlInstantMessagingViewModel>(this, MessengerToken.Configuration);
                messenger.Unregister<CtrlHotkeyViewModel>(this, MessengerToken.Configuration);
                messenger.Unregister<CtrlMobileClientViewModel>(this, MessengerToken.Configuration);
                messenger.Unregister<CtrlPasswordManagementModel>(this, MessengerToken.Configuration);
                messenger.Unregister<CtrlAudioViewModel>(this, MessengerToken.Configuration);
                messenger.Unregister<CtrlNotificationsViewModel>(this, MessengerToken.Configuration);
                messenger.Unregister<CtrlAdressbooksViewModel>(this, MessengerToken.Configuration);
                messenger.Unregister<Exception>(this, MessengerToken.Configuration);
            }

            // ReleaseWindowResources calls this method last, so by this point the page models have
            // already been cleaned up and their fields cleared.
            base.Cleanup();
            XPConfigLog.Main.INFO("ConfigurationDialogViewModel cleaned up");
        }

        #endregion
    }
}
