/*
 * Wraps an IATClientConnector for one service contract type, keeps a shared connection-state
 * object up to date, and publishes the live connection, the callback object and the connection
 * services in a Unity container so other code can resolve them. Static factory methods build that
 * container and a callback dispatcher, and create a generic connector by reflection, for either
 * custom login or UC single sign-on. They usually wrap it in a connection-control decorator that
 * handles reconnects, then pass it to the constructor. Open, Close and RestartAsync share one lock
 * and a volatile started flag when they call the base connector. Every state change of the base
 * connector passes through m_connectorBase_ConnectionStateChanged, which republishes it, and
 * OpenAsync waits for that republished event to learn how an open ended.
 */
using System;
using System.ServiceModel.Channels;
using Unity;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection.DataTransfer;
using System.ServiceModel;
using System.Diagnostics;
using System.Reflection;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Connection.UcSingleSignOn;
using CALBEREL.Atlas.User;
using System.Linq;
using CALBEREL.Atlas.CredentialStore;

namespace CALBEREL.Atlas.Connection
{
    public class ATClientConnector : IDisposable, IATClientConnectionControl
    {
        /// <summary>
        /// Lock taken around every Open and Close of the base connector by Open, Close and
        /// RestartAsync, so those calls never run at the same time.
        /// </summary>
        private readonly object m_syncOpenClose = new object();
        private readonly Type m_contractType;
        private readonly IATClientConnector m_connectorBase;
        private ATClientConnectorCallbackObject m_callbackObject;
        private readonly ATClientConnectionErrorHandler m_clientConnectorErrorHandler;

        public IUnityContainer Unity { get; private set; }

        private OpenConnectionResult m_lastOpenConnectionResult;
        /// <summary>
        /// Records whether the caller wants the connection open. It is written before the lock is
        /// taken and read again inside it, so a Close that clears it while an Open or a restart
        /// waits for the lock makes that call skip opening.
        /// </summary>
        private volatile bool m_isStarted;

        /// <summary>
        /// Returns the explicitly set login data if there is any. Otherwise, when the base
        /// connector supports the data-transfer manager, it returns a password-less copy of the
        /// login data the connector currently holds. The custom-login factories set this property,
        /// while the single sign-on factory leaves it unset, so in that case it is read from the
        /// connector.
        /// </summary>
        public IATReadOnlyClientLoginData ClientLoginData
        {
            get
            {
                var actualLogin = m_connectorBase as IATClientDataTransferManagerSupport;  // NOSONAR
                if (actualLogin != null && m_clientLoginData == null)
                {
                    ATServerAddressData serverinfo;
                    ATClientLoginData clientlogininfo;
                    actualLogin.GetConnectionData(out serverinfo, out clientlogininfo);

                    // A new copy is returned on each read and never stored, so later changes to
                    // the connector's login data show up on the next read.
                    if (clientlogininfo != null)
                        return clientlogininfo.CloneWithoutPassword();
                }
                return m_clientLoginData;
            }

            set { m_clientLoginData = value; }
        }

        public IATClientConnectionStateInfo ConnectionStateInfo => m_connectionStateInfo;

        public ATConnectionState State => ConnectionStateInfo.ConnectionState;
        public bool? WasConnectedBeforeOnThisMachine => m_connectorBase.WasConnectedBeforeOnThisMachine;

        public string UcUsername => m_connectorBase.UcUsername;

        public string ConnectionSettingsTimeStamp => ATClientConnectorUcSsoConfigManager.Instance.SaveTimestamp;

        /// <summary>
        /// When set, Open copies this value onto the channel after each base Open call. The reopen
        /// in RestartAsync does not apply it.
        /// </summary>
        public TimeSpan? OperationTimeout { get; set; }

        /// <summary>
        /// Builds a display string for a connector. With a_withUsername it returns the
        /// user-and-host text only while the state is Connected. Any other state, a null connector
        /// or any exception (for example missing user or server info) falls through to the
        /// NotConnected text.
        /// </summary>
        public static string ConnectionStateDescription(ATClientConnector a_connector, bool a_withUsername = true)  // NOSONAR
        {
            try
            {
                if (a_connector != null)
                {
                    if (a_withUsername)
                    {
                        if (a_connector.State == ATConnectionState.Connected)
                            return ATConnectionState.Connected.ToStringWithUsername(a_connector.ConnectionStateInfo.UserInfo.Fullname, a_connector.ConnectionStateInfo.ServerInfo.CreateUri().Host);
                    }
                    else
                    {
                        // Without the username flag the state object's own description is used for
                        // every state, including states other than Connected.
                        return a_connector.ConnectionStateInfo.ConnectionStateDescription;
                    }
                }
            }
            catch { } // NOSONAR

            // Shared fallback: for example a connector in any state other than Connected, with
            // a_withUsername true, also ends up here.
            return ATConnectionState.NotConnected.ToStringWithUsername(null, null);
        }

