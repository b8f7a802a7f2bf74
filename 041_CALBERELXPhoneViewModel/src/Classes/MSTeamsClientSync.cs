/*
 * Keeps a Teams synchronisation model running or stopped to match the user's presence settings,
 * through one shared instance. InitializeAsync loads the sync type and remember-account flag, then
 * watches those two presence properties, then starts or stops the model. Each later settings
 * change reloads them through UpdateFromLocal and rebuilds the model only when that reports a
 * relevant change. The model's connection-state changes and authentication failures decide whether
 * a login warning is sent through the Messenger, after a delay. Tokens and user names the model
 * reports are written back to the local integration configuration. CleanupAsync stops the model
 * and disposes the settings observer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.MsTeams;
using CALBEREL.Atlas.Serialisation;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight.Messaging;
using XPhoneClientConfig = CALBEREL.Atlas.ClientConfig.CCSectionIntegrationAppDataLocal;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    public class MSTeamsClientSync
    {
        /// <summary>
        /// Delay in milliseconds before a login warning is sent. Messages that clear the warning
        /// are sent with a delay of 0.
        /// </summary>
        private const int ShowErrorMessageDelay = 2000;

        /// <summary>
        /// Created on first access of Instance and kept for the process lifetime.
        /// </summary>
        private static MSTeamsClientSync m_instance;

        private ATPropertyObserver m_clientObserver;
        private XP4TeamsSyncModel m_xp4TeamsSyncModel;
        private bool m_initialized;
        private string m_errorMessage;

        /// <summary>
        /// Cached Teams token. It is null until first loaded, and an empty array means no token. It
        /// is handed to the model only when remembering the account is enabled.
        /// </summary>
        private byte[] m_teamsConnectionToken;
        private bool m_isRememberedTeamsLogin;
        /// <summary>
        /// Starts at the enum's default value, so the first UpdateFromLocal flags a change only if
        /// the loaded type differs from that default.
        /// </summary>
        private AUPMsTeamsSyncType m_msTeamsSyncType;

        private MSTeamsClientSync()
        {
        }

        public static MSTeamsClientSync Instance => m_instance ?? (m_instance = new MSTeamsClientSync());

        /// <summary>
        /// A second call returns at once. The result of UpdateFromLocal is ignored here, because
        /// ChangeXp4TeamsSyncAsync runs unconditionally once the flag is set.
        /// </summary>
        public async Task InitializeAsync()
        {
            if (m_initialized)
            {
                return;
            }
            
            await UpdateFromLocal();
            UpdateAndObserveSettings();
            // Must be set before ChangeXp4TeamsSyncAsync, which does nothing while this flag is
            // false.
            m_initialized = true;
            await ChangeXp4TeamsSyncAsync();

            MasterViewModel.Instance.Logger.TRACE($"MSTeamsClientSync initialized: {m_initialized}.");
        }

        private void UpdateAndObserveSettings()
        {
            try
            {
                // Guards against registering handlers twice if this runs again.
                if (m_clientObserver != null)
                {
                    return;
                }

                m_clientObserver = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong, SynchronizationContext.Current);
                // Both watched properties route to the same handler, which reloads every setting
                // rather than only the one that changed.
                m_clientObserver.RegisterHandler<XPComponentPresence>(XPComponentPresence.MsTeamsSyncTypeProperty, OnConfigChanged);
                m_clientObserver.RegisterHandler<XPComponentPresence>(XPComponentPresence.MsTeamsRememberAccountProperty, OnConfigChanged);
                // Registration is completed before the presence source is added.
                m_clientObserver.CompleteRegistration();
                m_clientObserver.TryAddSource(MasterViewModel.Instance.Presence, ATPropertyObserver.SourceReference.Default);
                MasterViewModel.Instance.Logger.TRACE("Registered Ms Teams settings observers.");
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
        }

        /// <summary>
        /// Async void event handler. UpdateFromLocal catches its own exceptions, and the model is
        /// rebuilt only when it returns true.
        /// </summary>
        private async void OnConfigChanged(XPComponentPresence a_xpComponentPresence, System.ComponentModel.PropertyChangedEventArgs a_args)
        {
            if (await UpdateFromLocal())
            {
                await ChangeXp4TeamsSyncAsync();
            }
        }

        /// <summary>
        /// Returns true when the model must be restarted. For example, turning remember on with no
        /// cached token loads the token from config and returns true. Turning it on with a cached
        /// token persists that token and returns false. Turning it off clears the stored token and
        /// returns true, so the model restarts without a token.
        /// </summary>
        private async Task<bool> UpdateFromLocal()
        {
            bool changeXp4TeamsSync = false;
            // Logs the values held before this reload; the new values are logged at the end.
            MasterViewModel.Instance.Logger.TRACE($"Updated Settings. Current MSTeams sync settings: {m_msTeamsSyncType}, {m_isRememberedTeamsLogin}");

            try
            {
                AUPUserConfig configData = await GetUserConfig();
                if (configData == null)
                {
                    return false;
                }

                XPhoneClientConfig configuration = MasterViewModel.Instance.Configuration.IntegrationAppDataLocal;
                if (configuration == null)
                {
                    return false;
                }

                if (configData.MsTeamsSyncType != m_msTeamsSyncType)
                {
                    m_msTeamsSyncType = configData.MsTeamsSyncType;

                    // Dropping the cached token means re-enabling sync later reuses a token only
                    // if it is loaded from config again.
                    if (m_msTeamsSyncType == AUPMsTeamsSyncType.NoSync)
                    {
                        m_teamsConnectionToken = Array.Empty<byte>();
                    }

                    changeXp4TeamsSync = true;
                }

                if (configData.MsTeamsRememberAccount != m_isRememberedTeamsLogin)
                {
                    m_isRememberedTeamsLogin = configData.MsTeamsRememberAccount;

                    if (m_isRememberedTeamsLogin)
                    {
                        // Only an empty cache triggers a restart, because the config token is new
                        // to the model. An existing token is only persisted.
                        if (m_teamsConnectionToken == null || m_teamsConnectionToken.Length == 0)
                        {
                            m_teamsConnectionToken = GetTeamsConnectionTokenFromConfig(configuration);
                            changeXp4TeamsSync = true;
                        }
                        else
                        {
                            SaveUserToken(m_teamsConnectionToken);
                        }
                    }
                    else
                    {
                        SaveUserToken(Array.Empty<byte>());
                        changeXp4TeamsSync = true;
                    }
                }

                MasterViewModel.Instance.Logger.TRACE($"Updated Settings. New MSTeams sync settings: {m_msTeamsSyncType}, {m_isRememberedTeamsLogin}");
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }

            // If an exception occurs part-way, the flag accumulated so far is still returned.
            return changeXp4TeamsSync;
        }

        /// <summary>
        /// Returns null when there is no presence configuration, when the session is null, or when
        /// any exception occurs. Callers treat null as nothing to update.
        /// </summary>
        private async Task<AUPUserConfig> GetUserConfig()
        {
            try
            {
                XPPresenceConfiguration options = MasterViewModel.Instance.Configuration?.Presence;
                if (options == null)
                {
                    MasterViewModel.Instance.Logger.TRACE("Presence Configuration is null.");
                    return null;
                }

                AUPConfigSession tec = await options.CreateConfigSessionAsync();
                return tec?.Options;
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
                return null;
            }
        }

        private byte[] GetTeamsConnectionTokenFromConfig(XPhoneClientConfig a_config)
        {
            // An empty or null string gives an empty array. The as cast yields null if the
            // deserialised object is not a byte array.
            if (!string.IsNullOrEmpty(a_config.TeamsConnectionToken))
            {
                return CALBEREL.Atlas.Serialisation.ATSerialisationServices.FromBinaryString(a_config.TeamsConnectionToken) as byte[];
            }

            return Array.Empty<byte>();
        }

        /// <summary>
        /// NoSync stops the model. Any other type rebuilds it through InitAndStartAsync.
        /// </summary>
        private async Task ChangeXp4TeamsSyncAsync()
        {
            if (!m_initialized)
            {
                return;
            }

            if (m_msTeamsSyncType == AUPMsTeamsSyncType.NoSync)
            {
                await DeinitAndStopAsync();
            }
            else
            {
                await InitAndStartAsync();
            }
        }

        /// <summary>
        /// Waits for StopAsync before detaching handlers and dropping the reference, so events
        /// raised while stopping are still handled.
        /// </summary>
        private async Task DeinitAndStopAsync()
        {
            if (!m_initialized)
            {
                return;
            }

            try
            {
                MasterViewModel.Instance.Logger.TRACE($"DeInitAndStop m_xp4TeamsSyncModel.");

                if (m_xp4TeamsSyncModel != null)
                {
                    MasterViewModel.Instance.Logger.TRACE($"DeInitAndStop m_xp4TeamsSyncModel started.");
                    await m_xp4TeamsSyncModel.StopAsync();
                    m_xp4TeamsSyncModel.TeamsUserInformationChanged -= Xp4TeamsSyncModel_TeamsUserInformationChanged;
                    m_xp4TeamsSyncModel.PropertyChanged -= Xp4TeamsSyncModel_PropertyChanged;
                    m_xp4TeamsSyncModel = null;
                    MasterViewModel.Instance.Logger.TRACE($"DeInitAndStop m_xp4TeamsSyncModel completed.");
                }
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
        }

        /// <summary>
        /// Deinitialises first, so an existing model is replaced rather than left running beside a
        /// new one.
        /// </summary>
        private async Task InitAndStartAsync()
        {
            try
            {
                MasterViewModel.Instance.Logger.TRACE($"InitAndStartA m_xp4TeamsSyncModel started.");
                await DeinitAndStopAsync();

                m_xp4TeamsSyncModel = XP4TeamsSyncModel.CreateForUseInXPhone(MasterViewModel.Instance.Model, MasterViewModel.Instance.ClientConnector);
                m_xp4TeamsSyncModel.TeamsUserInformationChanged += Xp4TeamsSyncModel_TeamsUserInformationChanged;
                m_xp4TeamsSyncModel.PropertyChanged += Xp4TeamsSyncModel_PropertyChanged;
                m_xp4TeamsSyncModel.TeamsAuthenticationFailed += M_xp4TeamsSyncModelOnTeamsAuthenticationFailed;

                // The cached token is passed only when remembering is on; otherwise the model
                // starts with an empty token.
                m_xp4TeamsSyncModel.Start(GetMainWindowHwnd(), m_isRememberedTeamsLogin ? m_teamsConnectionToken : Array.Empty<byte>(), GetSyncFlags());

                MasterViewModel.Instance.Logger.TRACE($"InitAndStart MSTeamsPresenceSynchronizer: initialized = {m_xp4TeamsSyncModel != null} and started.");
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
        }

        /// <summary>
        /// SyncTelephonyOnly limits syncing to phone state. Every other value, including any
        /// unlisted one, maps to SyncAll.
        /// </summary>
        private XP4TeamsSyncModel.SyncFlags GetSyncFlags()
        {
            switch (m_msTeamsSyncType)
            {
                case AUPMsTeamsSyncType.SyncTelephonyOnly:
                    return XP4TeamsSyncModel.SyncFlags.SyncPhoneState;
                
                case AUPMsTeamsSyncType.SyncTelephonyAndPresence:
                    return XP4TeamsSyncModel.SyncFlags.SyncAll;

                default:
                    return XP4TeamsSyncModel.SyncFlags.SyncAll;
            }
        }

        /// <summary>
        /// Reacts only to the Teams and XPhone connection-state properties. It clears the warning
        /// when sync is off or both sides are connected. It stays silent without user information
        /// or during a recent network error, and otherwise sends the warning after the delay.
        /// </summary>
        private void Xp4TeamsSyncModel_PropertyChanged(object a_sender, System.ComponentModel.PropertyChangedEventArgs a_e)
        {
            if (a_e.PropertyName != XP4TeamsSyncModel.TeamsConnectionStateProperty.Name && a_e.PropertyName != XP4TeamsSyncModel.XPhoneConnectionStateProperty.Name)
            {
                return;
            }

            if (m_msTeamsSyncType == AUPMsTeamsSyncType.NoSync)
            {
                // Sends nothing when no warning is showing, so repeated state changes do not
                // resend an empty message.
                if (string.IsNullOrEmpty(m_errorMessage))
                {
                    return;
                }
                
                m_errorMessage = string.Empty;
                SendErrorMessageWithDelay(0);
                MasterViewModel.Instance.Logger.TRACE($"Hide warning message because of NoSync. Current Settings:{m_msTeamsSyncType}, {m_isRememberedTeamsLogin}.");
                return;
            }

            if (IsTeamsAndXPhoneConnected())
            {
                if (string.IsNullOrEmpty(m_errorMessage))
                {
                    return;
                }
                
                m_errorMessage = string.Empty;
                SendErrorMessageWithDelay(0);

                MasterViewModel.Instance.Logger.TRACE($"Hide warning message because of connection succeeded. Current Settings:{m_msTeamsSyncType}, {m_isRememberedTeamsLogin}.");
                return;
            }

            // Returns silently while either part of TeamsUserInformation is missing.
            if (string.IsNullOrEmpty(m_xp4TeamsSyncModel.TeamsUserInformation.Item2) || m_xp4TeamsSyncModel.TeamsUserInformation.Item1 == null)
            {
                return;
            }
            
            // A network error suppresses the warning only within its five-minute window.
            if (HasTeamsANetworkError() && HasTheNetworkErrorBeenPresentForLessThan5Minutes())
            {
                MasterViewModel.Instance.Logger.TRACE("Hide warning message because of Teams network error been present for less than 5 minutes.");
                return;
            }

            m_errorMessage = Resource.ConfigurationPresence_MSTeamsLoginErrorText;
            SendErrorMessageWithDelay(ShowErrorMessageDelay);

            MasterViewModel.Instance.Logger.TRACE(
                $"Show warning message because of connection failed. Current Settings:{m_msTeamsSyncType}, {m_isRememberedTeamsLogin}. " +
                $"TeamsConnectionState:{m_xp4TeamsSyncModel?.TeamsConnectionState}, XPhoneConnectionState:{m_xp4TeamsSyncModel?.XPhoneConnectionState}");
        }

        private bool HasTeamsANetworkError()
        {
            return m_xp4TeamsSyncModel.LastNetworkErrorTime.HasValue;
        }

        private bool HasTheNetworkErrorBeenPresentForLessThan5Minutes()
        {
            if (m_xp4TeamsSyncModel.LastNetworkErrorTime.HasValue)
            {
                // Uses local time. An error recorded at 10:00 suppresses the warning until just
                // after 10:05.
                return m_xp4TeamsSyncModel.LastNetworkErrorTime.Value.AddMinutes(5f) > DateTime.Now;
            }

            return false;
        }

        private void M_xp4TeamsSyncModelOnTeamsAuthenticationFailed(object sender, ATEventArg<bool> e)
        {
            // Only a true payload shows the warning; false is ignored.
            if (e.Data)
            {
                m_errorMessage = Resource.ConfigurationPresence_MSTeamsLoginErrorText;
                SendErrorMessageWithDelay(ShowErrorMessageDelay);

                MasterViewModel.Instance.Logger.TRACE(
                    $"Show warning message because of connection failed. Current Settings:{m_msTeamsSyncType}, {m_isRememberedTeamsLogin}. " +
                    $"TeamsConnectionState:{m_xp4TeamsSyncModel?.TeamsConnectionState}, XPhoneConnectionState:{m_xp4TeamsSyncModel?.XPhoneConnectionState}");
            }
        }

        /// <summary>
        /// Async void, so callers do not wait. The field is read after the delay. For example, a
        /// warning scheduled at 2000 ms, then cleared at 500 ms by a successful connection, sends
        /// an empty message at 500 ms and again at 2000 ms, because the field is empty by then.
        /// </summary>
        private async void SendErrorMessageWithDelay(int a_delay)
        {
            await Task.Delay(a_delay);
            Messenger.Default.Send(m_errorMessage, (object) MessengerToken.NotificationMessage);
        }

        private bool IsTeamsAndXPhoneConnected()
        {
            // Both sides must report Connected; any other state of either one counts as not
            // connected.
            return m_xp4TeamsSyncModel.TeamsConnectionState == ATConnectionState.Connected && m_xp4TeamsSyncModel.XPhoneConnectionState == ATConnectionState.Connected;
        }

        private void Xp4TeamsSyncModel_TeamsUserInformationChanged(object a_sender, ATEventArg<(byte[] dataUserToken, string teamsUserName)> a_e)
        {
            // Updates with a null token are ignored entirely, including the user name.
            if (a_e.Data.dataUserToken == null)
            {
                return;
            }

            // The token is always cached for later restarts, but written to config only when
            // remembering is on.
            m_teamsConnectionToken = a_e.Data.dataUserToken;
            
            if (m_isRememberedTeamsLogin)
            {
                SaveUserToken(a_e.Data.dataUserToken);
            }
            
            SaveUserName(a_e.Data.teamsUserName);
        }

        /// <summary>
        /// Works on a snapshot and commits only when the serialised token differs by ordinal
        /// comparison, which avoids needless config writes. A null token is stored as the
        /// serialisation of an empty array.
        /// </summary>
        private async void SaveUserToken(byte[] a_dataUserToken)
        {
            XPhoneClientConfig configLocal = MasterViewModel.Instance.Configuration?.IntegrationAppDataLocal.GetSnapshot();
            if (configLocal == null)
            {
                return;
            }

            string dataUserTokenString = CALBEREL.Atlas.Serialisation.ATSerialisationServices.ToBinaryString(a_dataUserToken ?? Array.Empty<byte>());
            
            if (string.Equals(configLocal.TeamsConnectionToken, dataUserTokenString, StringComparison.Ordinal))
            {
                return;
            }
            
            configLocal.TeamsConnectionToken = dataUserTokenString;
            await configLocal.CommitChangesAsync();
            
            MasterViewModel.Instance.Logger.TRACE("Ms Teams token saved.");
        }

        private async void SaveUserName(string a_teamsUserName)
        {
            // Same pattern as SaveUserToken: take a snapshot, compare ordinally, and commit only
            // on a difference.
            XPhoneClientConfig configLocal = MasterViewModel.Instance.Configuration?.IntegrationAppDataLocal.GetSnapshot();
            if (configLocal == null)
            {
                return;
            }

            if (string.Equals(configLocal.TeamsUserName, a_teamsUserName, StringComparison.Ordinal))
            {
                return;
            }

            configLocal.TeamsUserName = a_teamsUserName;
            
            await configLocal.CommitChangesAsync();
            MasterViewModel.Instance.Logger.TRACE("Ms Teams user name saved.");
        }

        private IntPtr GetMainWindowHwnd()
        {
            // Returns IntPtr.Zero when there is no main window, and the model is started with that
            // handle.
            if (System.Windows.Application.Current.MainWindow == null)
            {
                return IntPtr.Zero;
            }

            return new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
        }
        
        /// <summary>
        /// Stops the model and then disposes the observer. m_initialized stays set, so a later
        /// InitializeAsync call returns at once.
        /// </summary>
        public async Task CleanupAsync()
        {
            try
            {
                await DeinitAndStopAsync();
                m_clientObserver?.SafeDispose();

                MasterViewModel.Instance.Logger.TRACE("Ms Teams sync cleaned.");
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
        }
    }
}
