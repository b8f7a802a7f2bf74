/*
 * Client connector that opens a WCF connection either through a Windows-authenticated endpoint or
 * through a username endpoint, chosen by the login mode of its own login data. Open runs DoOpen,
 * which sets ConnectionPending, opens the endpoint, reloads connection settings from the server
 * info cache and records the username before setting Connected. Any failure closes the connection
 * again and is returned in the OpenConnectionResult instead of being thrown. Every state change
 * goes through SetConnectionState, which stores the last exception and raises
 * ConnectionStateChanged only when the state really changes. Faults reported by the base class
 * count only while the state is Connected.
 */
using CALBEREL.Atlas.Connection.DataTransfer;
using CALBEREL.Atlas.Connection.WcfExtensions;
using CALBEREL.Atlas.Log;
using System;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace CALBEREL.Atlas.Connection
{
    internal class ConnectorAuthentication<TContract> : ConnectorWcfBase<TContract>, IATClientConnector, IATClientDataTransferManagerSupport where TContract : class, IATServiceBaseContract
    {
        #region private fields

        /// <summary>
        /// Set from a_loginData.Clone() in the constructor and disposed in Dispose.
        /// GetConnectionData hands out further clones of it.
        /// </summary>
        private readonly ATClientLoginData m_loginData;
        private readonly ATServerAddressData m_serverData;
        private readonly Uri m_serverUri;
        /// <summary>
        /// Filled lazily by LoggedInUserInfo. TryToOpen resets it before each open so that user
        /// info from an earlier connection is not reused.
        /// </summary>
        private ATClientUserInfo m_clientUserInfo;
        private ATConnectionState m_clientConnectionState;
        private Exception  m_lastConnectionException;
        private string m_ucUsername;
        private readonly ATConnectionInformationServiceClientCache m_serverInfoCache;
        /// <summary>
        /// True only when the constructor created its own cache because none was passed in. Only
        /// then does RaiseStateChanged close the cache's connections once Connected is reached.
        /// </summary>
        private readonly bool m_createdServerInfoCache;
        #endregion private fields

        #region Implement 'IATClientConnector'

        public ATClientUserInfo LoggedInUserInfo
        {
            get
            {
                // Queries the server only while a connection exists and nothing is cached yet. A
                // failed call is logged and yields null, so the next read queries again.
                if ((m_clientUserInfo == null) && (Connection != null))
                {
                    try
                    {
                        m_clientUserInfo = Connection.GetCurrentUserInfo();
                    }
                    catch (Exception l_exc)
                    {
                        AtlasCltLog.Connection.WARNING(l_exc);
                        m_clientUserInfo = null;
                    }
                }
                return m_clientUserInfo;
            }
            private set { m_clientUserInfo = value; }
        }

        public ATClientConnectorInfoFlags ConnectorInfo
        {
            get { return ATClientConnectorInfoFlags.None; }
        }

        public bool? WasConnectedBeforeOnThisMachine
        {
            get { return null; }
        }

        public string UcUsername
        {
            get
            {
                // Falls back in order: the cached name, then the name from LoggedInUserInfo, then
                // the login data's name. The last one is returned without caching, so a later read
                // can still pick up the server's value.
                if (String.IsNullOrEmpty(m_ucUsername))
                {
                    ATClientUserInfo l_ucUser = LoggedInUserInfo;
                    if (l_ucUser != null)
                    {
                        m_ucUsername = l_ucUser.UcUsername;
                    }
                    if (String.IsNullOrEmpty(m_ucUsername))
                    {
                        return m_loginData.UcUsername;
                    }
                }
                return m_ucUsername;
            }
        }

        public ATServerAddressData ServerInfo
        {
            get
            {
                // Returns an empty ATServerAddressData rather than null when no server data is
                // held, otherwise a clone.
                if (m_serverData == null)
                {
                    return new ATServerAddressData();
                }
                return m_serverData.Clone();
            }
        }

        public ATConnectionState ConnectionState
        {
            get { return m_clientConnectionState; }
        }

        public string LastConnectionError
        {
            get
            {
                // Gives an empty string, not null, when no exception is stored. SetConnectionState
                // overwrites the stored exception on every call, including with null.
                if (m_lastConnectionException == null)
                    return string.Empty;
                return m_lastConnectionException.Message;
            }
        }

        ATClientVersionInfo IATClientConnector.ClientVersion
        {
            get { return ClientVersion; }
        }

        #endregion Implement 'IATClientConnector'

        #region Construction

        /// <summary>
        /// Builds the server URI and login data from the parameter object and passes on its version
        /// range. Param is set only on this path.
        /// </summary>
        public ConnectorAuthentication(ATClientConnectorWithCustomLoginParam a_param, object a_callbackObject, Func<object> a_callContextSetter, Action<object> a_callContextClearer, ATConnectionInformationServiceClientCache a_serverInfoCache)
            : this(a_param.CreateServerUri(), a_param.CreateLoginData(), a_callbackObject,
                   a_callContextSetter, a_callContextClearer, false, a_serverInfoCache, a_param.MinVersion, a_param.MaxVersion)
        {
            Param = a_param;
        }

        public ConnectorAuthentication(Uri a_serverUriData, ATClientLoginData a_loginData, object a_callbackObject, Func<object> a_callContextSetter, Action<object> a_callContextClearer, ATConnectionInformationServiceClientCache a_serverInfoCache, ATClientVersionInfo a_minVersion = ATClientVersionInfo.Version_7, ATClientVersionInfo a_maxVersion = ATClientVersionInfo.Version_124)
            : this(new ATServerAddressData(a_serverUriData), a_loginData, a_callbackObject, a_callContextSetter, a_callContextClearer, a_serverInfoCache, a_minVersion, a_maxVersion)
        {
        }

        internal ConnectorAuthentication(Uri a_serverUriData, ATClientLoginData a_loginData, object a_callbackObject, Func<object> a_callContextSetter, Action<object> a_callContextClearer, bool a_openConnectionJustForTest, ATConnectionInformationServiceClientCache a_serverInfoCache, ATClientVersionInfo a_minVersion = ATClientVersionInfo.Version_7, ATClientVersionInfo a_maxVersion = ATClientVersionInfo.Version_124)
            : this(new ATServerAddressData(a_serverUriData), a_loginData, a_callbackObject, a_callContextSetter, a_callContextClearer, a_openConnectionJustForTest, a_serverInfoCache, a_minVersion, a_maxVersion)
        {
        }

        public ConnectorAuthentication(ATServerAddressData a_serverData, ATClientLoginData a_loginData, object a_callbackObject, Func<object> a_callContextSetter, Action<object> a_callContextClearer, ATConnectionInformationServiceClientCache a_serverInfoCache, ATClientVersionInfo a_minVersion = ATClientVersionInfo.Version_7, ATClientVersionInfo a_maxVersion = ATClientVersionInfo.Version_124)
            : this(a_serverData, a_loginData, a_callbackObject, a_callContextSetter, a_callContextClearer, false, a_serverInfoCache, a_minVersion, a_maxVersion)
        {
        }

        private readonly object m_syncOnClosedByFault = new object();

        /// <summary>
        /// Every other constructor ends here, and a_serverData and a_loginData are dereferenced, so
        /// they must not be null. The base connector is asked to check the network interface state.
        /// When no cache is passed in, a private one is created and flagged.
        /// </summary>
        internal ConnectorAuthentication(ATServerAddressData a_serverData, ATClientLoginData a_loginData, object a_callbackObject, Func<object> a_callContextSetter, Action<object> a_callContextClearer, bool a_openConnectionJustForTest,
                                                                                                                                                                                        ATConnectionInformationServiceClientCache a_serverInfoCache, ATClientVersionInfo a_minVersion = ATClientVersionInfo.Version_7,
                                                                                                                                                                                        ATClientVersionInfo a_maxVersion = ATClientVersionInfo.Version_124)
            : base(a_callbackObject, a_callContextSetter, a_callContextClearer, a_minVersion, a_maxVersion, a_openConnectionJustForTest, ConnectorWcfBase<TContract>.ConnectorOptions.CheckNetworkInterfaceState)
        {
            if (a_serverInfoCache == null)
            {
                m_serverInfoCache = new ATConnectionInformationServiceClientCache();
                m_createdServerInfoCache = true;
            }
            else
            {
                m_serverInfoCache = a_serverInfoCache;
            }

            m_serverData = a_serverData;
            // Derived once from the server address. The endpoint URIs for both login paths and the
            // configuration lookup in TryToReloadConnectionSettings all use it.
            m_serverUri = ATServerAddressHelper.CreateUri(m_serverData.ServerAddress);

            m_loginData = a_loginData.Clone();
        }

        #endregion Construction

        #region Public methods

        public OpenConnectionResult Open()
        {
            return DoOpen();
        }

        public void Close(string a_disconnectReason = "", bool a_sendDeinitializeToServer = true)
        {
            // Calling Close again, or while a close is already running, does nothing.
            if (ConnectionState == ATConnectionState.Disconnecting || ConnectionState == ATConnectionState.NotConnected) return;

            // The reason text becomes the message of one exception. That exception is stored as
            // the last error and reported with Disconnecting and then with NotConnected.
            var l_disconnectException = new ATConnectionException(a_disconnectReason);
            SetConnectionState(ATConnectionState.Disconnecting, l_disconnectException);
            DoClose(l_disconnectException, a_sendDeinitializeToServer);
        }

        #endregion Public methods

        #region Private methods

        #region Open / Close

        private OpenConnectionResult DoOpen()
        {
            Exception l_exception = null;

            try
            {
                // A connector that is already connected is not opened again; the result carries
                // Connected and no exception.
                if (ConnectionState == ATConnectionState.Connected)
                {
                    return new OpenConnectionResult(ConnectionState);
                }

                SetConnectionState(ATConnectionState.ConnectionPending);

                TryToConnect();
                // LoggedInUserInfo was reset in TryToOpen, so this read queries the new
                // connection. An exception here is handled by the catch below like any other
                // connect failure.
                SetUcUsername(LoggedInUserInfo.UcUsername);

                SetConnectionState(ATConnectionState.Connected);
            }
            catch (Exception l_ex)
            {
                AtlasCltLog.Connection.WARNING(l_ex);
                l_exception = l_ex;
                // No deinitialize is sent after a failed open. The state ends as NotConnected with
                // this exception, and that state is what the returned result reports.
                DoClose(l_ex, false);
            }

            return new OpenConnectionResult(ConnectionState, l_exception);
        }

        private void DoClose(Exception a_disconnectException = null, bool a_sendDeinitializeToServer = true)
        {
            try
            {
                // If CloseConnection throws, the state is not set to NotConnected, and the
                // exception is only logged at info level.
                CloseConnection(a_sendDeinitializeToServer);
                SetConnectionState(ATConnectionState.NotConnected, a_disconnectException);
            }
            catch (Exception l_ex)
            {
                AtlasCltLog.Connection.INFO(l_ex);
            }
        }

        private void TryToConnect()
        {
            // Any login mode other than the three listed opens no endpoint.
            switch (m_loginData.LoginMode)
            {
                case ATClientLoginMode.WindowsIntegrated:
                case ATClientLoginMode.AutomaticLogon:
                    TryToOpenWindowsEndpoint();
                    break;

                case ATClientLoginMode.Atlas:
                    TryToOpenUsernameEndpoint();
                    break;
            }
        }

        private void TryToOpenWindowsEndpoint()
        {
            WindowsImpersonationContext l_impersonationContext = null;

            try
            {
                // Impersonation covers only the opening of the endpoint. The finally block undoes
                // it even when opening throws.
                if (m_loginData.WindowsIdentityForImpersonation != null)
                {
                    AtlasCltLog.Connection.TRACE("Impersonate Windows-User: " + m_loginData.WindowsIdentityForImpersonation.Name);
                    l_impersonationContext = m_loginData.WindowsIdentityForImpersonation.Impersonate();
                }

                TryToOpen("UCClientWindows", ATServerAddressHelper.CreateEndpointUri("{0}://{1}/AuthWindows/{2}", m_serverUri, typeof(TContract)));
            }
            finally
            {
                if (l_impersonationContext != null)
                {
                    l_impersonationContext.Undo();
                }
            }
        }

        private void TryToOpenUsernameEndpoint()
        {
            // Same as the Windows path, but against the AuthUsername endpoint and without
            // impersonation.
            TryToOpen("UCClientUsername", ATServerAddressHelper.CreateEndpointUri("{0}://{1}/AuthUsername/{2}", m_serverUri, typeof(TContract)));
        }

        private void TryToOpen(string a_endpointName, Uri a_endpointUri)
        {
            // The user-info reset, the open with the current client info and the settings reload
            // all run inside the helper, which also receives the endpoint URI. The reload happens
            // only after OpenConnection returns.
            ATClientConnectorAuthenticationHelper.CallOpenActionAndConvertExceptions(() =>
            {
                LoggedInUserInfo = null;
                OpenConnection(a_endpointName, a_endpointUri, m_clientInfo);
                TryToReloadConnectionSettings();
            }, a_endpointUri);
        }

        protected override void SetCredentials(ClientCredentials a_clientCredentialsToModify)
        {
            try
            {
                // Credentials are taken from m_loginData. A failure is logged and not rethrown, so
                // opening goes ahead with whatever credentials were already set.
                ATClientConnectorAuthenticationHelper.SetCredentials(a_clientCredentialsToModify, m_loginData);
            }
            catch (Exception l_exc)
            {
                AtlasCltLog.Connection.WARNING(l_exc);
            }
        }

        protected override void OnClosedByFault(Exception a_disconnectException = null)
        {
            // Don't set other state than ATConnectionState.Connected called by fault
            if (m_clientConnectionState != ATConnectionState.Connected) return;

            // The state is checked again under the lock because another fault may have changed it
            // after the unlocked check. This lets only one fault per connected period turn
            // Connected into NotConnected.
            lock (m_syncOnClosedByFault)
            {
                // Don't set other state than ATConnectionState.Connected called by fault
                if (m_clientConnectionState != ATConnectionState.Connected) return;

                // A fault with no exception still reports a non-null ATConnectionException.
                if (a_disconnectException == null)
                {
                    a_disconnectException = new ATConnectionException();
                }
                SetConnectionState(ATConnectionState.NotConnected, a_disconnectException, true);
            }
        }

        private void SetConnectionState(ATConnectionState a_newConnectionState, Exception a_exception = null, bool a_closedByFault = false)
        {
            // The exception is stored even when the state is unchanged. Repeating a state with a
            // new error therefore updates LastConnectionError without raising the event.
            m_lastConnectionException = a_exception;

            if (m_clientConnectionState == a_newConnectionState)
            {
                return;
            }

            m_clientConnectionState = a_newConnectionState;
            RaiseStateChanged(a_newConnectionState, a_exception, a_closedByFault);
        }

        #endregion Open / Close

        private void TryToReloadConnectionSettings()
        {
            ATClientConnectionConfigurationData l_connectionConfigurationData;

            // Looks up the configuration for m_serverUri with an empty second key. On a miss, the
            // lookup is only traced and the current configuration stays as it is.
            if (m_serverInfoCache.TryToGetConfiguration(m_serverUri, String.Empty, out l_connectionConfigurationData))
            {
                ATClientConnectionConfiguration.SetConfigurationData(l_connectionConfigurationData);
            }
            else
            {
                AtlasCltLog.Connection.TRACE("Konfigurationsdaten konnten nicht gesetzt werden.");
            }
        }

        private void SetUcUsername(string a_ucUsername)
        {
            m_ucUsername = a_ucUsername;
        }

        private void RaiseStateChanged(ATConnectionState a_newConnectionState, Exception a_disconnectException, bool a_closedByFault)
        {
            try
            {
                // Once Connected is reached, a cache this connector created itself has its
                // connections closed. A cache passed in by the caller is left alone.
                if (a_newConnectionState == ATConnectionState.Connected && m_createdServerInfoCache)
                {
                    m_serverInfoCache.CloseAllConnections();
                }

                // A local copy of the delegate guards against a concurrent unsubscribe. Handler
                // exceptions are logged and never reach the code that changed the state.
                EventHandler<ATConnectionStateChangedEventArgs> l_stateChanged = ConnectionStateChanged;
                if (l_stateChanged != null)
                {
                    var l_changedArgs = new ATConnectionStateChangedEventArgs(a_newConnectionState, a_disconnectException, false, false, true);
                    l_changedArgs.ClosedByFault = a_closedByFault;
                    l_stateChanged(this, l_changedArgs);
                }
            }
            catch (Exception l_ex)
            {
                AtlasCltLog.Connection.WARNING(l_ex);
            }
        }

        #endregion Private methods

        #region Implement 'IATClientConnector'

        public event EventHandler<ATConnectionStateChangedEventArgs> ConnectionStateChanged;

        public void GetConnectionData(out ATServerAddressData a_serverData, out ATClientLoginData a_loginData)
        {
            // Both outputs are clones, and m_serverData is dereferenced, so it must not be null
            // here.
            a_serverData = m_serverData.Clone();
            a_loginData = m_loginData.Clone();
        }

        /// <summary>
        /// The base class is disposed first, then the cloned login data.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            ATCSServices.SafeDispose(m_loginData);
        }

        public void SwitchToOnlineOrOffline(bool a_isConnectionAllowed)
        {
            // This connector has no offline mode: IsOnlineMode always returns true, and switching
            // always throws.
            throw new NotSupportedException("No support of SetConnectionAllowed. Please use 'Open' and 'Close'.");
        }

        public bool IsOnlineMode
        {
            get { return true; }
        }

        #endregion Implement 'IATClientConnector'

        private ATClientInfo m_clientInfo;

        /// <summary>
        /// Stored for the next open, where TryToOpen passes it to OpenConnection. It is also sent
        /// at once to a live connection; a failed update is logged and the stored value is kept.
        /// </summary>
        public void SetClientInfo(ATClientInfo a_clientInfo)
        {
            m_clientInfo = a_clientInfo;

            var l_myConnection = Connection;
            if (l_myConnection != null)
            {
                try
                {
                    l_myConnection.UpdateClientInfo(a_clientInfo);
                }
                catch (Exception l_ex)
                {
                    AtlasCltLog.Connection.ERROR(l_ex);
                }
            }
        }
    }
}