        #region Konstruktor

        public ATClientConnector(Type a_contractType, IATClientConnector a_connectorBase, IUnityContainer a_unity)
        {
            m_contractType = a_contractType;
            Unity = a_unity;

            m_connectorBase = a_connectorBase;
            // Subscribed first, so no state change of the base connector is missed while the rest
            // of the constructor runs. Dispose removes this handler.
            m_connectorBase.ConnectionStateChanged += m_connectorBase_ConnectionStateChanged;


            // Erzeuge Callback-Objekt
            CreateCallbackObject();
            // The callback object must exist before this line because the state info is built with
            // it. User and server info fall back to placeholders while not yet connected.
            m_connectionStateInfo = new ATClientConnectorStateInfo(m_connectorBase.ConnectionState, GetClientUserInfo(), GetServerInfo(), m_callbackObject);

            // The cast yields null when the base connector does not support the data-transfer
            // manager, and the manager is created with that null.
            ATClientDataTransferManager dataTransferManager = new ATClientDataTransferManager(Unity, m_connectorBase as IATClientDataTransferManagerSupport);  // NOSONAR

            m_clientConnectorErrorHandler = new ATClientConnectionErrorHandler(this);

            // Registriere Service im Unity Container
            Unity.RegisterInstance(typeof(IATClientConnectionStateInfo), ConnectionStateInfo);
            // Registering these instances lets code holding only the container resolve the state,
            // the control interface, the error handler and the data-transfer manager of this
            // connector.
            Unity.RegisterInstance(typeof(IATClientConnectionControl), this);
            Unity.RegisterInstance(typeof(IATClientConnectionErrorHandler), m_clientConnectorErrorHandler);
            Unity.RegisterInstance(typeof(IATClientDataTransferManager), dataTransferManager);

            // Open generic mapping: any resolved ATContractWrapper<X,Y> is built as
            // ATContractWrapperClientImpl<X,Y>.
            Unity.RegisterType(typeof(ATContractWrapper<,>), typeof(ATContractWrapperClientImpl<,>));

            // Calculate current env version date as soon as connector was instantiated.
            ATVersionDateResolver.GetCurrentBuildDateAsync();
        }

        #endregion

        #region Consumer Members

        /// <summary>
        /// Synchronous open: blocks on OpenAsync. On an exception or any final state other than
        /// Connected, it optionally starts a background Close without waiting for it. It then
        /// either throws or returns a NotConnected result.
        /// </summary>
        public OpenConnectionResult OpenInstantly(bool a_closeOnFailure = true, bool a_throwError = true)
        {
            OpenConnectionResult result;

            try
            {
                result = OpenAsync().Result;
            }
            catch (Exception internalException)
            {
                AtlasCltLog.Connection.WARNING(internalException);

                if (a_closeOnFailure)
                    CloseAsync();

                if (a_throwError)
                    throw;

                return new OpenConnectionResult(ATConnectionState.NotConnected, internalException);
            }

            if (result.State != ATConnectionState.Connected)
            {
                if (a_closeOnFailure)
                    CloseAsync();

                if (a_throwError)
                {
                    // The failed result's exception is re-raised as a new exception of the first
                    // matching type, carrying the result's message and the original HResult. The
                    // checks run in this order, so the earliest matching type wins. Results with
                    // no exception, or of another type, end in ApplicationException.
                    var errorMessage = result.ErrorMessage ?? "ATClientConnector.OpenInstantly failed";

                    if (result.InternalException is ATClientConnectorAuthenticationFailedException)
                        throw new ATClientConnectorAuthenticationFailedException(errorMessage) { HResult = ((ATException)result.InternalException)!.HResult };

                    if (result.InternalException is ATClientConnectorServerUnavailableException)
                        throw new ATClientConnectorServerUnavailableException(errorMessage) { HResult = ((ATException)result.InternalException)!.HResult };

                    if (result.InternalException is ATConnectionException)
                        throw new ATConnectionException(errorMessage) { HResult = ((ATException)result.InternalException)!.HResult };

                    if (result.InternalException is ATUserExceptionInterlock)
                        throw new ATUserExceptionInterlock(errorMessage) { HResult = ((ATException)result.InternalException)!.HResult };

                    if (result.InternalException is ATUserException)
                        throw new ATUserException(errorMessage) { HResult = ((ATException)result.InternalException)!.HResult };

                    throw new ApplicationException(errorMessage);
                }
            }

            return result;
        }

