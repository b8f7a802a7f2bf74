/*
 * Ties a Teams connection and an XPhone connection together through a PresenceSync and exposes
 * their state as change-notifying properties. The two factory methods differ only in how the
 * XPhone connection is built: from a Unity container with a dispatcher, or from an existing XPhone
 * client and connector. Both run the parameterless constructor first, so the Teams connection and
 * the synchronization log exist before PresenceSync is created. Start subscribes to the
 * connections' events and then starts the sync; StopAsync stops the sync and removes the same
 * handlers. The log of each source is routed into the single NewLogEntry event.
 */
namespace CALBEREL.Atlas.MsTeams
{
    using Connection;
    using Log;
    using Model;
    using Unity;
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows.Threading;
    using CALBEREL.XPhone.Model;
    using VDir;
    using XPhone;


    /// <summary>
    /// PresenceSync-Model for communication between XP4Teams and the Teams app
    /// </summary>
    public class XP4TeamsSyncModel : ATPropertyChangedBase
    {
        private readonly TeamsConnection m_teamsConnection;
        private readonly IXPhoneConnection m_xphoneConnection;
        private readonly PresenceSync m_presenceSync;

        /// <summary>
        /// Chains to the parameterless constructor first, so m_teamsConnection and Log are already
        /// set when PresenceSync receives them below.
        /// </summary>
        private XP4TeamsSyncModel(IUnityContainer a_unityContainer, Dispatcher a_dispatcher) : this()
        {
            // Each connection gets its own Log tagged with its source, but all of them feed
            // OnNewLogEntry, so subscribers see one combined stream.
            var logForXPhoneConnection = new Log.Log(XP4TeamsLogEntry.Sources.XPhoneConnection);
            logForXPhoneConnection.NewLogEntry += OnNewLogEntry; ;

            m_xphoneConnection = XPhoneConnection.CreateFromUnityContainer(a_unityContainer, logForXPhoneConnection, a_dispatcher);

            m_presenceSync = new PresenceSync(this.Log, m_teamsConnection, m_xphoneConnection);
        }

        /// <summary>
        /// Used for hosting inside XPhone: the connection wraps the given client and connector
        /// instead of resolving one from a container.
        /// </summary>
        private XP4TeamsSyncModel(XPhoneClient a_xphoneClient, ATClientConnector a_clientConnector) : this()
        {
            var logForXPhoneConnection = new Log.Log(XP4TeamsLogEntry.Sources.XPhoneConnection);
            logForXPhoneConnection.NewLogEntry += OnNewLogEntry; ;

            m_xphoneConnection = XPhoneConnection.CreateFromXPhoneClient(a_xphoneClient, logForXPhoneConnection, a_clientConnector);

            m_presenceSync = new PresenceSync(this.Log, m_teamsConnection, m_xphoneConnection);
        }

        private XP4TeamsSyncModel()
        {
            var logForTeamsConnection = new Log.Log(XP4TeamsLogEntry.Sources.TeamsConnection);
            logForTeamsConnection.NewLogEntry += OnNewLogEntry;
             
            m_teamsConnection = new TeamsConnection(logForTeamsConnection);
            var syncLog = new Log.Log(XP4TeamsLogEntry.Sources.Synchronization);
            syncLog.NewLogEntry += OnNewLogEntry;
            Log = syncLog;
        }

        /// <summary>
        /// Backed by the auto-property storage of ATPropertyChangedBase; it reads NotConnected
        /// until the Teams connection reports a state.
        /// </summary>
        public static readonly ATPropertyInfo TeamsConnectionStateProperty = ATPropertyInfo.Create<XP4TeamsSyncModel>(c => c.TeamsConnectionState, true, false);
        [ATSupportPropertyChanged(true)]
        public ATConnectionState TeamsConnectionState
        {
            get => AutoGet(ATConnectionState.NotConnected);
            private set => AutoSet(value);
        }

        public static readonly ATPropertyInfo TeamsUserInformationProperty = ATPropertyInfo.Create<XP4TeamsSyncModel>(c => c.TeamsUserInformation, true, false);

        [ATSupportPropertyChanged(true)]
        public (byte[] pictureBytes, string displayName) TeamsUserInformation
        {
            // Before any user information arrives, this reads as the default tuple, that is (null,
            // null).
            get => AutoGet<(byte[] pictureBytes, string displayName)>(default((byte[] pictureBytes, string displayName)));
            private set => AutoSet(value);
        }

        public event EventHandler<ATEventArg<(byte[] pictureBytes, string displayName)>> TeamsUserInformationChanged;

        public static readonly ATPropertyInfo XPhoneConnectionStateProperty = ATPropertyInfo.Create<XP4TeamsSyncModel>(c => c.XPhoneConnectionState, true, false);
        [ATSupportPropertyChanged(true)]
        public ATConnectionState XPhoneConnectionState
        {
            get => AutoGet(ATConnectionState.NotConnected);
            private set => AutoSet(value);
        }

