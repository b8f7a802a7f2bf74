/*
 * Connects a client to a server under the control of a single sign-on channel. The channel's lock,
 * allowed-connection mode and last-try time decide whether and when an attempt may run. Open and
 * the sign-on event handler both go through OpenConnection. OpenConnection takes the sign-on lock
 * and checks the allowed mode. DoOpenConnection then repeats HandleOpenConnection, which runs a
 * connecting handler, saves the login data only if its stored timestamp is unchanged, and builds a
 * ConnectorAuthentication through OpenConnectionToServer. Every state change passes through
 * SetConnectionStateAndRaiseEvent, which updates ConnectionState and the last error, raises
 * ConnectionStateChanged and reports the state back to the sign-on channel. The constructor starts
 * the sign-on connector and Dispose stops it, so the connector is usable only between those two
 * calls.
 */
using System;
using System.Threading;
using CALBEREL.Atlas.Connection.DataTransfer;
using CALBEREL.Atlas.Connection.Discovery;
using CALBEREL.Atlas.Connection.UcSingleSignOn;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Connection
{
    /// <summary>
    /// Wraps one ConnectorAuthentication at a time. Drop-outs reported by that inner connector, and
    /// changes to the allowed mode made on the sign-on side, are turned into disconnects,
    /// reconnects and events on this object.
    /// </summary>
    internal class ConnectorUcSingleSignOn<TContract> : IATClientConnector, IDisposable, IATClientConnectorFastOpen, IATClientDataTransferManagerSupport, IATClientConnectorGetReconnectWaitTime
        where TContract : class, IATServiceBaseContract
    {
        /// <summary>
        /// The authenticated connector for the current server; null when no server connection
        /// exists. OpenConnectionToServer replaces it and DisconnectFromServer clears it. The
        /// properties below copy it to a local first, so a concurrent reset between the null check
        /// and the member access cannot cause a null dereference.
        /// </summary>
        private ConnectorAuthentication<TContract> m_clientConnector = null;

        /// <summary>
        /// Set in the constructor and cleared by DeinitUcSsoConnection. Every member that goes
        /// through SingleSignOn depends on it, so after Dispose those members throw. IsOnlineMode
        /// is the exception: it catches the failure and reports true.
        /// </summary>
        private ATUcSingleSignOnConnector m_ucSingleSignOnConnector = null;

        /// <summary>
        /// Serializes Open, OpenAndIgnoreWaitTimeBetweenRetries and Close. It also guards reads of
        /// m_isStarted in InitUcSingleSignOnWithConnectionState.
        /// </summary>
        private readonly object m_syncOpenClose = new object();
        /// <summary>
        /// Set by both Open methods and cleared by Close and Dispose. After a stop,
        /// InitUcSingleSignOnWithConnectionState uses it to skip requesting the sign-on lock.
        /// </summary>
        private bool m_isStarted = false;

        /// <summary>
        /// Owned copy of the login data used for the last server open. It is replaced only through
        /// the ClientLoginData setter, which disposes the previous instance.
        /// </summary>
        private ATClientLoginData m_clientLoginData = null;
        /// <summary>
        /// Server data from the last server open. It is only ever handed out as a clone, so callers
        /// cannot change this copy.
        /// </summary>
        private ATServerAddressData m_serverLoginData = null;

        /// <summary>
        /// Passed unchanged to every new ConnectorAuthentication.
        /// </summary>
        private readonly object m_callbackObject;
        /// <summary>
        /// The setter returns a cookie, and the clearer must receive that same cookie. The sign-on
        /// event handler brackets its work with this pair.
        /// </summary>
        private readonly Func<object> m_callContextSetter;
        private readonly Action<object> m_callContextClearer;

        public string UcUsername
        {
            get
            {
                var userInfo = LoggedInUserInfo;

                // When nobody is logged in, falls back to the last username saved in the
                // configuration store, so a name can be shown before any connection exists.
                return userInfo != null ? userInfo.UcUsername : ATClientConnectorUcSsoConfigManager.Instance.LoadLastUsername();
            }
        }

        public ATServerAddressData ServerInfo
        {
            get
            {
                // Before the first server open, builds a fresh address object from the last saved
                // server. Afterwards, returns a clone of the current data.
                return m_serverLoginData == null ? new ATServerAddressData(ATClientConnectorUcSsoConfigManager.Instance.LoadLastServer()) : m_serverLoginData.Clone();
            }
        }

        private ATClientLoginData ClientLoginData
        {
            get
            {
                return m_clientLoginData;
            }

            // Assigning the same reference does nothing. Any other value, including null, disposes
            // the old login data before storing the new one.
            set
            {
                if (m_clientLoginData == value)
                {
                    return;
                }

                if (m_clientLoginData != null)
                {
                    m_clientLoginData.Dispose();
                }
                m_clientLoginData = value;
            }
        }

        /// <summary>
        /// Written only by SetConnectionStateAndRaiseEvent, which skips the write when the value is
        /// unchanged.
        /// </summary>
        public ATConnectionState ConnectionState { get; private set; }

        public string LastConnectionError
        {
            get
            {
                // Null when there is no stored error; this happens after every transition to
                // Connected.
                return m_lastConnectionError?.Message;
            }
        }

        public ATClientVersionInfo ClientVersion
        {
            get
            {
                var connectorAuthentication = m_clientConnector;
                // Reports Unknown while no server connection object exists.
                return connectorAuthentication != null ? connectorAuthentication.ClientVersion : ATClientVersionInfo.Unknown;
            }
        }

        public IATServiceBaseContract Connection
        {
            get
            {
                var connectorAuthentication = m_clientConnector;
                return connectorAuthentication != null ? connectorAuthentication.Connection : null;
            }
        }

        public ATClientUserInfo LoggedInUserInfo
        {
            get
            {
                var connectorAuthentication = m_clientConnector;
                return connectorAuthentication != null ? connectorAuthentication.LoggedInUserInfo : null;
            }
        }


        /// <summary>
        /// Shorthand for the sign-on channel; every lock, mode and state call goes through it.
        /// </summary>
        private IATUcSingleSignOnConnectionWrapper SingleSignOn
        {
            get
            {
                return m_ucSingleSignOnConnector.Connection;
            }
        }

        /// <summary>
        /// Set from the connecting handler or from a failed server open, merged in by
        /// SetConnectionStateAndRaiseEvent, and cleared on Connected. Its message is also sent to
        /// the sign-on channel, and DoOpenConnection wraps it into the disconnect reason.
        /// </summary>
        private Exception m_lastConnectionError = null;
        private readonly IATConnectionDialogHandler m_connectionDialogHandler;
        private readonly ATServerDiscoveryService m_serverDiscoveryService;
        private readonly ATConnectionInformationServiceClientCache m_serverInfoCache;

        /// <summary>
        /// Passed straight through from the configuration store; null is left as it comes.
        /// </summary>
        public bool? WasConnectedBeforeOnThisMachine
        {
            get { return ATClientConnectorUcSsoConfigManager.Instance.WasConnectedBeforeOnThisMachine; }
        }

        /// <summary>
        /// One instance is shared by every connecting handler created in HandleOpenConnection.
        /// </summary>
        private readonly ATClientConnectorUcSsoConnectingServerCheck<TContract> m_serverCheck;

        /// <summary>
        /// Cached so that OpenConnectionToServer can apply it to each new ConnectorAuthentication
        /// before Open. A later SetClientInfo also pushes it to the live connection.
        /// </summary>
        private ATClientInfo m_clientInfo = null;

        public ATClientConnectorInfoFlags ConnectorInfo
        {
            get
            {
                // Only one flag can be set here, UseAutoDiscoveredServer. It is set when the inner
                // connector's server data has auto discovery enabled; otherwise, or when there is
                // no connector, None is returned.
                var e = ATClientConnectorInfoFlags.None;

                var connection = m_clientConnector;
                if (connection != null)
                {
                    ATServerAddressData serverData;
                    ATClientLoginData clientLoginData;
                    connection.GetConnectionData(out serverData, out clientLoginData);
                    if (serverData != null)
                    {
                        if (serverData.AutoServerDiscovery)
                        {
                            e |= ATClientConnectorInfoFlags.UseAutoDiscoveredServer;
                        }
                    }
                }

                return e;
            }
        }

        /// <summary>
        /// Reset to 0 at the start of each locked attempt in OpenConnection. Filled from the
        /// connecting handler only when that handler reports NotConnected.
        /// </summary>
        public int WaitTimeBeforeReconnectInSeconds { get; private set; }
        /// <summary>
        /// Inner lock around the connect sequence. It is needed because the sign-on event handler
        /// calls OpenConnection without holding m_syncOpenClose.
        /// </summary>
        private readonly object m_syncOpenConnection = new object();

        public IATUcSingleSignOnService UcSingleSignOnService
        {
            get { return m_ucSingleSignOnConnector.UcSingleSignOnService; }
        }


        /// <summary>
        /// Builds the server check and the discovery service for IATConnectionInformationService,
        /// then starts the sign-on connector. The sign-on channel therefore exists before the first
        /// Open, which waits on it.
        /// </summary>
        public ConnectorUcSingleSignOn(object a_callbackObject, Func<object> a_callContextSetter, Action<object> a_callContextClearer, IATConnectionDialogHandler a_connectionDialogHandler, ATConnectionInformationServiceClientCache a_serverInfoCache)
        {
            m_serverInfoCache = a_serverInfoCache;
            m_serverCheck = new ATClientConnectorUcSsoConnectingServerCheck<TContract>(m_serverInfoCache, a_callContextSetter, a_callContextClearer);
            m_serverDiscoveryService = new ATServerDiscoveryService(typeof(IATConnectionInformationService), a_serverInfoCache);
            m_connectionDialogHandler = a_connectionDialogHandler;
            m_callbackObject = a_callbackObject;

            m_callContextSetter = a_callContextSetter;
            m_callContextClearer = a_callContextClearer;

            InitUcSsoConnection();
        }

        /// <summary>
        /// Marks the connector as started and connects while respecting the minimum wait between
        /// retries.
        /// </summary>
        public OpenConnectionResult Open()
        {
            lock (m_syncOpenClose)
            {
                m_isStarted = true;

                var connectionResult = OpenConnection(false);

                return connectionResult;
            }
        }

        /// <summary>
        /// Same as Open, but forces an attempt even when the sign-on side reports
        /// ConnectionCurrentlyNotAvailable and the retry interval has not yet passed.
        /// </summary>
        public OpenConnectionResult OpenAndIgnoreWaitTimeBetweenRetries()
        {
            lock (m_syncOpenClose)
            {
                m_isStarted = true;

                var connectionResult = OpenConnection(true);

                return connectionResult;
            }
        }

        /// <summary>
        /// Clears the started flag first, so InitUcSingleSignOnWithConnectionState stops requesting
        /// the lock. It then closes the server connection without sending deinitialize, stops the
        /// sign-on connector and drops the login data. Any exception is swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                m_isStarted = false;

                DisconnectFromServer("Disposing", false);

                DeinitUcSsoConnection();

                if (ClientLoginData != null)
                {
                    ClientLoginData.Dispose();
                    ClientLoginData = null;
                }
            }
            catch (Exception)
            {
                //NOTE: Ignore exceptions when dispose Connection
            }
        }

        public void Close(string a_disconnectReason = "", bool a_sendDeinitializeToServer = true)
        {
            // Disconnecting is raised before the lock is taken and NotConnected after it is
            // released, so listeners see both states even while another thread holds the lock.
            SetConnectionStateAndRaiseEvent(ATConnectionState.Disconnecting, new ATConnectionException(a_disconnectReason), false);

            lock (m_syncOpenClose)
            {
                try
                {
                    m_isStarted = false;

                    // Copied to a local because HandleOpenConnection resets the field to null.
                    // Cancelling stops a connection attempt that is still being set up through the
                    // connecting handler.
                    var connectingHandler = m_connectingHandler;
                    connectingHandler?.CancelConnectionEstablishment();

                    DisconnectFromServer(a_disconnectReason, a_sendDeinitializeToServer);
                }
                catch (Exception ex)
                {
                    AtlasCltLog.Connection.TRACE(ex, null, ATLogEventType.Auto, ATLogLevel.Debug, "Close", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 251);
                }
            }

            SetConnectionStateAndRaiseEvent(ATConnectionState.NotConnected, new ATConnectionException(a_disconnectReason), false);
        }

        public void SwitchToOnlineOrOffline(bool a_isConnectionAllowed)
        {
            // Only forwards the request to the sign-on channel; ConnectionState is not changed
            // here.
            m_ucSingleSignOnConnector.Connection.SwitchToOnlineOrOfflineMode(a_isConnectionAllowed);
        }

        /// <summary>
        /// Any mode other than Offline counts as online, including ClientChangedToTemporaryOffline
        /// and ConnectionCurrentlyNotAvailable. If the channel cannot be queried, the result is
        /// true.
        /// </summary>
        public bool IsOnlineMode
        {
            get
            {
                try
                {
                    var d = m_ucSingleSignOnConnector.Connection.GetConnectionAllowed();
                    return d != ATAllowedConnectionMode.Offline;
                }
                catch
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Always caches the info. It is sent right away only when the inner connector is
        /// Connected; otherwise OpenConnectionToServer applies it on the next open. Failures are
        /// only logged.
        /// </summary>
        public void SetClientInfo(ATClientInfo a_clientInfo)
        {
            try
            {
                m_clientInfo = a_clientInfo;

                if (m_clientConnector != null
                    && m_clientConnector.ConnectionState == ATConnectionState.Connected)
                {
                    m_clientConnector.SetClientInfo(m_clientInfo);
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.ERROR(ex, null, ATLogLevel.Error, "SetClientInfo", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 293);
            }
        }

        #region Private Methoden

        /// <summary>
        /// Runs one connection attempt and reports the outcome as a result object. The two checks
        /// before the locked section are different: an unreachable sign-on channel throws instead
        /// of returning a result.
        /// </summary>
        private OpenConnectionResult OpenConnection(bool a_ignoreWaitTimeBetweenConnectionRetries)
        {
            // Returns the current state together with an already-connected message rather than an
            // error state; callers keep working with the existing connection.
            if (ConnectionState == ATConnectionState.Connected)
            {
                return new OpenConnectionResult(ConnectionState, new ATConnectionException(ResX.Ids_ConnectionAlreadyConnectedObj));
            }

            // Waits up to two minutes for the sign-on channel to connect. On timeout, an
            // ATConnectionException goes to the caller.
            if (!m_ucSingleSignOnConnector.WaitForConnected(TimeSpan.FromMinutes(2), true))
            {
                throw new ATConnectionException(ResX.Ids_ConnectionNoAccessToUcSsoObj);
            }

            // A quick offline check without the sign-on lock avoids a lock wait, and avoids
            // raising ConnectionPending, when the user has gone offline.
            var allowedConnectionMode = SingleSignOn.GetConnectionAllowed();

            if (allowedConnectionMode == ATAllowedConnectionMode.Offline)
            {
                AtlasCltLog.Connection.TRACE("Client befindet sich im Offline Modus.", null, ATLogEventType.Auto, ATLogLevel.Debug, "OpenConnection", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 315);
                SetConnectionStateAndRaiseEvent(ATConnectionState.NotConnected);
                return new OpenConnectionResult(ATConnectionState.NotConnected, new ATConnectionException(ResX.Ids_ConnectionUserChangedToOfflineModeObj));
            }

            // ConnectionPending is raised before the inner lock, so listeners see the pending
            // state while this call waits for another attempt to finish.
            SetConnectionStateAndRaiseEvent(ATConnectionState.ConnectionPending);

            AtlasCltLog.Connection.TRACE("Start open connection.", null, ATLogEventType.Auto, ATLogLevel.Debug, "OpenConnection", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 322);
            lock (m_syncOpenConnection)
            {
                // Nochmal prüfen, sonst kann es sein, dass eine weitere Verbindung aufgebaut wird,
                // wenn sich neuer SSO-Prozess installiert hat und die Benachrichtigung zu spät kam (Outlook Addin).
                if (ConnectionState == ATConnectionState.Connected)
                {
                    return new OpenConnectionResult(ConnectionState, new ATConnectionException(ResX.Ids_ConnectionAlreadyConnectedObj));
                    // Exception ist zwar nicht eine, die anzeigt, dass die Verbindung aufgebaut werden konnte, jedoch wird nach dieser Meldung ganz normal mit der laufenden Verbindung weitergearbeitet.
                }

                // Cleared so that a stale wait time from an earlier failure is not reported for
                // this attempt.
                WaitTimeBeforeReconnectInSeconds = 0;

                // A value of zero or less means the lock was not obtained; the check inside the
                // try turns this into ATConnectionException.
                var nLockId = WaitForSingleSignOnLock();

                // This default stays in place when the mode is ConnectionCurrentlyNotAvailable and
                // the retry interval has not yet passed. The attempt is then skipped and ends as
                // NotConnected with no error.
                var connectionResult = new OpenConnectionResult(ATConnectionState.NotConnected, null);

                try
                {
                    if (nLockId <= 0)
                    {
                        AtlasCltLog.Connection.WARNING("UcSingleSignOn Lock kann nicht angefordert werden.", null, ATLogLevel.Warning, "OpenConnection", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 336);
                        throw new ATConnectionException(ResX.Ids_ConnectionNoAccessToUcSsoObj);
                    }

                    // Read again under the lock, because another lock holder may have changed the
                    // mode since the unlocked check above.
                    allowedConnectionMode = SingleSignOn.GetConnectionAllowed();

                    AtlasCltLog.Connection.INFO("SingleSignOn-Flags: {0}", new object[] { allowedConnectionMode }, ATLogLevel.Information, "OpenConnection", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 342);

                    switch (allowedConnectionMode)
                    {
                        // Both offline modes give the same offline result without contacting the
                        // server.
                        case ATAllowedConnectionMode.ClientChangedToTemporaryOffline:
                        case ATAllowedConnectionMode.Offline:
                            connectionResult = new OpenConnectionResult(ATConnectionState.NotConnected, new ATConnectionException(ResX.Ids_ConnectionUserChangedToOfflineModeObj));
                            break;
                        case ATAllowedConnectionMode.ConnectionCurrentlyNotAvailable:
                            {
                                // Example: if the configured minimum interval is 60 seconds and
                                // the last try was 45 seconds ago, 45 > 60 is false. No attempt is
                                // made unless the ignore flag is set. At 61 seconds the attempt
                                // runs.
                                var timeSinceLastConnectTick = SingleSignOn.GetTimeOfLastConnectionTryInSeconds(nLockId);
                                // Zwischen Verbindungsversuchen mind. Minuten warten.
                                var isTimeSinceLastConnectTickGreaterThanSetting = timeSinceLastConnectTick > ATClientConnectionConfiguration.GetKeepAliveTimerIntervalMinInSec();
                                if (isTimeSinceLastConnectTickGreaterThanSetting || a_ignoreWaitTimeBetweenConnectionRetries)
                                {
                                    connectionResult = DoOpenConnection(nLockId);
                                }
                            }
                            break;
                        // Covers Online and any other mode not listed, which go straight to a
                        // connection attempt.
                        default:
                            connectionResult = DoOpenConnection(nLockId);
                            break;
                    }

                    // If the user switched to an offline mode while the attempt was running, a
                    // Connected result is downgraded to NotConnected with the offline message.
                    // Close then tears down the fresh connection.
                    var newConnectionAllowedMode = SingleSignOn.GetConnectionAllowed();
                    if (connectionResult?.State == ATConnectionState.Connected && (newConnectionAllowedMode == ATAllowedConnectionMode.Offline || newConnectionAllowedMode == ATAllowedConnectionMode.ClientChangedToTemporaryOffline))
                    {
                        connectionResult.State = ATConnectionState.NotConnected;
                        connectionResult.InternalException = new ATConnectionException(ResX.Ids_ConnectionUserChangedToOfflineModeObj);

                        this.Close("switched to offline-state while connecting");
                    }
                }
                catch (Exception exception2)
                {
                    AtlasCltLog.Connection.TRACE(exception2, null, ATLogEventType.Auto, ATLogLevel.Debug, "OpenConnection", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 381);
                    // Any exception, including the lock failure above, becomes a NotConnected
                    // result that carries the exception, instead of escaping to the caller.
                    if (connectionResult == null)
                    {
                        connectionResult = new OpenConnectionResult(ATConnectionState.NotConnected, exception2);
                    }
                    else
                    {
                        connectionResult.InternalException = exception2;
                        connectionResult.State = ATConnectionState.NotConnected;
                    }
                }
                finally
                {
                    AtlasCltLog.Connection.INFO("Status: {0} ", new object[] { ConnectionState }, ATLogLevel.Information, "OpenConnection", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 393);

                    // Only a nonzero id is released. A failed release is logged at warning level
                    // and does not change the result.
                    if (nLockId != 0)
                    {
                        try
                        {
                            SingleSignOn.Unlock(nLockId);
                        }
                        catch (Exception exception1)
                        {
                            AtlasCltLog.Connection.WARNING(exception1, null, ATLogLevel.Warning, "OpenConnection", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 403);
                        }
                    }
                }

                // The final state goes through SetConnectionStateAndRaiseEvent, which also stores
                // the result's exception as the last error and reports the state to the sign-on
                // channel.
                if (connectionResult == null)
                {
                    connectionResult = new OpenConnectionResult(ATConnectionState.NotConnected, null);
                }
                // Publishes the attempt's final state and error to listeners and to the sign-on
                // channel.
                SetConnectionStateAndRaiseEvent(connectionResult.State, connectionResult.InternalException);

                return (connectionResult);
            }
        }

        /// <summary>
        /// Reads the sign-on session flags once. It then repeats the attempt while
        /// HandleOpenConnection asks for a disconnect and reconnect, and turns the final connecting
        /// result into a state, an error and a user-cancel flag.
        /// </summary>
        private OpenConnectionResult DoOpenConnection(int a_lockId)
        {
            var ucssoFlags = SingleSignOn.GetSessionFlags(a_lockId);

            ATClientConnectingUcSsoResult connectionResult;
            ATConnectionState newConnectionState;
            var userCanceled = false;
            Exception disconnectReason = null;
            do
            {
                connectionResult = HandleOpenConnection(ucssoFlags);

                // RequireDisconnectAndReconnect falls into the default branch. Before the loop
                // repeats, the allowed mode is therefore set to ConnectionCurrentlyNotAvailable
                // and the try time is stamped.
                switch (connectionResult)
                {
                    case ATClientConnectingUcSsoResult.Connected:
                        {
                            newConnectionState = ATConnectionState.Connected;
                        }
                        break;
                    case ATClientConnectingUcSsoResult.UserCanceled:
                        {
                            // A cancel sets the mode to ClientChangedToTemporaryOffline. Later
                            // OpenConnection calls then return the offline result until the mode
                            // changes again.
                            userCanceled = true;
                            disconnectReason = new ATConnectionException(ResX.Ids_ConnectionUserCanceledConnectionObj);
                            newConnectionState = ATConnectionState.NotConnected;
                            SetConnectionAllowedState(a_lockId, ATAllowedConnectionMode.ClientChangedToTemporaryOffline);
                        }
                        break;
                    default:
                        {
                            // An existing ATConnectionException is kept as it is; any other stored
                            // error, or null, is wrapped into a server-not-available exception.
                            var connectionException = m_lastConnectionError as ATConnectionException;
                            disconnectReason = connectionException ?? new ATConnectionException(ResX.Ids_ConnectionServerNotAvailableObj, m_lastConnectionError);
                            newConnectionState = ATConnectionState.NotConnected;
                            // Stamps the try time together with the mode, which starts the
                            // minimum-interval wait checked in OpenConnection.
                            SetConnectionAllowedState(a_lockId, ATAllowedConnectionMode.ConnectionCurrentlyNotAvailable);
                        }
                        break;
                }
            } while (connectionResult == ATClientConnectingUcSsoResult.RequireDisconnectAndReconnect);

            // The third argument is always false here; the cancel flag reaches listeners through
            // the result.
            var retVal = new OpenConnectionResult(newConnectionState, disconnectReason, false, userCanceled);

            return retVal;
        }

        /// <summary>
        /// Non-null only while HandleOpenConnection is running, so that Close can cancel the
        /// attempt in progress.
        /// </summary>
        private ATClientConnectorUcSsoConnecting<TContract> m_connectingHandler;

        /// <summary>
        /// Loads the last login data along with its timestamp, lets the connecting handler find the
        /// server and credentials, and saves them only if nobody changed the stored data in
        /// between. After that it opens the server connection and saves again with the real
        /// username. A failed timestamp check returns RequireDisconnectAndReconnect so that
        /// DoOpenConnection starts over with fresh data.
        /// </summary>
        private ATClientConnectingUcSsoResult HandleOpenConnection(ATUcSsoSessionStateFlags a_ucssoFlags)
        {
            ATClientConnectingUcSsoResult retVal;
            // NOTE Letzte Logindaten laden.
            string lastLoginDataTimeStamp = ATClientConnectorUcSsoConfigManager.Instance.LoadLastLoginData(out ATClientLoginData loadedLoginData, out ATServerAddressData loadedServerData, true);

            AtlasCltLog.Connection.TRACE("Loading Connection data: LoginData: {0} ServerData: {1}", new object[] { loadedLoginData, loadedServerData }, ATLogEventType.Auto, ATLogLevel.Debug, "HandleOpenConnection", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 461);

            // NOTE Verbindung aufbauen.
            m_connectingHandler = new ATClientConnectorUcSsoConnecting<TContract>(m_serverDiscoveryService, m_connectionDialogHandler, m_serverInfoCache, m_serverCheck);
            // The using block disposes the handler when it ends, including on the early returns
            // inside it.
            using (m_connectingHandler)
            {
                retVal = m_connectingHandler.OpenConnection(loadedLoginData, loadedServerData, a_ucssoFlags);

                // Only Connected and NotConnected are handled here; any other handler result is
                // returned unchanged.
                if (retVal == ATClientConnectingUcSsoResult.Connected)
                {
                    // Den Servernamen immer fest speichern, wenn aus der Verbindung mit den gegebenen Parametern Daten ermittelt werden konnten.
                    // Ist wichtig, wenn man von einem zum anderen Server umstellt, auf welchem es unter dem selben DNS dort weitere Instanzen gibt.
                    m_connectingHandler.CurrentServerData.AutoServerDiscovery = false;

                    // Automatisch eingestelltes, aber nie verwendetes Windows-Login, wird bei erneutem Aufbruch der Verbindung wieder verwendet.
                    if (m_connectingHandler.CurrentLoginData.LoginMode == ATClientLoginMode.WindowsIntegrated)
                    {
                        m_connectingHandler.CurrentLoginData.AutoAuthentication = false;
                    }

                    // Login-Daten erst nach erfolgreichem Verbindungsaufbau speichern
                    var saveOk = ATClientConnectorUcSsoConfigManager.Instance.SaveLastLoginDataIfTimestampNotChanged(m_connectingHandler.CurrentLoginData, m_connectingHandler.CurrentServerData, true, lastLoginDataTimeStamp);
                    if (!saveOk)
                    {
                        //Verbindung muss getrennt werden und muss neu geöffnet werden
                        //Beschreibung: Die Aktuellen Login-Daten werden immer in Sessions gespeichert, deshalb muss die Verbindung mit Windows-Identitäten getrennt werden, wenn ein anderer Client auf demselben Rechner, die letzten Login-Daten überschreibt
                        return ATClientConnectingUcSsoResult.RequireDisconnectAndReconnect;
                    }

                    // Opens the server with the handler's data after auto discovery has been
                    // turned off, so the exact server that was found is used.
                    var connectionResult = OpenConnectionToServer(m_connectingHandler.CurrentLoginData, m_connectingHandler.CurrentServerData);

                    // Stores clones, because the handler and its data are disposed when the using
                    // block ends. The setter also disposes the previous login data.
                    ClientLoginData = m_connectingHandler.CurrentLoginData.Clone();
                    m_serverLoginData = m_connectingHandler.CurrentServerData.Clone();

                    switch (connectionResult.State)
                    {
                        case ATConnectionState.Connected:
                            {
                                //laden, weil es ändern könnte, wenn ein anderer Client auf demselben Rechner die Verbindung öffnen würde
                                ATClientConnectorUcSsoConfigManager.Instance.LoadLastLoginData(out loadedLoginData, out loadedServerData, true);
                                // Fills in the username from the server's logged-in user info
                                // before the second save, so the stored login data carries the
                                // server-side name.
                                ClientLoginData.UcUsername = m_clientConnector.LoggedInUserInfo.UcUsername;
                                // Uses the timestamp read at the start of this method, not the one
                                // from the reload above.
                                saveOk = ATClientConnectorUcSsoConfigManager.Instance.SaveLastLoginDataIfTimestampNotChanged(ClientLoginData, m_serverLoginData, true, lastLoginDataTimeStamp);

                                if (!saveOk)
                                {
                                    // Drops the just-opened connection without sending
                                    // deinitialize, so the retry starts from a clean state.
                                    DisconnectFromServer(string.Empty, false);

                                    return ATClientConnectingUcSsoResult.RequireDisconnectAndReconnect;
                                }

                                retVal = ATClientConnectingUcSsoResult.Connected;
                                break;
                            }

                        case ATConnectionState.ConnectionPending:
                        case ATConnectionState.Disconnecting:
                        case ATConnectionState.NotConnected:
                        default:
                            {
                                // Every state other than Connected counts as a failure, and the
                                // server connector's exception becomes the last error used for the
                                // disconnect reason.
                                retVal = ATClientConnectingUcSsoResult.NotConnected; ;
                                m_lastConnectionError = connectionResult.InternalException;
                                break;
                            }
                    }
                }
                else if (retVal == ATClientConnectingUcSsoResult.NotConnected)
                {
                    // Copied only on NotConnected; other results leave the reset value of 0 in
                    // place.
                    WaitTimeBeforeReconnectInSeconds = m_connectingHandler.WaitTimeBeforeReconnectInSeconds;
                    m_lastConnectionError = m_connectingHandler.LastException;
                }
            }

            m_connectingHandler = null;

            return retVal;

        }

        /// <summary>
        /// Tears down any existing connection first, then builds a new authenticated connector with
        /// the stored callback, call context, cache and two version bounds. The cached client info
        /// is applied before Open. The state handler is attached only after Open returns, so the
        /// open result comes back through the return value and not through the event.
        /// </summary>
        private OpenConnectionResult OpenConnectionToServer(ATClientLoginData a_clientLoginData, ATServerAddressData a_serverData)
        {
            DisconnectFromServer(string.Empty, false);

            m_clientConnector = new ConnectorAuthentication<TContract>(a_serverData, a_clientLoginData, m_callbackObject, m_callContextSetter, m_callContextClearer, m_serverInfoCache, ATClientVersionInfo.Version_7, ATClientVersionInfo.Version_124);
            m_clientConnector.SetClientInfo(m_clientInfo);
            var status = m_clientConnector.Open();

            m_clientConnector.ConnectionStateChanged += m_clientConnector_ConnectionStateChanged;

            return status;
        }

        private void m_clientConnector_ConnectionStateChanged(object a_sender, ATConnectionStateChangedEventArgs a_e)
        {
            // Only a drop to NotConnected is acted on; every other state reported by the inner
            // connector is ignored here.
            if (a_e.State != ATConnectionState.NotConnected)
            {
                return;
            }

            // Order matters: raise Disconnecting, tear down with deinitialize, publish the inner
            // connector's final state, then record a faulted close on the sign-on side.
            SetConnectionStateAndRaiseEvent(ATConnectionState.Disconnecting, a_e.InternalException);

            DisconnectFromServer(a_e.ErrorMessage, true);

            SetConnectionStateAndRaiseEvent(a_e.State, a_e.InternalException);

            InitUcSingleSignOnWithConnectionState(a_e);
        }

        /// <summary>
        /// Does nothing when there is no connector. Otherwise it deinitializes the service
        /// contract, unsubscribes before Close so that the connector's own NotConnected event is
        /// not handled again, then closes, disposes and clears the field. Exceptions are only
        /// logged.
        /// </summary>
        private void DisconnectFromServer(string a_disconnectReason, bool a_sendDeinitializeToServer)
        {
            try
            {
                var connection = m_clientConnector;
                if (connection == null)
                {
                    return;
                }
                
                var serviceContract = m_clientConnector.Connection;
                if (serviceContract != null)
                {
                    serviceContract.Deinitialize();
                }

                m_clientConnector.ConnectionStateChanged -= m_clientConnector_ConnectionStateChanged;
                
                m_clientConnector.Close(a_disconnectReason, a_sendDeinitializeToServer);
                m_clientConnector.SafeDispose();
                m_clientConnector = null;
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex, null, ATLogEventType.Information, ATLogLevel.Debug, "DisconnectFromServer", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 565);
                //NOTE Fehlermeldung beim Unterdrücken der Verbindung ignorieren
            }
        }

        /// <summary>
        /// Wartet auf die Anforderung der Lock ID.
        /// </summary>
        private int WaitForSingleSignOnLock()
        {
            // Requests the lock once and always sleeps 500 ms. If the first request returned zero,
            // it tries one more time. Callers treat any result of zero or less as not acquired.
            AtlasCltLog.Connection.TRACE("Waiting for UC Single Sign On Lock...", null, ATLogEventType.Auto, ATLogLevel.Debug, "WaitForSingleSignOnLock", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 575);
            var lockId = SingleSignOn.Lock();
            // Die Verbindungsanforderung wird mehrfach ausgeführt.
            // Problem ist: Wenn der Client die letzte Verbindungsanforderung
            // gesehen hat, ist der Lock noch nicht freigeben. Meldung ist dann 'keine Verbindung'
            // dabei sollte aber die Verbindung stehen.
            // Daher mit kleiner Pause erneut probieren.
            Thread.Sleep(500);

            if (lockId == 0)
            {
                lockId = SingleSignOn.Lock();
            }

            return lockId;
        }

        /// <summary>
        /// Initialisiert die UcSingleSignOn.  Beim Client-Start alles zurücksetzen und beim Beenden einen Offline-Status hinterlegen
        /// </summary>
        private void InitUcSingleSignOnWithConnectionState(ATConnectionStateChangedEventArgs a_args = null)
        {
            // NOTE Beim Shutdown des Clients bekommt man eine aussagekräftigere Logmeldung sonst ist der Lock für den UCSsoConnector herinnen und es wird eine komische Fehlermeldung ausgegeben, wenn man versucht synchron zu schließen
            // Deswegen über ein Flag prüfen ob der Client geschlossen wurde
            lock (m_syncOpenClose)
            {
                // After Close or Dispose, no lock is requested, so a shutdown does not hold up on
                // the sign-on side.
                if (!m_isStarted)
                {
                    return;
                }
            }

            var nLockId = 0;
            try
            {
                nLockId = WaitForSingleSignOnLock();
                if (nLockId <= 0)
                {
                    return;
                }

                // Only a close caused by a fault marks the connection as currently not available,
                // which makes later attempts respect the retry interval. A normal close leaves the
                // mode unchanged.
                if (a_args != null && a_args.ClosedByFault)
                {
                    SingleSignOn.SetConnectionAllowed(nLockId, ATAllowedConnectionMode.ConnectionCurrentlyNotAvailable);
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.ERROR(ex, null, ATLogLevel.Error, "InitUcSingleSignOnWithConnectionState", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 610);
            }
            finally
            {
                try
                {
                    // Releases whatever id was obtained; errors from the release are logged at
                    // debug level and ignored.
                    if (SingleSignOn != null && nLockId >= 0)
                    {
                        SingleSignOn.Unlock(nLockId);
                    }
                }
                //NOTE Fehlermeldung beim Beenden des Clients wegen bestehender Verbindung ignorieren
                catch (Exception ex)
                {
                    AtlasCltLog.Connection.TRACE(ex, null, ATLogEventType.Auto, ATLogLevel.Debug, "InitUcSingleSignOnWithConnectionState", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 621);
                }
            }
        }

        /// <summary>
        /// Reports the state, the logged-in username and the last error message to the sign-on
        /// channel. Both strings are empty when no value is available, and failures are only
        /// logged.
        /// </summary>
        private void SetConnectionStateToSso(ATConnectionState a_connectionState)
        {
            try
            {
                // Der Anwendername wird jetzt mitübergeben.
                // Daher wird eine Registrierung erst möglich, wenn die
                // Verbindungsprüfung erfolgreich war.
                var userInfo = LoggedInUserInfo;
                var username = userInfo != null ? userInfo.UcUsername : string.Empty;

                var connectionError = string.Empty;
                if (m_lastConnectionError != null)
                {
                    connectionError = m_lastConnectionError.Message;
                }

                SingleSignOn.SetConnectionState(a_connectionState, username, connectionError);
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex, null, ATLogEventType.Auto, ATLogLevel.Debug, "SetConnectionStateToSso", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 641);
            }
        }

        /// <summary>
        /// Does nothing for a null mode or a zero lock id. Otherwise it sets the mode and then
        /// stamps the try time that OpenConnection later reads as seconds since the last try.
        /// </summary>
        private void SetConnectionAllowedState(int a_lockId, ATAllowedConnectionMode? a_allowConnectionMode)
        {
            try
            {
                if (!a_allowConnectionMode.HasValue || a_lockId == 0)
                {
                    return;
                }

                SingleSignOn.SetConnectionAllowed(a_lockId, a_allowConnectionMode.Value);
                SingleSignOn.SetConnectionTryTime(a_lockId);
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex, null, ATLogEventType.Auto, ATLogLevel.Debug, "SetConnectionAllowedState", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 657);
            }
        }


        /// <summary>
        /// Central state transition. If the state is unchanged it returns early, yet the finally
        /// block still reports the state to the sign-on channel, so the channel is refreshed on
        /// every call.
        /// </summary>
        private void SetConnectionStateAndRaiseEvent(ATConnectionState a_newConnectionState, Exception a_exception = null, bool a_userCanceled = false)
        {
            try
            {
                if (ConnectionState == a_newConnectionState)
                {
                    return;
                }

                AtlasCltLog.Connection.TRACE("Neuer Verbindungsstatus: {0}", new object[] { a_newConnectionState }, ATLogEventType.Auto, ATLogLevel.Debug, "SetConnectionStateAndRaiseEvent", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 667);

                // Connected clears the last error. Any other state keeps the previous error when
                // no new exception is given, so a bare NotConnected does not lose the failure
                // reason.
                if (a_newConnectionState == ATConnectionState.Connected)
                {
                    m_lastConnectionError = null;
                }
                else
                {
                    m_lastConnectionError = a_exception ?? m_lastConnectionError;
                }

                ConnectionState = a_newConnectionState;

                // Listeners receive the exception passed to this call, not the merged last error.
                RaiseStateChanged(a_newConnectionState, a_exception, a_userCanceled);

                AtlasCltLog.Connection.TRACE("Neuer Verbindungsstatus: {0}", new object[] { a_newConnectionState }, ATLogEventType.Auto, ATLogLevel.Debug, "SetConnectionStateAndRaiseEvent", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 677);
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.WARNING(ex, null, ATLogLevel.Warning, "SetConnectionStateAndRaiseEvent", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 681);
            }
            finally
            {
                try
                {
                    SetConnectionStateToSso(a_newConnectionState);
                }
                catch (Exception ex)
                {
                    AtlasCltLog.Connection.WARNING(ex, null, ATLogLevel.Warning, "SetConnectionStateAndRaiseEvent", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 692);
                }
            }
        }

        /// <summary>
        /// Subscribes before Start, so mode changes reported while the channel starts are not
        /// missed.
        /// </summary>
        private void InitUcSsoConnection()
        {
            m_ucSingleSignOnConnector = new ATUcSingleSignOnConnector();
            m_ucSingleSignOnConnector.Connection.ConnectionAllowedByUserChanged += UcSingleSignOnConnection_ConnectionAllowedByUserChanged;
            m_ucSingleSignOnConnector.Start();
        }

        /// <summary>
        /// The null guard makes repeated calls do nothing; unsubscribing comes first, so no handler
        /// runs while the connector is stopping.
        /// </summary>
        private void DeinitUcSsoConnection()
        {
            if (m_ucSingleSignOnConnector == null)
            {
                return;
            }

            m_ucSingleSignOnConnector.Connection.ConnectionAllowedByUserChanged -= UcSingleSignOnConnection_ConnectionAllowedByUserChanged;
            m_ucSingleSignOnConnector.Stop();
            m_ucSingleSignOnConnector.SafeDispose();
            m_ucSingleSignOnConnector = null;
        }

        /// <summary>
        /// Runs inside the caller-supplied call context. It first re-raises the current state so
        /// that listeners pick up the new IsOnlineMode value, then reconnects for the online modes
        /// or disconnects for the offline modes.
        /// </summary>
        private void UcSingleSignOnConnection_ConnectionAllowedByUserChanged(object a_sender, ATIsConnectionAllowedByUserChangedEventArgs a_e)
        {
            var contextCookie = m_callContextSetter.Invoke();
            try
            {
                RaiseStateChanged(ConnectionState, null);

                switch (a_e.ConnectionAllowedStateNew)
                {
                    case ATAllowedConnectionMode.Online:
                    case ATAllowedConnectionMode.ConnectionCurrentlyNotAvailable:
                        {
                            // Skips the reconnect while already connected or pending; this call
                            // does not take m_syncOpenClose.
                            if (ConnectionState != ATConnectionState.Connected && ConnectionState != ATConnectionState.ConnectionPending)
                            {
                                OpenConnection(false);
                            }
                        }
                        break;
                    case ATAllowedConnectionMode.ClientChangedToTemporaryOffline:
                    case ATAllowedConnectionMode.Offline:
                        {
                            // Tears down only if a connection exists or is in progress; it sends
                            // deinitialize to the server and raises Disconnecting, then
                            // NotConnected.
                            if (ConnectionState != ATConnectionState.NotConnected
                                && ConnectionState != ATConnectionState.Disconnecting)
                            {
                                var offlineMessage = ResX.Ids_ConnectionUserChangedToOfflineModeObj;
                                SetConnectionStateAndRaiseEvent(ATConnectionState.Disconnecting, new ATConnectionException(offlineMessage));
                                DisconnectFromServer(offlineMessage.Value, true);
                                SetConnectionStateAndRaiseEvent(ATConnectionState.NotConnected, new ATConnectionException(offlineMessage));
                            }
                        }
                        break;
                }
            }
            finally
            {
                m_callContextClearer.Invoke(contextCookie);
            }
        }

        public event EventHandler<ATConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary>
        /// On Connected, closes all connections held by the server info cache before notifying.
        /// IsOnlineMode is read at raise time. Exceptions thrown by listeners are logged and not
        /// passed on.
        /// </summary>
        private void RaiseStateChanged(ATConnectionState a_newConnectionState, Exception a_disconnectReason, bool a_userCanceled = false)
        {
            try
            {
                if(a_newConnectionState == ATConnectionState.Connected)
                {
                    m_serverInfoCache.CloseAllConnections();
                }
                var handler = ConnectionStateChanged;
                if (handler != null)
                {
                    handler.Invoke(this, new ATConnectionStateChangedEventArgs(a_newConnectionState, a_disconnectReason, false, a_userCanceled, IsOnlineMode));
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.WARNING(ex, null, ATLogLevel.Warning, "RaiseStateChanged", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasCltExport\\Connection\\Connector\\ATClientConnectorUcSso.cs", 771);
            }
        }

        #endregion

        #region Implementation of IATClientConnectorFastOpen

        /// <summary>
        /// Returns clones of both values when login data exists, and null for both otherwise.
        /// HandleOpenConnection always sets the login data and server data together, so the server
        /// data is present whenever the login data is.
        /// </summary>
        public void GetConnectionData(out ATServerAddressData a_serverData, out ATClientLoginData a_loginData)
        {
            if (ClientLoginData != null)
            {
                a_loginData = ClientLoginData.Clone();
                a_serverData = m_serverLoginData.Clone();
                return;
            }
            a_serverData = null;
            a_loginData = null;
        }

        #endregion
    }
}
