/*
 * Shows a tray icon with a context menu that reflects the single sign-on connection state and lets
 * the user toggle connecting, edit the connection settings or clear them. The constructor builds
 * the controls, applies the renderer and then subscribes to ConnectionManager and config manager
 * events; those events and the menu clicks drive the icon, tooltip and menu-text updates. Editing
 * settings goes through ShowAndHandleConnectionDialog, which loads the saved login data, shows the
 * dialog and passes the result to SaveConfiguration. Saving and clearing run on background tasks
 * that hold IsConnectionAllowedByUserTemp at false, pause, and then set it back to null.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Connection.Discovery;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.Connection.SingleSignOn
{
    /// <summary>
    /// Wrapper Class for NotifyIcon
    /// </summary>
    internal class SsoNotifyIconWrapper: IDisposable
    {
        /// <summary>
        /// Owns TrayIcon and contextMenu, which are created with this container, so Dispose
        /// releases both through it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private NotifyIcon TrayIcon;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem mnuConnectWithUCServer;
        private ToolStripSeparator toolStripMenuSeparator;
        private ToolStripMenuItem mnuClearConnectionSettings;
        private ToolStripMenuItem mnuConnectionSettings;
        
        #region Fields

        /// <summary>
        /// Re-entry guard for ShowAndHandleConnectionDialog. It is true only while that method is
        /// running.
        /// </summary>
        private bool m_isConfigurationDialogShowing;

        #endregion

        #region Dispose-Zeug

        /// <summary>
        /// Disposes only the component container; the event handlers attached in RegisterEvents are
        /// not detached here.
        /// </summary>
        public void Dispose()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// The tray icon image is loaded from OLDFormMain's resources. The menu texts set here are
        /// placeholders that SetLanguage overwrites during Init. The clear-settings entry starts
        /// hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OLDFormMain));
            this.TrayIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuConnectWithUCServer = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.mnuClearConnectionSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuConnectionSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenu.SuspendLayout();
            // 
            // trayIcon
            // 
            this.TrayIcon.ContextMenuStrip = this.contextMenu;
            this.TrayIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("TrayIcon.Icon")));
            this.TrayIcon.Visible = true;
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuConnectWithUCServer,
            this.toolStripMenuSeparator,
            this.mnuClearConnectionSettings,
            this.mnuConnectionSettings});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(262, 104);
            this.contextMenu.LostFocus += new System.EventHandler(ContextMenuOnLostFocus);
            // 
            // mnuConnectWithUCServer
            // 
            this.mnuConnectWithUCServer.Name = "mnuConnectWithUCServer";
            this.mnuConnectWithUCServer.Size = new System.Drawing.Size(261, 22);
            this.mnuConnectWithUCServer.Text = "_Mit UC Server verbinden";
            this.mnuConnectWithUCServer.Click += new System.EventHandler(this.mnuConnectWithUCServer_Click);
            // 
            // toolStripMenuSeparator
            // 
            this.toolStripMenuSeparator.Name = "toolStripMenuSeparator";
            this.toolStripMenuSeparator.Size = new System.Drawing.Size(258, 6);
            // 
            // mnuClearConnectionSettings
            // 
            this.mnuClearConnectionSettings.Name = "mnuClearConnectionSettings";
            this.mnuClearConnectionSettings.Size = new System.Drawing.Size(261, 22);
            this.mnuClearConnectionSettings.Text = "_Verbindungseinstellungen löschen";
            this.mnuClearConnectionSettings.Click += new System.EventHandler(this.mnuClearConnectionSettings_Click);
            this.mnuClearConnectionSettings.Visible = false;
            // 
            // mnuConnectionSettings
            // 
            this.mnuConnectionSettings.Name = "mnuConnectionSettings";
            this.mnuConnectionSettings.Size = new System.Drawing.Size(261, 22);
            this.mnuConnectionSettings.Text = "_Verbindungseinstellungen...";
            this.mnuConnectionSettings.Click += new System.EventHandler(this.mnuConnectionSettings_Click);
            this.contextMenu.ResumeLayout(false);
        }
        #endregion
        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="SsoNotifyIconWrapper"/> class. 
        /// </summary>
        public SsoNotifyIconWrapper()
        {
            InitializeComponent();
            // This must run after InitializeComponent because contextMenu exists only once that
            // method has run.
            contextMenu.Renderer = (ToolStripRenderer) ATCustomToolStripRenderer.GetRenderer(contextMenu);
            // Init attaches the handlers and texts to the controls that were just built, so it has
            // to come last.
            Init();
        }

        private void Init()
        {
            RegisterEvents();
            SetLanguage();
            // The icon starts in the NotConnected state until the first UcConnectionStateChanged
            // event arrives.
            SetTrayIconWithInvoke(ATConnectionState.NotConnected, UCSingleSignOn.ids_StateNotConnected);
            Log.Connection.TRACE("Tray Icon was initialized!");
            InitExtendedConnectionStateEvent();
        }

        private void InitExtendedConnectionStateEvent()
        {
            // A double-click opens the same settings dialog as the menu entry and is subject to
            // the same re-entry guard.
            TrayIcon.MouseDoubleClick += (a_sender, a_args) => ShowAndHandleConnectionDialog();
        }

        private void RegisterEvents()
        {
            // These three subscriptions are the only paths through which outside state changes
            // reach the icon and the menu.
            ConnectionManager.Instance.UcConnectionStateChanged += InstanceOnUcConnectionStateChanged;
            ConnectionManager.Instance.ShowConnectionSettingsEvent += Instance_ShowConnectionSettingsEvent;
            ATClientConnectorUcSsoConfigManager.Instance.PropertyChanged += InstanceConfigManager_PropertyChanged;
        }
        #endregion

        /// <summary>
        /// Set Tray Icon - Thread secure
        /// </summary>
        /// <param name="a_connectionState"></param>
        /// <param name="a_stateText"></param>
        private void SetTrayIconWithInvoke(ATConnectionState a_connectionState, string a_stateText)
        {
            // The public Text gets only the title. The full two-line tooltip of title plus state
            // text is then written through SetNotifyIconText, which trims it to 127 characters.
            InvokeAction(() =>
            {
                Icon trayIcon = GetIcon(a_connectionState);
                TrayIcon.Icon = trayIcon;
                TrayIcon.Text = UCSingleSignOn.ids_Title;
                SetNotifyIconText(TrayIcon, UCSingleSignOn.ids_Title + Environment.NewLine + a_stateText);
            });
        }

        /// <summary>
        /// Below major version 10 the vintage icons are used regardless of theme. From version 10
        /// on, a light system theme selects the Dark variants and any other theme the plain ones;
        /// for example, Connected on a light theme gives AppOnlineDark.
        /// </summary>
        private Icon GetIcon(ATConnectionState a_connectionState)
        {
            /* Bei W7 gibt es noch kein Light-/Darktheme - Im XP sowieso nicht */
            if (Environment.OSVersion.Version.Major < 10)
            {
                if (a_connectionState == ATConnectionState.Connected)
                {
                    return UCSingleSignOnImages.AppOnlineVintage;
                }
                return UCSingleSignOnImages.AppOfflineVintage;
            }
            else
            {
                if (a_connectionState == ATConnectionState.Connected)
                {
                    if (ATSystemInfo.SystemUsesLightTheme())
                    {
                        return UCSingleSignOnImages.AppOnlineDark;
                    }
                    else
                    {
                        return UCSingleSignOnImages.AppOnline;
                    }
                }
                else
                {
                    if (ATSystemInfo.SystemUsesLightTheme())
                    {
                        return UCSingleSignOnImages.AppOfflineDark;
                    }
                    else
                    {
                        return UCSingleSignOnImages.AppOffline;
                    }
                }
                
                
            }
        }

        #region NotifyIcon setzen

        /// <summary>
        /// Sets the text of a System.Windows.Forms.NotifyIcon object
        /// - !! a_notifyIcon.Text ist readonly und analog auch der interne Member text
        ///   (siehe Methode Text in Reflektor) - Darum Reflection
        /// </summary>
        /// <param name="a_notifyIcon">System.Windows.Forms.NotifyIcon to set the text for</param>
        /// <param name="a_text">String to set</param>
        public static void SetNotifyIconText(NotifyIcon a_notifyIcon, string a_text)
        {
            // Any exception from trimming or reflection is swallowed, which leaves the tooltip as
            // it was without logging anything.
            try
            {
                string text = TrimIconText(a_text);

                // text setzen (damit es beim nächsten mal anzeigen direkt übernommen wird.)
                Type type = typeof(NotifyIcon);
                // Writes NotifyIcon's private text field directly instead of going through the
                // public Text setter.
                type.GetField("text", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(a_notifyIcon, text);

                // Only an icon that is already shown, according to the private added flag, is
                // refreshed immediately through UpdateIcon.
                if ((bool)type.GetField("added", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(a_notifyIcon))
                    type.GetMethod("UpdateIcon", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(a_notifyIcon, new object[] { true });
            }
            catch { /* irgendwas passiert hier manchmal, aber ist nicht wichtig..finde ich im Moment..*/ }
        }

        private static string TrimIconText(string a_text)
        {
            // Example: a 200-character text becomes its first 124 characters plus "...", 127
            // characters in all; text of 127 characters or fewer comes back unchanged. A null text
            // throws here, and the catch in SetNotifyIconText absorbs it.
            const int ID_TIP_LENGTH = 0x7F;
            const string ELLIPSIS = "...";

            if (a_text.Length <= ID_TIP_LENGTH)
                return a_text;

            // Trim the tooltip text to the max length supported by the NotifyIcon class
            return a_text.Substring(0, ID_TIP_LENGTH - ELLIPSIS.Length) + ELLIPSIS;
        }
        #endregion

        /// <summary>
        /// Runs the action synchronously on the calling thread. The icon, tooltip and connect-menu
        /// updates all go through this method.
        /// </summary>
        private void InvokeAction(Action a_actionToInvoke)
        {
            a_actionToInvoke();
        }

        private void mnuConnectWithUCServer_Click(object a_sender, EventArgs a_e)
        {
            // Flips the user's connection permission; the menu text is then refreshed from the new
            // value.
            if (ATClientConnectorUcSsoConfigManager.Instance.IsConnectionAllowedByUser)
                ATClientConnectorUcSsoConfigManager.Instance.SetAllowConnectionByMenu(false);
            else
                ATClientConnectorUcSsoConfigManager.Instance.SetAllowConnectionByMenu(true);

            SetConnectionAllowedText();
        }

        private void SetConnectionAllowedText()
        {
            // Allowed shows the go-offline entry and not allowed the go-online entry, so the menu
            // always offers the opposite of the current state.
            bool isAllowedByUser = ATClientConnectorUcSsoConfigManager.Instance.IsConnectionAllowedByUser;
            string menuText = String.Empty;

            if (isAllowedByUser)
            {
                menuText = UCSingleSignOn.ids_menuGoOffline;
            }
            else
            {
                menuText = UCSingleSignOn.ids_menuGoOnline;
            }

            try
            {
                //InvokeRequired check eher nicht zielführend, darum extra Context zum sicherstellen
                InvokeAction(() => mnuConnectWithUCServer.Text = menuText);
            }
            catch (Exception ex)
            {
                Log.Connection.WARNING(ex);
            }
        }

        private void SetLanguage()
        {
            // The culture is set on both resource classes before any ids_ string is read, so the
            // menu texts below and in SetConnectionAllowedText come out in the new language.
            CultureInfo culture = ATResourceServices.CurrentResourceCultureInfo;
            ClientConnectorClt.Culture = culture;
            UCSingleSignOn.Culture = culture;
            mnuClearConnectionSettings.Text = UCSingleSignOn.ids_menuClearConnectionSettings;
            mnuConnectionSettings.Text = UCSingleSignOn.ids_menuConnectionSettings;
            SetConnectionAllowedText();
        }

        private void mnuConnectionSettings_Click(object a_sender, EventArgs a_e)
        {
            ShowAndHandleConnectionDialog();
        }
        
        private void ShowAndHandleConnectionDialog()
        {
            // The double-click, the menu entry and ShowConnectionSettingsEvent all lead here.
            // While a dialog is open, any further call returns at once. The finally block clears
            // the flag even when loading or the dialog throws.
            if (m_isConfigurationDialogShowing)
            {
                return;
            }

            try
            {
                m_isConfigurationDialogShowing = true;
                ATClientLoginData loginData;
                ATServerAddressData serverData;
                // The returned timestamp belongs to the loaded dataset. SaveConfiguration compares
                // it with SaveTimestamp after saving to decide whether the settings really
                // changed.
                string loadedDatasetTimestamp = ATClientConnectorUcSsoConfigManager.Instance.LoadLastLoginData(out loginData, out serverData, true);
                ATConnectionDialogResult serverConnectResult = ShowConnectionDialog(loginData, serverData);
                SaveConfiguration(serverConnectResult, loadedDatasetTimestamp);
            }
            catch (Exception ex)
            {
                // Failures in loading, the dialog or scheduling the save are shown to the user as
                // the bare exception message.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                m_isConfigurationDialogShowing = false;
            }
        }

        private ATConnectionDialogResult ShowConnectionDialog(ATClientLoginData a_loginData, ATServerAddressData a_serverData)
        {
            ConnectionDialogHandler connectionDialog = ConnectionDialogHandler.CreateWithNoParent();
            // This cache is handed to the discovery service for the dialog's server lookups and
            // has its connections closed once the dialog returns.
            ATConnectionInformationServiceClientCache connectionInformationServiceClientCache = new ATConnectionInformationServiceClientCache();
            ATConnectionDialogResult serverConnectResult = connectionDialog.Show(new ATConnectionDialogInit
            {
                ErrorMessage = string.Empty,
                LoginData = a_loginData,
                SaveUserPassword = ATClientConnectorUcSsoConfigManager.Instance.ShouldSavePassword,
                ServerAddress = a_serverData,
                ServerDiscoveryUiSupport = new Discovery.ATServerDiscoveryService(typeof(IATConnectionInformationService), connectionInformationServiceClientCache),
                ShowDummyPassword = (ATClientConnectorUcSsoConfigManager.ExistsPassword() && ATClientConnectorUcSsoConfigManager.Instance.ShouldSavePassword),
                UiOptions = ATConnectionDialogUiOptions.AllowAutoGetServerAddress |
                            ATConnectionDialogUiOptions.AllowAutoAuthentification |
                            ATConnectionDialogUiOptions.ShowUsernamePasswordForAutoAuthentification,
                ButtonCancelText = UCSingleSignOn.ids_ButtonCancel,
                ButtonConnectText = UCSingleSignOn.ids_ButtonSave,
                UseServerUrIsOnly = ATServerDiscoveryServiceBySetup.UseServerUrIsOnly()
            });

            // Runs only after Show returns, so the discovery connections live no longer than the
            // dialog.
            connectionInformationServiceClientCache.CloseAllConnections();
            return serverConnectResult;
        }

        private void SaveConfiguration(ATConnectionDialogResult a_result, string a_timestamp)
        {
            // Only the Connect button, whose label here is the save text, stores anything; any
            // other button leaves the configuration untouched.
            if (a_result.Button != ATConnectionDialogResultButton.Connect)
                return;

            /* Task Wegen Delay */
            Task.Run(async () =>
            {
                // Runs on a thread-pool thread so the 5-second delay below does not block the
                // caller. The data is saved once right away whether or not it changed.
                ATClientConnectorUcSsoConfigManager.Instance.SaveLastLoginData(a_result.LoginData, a_result.ServerAddress, a_result.UserHasPasswordChanged);
                ATClientConnectorUcSsoConfigManager.Instance.WasConnectedBeforeOnThisMachine = false;
                // If SaveTimestamp now differs from the timestamp seen at load, the settings count
                // as changed and the connection is reset; otherwise the first save stands on its
                // own.
                if (a_timestamp != ATClientConnectorUcSsoConfigManager.Instance.SaveTimestamp)
                {
                    Log.Connection.INFO("Connection Settings changed. Reset connection!");
                    // IsConnectionAllowedByUserTemp is held at false for the 5-second delay and
                    // set back to null at the end of this branch.
                    ATClientConnectorUcSsoConfigManager.Instance.IsConnectionAllowedByUserTemp = false;
                    await Task.Delay(5000);
                    //Disconnect alte Session, obwohl WindowsAuthentication aktiv ist
                    if (!(a_result.LoginData.AutoAuthentication))
                    {
                        // For a Windows login mode without auto-authentication, the UC username is
                        // blanked before the second save.
                        if (a_result.LoginData.LoginMode == ATClientLoginMode.WindowsIntegrated || a_result.LoginData.LoginMode == ATClientLoginMode.WindowsWithUserCredentials)
                        {
                            a_result.LoginData.UcUsername = String.Empty;
                        }
                    }
                    // The second save stores the login data again, including any username blanked
                    // above.
                    ATClientConnectorUcSsoConfigManager.Instance.SaveLastLoginData(a_result.LoginData, a_result.ServerAddress, a_result.UserHasPasswordChanged);
                    ATClientConnectorUcSsoConfigManager.Instance.WasConnectedBeforeOnThisMachine = false;
                    ATClientConnectorUcSsoConfigManager.Instance.IsConnectionAllowedByUserTemp = null;
                }
                else
                {
                    Log.Connection.INFO("Connection Settings not changed!");
                }
            });
        }

        private void mnuClearConnectionSettings_Click(object a_sender, EventArgs a_e)
        {
            // Only Yes continues. The clearing then runs in the background: Temp is set to false,
            // a 3-second pause follows, the settings are cleared, the session flag is reset, and
            // Temp goes back to null.
            DialogResult serverConnectResult = MessageBox.Show(UCSingleSignOn.ids_AskForClearConnectionSettings_Text, UCSingleSignOn.ids_AskForClearConnectionSettings_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            
            if (serverConnectResult == DialogResult.Yes)
            {
                Task.Run(() =>
                {
                    Log.Connection.INFO("Benutzer löscht alle Verbindungseinstellungen!");
                    ATClientConnectorUcSsoConfigManager.Instance.IsConnectionAllowedByUserTemp = false;
                    // The pause sits between disabling the connection and clearing the settings,
                    // in that order.
                    System.Threading.Thread.Sleep(3000);
                    ATClientConnectorUcSsoConfigManager.Instance.ClearAllSettings();
                    SsoServiceSessionCollection.Instance.WasUserConnectedBeforeInThisSession = false;
                    ATClientConnectorUcSsoConfigManager.Instance.IsConnectionAllowedByUserTemp = null;
                });
            }
        }

        public void Hide()
        {
            // Only hides the tray icon; the event handlers registered in RegisterEvents stay
            // subscribed.
            TrayIcon.Visible = false;
        }

        private void ContextMenuOnLostFocus(object a_sender, EventArgs a_eventArgs)
        {
            Log.Connection.TRACE("ContextMenuOnLostFocus => contextMenu.Hide()");
            // Closes the context menu once it loses focus.
            contextMenu.Hide();
        }

        private void InstanceOnUcConnectionStateChanged(object a_sender, EventArgs a_args)
        {
            // Enable/Disable Menu ConnectionSetting
            SetConnectionAllowedText();

            // Set TrayIcon and tooltip if need
            ATConnectionState connectionState = SsoServiceSessionCollection.Instance.GetConnectionState();
            // The state and its text are read from SsoServiceSessionCollection, not from the event
            // arguments, which this handler ignores.
            string connectionStateText = SsoServiceSessionCollection.Instance.GetConnectionStateText();
            SetTrayIconWithInvoke(connectionState, connectionStateText);
        }

        private void Instance_ShowConnectionSettingsEvent(object a_sender, EventArgs a_e)
        {
            ShowAndHandleConnectionDialog();
        }

        private void InstanceConfigManager_PropertyChanged(object a_sender, PropertyChangedEventArgs a_e)
        {
            // Only the two property names below lead to updates; any other property change is
            // ignored.
            InvokeAction(() =>
            {
                switch (a_e.PropertyName)
                {
                    // The config manager reports a change of LanguageName as "Language".
                    case "Language":
                        SetLanguage();
                        break;
                    // nameof yields only the last identifier, "IsConnectionAllowedByUser".
                    case nameof(ATClientConnectorUcSsoConfigManager.Instance.IsConnectionAllowedByUser):
                        SetConnectionAllowedText();
                        break;
                }
            });
        }
    }
}
