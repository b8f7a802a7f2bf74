/*
 * Holds an adapter configuration on the server side and pushes it, serialized to bytes, to a
 * separate configuration process over a lazily created connection proxy. Setup calls such as
 * InitializeSourceDataConnection first send the configuration if it has not been sent, then take a
 * channel from the proxy and call the process through it. Each channel request hands the proxy
 * callbacks that replay the last sent bytes through SetConfigurationBytes. The proxy and the
 * sent-bytes field are shared state guarded by m_lock. The proxy is torn down on Dispose,
 * BeginDeinitialize and OnVDirStopping.
 */
using System;
using System.ServiceModel;
using System.Threading;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.ExternalProcess.Shared;
using CALBEREL.Atlas.ExternalProcess.Server;

using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.ExternalProcess.Shared;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    /// <summary>
    /// Derived classes supply the WCF contract type; the constraint lets default(T) be null, which
    /// the channel functions return when no proxy or channel is available.
    /// </summary>
    public abstract class VDServerConfigAutoConnectionAdapterBase2<TAdapterAdminConfigContract> : VDAdapterConfigBaseEx, IServerSingleProcessConfigAdapterCallback, IDisposable
        where TAdapterAdminConfigContract : class, IVDAdapterAdminConfigProcess
    {
        #region Member variables

        /// <summary>
        /// Created on first demand by GetConnectionProxy and set back to null when closed or found
        /// disposed; readers copy it to a local first so a concurrent reset cannot null it between
        /// check and use.
        /// </summary>
        private VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract> m_connectionProxy = null;
        /// <summary>
        /// Stored by reference, not copied, both here and in SendConfiguration, so later edits
        /// through SetCurrentMapping change this same object.
        /// </summary>
        private VDAdapterSerial m_configuration = null;
        /// <summary>
        /// Serialized form of the configuration last handed to sendConfigurationBytes; every later
        /// GetChannel passes it to the proxy so a channel can be given these bytes again. It stays
        /// null until the first send.
        /// </summary>
        private byte[] m_configurationLastSent = null;

        /// <summary>
        /// Set only after SendConfiguration returns true and cleared by
        /// InvalidateCurrentConfiguration; while true, SendActualConfigurationIfNeeded sends
        /// nothing.
        /// </summary>
        private bool m_configForMappingWasSent = false;
        #endregion

        #region Construction

        /// <summary>
        /// Registration with VDStopNotifier happens only here, while DisposeConnectionProxy
        /// unregisters, so after BeginDeinitialize or Dispose the instance is no longer registered
        /// even if initialized again.
        /// </summary>
        protected VDServerConfigAutoConnectionAdapterBase2(IVDVirtualDirectory a_vd, VDAdapterSerial a_config, string a_processName, object a_callbackObject, IATLog a_logger)
            : base(a_vd, a_logger)
        {
            m_configuration = a_config;
            ProcessName = a_processName;
            CallbackObject = a_callbackObject;
            VDStopNotifier.Register(this);
        }


        #endregion

        #region Dispose

        public override void Dispose()
        {
            //Call the dispose method of the underlying object
            if (m_disposed)
                return;
            // Checked once without the lock for a cheap early return and again inside it, so two
            // concurrent callers cannot both close the proxy.
            lock (m_lock)
            {
                if (m_disposed)
                    return;
                m_disposed = true;
                DisposeConnectionProxy();
            }
        }

        /// <summary>
        /// Unregisters from the stop notifier before closing the proxy; any exception from either
        /// step is logged as a warning and not thrown.
        /// </summary>
        protected void DisposeConnectionProxy()
        {
            try
            {
                ClearEventVDStopNotifierSafe();
                CloseConnectionProxySafe();
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
        }

        protected void ClearEventVDStopNotifierSafe()
        {
            try
            {
                VDStopNotifier.Unregister(this);
            }
            catch { }
        }

        #endregion Dispose

        #region Properties

        protected object CallbackObject { get; set; } = null;

        protected IATLoggingEx ProcessLogging { get; set; } = null;

        protected string ProcessName { get; set; } = null;

        #endregion Properties

        #region IVDAdapterAdminConfigProcess implementation

        /// <summary>
        /// Opens the channel if needed; the result is null when no proxy could be started, the
        /// retry limit is reached or channel creation threw.
        /// </summary>
        public TAdapterAdminConfigContract Connection()
        {
            return GetChannel(true);
        }

        /// <summary>
        /// Call with internal VDServerConfigAutoConnectionProxy2 created connection proxy.
        /// Reconnect (if disconnected) is done automatically in background.
        /// </summary>
        /// <param name="a_channelCall">The external called lambda function with a generic Connection channel.</param>
        /// <returns>true - OK; false - error</returns>
        public bool Connection(Action<TAdapterAdminConfigContract> a_channelCall)
        {
            // The named argument is followed by a positional one, which the compiler accepts
            // because it stays in its position.
            return CallChannel(a_openChannelIfNecessary: true, a_channelCall);
        }

        public bool OnInitializeChannel(object a_objArg)
        {
            return true;
        }

        #endregion IVDAdapterAdminConfigProcess implementation

        #region IServerSingleProcessConfigAdapterCallback implementation

        public virtual string CreateCustomArguments()
        {
            return string.Empty;
        }

        /// <summary>
        /// Public entry to createInitData.
        /// </summary>
        public VDAdapterAdminConfigProcessInitData CreateInitData()
        {
            return createInitData();
        }

        /// <summary>
        /// ProcessLogging is null unless a derived class sets it, and DialParamGuid selects the
        /// dial parameters looked up through VDTelephonyServices.
        /// </summary>
        private VDAdapterAdminConfigProcessInitData createInitData()
        {
            VDAdapterAdminConfigProcessInitData initData = new VDAdapterAdminConfigProcessInitData();
            initData.VirtualDirectoryName = VirtualDirectory.Name;
            initData.VirtualDirectoryDn = new RfcLdapDNSerializable(VirtualDirectory.DN);
            initData.LoggingHandler = ProcessLogging;
            initData.DialParam = VDTelephonyServices.GetDialParam(DialParamGuid);
            return initData;
        }

        #endregion IServerSingleProcessConfigAdapterCallback implementation

        #region Implementation of VDAdapterConfigBaseEx

        public override void BeginInitialize()
        {
            try
            {
                base.BeginInitialize();
                // The state becomes Inactive only if the base call did not throw; exceptions are
                // logged, never passed to the caller.
                State = VDAdapterConfigState.Inactive;
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
        }

        public override void BeginDeinitialize()
        {
            try
            {
                base.BeginDeinitialize();
                // Closing the connection here also removes the stop-notifier registration.
                DeInitConnection();
                State = VDAdapterConfigState.Unknown;
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
        }

        public override VDAdapterSerial GetConfiguration()
        {
            // Returns a clone so callers cannot change the stored configuration without going
            // through SetCurrentMapping or SendConfiguration.
            return m_configuration.Clone();
        }

        public override VDMapping GetCurrentMapping(string a_mappingKey)
        {
            // An unknown key yields null instead of throwing.
            if (!m_configuration.Mapping.ContainsKey(a_mappingKey))
                return null;
            return m_configuration.Mapping[a_mappingKey];
        }

        /// <summary>
        /// Replaces the entry for an existing key or adds a new one; the sent flag is left
        /// unchanged, so the process only receives the change after InvalidateCurrentConfiguration
        /// or an explicit SendConfiguration.
        /// </summary>
        public override void SetCurrentMapping(string a_mappingKey, VDMapping a_mapping)
        {
            if (m_configuration.Mapping.ContainsKey(a_mappingKey))
                m_configuration.Mapping[a_mappingKey] = a_mapping;
            else
                m_configuration.Mapping.Add(a_mappingKey, a_mapping);
        }

        public override bool InitializeSourceDataConnection(string a_mappingKey)
        {
            try
            {
                Logger.TRACE(() => "InitializeSourceDataConnection() Start...");

                // The result is ignored, so a failed send still goes on to request a channel.
                SendActualConfigurationIfNeeded();

                TAdapterAdminConfigContract channel = Connection();
                if (channel == null)
                {
                    Logger.WARNING("InitializeSourceDataConnection() No channel available.");
                    return false;
                }
                bool result = channel.InitializeSourceDataConnection(a_mappingKey);
                Logger.TRACE(() => "InitializeSourceDataConnection() End.");
                return result;
            }
            catch (FaultException<VDFaultContract> ex)
            {
                // Fault details from the process are turned back into a local exception, logged
                // and thrown to the caller; other exceptions pass through unchanged.
                Exception e = ex.Detail.CreateException();
                Logger.WARNING(e);
                throw e;
            }
        }
        #endregion Implementation of VDAdapterConfigBaseEx

        /// <summary>
        /// With a_throwOnError false, an exception from SendConfiguration is logged and turned into
        /// false; with true it is rethrown after logging. Either way the flag stays false, so the
        /// next call tries again.
        /// </summary>
        public virtual bool SendActualConfigurationIfNeeded(bool a_throwOnError)
        {
            Logger.TRACE(() => $"SendActualConfigurationIfNeeded()  m_configForMappingWasSended = {m_configForMappingWasSent}.");

            if (!m_configForMappingWasSent)
            {
                try
                {
                    if (!SendConfiguration())
                        return false;

                    m_configForMappingWasSent = true;

                    Logger.TRACE(() => "SendActualConfigurationIfNeeded() End");
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.WARNING(ex);
                    if (a_throwOnError)
                        throw;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Variant that never throws from the send itself.
        /// </summary>
        public virtual bool SendActualConfigurationIfNeeded()
        {
            return SendActualConfigurationIfNeeded(false);
        }

        public void InvalidateCurrentConfiguration()
        {
            m_configForMappingWasSent = false;
        }

        /// <summary>
        /// Resends the stored configuration object, serialized anew.
        /// </summary>
        protected virtual bool SendConfiguration()
        {
            return SendConfiguration(m_configuration, false);
        }

        protected virtual bool SendConfiguration(VDAdapterSerial a_adapterSerial)
        {
            return SendConfiguration(a_adapterSerial, false);
        }

        /// <summary>
        /// Replaces m_configuration with the given object before serializing it, so
        /// GetConfiguration returns the new settings even if the send fails.
        /// </summary>
        protected bool SendConfiguration(VDAdapterSerial a_adapterSerial, bool a_sendAlways)
        {
            Logger.TRACE(() => $"SendConfiguration() Start sending config...");
            m_configuration = a_adapterSerial;

            byte[] adapterSerialBytes = ATExternalProcessHelper.SerializeToByteArray(a_adapterSerial);

            bool result = sendConfigurationBytes(adapterSerialBytes, a_sendAlways);
            Logger.TRACE(() => $"SendConfiguration() Config send");

            return result;
        }

        #region Channel functions

        /// <summary>
        /// Passes the current m_configurationLastSent, so a channel opened or reopened here can be
        /// given the last sent configuration.
        /// </summary>
        public TAdapterAdminConfigContract GetChannel(bool a_openChannelIfNecessary)
        {
            var value = GetChannel(a_openChannelIfNecessary, m_configurationLastSent);
            return value.Item1;
        }

        public bool CallChannel(bool a_openChannelIfNecessary, Func<TAdapterAdminConfigContract, bool> a_channelCall)
        {
            (TAdapterAdminConfigContract channel, VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract> connectionProxy) = GetChannel(a_openChannelIfNecessary, m_configurationLastSent);
            // A missing proxy gives false without running the delegate; a null channel is still
            // passed on to ChannelExecute.
            if (connectionProxy == null)
                return false;
            Func<TAdapterAdminConfigContract, bool> callChannel = a_channelCall;
            if (callChannel == null)
                return false;
            // Only ChannelCallResult.Success counts as true; any other result becomes false.
            ChannelCallResult result = connectionProxy.ChannelExecute(channel, callChannel);
            return ChannelCallResult.Success == result;
        }

        /// <summary>
        /// Call with internal VDServerConfigAutoConnectionProxy2 created connection proxy.
        /// Reconnect (if disconnected) is done automatically in background.
        /// </summary>
        /// <param name="a_channelCall">The external called lambda function with a generic channel.</param>
        /// <returns>true - OK; false - error</returns>
        public bool CallChannel(bool a_openChannelIfNecessary, Action<TAdapterAdminConfigContract> a_channelCall)
        {
            (TAdapterAdminConfigContract channel, VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract> connectionProxy) = GetChannel(a_openChannelIfNecessary, m_configurationLastSent);
            // Checks mirror the Func overload above.
            if (connectionProxy == null)
                return false;

            if (a_channelCall == null)
                return false;

            // The Action is wrapped so that a normal return becomes true and any exception it
            // throws is swallowed and becomes false, which ChannelExecute then sees as the
            // delegate's result.
            ChannelCallResult result = connectionProxy.ChannelExecute(channel
                , new Func<TAdapterAdminConfigContract, bool>((TAdapterAdminConfigContract connection) =>
                {
                    try
                    {
                        a_channelCall(connection);
                        return true;
                    }
                    catch { }
                    return false;
                }));
            return ChannelCallResult.Success == result;
        }

        private (TAdapterAdminConfigContract, VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract>) GetChannel(bool a_openChannelIfNecessary, byte[] a_configurationLastSent)
        {
            return GetChannel(a_openChannelIfNecessary, a_configurationLastSent, false);
        }

        public (TAdapterAdminConfigContract, VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract>) GetChannel(bool a_openChannelIfNecessary, byte[] a_configurationLastSent, bool a_sendAlways)
        {
            lock (m_lock)
            {
                // When the existing proxy reports its retry limit reached, no new proxy is made
                // here; the caller gets (null, null) until that proxy is reset or closed.
                if (areMaxRetriesExceeded())
                    return (null, null);

                // The proxy is fetched with the callback object and a 4000 ms timeout;
                // GetConnectionProxy locks m_lock again, which works because the lock is reentrant
                // on the same thread.
                try
                {
                    TAdapterAdminConfigContract channel = default(TAdapterAdminConfigContract);
                    (VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract> connectionProxy, bool connectionIsNew) = GetConnectionProxy(CallbackObject, 4000);

                    if (connectionProxy != null)
                    {
                        // With a_sendAlways the proxy gets two callbacks that both replay
                        // a_configurationLastSent through ChannelExecute; otherwise the first
                        // callback is null and only the second replays the bytes. The bytes are
                        // captured at this call, so a later send does not change what these
                        // callbacks push.
                        if (a_sendAlways)
                            channel = connectionProxy.GetChannel(a_openChannelIfNecessary, connection =>
                            {
                                if (a_sendAlways)
                                    connectionProxy.ChannelExecute(() =>
                                    {
                                        connection.SetConfigurationBytes(a_configurationLastSent);
                                        return true;
                                    });
                                return true;
                            }, connection =>
                            {
                                connectionProxy.ChannelExecute(() =>
                                {
                                    connection.SetConfigurationBytes(a_configurationLastSent);
                                    return true;
                                });
                                return true;
                            });
                        else
                            channel = connectionProxy.GetChannel(a_openChannelIfNecessary, null, connection =>
                            {
                                connectionProxy.ChannelExecute(() =>
                                {
                                    connection.SetConfigurationBytes(a_configurationLastSent);
                                    return true;
                                });
                                return true;
                            });
                    }
                    return (channel, connectionProxy);
                }
                catch (Exception ex)
                {
                    Logger.WARNING(ex);
                }
                return (null, null);
            }
        }

        /// <summary>
        /// The bytes are recorded before the channel request, so they are kept even if the request
        /// fails. The method returns true once GetChannel returns, whatever channel it yields,
        /// while fault exceptions are converted and thrown and other exceptions give false.
        /// </summary>
        private bool sendConfigurationBytes(byte[] a_adapterSerialBytes, bool a_sendAlways)
        {
            try
            {
                m_configurationLastSent = a_adapterSerialBytes;
                GetChannel(true, a_adapterSerialBytes, a_sendAlways);
                return true;
            }
            catch (FaultException<VDFaultContract> ex)
            {
                Exception e = ex.Detail.CreateException();
                Logger.WARNING(e);
                throw e;
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
            return false;
        }

        /// <summary>
        /// Calls the SetConfigurationBytes function of the channel and logs any error.
        /// </summary>
        /// <returns>true - OK; false - error</returns>
        protected static bool SetConfigurationBytesSafe(TAdapterAdminConfigContract channel, byte[] a_adapterSerialBytes, IATLog a_log)
        {
            if (channel == null)
                return false;
            if (a_adapterSerialBytes == null)
                return false;

            // The log passed in is run through ATLogVerifier.Verify before use.
            IATLog log = ATLogVerifier.Verify(a_log);
            try
            {
                channel.SetConfigurationBytes(a_adapterSerialBytes);
                return true;
            }
            catch (FaultException<VDFaultContract> ex)
            {
                Exception e = ex.Detail.CreateException();
                log.WARNING(e);
            }
            catch (Exception ex)
            {
                log.WARNING(ex);
            }
            return false;
        }

        #endregion Channel functions

        #region Connection functions

        /// <summary>
        /// With no proxy yet the limit counts as not reached, so the first request can create one.
        /// </summary>
        private bool areMaxRetriesExceeded()
        {
            VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract> connectionProxy = m_connectionProxy;
            if (connectionProxy == null)
                return false;

            return connectionProxy.AreMaxRetriesExceeded();
        }

        /// <summary>
        /// For example, the first call creates and starts a proxy and returns (proxy, true), a
        /// later call returns (same proxy, false), and after that proxy is disposed the next call
        /// creates a fresh one and returns true again. A proxy whose Start fails is disposed and
        /// (null, false) is returned. The a_callbackObject and a_millisecTimeout arguments are not
        /// used here.
        /// </summary>
        protected (VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract>, bool) GetConnectionProxy(object a_callbackObject, int a_millisecTimeout)
        {
            Logger.TRACE(() => "GetConnectionProxy() Start");
            bool connectionProxyIsNew = false;
            lock (m_lock)
            {
                // Drops a disposed proxy first so a replacement is created below instead of
                // returning a dead one.
                ResetConnectionProxyIfNecessary();

                if (m_connectionProxy == null)
                {

                    Logger.TRACE(() => "GetConnectionProxy() Start creating connection proxy...");
                    VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract> connectionProxy = new VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract>(this, ProcessName, CallbackObject, Logger);
                    if (!connectionProxy.Start())
                    {
                        connectionProxy.Dispose();
                        return (null, false);
                    }

                    connectionProxyIsNew = true;
                    m_connectionProxy = connectionProxy;
                }
                else
                    return (m_connectionProxy, false);
            }

            // Read again after the lock is released, because a close running meanwhile may already
            // have set the field back to null.
            if (m_connectionProxy == null)
            {
                Logger.WARNING("GetConnectionProxy()  Try opening connection proxy failed!");
                return (null, false);
            }
            Logger.TRACE(() => "GetConnectionProxy() Connection proxy opened successfully.");
            return (m_connectionProxy, connectionProxyIsNew);
        }

        protected virtual void DeInitConnection()
        {
            lock (m_lock)
                DisposeConnectionProxy();
        }

        /// <summary>
        /// Closes the proxy and removes the stop registration, the same teardown as Dispose, but it
        /// does not set the disposed flag.
        /// </summary>
        public override void OnVDirStopping()
        {
            DisposeConnectionProxy();
        }

        protected bool IsConnectedSynced(bool a_trySendKeepAlive)
        {
            // Locks SyncRoot, not m_lock, so it does not serialize with the proxy creation and
            // teardown that use m_lock.
            lock (SyncRoot)
                return IsConnected(a_trySendKeepAlive);
        }

        protected bool IsConnected(bool a_trySendKeepAlive)
        {
            VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract> connectionProxy = GetConnectionProxySafe();
            if (connectionProxy == null)
            {
                // A missing or disposed proxy clears the field so the next GetConnectionProxy
                // creates a new one.
                m_connectionProxy = null;
                return false;
            }

            try
            {
                return connectionProxy.IsConnected(a_trySendKeepAlive);
            }
            catch (Exception ex)
            {
                // A failed connection check is logged as an error and reported as not connected.
                Logger.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// Reads false and ignores writes when no proxy exists; a failed write is logged, not
        /// thrown.
        /// </summary>
        protected bool IsProxyMonitoringActive
        {
            get
            {
                VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract> connectionProxy = m_connectionProxy;
                if (connectionProxy == null)
                    return false;

                return connectionProxy.IsMonitoringActive;
            }
            set
            {
                VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract> connectionProxy = m_connectionProxy;
                if (connectionProxy == null)
                    return;

                try
                {
                    connectionProxy.IsMonitoringActive = value;
                }
                catch (Exception ex)
                {
                    Logger.ERROR(ex);
                }
            }
        }

        /// <summary>
        /// Returns true only when it actually dropped a disposed proxy; a null or live proxy gives
        /// false.
        /// </summary>
        protected bool ResetConnectionProxyIfNecessary()
        {
            if (m_connectionProxy == null)
                return false;

            if (m_connectionProxy.IsDisposed())
            {
                m_connectionProxy = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike ResetConnectionProxyIfNecessary, this leaves the field untouched and only hides a
        /// disposed proxy from the caller.
        /// </summary>
        protected VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract> GetConnectionProxySafe()
        {
            VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract> connectionProxy = m_connectionProxy;
            if (connectionProxy == null)
                return null;

            if (connectionProxy.IsDisposed())
                return null;

            return connectionProxy;
        }

        protected void CloseConnectionProxySafe()
        {
            try
            {
                VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract> connectionProxy = m_connectionProxy;
                // The field is cleared before the proxy is shut down, so callers arriving during
                // shutdown see no proxy and go on to create a new one.
                m_connectionProxy = null;

                if (connectionProxy == null)
                    return;

                // Suspend runs before Dispose, and each step logs its own failure, so a failed
                // suspend does not prevent disposal.
                SuspendConnectionProxySafe(connectionProxy);

                DisposeConnectionProxySafe(connectionProxy);
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
        }

        protected void DisposeConnectionProxySafe(VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract> a_connectionProxy)
        {
            try
            {
                if (a_connectionProxy != null)
                    a_connectionProxy.Dispose();
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
        }

        protected void SuspendConnectionProxySafe(VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract> a_connectionProxy)
        {
            try
            {
                if (a_connectionProxy != null)
                    a_connectionProxy.Suspend();
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
        }

        #endregion Connection functions

        #region Member variables/getter

        /// <summary>
        /// Exposes the same monitor used here so derived classes can synchronize with proxy
        /// creation and teardown.
        /// </summary>
        protected object Lock
        {
            get { return m_lock; }
        }
        private readonly object m_lock = new object();

        #endregion Member variables/getter
    }
}
