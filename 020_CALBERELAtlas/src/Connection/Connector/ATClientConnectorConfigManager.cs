using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.AccessControl;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.Connection.Connector
{
    // *************************************************/**
    // Klasse zur Ansteuerung des RegistryHelpers für den C&S Server
    // *************************************************\**
    /// <summary>
    /// Manager for settings, storing and connecting/disconnecting.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "!")]
    public sealed class ATClientConnectorConfigManager : IDisposable
    {
        /// <summary>
        /// Registry path under the current user hive; every persisted setting in this class is a
        /// value below this key, read and written with the same view.
        /// </summary>
        readonly string m_registryBaseKey;
        readonly string m_credentialStoreKey;
        readonly Microsoft.Win32.RegistryView m_registryView;

        readonly string m_defaultUcUserName;
        readonly string m_defaultServerUri;
        readonly ATClientLoginMode m_defaultLoginMode;
        readonly CALBEREL.Atlas.Log.IATLog Log;
        /// <summary>
        /// Overrides the stored permission only when false: a false here forces the effective mode
        /// to Offline, while null or true leave it unchanged.
        /// </summary>
        bool? m_isConnectionAllowedByUserTemp = null;
        ATAllowedConnectionMode m_allowConnectionModeFromClient = ATAllowedConnectionMode.Undefined;
        /// <summary>
        /// Guard flag for ConnectAsync: 0 means idle, 1 means a connect attempt is running. It is
        /// set with Interlocked.CompareExchange and reset in finally.
        /// </summary>
        int m_connectionChangePending = 0;
        ATClientConnector m_connector = null;
        bool m_isConnectionAllowedByUser = true;

        /// <summary>
        /// Konstruktor des ConnectionManagers
        /// </summary>
        /// <param name="a_registryBaseKey"></param>
        [SuppressMessage(category: "Microsoft.Reliability", checkId: "CA2000:DisposeObjectsBeforeLosingScope")]
        public ATClientConnectorConfigManager(string a_registryBaseKey, string a_credentialStoreKey, Microsoft.Win32.RegistryView a_registryView = Microsoft.Win32.RegistryView.Registry32, string a_defaultUcUserName = null, string a_defaultServerUri = null, ATClientLoginMode a_defaultLoginMode = ATClientLoginMode.WindowsIntegrated, CALBEREL.Atlas.Log.IATLog a_log = null)
        {
            // The log is resolved before argument checks, so the field is set even when the
            // constructor throws.
            Log = CALBEREL.Atlas.Log.ATLogVerifier.Verify(a_log);
            if (string.IsNullOrWhiteSpace(a_registryBaseKey))
            {
                throw new ArgumentNullException(nameof(a_registryBaseKey));
            }
            if (string.IsNullOrWhiteSpace(a_credentialStoreKey))
            {
                throw new ArgumentNullException(nameof(a_credentialStoreKey));
            }

            m_registryBaseKey = a_registryBaseKey;
            m_credentialStoreKey = a_credentialStoreKey;
            m_registryView = a_registryView;

            // Null defaults become empty strings, so the registry reads below never fall back to
            // null for the user name or server address.
            m_defaultUcUserName = a_defaultUcUserName;
            if (m_defaultUcUserName == null)
            {
                m_defaultUcUserName = String.Empty;
            }
            m_defaultServerUri = a_defaultServerUri;
            if (m_defaultServerUri == null)
            {
                m_defaultServerUri = String.Empty;
            }
            m_defaultLoginMode = a_defaultLoginMode;
        }

        /// <summary>
        /// Set allowed mode, but keep user login name.
        /// <para>User menu: XPhone Client ==> [x] Offline work</para>
        /// </summary>
        /// <param name="a_isAllowed"></param>
        internal void SetAllowConnectionByMenu(bool a_isAllowed)
        {
            if (a_isAllowed)
            {
                AllowConnectionModeFromClient = ATAllowedConnectionMode.Online;
            }
            else
            {
                AllowConnectionModeFromClient = ATAllowedConnectionMode.Offline;
            }
            // Setting IsConnectionAllowedByUser writes AllowConnectionModeFromClient again with
            // the same mode, so the explicit assignment above is repeated but consistent.
            IsConnectionAllowedByUser = a_isAllowed;
        }

        //----------eigenschaften connectionType------
        /// <summary>
        /// Temporäre Übergabe der Eigenschaft IsConnectionAllowedByUser 
        /// <para>Extra Thread der Connection</para>
        /// </summary>
        public bool? IsConnectionAllowedByUserTemp
        {
            get { return m_isConnectionAllowedByUserTemp; }
            set { m_isConnectionAllowedByUserTemp = value; }
        }

        /// <summary>
        /// Legacy
        /// <para>User menu: XPhone Client ==> [x] Offline work</para>
        /// <para>derzeit nur  "Lauscher"  wird noch von verschiedenen stb ausgewertet</para>
        /// </summary>
        public bool IsConnectionAllowedByUser
        {
            get { return m_isConnectionAllowedByUser; }
            set
            {
                bool updated = value;
                m_isConnectionAllowedByUser = value;
                // Keeps the mode in step with the flag. Without this, a mode cached earlier by the
                // getter would stay stale after the user toggles offline work.
                AllowConnectionModeFromClient = (updated) ? ATAllowedConnectionMode.Online : ATAllowedConnectionMode.Offline;
            }
        }

        /// <summary>
        /// Allowed mode (Online or Offline) defined by Client of UC Server.
        /// <para><list type="bullet">
        /// <item><term>interal use</term></item>
        /// <item><term>User menu: XPhone Client ==> [x] Offline work</term></item>
        /// </list></para>
        /// </summary>
        public ATAllowedConnectionMode AllowConnectionModeFromClient
        {
            get
            {
                // Unknown is resolved lazily from IsConnectionAllowedByUser and cached. Once set,
                // later changes to the flag reach the mode only through the setter.
                if (m_allowConnectionModeFromClient == ATAllowedConnectionMode.Undefined)
                {
                    bool IsConnectionAllowedByUser = this.IsConnectionAllowedByUser;
                    m_allowConnectionModeFromClient = (IsConnectionAllowedByUser) ? ATAllowedConnectionMode.Online : ATAllowedConnectionMode.Offline;
                }
                // A temporary false wins over the cached mode, but the cache is left untouched.
                // Clearing the temporary value restores the previous mode.
                if (m_isConnectionAllowedByUserTemp.HasValue && (!m_isConnectionAllowedByUserTemp.Value))
                {
                    return ATAllowedConnectionMode.Offline;
                }
                return m_allowConnectionModeFromClient;
            }
            set
            {
                m_allowConnectionModeFromClient = value;
            }
        }
        //----------------------eigenschaften connectionType Ende------------------

        /// <summary>
        /// Nur nach CONNECT werden die Login-Daten gemerkt.
        /// Eine anderer Nutzer hat sich erstmalig eingeloggt, muss vom Caller geprüft und korregiert werden.
        /// XPhoneClient: Bei Neuzugang von Nutzern muss dessen Dir erstmal neu angelegt werden, Last User's Daten aktualisieren
        /// </summary>
        public bool WasConnectedBeforeOnThisMachine
        {
            get
            {
                return ATRegistryHelper.ReadCurrentUser<bool>(m_registryBaseKey, "WasConnectedBeforeOnThisMachine", false, m_registryView);
            }
            set
            {
                // Every persisted setter compares with the current registry value first and skips
                // the write when equal, so an assignment with an unchanged value touches nothing.
                if (WasConnectedBeforeOnThisMachine == value)
                {
                    return;
                }
                ATRegistryHelper.WriteCurrentUser(m_registryBaseKey, "WasConnectedBeforeOnThisMachine", value, m_registryView);
            }
        }

        /// <summary>
        /// letzter User und ob Passwort gemerkt werden soll
        /// Legacy: Wie bisher bis ATClient32.ini ret=9
        /// </summary>
        public bool ShouldSavePassword
        {
            get
            {
                return ATRegistryHelper.ReadCurrentUser<bool>(m_registryBaseKey, "ShouldSavePassword", false, m_registryView);
            }
            set
            {
                if (ShouldSavePassword == value)
                {
                    return;
                }
                ATRegistryHelper.WriteCurrentUser(m_registryBaseKey, "ShouldSavePassword", value, m_registryView);
            }
        }

        /// <summary>
        /// Serveradresssuche gewünscht, sonst ganz wie am letzten Mal
        /// <para>Legacy: Wie bisher bis ATClient32.ini ret=9</para>
        /// </summary>
        public bool AutoServerDiscovery
        {
            get
            {
                return ATRegistryHelper.ReadCurrentUser<bool>(m_registryBaseKey, "AutoServerDiscovery", true, m_registryView);
            }
            set
            {
                if (AutoServerDiscovery == value)
                {
                    return;
                }
                ATRegistryHelper.WriteCurrentUser(m_registryBaseKey, "AutoServerDiscovery", value, m_registryView);
            }
        }

        /// <summary>
        /// Automatische Authentifizierung, falls möglich, sonst ganz wie am letzten Mal
        /// <para>Legacy: Wie bisher bis ATClient32.ini ret=9</para>
        /// </summary>
        public bool AutoAuthentication
        {
            get
            {
                return ATRegistryHelper.ReadCurrentUser<bool>(m_registryBaseKey, "AutoAuthentication", true, m_registryView);
            }
            set
            {
                if (AutoAuthentication == value)
                {
                    return;
                }
                ATRegistryHelper.WriteCurrentUser(m_registryBaseKey, "AutoAuthentication", value, m_registryView);
            }
        }

        /// <summary>
        /// Last user name which have connected
        /// <para>Legacy: Wie bisher bis ATClient32.ini ret=9</para>
        /// </summary>
        public string LastUcUsername
        {
            get
            {
                return ATRegistryHelper.ReadCurrentUser<string>(m_registryBaseKey, "UcUsername", m_defaultUcUserName, m_registryView);
            }
            set
            {
                // Null is stored as an empty string. Because the comparison below runs after this
                // step, null and empty count as the same value.
                if (value == null)
                {
                    value = String.Empty;
                }
                if (LastUcUsername == value)
                {
                    return;
                }
                Log.TRACE($"LastUcUsername Changed: {value}");
                ATRegistryHelper.WriteCurrentUser(m_registryBaseKey, "UcUsername", value, m_registryView);
            }
        }

        /// <summary>
        /// Last windows username which have connected
        /// <para>Legacy: Wie bisher bis ATClient32.ini ret=9</para>
        /// </summary>
        public string LastWindowsUsername
        {
            get
            {
                return ATRegistryHelper.ReadCurrentUser<string>(m_registryBaseKey, "WindowsUsername", "", m_registryView);
            }
            set
            {
                if (value == null)
                {
                    value = String.Empty;
                }
                if (LastWindowsUsername == value)
                {
                    return;
                }
                Log.TRACE($"LastWindowsUsername Changed: {value}");
                ATRegistryHelper.WriteCurrentUser(m_registryBaseKey, "WindowsUsername", value, m_registryView);
            }
        }


        /// <summary>
        /// Last Windows Domain which have connected
        /// <para>Legacy: Wie bisher bis ATClient32.ini ret=9</para>
        /// </summary>
        public string LastWindowsDomain
        {
            get
            {
                return ATRegistryHelper.ReadCurrentUser<string>(m_registryBaseKey, "WindowsDomain", "", m_registryView);
            }
            set
            {
                if (value == null)
                {
                    value = String.Empty;
                }
                if (LastWindowsDomain == value)
                {
                    return;
                }
                Log.TRACE($"LastWindowsDomain Changed: {value}");
                ATRegistryHelper.WriteCurrentUser(m_registryBaseKey, "WindowsDomain", value, m_registryView);
            }
        }


        /// <summary>
        /// Last login type (UC, Windows, SSO)
        /// <para>Legacy: Wie bisher bis ATClient32.ini ret=9</para>
        /// </summary>
        public ATClientLoginMode LastLoginType
        {
            get
            {
                ATClientLoginMode ret = ATRegistryHelper.ReadCurrentUser<ATClientLoginMode>(m_registryBaseKey, "LastLoginType", m_defaultLoginMode, m_registryView);
                return ret;
            }
            set
            {
                if (LastLoginType == value)
                {
                    return;
                }
                ATRegistryHelper.WriteCurrentUser(m_registryBaseKey, "LastLoginType", value, m_registryView);
                Log.TRACE($"LastLoginType Changed: {value.ToString()}");
            }
        }

        /// <summary>
        /// Current configured langage, if empty use currentUIlanguage
        /// <para>Legacy: Wie bisher bis ATClient32.ini ret=9</para>
        /// </summary>
        public string LanguageName
        {
            get
            {
                string appLanguage = System.Globalization.CultureInfo.CurrentUICulture.Name;
                // The current UI culture is the fallback when neither the user nor the machine key
                // has a value. A stored blank value also falls back to the culture.
                string ret = ATRegistryHelper.ReadFirstCurrentUserThenLocalMachine(m_registryBaseKey, "Language", appLanguage, m_registryView);
                if (String.IsNullOrWhiteSpace(ret))
                {
                    ret = appLanguage;
                }
                return ret;
            }
            set
            {
                if (value == null)
                {
                    value = String.Empty;
                }
                // The getter never returns empty, so assigning an empty string is written only
                // when the culture name differs. This is how a stored language is cleared back to
                // the default.
                if (LanguageName == value)
                {
                    return;
                }
                Log.TRACE($"Language Changed: {value}");
                ATRegistryHelper.WriteCurrentUser(m_registryBaseKey, "Language", value, m_registryView);
            }
        }


        /// <summary>
        /// Speichert den Server in dem zuletzt verbunden war
        /// <para>Legacy: Wie bisher bis ATClient32.ini ret=9</para>
        /// </summary>
        public string ServerUri
        {
            get
            {
                return ATRegistryHelper.ReadCurrentUser<string>(m_registryBaseKey, "ServerUri", m_defaultServerUri, m_registryView);
            }
            set
            {
                if (value == null)
                {
                    value = String.Empty;
                }
                if (ServerUri == value)
                {
                    return;
                }
                Log.TRACE("Save ServerUri: {0}", new object[] { value });
                ATRegistryHelper.WriteCurrentUser(m_registryBaseKey, "ServerUri", value, m_registryView);
            }
        }

        /// <summary>
        /// EPICSys ticks last saved
        /// <para>Legacy: Wie bisher bis ATClient32.ini ret=9</para>
        /// </summary>
        public string SaveTimestamp
        {
            get
            {
                return ATRegistryHelper.ReadCurrentUser<string>(m_registryBaseKey, "SaveTimestamp", "", m_registryView);
            }
            private set
            {
                // Null is not normalised here, unlike the other string setters.
                if (SaveTimestamp == value)
                {
                    return;
                }
                Log.TRACE($"SaveTimestamp Changed: {value}");
                ATRegistryHelper.WriteCurrentUser(m_registryBaseKey, "SaveTimestamp", value, m_registryView);
            }
        }

        /// <summary>
        /// Reversion aller gespeicherten Einstellungen durch den User
        /// </summary>
        public void ClearAllSettings()
        {
            // This resets to the constructor defaults, not to the getter defaults.
            // AutoAuthentication and AutoServerDiscovery become false, although an unset value
            // reads as true.
            ShouldSavePassword = false;
            WasConnectedBeforeOnThisMachine = false;
            ServerUri = m_defaultServerUri;
            LastUcUsername = m_defaultUcUserName;
            LastWindowsUsername = string.Empty;
            LastWindowsDomain = string.Empty;
            LastLoginType = m_defaultLoginMode;
            AutoAuthentication = false;
            AutoServerDiscovery = false;

            //---------------HKU-Pfad löschen
            foreach (var val in ATClientConnectionDefines.RegistryUcSsoConfig.AllConnectionValues)
            {
                ATRegistryHelper.RemoveCurrentUserValue(m_registryBaseKey, val, m_registryView);
            }
        }

        /// <summary>
        /// Lade Serveraddresse mit AccessType (Normal / Advanced / TLS)
        /// </summary>
        /// <param name="a_dialogInit">Wird beschrieben mit den gespeicherten Werten</param>
        /// <param name="a_loadPassword">true=Passwort wird aus dem CredentialStore geladen, false=dummy gefüllt, d.h. Passwort soll nicht geladen werden, aber immer noch die gefüllte/dummy Passwortbox wird angezeigt</param>
        /// <returns>gespeicherter Zeitstempel des letztens Speicherns, damit gepürft werden kann ob sich die Daten in der Registry seit dem geändert haben</returns>
        public string LoadLastLoginData(ATConnectionDialogInit a_dialogInit, bool a_loadPassword = true)
        {
            if (null == a_dialogInit)
            {
                throw new ArgumentNullException(nameof(a_dialogInit));
            }

            // The caller's existing objects are reused and overwritten. Sub-objects are created
            // only when missing.
            if (null == a_dialogInit.ServerAddress)
            {
                a_dialogInit.ServerAddress = new ATServerAddressData();
            }
            a_dialogInit.ServerAddress.ServerAddressWithAccessType = ServerUri;
            a_dialogInit.ServerAddress.AutoServerDiscovery = AutoServerDiscovery;

            if (null == a_dialogInit.LoginData)
            {
                a_dialogInit.LoginData = new ATClientLoginData(LastLoginType, LastUcUsername);
            }
            a_dialogInit.LoginData.LoginMode = LastLoginType;
            a_dialogInit.LoginData.UcUsername = LastUcUsername;
            a_dialogInit.LoginData.WindowsDomain = LastWindowsDomain;
            a_dialogInit.LoginData.WindowsUsername = LastWindowsUsername;
            a_dialogInit.LoginData.SavePassword = ShouldSavePassword;
            a_dialogInit.LoginData.AutoAuthentication = AutoAuthentication;
            a_dialogInit.SaveUserPassword = ShouldSavePassword;
            if (a_loadPassword)
            {
                // ShowDummyPassword is set only when a stored password was found. With
                // a_loadPassword false it keeps whatever value the caller passed in.
                if (ATCredentialStoreWrapper.LoadPassword(m_credentialStoreKey, a_dialogInit.LoginData))
                {
                    a_dialogInit.ShowDummyPassword = true;
                }
            }

            return SaveTimestamp;
        }

        /// <summary>
        /// Persistiert ATConnectionDialogResult
        /// </summary>
        /// <param name="a_dialogResult"></param>
        /// <param name="a_loadPassword">Wurde das Passwort schon geladen?</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "!")]
        public bool SaveLastLoginData(ATConnectionDialogResult a_dialogResult, bool a_loadPassword = true)
        {
            if (null == a_dialogResult)
            {
                throw new ArgumentNullException(nameof(a_dialogResult));
            }
            bool UserHasUpdatedPassword = a_dialogResult.UserHasPasswordChanged;
            ATClientLoginData loginData = a_dialogResult.LoginData;

            // The dialog did not report a password edit. When the user has just turned off "save
            // password", the credential entry must still be rewritten, so this is treated as a
            // password change.
            if (!UserHasUpdatedPassword)
            {
                if (a_loadPassword)
                {
                    ATCredentialStoreWrapper.LoadPassword(m_credentialStoreKey, loginData);
                }
                // Applies only when saving switches from true to false. Marking the password as
                // changed makes StorePassword run with SavePassword false.
                if ((!loginData.SavePassword) && (loginData.SavePassword != ShouldSavePassword))
                {
                    if (!a_loadPassword)
                    {
                        // The clone keeps the dialog result's login data unchanged while the
                        // stored password is loaded into the copy that gets persisted.
                        loginData = loginData.CloneWithoutPassword();
                        ATCredentialStoreWrapper.LoadPassword(m_credentialStoreKey, loginData);
                    }
                    UserHasUpdatedPassword = true;
                }
            }

            return SaveLastLoginData(loginData, a_dialogResult.ServerAddress, UserHasUpdatedPassword);
        }


        /// <summary>
        /// Lade Serveraddresse mit AccessType (Normal / Advanced / TLS)
        /// </summary>
        /// <param name="a_clientLoginData"></param>
        /// <param name="a_servername"></param>
        /// <param name="a_loadPassword">true=Passwort wird aus dem CredentialStore geladen, false=dummy gefüllt, d.h. Passwort soll nicht geladen werden, aber immer noch die gefüllte/dummy Passwortbox wird angezeigt</param>
        /// <returns>gespeicherter Zeitstempel des letztens Speicherns, damit gepürft werden kann ob sich die Daten in der Registry seit dem geändert haben</returns>
        public string LoadLastLoginData(out ATClientLoginData a_clientLoginData, out ATServerAddressData a_servername, bool a_loadPassword = true)
        {
            a_servername = new ATServerAddressData
            {
                ServerAddressWithAccessType = ServerUri,
                AutoServerDiscovery = AutoServerDiscovery
            };

            a_clientLoginData = new ATClientLoginData(LastLoginType, LastUcUsername)
            {
                WindowsDomain = LastWindowsDomain,
                WindowsUsername = LastWindowsUsername,
                SavePassword = ShouldSavePassword,
                AutoAuthentication = AutoAuthentication
            };
            if (a_loadPassword)
            {
                ATCredentialStoreWrapper.LoadPassword(m_credentialStoreKey, a_clientLoginData);
            }
            return SaveTimestamp;
        }

        /// <summary>
        /// checks Savepassword and cleans up the registry if not to save it
        /// </summary>
        /// <param name="a_loginData"></param>
        /// <param name="a_servername"></param>
        /// <param name="a_passwordHasChanged">Has Create=GetPassword and block "save with error message" the Password been actually changed?</param>
        /// <returns>was saved (loginData or servername)</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public bool SaveLastLoginData(ATClientLoginData a_loginData, ATServerAddressData a_servername, bool a_passwordHasChanged)
        {
            bool changed = false;
            try
            {
                if (a_loginData == null)
                {
                    a_loginData = new ATClientLoginData(ATClientLoginMode.WindowsIntegrated, string.Empty);
                }

                // Each difference sets changed, and changed decides whether SaveTimestamp is
                // refreshed. Only the comparisons drive it; the setters themselves skip writes for
                // equal values.
                if (LastLoginType != a_loginData.LoginMode)
                {
                    changed = true;
                    LastLoginType = a_loginData.LoginMode;
                }
                // The user name comparison ignores case, but the name is written on every call. A
                // case-only change is therefore stored without counting as a change.
                if (String.Compare(LastUcUsername, a_loginData.UcUsername, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    changed = true;
                }
                LastUcUsername = a_loginData.UcUsername;
                if (LastWindowsDomain != a_loginData.WindowsDomain)
                {
                    changed = true;
                    LastWindowsDomain = a_loginData.WindowsDomain;
                }
                if (LastWindowsUsername != a_loginData.WindowsUsername)
                {
                    changed = true;
                    LastWindowsUsername = a_loginData.WindowsUsername;
                }
                if (ShouldSavePassword != a_loginData.SavePassword)
                {
                    changed = true;
                    ShouldSavePassword = a_loginData.SavePassword;
                }
                if (AutoAuthentication != a_loginData.AutoAuthentication)
                {
                    changed = true;
                    AutoAuthentication = a_loginData.AutoAuthentication;
                }
                // a_servername is not null-checked. A null here throws, which the catch below
                // logs, and the method returns whatever changed holds so far.
                if (AutoServerDiscovery != a_servername.AutoServerDiscovery)
                {
                    changed = true;
                    AutoServerDiscovery = a_servername.AutoServerDiscovery;
                }
                if (ServerUri != a_servername.ServerAddressWithAccessType)
                {
                    changed = true;
                    ServerUri = a_servername.ServerAddressWithAccessType;
                }

                // Store for login dialog
                if (a_passwordHasChanged)
                {
                    // Runs only when the password changed, so an unchanged password is never
                    // rewritten. The last argument decides whether the credential is kept.
                    ATCredentialStoreWrapper.StorePassword(m_credentialStoreKey, a_loginData, a_loginData.SavePassword);
                }

                if (changed)
                {
                    // UTC ticks stored as a decimal string. Load methods return it so callers can
                    // detect later writes. For example, it changes from one value to a larger one
                    // after each effective save.
                    SaveTimestamp = DateTime.UtcNow.Ticks.ToString();
                }

            }
            catch (Exception ex)
            {
                Log.WARNING(ex);
            }
            return changed;
        }




        /// <summary>
        /// Connector
        /// </summary>
        public ATClientConnector Connector
        {
            get { return m_connector; }
        }

        public string ConnectionStateDescription
        {
            get
            {
                return ATClientConnector.ConnectionStateDescription(m_connector);
            }
        }

        /// <summary>
        /// ist die Connection offen
        /// </summary>
        public bool IsConnected
        {
            get { return ((m_connector != null) && (m_connector.State == ATConnectionState.Connected)); }
        }

        /// <summary>
        /// Disconnected
        /// </summary>
        /// <returns></returns>
        public async Task DisconnectAsync()
        {
            try
            {
                if (m_connector != null)
                {
                    // Close errors are ignored and the field is always cleared, so a failed close
                    // still leaves the manager disconnected.
                    await m_connector.CloseAsync("").ContinueWithThreadPool(false);
                }
            }
            catch
            {
                // Ignore
            }
            finally
            {
                m_connector = null;
            }
        }

        /// <summary>
        /// Stellt die Kommunikation zum UC Server her
        /// 
        /// Bei Erfolg muss IsConnected true sein. Bei Fehler immer false sein. Deshalb:
        /// - Vor dem Aufruf IsConnected abfragen, ob Verbindung schon steht -&gt; Rückgabe true ohne Dialog
        /// - Aufruf des Dialoges im Try-Catch
        /// - Im Catch-Teil entscheiden, ob die nicht-User-Exceptions (How to) anzeigen.
        /// </summary>
        /// <typeparam name="TContract"></typeparam>
        /// <param name="a_createConnectionDialog"></param>
        /// <param name="a_forceConnectionDialog"></param>
        /// <param name="a_optionsConnectionDialog"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public async Task<bool> ConnectAsync<TContract>(Func<IATConnectionDialogHandler> a_createConnectionDialog, bool a_forceConnectionDialog = false, ATConnectionDialogUiOptions a_optionsConnectionDialog = ATConnectionDialogUiOptions.ShowGetPassword | ATConnectionDialogUiOptions.AllowAdvancedMode | ATConnectionDialogUiOptions.ShowUsernamePasswordForAutoAuthentification | ATConnectionDialogUiOptions.ButtonCancelText)
            where TContract : class, IATServiceBaseContract
        {
            if (a_createConnectionDialog == null)
            {
                throw new ArgumentNullException(nameof(a_createConnectionDialog));
            }

            // Only one connect runs at a time. A concurrent caller gets the current state
            // immediately instead of waiting for the running attempt.
            if (Interlocked.CompareExchange(ref m_connectionChangePending, 1, 0) == 1)
            {
                return IsConnected;
            }

            try
            {
                if (!a_forceConnectionDialog)
                {
                    if (IsConnected)
                    {
                        return true;
                    }
                }

                using (new ATConnectionInformationServiceClientCache())
                {
                    var initData = new ATConnectionDialogInit()
                    {
                        UiOptions = a_optionsConnectionDialog
                    };

                    // The dialog opens with the stored data, but AutoAuthentication and
                    // AutoServerDiscovery are forced off for it.
                    LoadLastLoginData(initData);
                    initData.LoginData.AutoAuthentication = false;
                    initData.ServerAddress.AutoServerDiscovery = false;
                    initData.UseServerUrIsOnly = CALBEREL.Atlas.Connection.Discovery.ATServerDiscoveryServiceBySetup.UseServerUrIsOnly();

                    initData.AddMissingDataFromWindows();

                    var handler = a_createConnectionDialog();

                    ATClientConnector connector;


                    // The dialog repeats until a connection succeeds or the user picks any button
                    // other than Connect. Cancelling keeps an existing connection.
                    while (true)
                    {
                        ATConnectionDialogResult dlgResult = handler.Show(initData);
                        if (dlgResult.Button != ATConnectionDialogResultButton.Connect)
                        {
                            return IsConnected;
                        }

                        // The data is persisted before connecting, so it is saved even when the
                        // attempt then fails.
                        var newLogindataStored = SaveLastLoginData(dlgResult);
                        if ((!newLogindataStored) && (IsConnected))
                        {
                            // Already connected
                            return true;
                        }

                        // The old connection is closed before the new one is opened, so a failed
                        // retry leaves the manager without any connection.
                        await DisconnectAsync();

                        connector = ATClientConnector.CreateWithCustomLogin<TContract>(dlgResult.ServerAddress.ServerAddress, dlgResult.LoginData);
                        var ret = await connector.OpenAsync();
                        if (ret.State == ATConnectionState.Connected)
                        {
                            break;
                        }

                        // Reloads the saved data and shows the error text on the next dialog pass.
                        LoadLastLoginData(initData);
                        initData.ErrorMessage = ret.ErrorMessage;
                    }

                    // Assigned only after a successful open. A connector whose open failed is
                    // dropped without being disposed.
                    m_connector = connector;
                }
            }
            catch (Exception e)
            {
                Log.WARNING(e);
            }
            finally
            {
                // Reset in finally, so an exception or an early return never leaves further
                // connect calls blocked.
                m_connectionChangePending = 0;
                Log.TRACE(ConnectionStateDescription);
            }

            return IsConnected;
        }

        #region IDisposable Members
        /// <summary>
        /// Only the connector is disposed. The field keeps its reference afterwards.
        /// </summary>
        public void Dispose()
        {
            ATCSServices.SafeDispose(m_connector);
        }
        #endregion
    }
}
