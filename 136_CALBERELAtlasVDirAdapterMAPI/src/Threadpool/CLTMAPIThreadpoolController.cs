/*
 * Runs the worker pool from a background controller thread. Startup builds a search queue and a
 * CLTMAPIThreadpool of CLTMAPIAdapterThread workers sharing one cloned config, then starts
 * ThreadpoolMain. ThreadpoolMain starts the workers and loops on the controller's events. A wait
 * timeout leads to a health check that prunes closed workers, adds or refills workers, and sets
 * the queue's Active flag. A message event takes the next item from the queue and handles
 * cancel-index queries and notifications. Two event objects are used: the threadpool events, also
 * handed to the pool and the queue, and the controller events the loop waits on. Dispose sets both
 * close events and joins the loop thread, whose exit path disposes the pool and the queue.
 * Activation changes reach the adapter through OnStateNotification.
 */
using System;
using System.Threading;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.Security;
using System.Diagnostics;
using RfcSearchResultEntry = CALBEREL.Atlas.VDir.LDAP.Rfc2251.RfcSearchResultEntry;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Threadpool
{
    /// <summary>
    /// MAPIThreadpoolController.
    /// This MAPI threadpool object manages the MAPI threadpool.
    /// The threadpool inquiries the internal SearchQueue which
    /// contains the MAPI searches .
    /// </summary>
    public sealed class CLTMAPIThreadpoolController
    {
        public const string LogClass            = "CLTMAPIThreadpoolController";

        /// <summary>
        /// Both values are in seconds. The loop waits 30 s per round, and a full worker check needs
        /// at least 40 s since the last one.
        /// </summary>
        internal const int WaitTimeout          = 30;
        internal const int WaitTimeoutCheck     = 40;

        /// <summary>
        /// Results of checkAdapterThreads, which tell onCheckAdapterThreads whether to notify the
        /// adapter.
        /// </summary>
        public const int    ActionNone              = 0;
        public const int    ActionActivate          = 1;
        public const int    ActionDeactivate        = 2;

        /// <summary>
        /// Cap used when the config's ThreadLimit is 0 or less.
        /// </summary>
        private const int   cMaxThreadsDummy        = 128;
        public  const int   cDefaultWorkerThreads   = 1;

        public  int ErrorDisposed   = -10001;
        public  int ErrorException  = -10002;

        private bool m_disposed;
        /// <summary>
        /// Keeps the loop running. It is accessed under the lock through Continue, although the
        /// loop also writes the field directly before breaking out.
        /// </summary>
        private bool m_continue;
        private Thread m_thread;
        private CLTMAPIThreadpoolEvents m_threadpoolEvents;
        private CLTMAPIThreadpoolEvents m_controllerEvents;
        private CLTMAPISearchQueue m_searches;
        private CLTMAPIThreadpool<CLTMAPIAdapterThread> m_threadpool;
        private CLTMAPIConfigBase m_config;
        private Object m_lock = new Object();
        private string m_adapterName;

        /// <summary>
        /// 30 * 1000 gives a 30000 ms wait per loop round.
        /// </summary>
        private int m_waitTimeout = CLTMAPIThreadpoolController.WaitTimeout * 1000;

        /// <summary>
        /// Time of the last full worker check. onWaitTimeout compares it against WaitTimeoutCheck.
        /// </summary>
        private DateTime m_lastAccess;

        public CLTMAPIThreadpoolController()
        {
            init(null);
        }

        /// <summary>
        /// a_config and its Adapter must be non-null, because the adapter name is read directly. A
        /// null name is replaced by a fixed placeholder.
        /// </summary>
        public CLTMAPIThreadpoolController(CLTMAPIConfigBase a_config)
        {
            init(a_config);
            m_config = a_config;
            m_adapterName = m_config.Adapter.Name;
            if (m_adapterName == null)
                m_adapterName = "AdapterName";
        }

        private int init(CLTMAPIConfigBase a_config)
        {
            m_searches = null;
            m_threadpool = null;
            m_config = null;
            // Both event objects are created here, so Events is usable before Startup and the pool
            // can pick it up in its own init.
            m_controllerEvents = new CLTMAPIThreadpoolEvents();
            m_threadpoolEvents = new CLTMAPIThreadpoolEvents();
            m_lastAccess = DateTime.Now;
            return 0;
        }

        public void Dispose()
        {
            if (m_disposed == true)
                return;
            dispose();
        }

        public bool IsDisposed()
        {
            lock (m_lock)
            {
                return m_disposed;
            }
        }

        public void Close()
        {
            Dispose();
        }

        /// <summary>
        /// Only the first caller gets past the flag and shuts down.
        /// </summary>
        private void dispose()
        {
            lock (m_lock)
            {
                if (m_disposed)
                {
                    return;
                }
                m_disposed = true;
            }

            shutdownThreadpool();
        }

        /// <summary>
        /// When the loop thread exists, Join waits for ThreadpoolMain to see the close event and
        /// run its own cleanup. Without a thread, because Startup never ran or failed before the
        /// thread was created, the same cleanup runs here. Exceptions from Join are swallowed.
        /// </summary>
        private int shutdownThreadpool()
        {
            signalClose();

            if (m_thread != null)
            {
                try
                {
                    m_thread.Join();
                }
                catch
                {
                }
            }
            else
            {
                signalCloseThreadpool();
                closeThreadpool();
                closeSearches();
                clear();
            }

            return 0;
        }

        private void clear()
        {
            signalClose();
        }

        /// <summary>
        /// Each event is signalled in its own try, so a failure on one still lets the other be set.
        /// </summary>
        private void signalClose()
        {
            try
            {
                if (m_threadpoolEvents != null)
                    m_threadpoolEvents.SignalClose();
            }
            catch
            {
            }
            try
            {
                if (m_controllerEvents != null)
                    m_controllerEvents.SignalClose();
            }
            catch
            {
            }
        }

        public bool Continue
        {
            get
            {
                lock (m_lock)
                {
                    return m_continue;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_continue = value;
                }
            }
        }

        public int Startup()
        {
            if (m_disposed)
                return ErrorDisposed;
            return startupController();
        }

        // Config is set via ctor ..
        public CLTMAPIConfigBase Config
        {
            get { return m_config; }
            set { m_config = value; }
        }

        /// <summary>
        /// Returns 0 without queuing when no queue exists yet, which is the case before Startup.
        /// The queue's Add runs outside the controller lock.
        /// </summary>
        public int Add(IMAPIQuery a_query, MAPIQueryPriority a_priority)
        {
            CLTMAPISearchQueue queue;
            lock (m_lock)
            {
                if (m_disposed)
                    return ErrorDisposed;

                if (m_searches == null)
                {
                    return 0;
                }

                queue = m_searches;
            }
            return queue.Add(a_query, a_priority);
        }

        public int Add(IMAPIQuery a_query)
        {
            return Add(a_query, MAPIQueryPriority.Normal);
        }

        public bool IsActive()
        {
            bool bActive = false;
            lock (m_lock)
            {
                if (m_searches == null)
                    return bActive;
                bActive = m_searches.Active;
            }
            return bActive;
        }

        public int CancelSearches()
        {
            int iError = 0;

            lock (m_lock)
            {
                if (m_disposed)
                    return ErrorDisposed;
                if (m_searches == null)
                    return 0;
                m_searches.CancelQueries();
            }
            return iError;
        }

        public int SetActive(bool a_active)
        {
            int iError = 0;

            lock (m_lock)
            {
                if (m_disposed)
                    return ErrorDisposed;
                if (m_searches == null)
                    return 0;
                m_searches.Active = a_active;
            }

            return iError;
        }

        /// <summary>
        /// Null after dispose. The pool reads this in its init, so a pool created after dispose has
        /// no events to signal.
        /// </summary>
        public CLTMAPIThreadpoolEvents Events
        {
            get
            {
                lock (m_lock)
                {
                    if (m_disposed)
                        return null;
                    return m_threadpoolEvents;
                }
            }
        }

        /// <summary>
        /// The loop thread is started only if preparing the pool did not throw. It is a background
        /// MTA thread, so it does not keep the process alive.
        /// </summary>
        private int startupController()
        {
            int iError = 0;
            try
            {
                prepareThreadpool();
            }
            catch (Exception ex)
            {
                logex("startupController", ex);
                iError = ErrorException;
            }
            if (iError != 0)
            {
                return iError;
            }

            m_thread = new Thread(ThreadpoolMain);
            m_thread.SetApartmentState(ApartmentState.MTA);
            m_thread.IsBackground = true;
            m_thread.Start();

            return iError;
        }

        /// <summary>
        /// Wait results: 0 is the close event, 1 is the controller's search event used for queue
        /// messages, 258 is a timeout, and anything else, such as -10, ends the loop. The cleanup
        /// after the loop runs on every exit, including when the pool's Startup fails.
        /// </summary>
        private void ThreadpoolMain()
        {
            CLTMAPISearchQueue queue = m_searches;
            CLTMAPIThreadpoolEvents events;
            int r;

            if ((queue != null) && (m_threadpool != null))
            {
                if ((events = m_controllerEvents) != null)
                {
                    AuthenticationCallContext.DeleteContext();

                    r = m_threadpool.Startup();
                    if (r == 0)
                    {
                        Continue = true;
                        // Each Wait restarts the 30 s timer. With no messages, the first timeout
                        // (30 s < 40) only runs onCheckState, and the second (60 s) runs the full
                        // check.
                        m_lastAccess = DateTime.Now;

                        while (Continue)
                        {
                            r = events.Wait(m_waitTimeout);
                            if (r == 0)
                            {
                                m_continue = false;
                                break;
                            }
                            else if (258 == r)
                            {
                                onWaitTimeout();
                            }
                            else if (1 == r)
                            {
                                onMessageEvent();
                            }
                            else
                            {
                                m_continue = false;
                                break;
                            }
                        }
                    }
                }
            }

            Continue = false;
            signalCloseThreadpool();
            closeThreadpool();
            closeSearches();
            clear();
        }

        private void signalActivationStateChange(bool a_active)
        {
            if (m_config == null)
                return;
            if (m_config.Adapter == null)
                return;
            ((CLTMAPIAdapterBase)m_config.Adapter).OnStateNotification(a_active);
        }

        /// <summary>
        /// An empty queue or an object of an unknown type is ignored, and the loop continues.
        /// </summary>
        private bool onMessageEvent()
        {
            CLTMAPISearchQueue queue = m_searches;
            if (queue == null)
                return false;

            object o = queue.NextMessage();

            if (o == null)
                return true;

            IMAPIQuery query = o as IMAPIQuery;
            if (query != null)
            {
                return onSearchEvent(query);
            }

            CLTMAPINotification notification = o as CLTMAPINotification;
            if (notification != null)
            {
                return onNotificationEvent(notification);
            }

            return true;
        }

        /// <summary>
        /// Only cancel-index queries are acted on. Any other query, or any query when no pool
        /// exists, is cleaned up. For a cancel, every worker is told to cancel its index queries,
        /// then the query gets one null result with state Canceled.
        /// </summary>
        private bool onSearchEvent(IMAPIQuery query)
        {
            CLTMAPIQueryCancelIndex cancelQuery = query as CLTMAPIQueryCancelIndex;
            if (cancelQuery == null)
            {
                query.Cleanup();
                return true;
            }

            CLTMAPIThreadpool<CLTMAPIAdapterThread> threadpool = m_threadpool;
            if (threadpool == null)
            {
                query.Cleanup();
                return true;
            }

            threadpool.CancelIndexQueries();
            query.AddResult((RfcSearchResultEntry)null, VDSearchWorker_State.Canceled);

            return true;
        }

        /// <summary>
        /// A queue overflow notification leads to a state check. Reduction requests and all other
        /// notifications only prune closed workers.
        /// </summary>
        private bool onNotificationEvent(CLTMAPINotification a_note)
        {
            switch (a_note.Event)
            {
                case CLTMAPINotificationEvent.MaxQueueEntriesExceeded:
                    onCheckState();
                    break;
                case CLTMAPINotificationEvent.ThreadpoolReductionRequest:
                    onRemoveClosedThreads();
                    break;
                default:
                    onRemoveClosedThreads();
                    break;
            }
            return true;
        }

        /// <summary>
        /// Runs the full worker check once at least 40 s have passed since the last one. Other
        /// timeouts run only the cheaper state check.
        /// </summary>
        private bool onWaitTimeout()
        {
            bool bResult = true;

            if ((DateTime.Now - m_lastAccess).TotalSeconds >= CLTMAPIThreadpoolController.WaitTimeoutCheck)
            {
                bResult = onCheckAdapterThreads();
                m_lastAccess = DateTime.Now;
            }
            else
            {
                bResult = onCheckState();
            }

            return bResult;
        }

        /// <summary>
        /// When no worker is left open, the queue is made inactive. The adapter is told only if the
        /// queue had been active, so repeated checks do not repeat the notification.
        /// </summary>
        private bool onCheckState()
        {
            bool bState = m_searches.Active;

            int iOpenThreads = m_threadpool.RemoveClosedThreads();
            if (iOpenThreads < 1)
            {
                m_searches.Active = false;
                if (bState == true)
                {
                    signalActivationStateChange(false);
                }
            }

            return true;
        }

        private bool onCheckAdapterThreads()
        {
            int state = 0;
            bool bResult = checkAdapterThreads(ref state);

            if (ActionActivate == state)
            {
                signalActivationStateChange(true);
                return bResult;
            }
            else if (ActionDeactivate == state)
            {
                signalActivationStateChange(false);
            }

            return bResult;
        }

        /// <summary>
        /// With open workers left, the pool is filled up to target. With none left, one worker is
        /// added with a 5 s wait, and the fill-up runs only if that worked. The queue's Active flag
        /// follows the result. Example: active before, all workers closed, AddThread fails gives
        /// inactive after, an error log and ActionDeactivate. Inactive before and a successful
        /// fill-up gives ActionActivate.
        /// </summary>
        private bool checkAdapterThreads(ref int a_action)
        {
            a_action = ActionNone;
            bool bResult = true;
            string sMsg;
            int iOpenThreads;
            bool bStateBefore;
            bool bStateAfter;
            bool bThreadAdded = true;

            if (m_threadpool == null)
            {
                return false;
            }

            bStateBefore = m_searches.Active;
            bStateAfter = bStateBefore;

            iOpenThreads = m_threadpool.RemoveClosedThreads();
            if (iOpenThreads < 1)
            {
                m_searches.Active = false;
                bStateAfter = false;
                bThreadAdded = m_threadpool.AddThread(5000);
            }

            if (bThreadAdded)
            {
                iOpenThreads = m_threadpool.FillupThreadpool();
                if (iOpenThreads < 1)
                {
                    m_searches.Active = false;
                    bStateAfter = false;
                }
                else
                {
                    m_searches.Active = true;
                    bStateAfter = true;
                }
            }

            if (bStateBefore == bStateAfter)
                return bResult;

            if (bStateBefore == true)
            {
                sMsg = String.Format("Adapter {0} currently not working. Check MAPI configuration!", m_adapterName);
                loge(LogClass, sMsg);
                a_action = ActionDeactivate;
            }
            else
            {
                sMsg = String.Format("Adapter {0} successfully restarted.", m_adapterName);
                logd(LogClass, sMsg);
                a_action = ActionActivate;
            }

            return bResult;
        }

        /// <summary>
        /// Marks the queue inactive and sets the close event the workers share.
        /// </summary>
        private void signalCloseThreadpool()
        {
            if (m_searches != null)
                m_searches.Active = false;
            if (m_threadpoolEvents != null)
                m_threadpoolEvents.SignalClose();
        }

        private bool onRemoveClosedThreads()
        {
            m_threadpool.RemoveClosedThreads();
            if (m_threadpool.IsWorking() == false)
                m_searches.Active = false;
            return true;
        }

        private int closeThreadpool()
        {
            if (m_threadpool == null)
                return 0;

            m_threadpool.Dispose();
            return 0;
        }

        /// <summary>
        /// Runs only while no pool exists. The queue is created first and stored in the cloned
        /// config, so every worker's clone of it carries the queue. MaxWorkerThreads is set before
        /// DefaultWorkerThreads because the setter clamps against it.
        /// </summary>
        private int prepareThreadpool()
        {
            if (m_threadpool == null)
            {
                m_searches = new CLTMAPISearchQueue(m_threadpoolEvents, m_controllerEvents);

                CLTMAPIConfigBase newConfig = m_config.Clone();
                newConfig.MessageQueue = m_searches;
                m_threadpool = new CLTMAPIThreadpool<CLTMAPIAdapterThread>(this, newConfig);

                // Threadpool defaults
                int maxThreads = cMaxThreadsDummy;
                if (newConfig.ThreadLimit > 0)
                {
                    maxThreads = newConfig.ThreadLimit;
                }

                m_threadpool.MaxWorkerThreads = maxThreads;
                m_threadpool.DefaultWorkerThreads = cDefaultWorkerThreads;
            }

            return 0;
        }

        /// <summary>
        /// Disposes the queue and clears the field, so Add and IsActive afterwards see no queue.
        /// </summary>
        private void closeSearches()
        {
            if (m_searches != null)
            {
                m_searches.Dispose();
                m_searches = null;
            }
        }

        private static void logd(string a_func, string a_msg)
        {
            string sFunc = String.Format("{0}.{1}", LogClass, a_func);
            Log.CLTMAPI.LOG_DEBUG(sFunc, ResX.Log_GenericDebugObj(a_msg));
        }

        private static void logi(string a_func, string a_msg)
        {
            string sFunc = String.Format("{0}.{1}", LogClass, a_func);
            Log.CLTMAPI.LOG_INFO(sFunc, ResX.Log_GenericInfoObj(a_msg));
        }

        private static void logw(string a_func, string a_msg)
        {
            string sFunc = String.Format("{0}.{1}", LogClass, a_func);
            Log.CLTMAPI.LOG_WARNING(sFunc, ResX.Log_GenericWarningObj(a_msg));
        }

        private static void loge(string a_func, string a_msg)
        {
            string sFunc = String.Format("{0}.{1}", LogClass, a_func);
            Log.CLTMAPI.LOG_ERROR(sFunc, ResX.Log_GenericErrorObj(a_msg));
        }

        private void logex(string a_func, Exception x)
        {
            string sFunc = String.Format("{0}.{1}", LogClass, a_func);
            string sMsg = String.Format("Exception:\r\n{0}\r\nStackTrace:\r\n{1}", x, new System.Diagnostics.StackTrace());
            Log.CLTMAPI.LOG_ERROR(sFunc, ResX.Log_GenericExceptionObj(sMsg));
        }
    }
}
