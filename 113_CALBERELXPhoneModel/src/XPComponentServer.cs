/*
 * Mirrors the state of a client connection service into observable properties: connection state
 * and time, user and server identity, online mode, a display description and the last error. It
 * also owns the user-service clients and a reconnect command. StartAsync resolves the state and
 * control services from the root's Unity container under a lock, subscribes to
 * ConnectionStateChanged and reads the current values through RefreshInfos. Each state-change
 * event updates ConnectionInfo, the auto-reconnect flag and ConnectionError, then RefreshInfos
 * recomputes the description and whether SwitchToOnlineModeCommand may run. StopAsync disposes the
 * user services, unsubscribes and resets to NotConnected; the command relies on the control
 * service that StartAsync resolves.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.UserService;
using CALBEREL.Atlas.UserService.Search;
using Unity;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Model
{
    #region CLASS XPComponentServer
    /// <summary>
    /// Server component.
    /// </summary>
    public class XPComponentServer : XPComponent
    {
        #region ATTRIBUTES & PROPERTIES [Observable]

        /// <summary>
        /// See <see cref="ConnectionInfo"/>.
        /// </summary>
        public static readonly ATPropertyInfo ConnectionInfoProperty = ATPropertyInfo.Create<XPComponentServer>(a_c => a_c.ConnectionInfo);
        /// <summary>
        /// One shared tuple stands for "not connected, no time"; the getter uses it before anything
        /// is stored, and the setter substitutes it for null.
        /// </summary>
        private static readonly Tuple<ATConnectionState, DateTime> m_disconnectedInfo = Tuple.Create(ATConnectionState.NotConnected, DateTime.MinValue);
        /// <summary>
        /// Get information about current data connection state.
        /// [#-1, Observable, Inform: *ConnectionState, *ConnectionTime]
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public Tuple<ATConnectionState, DateTime> ConnectionInfo
        {
            // m_disconnectedInfo is the fallback passed to AutoGet, so callers reading Item1 or
            // Item2 do not get a null tuple from this getter.
            get { return AutoGet(m_disconnectedInfo, nameof(ConnectionInfo)); }
            private set
            {
                // Only a change of Item1 counts: a new value with the same state but another time
                // returns early, so the stored time stays. For example, a second (Connected,
                // MinValue) after connecting keeps the original connect time.
                var old = ConnectionInfo;
                if (value == null) value = m_disconnectedInfo;
                if (old.Item1 == value.Item1) return;
                // Any Connected value gets DateTime.Now as its time, whatever time the caller
                // passed; other states keep the passed time, which callers in this class set to
                // DateTime.MinValue.
                if (value.Item1 == ATConnectionState.Connected)
                    value = Tuple.Create(value.Item1, DateTime.Now);

                // ConnectionState and ConnectionTime are computed from this tuple, so their
                // notifications are raised here by hand after the tuple is stored.
                if (AutoSet(value, nameof(ConnectionInfo)))
                {
                    using (SuspendPropertyChanged())
                    {
                        RaisePropertyChanged(ConnectionStateProperty, old.Item1, value.Item1);
                        // The time notification is skipped when both times match, e.g.
                        // Disconnecting to NotConnected, where both carry DateTime.MinValue.
                        if (old.Item2 != value.Item2)
                            RaisePropertyChanged(ConnectionTimeProperty, old.Item2, value.Item2);
                    }
                    // Logs the old and new tuples together with the root key, only when AutoSet
                    // reports that the value was stored.
                    XPLog.Main.INFO("XPComponentServerConnection({0}) server connection changed: {1}->{2}", new object[] { Root.Key, old, value });
                }
            }
        }

        /// <summary>
        /// See <see cref="ConnectionState"/>.
        /// </summary>
        public static readonly ATPropertyInfo ConnectionStateProperty = ATPropertyInfo.Create<XPComponentServer>(a_c => a_c.ConnectionState);
        /// <summary>
        /// Get connection state. [#-1, Observable, Get: From *ConnectionInfo]
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public ATConnectionState ConnectionState { get { return this.ConnectionInfo.Item1; } }

        /// <summary>
        /// See <see cref="ConnectionTime"/>.
        /// </summary>
        public static readonly ATPropertyInfo ConnectionTimeProperty = ATPropertyInfo.Create<XPComponentServer>(a_c => a_c.ConnectionTime);
        /// <summary>
        /// Get last information time about current connection. [#-1, Observable, Get: From *ConnectionInfo]
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public DateTime ConnectionTime { get { return this.ConnectionInfo.Item2; } }

        /// <summary>
        /// See <see cref="ConnectionStateDescription"/>.
        /// </summary>
        public static readonly ATPropertyInfo ConnectionStateDescriptionProperty = ATPropertyInfo.Create<XPComponentServer>(a_c => a_c.ConnectionStateDescription);
        /// <summary>
        /// Get a description of the connection state (may differ from the ConnectionState), e.g. for display in the UX.
        /// [#-1, Observable]
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public string ConnectionStateDescription
        {
            // Defaults to an empty string; RefreshInfos clears it to empty while connected.
            get { return AutoGet(String.Empty, nameof(ConnectionStateDescription)); }
            private set
            {
                // Null is stored as empty so the getter never hands out null.
                if (value == null) value = String.Empty;
                AutoSet(value, nameof(ConnectionStateDescription));
            }
        }

        /// <summary>
        /// See <see cref="ConnectionError"/>.
        /// </summary>
        public static readonly ATPropertyInfo ConnectionErrorProperty = ATPropertyInfo.Create<XPComponentServer>(a_c => a_c.ConnectionError);
        /// <summary>
        /// Get last connection error message.
        /// [#-1, Observable]
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public string ConnectionError
        {
            get
            {
                // The value is stored as empty for "no error", but the getter maps empty back to
                // null. A state event with a null ErrorMessage is therefore read back as null.
                var value = AutoGet(String.Empty, nameof(ConnectionError));
                return String.IsNullOrEmpty(value) ? null : value;
            }
            private set
            {
                if (value == null) value = String.Empty;
                AutoSet(value, nameof(ConnectionError));
            }
        }

        /// <summary>
        /// See <see cref="ServerAddress"/>.
        /// </summary>
        public static readonly ATPropertyInfo ServerAddressProperty = ATPropertyInfo.Create<XPComponentServer>(a_c => a_c.ServerAddress);
        /// <summary>
        /// Server adress to which the connection currently exists.
        /// [#-1, Observable]
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public string ServerAddress
        {
            // Empty until connection info is read; RefreshInfos compares the stored value with the
            // service's value to decide whether the user or server changed.
            get { return AutoGet(String.Empty, nameof(ServerAddress)); }
            private set
            {
                if (value == null) value = String.Empty;
                AutoSet(value, nameof(ServerAddress));
            }
        }

        /// <summary>
        /// See <see cref="UserName"/>.
        /// </summary>
        public static readonly ATPropertyInfo UserNameProperty = ATPropertyInfo.Create<XPComponentServer>(a_c => a_c.UserName);
        /// <summary>
        /// User name on the server with which the connection currently exists.
        /// [#-1, Observable]
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public string UserName
        {
            get { return AutoGet(String.Empty, nameof(UserName)); }
            private set
            {
                if (value == null) value = String.Empty;
                AutoSet(value, nameof(UserName));
            }
        }


        /// <summary>
        /// Current online mode.
        /// </summary>
        public static readonly ATPropertyInfo IsOnlineModeProperty = ATPropertyInfo.Create<XPComponentServer>(a_c => a_c.IsOnlineMode);
        /// <summary>
        /// Get state in online or offline mode.
        /// [#-1, Observable]
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool IsOnlineMode
        {
            // Reads as true until RefreshInfos has obtained the online mode from the connection
            // service.
            get { return AutoGet(true, nameof(IsOnlineMode)); }
            private set { AutoSet(value, nameof(IsOnlineMode)); }
        }

        /// <summary>
        /// See <see cref="UserUri"/>.
        /// </summary>
        public static readonly ATPropertyInfo UserUriProperty = ATPropertyInfo.Create<XPComponentServer>(a_c => a_c.UserUri);
        /// <summary>
        /// Sip URI, which is used for telephony.
        /// [#-1, Observable]
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public ATUri UserUri
        {
            get { return AutoGet(ATUri.Empty, nameof(UserUri)); }
            private set
            {
                // ATUri.Empty replaces null, so the object.Equals comparison in RefreshInfos
                // compares against a real value.
                if (value == null) value = ATUri.Empty;
                AutoSet(value, nameof(UserUri));
            }
        }
        #endregion


        #region Init
        /// <summary>
        /// Create a new instance.
        /// </summary>
        internal XPComponentServer(XPhoneClient a_root)
            : base(XPComponentType.Server, a_root)
        {
            // The command is created in the constructor, so SwitchToOnlineModeCommand already
            // exists when StartAsync calls RefreshInfos, which raises its feature changes.
            InitCommands();
        }
        #endregion


        #region PUBLIC METHODS
        /// <summary>
        /// Get information about server client version compatibility.
        /// </summary>
        /// <returns>Default value if no server connection.</returns>
        public ATClientVersionInfo GetClientVersionInfo()
        {
            // Only NotConnected yields the default; ConnectionPending or Disconnecting still
            // resolve the service and return its version.
            if (this.ConnectionState == ATConnectionState.NotConnected)
                return default(ATClientVersionInfo);
            // Resolved from the container on each call rather than read from the cached
            // m_connectionState field.
            return Root.Unity.Resolve<IATClientConnectionStateInfo>().ClientVersion;
        }

        #endregion


        #region VALIDATION
        /// <summary>
        /// Verify server connection.
        /// </summary>
        /// <param name="a_throw">True: Throw exception else not.</param>
        public XPException VerifyServerConnection(bool a_throw = true)
        {
            // Only Connected passes; any other state, including ConnectionPending, produces the
            // exception, which is thrown or returned depending on a_throw.
            if (this.ConnectionState == ATConnectionState.Connected) return null;
            var ex = new XPException(ResX.Ids_Ex_NoServerConnection, XPException.UXFeatureFlags.IsError | XPException.UXFeatureFlags.IsSystemFail);
            if (a_throw) throw ex;
            return ex;
        }
        #endregion

        #region LAZY CONNECTION

        /// <summary>
        /// Command for switching between online and offline mode. 
        /// [#-1, #3]
        /// </summary>
        public ATCommand SwitchToOnlineModeCommand { get; private set; }

        private void InitCommands()
        {
            // The command text is the reconnect resource for every command data value passed in.
            this.SwitchToOnlineModeCommand = new ATCommand(ATCommandId.None,
                ExecuteSwitchToOnlineModeAsync,
                CanExecuteSwitchToOnlineMode,
                a_commandText: a_data => ResX.Ids_ConnectionState_Reconnect);
        }

        private async Task ExecuteSwitchToOnlineModeAsync(IATCommandData a_atCommandData)
        {
            try
            {
                // The flag is cleared and announced before the slow work, so
                // CanExecuteSwitchToOnlineMode reports false while this run is waiting.
                m_canExecuteSwitchToOnlineMode = false;
                SwitchToOnlineModeCommand.RaiseFeaturesChanged(ATCommand.Feature.All);

                // Online mode is requested first; the 3000 ms delay gives the connection time to
                // come up before an explicit open is tried.
                m_connectionControl.SwitchToOnlineOrOffline(true);
                await Task.Delay(3000).ContinueWithThreadPool();

                // OpenAsync is called only if the state is still NotConnected after the wait; a
                // pending or established connection is left alone.
                if (this.ConnectionState == ATConnectionState.NotConnected)
                    await m_connectionControl.OpenAsync().ContinueWithThreadPool();

                // RefreshInfos is what sets the flag again; if an exception skips it, the command
                // stays disabled until the next RefreshInfos, for example from a state event.
                RefreshInfos();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the returned task completes normally.
                XPLog.Main.ERROR(ex);
            }
        }

        private bool CanExecuteSwitchToOnlineMode(IATCommandData a_atCommandData)
        {
            // Returns the flag maintained by RefreshInfos and by ExecuteSwitchToOnlineModeAsync;
            // it does not depend on the command data.
            return m_canExecuteSwitchToOnlineMode;
        }

        #endregion LAZY CONNECTION

        #region Stop/Start
        /// <summary>
        /// Serializes the setup in StartAsync and the teardown in StopAsync of the
        /// connection-service fields and the subscription.
        /// </summary>
        private readonly object m_lockStartStop = new object();

        /// <summary>
        /// Start.
        /// </summary>
        internal override Task StartAsync()
        {
            lock (m_lockStartStop)
            {
                try
                {
                    // The null checks let StartAsync run again without subscribing the handler
                    // twice.
                    if (m_connectionState == null)
                    {
                        m_connectionState = Root.Unity.Resolve<IATClientConnectionStateInfo>();
                        m_connectionState.ConnectionStateChanged += m_connectionState_ConnectionStateChanged;
                    }
                    if (m_connectionControl == null)
                    {
                        m_connectionControl = Root.Unity.Resolve<IATClientConnectionControl>();
                    }

                    // Reads the current values at once instead of waiting for the first
                    // state-change event.
                    RefreshInfos();
                }
                catch (Exception ex)
                {
                    XPLog.Main.ERROR(ex);
                    // A failure is logged and passed on, and StartAsync still continues with the
                    // user services and the base start.
                    SetErrorStateFromStart(ex);
                }
            }

            // Runs outside the lock, in its own try, whether or not the connection setup above
            // succeeded.
            try
            {
                this.UserServices = new USMClient(this.Root.Unity, XPLog.UserService);
                this.UserServiceSearch = ATContractWrapper<IUSMUserSearchService>.Create(this.Root.Unity);
            }
            catch (Exception ex)
            {
                XPLog.Main.ERROR(ex);
                SetErrorStateFromStart(ex);
            }
            return base.StartAsync();
        }

        /// <summary>
        /// Stop.
        /// </summary>
        internal override Task StopAsync()
        {
            try
            {
                // Each property is cleared before its old instance is disposed, so readers find
                // null rather than a disposed client.
                var userServices = this.UserServices;
                this.UserServices = null;
                userServices.SafeDispose();

                var search = this.UserServiceSearch;
                this.UserServiceSearch = null;
                search.SafeDispose();
            }
            catch (Exception ex)
            {
                XPLog.Main.ERROR(ex);
            }

            // Connection teardown runs after the user services are released; m_connectionControl
            // is not cleared, so a later StartAsync reuses the instance already resolved.
            lock (m_lockStartStop)
            {
                try
                {
                    if (m_connectionState != null)
                    {
                        // Unsubscribing before the reset keeps further service events from
                        // overwriting the NotConnected state set below.
                        m_connectionState.ConnectionStateChanged -= m_connectionState_ConnectionStateChanged;
                        m_connectionState = null;
                    }

                    using (this.SuspendPropertyChanged())
                    {
                        // If the state is already NotConnected, the ConnectionInfo setter returns
                        // early and raises nothing. UserName, ServerAddress, UserUri and
                        // ConnectionError keep their last values.
                        this.ConnectionInfo = Tuple.Create(ATConnectionState.NotConnected, DateTime.MinValue);
                        this.ConnectionStateDescription = string.Empty;
                    }
                }
                catch (Exception ex)
                {
                    XPLog.Main.ERROR(ex);
                }
            }
            return base.StopAsync();
        }

        private IATClientConnectionStateInfo m_connectionState;
        private IATClientConnectionControl m_connectionControl;
        private void m_connectionState_ConnectionStateChanged(object a_sender, ATConnectionStateChangedEventArgs a_e)
        {
            using (this.SuspendPropertyChanged())
            {
                // The event state is applied with DateTime.MinValue; the setter stamps the time
                // itself when the state is Connected.
                ConnectionInfo = Tuple.Create(a_e.State, DateTime.MinValue);
                // Must be stored before RefreshInfos, which reads it to choose the description and
                // the command flag.
                m_isAutoReconnect = a_e.AutoReconnectLater;

                // RefreshInfos writes ConnectionInfo again from the service's current
                // ConnectionState, so if that differs from a_e.State, the service value is what
                // remains.
                RefreshInfos();

                // Connected and ConnectionPending clear the error; NotConnected and Disconnecting
                // take the event's message; any other state value leaves ConnectionError as it
                // was.
                switch (a_e.State)
                {
                    case ATConnectionState.Connected:
                    case ATConnectionState.ConnectionPending:
                        this.ConnectionError = string.Empty;
                        break;

                    case ATConnectionState.NotConnected:
                    case ATConnectionState.Disconnecting:
                        this.ConnectionError = a_e.ErrorMessage;
                        break;
                }
            }
        }
        private bool m_isAutoReconnect;
        private bool m_canExecuteSwitchToOnlineMode;

        /// <summary>
        /// Copies identity, state and online mode from m_connectionState and derives
        /// ConnectionStateDescription and the command flag; with no service it only raises the
        /// command's feature change.
        /// </summary>
        private void RefreshInfos()
        {
            try
            {
                if (this.m_connectionState != null)
                {
                    var userUri = ATUri.FromUserGuid(this.m_connectionState.UserInfo.Guid);
                    // Computed before the assignments below, so it compares the previous property
                    // values with the service's values.
                    bool hasUserChanged = !string.Equals(this.UserName, this.m_connectionState.UserInfo.UcUsername) ||
                        !string.Equals(this.ServerAddress, this.m_connectionState.ServerInfo.ServerAddress) ||
                        !object.Equals(UserUri, userUri);

                    this.UserName = this.m_connectionState.UserInfo.UcUsername;
                    this.UserUri = ATUri.FromUserGuid(this.m_connectionState.UserInfo.Guid);
                    this.ServerAddress = this.m_connectionState.ServerInfo.ServerAddress;
                    this.ConnectionInfo = Tuple.Create(this.m_connectionState.ConnectionState, DateTime.MinValue);
                    if (hasUserChanged)
                    {
                        // The message is built inside a lambda and logged only when user, server
                        // or URI changed.
                        XPLog.Main.INFO(() => String.Format("ConnectionInfo: User: {0}/{1}, Server: {2}, State: {3}", UserName, UserUri, ServerAddress, ConnectionInfo.Item1));
                    }

                    try
                    {
                        // Read in its own try, so a failure leaves IsOnlineMode at its previous
                        // value and the description below is chosen from that value.
                        this.IsOnlineMode = this.m_connectionState.IsOnlineMode;
                    }
                    catch (Exception)
                    {
                        // ignore this exception, it is for a while needed because atlas throws exception
                        // if connection is disconnected
                    }

                    // ConnectionState &  OnlineMode
                    // Connected     &       Online-Mode:    no message
                    // not Connected &       Online-Mode:    offline mode with autoreconnect || show message to switch to offline mode
                    // not Connected &       Offline-Mode:   offline mode without autoreconnect (user request)
                    if (this.ConnectionState == ATConnectionState.Connected)
                    {
                        // While connected, the description is cleared but
                        // m_canExecuteSwitchToOnlineMode keeps whatever value it had.
                        this.ConnectionStateDescription = string.Empty;
                    }
                    else if (this.IsOnlineMode)
                    {
                        // Example: NotConnected, online mode, no auto-reconnect gives the Offline
                        // text and enables the command; ConnectionPending or Disconnecting goes to
                        // the else branch.
                        if (!m_isAutoReconnect && this.ConnectionState == ATConnectionState.NotConnected)
                        {
                            this.ConnectionStateDescription = ResX.Ids_ConnectionState_Offline;
                            m_canExecuteSwitchToOnlineMode = true;
                        }
                        else
                        {
                            // Here the command is disabled; the text is the auto-reconnect variant
                            // when a reconnect is expected, otherwise the plain Offline text.
                            this.ConnectionStateDescription = m_isAutoReconnect ? ResX.Ids_ConnectionState_OfflineAutoReconnect : ResX.Ids_ConnectionState_Offline;
                            m_canExecuteSwitchToOnlineMode = false;
                        }
                    }
                    else
                    {
                        // Offline mode: the OfflineMode text is shown, and the command is enabled
                        // so the user can switch back online.
                        this.ConnectionStateDescription = ResX.Ids_ConnectionState_OfflineMode;
                        m_canExecuteSwitchToOnlineMode = true;
                    }
                }

                // Raised on every call, even when m_connectionState is null, so the command
                // re-queries CanExecuteSwitchToOnlineMode.
                SwitchToOnlineModeCommand.RaiseFeaturesChanged(ATCommand.Feature.All);
            }
            catch (Exception ex)
            {
                // Errors are traced and swallowed; properties assigned before the failure keep
                // their new values.
                XPLog.Main.TRACE(ex);
            }
        }


        #endregion Stop/Start

        #region DisposableObject
        private bool m_disposed;
        protected override void Dispose(bool a_disposing)
        {
            if (this.m_disposed == false)
            {
                // The flag only records the first Dispose call; base.Dispose is called every time,
                // whatever its value.
                this.m_disposed = true;
            }
            base.Dispose(a_disposing);
        }
        #endregion DisposableObject

        #region PROPERTIES
        /// <summary>
        /// Access userservice.
        /// </summary>
        internal USMClient UserServices { get; private set; }
        /// <summary>
        /// Access userservice.
        /// </summary>
        internal ATContractWrapper<IUSMUserSearchService> UserServiceSearch { get; private set; }
        #endregion PROPERTIES
    }
    #endregion CLASS XPComponentServer
}