        /// <summary>
        /// Opens the connection and returns the first Connected or NotConnected state reported by
        /// the state object during the attempt. When already connected, it returns the result
        /// cached from the last open instead of opening again.
        /// </summary>
        public async Task<OpenConnectionResult> OpenAsync()
        {
            TaskCompletionSource<OpenConnectionResult> completionSource = new TaskCompletionSource<OpenConnectionResult>();
            // Intermediate states are ignored. Once the task has a result, later events are
            // dropped, so only the first final state counts.
            EventHandler<ATConnectionStateChangedEventArgs> del = (a_sender, a_args) =>
            {
                if (a_args.State == ATConnectionState.NotConnected ||
                    a_args.State == ATConnectionState.Connected)
                {
                    if (!completionSource.Task.IsCompleted)
                    {
                        OpenConnectionResult result = new OpenConnectionResult(a_args.State, a_args.InternalException, a_args.AutoReconnectLater, a_args.UserCanceled);
                        completionSource.TrySetResult(result);
                    }
                }
            };

            OpenConnectionResult finalOpenConnectionResult;

            try
            {
                // Subscribed before Open starts, so a final state raised while Open runs is still
                // caught. The finally block always unsubscribes.
                m_connectionStateInfo.ConnectionStateChanged += del;

                if (m_connectionStateInfo.ConnectionState == ATConnectionState.Connected)
                {
                    finalOpenConnectionResult = m_lastOpenConnectionResult;
                }
                else
                {
                    // Starte Verbindung (Open) wenn Verbindung noch nicht hergestellt wurde
                    Task<OpenConnectionResult> taskOpenAsync = Task.Run(() => Open());

                    // Checked again after Open is started, in case the state became Connected in
                    // the meantime. The last cached result is then returned.
                    if (m_connectionStateInfo.ConnectionState == ATConnectionState.Connected)
                    {
                        finalOpenConnectionResult = m_lastOpenConnectionResult;
                    }
                    else
                    {
                        // Waiting for Open first and then for the event means the result comes
                        // from the state event, with its AutoReconnectLater and UserCanceled
                        // flags, rather than from Open's return value.
                        await taskOpenAsync.ContinueWithThreadPool();
                        finalOpenConnectionResult = await completionSource.Task.ContinueWithThreadPool();
                    }
                }
            }
            finally
            {
                m_connectionStateInfo.ConnectionStateChanged -= del;
            }

            // Cached so a later OpenAsync on an already connected instance can return the same
            // result.
            m_lastOpenConnectionResult = finalOpenConnectionResult;

            return finalOpenConnectionResult;
        }

        public TimeSpan? GetOperationTimeout()
        {
            // Null when there is no base connector or no connection. The connection object is cast
            // to the WCF IContextChannel interface to read its timeout.
            return ((IContextChannel)m_connectorBase?.Connection)?.OperationTimeout;
        }

        public void SetOperationTimeout(TimeSpan timeout)
        {
            // Does nothing when there is no live connection. OperationTimeout sets the timeout
            // applied by the next Open.
            if (m_connectorBase?.Connection != null)
            {
                ((IContextChannel)m_connectorBase.Connection).OperationTimeout = timeout;
            }
        }

        /// <summary>
        /// Marks the connection as wanted and opens the base connector under the lock. Exceptions
        /// are logged and returned as a NotConnected result rather than thrown.
        /// </summary>
        public OpenConnectionResult Open()
        {
            OpenConnectionResult result;

            try
            {
                m_isStarted = true;

                lock (m_syncOpenClose)
                {
                    // False here only if a Close cleared the flag after the assignment above. The
                    // current state is then reported without opening.
                    if (m_isStarted)
                    {
                        result = m_connectorBase.Open();

                        if (OperationTimeout.HasValue)
                            ((IContextChannel)m_connectorBase.Connection).OperationTimeout = OperationTimeout.Value;
                    }
                    else
                    {
                        result = new OpenConnectionResult(m_connectionStateInfo.ConnectionState);
                    }
                }
            }
            catch (Exception internalException)
            {
                AtlasCltLog.Connection.WARNING(internalException);
                return new OpenConnectionResult(ATConnectionState.NotConnected, internalException);
            }

            // Failures are not cached here, because the catch block returns early.
            m_lastOpenConnectionResult = result;
            return result;
        }