        /// <summary>
        /// Passed straight through from the Teams connection; null when no network error time is
        /// held there.
        /// </summary>
        public DateTime? LastNetworkErrorTime => m_teamsConnection.LastNetworkErrorTime;
        public event EventHandler<ATEventArg<bool>> TeamsAuthenticationFailed;

        /// <summary>
        /// Re-raises the Teams connection's failure with this model as sender and a fixed true
        /// value instead of forwarding e.Data.
        /// </summary>
        private void TeamsConnectionOnTeamsAuthenticationFailed(object sender, ATEventArg<bool> e)
        {
            TeamsAuthenticationFailed?.Invoke(this, new ATEventArg<bool>(true));
        }

        public static XP4TeamsSyncModel CreateForUseInXPhone(XPhoneClient a_xphoneClient,
            ATClientConnector a_clientConnector) =>
            new XP4TeamsSyncModel(a_xphoneClient, a_clientConnector);

        public static XP4TeamsSyncModel CreateForUseInXp4Teams(IUnityContainer a_unityContainer, Dispatcher a_dispatcher) =>
            new XP4TeamsSyncModel(a_unityContainer, a_dispatcher);

        public void Start(IntPtr a_mainWindowHandle)
        {
            Start(a_mainWindowHandle, null);
        }

        /// <summary>
        /// A null token is handed on to PresenceSync unchanged, and this overload synchronizes
        /// everything.
        /// </summary>
        public void Start(IntPtr a_mainWindowHandle, byte[] a_teamsUserToken)
        {
            Start(a_mainWindowHandle, a_teamsUserToken, SyncFlags.SyncAll);
        }

        public void Start(IntPtr a_mainWindowHandle, byte[] a_teamsUserToken, SyncFlags a_flags)
        {
            // Handlers are attached before the sync starts, so state changes raised during startup
            // already reach the properties.
            m_xphoneConnection.ConnectionStateChanged += XphoneConnection_ConnectionStateChanged;
            m_teamsConnection.ConnectionStateChanged += TeamsConnection_ConnectionStateChanged; ;
            m_teamsConnection.UserInformationChanged += TeamsConnection_UserInformationChanged;
            m_teamsConnection.TeamsAuthenticationFailed += TeamsConnectionOnTeamsAuthenticationFailed;
            m_presenceSync.Start(a_mainWindowHandle, a_teamsUserToken, a_flags);
        }

        private void TeamsConnection_ConnectionStateChanged(object sender, ATEventArg<ATConnectionState> e)
        {
            TeamsConnectionState = e.Data;
        }

        /// <summary>
        /// The property is stored before the event fires, so handlers of
        /// TeamsUserInformationChanged read the new value from the property as well.
        /// </summary>
        private void TeamsConnection_UserInformationChanged(object sender, ATEventArg<(byte[] pictureBytes, string displayName)> e)
        {
            TeamsUserInformation = e.Data;
            TeamsUserInformationChanged?.Invoke(this, new ATEventArg<(byte[] pictureBytes, string displayName)>(e.Data));
        }

        private void XphoneConnection_ConnectionStateChanged(object sender, ATEventArg<ATConnectionState> e)
        {
            XPhoneConnectionState = e.Data;
        }

        public async Task StopAsync()
        {
            // The sync is stopped before the handlers are detached, so state changes raised while
            // shutting down still update the properties.
            await m_presenceSync.StopAsync();
            m_xphoneConnection.ConnectionStateChanged -= XphoneConnection_ConnectionStateChanged;
            m_teamsConnection.ConnectionStateChanged -= TeamsConnection_ConnectionStateChanged; ;
            m_teamsConnection.UserInformationChanged -= TeamsConnection_UserInformationChanged;
            m_teamsConnection.TeamsAuthenticationFailed -= TeamsConnectionOnTeamsAuthenticationFailed;
        }


        private ILog Log { get; set; }

        /// <summary>
        /// Occurs for each new log entry within the library.
        /// </summary>
        public event EventHandler<ATEventArg<XP4TeamsLogEntry>> NewLogEntry;
        private void OnNewLogEntry(object a_sender, ATEventArg<XP4TeamsLogEntry> a_e)
        {
            NewLogEntry?.Invoke(this, a_e);
        }

        /// <summary>
        /// Bit flags: SyncAll is 3, which is SyncPhoneState (1) combined with SyncPresenceState
        /// (2).
        /// </summary>
        [Flags]
        public enum SyncFlags
        {
            SyncPhoneState = 1,
            SyncPresenceState = 2,
            SyncAll = 3
        }
    }
}
