using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.ExternalProcess;
using CALBEREL.Atlas.ExternalProcess.Server;
using CALBEREL.Atlas.ExternalProcess.Shared;


namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
   /// <summary>
   /// Keeps one helper process and its named-pipe channel alive for one TContract; all connector
   /// access goes through m_lock inherited from the monitor base.
   /// </summary>
   public class VDServerSingleProcessConnectionProxy <TContract> : ATWcfConnectionMonitor
   {
      public const string ProxyLogClass = "VDServerSingleProcessConnectionProxy";


      /// <summary>
      /// Refreshed on every GetChannel call and every successful state check.
      /// </summary>
      private DateTime m_lastAccessTime = DateTime.UtcNow;
      /// <summary>
      /// process name. E.G. E_LogA
      /// </summary>
      private string m_processName;
      /// <summary>
      /// process arguments. E.G. /param1 A /param2 C
      /// </summary>
      private string m_processArguments;
      /// <summary>
      /// extension used for the WCF named pipe identifier.
      /// </summary>
      private string m_wcfAddressExtension;
      /// <summary>
      /// call back channel (null if not used)
      /// </summary>
      private object m_callbackChannelContract;
      /// <summary>
      /// Max. retries for open connection.
      /// </summary>
      private int m_maxConnectionRetries;
      /// <summary>
      /// process connector with which is used as the active connector.
      /// Note, only one connector gets active per proxy.
      /// </summary>
      private VDServerSingleProcessConnector<TContract> m_connector;
      /// <summary>
      /// the current channel state: 
      /// </summary>
      private CommunicationState m_proxyState;
      /// <summary>
      /// number of retries since last successfull connection.
      /// </summary>
      private int m_retries;

      /// <summary>
      /// true if this proxy instance supports interface IATReportLogDataChanged 
      /// (used to be able to react on IATLoggingSupportChangedEvent.LogDataChanged()).
      /// </summary>
      private readonly bool m_isReportLogDataChangedSupported;


      //------------------------------------------------------------------------
      #region ctor./dtor.

      /// <summary>
      /// ctor.
      /// </summary>
      public VDServerSingleProcessConnectionProxy(IATLog a_logger) : base(a_logger)
      {
         // Must be set before registerLogDataChangedEvent, which only subscribes when this flag is
         // true.
         m_isReportLogDataChangedSupported = isReportLogDataChangedSupported();
         registerLogDataChangedEvent();
      }

      /// <summary>
      /// overwritten dtor.
      /// </summary>
      public override void Close()
      {
         // The monitor is stopped first, so no queued task can reopen the process after the
         // connector below is released.
         base.Close();

         // close proxy
         CloseConnectionProxySafe();
      }

      /// <summary>
      /// Unsubscribing first stops a late LogDataChanged event from reaching a proxy whose process
      /// is being closed.
      /// </summary>
      protected void CloseConnectionProxySafe()
      {
         try
         {
            // unregisters only if registered.
            unregisterLogDataChangedEvent();
         }
         catch
         {
         }

         // close process 
         CloseProcessConnectorSafe();
      }

      protected void CloseProcessConnectorSafe()
      {
         // The connector is detached under the lock but disposed outside it, so a slow process
         // shutdown does not hold m_lock. A second call finds null and does nothing.
         VDServerSingleProcessConnector<TContract> connector = null;
         lock(m_lock)
         {
            connector = m_connector;
            m_connector = null;
         }
         try
         {
            connector?.Dispose();
         }
         catch (Exception ex)
         {
            Logger.WARNING(ex);
         }
      }

      public override bool Start()
      {
         // Logging settings are sent as a queued task, so they reach the process on the monitor
         // thread after startup has tried to open the channel.
         bool ok = base.Start();
         if (ok)
         {
            // update log data after process log is ready.
            enqueueUpdateLoggingTask();
         }
         return ok;
      }

      #endregion

      //------------------------------------------------------------------------
      #region properties

      /// <summary>
      /// process name. (E.G. TestProc.exe or \\Exchange\Drive))
      /// </summary>
      public string ProcessName
      {
         get { return m_processName; }
         set { m_processName = value; }
      }

      /// <summary>
      /// process arguments (e.g. /p1 AtZC /p2=17 C).
      /// </summary>
      public string Arguments
      {
         get { return m_processArguments; }
         set { m_processArguments = value; }
      }


      /// <summary>
      /// hook parameter to support grouping of processes (empty means one process per caller/proxy).
      /// </summary>
      public string SharedProcessId { get; set; }

      /// <summary>
      /// extension string for the WCF named pipe identifier.
      /// This extension string will be added after the munged named pipe identifier.
      /// This will enable to create different instances of the same type.
      /// </summary>
      public string WcfAddressExtension
      {
         get { return m_wcfAddressExtension; }
         set { m_wcfAddressExtension = value; }
      }

      /// <summary>
      /// Gets or sets the callback channel contract.
      /// That means the instance of a special contract for callbacks from
      /// the process side (server) - that must be implemented on the client side.
      /// 
      /// dtor -> has to release the instance for a clean close of the connection.
      /// </summary>
      public object CallbackChannelContract
      {
         get
         {
            lock (m_lock)
            {
               return m_callbackChannelContract;
            }
         }
         set
         {
            lock (m_lock)
            {
               // After disposal the value is dropped, so a released callback object is never
               // stored again.
               if (IsDisposedSynchronized())
               {
                  return;
               }
               m_callbackChannelContract = value;
            }
         }
      }

      /// <summary>
      /// Max. retries of process creations an open connections.
      /// </summary>
      public int MaxConnectionRetries
      {
         get { return m_maxConnectionRetries; }
         set { m_maxConnectionRetries = value; }
      }

      /// <summary>
      /// current retries for opening a connection
      /// </summary>
      public int ConnectionRetries
      {
         get { return m_retries; }
      }


      /// <summary>
      /// true if the provided retries are exceeded for opening the connection
      /// </summary>
      /// <param name="a_maxRetries"></param>
      /// <returns></returns>
      public bool AreMaxRetriesExceed(int a_maxRetries)
      {
         // Strictly greater: with a_maxRetries 3, the fourth failed attempt in a row is the first
         // that counts as exceeded.
         if (m_retries > a_maxRetries)
         {
            return true;
         }
         return false;
      }


      /// <summary>
      /// identifier for the channel.
      /// </summary>
      public string ConnectionId
      {
         get
         {
            lock (m_lock)
            {
               if (IsDisposed)
               {
                  return String.Empty;
               }

               var connector = m_connector;
               if (connector == null)
               {
                  return String.Empty;
               }

               return connector.ConnectionId;
            }
         }
      }
      #endregion


      //------------------------------------------------------------------------
      #region common inherited

      public bool IsConnected()
      {
         lock (m_lock)
         {
            if (IsDisposed)
            {
               return false;
            }

            var connector = m_connector;
            if (connector == null)
            {
               return false;
            }

            return connector.IsConnected();
         }
      }

      public CommunicationState GetCommunicationState()
      {
         // Checked without the lock as a fast path; the connector is still read under the lock.
         if (IsDisposed)
         {
            return CommunicationState.Closed;
         }

         lock (m_lock)
         {
            var connector = m_connector;
            if (connector == null)
            {
               return CommunicationState.Closed;
            }

            return connector.GetCommunicationState();
         }
      }

      public TContract GetExistingChannel(bool a_openChannelIfNecessary)
      {
         return GetExistingChannel(a_openChannelIfNecessary, false);
      }

      public TContract GetExistingChannel(bool a_openChannelIfNecessary, bool a_sendKeepAlive)
      {
         // 20 is the retry count passed on to the connector when opening an existing channel.
         return GetExistingChannel(a_openChannelIfNecessary, a_sendKeepAlive, 20);
      }

      public TContract GetExistingChannel(bool a_openChannelIfNecessary, bool a_sendKeepAlive, int a_retries)
      {
         lock (m_lock)
         {
            if (IsDisposed)
            {
               return default(TContract);
            }
            try
            {
               return getExistingChannel(a_openChannelIfNecessary, a_sendKeepAlive, a_retries);
            }
            catch (Exception ex)
            {
               Logger.WARNING(ex);
            }
            return default(TContract);
         }
      }

      public VDWcfNamedPipeConnector<TContract> CreateWcfSession(object a_callbackChannel)
      {
         // Checked again inside the lock because disposal may happen between the two checks.
         if (IsDisposed)
         {
            return null;
         }
         lock (m_lock)
         {
            if (IsDisposed)
            {
               return null;
            }

            var connector = m_connector;
            if (connector == null)
            {
               return null;
            }

            // create one session only
            var session = connector.CreateWcfSession(a_callbackChannel);
            return session;
         }
      }


      /// <summary>
      /// Activate channel: 
      ///    provision of a au thorized communication channel.
      /// - 
      /// </summary>
      /// <param name="a_retries"></param>
      /// <returns></returns>
      /// <returns></returns>
      public TContract ActivateChannel(bool a_createProcessIfNecessary, int a_retries)
      {
         // Read without the lock. With a connector present, a_createProcessIfNecessary and
         // a_retries are ignored and 20 retries with keep-alive are used.
         var connector = m_connector;
         if (connector != null)
         {
            return connector.GetChannel(true, true, 20);
         }

         return GetChannel(a_createProcessIfNecessary, a_retries);
      }
      /// <summary>
      /// Deactivate communication channel:
      ///  - frees channel resources
      ///  - free process ressoureces
      ///  - free unused communication resources
      /// </summary>
      /// <returns></returns>
      public void DeactivateChannel(bool a_async)
      {
         // The async path only queues a CloseConnection task, so it can be called from a thread
         // that holds m_lock or runs a channel call without blocking on the monitor.
         if (a_async)
         {
            CloseChannelAsync();
         }
         else
         {
            CloseChannel();
         }
      }

      public virtual bool InitializeChannel(TContract a_channel)
      {
         return true;
      }

      /// <summary>
      /// true if the state of the monitored working (comm/web-service) is active: 
      /// - if !tryCreateChannelIfNecessary and no channel exists, true is returned but no channel is available.
      /// </summary>
      /// <returns></returns>
      public (bool, TContract) CheckActiveState(bool tryCreateChannelIfNecessary)
      {
         CommunicationState cstate;
         return CheckActiveState(tryCreateChannelIfNecessary, out cstate);
      }

      protected (bool, TContract) CheckActiveState(bool trycreateChannelIfNecessary, out CommunicationState cstate)
      {
         Exception exception;


         if (trycreateChannelIfNecessary)
         {
            return checkStateCreateChannelIfNecessary(out cstate, out exception);
         }
         else
         {
            return checkStateForExistingChannel(out cstate, out exception);
         }
      }


      #endregion

      //------------------------------------------------------------------------
      #region IATConnectionMonitor (inherited)

      /// <summary>
      /// Whenever AddTask() is called, the monitor signals that a task was queued and this method is called.
      /// A task queue will be provided to the implementor, who then can pop off and execute the tasks. 
      /// </summary>
      protected override bool OnSignalTask(IWcfConnectionTask a_task)
      {
         // A null task counts as handled so the monitor keeps running.
         if (a_task == null)
         {
            return true;
         }

         bool res = true;
         switch (a_task.TaskType)
         {
            case WcfConnectionTaskType.OpenConnection:
            {
               res = onOpenConnection(a_task);
            }
            break;


            case WcfConnectionTaskType.CloseConnection:
            {
               res = onCloseConnection(a_task);
            }
            break;

            case WcfConnectionTaskType.UpdateLogging:
            {
               res = onUpdateLogging(a_task);
            }
            break;

            // Timeouts reach OnSignalTimeout; here they are ignored like unknown task types.
            case WcfConnectionTaskType.SignalTimeout:
            default:
            {
            }
            break;
         }

         return res;
      }

      /// <summary>
      /// Whenever the internal timeout gets expired, this method will be called, 
      /// to react on that event. Repeated calls of this method will be done
      /// if the client does not call StopTimeout().
      /// 
      /// </summary>
      protected override bool OnSignalTimeout()
      {
         Exception texp;

         var resChannel = default(TContract);
         try
         {
            // Every timeout may start a new process if none answers, because this check creates
            // the channel when necessary.
            var ret = checkState(out m_proxyState, out texp);
            if (ret.Item1)
            {
               resChannel = ret.Item2;
            }
         }
         catch (Exception ex)
         {
            Logger.WARNING(ex);
         }

         // check state
         try
         {
            // Called even when the check failed, with default(TContract), so overrides must accept
            // null. Their exceptions are swallowed so the timer keeps firing.
            OnCheckChannel(resChannel);
         }
         catch (Exception)
         {

         }

         // Always true, so a failed check never stops the monitor.
         return true;
      }

      /// <summary>
      /// Whenever the monitor is being started it does that in an own thread
      /// for handling tasks, and this method is called. 
      /// </summary>
      protected override bool OnSignalStartup()
      {
         // The result is dropped; startup only tries to start the process and open the channel
         // once. A failure is counted in m_retries.
         var x = GetChannel(true, 20);
         return true;
      }

      protected override string getLogClass()
      {
         return ProxyLogClass;
      }

      #endregion

      //------------------------------------------------------------------------
      #region own virtuals

      /// <summary>
      /// check state of channel of provided.
      /// </summary>
      /// <param name="a_channel">Contract or null (if not existing).</param>
      /// <returns></returns>
      protected virtual bool OnCheckChannel(TContract a_channel)
      {
         return true;
      }

      #endregion

      //------------------------------------------------------------------------
      #region Connection Handling

      private bool onOpenConnection(IWcfConnectionTask a_task)
      {
         Exception exception;
         checkStateCreateChannelIfNecessary(out m_proxyState, out exception);

         return true;
      }

      private bool onCloseConnection(IWcfConnectionTask a_task)
      {
         // make sure closing is handled by same thread which starts new process (OpenConnection)
         // otherwise we find a strange behaviouu which opened process will be closed
         CloseProcessConnectorSafe();
         return true;
      }

      private bool onUpdateLogging(IWcfConnectionTask a_task)
      {
         lock (m_lock)
         {
            // The lock keeps the connector from being replaced while settings are sent.
            updateLogging();
         }
         return true;
      }

      private (bool,TContract) checkState(out CommunicationState a_newState, out Exception a_exception)
      {
         a_exception = null;
         a_newState = CommunicationState.Closed;
         try
         {
            return checkStateCreateChannelIfNecessary(out a_newState, out a_exception);
         }
         catch (Exception cex)
         {
            Logger.ERROR(cex);
         }

         return (false, default(TContract));
      }

      private (bool, TContract) checkStateCreateChannelIfNecessary(out CommunicationState a_newState, out Exception a_exception)
      {
         a_exception = null;
         a_newState = CommunicationState.Closed;
         try
         {
            // Creates the process when no live channel exists, with 20 retries.
            var channel = GetChannel(true, 20);
            if (channel != null)
            {
               a_newState = CommunicationState.Opened;
               updateLastAccess();
               return (true, channel);
            }
         }
         catch
         {
         }
         return (false, default(TContract));
      }

      private (bool, TContract) checkStateForExistingChannel(out CommunicationState a_newState, out Exception a_exception)
      {
         a_exception = null;
         a_newState = CommunicationState.Closed;
         try
         {
            // Looks for a live channel with keep-alive but never starts a process.
            var channel = getExistingChannelSynced(true, true);
            if (channel != null)
            {
               a_newState = CommunicationState.Opened;
               updateLastAccess();
               return (true, channel);
            }
         }
         catch (Exception cex)
         {
            Logger.ERROR(cex);
         }
         return (false, default(TContract));
      }

      private void updateLastAccess()
      {
         m_lastAccessTime = DateTime.UtcNow;
      }
      #endregion

      //------------------------------------------------------------------------
      #region Synchronized Methods (if not done externaly)
      /// <summary>
      /// get channel.
      /// </summary>
      /// - if channel does not exist and startProcessIfNecessary creates process) after that tries open connection (max. a_retries times).
      /// <param name="a_startProcessIfNecessary"></param>
      /// <returns></returns>
      protected TContract GetChannel(bool a_startProcessIfNecessary, int a_retries)
      {
         lock (m_lock)
         {
            TContract result = default(TContract);
            try
            {
               updateLastAccess();
               
               // A channel that answers the keep-alive check is reused, and no new process is
               // started.
               result = getExistingChannel(true, true);
               if (result != null)
               {
                  return result;
               }

               if (!a_startProcessIfNecessary)
               {
                  return default(TContract);
               }

               // Start Process Monitor and create new communication connection
               // and new wcf connection.
               InitConnection(CallbackChannelContract);

               // get channel and try to open to check availability...
               result = getExistingChannel(false, true);
               if (result == null)
               {
                  // Counts failures in a row; any success sets it back to zero. Example: two
                  // failures then one success leaves 0.
                  m_retries++;
                  return default(TContract);
               }
               m_retries = 0;
            }
            catch (Exception ex)
            {
               Logger.WARNING(ex);
            }

            return result;
         }
      }

      protected TContract InitConnection(object a_callbackObject)
      {
         // Always returns default; callers must read the channel through getExistingChannel
         // afterwards.
         logTrace(() => "VDServerSingleProcessConnectionProxy.InitConnection. Start");

         lock (m_lock)
         {
            logTrace(() => "VDServerSingleProcessConnectionProxy.InitConnection. Start creating connection...");
            // create new process connection info (WCF named pipe address must be unique for every process -> GUID)
            var pconInfo = new VDSingleProcessConnectionInfo<TContract>()
            {
               ProcessName = ProcessName,
               Arguments = Arguments,
               CallbackChannelContract = a_callbackObject,
               WcfAddressExtension = WcfAddressExtension,
            };

            // release a previous connector and its process before replacing it
            CloseProcessConnectorSafe();

            // initializes the controller which monitors the communication as long as the process instance is alive
            // if the instance is closed, the controller will be automatically removed and the connection instances too
            m_connector = new VDServerSingleProcessConnector<TContract>(m_log, pconInfo);

            // open channel:
            logTrace(() => "VDServerSingleProcessConnectionProxy.InitConnection()  try opening channel...");
            var channel = m_connector.GetChannel(true);
            if (channel == null)
            {
               Logger.WARNING("VDServerSingleProcessConnectionProxy() try opening channel failed!");
               return default(TContract);
            }

            // initialize channel
            InitializeChannel(channel);

            // - send session timeout notification 
            logTrace(()=> "VDServerSingleProcessConnectionProxy.InitConnection. StartSessionTimeoutTimer...");
         }
         logTrace(() => "VDServerSingleProcessConnectionProxy.InitConnection. End");
         return default(TContract);
      }

      /// <summary>
      /// Stops the monitor and closes the connection.
      /// </summary>
      protected void CloseChannel()
      {
         lock (m_lock)
         {
            // Both happen under one lock, so no task can open a new connector in between.
            base.CloseMonitorSafe();
            CloseProcessConnectorSafe();
         }
      }
      /// <summary>
      /// Stops the monitor asynchron (deadlock save).
      /// </summary>
      protected void CloseChannelAsync()
      {
         var task = new ATWcfConnectionTask(WcfConnectionTaskType.CloseConnection);
         base.AddTask(task);
      }

      protected bool IsConnectedSynced(bool a_trySendKeepAlive)
      {
         lock (m_lock)
         {
            return IsConnected(a_trySendKeepAlive);
         }
      }

      /// <summary>
      /// The caller must hold m_lock; IsConnectedSynced takes it.
      /// </summary>
      protected bool IsConnected(bool a_trySendKeepAlive)
      {
         var connector = m_connector;
         if (connector == null)
         {
            return false;
         }

         try
         {
            var ochannel = connector.GetExistingChannel(true);
            if (ochannel == null)
            {
               return false;
            }

            if (!a_trySendKeepAlive)
            {
               return true;
            }

            // send alive
            var ochannela = ochannel as IATIsAlive;
            // A channel without IATIsAlive counts as not connected when a keep-alive is asked for.
            if (ochannela == null)
            {
               return false;
            }

            if (ochannela.IsConnectionAlive())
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
      /// Unlike getExistingChannel, a channel without IATIsAlive gives default here.
      /// </summary>
      private TContract getChannel(bool a_trySendKeepAlive)
      {
         var connector = m_connector;
         if (connector == null)
         {
            return default(TContract);
         }

         try
         {
            var ochannel = connector.GetChannel(true);
            if (ochannel == null)
            {
               return default(TContract);
            }

            if (!a_trySendKeepAlive)
            {
               return ochannel;
            }

            // send alive
            var ochannela = ochannel as IATIsAlive;
            if (ochannela == null)
            {
               return default(TContract);
            }

            if (ochannela.IsConnectionAlive())
            {
               return ochannel;
            }
         }
         catch (Exception)
         {
         }

         return default(TContract);
      }

      private TContract getExistingChannel(bool a_openChannelIfNecessary, bool a_trySendKeepAlive)
      {
         return getExistingChannel(a_openChannelIfNecessary, a_trySendKeepAlive, 20);
      }
      /// <summary>
      /// a_openChannelIfNecessary is not passed on; the connector is always asked to open.
      /// </summary>
      private TContract getExistingChannel(bool a_openChannelIfNecessary, bool a_trySendKeepAlive, int a_retries)
      {
         var connector = m_connector;
         if (connector == null)
         {
            return default(TContract);
         }

         try
         {
            var ochannel = connector.GetExistingChannel(true, a_retries);
            if (ochannel == null)
            {
               return default(TContract);
            }

            if (!a_trySendKeepAlive)
            {
               return ochannel;
            }

            // send alive
            var ochannela = ochannel as IATIsAlive;
            // A channel without IATIsAlive is returned as it is, because its liveness cannot be
            // checked.
            if (ochannela == null)
            {
               return ochannel;
            }

            if (ochannela.IsConnectionAlive())
            {
               return ochannel;
            }
         }
         catch (Exception)
         {
         }

         return default(TContract);
      }


      private TContract getExistingChannelSynced(bool a_openChannelIfNecessary, bool a_trySendKeepAlive)
      {
         lock (m_lock)
         {
            return getExistingChannel(a_openChannelIfNecessary, a_trySendKeepAlive);
         }
      }
      #endregion

      //------------------------------------------------------------------------
      #region private

      private void registerLogDataChangedEvent()
      {
         try
         {
            if (m_isReportLogDataChangedSupported)
            {
               var changedEvent = m_log as IATLoggingSupportChangedEvent;
               if (changedEvent != null)
               {
                  changedEvent.LogDataChanged += onLogDataChanged;
               }
            }
         }
         catch
         {
         }
      }

      private void unregisterLogDataChangedEvent()
      {
         try
         {
            var changedEvent = m_log as IATLoggingSupportChangedEvent;
            if (changedEvent != null)
            {
               changedEvent.LogDataChanged -= onLogDataChanged;
            }
         }
         catch
         {
         }
      }

      private void onLogDataChanged(object a_sender, EventArgs a_args)
      {
         IATLog logger = m_log;
         if (logger == null)
         {
            return;
         }

         try
         {
            // Runs on the logger's event thread without m_lock, unlike the queued UpdateLogging
            // task.
            updateLogging();
         }
         catch (Exception exx)
         {
            logger?.WARNING(exx);
         }
      }

      private void enqueueUpdateLoggingTask()
      {
         var task = new ATWcfConnectionTask(WcfConnectionTaskType.UpdateLogging);
         base.AddTask(task);
      }

      private void updateLogging()
      {
         if (IsDisposed)
         {
            return;
         }

         var loggerx = m_log as IATLoggingEx;
         if (loggerx == null)
         {
            return;
         }

         // update logging if supported:
         try
         {
            if (m_isReportLogDataChangedSupported)
            {
               // Never starts a process: the settings only reach a process that is already
               // running.
               var channel = GetChannel(false, 10) as IATReportLogDataChanged;
               channel?.UpdateLogging(new ATLoggingTransferData(loggerx));
            }
         }
         catch (Exception ex)
         {
            loggerx?.WARNING(ex);
         }
      }

      private static bool isReportLogDataChangedSupported()
      {
         // True only if TContract itself inherits IATReportLogDataChanged; checked once per proxy.
         bool supported =
            typeof(TContract).FindInterfaces((a_type, a_criteria) => a_type == typeof(IATReportLogDataChanged), null).Any();
         return supported;
      }
      #endregion
   }
}
