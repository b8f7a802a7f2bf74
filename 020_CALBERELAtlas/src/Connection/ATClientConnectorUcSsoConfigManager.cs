/*
 * Keeps the single sign-on client settings for the connection: a connection-allowed switch held in
 * memory, plus login and server details stored as registry values through ATRegistryHelper, with
 * the password kept apart through ATCredentialStoreWrapper. Callers load and save login data
 * through the Load and Save methods, which run inside a session-wide named mutex so that each save
 * is seen as one unit by other processes sharing the settings. A save writes only the fields that
 * differ and then stamps SaveTimestamp. SaveLastLoginDataIfTimestampNotChanged uses that stamp to
 * refuse a save when another writer has changed the data since the caller's load. Property changes
 * are reported through PropertyChanged on thread-pool threads.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection.Discovery;
using CALBEREL.Atlas.Connection.UcSingleSignOn;
using CALBEREL.Atlas.Log;
using Microsoft.Win32;

namespace CALBEREL.Atlas.Connection
{
    /// <summary>
    /// ATClientConnectorUcSsoConfigManager handles the client data to be saved to registry.
    /// </summary>
    internal class ATClientConnectorUcSsoConfigManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Held in memory only: nothing here reads it from or writes it to the registry, so it is
        /// true when the process starts.
        /// </summary>
        private bool m_isConnectionAllowedByUser = true;
        /// <summary>
        /// Null means no temporary override. False forces AllowConnectionModeFromClient to report
        /// Offline, and true leaves the stored mode in effect.
        /// </summary>
        private bool? m_isConnectionAllowedByUserTemp;
        /// <summary>
        /// Stays Undefined until it is first set or read; the getter then derives Online or Offline
        /// from m_isConnectionAllowedByUser.
        /// </summary>
        private ATAllowedConnectionMode m_allowConnectionModeFromClient = ATAllowedConnectionMode.Undefined;
        /// <summary>
        /// Last time the client did a try to reconnect. Initialized with DateTime.MinValue (so doing a try right in the beginning is fine).
        /// </summary>
        private DateTime m_lastReconnectTryTime;

        #region Singleton

        /// <summary>
        /// single instance
        /// </summary>
        public static readonly ATClientConnectorUcSsoConfigManager Instance = new ATClientConnectorUcSsoConfigManager();

        /// <summary>
        /// private ctor
        /// </summary>
        private ATClientConnectorUcSsoConfigManager() { }

        /// <summary>
        /// Mutex for syc saving/loading of all data
        /// </summary>
        private const string MutexSingleSignOnStarter = "Local\\C4BATClientConnectorUcSsoConfigManager";
        #endregion

        /// <summary>
        /// Event that is raised/invoked when a property is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Updates the mode and the user flag, then raises IsConnectionAllowedByUser
        /// unconditionally so listeners hear even when the flag did not change. The mode setter and
        /// the flag setter raise the same name as well, so one call produces three or four
        /// notifications.
        /// </summary>
        internal void SetAllowConnectionByMenu(bool a_isAllowed)
        {
            if (a_isAllowed) AllowConnectionModeFromClient = ATAllowedConnectionMode.Online;
            else AllowConnectionModeFromClient = ATAllowedConnectionMode.Offline;
            IsConnectionAllowedByUser = a_isAllowed;
            RaisePropertyChanged(nameof(IsConnectionAllowedByUser));
        }

        /// <summary>
        /// Makes listeners re-read the connection state without changing any value.
        /// </summary>
        internal void RaiseAllowConnectionChanged()
        {
            RaisePropertyChanged(nameof(IsConnectionAllowedByUser));
        }

        /// <summary>
        /// With this property one can use the IsConnectionAllowedByUser property but change it only temporarily without serializing this settings
        /// to a registry entry.
        /// </summary>
        public bool? IsConnectionAllowedByUserTemp
        {
            get { return m_isConnectionAllowedByUserTemp; }
            set
            {
                m_isConnectionAllowedByUserTemp = value;
                // The override changes what AllowConnectionModeFromClient returns, so listeners of
                // IsConnectionAllowedByUser are told to re-read.
                RaisePropertyChanged(nameof(IsConnectionAllowedByUser));
            }
        }

        /// <summary>
        /// Reports the stored flag only; the temporary override is applied in
        /// AllowConnectionModeFromClient, not here.
        /// </summary>
        public bool IsConnectionAllowedByUser
        {
            get { return m_isConnectionAllowedByUser; }
            set
            {
                // Captured before the write so that the change check below compares against the
                // earlier value.
                var oldValueIsConnectionAllowedByUser = IsConnectionAllowedByUser;
                var newValueIsConnectionAllowedByUser = value;
                m_isConnectionAllowedByUser = value;
                // Keeps the mode in step with the flag. The mode setter always notifies, so an
                // assignment is reported at least once even when the old and new flags are equal.
                AllowConnectionModeFromClient = newValueIsConnectionAllowedByUser ? ATAllowedConnectionMode.Online : ATAllowedConnectionMode.Offline;
                if (oldValueIsConnectionAllowedByUser != value)
                {
                    RaisePropertyChanged(nameof(IsConnectionAllowedByUser));
                }
            }
        }

        public ATAllowedConnectionMode AllowConnectionModeFromClient
        {
            get
            {
                // Lazy derivation: with the defaults, the first read finds Undefined and
                // m_isConnectionAllowedByUser true, so the mode becomes Online.
                if (m_allowConnectionModeFromClient == ATAllowedConnectionMode.Undefined)
                {
                    var isConnectionAllowed = IsConnectionAllowedByUser;
                    m_allowConnectionModeFromClient = isConnectionAllowed ? ATAllowedConnectionMode.Online : ATAllowedConnectionMode.Offline;
                }
                // The override is applied on every read without touching the stored mode, so
                // setting it back to null or true restores the earlier mode.
                if (m_isConnectionAllowedByUserTemp.HasValue && !m_isConnectionAllowedByUserTemp.Value) return ATAllowedConnectionMode.Offline;
                return m_allowConnectionModeFromClient;
            }
            set
            {
                m_allowConnectionModeFromClient = value;
                // There is no equality check, so every assignment notifies under the
                // IsConnectionAllowedByUser name.
                RaisePropertyChanged(nameof(IsConnectionAllowedByUser));
            }
        }

        public bool WasConnectedBeforeOnThisMachine
        {
            // Read from the registry on every access and never cached; false when no value is
            // stored.
            get { return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "WasConnectedBeforeOnThisMachine", false, ATClientConnectionDefines.RegistryView); }
            set
            {
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "WasConnectedBeforeOnThisMachine", value, ATClientConnectionDefines.RegistryView);
                if (WasConnectedBeforeOnThisMachine == value) return;
                RaisePropertyChanged(nameof(WasConnectedBeforeOnThisMachine));
            }
        }

        public bool ShouldSavePassword
        {
            get { return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "ShouldSavePassword", false, ATClientConnectionDefines.RegistryView); }
            set
            {
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "ShouldSavePassword", value, ATClientConnectionDefines.RegistryView);
                if (ShouldSavePassword == value) return;
                RaisePropertyChanged(nameof(ShouldSavePassword));
            }
        }

        private bool AutoServerDiscovery
        {
            // Defaults to true when no value is stored, unlike the two flags above.
            // AutoAuthentication below does the same.
            get { return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "AutoServerDiscovery", true, ATClientConnectionDefines.RegistryView); }
            set
            {
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "AutoServerDiscovery", value, ATClientConnectionDefines.RegistryView);
                if (AutoServerDiscovery == value) return;
                RaisePropertyChanged(nameof(AutoServerDiscovery));
            }
        }

        private bool AutoAuthentication
        {
            get { return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "AutoAuthentication", true, ATClientConnectionDefines.RegistryView); }
            set
            {
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "AutoAuthentication", value, ATClientConnectionDefines.RegistryView);
                if (AutoAuthentication == value) return;
                RaisePropertyChanged(nameof(AutoAuthentication));
            }
        }

        private string LastUcUsername
        {
            // Empty string when no value is stored. Notifications use the registry value name
            // UcUsername rather than the property name, and LastWindowsUsername likewise uses
            // WindowsUsername.
            get { return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "UcUsername", "", ATClientConnectionDefines.RegistryView); }
            set
            {
                AtlasCltLog.Connection.TRACE("LastUcUsername Changed: " + value);
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "UcUsername", value, ATClientConnectionDefines.RegistryView);
                if (LastUcUsername != null && LastUcUsername.Equals(value)) return;
                RaisePropertyChanged("UcUsername");
            }
        }

        private string LastWindowsUsername
        {
            get { return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "WindowsUsername", "", ATClientConnectionDefines.RegistryView); }
            set
            {
                AtlasCltLog.Connection.TRACE("LastWindowsUsername Changed: " + value);
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "WindowsUsername", value, ATClientConnectionDefines.RegistryView);
                if (LastWindowsUsername != null && LastWindowsUsername.Equals(value)) return;
                RaisePropertyChanged("WindowsUsername");
            }
        }

        private string LastWindowsDomain
        {
            get { return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "WindowsDomain", "", ATClientConnectionDefines.RegistryView); }
            set
            {
                AtlasCltLog.Connection.TRACE("LastWindowsDomain Changed: " + value);
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "WindowsDomain", value, ATClientConnectionDefines.RegistryView);
                if (LastWindowsDomain != null && LastWindowsDomain.Equals(value)) return;
                RaisePropertyChanged(LastWindowsDomain);
            }
        }

        private ATClientLoginMode LastLoginType
        {
            get
            {
                // Falls back to WindowsIntegrated when nothing is stored, the same mode
                // ClearAllSettings writes and SaveLastLoginData uses for null login data.
                var ret = ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "LastLoginType",
                    ATClientLoginMode.WindowsIntegrated, ATClientConnectionDefines.RegistryView);

                return ret;
            }
            set
            {
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "LastLoginType", value, ATClientConnectionDefines.RegistryView);
                if (LastLoginType == value) return;

                AtlasCltLog.Connection.TRACE("LastLoginType Changed: " + value.ToString());
                RaisePropertyChanged(nameof(LastLoginType));
            }
        }

        public string LanguageName
        {
            get
            {
                // The current UI culture name is both the read default and the fallback for a
                // blank stored value. For example, a stored value of only spaces returns the
                // culture name.
                string defaultLanguage = System.Globalization.CultureInfo.CurrentUICulture.Name;
                // This is the only read in the class that can fall back to the local-machine store
                // when no per-user value exists.
                string hkcmLanguage =
                    ATRegistryHelper.ReadFirstCurrentUserThenLocalMachine("Software\\CALBEREL\\UCSingleSignOn\\", "Language",
                        defaultLanguage, ATClientConnectionDefines.RegistryView);

                if (string.IsNullOrWhiteSpace(hkcmLanguage))
                {
                    hkcmLanguage = defaultLanguage;
                }
                return hkcmLanguage;
            }
            set
            {
                AtlasCltLog.Connection.TRACE("Language Changed: " + value);
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "Language", value, ATClientConnectionDefines.RegistryView);
                if (LanguageName != null && LanguageName.Equals(value)) return;
                // Notified as Language, the registry value name, not as LanguageName.
                RaisePropertyChanged("Language");
            }
        }

        private string ServerUri
        {
            // Holds the combined string from ATServerAddressData.ServerAddressWithAccessType
            // rather than a bare address; empty when nothing is stored.
            get { return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "ServerUri", "", ATClientConnectionDefines.RegistryView); }
            set
            {
                AtlasCltLog.Connection.TRACE("Save ServerUri: {0}", value);
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "ServerUri", value, ATClientConnectionDefines.RegistryView);
                if ((ServerUri != null && ServerUri.Equals(value)) || (ServerUri == null && value == null)) return;
                RaisePropertyChanged("ServerUri");
            }
        }

        /// <summary>
        /// An indication when the last time loginData has been changed.
        /// </summary>
        internal string SaveTimestamp
        {
            // Change stamp: a string of UTC ticks written by SaveLastLoginData whenever a field
            // changes, returned by LoadLastLoginData and compared by
            // SaveLastLoginDataIfTimestampNotChanged. It is empty until the first save that
            // changes something.
            get { return ATRegistryHelper.ReadCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "SaveTimestamp", "", ATClientConnectionDefines.RegistryView); }
            private set
            {
                AtlasCltLog.Connection.TRACE("SaveTimestamp Changed: " + value);
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\", "SaveTimestamp", value, ATClientConnectionDefines.RegistryView);
                RaisePropertyChanged(SaveTimestamp);
            }
        }

        #region Connection data

        /// <summary>
        /// Writes the cleared value of each field through its setter, then removes the values
        /// listed in AllConnectionValues. Unlike the load and save methods, it does not take the
        /// mutex.
        /// </summary>
        public void ClearAllSettings()
        {
            ShouldSavePassword = false;
            WasConnectedBeforeOnThisMachine = false;
            ServerUri = string.Empty;
            LastUcUsername = string.Empty;
            LastWindowsUsername = string.Empty;
            LastWindowsDomain = string.Empty;
            LastLoginType = ATClientLoginMode.WindowsIntegrated;
            AutoAuthentication = false;
            AutoServerDiscovery = false;
            // Removal comes after the writes, so any listed value afterwards reads back as its
            // property's default (for example true for AutoServerDiscovery), not as the value
            // written above.
            foreach (var key in ATClientConnectionDefines.RegistryUcSsoConfig.AllConnectionValues)
            {
                ATRegistryHelper.RemoveCurrentUserValue("Software\\CALBEREL\\UCSingleSignOn\\", key, ATClientConnectionDefines.RegistryView);
            }
        }

        /// <summary>
        /// Builds both objects and reads the stamp within one mutex hold, so the returned stamp
        /// matches the returned data. If the mutex cannot be taken, the method throws and the out
        /// parameters are never set.
        /// </summary>
        internal string LoadLastLoginData(out ATClientLoginData a_clientLoginData, out ATServerAddressData a_servername, bool a_loadPassword = true)
        {
            ATClientLoginData clientLoginData = null;
            ATServerAddressData servername = null;

            var timestamp = DoInMutex(() =>
            {
                // Assigning ServerAddressWithAccessType splits the stored string into
                // ServerAddress and AccessType.
                servername = new ATServerAddressData()
                {
                    ServerAddressWithAccessType = ServerUri,
                    AutoServerDiscovery = AutoServerDiscovery,
                };
                clientLoginData = new ATClientLoginData(LastLoginType, LastUcUsername)
                {
                    WindowsDomain = LastWindowsDomain,
                    WindowsUsername = LastWindowsUsername,
                    SavePassword = ShouldSavePassword,
                    AutoAuthentication = AutoAuthentication
                };
                // Passing false returns the login data without touching the credential store.
                if (a_loadPassword)
                {
                    ATCredentialStoreWrapper.LoadPassword(ATUcSingleSignOnHelper.CredentialStoreKey, clientLoginData);
                }
                return SaveTimestamp;
            });
            a_servername = servername;
            a_clientLoginData = clientLoginData;
            return timestamp;
        }

        /// <summary>
        /// Returns the stored combined string as it is, without splitting it into address and
        /// access type.
        /// </summary>
        internal string LoadLastServer()
        {
            return DoInMutex(() =>
            {
                return ServerUri;
            });
        }

        internal string LoadLastUsername()
        {
            return DoInMutex(() =>
            {
                return LastUcUsername;
            });
        }

        /// <summary>
        /// Optimistic save, given the stamp from LoadLastLoginData. Example: a load returns stamp
        /// T1, then another process saves a changed field and writes T2; this call sees T1 differ
        /// from T2, writes nothing and returns false. When the stamps match it returns true, even
        /// if the inner save changed nothing or logged a failure.
        /// </summary>
        internal bool SaveLastLoginDataIfTimestampNotChanged(ATClientLoginData a_loginData, ATServerAddressData a_servername, bool a_passwordHasChanged, string a_timestamp)
        {
            return DoInMutex(() =>
            {
                if (a_timestamp != SaveTimestamp)
                {
                    return false;
                }
                // This opens the same named mutex again on the same thread. A Windows mutex is
                // re-entrant for its owner, so the inner wait returns at once, and each level
                // releases its own acquisition.
                SaveLastLoginData(a_loginData, a_servername, a_passwordHasChanged);
                return true;
            });
        }

        /// <summary>
        /// Writes only fields that differ from the stored ones and renews SaveTimestamp when any
        /// did. The password goes to the credential store only when a_passwordHasChanged is true,
        /// and that alone does not renew the stamp.
        /// </summary>
        internal void SaveLastLoginData(ATClientLoginData a_loginData, ATServerAddressData a_servername, bool a_passwordHasChanged)
        {
            DoInMutex(() =>
            {
                AtlasCltLog.Connection.TRACE("SaveLastLoginData");
                try
                {
                    bool hasChanged = false;
                    // Null login data is saved as a WindowsIntegrated login with an empty UC
                    // username.
                    if (a_loginData == null) a_loginData = new ATClientLoginData(ATClientLoginMode.WindowsIntegrated, string.Empty);
                    if (LastLoginType != a_loginData.LoginMode)
                    {
                        hasChanged = true;
                        LastLoginType = a_loginData.LoginMode;
                    }

                    // The case-insensitive check decides only the stamp; the value is written
                    // either way. With ABC stored and abc given, hasChanged stays false yet abc is
                    // stored.
                    if (string.Compare(LastUcUsername, a_loginData.UcUsername, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        hasChanged = true;
                    }
                    LastUcUsername = a_loginData.UcUsername;

                    if (LastWindowsDomain != a_loginData.WindowsDomain)
                    {
                        hasChanged = true;
                        LastWindowsDomain = a_loginData.WindowsDomain;
                    }
                    if (LastWindowsUsername != a_loginData.WindowsUsername)
                    {
                        hasChanged = true;
                        LastWindowsUsername = a_loginData.WindowsUsername;
                    }

                    if (ShouldSavePassword != a_loginData.SavePassword)
                    {
                        hasChanged = true;
                        ShouldSavePassword = a_loginData.SavePassword;
                    }

                    if (AutoAuthentication != a_loginData.AutoAuthentication)
                    {
                        hasChanged = true;
                        AutoAuthentication = a_loginData.AutoAuthentication;
                    }

                    // a_servername has no null check. A null here throws; the catch below logs it,
                    // the fields written before stay written, and the stamp is not renewed.
                    if (AutoServerDiscovery != a_servername.AutoServerDiscovery)
                    {
                        hasChanged = true;
                        AutoServerDiscovery = a_servername.AutoServerDiscovery;
                    }

                    if (ServerUri != a_servername.ServerAddressWithAccessType)
                    {
                        hasChanged = true;
                        ServerUri = a_servername.ServerAddressWithAccessType;
                    }

                    if (a_passwordHasChanged)
                    {
                        ATCredentialStoreWrapper.StorePassword(ATUcSingleSignOnHelper.CredentialStoreKey, a_loginData, a_loginData.SavePassword);
                    }

                    if (hasChanged)
                    {
                        // Only equality with a caller's copy matters here, not the numeric value
                        // of the ticks.
                        SaveTimestamp = DateTime.UtcNow.Ticks.ToString();
                    }
                }
                catch (Exception ex)
                {
                    // Every failure inside the save, including credential-store errors, is logged
                    // and swallowed, so the caller is not told that the save failed.
                    AtlasCltLog.Connection.WARNING(ex);
                }
            });
        }

        #endregion Connection data

        #region Mutex
        /// <summary>
        /// Adapter that lets void work use the generic overload; its false result is discarded.
        /// </summary>
        private void DoInMutex(Action a_action)
        {
            DoInMutex(() =>
            {
                a_action.Invoke();
                return false;
            });
        }
        /// <summary>
        /// The mutex name carries the Local prefix, which Windows scopes to the current session, so
        /// processes in the same session take turns running this code.
        /// </summary>
        private T DoInMutex<T>(Func<T> a_func)
        {
            bool entered = false;
            // A fresh handle is opened per call and disposed at the end of the using block; false
            // means the mutex is not owned at creation.
            using (var mutex = new Mutex(false, MutexSingleSignOnStarter))
            {
                try
                {
                    AtlasCltLog.Connection.TRACE("ATClientConnectorUcSsoConfigManager. Try to get mutex.");
                    // Waits up to two minutes. On timeout, entered stays false and control falls
                    // through to the exception after the using block.
                    entered = mutex.WaitOne(TimeSpan.FromMinutes(2));
                    if (entered == true)
                    {
                        // The value is returned only after the finally block has released the
                        // mutex; an exception from a_func also passes through that release.
                        return a_func();
                    }
                }
                finally
                {
                    if (entered == true)
                    {
                        try
                        {
                            mutex.ReleaseMutex();
                            AtlasCltLog.Connection.TRACE("ATClientConnectorUcSsoConfigManager. Mutex released.");
                        }
                        catch (Exception ex)
                        {
                            // Release failures are only logged, so they cannot replace the result
                            // or the exception coming from a_func.
                            AtlasCltLog.Connection.TRACE(ex);
                            // ignore
                        }
                    }
                }
            }

            // Reached only when the wait timed out.
            throw new ATConnectionException("Could not get Mutex:" + nameof(ATClientConnectorUcSsoConfigManager));

        }
        #endregion

        #region INPC
        /// <summary>
        /// Raises an event telling the system, that a property has changed.
        /// </summary>
        private void RaisePropertyChanged(string a_propertyName)
        {
            try
            {
                // The local copy keeps the null check and the call working on the same handler
                // list.
                var handler = this.PropertyChanged;
                if (handler != null)
                {
                    // Handlers run later on a thread-pool thread, not on the setter's thread, so
                    // they may see state that changed after the notification. The catch below
                    // covers only the scheduling, not the handlers.
                    Task.Run(() =>
                    {
                        handler.Invoke(this, new PropertyChangedEventArgs(a_propertyName));
                    });
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.ERROR(ex);
            }
        }
        #endregion INPC

        internal void SetConnectionTryTime()
        {
            // UTC keeps the interval free of local clock shifts such as daylight-saving changes.
            m_lastReconnectTryTime = DateTime.UtcNow;
        }

        internal long GetTimeOfLastConnectionTryInSeconds()
        {
            // Whole seconds, truncated, so 2.9 seconds gives 2. Before the first
            // SetConnectionTryTime, the result is the age since DateTime.MinValue, in the tens of
            // billions.
            return (long)(DateTime.UtcNow - m_lastReconnectTryTime).TotalSeconds;
        }

        internal static bool ExistsPassword()
        {
            // Uses the same credential-store key as LoadLastLoginData and SaveLastLoginData.
            return ATCredentialStoreWrapper.ExistsPassword(ATUcSingleSignOnHelper.CredentialStoreKey);
        }
    }
}
