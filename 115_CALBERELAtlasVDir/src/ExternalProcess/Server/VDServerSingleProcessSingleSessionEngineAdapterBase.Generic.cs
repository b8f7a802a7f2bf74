/*
 * Connects a virtual-directory adapter to one external engine process reached over a WCF channel.
 * Activate builds a proxy that launches the process, opens the channel and sends initialization
 * data taken from the adapter configuration; search workers created here send their calls to that
 * channel through the Process_* methods. Engine callbacks arrive on a registered callback object
 * and are passed on either to this adapter's own result and worker-state events or to state
 * handling that moves the adapter between Active, Closing and Error; proxy connection events and
 * OnCheckChannel liveness checks drive the same transitions. One lock object, m_baseLock, guards
 * the connector, lifecycle steps and most state changes, and each method ending in Synced takes
 * that lock around its unsynchronized counterpart. Teardown runs in a fixed order: suspend the
 * connection monitor, close the adapter, then dispose the connector.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using System.Runtime.CompilerServices;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.ExternalProcess.Server;
using CALBEREL.Atlas.ExternalProcess.Shared;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Security;
using CALBEREL.Atlas.VDir.ExternalProcess.Shared;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    /// <summary>
    /// Base class for a VDAdapter that uses one engine process instance which contains one session. This works for all use cases that
    /// allow only very few sessions up to only one session.
    /// Note:   Because only by far too few VDAdapter types are using an exaterl engine process the whole implementation is located here.
    ///         But note that if more than one is using it (for example two different engines but they use the same communicaton process),
    ///         then the common code should be located outside and the code specific for an VDAdapter (derrived from this base class) should
    ///         be located inside the derrived one. But here all is implemented because there is one VDAdapter and one engine process type,
    ///         and all use sockets for the process communication.
    /// </summary>
    public abstract class VDServerSingleProcessSingleSessionEngineAdapterBase<TAdapterEngineContract> : VDAdapterBase, IVDServerSingleProcessAdapterSupport, IServerSingleProcessConnectionCallback, IDisposable
        where TAdapterEngineContract : class, IVDAdapterEngineProcess
    {
        #region member declaration
        
        /// <summary>
        /// areMaxRetriesExceeded uses a strict greater-than, so new channel attempts are refused
        /// only after 11 consecutive failures (m_retries reaches 11). A channel that opens and
        /// receives Activate resets the count to zero.
        /// </summary>
        public const int MaxGlobalRetries = 10;

        /// <summary>
        /// used for locking code parts. process status, search worker instances, ...
        /// </summary>
        protected readonly Object   m_baseLock = new Object();

        /// <summary>
        /// indicates that the object should be destroyed, called within the "Dispose" method
        /// </summary>
        protected bool              m_disposed;

        /// <summary>
        /// Owns the external process and its channel. It stays null until InitConnector or
        /// startConnector creates it, and closeConnector sets it back to null. Most readers copy it
        /// into a local first, so the null check and the following call use the same reference.
        /// </summary>
        private VDServerSingleProcessSingleSessionEngineProxy<TAdapterEngineContract>
                                    m_connector;

        /// <summary>
        /// The callback object which is passes to the server process (outside this class).
        /// The callback is called by the server process outside this "server process" if the
        /// process contains the wrapper class.
        /// </summary>
        private IVDAdapterEngineProcessCallback m_connectorCallback;

        /// <summary>
        /// internal counter for starts
        /// </summary>
        private int                 m_retries;

        /// <summary>
        /// The VDAdapter has the database connection alive. If false the server process has lost the database connection.
        /// </summary>
        private bool                m_isProcessSessionAlive;

        /// <summary>
        /// Not null after construction, because the constructor falls back to Log.Common; the log
        /// helpers still check it before use.
        /// </summary>
        private readonly IATLoggingEx       m_logger;
        #endregion



        #region construction / destruction
        /// <summary>
        /// Forwards to the full constructor with Log.Common as the logger.
        /// </summary>
        protected VDServerSingleProcessSingleSessionEngineAdapterBase(IVDVirtualDirectory a_vd, string a_processName, IVDAdapterEngineProcessCallback a_callbackObject)
            : this(a_vd, a_processName, a_callbackObject, Log.Common)
        {
        }

        /// <summary>
        /// The session starts out marked alive, so isSuspended reports false until a liveness check
        /// or an error path calls suspend.
        /// </summary>
        protected VDServerSingleProcessSingleSessionEngineAdapterBase(IVDVirtualDirectory a_vd, string a_processName, IVDAdapterEngineProcessCallback a_processCallbackObject, IATLoggingEx a_logger)
            : base(a_vd)
        {
            ProcessName = a_processName;
            // Assigning through the property rather than the field takes m_baseLock and subscribes
            // this adapter's handlers when the callback is a VDAdapterEngineUseProcessCallback;
            // any other implementation is stored without subscriptions.
            ConnectorCallback = a_processCallbackObject;
            m_retries = 0;
            m_isProcessSessionAlive = true;
            m_logger = a_logger;
            // A null logger argument is replaced by Log.Common, so m_logger ends up set either
            // way.
            if (m_logger == null)
            {
                m_logger = Log.Common;
            }
        }
        #endregion


        #region IDisposable implementation
        #region public

        /// <summary>
        /// Passes false, so close() calls base.Deactivate instead of base.CleanUp; the override of
        /// CleanUp is the path that passes true.
        /// </summary>
        public void Dispose()
        {
            dispose(false);
        }
        #endregion



        #region protected

        /// <summary>
        /// The flag is tested without the lock so repeated calls return cheaply, and tested again
        /// under the lock so two threads cannot both tear down. Under the lock the connection
        /// monitor is suspended first, then the adapter is closed (which also queues search-worker
        /// cancellation), then the connector is disposed. OnDispose runs after the lock is
        /// released, and any exception it throws is swallowed.
        /// </summary>
        private void dispose(bool a_cleanup)
        {
            if (m_disposed)
                return;

            lock (m_baseLock)
            {
                if (m_disposed)
                    return;
                m_disposed = true;
                suspendConnector();
                close(a_cleanup);
                closeConnector();
            }

            try
            {
                OnDispose();
            }
            catch { }
        }
        #endregion
        #endregion





        #region [-] VDAdapter  handling (life cycle)
        /// <summary>
        /// a_cleanup chooses between a full base.CleanUp and base.Deactivate. The dial-parameter
        /// subscription is then dropped, and search workers are moved to error on a thread-pool
        /// thread, so close does not wait for them.
        /// </summary>
        private void close(bool a_cleanup)
        {
            if (a_cleanup){ base.CleanUp();} else { base.Deactivate();}
            unregisterDialParamChanged();
            cancelAllSearchWorkersAsync();
        }
        /// <summary>
        /// Lock-taking wrapper around close; Deactivate uses it as its last step.
        /// </summary>
        protected void closeSynced(bool a_cleanup)
        {
            lock (m_baseLock)
            {
                close(a_cleanup);
            }
        }

        /// <summary>
        /// Marks the engine session as lost so isSuspended reports true, then queues error
        /// transitions for all search workers. Exceptions are swallowed because this runs inside
        /// error handling.
        /// </summary>
        protected void suspend()
        {
            try
            {
                m_isProcessSessionAlive = false;
                cancelAllSearchWorkersAsync();
            }
            catch { }
        }
        protected void suspendSynced()
        {
            lock (m_baseLock)
            {
                suspend();
            }
        }

        /// <summary>
        /// Only clears the suspended flag. It neither changes State nor reopens the channel.
        /// </summary>
        protected void resume()
        {
            m_isProcessSessionAlive = true;
        }
        protected void resumeSynced()
        {
            lock (m_baseLock)
            {
                resume();
            }
        }

        /// <summary>
        /// Reports true from a suspend call until the next resume call.
        /// </summary>
        protected bool isSuspended()
        {
            return ! m_isProcessSessionAlive;
        }
        #endregion





        #region [-] Externam Process Wcf Connection Support - IServerSingleProcessConnectionCallback implementation
        /// <summary>
        /// Part of the connection callback contract. It returns false when the object is not of the
        /// engine contract type; otherwise it sends Activate with init data rebuilt from the
        /// current configuration and returns true. Exceptions from Activate propagate to the
        /// caller.
        /// </summary>
        public bool InitializeChannel(object a_objChannel)
        {
            TAdapterEngineContract channelObj = a_objChannel as TAdapterEngineContract;
            if (channelObj == null)
                return false;
            var initData = createInitData();
            channelObj.Activate(initData);
            return true;
        }
        /// <summary>
        /// Returns true in every case, including a channel of another type or a query that throws.
        /// Only a successful database-liveness answer reaches OnSessionAliveCheck, so a failed
        /// query changes nothing.
        /// </summary>
        public virtual bool OnCheckChannel(object a_channel)
        {
            TAdapterEngineContract channelObj = a_channel as TAdapterEngineContract;
            if (channelObj == null)
                return true;
            try
            {
                bool sessionAlive = channelObj.IsDatabaseConnectionAlive();
                OnSessionAliveCheck(sessionAlive);
            }
            catch {}
            return true;
        }
        /// <summary>
        /// Handles exactly two transitions: Error with a live session requests reactivation, and
        /// Active with a dead session enters the error state. Any other combination, such as
        /// Initializing or Active with a live session, leaves the state as it is.
        /// </summary>
        protected virtual void OnSessionAliveCheck(bool a_sessionStateAlive)
        {
            VDAdapterState curState = State;

            // check if no more Session to Server process
            if (VDAdapterState.Error == curState && a_sessionStateAlive)
            {
                GotoActiveStateAfterError();
                return;
            }
            if (VDAdapterState.Active == curState && !a_sessionStateAlive)
            {
                GotoErrorState();
                return;
            }
        }
        /// <summary>
        /// Runs under the lock. Unless the adapter is still Initializing, it passes through Closing
        /// and suspends (alive flag cleared, workers cancelled) before setting Error. Only the
        /// CloseAndRestart strategy deactivates the proxy channel; the default NoAction leaves the
        /// channel as it is. Exceptions are logged as errors.
        /// </summary>
        protected virtual void GotoErrorState()
        {
            try
            {
                lock (m_baseLock)
                {
                    if (State != VDAdapterState.Initializing)
                    {
                        State = VDAdapterState.Closing;
                        try
                        {
                            suspend();
                        }
                        catch (Exception ex) { logWarning(ex); }
                    }
                    State = VDAdapterState.Error;
                    var action = GetErrorStateStrategy();
                    if (VDSingleProcessErrorStateStrategy.CloseAndRestart == action)
                    {
                        var connection = m_connector;
                        if (connection != null)
                            connection.DeactivateChannel(true);
                    }
                }
            }
            catch (Exception ex)
            {
                logError(ex);
            }
        }
        /// <summary>
        /// Clears the last error and sets ActiveTask to Activate under the lock. It does not call
        /// Activate or resume itself.
        /// </summary>
        protected virtual void GotoActiveStateAfterError()
        {
            try
            {
                lock (m_baseLock)
                {
                    SetLastError(null);
                    ActiveTask = VDTask.Activate;
                }
            }
            catch (Exception ex)
            {
                logError(ex);
            }
        }

        /// <summary>
        /// Called while the aktual state is "Error"
        /// Return the action strategy for current "Error" state, so it can be after that the "Error" state action are processed or not or only a part of it.
        /// Derrived classes may override. If override then the "NoAction" value should
        /// be always returned if that case happens and for all other cases the needed one.
        /// </summary>
        protected virtual VDSingleProcessErrorStateStrategy GetErrorStateStrategy()
        {
            // With the default, GotoErrorState leaves the channel untouched after entering Error.
            return VDSingleProcessErrorStateStrategy.NoAction;
        }
        #endregion



        #region [-] Server and Exchange Support   [AdapterSide-Hosted-Interface-Methods]
        /// <summary>
        /// This is the connection from outer user process to search worker process instance.
        /// In further development or release this is maybe will be a "property" for our child VDAdapter because we choose direkt communication from child VDAdapter to external search worker !
        /// </summary>
        protected IVDSearchWorkerProcessWrapper ProcessConnection
        {
            // Each read asks the proxy for its channel and allows one to be opened if none exists.
            // The result is null when no proxy exists or the proxy throws. The lock is not taken.
            get { return getExistingChannel(true); }
        }

        /// <summary>
        /// Return codes: 0 means the call was sent, -101 means no channel, -102 means the adapter
        /// is not Active, and -110 means the call threw (logged as a warning). The channel is
        /// checked before the state, so a missing channel yields -101 even when the adapter is
        /// inactive. State is read once, so a change after the check does not stop the call.
        /// </summary>
        public int Process_Execute(string a_searchWorkerId, RfcSearchRequestSerializable a_searchRequest, object a_userInfo, object a_workerInfo)
        {
            var channel = ProcessConnection;

            if (channel == null)
                return -101;

            var state = State;   // save current state

            if (VDAdapterState.Active != state)
                return -102;

            var ecode = 0;
            try
            {
                channel.SearchWorker_Execute(a_searchWorkerId, a_searchRequest, a_userInfo, a_workerInfo);
            }
            catch (Exception ex)
            {
                ecode = -110;
                logWarning(ex);
            }
            return ecode;
        }
        /// <summary>
        /// Does nothing when there is no channel. Failures are logged as warnings and never
        /// rethrown to the calling worker.
        /// </summary>
        public void Process_CancelOperation(string a_searchWorkerId)
        {
            var channel = ProcessConnection;

            if (channel == null)
                return;

            try
            {
                channel.SearchWorker_CancelOperation(a_searchWorkerId);
            }
            catch (Exception ex)
            {
                logWarning(ex);
            }
        }
        /// <summary>
        /// Returns null both when there is no channel and when the call throws, and these cases
        /// look the same as a null message from the engine.
        /// </summary>
        public string Process_GetErrorMsg(string a_searchWorkerId)
        {
            var channel = ProcessConnection;

            if (channel == null)
                return null;

            try
            {
                string msg = channel.SearchWorker_GetErrorMsg(a_searchWorkerId);
                return msg;
            }
            catch {}

            return null;
        }
        /// <summary>
        /// Returns 0 for a missing channel or a failed call, so callers cannot tell these from a
        /// real duration of zero.
        /// </summary>
        public double Process_GetDurationIndex(string a_searchWorkerId)
        {
            var channel = ProcessConnection;

            if (channel == null)
                return 0;

            try
            {
                return channel.SearchWorker_GetDurationIndex(a_searchWorkerId);
            }
            catch { }

            return 0;
        }
        /// <summary>
        /// Same fallback as the index duration: 0 when there is no channel or the call throws.
        /// </summary>
        public double Process_GetDurationDb(string a_searchWorkerId)
        {
            var channel = ProcessConnection;

            if (channel == null)
                return 0;

            try
            {
                return channel.SearchWorker_GetDurationDb(a_searchWorkerId);
            }
            catch { }

            return 0;
        }
        /// <summary>
        /// Closing the worker on the engine side is best effort; a failure is only logged as a
        /// warning.
        /// </summary>
        public void Process_CloseWorker(string a_searchWorkerId)
        {
            var channel = ProcessConnection;

            if (channel == null)
                return;

            try
            {
                channel.SearchWorker_CloseWorker(a_searchWorkerId);
            }
            catch (Exception ex)
            {
                logWarning(ex);
            }
        }

        /// <summary>
        /// required interface implementation for wcf callback methods from external user process
        /// </summary>
        public event ProcessCallback_SendOnNewResultDelegate ProcessCallbackEvent_SendOnNewResult;

        /// <summary>
        /// required interface implementation for wcf callback methods from external server process
        /// </summary>
        public event ProcessCallback_SendOnStateChangedDelegate ProcessCallbackEvent_SendOnStateChanged;

        /// <summary>
        /// required interface implementation for wcf callback methods from external server process
        /// </summary>
        public event ProcessCallback_OnNewResultDelegate ProcessCallbackEvent_OnNewResult;

        /// <summary>
        /// Shall return a new principal instance for all future search requests or null if the "principalBase" shall be used instead.<br//>
        /// Maybe used for "Client Side" partial caching, because then we want to use user "Anonymous" always instead of the real user.
        /// </summary>
        public virtual VDPrincipal CreateNewPrincipalForSearch(VDPrincipal a_principalBase)
        {
            // Ignores a_principalBase and returns a new default principal each time. A derived
            // class overrides this to return null or another principal.
            return new VDPrincipal();
        }

        /// <summary>
        /// optional interface implementation override for adapter notifications
        /// </summary>
        public event SingleProcessAdapterNotificationDelegate Adapter_NotificationEvent;

        /// <summary>
        /// Forwards index results to the virtual OnNewIndexResult, whose base version returns
        /// false.
        /// </summary>
        public bool ProcessCallback_OnNewIndexResult(RfcSearchResultEntry a_resultEntry)
        {
            return OnNewIndexResult(a_resultEntry);
        }
        protected virtual bool OnNewIndexResult(RfcSearchResultEntry a_resultEntry)
        {
            // Base behaviour: the entry is reported as not handled.
            return false;
        }

        /// <summary>
        /// Returns -1 when no proxy or channel exists, -2 when Notify throws, and otherwise the
        /// value the engine returns.
        /// </summary>
        protected int NotifyProcess(int a_message, string a_messageDetail)
        {
            var channel = m_connector;
            if (channel == null)
                return -1;

            var channelObj = getExistingChannel(true);
            if (channelObj == null)
                return -1;

            int ret = 0;
            try
            {
                ret = channelObj.Notify(a_message, a_messageDetail);
            }
            catch
            {
                ret = -2;
            }
            return ret;
        }
        #endregion



        #region [-] Process properties
        /// <summary>
        /// Variable is for callback object used by the server process (Not by the <see cref="VDServerSingleProcessAdapterSearchWorker" />)
        /// </summary>
        protected IVDAdapterEngineProcessCallback ConnectorCallback
        {
            get { return m_connectorCallback; }
            // The new callback's events are subscribed under the lock before it is stored.
            // Subscriptions on a previously assigned callback are not removed here. Assigning the
            // same instance again does not double-subscribe, because registerSessionCallback
            // removes before it adds.
            set { lock (m_baseLock) { registerSessionCallback(value as VDAdapterEngineUseProcessCallback); m_connectorCallback = value; } }
        }

        /// <summary>
        /// Logging handler used by server process
        /// optional
        /// </summary>
        protected IATLoggingEx ProcessLogging
        {
            // Optional. It is sent to the engine in the init data, and InitConnector prefers it
            // over m_logger when creating the proxy; when null, m_logger is used.
            get;
            set;
        }

        /// <summary>
        /// Base name for THIS connection of the search worker.
        /// Only a unique guid per connection. Will be passed as parameter to the wcf server process
        /// when calling the "_start" executable from here.
        /// </summary>
        public string         ConnectionNameBase
        {
            // Returns an empty string both when no proxy exists and when the proxy has no id, so
            // it is never null.
            get{var channel = m_connector; if (channel == null) return "";  return channel.ConnectionId ?? string.Empty; }
        }

        /// <summary>
        /// Process name, this member is used as a parameter to the server process
        /// </summary>
        protected string      ProcessName
        {
            // Copied into the proxy only when the proxy is created; later changes do not affect a
            // proxy that already exists.
            get;
            set;
        }

        /// <summary>
        /// Process instances managed by the external process engine manager.
        /// </summary>
        protected string SharedProcessId
        {
            get;
            set;
        }
        #endregion


        #region [+] IVDAdapter    VDAdapterImplementation

        #region [-] overrides from external IVDAdapter
        /// <summary>
        /// should release all resources
        /// </summary>
        public override void CleanUp()
        {
            // Full release path: dispose(true) makes close run base.CleanUp. Any exception is
            // logged as a warning and not rethrown.
            try
            {
                dispose(true);
            }
            catch (Exception ex)
            {
                logWarning(ex);
            }
        }

        /// <summary>
        /// Hook called once, at the end of the first dispose and outside the lock; exceptions it
        /// throws are swallowed there.
        /// </summary>
        public virtual void OnDispose()
        {
        }


        /// <summary>
        /// after this function has been returned the current searc requests shall be usable
        /// by the wcf server process
        /// 
        /// changed, first time to be active right after launching the wc external process, but before the wcf connection could be established because of
        /// wishes for active state before connection with administration server(s) should be possible
        /// </summary>
        protected override void Activate()
        {
            // Steps in order: reset the last error, subscribe to dial-parameter changes, build the
            // init data, open the channel (starting the engine process if needed), then run
            // base.Activate under the lock. base.Activate runs even when the connection step
            // failed, so the adapter can become active before the engine answers. When any step
            // fails, a thread-pool task keeps checking for a channel and moves the adapter to
            // error if none appears.
            bool error = false;
            try
            {
                ResetLastError();

                // try starting the connection, but set "active state" after wcf external adapter process connection has been established ...
                try
                {
                    registerDialParamChangedSynced();

                    var initData = createInitData();
                    initLogger(initData);

                    // call connector start first (start the external wcf connection).
                    GetConnectorChannel(true);
                }
                catch (Exception ex)
                {
                    error = true;
                    logError(ex);
                    SetLastError(ex.Message);
                }

                // This call sits outside the inner try, so a failed connection attempt does not
                // skip base activation.
                callBaseActivateSynced();
            }
            catch (Exception ex)
            {
                error = true;
                logError(ex);
                SetLastError(ex.Message);
            }
            finally
            {
                if (error)
                    ThreadPool.QueueUserWorkItem((a_state) =>
                        {
                            try
                            {
                                // Polls once per second: sleeped takes the values 1000, 2000,
                                // 3000, 4000 and 5000, so at most five checks run before giving up
                                // after about five seconds.
                                int sleepMaxTimeout = 5000;
                                int sleeped = 0;
                                TAdapterEngineContract channel = default(TAdapterEngineContract);
                                while (sleeped < sleepMaxTimeout)
                                {
                                    Thread.Sleep(1000);
                                    sleeped += 1000;
                                    // Keep-alive is off, so this only checks that a channel
                                    // exists, opening one if possible.
                                    channel = getExistingChannelSynced(true, false);
                                    if (channel != null)
                                        break;
                                }
                                // Uses the private gotoErrorState, which runs base.CleanUp, not
                                // the overridable GotoErrorState and its strategy.
                                if (channel == null)
                                    gotoErrorState();
                            }
                            catch (Exception ex)
                            {
                                logError(ex);
                            }
                        });
            }
        }
        private void initLogger(VDAdapterEngineProcessInitData a_initData)
        {
            // A null init data object is ignored.
            if (a_initData == null)
                return;
            // The result of this call is discarded. LoggingHandler comes from ProcessLogging,
            // which may be null; the call is then skipped.
            a_initData.LoggingHandler?.IsActive(ATLogLevel.Debug);
        }

        /// <summary>
        /// should close all resources like open files, and all resources needed for
        /// executing search requests. the configuration member is still valid.
        /// </summary>
        protected override void Deactivate()
        {
            // Order: suspend the monitor, run base.Deactivate, dispose the connector, then close
            // (which deactivates the base again and cancels workers). Each step takes the lock on
            // its own, so other threads can run between steps. Failures are recorded with
            // SetLastError and are not logged.
            try
            {
                suspendConnectorSynced();
                callBaseDeactivateSynced();
                closeConnectorSynced();
                closeSynced(false);
            }
            catch (Exception ex)
            {
                SetLastError(ex.Message);
            }
        }
        /// <summary>
        /// Runs base.Activate under the lock so it cannot interleave with the state transitions
        /// guarded by m_baseLock.
        /// </summary>
        private void callBaseActivateSynced()
        {
            lock (m_baseLock)
            {
                base.Activate();
            }
        }
        /// <summary>
        /// Runs base.Deactivate under the lock, matching callBaseActivateSynced.
        /// </summary>
        private void callBaseDeactivateSynced()
        {
            lock (m_baseLock)
            {
                base.Deactivate();
            }
        }



        /// <summary>
        /// The subscriber list is captured when this is called, and the handlers then run on a
        /// thread-pool thread so the connection-monitor callback is not held up. Exceptions thrown
        /// by handlers are not caught here.
        /// </summary>
        private void signalNotificationAsync(SingleProcessAdapterNotificationType a_type, object a_arg)
        {

            SingleProcessAdapterNotificationDelegate notifier = Adapter_NotificationEvent;
            if (notifier == null)
                return;

            ThreadPool.QueueUserWorkItem((a_state) =>
            {
                notifier(a_type, a_arg);
                return;
            });
        }
        #endregion


        #region [-] forwarded methods to configuration
        /// <summary>
        /// Each of these properties calls GetConfiguration on every read instead of caching, so the
        /// values follow the current configuration.
        /// </summary>
        public override ATGuid Guid
        {
            get { return GetConfiguration().Guid; }
        }
        public override string Name
        {
            get { return GetConfiguration().Name; }
        }
        public override string DisplayName
        {
            get { return GetConfiguration().DisplayName; }
        }
        public override VDAccessControlList Acl
        {
            get { return GetConfiguration().Acl; }
        }
        public override ATGuid DialParamGuid
        {
            get { return GetConfiguration().DialParamGuid; }
        }
        public override bool Autostart
        {
            get { return GetConfiguration().Autostart; }
        }
        public override VDAdapterCache Cache
        {
            get { return GetConfiguration().Cache; }
        }
        public override string Classification
        {
            get { return GetConfiguration().Classification; }
        }
        public override int Priority
        {
            get { return GetConfiguration().Priority; }
        }
        public override bool UseFuzzySearch
        {
            get { return GetConfiguration().UseFuzzySearch; }
        }
        public override Dictionary<string, VDMapping> Mapping
        {
            get { return GetConfiguration().Mapping; }
        }
        #endregion


        #region [-] adapter searching    IVDSearchWorker

        /// <summary>
        /// Returns null unless the adapter is Active; each call creates a new worker.
        /// </summary>
        public override IVDSearchWorker GetSearchWorker()
        {
            if (State != VDAdapterState.Active)
                return null;

            return CreateSearchWorker();
        }
        #endregion


        #region [-] search worker process handling
        /// <summary>
        /// creates a new instance of the custom IVDSearchWorker search worker
        /// indicates that this is for local (RemoteAccess) or remote (AccessClient)
        /// </summary>
        protected IVDSearchWorker CreateSearchWorker()
        {
            // Uses the Undefined worker type and no worker info.
            return CreateSearchWorker(SingleProcessAdapterSearchWorkerType.Undefined, null);
        }
        protected IVDSearchWorker CreateSearchWorker(object a_workerInfo)
        {
            return CreateSearchWorker(SingleProcessAdapterSearchWorkerType.Undefined, a_workerInfo);
        }
        /// <summary>
        /// creates a new instance of the custom IVDSearchWorker search worker
        /// indicates that this is for local (RemoteAccess) or remote (AccessClient)
        /// </summary>
        protected IVDSearchWorker CreateSearchWorker(SingleProcessAdapterSearchWorkerType a_workerType, object a_workerInfo)
        {

            // A construction failure is logged as an error and yields null instead of an
            // exception.
            IVDSearchWorker searchWorker = null;
            try
            {
                searchWorker = new VDServerSingleProcessAdapterSearchWorker(m_logger, a_workerType, this, this, a_workerInfo);
            }
            catch (Exception ex){
                logError(ex);
            }
            return searchWorker;
        }

        /// <summary>
        /// Finds live workers through the subscribers of ProcessCallbackEvent_SendOnNewResult. The
        /// invocation list is copied under the lock, and GotoErrorState is then called on each
        /// target that is a VDServerSingleProcessAdapterSearchWorker, outside the lock. Subscribers
        /// of other types are skipped, and a failure for one worker is logged at debug level
        /// without stopping the rest.
        /// </summary>
        private void closeSearchWorkers()
        {
            try
            {
                Delegate[] searchWorkers = null;
                lock (m_baseLock)
                {
                    var searchResultObservers = ProcessCallbackEvent_SendOnNewResult;
                    if (searchResultObservers != null)
                    {
                        searchWorkers = searchResultObservers.GetInvocationList();
                    }
                }
                if (searchWorkers != null)
                {
                    foreach (var delItem in searchWorkers)
                    {
                        var worker = delItem.Target as VDServerSingleProcessAdapterSearchWorker;
                        if (worker != null)
                        {
                            try
                            {
                                worker.GotoErrorState();
                            }
                            catch (Exception ex)
                            {
                                logDebug(ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logWarning(ex);
            }
        }
        /// <summary>
        /// Fire and forget: callers return before any worker has changed state.
        /// </summary>
        private void cancelAllSearchWorkersAsync()
        {
            ThreadPool.QueueUserWorkItem((a_obj) =>
            {
                closeSearchWorkers();
            });
        }

        /// <summary>
        /// Example: with m_retries at 10 this returns false, and at 11 it returns true.
        /// </summary>
        private bool areMaxRetriesExceeded()
        {
            if (m_retries > MaxGlobalRetries)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the wcf connection object.
        /// This checks first if it is still alive, if not it is "closed".
        /// This is for safety, so that we can "return null" without notifying clients or do other workarounds if we get null.
        /// </summary>
        protected TAdapterEngineContract GetConnectorChannel(bool a_openChannelIfNecessary)
        {
            // Under the lock: an existing channel is returned at once. If opening is not allowed
            // or the retry limit is exceeded, it returns null. Otherwise it calls InitConnector
            // with a 4000 ms wait. When InitConnector reports that it created the proxy but
            // returned no channel, one more lookup is made. Exceptions are logged as warnings, and
            // whatever ret holds at that point is returned.
            lock (m_baseLock)
            {
                TAdapterEngineContract ret = default(TAdapterEngineContract);
                try {
                    ret = getExistingChannel(true);
                    if (ret != null)
                        return ret;

                    if (! a_openChannelIfNecessary)
                    {
                        return default(TAdapterEngineContract);
                    }

                    if (areMaxRetriesExceeded())
                    {
                        return default(TAdapterEngineContract);
                    }
                
                    Tuple<bool, TAdapterEngineContract> result = InitConnector(ConnectorCallback, 4000);
                    ret = result.Item2;
                    if (result.Item1)
                    {
                        if (ret == null)
                            ret = getExistingChannel(true);
                        if (ret == null)
                            return default(TAdapterEngineContract);
                    }
                }
                catch (Exception ex)
                {
                    logWarning(ex);
                }
                return ret;
            }
        }

        /// <summary>
        /// Start the assigned connection and create the channel.
        /// returns "true" if the connection is already established, otherwise newly established
        /// </summary>
        protected Tuple<bool, TAdapterEngineContract> InitConnector(object a_callbackObject, int a_millisecTimeout)
        {
            {
                // Creates the proxy on first use: it builds the command line, picks ProcessLogging
                // or else m_logger, subscribes the connection monitor handler, requests a channel
                // and then starts the process. If no channel comes back yet, it polls until the
                // timeout. A channel that appears is sent Activate with fresh init data. Item1 is
                // true only when this call created and started the proxy. The lock is re-entrant,
                // so calling this from GetConnectorChannel, which already holds it, is allowed.
                logTrace(() => { return "VDSSPSingleSessionEngineBase.InitConnector. Start"; });

                int sleeped = 0;
                bool connectionExisted = false;

                TAdapterEngineContract channel = default(TAdapterEngineContract);

                lock (m_baseLock)   // "m_connector" is null until started
                {
                if (m_connector == null)
                {
                    logTrace(() => { return "VDSSPSingleSessionEngineBase.InitConnector. Start creating connector..."; });

                    String customArgs = CreateCustomArguments();

                    var logger = ProcessLogging;
                    if (logger == null)
                        logger = m_logger;
                    m_connector = new VDServerSingleProcessSingleSessionEngineProxy<TAdapterEngineContract>(logger, this)
                    {
                        ProcessName = ProcessName,
                        Arguments = createCommandlineArguments(customArgs),
                        CallbackChannelContract = a_callbackObject,
                        WcfAddressExtension = "_AdapterEngine",
                    };
                    m_connector.ConnectionStateChanged += new EventHandler<ATWcfConnectionStateEventArgs>(_onConnectionMonitor_stateChanged);
                    // The channel is requested before Start and may still be null; in that case
                    // the polling branch below waits for it.
                    channel = m_connector.ActivateChannel(true, 30);

                    // A failed Start returns (false, null) but leaves m_connector assigned, so the
                    // next call skips creation and goes straight to polling.
                    if (! m_connector.Start())
                    {
                        return Tuple.Create(false, default(TAdapterEngineContract));
                    }

                    connectionExisted = true;
                }

                logTrace(() => { return "VDSSPSingleSessionEngineBase.InitConnector()  try opening channel..."; });

                // Example with a 4000 ms timeout: each pass sleeps 100 ms. After 40 passes sleeped
                // is 4000, which is not yet over the limit; on the 41st pass it reaches 4100 and
                // the loop stops, after about 4.1 s.
                if (channel == null)    // reused pipe case branch
                {
                    channel = m_connector.GetExistingChannel(true);
                    while (channel == null)
                    {
                        Thread.Sleep(100);
                        sleeped += 100;
                        channel = m_connector.GetExistingChannel(true);
                        if (sleeped > a_millisecTimeout)
                        {
                            break;
                        }
                    }
                }

                if (channel != null)
                {
                    logTrace(() => { return "VDSSPSingleSessionEngineBase.InitConnector. start connector..."; });

                    channel.Activate(createInitData());
                    // Success resets the failure count used by areMaxRetriesExceeded.
                    m_retries = 0;
                }
                else
                {
                    // Each attempt that ends without a channel counts toward MaxGlobalRetries.
                    m_retries++;
                }
                }   // lock (m_baseLock)

                // Runs after the lock is released; logging does not need the lock.
                if (channel == null)
                {
                    logWarning("try opening channel failed!");
                    return Tuple.Create(connectionExisted, default(TAdapterEngineContract));
                }

                logTrace(() => { return "VDSSPSingleSessionEngineBase.InitConnector. opening channel successfull."; });

                return Tuple.Create(connectionExisted, channel);
            }
        }

        /// <summary>
        /// Lock-taking wrapper around IsConnected.
        /// </summary>
        protected bool IsConnectedSynced(bool a_trySendKeepAlive)
        {
            lock (m_baseLock)
            {
                return IsConnected(a_trySendKeepAlive);
            }
        }
        /// <summary>
        /// Without keep-alive, the existence of a channel is enough. With keep-alive,
        /// IsConnectionAlive must also return true. Any exception gives false. The lookup may open
        /// a channel, because it passes true for opening.
        /// </summary>
        protected bool IsConnected(bool a_trySendKeepAlive)
        {
            var connection = m_connector;
            if (connection == null)
                return false;

            try
            {
                var connectionObj = connection.GetExistingChannel(true, a_trySendKeepAlive);
                if (connectionObj == null)
                    return false;

                if (! a_trySendKeepAlive)
                    return true;

                if(connectionObj.IsConnectionAlive())
                    return true;
            }
            catch (Exception)
            {}

            return false;
        }

        /// <summary>
        /// Same as the two-argument overload with keep-alive off. It returns null when there is no
        /// proxy or the proxy throws, and takes no lock.
        /// </summary>
        private TAdapterEngineContract getExistingChannel(bool a_openChannelIfNecessary)
        {
            var connection = m_connector;
            if (connection == null)
                return default(TAdapterEngineContract);

            try
            {
                var ret = connection.GetExistingChannel(a_openChannelIfNecessary, false);
                return ret;
            }
            catch(Exception)
            {}
            return default(TAdapterEngineContract);
        }
        /// <summary>
        /// Returns null when no proxy exists or the lookup throws; callers that need consistency
        /// with other state use the Synced variant.
        /// </summary>
        private TAdapterEngineContract getExistingChannel(bool a_openChannelIfNecessary, bool a_trySendKeepAlive)
        {
            var connection = m_connector;
            if (connection == null)
                return default(TAdapterEngineContract);

            try
            {
                var ret = connection.GetExistingChannel(a_openChannelIfNecessary, a_trySendKeepAlive);
                return ret;
            }
            catch(Exception)
            {}
            return default(TAdapterEngineContract);
        }
        /// <summary>
        /// Lock-taking wrapper used from thread-pool work, where the lock is not already held.
        /// </summary>
        private TAdapterEngineContract getExistingChannelSynced(bool a_openChannelIfNecessary, bool a_trySendKeepAlive)
        {
            lock (m_baseLock)
            {
                return getExistingChannel(a_openChannelIfNecessary, a_trySendKeepAlive);
            }
        }


        /// <summary>
        /// Used by Activate's background check and by connection-closed events. Unlike
        /// GotoErrorState, it runs base.CleanUp, does not consult the strategy and does not clear
        /// the alive flag. Worker cancellation is queued between two separate lock sections, so
        /// other threads can observe Closing before Error is set.
        /// </summary>
        private void gotoErrorState()
        {
            try
            {
                lock (m_baseLock)
                {
                    if (State != VDAdapterState.Initializing)
                    {
                        State = VDAdapterState.Closing;
                    }
                    base.CleanUp();
                }
                try
                {
                    cancelAllSearchWorkersAsync();
                }
                catch (Exception ex)
                {
                    logInfo(ex);
                }
                lock (m_baseLock)
                {
                    State = VDAdapterState.Error;
                }

            }
            catch (Exception ex)
            {
                logError(ex);
            }
        }
        /// <summary>
        /// Unlike GotoActiveStateAfterError, this does not clear the last error; it only sets
        /// ActiveTask.
        /// </summary>
        private void gotoActiveStateAfterError()
        {
            try
            {
                lock (m_baseLock)
                {
                    ActiveTask = VDTask.Activate;
                }
            }
            catch (Exception ex)
            {
                logError(ex);
            }
        }


        /// <summary>
        /// Handles states reported by the engine. A state equal to the current one is ignored.
        /// Error passes through Closing (unless Initializing), records the message, then sets
        /// Error, without the lock and without suspending. Active is acted on only from Suspended
        /// or Error, where it clears the error and requests reactivation; every other report is
        /// ignored.
        /// </summary>
        protected virtual void OnProcessSession_StateChanged(VDAdapterState a_newState, string a_lastErrorMessage)
        {
            var state = State;

            // process the states
            if (a_newState == state)
            {
                return;
            }

            if ( a_newState == VDAdapterState.Error)
            {
                if (VDAdapterState.Initializing != state)
                {
                    State = VDAdapterState.Closing;
                }
                this.SetLastError(a_lastErrorMessage);
                State = VDAdapterState.Error;
                return;
            }

            if ( (a_newState == VDAdapterState.Active))
            {
                // Error state
                if ( (VDAdapterState.Suspended == state) || (VDAdapterState.Error == state))
                {
                    SetLastError(null);
                    GotoActiveStateAfterError();
                    return;
                }
            }
        }


        /// <summary>
        /// Subscribers are notified first, on a thread-pool thread. A move into ConnectionClosed
        /// from another state while Active leads to the error state. Connected requests
        /// reactivation when the old state was ConnectionClosed or the adapter is in Error. State
        /// is read once at entry, so both checks use the same snapshot.
        /// </summary>
        private void _onConnectionMonitor_stateChanged(object a_sender, ATWcfConnectionStateEventArgs a_e)
        {
            VDAdapterState currentState = State;

            signalNotificationAsync(SingleProcessAdapterNotificationType.ConnectionStateChanged, a_e);

            // Server Process has got a closed session and now closes connection, sends newState == ConnectionClosed
            if (a_e.NewState == ATWcfConnectionState.ConnectionClosed && 
                a_e.OldState != ATWcfConnectionState.ConnectionClosed &&
                VDAdapterState.Active == currentState)
            {
                gotoErrorState();
            }
            if (a_e.NewState == ATWcfConnectionState.Connected)
            {
                if (a_e.OldState == ATWcfConnectionState.ConnectionClosed || currentState == VDAdapterState.Error)
                {
                    gotoActiveStateAfterError();
                }
            }
        }
        #endregion


        #region { special connector methods }
        /// <summary>
        /// Lock-taking wrapper around startConnector.
        /// </summary>
        private bool startConnectorSynced(object a_callbackobject)
        {
            lock (m_baseLock)
            {
                return startConnector(a_callbackobject);
            }
        }
        /// <summary>
        /// Unlike InitConnector, this creates the proxy with m_logger, ignores the result of Start,
        /// opens no channel and sends no Activate. It returns true when it created the proxy; for
        /// an existing proxy it resumes the monitor and returns false.
        /// </summary>
        private bool startConnector(object a_callbackObject)
        {
            if (m_connector == null)
            {
                String customArgs = CreateCustomArguments();

                m_connector = new VDServerSingleProcessSingleSessionEngineProxy<TAdapterEngineContract>(m_logger, this)
                {
                    ProcessName = ProcessName,
                    Arguments = createCommandlineArguments(customArgs),
                    CallbackChannelContract = a_callbackObject,
                    WcfAddressExtension = "_AdapterEngine",
                };
                m_connector.ConnectionStateChanged += new EventHandler<ATWcfConnectionStateEventArgs>(_onConnectionMonitor_stateChanged);
                m_connector.Start();
                return true;
            }
            else
            {
                m_connector.ResumeMonitor();
            }
            return false;
        }
        private void suspendConnectorSynced()
        {
            lock (m_baseLock)
            {
                suspendConnector();
            }
        }
        /// <summary>
        /// Only suspends monitoring; the proxy and its channel remain. Failures are logged at debug
        /// level.
        /// </summary>
        private void suspendConnector()
        {
            try
            {
                var connection = m_connector;
                if (connection != null)
                {
                    connection.SuspendMonitor();
                }
            }
            catch (Exception ex)
            {
                logDebug(ex);
            }
        }
        private void closeConnectorSynced()
        {
            lock (m_baseLock)
            {
                closeConnector();
            }
        }
        /// <summary>
        /// Order: suspend the monitor, dispose the proxy, unsubscribe the handler, clear the field.
        /// Unsubscribing with a new delegate instance works because delegate equality compares
        /// target and method. Exceptions are logged as warnings.
        /// </summary>
        private void closeConnector()
        {
            try
            {
                if (m_connector != null)
                {
                    m_connector.SuspendMonitor();
                    m_connector.Dispose();
                    m_connector.ConnectionStateChanged -= new EventHandler<ATWcfConnectionStateEventArgs>(_onConnectionMonitor_stateChanged);
                    m_connector = null;
                }
            }
            catch (Exception ex)
            {
                logWarning(ex);
            }
        }

        /// <summary>
        /// Create here your own , maybe specific "requestXyz" ... arguments with whitespace separated text (commandline arguments)
        /// </summary>
        protected virtual String CreateCustomArguments()
        {
            // Base version adds no extra arguments.
            return string.Empty;
        }
        private String createCommandlineArguments()
        {
            String customArgs = CreateCustomArguments();
            return createCommandlineArguments(customArgs);
        }

        /// <summary>
        /// Example: null or empty custom arguments give "-engine closeAfterDisconnectInMs=1000 "
        /// with a trailing space, because Join keeps the empty element. "-x 1" gives "-engine
        /// closeAfterDisconnectInMs=1000 -x 1".
        /// </summary>
        private String createCommandlineArguments(String a_customArgs)
        {
            String customArgs = a_customArgs ?? "";
            return string.Join(" ", new[] { "-engine", string.Format("closeAfterDisconnectInMs={0}", "1000"), customArgs });
        }

        /// <summary>
        /// Built fresh on each call from the current configuration: schema, DN, directory name,
        /// icon index, serialized configuration, the ProcessLogging handler, and the dial parameter
        /// looked up by the configuration's DialParamGuid.
        /// </summary>
        private VDAdapterEngineProcessInitData createInitData()
        {
            var configuration = GetConfiguration();
            return new VDAdapterEngineProcessInitData
            {
                ConfigSchema = Schema,
                DN = DN,
                VirtualDirectoryName = VirtualDirectoryName,
                IconIndex = this.IconIndex,
                AdapterSerial = configuration.SerializeToByteArray(),
                LoggingHandler = ProcessLogging,
                DialParam = VDTelephonyServices.GetDialParam(configuration.DialParamGuid)
            };
        }
        /// <summary>
        /// Lock-taking wrapper around registerSessionCallback.
        /// </summary>
        private bool registerSessionCallbackSynced(VDAdapterEngineUseProcessCallback a_callback)
        {
            lock (m_baseLock)
            {
                return registerSessionCallback(a_callback);
            }
        }
        /// <summary>
        /// Removing the handlers first keeps repeated registration of the same object from adding
        /// duplicates. A null callback returns false, and so does an exception while subscribing,
        /// in which case some handlers may already be attached.
        /// </summary>
        private bool registerSessionCallback(VDAdapterEngineUseProcessCallback a_processCallback)
        {
            if (a_processCallback == null)
                return false;
            
            unregisterSessionCallback(a_processCallback);
            try
            {
                a_processCallback.Adapter_ProcessNotification += new Adapter_ProcessNotificationDelegate(_onSessionCallback_AdapterNotification);
                a_processCallback.Adapter_ProcessStateChanged += new Adapter_ProcessStateChangedDelegate(_onSessionCallback_AdapterStateChanged);
                a_processCallback.SearchWorker_SendOnNewResult += new ProcessCallback_SendOnNewResultDelegate(_onSessionCallback_SendOnNewResult);
                a_processCallback.SearchWorker_SendOnStateChanged += new ProcessCallback_SendOnStateChangedDelegate(_onSessionCallback_SendOnStateChanged);

                a_processCallback.SearchJob_OnNewResult += new ProcessCallback_OnNewResultDelegate(_onSessionCallback_OnNewResult);
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Mirrors registerSessionCallback handler for handler; a null callback is ignored and
        /// exceptions are swallowed.
        /// </summary>
        private void unregisterSessionCallback(VDAdapterEngineUseProcessCallback a_processCallback)
        {
            if (a_processCallback == null)
                return;

            try
            {
                a_processCallback.Adapter_ProcessNotification -= new Adapter_ProcessNotificationDelegate(_onSessionCallback_AdapterNotification);
                a_processCallback.Adapter_ProcessStateChanged -= new Adapter_ProcessStateChangedDelegate(_onSessionCallback_AdapterStateChanged);
                a_processCallback.SearchWorker_SendOnNewResult -= new ProcessCallback_SendOnNewResultDelegate(_onSessionCallback_SendOnNewResult);
                a_processCallback.SearchWorker_SendOnStateChanged -= new ProcessCallback_SendOnStateChangedDelegate(_onSessionCallback_SendOnStateChanged);

                a_processCallback.SearchJob_OnNewResult -= new ProcessCallback_OnNewResultDelegate(_onSessionCallback_OnNewResult);
            }
            catch {}
        }
        /// <summary>
        /// Delegates to the callback's ClearEvents and swallows any exception; a null callback is
        /// ignored.
        /// </summary>
        private void clearProcessCallbacks(VDAdapterEngineUseProcessCallback a_processCallback)
        {
            if (a_processCallback == null)
                return;

            try
            {
                a_processCallback.ClearEvents();
            }
            catch { }
        }


        /// <summary>
        /// Relays worker state changes to this adapter's subscribers, using a snapshot of the
        /// event. With no subscriber, the change is only logged at debug level.
        /// </summary>
        private void _onSessionCallback_SendOnStateChanged(string a_searchWorkerId, VDSearchWorker_State a_state)
        {
            var observer = ProcessCallbackEvent_SendOnStateChanged;
            if (observer != null)
            {
                observer(a_searchWorkerId, a_state);
                return;
            }
            logDebug(String.Format("no observer registered. SearchWorkerId: '{0}' State: '{1}'", a_searchWorkerId, a_state));
        }
        /// <summary>
        /// The subscribers of this event are also the list closeSearchWorkers walks to find live
        /// workers.
        /// </summary>
        private void _onSessionCallback_SendOnNewResult(string a_searchWorkerId, byte[] a_resultEntry)
        {
            var observer = ProcessCallbackEvent_SendOnNewResult;
            if (observer != null)
            {
                observer(a_searchWorkerId, a_resultEntry);
                return;
            }
            logDebug(String.Format("no observer registered. SearchWorkerId: '{0}'", a_searchWorkerId));
        }

        /// <summary>
        /// Relays search-job results with their job state; with no subscriber the result is dropped
        /// after a debug log entry.
        /// </summary>
        private void _onSessionCallback_OnNewResult(string a_searchJobId, int a_searchJobState, byte[] a_resultEntry)
        {
            var observer = ProcessCallbackEvent_OnNewResult;
            if (observer != null)
            {
                observer(a_searchJobId, a_searchJobState, a_resultEntry);
                return;
            }
            logDebug(String.Format("no observer registered. SearchJobId: '{0}'", a_searchJobId));
        }


        /// <summary>
        /// Exceptions from state handling are logged and not passed back to the callback object
        /// that raised the event.
        /// </summary>
        private void _onSessionCallback_AdapterStateChanged(VDAdapterState a_newState, string a_lastErrorMessage)
        {
            try
            {
                logDebug("Received StateChanged event.");

                OnProcessSession_StateChanged(a_newState, a_lastErrorMessage);
            }
            catch (Exception ex)
            {
                logError(ex);
            }
        }
        /// <summary>
        /// Only writes a debug entry; the message and detail values are not used.
        /// </summary>
        private void _onSessionCallback_AdapterNotification(int a_message, string a_messageDetail)
        {
            try
            {
                logDebug("process notification received");
            }
            catch (Exception ex)
            {
                logError(ex);
            }
        }

        /// <summary>
        /// Lock-taking wrapper called from Activate.
        /// </summary>
        private void registerDialParamChangedSynced()
        {
            lock (m_baseLock)
            {
                registerDialParamChanged();
            }
        }
        /// <summary>
        /// Lock-taking wrapper around unregisterDialParamChanged.
        /// </summary>
        private void unregisterDialParamChangedSynced()
        {
            lock (m_baseLock)
            {
                unregisterDialParamChanged();
            }
        }

        /// <summary>
        /// Acts only when the telephony instance is a VDTelephonyServicesServer. Removing before
        /// adding keeps one subscription across repeated Activate calls. Exceptions are swallowed.
        /// </summary>
        private void registerDialParamChanged()
        {
            try
            {
                var vdTelephonySrv = VDTelephonyServices.Instance as VDTelephonyServicesServer;

                if (vdTelephonySrv != null)
                {
                    vdTelephonySrv.DialParamChanged -= new EventHandler<DialParamChangedEventArgs>(_onTelephonyService_DialParamChanged);
                    vdTelephonySrv.DialParamChanged += new EventHandler<DialParamChangedEventArgs>(_onTelephonyService_DialParamChanged);
                }
            }
            catch { }
        }
        /// <summary>
        /// The server-side counterpart of registerDialParamChanged; close calls it during teardown.
        /// </summary>
        private void unregisterDialParamChanged()
        {
            try
            {
                var vdTelephonySrv = VDTelephonyServices.Instance as VDTelephonyServicesServer;

                if (vdTelephonySrv != null)
                {
                    vdTelephonySrv.DialParamChanged -= new EventHandler<DialParamChangedEventArgs>(_onTelephonyService_DialParamChanged);
                }
            }
            catch { }
        }

        /// <summary>
        /// Changes for other dial-parameter ids are ignored. A matching change is sent on a
        /// thread-pool thread, so the thread raising the event does not wait on the channel call.
        /// The parameter is looked up again by the event's id, and the lookup may open a channel.
        /// </summary>
        private void _onTelephonyService_DialParamChanged(object a_sender, DialParamChangedEventArgs a_e)
        {
            var serial = GetConfiguration();
            var dialParamGuidLocal = serial.DialParamGuid;
            if (a_e.DialParamGuid != dialParamGuidLocal)
                return;

            ThreadPool.QueueUserWorkItem((a) =>
            {
                try
                {
                    logDebug("Sending new DialParameter...");

                    var channel = getExistingChannelSynced(true, false);
                    if (channel != null)
                    {
                        var dialParamData = VDTelephonyServices.GetDialParam(a_e.DialParamGuid);
                        channel.UpdateDialParameter(new ATTDialParamObjectSerialWrapper { DialParam = dialParamData });
                    }
                }
                catch(Exception ex)
                {
                    logDebug(ex);
                }
            });
        }
        #endregion
        #endregion





        #region [-] logging methods
        /// <summary>
        /// Produces "file.function.line" from the values filled in at the call site, with the full
        /// file path. "n.a." is returned only if formatting throws.
        /// </summary>
        private static string getLogSource(string a_fileName = "", string a_function = "", int a_lineNumber = 0)
        {
            try
            {
                return $"{a_fileName}.{a_function}.{a_lineNumber}";
            }
            catch { }
            return "n.a.";
        }

        /// <summary>
        /// Falls back to Log.Common if the field is null.
        /// </summary>
        protected IATLoggingEx Logger { get { return m_logger ?? Log.Common; } }

        /// <summary>
        /// A null message is dropped before any source string is built.
        /// </summary>
        protected void logDebug(string a_msg, [CallerLineNumber] int a_lineNumber = 0, [CallerMemberName] string a_function = "", [CallerFilePath] string a_fileName = "")
        {
            if (a_msg == null)
                return;

            var log = m_logger;
            if (log == null)
                return;

            var logSrc = getLogSource(a_fileName, a_function, a_lineNumber);
            log.LOG_DEBUG(logSrc, a_msg);
        }
        /// <summary>
        /// The message function is called only after the logger check passes; a null result is
        /// logged as an empty string.
        /// </summary>
        protected void logDebug(Func<object> a_msgFunc, [CallerLineNumber] int a_lineNumber = 0, [CallerMemberName] string a_function = "", [CallerFilePath] string a_fileName = "")
        {
            if (a_msgFunc == null)
                return;

            var log = m_logger;
            if (log == null)
                return;

            var logSrc = getLogSource(a_fileName, a_function, a_lineNumber);
            var msg = a_msgFunc()?.ToString() ?? "";
            log.LOG_DEBUG(logSrc, msg);
        }
        /// <summary>
        /// Logs the exception object itself at debug level with the call-site source.
        /// </summary>
        protected void logDebug(Exception a_ex, [CallerLineNumber] int a_lineNumber = 0, [CallerMemberName] string a_function = "", [CallerFilePath] string a_fileName = "")
        {
            var log = m_logger;
            if (log == null)
                return;

            var logSrc = getLogSource(a_fileName, a_function, a_lineNumber);
            log.LOG_DEBUG(logSrc, a_ex);
        }
        /// <summary>
        /// Logs the exception at info level; gotoErrorState uses it for failures while queuing
        /// worker cancellation.
        /// </summary>
        protected void logInfo(Exception a_ex, [CallerLineNumber] int a_lineNumber = 0, [CallerMemberName] string a_function = "", [CallerFilePath] string a_fileName = "")
        {
            var log = m_logger;
            if (log == null)
                return;

            var logSrc = getLogSource(a_fileName, a_function, a_lineNumber);
            log.LOG_INFO(logSrc, a_ex);
        }
        /// <summary>
        /// Passes the function to TRACE without calling it, and adds no source location.
        /// </summary>
        protected void logTrace(Func<object> a_msgFunc)
        {
            if (a_msgFunc == null)
                return;

            var log = m_logger;
            if (log == null)
                return;

            log.TRACE(a_msgFunc);
        }
        /// <summary>
        /// Logged with the event type INVALID; a null message is dropped.
        /// </summary>
        protected void logWarning(string a_msg, [CallerLineNumber] int a_lineNumber = 0, [CallerMemberName] string a_function = "", [CallerFilePath] string a_fileName = "")
        {
            if (a_msg == null)
                return;

            var log = m_logger;
            if (log == null)
                return;

            var logSrc = getLogSource(a_fileName, a_function, a_lineNumber);
            log.LOG_WARNING(ATLogEventType.INVALID, logSrc, a_msg);
        }
        /// <summary>
        /// Logs the exception object at warning level with the call-site source.
        /// </summary>
        protected void logWarning(Exception a_ex, [CallerLineNumber] int a_lineNumber = 0, [CallerMemberName] string a_function = "", [CallerFilePath] string a_fileName = "")
        {
            var log = m_logger;
            if (log == null)
                return;

            var logSrc = getLogSource(a_fileName, a_function, a_lineNumber);
            log.LOG_WARNING(logSrc, a_ex);
        }
        /// <summary>
        /// Logs the exception object at error level with the call-site source.
        /// </summary>
        protected void logError(Exception a_ex, [CallerLineNumber] int a_lineNumber = 0, [CallerMemberName] string a_function = "", [CallerFilePath] string a_fileName = "")
        {
            var log = m_logger;
            if (log == null)
                return;

            var logSrc = getLogSource(a_fileName, a_function, a_lineNumber);
            log.LOG_ERROR(logSrc, a_ex);
        }
        #endregion
    }
}