        /// <summary>
        /// Closes and, after a delay, reopens a connection that is currently Connected. It returns
        /// at once in any other state, and it logs every exception instead of throwing.
        /// </summary>
        internal async Task RestartAsync(string a_disconnectMessage, TimeSpan? a_timeBeforeReconnect = null)
        {
            // Only restart if we are currently connected - if we aren't anymore, the connection is gone, so we stop the restart
            try
            {
                if (m_connectionStateInfo.ConnectionState != ATConnectionState.Connected)
                    return;

                var closeCompletion = new TaskCompletionSource<bool>();
                // The close runs on the state object's task queue. The completion source lets this
                // method wait until that queued close has run.
                m_connectionStateInfo.AddToTaskQueue(() =>
                {
                    try
                    {
                        AtlasCltLog.Connection.TRACE("Restart Connection: Closing");
                        lock (m_syncOpenClose)
                        {
                            m_connectorBase.Close(a_disconnectMessage, true);
                        }
                        AtlasCltLog.Connection.TRACE("Restart Connection: Closed.");
                    }
                    finally
                    {
                        // Set in finally so the wait below ends even when the close throws.
                        closeCompletion.SetResult(true);
                    }
                });

                await closeCompletion.Task;

                // Default delay is 5000 ms. For example, a_timeBeforeReconnect of 30 seconds waits
                // 30 s before reopening.
                if (a_timeBeforeReconnect != null)
                    await Task.Delay(a_timeBeforeReconnect.Value).ContinueWithThreadPool();
                else
                    await Task.Delay(5000).ContinueWithThreadPool();

                // A Close called during the delay clears the flag, and the restart then ends
                // closed without reopening. The flag is read again inside the lock for a Close
                // that arrives while waiting for it.
                if (m_isStarted)
                {
                    AtlasCltLog.Connection.TRACE("Restart Connection: Opening...");
                    lock (m_syncOpenClose)
                    {
                        if (m_isStarted)
                            m_connectorBase.Open();
                    }
                    AtlasCltLog.Connection.TRACE("Restart Connection: Opend.");
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.WARNING(ex);
            }
        }

        /// <summary>
        /// Runs Close on a task from the default factory. Its exceptions show up in the returned
        /// task rather than in the caller.
        /// </summary>
        public Task CloseAsync(string a_disconnectReason = "")
        {
            return Task.Factory.StartNew(() => Close(a_disconnectReason));
        }

        /// <summary>
        /// Clears the started flag before taking the lock, so any Open or restart waiting for the
        /// lock skips its open. Exceptions are logged together with the reason and rethrown.
        /// </summary>
        public void Close(string a_disconnectReason = "")
        {
            try
            {
                m_isStarted = false;

                lock (m_syncOpenClose)
                {
                    // Skipped when an Open set the flag again between the assignment and the lock.
                    // That later Open then takes effect instead.
                    if (!m_isStarted)
                        m_connectorBase.Close(a_disconnectReason, true);
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.WARNING("DisconnectReason: {0} Exception: {1}", a_disconnectReason, ex);
                throw;
            }
        }

        /// <summary>
        /// Unsubscribes from the base connector, then disposes it and the Unity container, and
        /// clears Unity. Any exception is logged at trace level and swallowed, as the German
        /// comment requires.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (m_connectorBase != null)
                {
                    m_connectorBase.ConnectionStateChanged -= m_connectorBase_ConnectionStateChanged;
                    m_connectorBase.Dispose();
                }

                Unity?.Dispose();
                Unity = null;
            }
            catch (Exception ex)
            {
                // Dispose immer aufrufen -> es darf keine Exception geworfen werden!
                AtlasCltLog.Connection.TRACE(ex);
            }
        }

        #endregion

        #region Callback Members

        /// <summary>
        /// The two handlers react to server callbacks: a server-initiated close, and changed
        /// server-info state flags.
        /// </summary>
        private void CreateCallbackObject()
        {
            m_callbackObject = new ATClientConnectorCallbackObject();
            m_callbackObject.OnConnectionClosingByServer += m_baseCallbackObject_OnConnectionClosingByServer;
            m_callbackObject.OnServerInfoStateFlagsChanged += m_baseCallbackObject_OnServerInfoStateFlagsChanged;
        }

        /// <summary>
        /// Handles every base state change. On Connected it refreshes user, server and session
        /// data, publishes the new connection and the callback object in Unity, and resets the
        /// error handler's flag. Every state, Connected or not, is then raised again through the
        /// state object.
        /// </summary>
        private void m_connectorBase_ConnectionStateChanged(object a_sender, ATConnectionStateChangedEventArgs a_args)
        {
            if (a_args.State == ATConnectionState.Connected)
            {
                m_connectionStateInfo.UserInfo = GetClientUserInfo();
                m_connectionStateInfo.ServerInfo = GetServerInfo();
                m_connectionStateInfo.WcfSessionId = GetSessionId();

                RegisterConnection(m_contractType, m_connectorBase.Connection);
                RegisterCallback();

                m_clientConnectorErrorHandler.ResetInitiatedFlag();
            }

            // Passed to the state object as a way to close this connector. Exceptions from Close
            // are swallowed there.
            Action closeConnection = () =>
            {
                try
                {
                    Close("");
                }
                catch { } // NOSONAR
            };

            m_connectionStateInfo.RaiseConnectionStateChanged(a_args, m_connectorBase.ClientVersion, closeConnection);
        }

