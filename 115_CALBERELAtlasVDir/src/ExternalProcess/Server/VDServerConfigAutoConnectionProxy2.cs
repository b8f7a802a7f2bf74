/*
 * Manages a connection to an external configuration process through a connector object, opening a
 * channel on demand and closing the connector when it sits idle or stops answering. Callers obtain
 * a channel through GetChannel, which holds m_lock while it reuses the connector's existing
 * channel or builds a new connector with InitConnector and polls until a channel appears. Each
 * successful access stamps m_lastChannelAccessUtc. The monitor callbacks of the threaded base
 * class compare that stamp with ChannelTimeoutInSeconds and close the connector once the time is
 * exceeded or the channel is no longer active. ChannelExecute wraps calls on a channel and drops
 * the connector after any exception, so the next GetChannel starts over.
 */
using System;
using System.Threading;
using System.ServiceModel;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.ExternalProcess.Shared;
using CALBEREL.Atlas.ExternalProcess;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    /// <summary>
    /// The contract parameter must be a reference type that implements
    /// IVDAdapterAdminConfigProcess, so the `as` casts and null checks on channels below are valid.
    /// </summary>
    public class VDServerConfigAutoConnectionProxy2<TAdapterAdminConfigContract>
        : VDServerConfigAutoConnectionThreadedProxy
        , IServerSingleProcessConnectionCallback
        , IDisposable
        where TAdapterAdminConfigContract : class, IVDAdapterAdminConfigProcess
    {
        /// <summary>
        /// Initial idle timeout. It is assigned directly to the field, so it skips the clamp in
        /// ChannelTimeoutInSeconds, but it already lies inside the 60 to 600 range.
        /// </summary>
        public const int DefaultChannelTimeOutInSeconds = 240;

        /// <summary>
        /// Bounds that the ChannelTimeoutInSeconds setter clamps every assigned value into.
        /// </summary>
        public const int MaxChannelTimeoutInSeconds = 600;
        public const int MinChannelTimeoutInSeconds = 60;
        /// <summary>
        /// Passed to the connector's AreMaxRetriesExceed. Once that reports true, GetChannel
        /// returns no channel without attempting anything.
        /// </summary>
        public const int MaxGlobalRetries = 2;
        /// <summary>
        /// Polling limit used by GetChannel and StartConnector. InitConnector checks every 100 ms,
        /// so this allows roughly 40 retries.
        /// </summary>
        protected const int DefaultInitConnectorTimeoutInMs = 4000;

        /// <summary>
        /// One minute. It is written into the process arguments as closeAfterDisconnectInMs=60000.
        /// </summary>
        public static readonly TimeSpan TimeToCloseAfterDisconnect = new TimeSpan(0, 1, 0);

        /// <summary>
        /// Source of the init data and the extra command line arguments for the external process.
        /// </summary>
        private readonly IServerSingleProcessConfigAdapterCallback m_configAdapterCallback;

        /// <summary>
        /// The current connector, or null when there is none. It is set back to null whenever it is
        /// found missing or disposed, or is closed, and it is read both inside and outside m_lock.
        /// </summary>
        protected VDServerConfigAutoConnectionConnector<TAdapterAdminConfigContract> m_connector;
        private int m_channelTimeoutInSeconds = DefaultChannelTimeOutInSeconds;
        /// <summary>
        /// Time of the last successful channel access. The monitor closes the connector once this
        /// is older than the channel timeout.
        /// </summary>
        private DateTime m_lastChannelAccessUtc;

        public VDServerConfigAutoConnectionProxy2(
            IServerSingleProcessConfigAdapterCallback a_callback
            , string a_processName
            , object a_callbackObject
            , IATLog a_logger
            ) : base(a_logger)
        {
            m_configAdapterCallback = a_callback;
            ProcessName = a_processName;
            CallbackObject = a_callbackObject;
            // Starting the stamp here makes the idle timer count from construction rather than
            // from DateTime.MinValue.
            m_lastChannelAccessUtc = DateTime.UtcNow;
        }

        public override void Dispose()
        {
            // Runs before the disposed check, so a repeated Dispose still closes any connector
            // created after the first one.
            CloseConnectorSafe();
            if (m_disposed) { return; }

            // Double-checked under m_lock, so the monitor is closed only once even when several
            // threads dispose at the same time.
            lock (m_lock)
            {
                if (m_disposed) { return; }
                m_disposed = true;
                CloseMonitorSafe();
            }
        }

        /// <summary>
        /// Reads the field once into a local, so a concurrent reset cannot change it between the
        /// two checks. A disposed connector is reported as absent.
        /// </summary>
        protected VDServerConfigAutoConnectionConnector<TAdapterAdminConfigContract> GetConnectorSafe()
        {
            var connector = m_connector;
            if (connector == null) { return null; }

            if (connector.IsDisposed()) { return null; }

            return connector;
        }

        /// <summary>
        /// Returns the connector's own tuple. A null connector, or an exception (which is logged),
        /// yields (false, default) instead.
        /// </summary>
        protected (bool, TAdapterAdminConfigContract) CheckActiveStateSafe(
            VDServerConfigAutoConnectionConnector<TAdapterAdminConfigContract> channelConnector
            , bool tryCreateChannelIfNecessary
            )
        {
            if (channelConnector == null)
            {
                return (false, default(TAdapterAdminConfigContract));
            }
            try
            {
                return channelConnector.CheckActiveState(tryCreateChannelIfNecessary);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return (false, default(TAdapterAdminConfigContract));
        }

        /// <summary>
        /// True only if UpdateLogging returned without throwing. A null connector or logger yields
        /// false without any call.
        /// </summary>
        protected bool UpdateLoggingSafe(
            VDServerConfigAutoConnectionConnector<TAdapterAdminConfigContract> channelConnector
            , IATLog a_logger
            )
        {
            if (channelConnector == null) { return false; }
            if (a_logger == null) { return false; }
            try
            {
                channelConnector.UpdateLogging(a_logger);
                return true;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// True when the log level has not changed, since there is nothing to do, or when pushing
        /// the new level succeeded. False for a null connector or on failure.
        /// </summary>
        protected bool TryUpdateLogLevelIfNecessary(
            VDServerConfigAutoConnectionConnector<TAdapterAdminConfigContract> channelConnector
            )
        {
            if (channelConnector == null) { return false; }

            try
            {
                if (HasLogLevelChanged(Logger))
                {
                    return UpdateLoggingSafe(channelConnector, Logger);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        public int ChannelTimeoutInSeconds
        {
            // Read without the lock; only the setter synchronizes.
            get { return m_channelTimeoutInSeconds; }
            set
            {
                lock (Lock)
                {
                    // Clamps the value into range, for example 30 becomes 60, 900 becomes 600, and
                    // 300 is kept.
                    if (value > MaxChannelTimeoutInSeconds) { m_channelTimeoutInSeconds = MaxChannelTimeoutInSeconds; }
                    else if (value < MinChannelTimeoutInSeconds) { m_channelTimeoutInSeconds = MinChannelTimeoutInSeconds; }
                    else { m_channelTimeoutInSeconds = value; }
                }
            }
        }

        public void SetChannelTimeout(bool a_monitoringActive, Int32 a_timeoutInSeconds = 0)
        {
            // The monitoring flag is always assigned. A timeout of zero or less leaves the current
            // timeout unchanged.
            IsMonitoringActive = a_monitoringActive;
            if (a_timeoutInSeconds > 0)
            {
                ChannelTimeoutInSeconds = a_timeoutInSeconds;
            }
        }

        protected bool HasTimedOutNowUtc(int nTimeoutInSeconds)
        {
            lock (Lock)
            {
                // Compares the last access stamp with the current UTC time while holding Lock, so
                // a concurrent refresh of the stamp is not read halfway through.
                return VDServerConfigAutoConnectionProxyBase.HasTimedOutNowUtc(m_lastChannelAccessUtc, nTimeoutInSeconds);
            }
        }

        public bool Start()
        {
            return Start(true);
        }

        public bool Start(bool a_startConnector)
        {
            // A non-zero result from StartupMonitor is treated as failure here, and the connector
            // is then not started.
            int a_miliSecTimeout = StartupMonitor();
            if (a_miliSecTimeout != 0)
            {
                return false;
            }

            if (a_startConnector)
            {
                // Reuses the connector if it is alive; otherwise the old one is closed and a new
                // one is created.
                if (!StartConnector(true))
                {
                    return false;
                }
            }
            return true;
        }

        public void Stop(bool a_closeConnectorOnly = false)
        {
            // True closes only the connector and leaves the monitor running, so a later GetChannel
            // can reconnect. False disposes the whole proxy.
            if (a_closeConnectorOnly)
            {
                CloseConnectorSafe();
                return;
            }
            Dispose();
        }

        public void Suspend()
        {
            SuspendMonitor();
        }

        public bool Resume()
        {
            return ResumeMonitor();
        }

        /// <summary>
        /// Handed to a new connector as its CallbackChannelContract.
        /// </summary>
        public object CallbackObject { get; protected set; }
        public string ProcessName { get; protected set; }

        protected TAdapterAdminConfigContract Connection
        {
            get
            {
                // Opens a channel if necessary and refreshes the access stamp, without any init
                // callbacks.
                return GetChannel(true, null, null, null);
            }
        }

        /// <summary>
        /// Maps outcomes as follows: a null channel or null call gives InvalidParam and keeps the
        /// connector; a false result gives Error and keeps the connector; a VDFaultContract fault
        /// gives ChannelFault; any other exception gives OtherException. Both exception cases close
        /// the connector.
        /// </summary>
        public ChannelCallResult ChannelExecute(
            TAdapterAdminConfigContract a_channel
            , Func<TAdapterAdminConfigContract, bool> a_channelCall
            )
        {
            if (a_channel == null) { return ChannelCallResult.InvalidParam; }

            var channelCall = a_channelCall;
            if (channelCall == null) { return ChannelCallResult.InvalidParam; }

            try
            {
                if (channelCall(a_channel))
                {
                    return ChannelCallResult.Success;
                }
                return ChannelCallResult.Error;
            }
            catch (FaultException<VDFaultContract> fe)
            {
                Logger.ERROR(fe);
                CloseConnectorSafe();
                return ChannelCallResult.ChannelFault;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            CloseConnectorSafe();
            return ChannelCallResult.OtherException;
        }

        /// <summary>
        /// Same result mapping as the overload above, for a call that reaches its channel by
        /// itself.
        /// </summary>
        public ChannelCallResult ChannelExecute(Func<bool> a_channelCall)
        {
            var channelCall = a_channelCall;
            if (channelCall == null) { return ChannelCallResult.InvalidParam; }

            try
            {
                if (channelCall())
                {
                    return ChannelCallResult.Success;
                }
                return ChannelCallResult.Error;
            }
            catch (FaultException<VDFaultContract> fe)
            {
                Logger.ERROR(fe);
                CloseConnectorSafe();
                return ChannelCallResult.ChannelFault;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            CloseConnectorSafe();
            return ChannelCallResult.OtherException;
        }

        public TAdapterAdminConfigContract GetChannel(
            bool a_openChannelIfNecessary
            , Func<TAdapterAdminConfigContract, bool> a_fnInitExistingConnection
            , Func<TAdapterAdminConfigContract, bool> a_fnInitConnectionCreated
            )
        {
            // Adds a success callback that refreshes the access stamp, which keeps the monitor
            // from closing an idle connector while callers are still using it.
            return GetChannel(
                        a_openChannelIfNecessary
                        , a_fnInitExistingConnection
                        , a_fnInitConnectionCreated
                        , (TAdapterAdminConfigContract connection) =>
                        {
                            m_lastChannelAccessUtc = DateTime.UtcNow;
                            return true;
                        });
        }
    

        /// <summary>
        /// The whole lookup runs under m_lock, so concurrent callers are serialized and only one of
        /// them can create a connector. Exceptions are logged as warnings and turn into a null
        /// result.
        /// </summary>
        protected TAdapterAdminConfigContract GetChannel(
            bool a_openChannelIfNecessary
            , Func<TAdapterAdminConfigContract, bool> a_fnInitExistingConnection
            , Func<TAdapterAdminConfigContract, bool> a_fnInitConnectionCreated
            , Func<TAdapterAdminConfigContract, bool> a_fnCallOnSuccess
            )
        {
            TAdapterAdminConfigContract result;

            lock (m_lock)
            {
                // When the current connector reports that MaxGlobalRetries has been exceeded, no
                // channel is looked up or created.
                if (AreMaxRetriesExceeded()) { return default(TAdapterAdminConfigContract); }

                result = null;

                Func<TAdapterAdminConfigContract, bool> fnInitExistingConnection = a_fnInitExistingConnection;
                Func<TAdapterAdminConfigContract, bool> fnInitConnectionCreated = a_fnInitConnectionCreated;
                Func<TAdapterAdminConfigContract, bool> fnCallOnSuccess = a_fnCallOnSuccess;

                try
                {
                    // check if there is an existing valid connection
                    result = getExistingChannel(a_openChannelIfNecessary);
                    // An existing channel gets only the init-existing callback and then the
                    // success callback. The init-created callback is reserved for channels on a
                    // connector this call just built.
                    if (result != null)
                    {
                        if (fnInitExistingConnection != null)
                        {
                            fnInitExistingConnection(result);
                        }
                        if (fnCallOnSuccess != null)
                        {
                            fnCallOnSuccess(result);
                        }
                        return result;
                    }

                    // When opening is not allowed, a missing channel ends the lookup here.
                    if (!a_openChannelIfNecessary)
                    {
                        return null;
                    }

                    // no valid connection - try connect
                    {
                        // Always tries to open a channel. Item1 is true only when this call
                        // created a new connector.
                        var tuple0 = InitConnector(CallbackObject, DefaultInitConnectorTimeoutInMs);
                        result = tuple0.Item2;
                        if (tuple0.Item1)
                        {
                            if (result == null)
                            {
                                // A new connector without a channel gets one more lookup. If
                                // InitConnector had already closed it, m_connector is null and
                                // this lookup returns null.
                                result = getExistingChannel(true);
                            }
                            if (result == null)
                            {
                                return null;
                            }

                            if (fnInitConnectionCreated != null)
                            {
                                fnInitConnectionCreated(result);
                            }
                        }
                        if (fnCallOnSuccess != null)
                        {
                            fnCallOnSuccess(result);
                        }
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    Logger.WARNING(ex);
                }
                return null;
            }
        }

        public bool AreMaxRetriesExceeded()
        {
            // A missing or disposed connector counts as not exceeded. The field is cleared so that
            // the next GetChannel builds a fresh connector.
            var tmpConnector = GetConnectorSafe();
            if (tmpConnector == null)
            {
                m_connector = null;
                return false;
            }
            return tmpConnector.AreMaxRetriesExceed(MaxGlobalRetries);
        }

        /// <summary>
        /// Without keep-alive, any existing channel counts as connected. With keep-alive,
        /// IsConnectionAlive must also return true. Exceptions are swallowed and give false, and no
        /// lock is taken here.
        /// </summary>
        public bool IsConnected(bool a_trySendKeepAlive)
        {
            var connector = GetConnectorSafe();

            if (connector == null)
            {
                m_connector = null;
                return false;
            }

            try
            {
                var channel = connector.GetExistingChannel(true, a_trySendKeepAlive);
                if (channel == null)
                {
                    return false;
                }

                if (!a_trySendKeepAlive)
                {
                    return true; // simple status wanted
                }

                if (channel.IsConnectionAlive())
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Checks if the channel connection state is connected in synchronized context with the channel created status.
        /// </summary>
        protected bool IsConnectedSynced(bool a_trySendKeepAlive)
        {
            lock (m_lock)
            {
                return IsConnected(a_trySendKeepAlive);
            }
        }

        #region IServerSingleProcessConnectionCallback

        public virtual bool InitializeChannel(object a_objChannel)
        {
            // Any object that is not of the contract type is rejected with false.
            var channel = a_objChannel as TAdapterAdminConfigContract;
            if (channel == null)
            {
                return false;
            }

            // CreateInitData returns null on failure, and that null is still passed to Initialize.
            var initData = CreateInitData();
            channel.Initialize(initData);
            return true;
        }

        public virtual bool OnCheckChannel(object a_channel)
        {
            // Accepts every channel; subclasses may override this.
            return true;
        }
        #endregion

        #region connector

        protected IServerSingleProcessConfigAdapterCallback ConfigAdapter
        {
            get { return m_configAdapterCallback; }
        }

        protected VDAdapterAdminConfigProcessInitData CreateInitData()
        {
            try
            {
                // Any exception is logged and null is returned, so callers must allow for null
                // init data.
                return ConfigAdapter.CreateInitData();
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return null;
        }

        protected string CreateCustomArguments()
        {
            try
            {
                // Returns an empty string on failure, which CreateCommandlineArguments treats the
                // same as having no extra argument.
                return ConfigAdapter.CreateCustomArguments();
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return string.Empty;
        }

        protected bool StartConnector(bool a_checkIfAlive = true)
        {
            if (a_checkIfAlive)
            {
                if (IsConnectorAlive())
                {
                    return true;
                }
                CloseConnectorSafe();
            }

            try
            {
                // Success means a channel was obtained, whether or not this call created the
                // connector.
                return InitConnector(CallbackObject, DefaultInitConnectorTimeoutInMs, true).Item2 != null;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        protected bool IsConnectorAlive()
        {
            try
            {
                var connector = GetConnectorSafe();
                // A missing or disposed connector clears the field and counts as not alive.
                // Exceptions from the connector are logged and also give false.
                if (connector == null)
                {
                    m_connector = null;
                    return false;
                }
                return connector.IsConnected();
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
            return false;
        }

        protected (bool, TAdapterAdminConfigContract) InitConnector(
            object a_callbackObject
            , int a_millisecTimeout
            )
        {
            // This overload always tries to open a channel.
            return InitConnector(a_callbackObject, a_millisecTimeout, true);
        }

        /// <summary>
        /// The returned tuple holds whether this call created a connector, and the channel or
        /// default.
        /// </summary>
        protected (bool, TAdapterAdminConfigContract) InitConnector(
            object a_callbackObject
            , int a_millisecTimeout
            , bool a_tryOpenChannel
            )
        {
            Logger.TRACE("InitConnector() Start...");

            int milliSecondsWaitUntilOpen = 0;
            bool connectorCreated = false;
            TAdapterAdminConfigContract channel;

            lock (m_lock)
            {
                // Lookup-only mode never creates anything and always returns false as Item1. If
                // there is no channel, the connector is closed so that the next open attempt
                // starts fresh.
                if (!a_tryOpenChannel)
                {
                    if (m_connector == null)
                    {
                        return (false, default(TAdapterAdminConfigContract));
                    }

                    channel = m_connector.GetExistingChannel(false);
                    if (channel == null)
                    {
                        CloseConnectorSafe();
                    }
                    return (false, channel);
                }

                if (m_connector == null)
                {
                    Logger.TRACE("InitConnector() Start creating connector...");
                    var additionalargs = CreateCustomArguments();
                    // The proxy itself is passed as the connector's callback, and the process is
                    // started with the -config arguments and the "_AdapterConfig" address
                    // extension.
                    m_connector = new VDServerConfigAutoConnectionConnector<TAdapterAdminConfigContract>(this, Logger)
                    {
                        ProcessName = this.ProcessName
                        , Arguments = CreateCommandlineArguments(additionalargs)
                        , CallbackChannelContract = a_callbackObject
                        , WcfAddressExtension = "_AdapterConfig"
                    };
                    connectorCreated = true;
                }

                Logger.TRACE("InitConnector()  try get channel(openIfNecessary)...");
                channel = m_connector.CheckActiveState(true).Item2;

                // Polls every 100 ms. With 4000 ms the loop gives up after the check at 4100 ms,
                // which makes about 42 checks including the first one.
                while (channel == null)
                {
                    Thread.Sleep(100);
                    milliSecondsWaitUntilOpen += 100;
                    channel = m_connector.CheckActiveState(true).Item2;

                    if (milliSecondsWaitUntilOpen > a_millisecTimeout)
                    {
                        break;
                    }
                }

                if (channel == null)
                {
                    // The connector is closed on failure, but connectorCreated is still returned,
                    // so GetChannel can tell that a connector was made even though no channel
                    // exists.
                    CloseConnectorSafe();
                    Logger.WARNING("InitConnector()  try opening channel failed!");
                    return (connectorCreated, default(TAdapterAdminConfigContract));
                }
            }

            Logger.TRACE("InitConnector() Start connector...");
            // Runs after this method's lock block. When the call comes from GetChannel, the outer
            // m_lock is still held, because the lock is reentrant.
            channel.Initialize(CreateInitData());
            Logger.TRACE("InitConnector() Opening channel successfull.");
            return (connectorCreated, channel);
        }

        /// <summary>
        /// True only if SetConfigurationBytes returned normally. Null arguments give false without
        /// any call.
        /// </summary>
        public static bool SetConfigurationSafe(TAdapterAdminConfigContract channel, byte[] a_adapterSerialBytes, IATLog a_log)
        {
            if (channel == null) { return false; }
            if (a_adapterSerialBytes == null) { return false; }

            var log = ATLogVerifier.Verify(a_log);
            
            try
            {
                channel.SetConfigurationBytes(a_adapterSerialBytes);
                return true;
            }
            catch (FaultException<VDFaultContract> fe)
            {
                // The fault detail is converted into an exception before logging, so the log shows
                // the remote error instead of the WCF wrapper.
                var fne = fe.Detail.CreateException();
                log.WARNING(fne);
            }
            catch (Exception ex)
            {
                log.WARNING(ex);
            }
            return false;
        }
        /// <summary>
        /// Instance shortcut that logs through this proxy's Logger.
        /// </summary>
        private bool setConfigurationSafe(TAdapterAdminConfigContract channel, byte[] a_adapterSerialBytes)
        {
            return SetConfigurationSafe(channel, a_adapterSerialBytes, Logger);
        }

        /// <summary>
        /// Never sends a keep-alive. Exceptions from a broken connector are treated as no channel,
        /// and the field is left unchanged.
        /// </summary>
        private TAdapterAdminConfigContract getExistingChannel(bool a_openChannelIfNecessary)
        {
            var connector = m_connector;
            if (connector == null) { return default(TAdapterAdminConfigContract); }

            try
            {
                return connector.GetExistingChannel(a_openChannelIfNecessary, false);
            }
            catch (Exception)
            {
                // connector is invalid 
            }
            return default(TAdapterAdminConfigContract);
        }

        /// <summary>
        /// Same as the overload above, but the caller chooses whether a keep-alive is sent.
        /// </summary>
        private TAdapterAdminConfigContract getExistingChannel(bool a_openChannelIfNecessary, bool a_trySendKeepAlive)
        {
            var connector = m_connector;
            if (connector == null) { return default(TAdapterAdminConfigContract); }

            try
            {
                return connector.GetExistingChannel(a_openChannelIfNecessary, a_trySendKeepAlive);
            }
            catch (Exception)
            {
                // connector is invalid 
            }
            return default(TAdapterAdminConfigContract);
        }

        /// <summary>
        /// Returns the existing channel in synchronized context with the channel created status.
        /// </summary>
        private TAdapterAdminConfigContract getExistingChannelSynced(bool a_openChannelIfNecessary, bool a_trySendKeepAlive)
        {
            lock (m_lock)
            {
                return getExistingChannel(a_openChannelIfNecessary, a_trySendKeepAlive);
            }
        }


        #endregion

        private void _onNotification_VDirStopping(object a_sender, EventArgs a_eventArgs)
        {
            // Disposes the whole proxy, closing both the connector and the monitor.
            this.Dispose();
        }

        protected void CloseConnectorSafe()
        {
            try
            {
                // The field is cleared before disposing, so other readers stop handing out this
                // connector. A connector that is already disposed is only dropped and not disposed
                // again.
                var connector = GetConnectorSafe();
                m_connector = null;
                if (connector == null) { return; }
                CloseConnectorSafe(connector);
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
        }

        /// <summary>
        /// Takes the base connector type. Disposal errors are logged and not rethrown.
        /// </summary>
        protected void CloseConnectorSafe(VDServerConfigProcessConnector<TAdapterAdminConfigContract> a_connector)
        {
            try
            {
                var connector = a_connector;
                if (connector != null)
                {
                    connector.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
        }

        protected void SuspendMonitorSafe()
        {
            try
            {
                // Goes through the IsMonitoringActive setter, so turning monitoring off is ignored
                // once the proxy is disposed.
                IsMonitoringActive = false;
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
        }

        /// <summary>
        /// With no extra argument this produces "-config closeAfterDisconnectInMs=60000". An extra
        /// argument "x" is appended after a space.
        /// </summary>
        protected static string CreateCommandlineArguments(string a_additionArgument = null)
        {
            if (string.IsNullOrEmpty(a_additionArgument))
            {
                return String.Join(" "
                    , new[] { 
                        "-config", 
                        String.Format("closeAfterDisconnectInMs={0}", TimeToCloseAfterDisconnect.TotalMilliseconds)
                    });
            }
            return String.Join(" "
                    , new[] { 
                        "-config", 
                        String.Format("closeAfterDisconnectInMs={0}", TimeToCloseAfterDisconnect.TotalMilliseconds),
                        a_additionArgument
                    });
        }

        protected override bool OnMonitorStartup()
        {
            if (IsDisposed()) { return false; }

            // Resets the access stamp, so the idle timeout counts from the start of the monitor
            // rather than from any earlier access.
            m_lastChannelAccessUtc = DateTime.UtcNow;
            // Allows an existing connector to open its channel. Startup returns true whatever this
            // check reports.
            var canOpenChannel = CheckActiveStateSafe(m_connector, true).Item1;
            return true;
        }

        protected override bool OnMonitorShutdown()
        {
            // The connector is closed whenever the monitor shuts down.
            CloseConnectorSafe();
            return false;
        }

        protected override bool OnMonitorTask(IWcfConnectionTask a_task)
        {
            if (IsDisposed()) { return false; }

            // The idle check comes first. When monitoring is active and the channel is open, the
            // stamp is refreshed on every task, so the timeout only fires when monitoring is off
            // or when no access happens for longer than the timeout. For example, with 240 s and
            // 300 s without any access, the connector is closed.
            if (HasTimedOutNowUtc(m_channelTimeoutInSeconds))
            {
                this.CloseConnectorSafe();
                return true;
            }

            if (!IsMonitoringActive)
            {
                return true;
            }

            // Passes false, so this check never creates a channel; an inactive channel closes the
            // connector.
            var isOpen = CheckActiveStateSafe(m_connector, false).Item1;
            if (isOpen)
            {
                m_lastChannelAccessUtc = DateTime.UtcNow;
            }
            else
            {
                this.CloseConnectorSafe();
                Logger.TRACE(
                    string.Format(
                        "CheckActiveState() connector.isOpen({0})."
                        , isOpen
                    )
                );
            }
            return true;
        }

        protected override bool OnMonitorTimeout()
        {
            if (IsDisposed()) { return false; }

            // Same ordering as OnMonitorTask: the idle timeout is checked first, then the
            // monitoring flag.
            if (HasTimedOutNowUtc(m_channelTimeoutInSeconds))
            {
                this.CloseConnectorSafe();
                return true;
            }

            if (!IsMonitoringActive)
            {
                return true;
            }

            var isOpen = CheckActiveStateSafe(m_connector, false).Item1;
            if (isOpen)
            {
                m_lastChannelAccessUtc = DateTime.UtcNow;
                // On an open channel it also pushes any changed log level to the connector on each
                // timeout tick.
                TryUpdateLogLevelIfNecessary(m_connector);
            }
            else
            {
                this.CloseConnectorSafe();
                Logger.TRACE(
                    string.Format(
                        "CheckActiveState() connector.isOpen({0})."
                        , isOpen
                    )
                );
            }
            return true;
        }

        public override bool IsMonitoringActive
        {
            get 
            {
                // Read without synchronization.
                return m_monitorActive; 
            }
            set
            {
                // Changes apply only while the proxy is not disposed. Turning monitoring on resets
                // the stamp, so a proxy that was suspended for a long time is not closed for
                // idleness on the next tick.
                IfNotDisposedSynchronized(
                    () =>
                    {
                        m_monitorActive = value;
                        if (m_monitorActive)
                        {
                            m_lastChannelAccessUtc = DateTime.UtcNow;
                        }
                    }
                );
            }
        }
    }
}
