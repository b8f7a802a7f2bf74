/*
 * Keeps the sign-on client state for the whole process. It holds an in-memory permission to
 * connect, with a temporary override, and login settings that every property access reads from or
 * writes to the current user's registry. Registry setters write first and then compare the
 * read-back value, and they raise PropertyChanged only when it differs; listeners are called on
 * thread-pool tasks. Loading and saving the last login run under a session-wide named mutex, so
 * several processes take turns. The tick timestamp returned by the load lets a later conditional
 * save detect that another save happened in between.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection.UcSingleSignOn;

namespace CALBEREL.Atlas.Connection
{
    /// <summary>
    /// Process-wide singleton. It holds the user's connection permission in memory and the sign-on
    /// settings under Software\CALBEREL\UCSingleSignOn in the current user's registry.
    /// </summary>
    internal class ATClientConnectorUcSsoConfigManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Created together with the type; the private constructor keeps this the only instance.
        /// </summary>
        public static readonly ATClientConnectorUcSsoConfigManager Instance = new ATClientConnectorUcSsoConfigManager();

        /// <summary>
        /// Temporary override: null means none and false forces AllowConnectionModeFromClient to
        /// report DENIED_BY_CLIENT; true leaves that getter unaffected.
        /// </summary>
        private bool? m_isConnectionAllowedByUserTemp = null;
        /// <summary>
        /// Defaults to true, so until something sets it the lazily derived mode comes out as
        /// ALLOWED.
        /// </summary>
        private bool m_isConnectionAllowedByUser = true;
        /// <summary>
        /// Stays UNINITIALIZED until the first read or write; the getter then derives it from
        /// m_isConnectionAllowedByUser.
        /// </summary>
        private ATAllowedConnectionMode m_allowConnectionModeFromClient = ATAllowedConnectionMode.UNINITIALIZED;
        /// <summary>
        /// Stays DateTime.MinValue until SetConnectionTryTime runs, so the elapsed-seconds query
        /// returns a very large number before the first attempt.
        /// </summary>
        private DateTime m_lastReconnectTryTime;

        /// <summary>
        /// The Local\ prefix scopes the named mutex to the current session, so processes in this
        /// session share it.
        /// </summary>
        private const string MutexSingleSignOnStarter = @"Local\C4BATClientConnectorUcSsoConfigManager";

        private ATClientConnectorUcSsoConfigManager()
        { }

        /// <summary>
        /// The mode setter and the flag setter both notify, so one call raises at least two
        /// IsConnectionAllowedByUser notifications, and the last one is unconditional.
        /// </summary>
        internal void SetAllowConnectionByMenu(bool a_isAllowed)
        {
            if (a_isAllowed)
            {
                AllowConnectionModeFromClient = ATAllowedConnectionMode.ALLOWED;
            }
            else
            {
                AllowConnectionModeFromClient = ATAllowedConnectionMode.DENIED_BY_CLIENT;
            }
            IsConnectionAllowedByUser = a_isAllowed;
            RaisePropertyChanged("IsConnectionAllowedByUser");
        }

        /// <summary>
        /// Raises the permission notification without touching any state.
        /// </summary>
        internal void RaiseAllowConnectionChanged()
        {
            RaisePropertyChanged("IsConnectionAllowedByUser"); 
        }

        /// <summary>
        /// Copies the delegate so the null check and the call use the same subscriber list, then
        /// runs the handlers on a thread-pool task. The catch covers only queuing that task, so
        /// exceptions thrown by handlers stay in the task and never reach the caller.
        /// </summary>
        private void RaisePropertyChanged(string a_propertyName)
        {
            try
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    Task.Run(() => handler(this, new PropertyChangedEventArgs(a_propertyName)));
                }
            }
            catch (Exception e)
            {
                AtlasCltLog.Connection.ERROR(e);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setting it, even to the same value, always notifies under the IsConnectionAllowedByUser
        /// name, because it changes what AllowConnectionModeFromClient returns.
        /// </summary>
        public bool? IsConnectionAllowedByUserTemp
        {
            get
            {
                return m_isConnectionAllowedByUserTemp;
            }
            set
            {
                m_isConnectionAllowedByUserTemp = value;
                RaisePropertyChanged("IsConnectionAllowedByUser");
            }
        }

        public bool IsConnectionAllowedByUser
        {
            get { return m_isConnectionAllowedByUser; }
            set
            {
                // hasChanged must be computed before the field is overwritten. The mode is
                // rewritten and notifies every time, while the extra notification fires only on a
                // real change.
                bool hasChanged = IsConnectionAllowedByUser != value;
                bool newValue = value;
                m_isConnectionAllowedByUser = value;
                AllowConnectionModeFromClient = (newValue ? ATAllowedConnectionMode.ALLOWED : ATAllowedConnectionMode.DENIED_BY_CLIENT);

                if (hasChanged)
                {
                    RaisePropertyChanged("IsConnectionAllowedByUser");
                }
            }
        }

        public ATAllowedConnectionMode AllowConnectionModeFromClient
        {
            get
            {
                // Lazy derivation: with the flag at its default true, the first read stores
                // ALLOWED.
                if (m_allowConnectionModeFromClient == ATAllowedConnectionMode.UNINITIALIZED)
                {
                    bool allowConnectionFromClient = IsConnectionAllowedByUser;
                    m_allowConnectionModeFromClient = (allowConnectionFromClient ? ATAllowedConnectionMode.ALLOWED : ATAllowedConnectionMode.DENIED_BY_CLIENT);
                }

                // Example: a stored mode of ALLOWED with the override false returns
                // DENIED_BY_CLIENT without changing the stored mode; setting the override back to
                // null returns ALLOWED again.
                if (m_isConnectionAllowedByUserTemp.HasValue && !m_isConnectionAllowedByUserTemp.Value)
                {
                    return ATAllowedConnectionMode.DENIED_BY_CLIENT;
                }

                return m_allowConnectionModeFromClient;
            }
            set
            {
                // Writes only the mode; the boolean flag is left as it is.
                m_allowConnectionModeFromClient = value;
                RaisePropertyChanged("IsConnectionAllowedByUser");
            }
        }

        public bool WasConnectedBeforeOnThisMachine
        {
            get
            {
                // Read from the registry on every access, with false when no value is stored;
                // nothing is cached.
                return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\",
                    "WasConnectedBeforeOnThisMachine", false, ATClientConnectionDefines.RegistryView);
            }
            set
            {
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\",
                    "WasConnectedBeforeOnThisMachine", value, ATClientConnectionDefines.RegistryView);

                // Compares the registry read-back with the new value, so the notification is
                // raised only when the stored value does not read back as written.
                if (WasConnectedBeforeOnThisMachine == value)
                {
                    return;
                }
                RaisePropertyChanged("WasConnectedBeforeOnThisMachine");
            }
        }

        public bool ShouldSavePassword
        {
            get
            {
                return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "ShouldSavePassword", false,
                    ATClientConnectionDefines.RegistryView);
            }
            set
            {
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "ShouldSavePassword", value,
                    ATClientConnectionDefines.RegistryView);
                if (ShouldSavePassword == value)
                {
                    return;
                }
                RaisePropertyChanged("ShouldSavePassword");
            }
        }

        private bool AutoServerDiscovery
        {
            get
            {
                // Defaults to true when no value is stored, unlike the other flags here.
                return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "AutoServerDiscovery", true,
                    ATClientConnectionDefines.RegistryView);
            }
            set
            {
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "AutoServerDiscovery", value,
                    ATClientConnectionDefines.RegistryView);
                if (AutoServerDiscovery == value)
                {
                    return;
                }
                RaisePropertyChanged("AutoServerDiscovery");
            }
        }

        private bool AutoAuthentication
        {
            get
            {
                return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "AutoAuthentication", true,
                    ATClientConnectionDefines.RegistryView);
            }
            set
            {
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "AutoAuthentication", value,
                    ATClientConnectionDefines.RegistryView);
                if (AutoAuthentication == value)
                {
                    return;
                }
                RaisePropertyChanged("AutoAuthentication");
            }
        }

        private string LastUcUsername
        {
            get
            {
                // A missing value reads as the empty string.
                return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "UcUsername", "",
                    ATClientConnectionDefines.RegistryView);
            }
            set
            {
                AtlasCltLog.Connection.TRACE("LastUcUsername Changed: " + value);
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "UcUsername", value,
                    ATClientConnectionDefines.RegistryView);
                // The null guard is needed because Equals is called on the read-back string.
                if (LastUcUsername != null && LastUcUsername.Equals(value))
                {
                    return;
                }
                RaisePropertyChanged("UcUsername");
            }
        }

        private string LastWindowsUsername
        {
            get
            {
                return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "WindowsUsername", "",
                    ATClientConnectionDefines.RegistryView);
            }
            set
            {
                AtlasCltLog.Connection.TRACE("LastWindowsUsername Changed: " + value);
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "WindowsUsername", value,
                    ATClientConnectionDefines.RegistryView);

                if (LastWindowsUsername != null && LastWindowsUsername.Equals(value))
                {
                    return;
                }
                RaisePropertyChanged("WindowsUsername");
            }
        }

        private string LastWindowsDomain
        {
            get
            {
                return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "WindowsDomain", "",
                    ATClientConnectionDefines.RegistryView);
            }
            set
            {
                AtlasCltLog.Connection.TRACE("LastWindowsDomain Changed: " + value);
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "WindowsDomain", value,
                    ATClientConnectionDefines.RegistryView);

                if (LastWindowsDomain != null && LastWindowsDomain.Equals(value))
                {
                    return;
                }
                RaisePropertyChanged("WindowsDomain");
            }
        }

        private ATClientLoginMode LastLoginType
        {
            get
            {
                // Reads as UC_LOGIN when no value is stored.
                return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "LastLoginType",
                    ATClientLoginMode.UC_LOGIN, ATClientConnectionDefines.RegistryView);
            }
            set
            {
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "LastLoginType", value,
                    ATClientConnectionDefines.RegistryView);

                if (LastLoginType == value)
                {
                    return;
                }
                AtlasCltLog.Connection.TRACE("LastLoginType Changed: " + value.ToString());
                RaisePropertyChanged("LastLoginType");
            }
        }

        public string LanguageName
        {
            get
            {
                string currentLanguageName = System.Globalization.CultureInfo.CurrentUICulture.Name;

                // Looks in the current user's hive first, then the machine's, and falls back to
                // the UI culture name, such as en-US.
                string languageName = ATRegistryHelper.ReadFirstCurrentUserThenLocalMachine("Software\\CALBEREL\\UCSingleSignOn\\", "Language",
                    currentLanguageName, ATClientConnectionDefines.RegistryView);

                // A stored but blank value also falls back: with UI culture en-US and a stored
                // single space, the result is en-US.
                if (string.IsNullOrWhiteSpace(languageName))
                {
                    languageName = currentLanguageName;
                }

                return languageName;
            }
            set
            {
                AtlasCltLog.Connection.TRACE("Language Changed: " + value);
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "Language", value,
                    ATClientConnectionDefines.RegistryView);

                if (LanguageName != null && LanguageName.Equals(value))
                {
                    return;
                }
                RaisePropertyChanged("Language");
            }
        }

        private string ServerUri
        {
            get
            {
                return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "ServerUri", "",
                    ATClientConnectionDefines.RegistryView);
            }
            set
            {
                AtlasCltLog.Connection.TRACE("Save ServerUri: {0}", new object[] { value });
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "ServerUri", value,
                    ATClientConnectionDefines.RegistryView);
                // Also treats two nulls as equal, so writing null over null raises no
                // notification.
                if ((ServerUri != null && ServerUri.Equals(value)) || (ServerUri == null && value == null))
                {
                    return;
                }
                RaisePropertyChanged("ServerUri");
            }
        }

        /// <summary>
        /// Save marker: SaveLastLoginData stores the UTC tick count as text whenever a saved
        /// setting changed, and LoadLastLoginData hands it out for the conditional save. It is
        /// empty while nothing has been saved.
        /// </summary>
        internal string SaveTimestamp
        {
            get
            {
                return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "SaveTimestamp", string.Empty,
                    ATClientConnectionDefines.RegistryView);
            }
            private set
            {
                AtlasCltLog.Connection.TRACE("SaveTimestamp Changed: " + value);
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "SaveTimestamp", value,
                    ATClientConnectionDefines.RegistryView);

                // Unlike the other setters, it notifies on every write, even when the value is
                // unchanged.
                RaisePropertyChanged("SaveTimestamp");
            }
        }

        /// <summary>
        /// Resets each setting through its setter, so each one is written to the registry and may
        /// notify, and then deletes every value listed in AllConnectionValues. The in-memory
        /// permission and the credential store are left untouched.
        /// </summary>
        public void ClearAllSettings()
        {
            ShouldSavePassword = false;
            WasConnectedBeforeOnThisMachine = false;
            ServerUri = string.Empty;
            LastUcUsername = string.Empty;
            LastWindowsUsername = string.Empty;
            LastWindowsDomain = string.Empty;
            LastLoginType = ATClientLoginMode.UC_LOGIN;
            // These are written as false here; if the removal loop below deletes them, their
            // getters report the default true again.
            AutoAuthentication = false;
            AutoServerDiscovery = false;

            foreach (string key in ATClientConnectionDefines.RegistryUcSsoConfig.AllConnectionValues)
            {
                ATRegistryHelper.RemoveCurrentUserValue("Software\\CALBEREL\\UCSingleSignOn\\", key, ATClientConnectionDefines.RegistryView);
            }
        }

        /// <summary>
        /// Reads all settings and the timestamp during one mutex hold, so they form a consistent
        /// snapshot; the returned timestamp is the token SaveLastLoginDataIfTimestampNotChanged
        /// compares. Passing a_loadPassword as false skips the credential store. A mutex timeout
        /// throws ATConnectionException.
        /// </summary>
        internal string LoadLastLoginData(out ATClientLoginData a_clientLoginData, out ATServerAddressData a_servername, bool a_loadPassword = true)
        {
            ATClientLoginData clientLoginData = null;
            ATServerAddressData servername = null;

            string timestamp = DoInMutex(() =>
            {
                servername = new ATServerAddressData
                {
                    ServerAddressWithAccessType = ServerUri,
                    AutoServerDiscovery = AutoServerDiscovery
                };

                clientLoginData = new ATClientLoginData(LastLoginType, LastUcUsername)
                {
                    WindowsDomain = LastWindowsDomain,
                    WindowsUsername = LastWindowsUsername,
                    SavePassword = ShouldSavePassword,
                    AutoAuthentication = AutoAuthentication,
                };

                if (a_loadPassword)
                {
                    // Fills the password into clientLoginData from the credential store under the
                    // shared key.
                    ATCredentialStoreWrapper.LoadPassword(ATUcSingleSignOnHelper.CredentialStoreKey, clientLoginData);
                }

                return SaveTimestamp;
            });

            a_servername = servername;
            a_clientLoginData = clientLoginData;

            return timestamp;
        }

        internal string LoadLastServer()
        {
            // These small readers also take the mutex, so a read never interleaves with a save
            // made by another process.
            return DoInMutex(() => ServerUri);
        }

        internal string LoadLastUsername()
        {
            return DoInMutex(() => LastUcUsername);
        }

        /// <summary>
        /// Optimistic save: if SaveTimestamp no longer equals a_timestamp because another save
        /// changed it since the load, nothing is written and false is returned. SaveLastLoginData
        /// takes the same named mutex again on this thread; this works because the owning thread
        /// can wait on a mutex again, and each wait is undone by its own release.
        /// </summary>
        internal bool SaveLastLoginDataIfTimestampNotChanged(ATClientLoginData a_loginData, ATServerAddressData a_servername, bool a_passwordHasChanged, string a_timestamp)
        {
            bool result = DoInMutex(() =>
            {
                if (a_timestamp != SaveTimestamp)
                {
                    return false;
                }
                SaveLastLoginData(a_loginData, a_servername, a_passwordHasChanged);
                return true;
            });

            return result;
        }

        /// <summary>
        /// Writes only the settings that differ from the registry and bumps SaveTimestamp if any
        /// did, so a later conditional save based on an older snapshot returns false.
        /// </summary>
        internal void SaveLastLoginData(ATClientLoginData a_loginData, ATServerAddressData a_servername, bool a_passwordHasChanged)
        {
            DoInMutex(() =>
            {
                AtlasCltLog.Connection.TRACE("SaveLastLoginData");

                try
                {
                    bool lastLoginDataChanged = false;

                    // A null a_loginData is treated as UC login with an empty username.
                    if (a_loginData == null)
                    {
                        a_loginData = new ATClientLoginData(ATClientLoginMode.UC_LOGIN, string.Empty);
                    }

                    if (LastLoginType != a_loginData.LoginMode)
                    {
                        lastLoginDataChanged = true;
                        LastLoginType = a_loginData.LoginMode;
                    }

                    // Case is ignored for the change flag, but the username is always written: a
                    // stored User1 and a new user1 leave the timestamp alone yet store user1.
                    if (string.Compare(LastUcUsername, a_loginData.UcUsername,
                        StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        lastLoginDataChanged = true;
                    }
                    LastUcUsername = a_loginData.UcUsername;

                    if (LastWindowsDomain != a_loginData.WindowsDomain)
                    {
                        lastLoginDataChanged = true;
                        LastWindowsDomain = a_loginData.WindowsDomain;
                    }

                    if (LastWindowsUsername != a_loginData.WindowsUsername)
                    {
                        lastLoginDataChanged = true;
                        LastWindowsUsername = a_loginData.WindowsUsername;
                    }

                    if (ShouldSavePassword != a_loginData.SavePassword)
                    {
                        lastLoginDataChanged = true;
                        ShouldSavePassword = a_loginData.SavePassword;
                    }

                    if (AutoAuthentication != a_loginData.AutoAuthentication)
                    {
                        lastLoginDataChanged = true;
                        AutoAuthentication = a_loginData.AutoAuthentication;
                    }

                    if (AutoServerDiscovery != a_servername.AutoServerDiscovery)
                    {
                        lastLoginDataChanged = true;
                        AutoServerDiscovery = a_servername.AutoServerDiscovery;
                    }

                    if (ServerUri != a_servername.ServerAddressWithAccessType)
                    {
                        lastLoginDataChanged = true;
                        ServerUri = a_servername.ServerAddressWithAccessType;
                    }

                    // The password goes to the credential store only when the caller says it
                    // changed, together with the login data's SavePassword flag.
                    if (a_passwordHasChanged)
                    {
                        ATCredentialStoreWrapper.StorePassword(ATUcSingleSignOnHelper.CredentialStoreKey, a_loginData, a_loginData.SavePassword);
                    }

                    // Example: if only the domain differs, the domain is written and the timestamp
                    // becomes the current UTC tick count as a decimal string.
                    if (lastLoginDataChanged)
                    {
                        SaveTimestamp = DateTime.UtcNow.Ticks.ToString();
                    }
                } 
                catch (Exception ex)
                {
                    // Failures are logged, not rethrown. Settings written before the failure stay
                    // written, the timestamp is not bumped, and the conditional save still returns
                    // true.
                    AtlasCltLog.Connection.WARNING(ex);
                }
            });
        }

        /// <summary>
        /// Adapts an Action to the generic overload; the false return value is discarded.
        /// </summary>
        private void DoInMutex(Action a_action)
        {
            DoInMutex(() =>
            {
                a_action();
                return false;
            });
        }

        /// <summary>
        /// Opens the named mutex on each call and disposes it afterwards, waiting up to two
        /// minutes. After a successful wait, the function's result or exception passes out only
        /// after the release in finally. The throw at the end is reached only on a timeout.
        /// </summary>
        private T DoInMutex<T>(Func<T> a_func)
        {
            var mutex = new Mutex(false, MutexSingleSignOnStarter);
            // Despite its name, true means the wait acquired the mutex and it must be released.
            bool mutexReleased = false;
            try
            {
                AtlasCltLog.Connection.TRACE("ATClientConnectorUcSsoConfigManager. Try to get mutex.");
                mutexReleased = mutex.WaitOne(TimeSpan.FromMinutes(2));
                if (mutexReleased)
                {
                    return a_func();
                }
            }
            finally
            {
                if (mutexReleased)
                {
                    try
                    {
                        mutex.ReleaseMutex();
                        AtlasCltLog.Connection.TRACE("ATClientConnectorUcSsoConfigManager. Mutex released.");
                    }
                    catch (Exception e)
                    {
                        // A release failure is only traced, so it never replaces the function's
                        // result or exception.
                        AtlasCltLog.Connection.TRACE(e);
                    }
                }

                mutex.Dispose();
            }

            throw new ATConnectionException("Could not get Mutex:ATClientConnectorUcSsoConfigManager");
        }

        internal void SetConnectionTryTime()
        {
            m_lastReconnectTryTime = DateTime.UtcNow;
        }

        internal long GetTimeOfLastConnectionTryInSeconds()
        {
            // Returns whole seconds since SetConnectionTryTime, truncated: an attempt 90.7 seconds
            // ago gives 90.
            return (long)(DateTime.UtcNow - m_lastReconnectTryTime).TotalSeconds;
        }

        [SuppressMessage("ReSharper", "EmptyGeneralCatchClause")]
        internal static bool ExistsPassword()
        {
            // Checks the credential store under the same key that the load and save use.
            return ATCredentialStoreWrapper.ExistsPassword(ATUcSingleSignOnHelper.CredentialStoreKey);
        }
    }
}