        /// <summary>
        /// Reads the WCF input session id of the current channel. It returns an empty string when
        /// there is no connection or when reading fails, for example when the connection is not an
        /// IClientChannel.
        /// </summary>
        private string GetSessionId()
        {
            try
            {
                if (m_connectorBase != null && m_connectorBase.Connection != null)
                {
                    IClientChannel outputChannel = (IClientChannel)m_connectorBase.Connection;

                    if (outputChannel != null)
                    {
                        string wcpSessionId = outputChannel.InputSession.Id;
                        return wcpSessionId;
                    }
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Registers the same connection object under each interface that Type.GetInterfaces
        /// returns for the contract. For an interface contract that means the interfaces it
        /// inherits, not the contract type itself.
        /// </summary>
        private void RegisterConnection(Type a_contractType, object a_connection)
        {
            foreach (Type interfaceType in a_contractType.GetInterfaces())
            {
                AtlasCltLog.Connection.TRACE("Register Interface: " + interfaceType.Name);
                Unity.RegisterInstance(interfaceType, a_connection);
            }
        }

        /// <summary>
        /// Failures are logged and not rethrown, so state-change handling goes on even if the
        /// callback cannot be registered.
        /// </summary>
        private void RegisterCallback()
        {
            try
            {
                Unity.RegisterInstance(typeof(IATServiceBaseCallbackContract), m_callbackObject);
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.ERROR(ex);
            }
        }

        /// <summary>
        /// A close requested by the server: a decorated connector closes and schedules a reconnect
        /// after the server's number of seconds, while any other connector just closes.
        /// </summary>
        private void m_baseCallbackObject_OnConnectionClosingByServer(object a_sender, ATClientConnectorCallbackObject.ConnectionClosingByServerEventArgs a_e)
        {
            try
            {
                // Let the connector figure out how the connection should be closed
                if (m_connectorBase is ATClientConnectorConnectionControlDecorator closeControl)
                    closeControl.CloseAndReconnectLater(a_e.DisconnectReason, false, a_e.ReconnectTryInSeconds);
                else
                    m_connectorBase.Close(a_e.DisconnectReason, false);
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.ERROR(ex);
            }
        }

        /// <summary>
        /// Closes the connection only when both conditions hold. For example, flags without
        /// IsActive on a connector using a manually set server leave the connection open.
        /// </summary>
        private void m_baseCallbackObject_OnServerInfoStateFlagsChanged(object a_sender, ATServerInfoStateFlags a_serverInfoStateFlags)
        {
            try
            {
                // ServerInfo wurde vom Server als nicht mehr aktiv markiert. Unser UC-Server connected sich als Client zum UCServerClient und liefert dann die Flag der Verbindung.
                // Auf diese Art erkennt der Server eine NICHT aktive ServerInfo.

                AtlasCltLog.Connection.TRACE("ServerInfoStateFlags wurden geändert. Neue Flags: {0}", a_serverInfoStateFlags);


                if (!a_serverInfoStateFlags.HasFlag(ATServerInfoStateFlags.IsActive) &&  // NOSONAR
                    m_connectorBase.ConnectorInfo.HasFlag(ATClientConnectorInfoFlags.UseAutoDiscoveredServer))
                {
                    AtlasCltLog.Connection.TRACE("Verbindung wird beendet, da eine automatische Anmeldung beim Server nicht mehr möglich ist.", a_serverInfoStateFlags);
                    m_connectorBase.Close("", true);
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.ERROR(ex);
            }
        }

        #endregion

        /// <summary>
        /// While connected it prefers the connector's cached logged-in user and otherwise asks the
        /// connection. In any other state, or if both yield null, it builds a placeholder with the
        /// UC username and the current resource culture.
        /// </summary>
        private ATClientUserInfo GetClientUserInfo()
        {
            ATClientUserInfo clientUserInfo = null;

            if (m_connectorBase.ConnectionState == ATConnectionState.Connected)
                clientUserInfo = m_connectorBase.LoggedInUserInfo ?? m_connectorBase.Connection.GetCurrentUserInfo();

            return clientUserInfo ?? new ATClientUserInfo(ATGuid.EmptyGuid(), m_connectorBase.UcUsername, string.Empty, ATResourceServices.CurrentResourceCultureInfo);
        }

        private IATReadOnlyClientLoginData m_clientLoginData;
        /// <summary>
        /// Created once in the constructor and shared. Events, user, server and session data of
        /// this connector all go through it.
        /// </summary>
        private readonly ATClientConnectorStateInfo m_connectionStateInfo;

        /// <summary>
        /// Never returns null: without a connector or server info it returns a default
        /// ATServerAddressData.
        /// </summary>
        private ATServerAddressData GetServerInfo()
        {
            ATServerAddressData serverInfo = null;

            if (m_connectorBase != null)
                serverInfo = m_connectorBase.ServerInfo;

            return serverInfo ?? new ATServerAddressData();
        }


        public void SwitchToOnlineOrOffline(bool a_isOnline)
        {
            m_connectorBase.SwitchToOnlineOrOffline(a_isOnline);
        }

        public bool IsOnlineMode => m_connectorBase.IsOnlineMode;



        #region Helper Functions

        public static ATClientConnector CreateWithCustomLogin<TContract>(string a_serverUri, ATClientLoginData a_clientLoginData, bool a_automaticReconnect = true, bool a_ignoreTrafficShaping = false) where TContract : class, IATServiceBaseContract
        {
            return CreateWithCustomLogin(typeof(TContract), a_serverUri, a_clientLoginData, a_automaticReconnect, a_ignoreTrafficShaping);
        }

        /// <summary>
        /// Builds a custom-login connector for a server URI. The container is put on the call
        /// context, and the connector receives a pair of actions: one puts the container on the
        /// call context and returns true, the other removes it again.
        /// </summary>
        public static ATClientConnector CreateWithCustomLogin(Type a_contractType, string a_serverUri, ATClientLoginData a_clientLoginData, bool a_automaticReconnect = true, bool a_ignoreTrafficShaping = false)
        {
            IUnityContainer unity = ATThreadSafeUnityContainer.Create();
            unity.SetToCallContext();
            ATClientBaseCallbackDispatcher callbackDispatcher = CreateCallbackDispatcher(a_contractType, unity);

            Func<object> doInnerAction = () =>
            {
                unity.SetToCallContext();
                return true;
            };

            Action<object> doFinalAction = (a_t) =>
            {
                unity.RemoveFromCallContext();
            };

            var serverUri = ATServerAddressHelper.CreateUri(a_serverUri);

            ATConnectionInformationServiceClientCache? serverInfoCache = new();   // NOSONAR
            IATClientConnector connectorBase;

            try
            {
                // The connector type is closed over the contract type at runtime and given the
                // client version range Version_7 to Version_124.
                connectorBase = (IATClientConnector)Activator.CreateInstance(typeof(ConnectorAuthentication<>).MakeGenericType(a_contractType), serverUri, a_clientLoginData, callbackDispatcher, doInnerAction, doFinalAction, serverInfoCache, ATClientVersionInfo.Version_7, ATClientVersionInfo.Version_124);
            }
            catch (Exception ex)
            {
                // Activator wraps constructor exceptions. The inner one is rethrown so callers see
                // the connector's own exception type.
                if (ex.InnerException != null)
                    throw ex.InnerException;

                throw;
            }

            // Here the connector is always wrapped in the decorator. Only its options depend on
            // the two flags.
            connectorBase = CreateConnectionControlDecorator(connectorBase, serverInfoCache, a_automaticReconnect, a_ignoreTrafficShaping);

            ATClientConnector connector = new ATClientConnector(a_contractType, connectorBase, unity)
            {
                ClientLoginData = a_clientLoginData
            };

            return connector;
        }

        public static ATClientConnector CreateWithCustomLogin<TContract>(string a_serverHost = "localhost", string a_user = "admin", string a_password = "admin", bool a_commandLineOverwrite = true, bool a_automaticReconnect = true,
                                                      ATClientVersionInfo a_minVersion = ATClientVersionInfo.Version_7, ATClientVersionInfo a_maxVersion = ATClientVersionInfo.Version_124, int a_serverPort = 2230) where TContract : class, IATServiceBaseContract
        {
            return CreateWithCustomLogin(typeof(TContract), a_serverHost, a_user, a_password, a_commandLineOverwrite, a_automaticReconnect, a_minVersion, a_maxVersion, a_serverPort, false);
        }

        public static ATClientConnector CreateWithCustomLogin(Type a_contractType, string a_serverHost = "localhost", string a_user = "admin", string a_password = "admin", bool a_commandLineOverwrite = true, bool a_automaticReconnect = true,
                                                              ATClientVersionInfo a_minVersion = ATClientVersionInfo.Version_7, ATClientVersionInfo a_maxVersion = ATClientVersionInfo.Version_124,
                                                              int a_serverPort = 2230, bool a_ignoreTrafficShaping = false)
        {
            var parameters = new ATClientConnectorWithCustomLoginParam(a_contractType)
            {
                ServerHost = a_serverHost,
                User = a_user,
                Password = a_password,
                CommandLineOverwrite = a_commandLineOverwrite,
                AutomaticReconnect = a_automaticReconnect,
                MinVersion = a_minVersion,
                MaxVersion = a_maxVersion,
                ServerPort = a_serverPort,
                IgnoreTrafficShaping = a_ignoreTrafficShaping
            };

            return CreateWithCustomLogin(parameters);
        }

        /// <summary>
        /// Parameter-based custom login. It uses the caller's container when one is given.
        /// Command-line flags may override host, port, user and password, and these changes are
        /// written back into a_param.
        /// </summary>
        public static ATClientConnector CreateWithCustomLogin(ATClientConnectorWithCustomLoginParam a_param)
        {
            IUnityContainer? unity = a_param.Unity ?? ATThreadSafeUnityContainer.Create(); // Die Übergabe eines Unity Containers ist nun möglich. Wird keinen mitgegeben, dann erzeuge einen eigenen.
            unity.SetToCallContext();
            ATClientBaseCallbackDispatcher callbackDispatcher = CreateCallbackDispatcher(a_param.ContractType, unity);

            Func<object> doInnerAction = () =>
            {
                unity.SetToCallContext();
                return true;
            };

            Action<object> doFinalAction = (a_t) =>
            {
                unity.RemoveFromCallContext();
            };

            // Commandline Overwrite
            if (a_param.CommandLineOverwrite)
            {
                ATCommandLine? commandline = new ATCommandLine(Environment.CommandLine);

                // Flags match case-insensitively, and only the first flag of each name is used.
                // For example, a port flag with argument 2231 replaces the default 2230.
                var serverFlag = commandline.Flags.FirstOrDefault(x => x.IsFlagIgnoreCase("server"));

                if (serverFlag != null)
                    a_param.ServerHost = serverFlag.Argument;

                var portFlag = commandline.Flags.FirstOrDefault(x => x.IsFlagIgnoreCase("port"));

                // Convert.ToInt32 throws a FormatException for a non-numeric port argument, before
                // any connector is created.
                if (portFlag != null)
                    a_param.ServerPort = Convert.ToInt32(portFlag.Argument);

                var userFlag = commandline.Flags.FirstOrDefault(x => x.IsFlagIgnoreCase("user"));

                if (userFlag != null)
                    a_param.User = userFlag.Argument;

                var passwordFlag = commandline.Flags.FirstOrDefault(x => x.IsFlagIgnoreCase("password"));

                if (passwordFlag != null)
                    a_param.Password = passwordFlag.Argument;
            }

            var serverInfoCache = new ATConnectionInformationServiceClientCache();
            // Login data for the ClientLoginData property, holding the password as a SecureString.
            // The connector itself is built from a_param.
            ATClientLoginData clientLoginInfo = new ATClientLoginData(ATClientLoginMode.Atlas, a_param.User)
            {
                Password = CredentialStoreHelper.CreateSecureStringFromString(a_param.Password)
            };

            IATClientConnector? connectorBase = null;
            try
            {
                connectorBase = (IATClientConnector)Activator.CreateInstance(typeof(ConnectorAuthentication<>).MakeGenericType(a_param.ContractType), a_param, callbackDispatcher, doInnerAction, doFinalAction, serverInfoCache);
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;

                throw;
            }

            connectorBase = CreateConnectionControlDecorator(connectorBase, serverInfoCache, a_param.AutomaticReconnect, a_param.IgnoreTrafficShaping);

            ATClientConnector connector = new ATClientConnector(a_param.ContractType, connectorBase, unity)
            {
                ClientLoginData = clientLoginInfo
            };

            return connector;
        }

        public static ATClientConnector CreateWithUcSingleSignOn<TContract>(IATConnectionDialogHandler a_connectionDialogHandler, bool a_automaticReconnect = true) where TContract : class, IATServiceBaseContract
        {
            return CreateWithUcSingleSignOn(typeof(TContract), a_connectionDialogHandler, a_automaticReconnect);
        }

        public static ATClientConnector CreateWithUcSingleSignOn(Type a_contractType,
            IATConnectionDialogHandler a_connectionDialogHandler, bool a_automaticReconnect = true)
        {
            var parameters = new ATClientConnectorWithUcSsoLoginParam(a_contractType)
            {
                ConnectionDialogHandler = a_connectionDialogHandler,
                AutomaticReconnect = a_automaticReconnect
            };

            return CreateWithUcSingleSignOn(parameters);
        }

        /// <summary>
        /// UC single sign-on connector. Its single sign-on service is published in Unity.
        /// ClientLoginData is not set, so that getter reads it from the connector.
        /// </summary>
        public static ATClientConnector CreateWithUcSingleSignOn(ATClientConnectorWithUcSsoLoginParam a_param)
        {
            IUnityContainer unity = a_param.Unity ?? ATThreadSafeUnityContainer.Create(); // Die Übergabe eines Unity Containers ist nun möglich. Wird keinen mitgegeben, dann erzeuge einen eigenen.  
            unity.SetToCallContext();
            ATClientBaseCallbackDispatcher callbackDispatcher = CreateCallbackDispatcher(a_param.ContractType, unity);

            ATConnectionInformationServiceClientCache serverInfoCache = new ATConnectionInformationServiceClientCache();

            Func<object> doInnerAction = () =>
            {
                unity.SetToCallContext();
                return true;
            };

            Action<object> doFinalAction = (a_t) =>
            {
                unity.RemoveFromCallContext();
            };

            IATClientConnector connectorBase = null;
            try
            {
                var type = typeof(ConnectorUcSingleSignOn<>).MakeGenericType(a_param.ContractType);

                connectorBase = (IATClientConnector)Activator.CreateInstance(type, callbackDispatcher, doInnerAction, doFinalAction, a_param.ConnectionDialogHandler, serverInfoCache);
                // Failures inside this call are logged there and do not reach the catch below.
                AddUcSingleSignOnServiceToUnity(type, connectorBase, unity);
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;

                throw;
            }

            // Unlike CreateConnectionControlDecorator, the wrapper is added only when reconnect is
            // wanted. It also reacts to network state changes and has no traffic-shaping option.
            // Without reconnect the raw connector is used.
            if (a_param.AutomaticReconnect)
            {
                connectorBase = new ATClientConnectorConnectionControlDecorator(connectorBase,
                    ATClientConnectorConnectionControlDecorator.ReconnectOptions.OnlyIfNoAuthenticationErrorOccured
                    | ATClientConnectorConnectionControlDecorator.ReconnectOptions.WithNetworkStateChange
                    | ATClientConnectorConnectionControlDecorator.ReconnectOptions.TryToReconnect, serverInfoCache);
            }

            ATClientConnector connector = new ATClientConnector(a_param.ContractType, connectorBase, unity);
            return connector;
        }

        /// <summary>
        /// Reads the single sign-on service property by name via reflection and registers the value
        /// only when it implements IATUcSingleSignOnService. A missing property or any other error
        /// is logged as a warning.
        /// </summary>
        private static void AddUcSingleSignOnServiceToUnity(Type a_type, object a_clientConnector, IUnityContainer a_unityContainer)
        {
            try
            {
                PropertyInfo propInfo = a_type.GetRuntimeProperty(nameof(ConnectorUcSingleSignOn<IATServiceBaseContract>.UcSingleSignOnService));

                if (propInfo.GetValue(a_clientConnector) is IATUcSingleSignOnService ucSingleSignOnService)
                    a_unityContainer.RegisterInstance(typeof(IATUcSingleSignOnService), ucSingleSignOnService);
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.WARNING(ex);
            }
        }

        /// <summary>
        /// Builds the reconnect options and always wraps the connector. For example, reconnect true
        /// with traffic shaping not ignored gives TryToReconnect,
        /// OnlyIfNoAuthenticationErrorOccured and InspectTrafficShaping. Both false gives
        /// InspectTrafficShaping only, and reconnect false with shaping ignored gives None.
        /// </summary>
        private static IATClientConnector CreateConnectionControlDecorator(IATClientConnector a_internalConnector, ATConnectionInformationServiceClientCache a_serverInfoCache, bool a_automaticReconnect, bool a_ignoreTrafficShaping)
        {
            var reconnectOptions = ATClientConnectorConnectionControlDecorator.ReconnectOptions.None;

            if (a_automaticReconnect)
            {
                reconnectOptions |= ATClientConnectorConnectionControlDecorator.ReconnectOptions.TryToReconnect;
                reconnectOptions |= ATClientConnectorConnectionControlDecorator.ReconnectOptions.OnlyIfNoAuthenticationErrorOccured;
            }

            if (!a_ignoreTrafficShaping)
                reconnectOptions |= ATClientConnectorConnectionControlDecorator.ReconnectOptions.InspectTrafficShaping;

            return new ATClientConnectorConnectionControlDecorator(a_internalConnector, reconnectOptions, a_serverInfoCache);
        }

        public void SetClientInfo(ATClientInfo a_clientInfo)
        {
            m_connectorBase.SetClientInfo(a_clientInfo);
        }

        /// <summary>
        /// The dispatcher is built from the contract type and the container. The factories create
        /// it before the connector and pass it to the connector's constructor.
        /// </summary>
        private static ATClientBaseCallbackDispatcher CreateCallbackDispatcher(Type a_contractType, IUnityContainer a_unity)
        {
            ATClientBaseCallbackDispatcher result = ATClientBaseCallbackDispatcher.Create(a_contractType, a_unity);

            return result;
        }

        [Conditional("DEBUG")]
        private static void CheckContracts(Type a_contractType)
        {
        }

        #endregion
    }
}
