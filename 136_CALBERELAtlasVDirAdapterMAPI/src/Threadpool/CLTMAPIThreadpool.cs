/*
 * Keeps the list of worker threads for one adapter. It creates, grows, shrinks, prunes and finally
 * shuts them down on behalf of CLTMAPIThreadpoolController. Each worker is a new WorkerThreadType
 * given its own clone of m_config plus the controller. Startup creates the default number of
 * workers. FillupThreadpool and ExtentThreadpool add workers up to the target count.
 * ReduceWorkerThreads signals the surplus workers to close and returns them, and
 * RemoveClosedThreads drops workers that have finished. m_lock guards the list and the counts.
 * Several operations replace the list with a new one rather than editing it, so code outside the
 * lock copies the field to a local before reading it. Dispose sets the shared close event, waits
 * briefly for workers, closes those that have closed, then drops the list and config.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using System.Threading;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Threadpool
{
    /// <summary>
    /// MAPIThreadpool manages several MAPIWorkerThread's.
    /// This threadpool object is created by the controller class.
    /// </summary>
    internal class CLTMAPIThreadpool<WorkerThreadType> : IDisposable where WorkerThreadType : ICLTMAPIAdapterThread, new()
    {
        /// <summary>
        /// Codes returned by Startup. They are instance fields with the same values as the
        /// controller's.
        /// </summary>
        public int ErrorDisposed = -10001;
        public int ErrorException = -10002;

        public const string LogClass                = "CLTMAPIThreadpool";
        /// <summary>
        /// This is the initial target worker count. ReduceWorkerThreads also uses it as the lower
        /// bound for the target.
        /// </summary>
        public const int    cDefaultWorkerThreads   = 1;

        private bool m_disposed;
        /// <summary>
        /// This is the cap on the target count. At 0, the DefaultWorkerThreads setter does not
        /// clamp, and ExtentThreadpool never grows the pool because its increment comes out below
        /// 1.
        /// </summary>
        private int m_maxWorkerThreads;
        /// <summary>
        /// Target number of workers. Fill-up, extend and reduce all work towards this value.
        /// </summary>
        private int m_defaultWorkerThreads;
        /// <summary>
        /// The current workers. reduceThreadpool and removeClosedThreads replace this list with a
        /// new one, and clear sets it to null during dispose.
        /// </summary>
        private List<ICLTMAPIAdapterThread> m_workerThreads;
        private CLTMAPIThreadpoolController m_refController;
        /// <summary>
        /// Taken from the controller's Events property. Setting its close event is how signalClose
        /// tells the workers to stop.
        /// </summary>
        private CLTMAPIThreadpoolEvents m_refEvents;
        /// <summary>
        /// Template configuration. createWorkerThread clones it for every new worker, so it must be
        /// set before Startup or any fill-up. The one-argument constructor leaves it null.
        /// </summary>
        private CLTMAPIConfigBase m_config;
        private Object m_lock = new Object();

        public CLTMAPIThreadpool(CLTMAPIThreadpoolController a_controller)
        {
            init(a_controller);
        }

        public CLTMAPIThreadpool(CLTMAPIThreadpoolController a_controller, CLTMAPIConfigBase a_config)
        {
            // init resets m_config to null, so the config has to be assigned after init runs.
            init(a_controller);
            m_config = a_config;
        }

        /// <summary>
        /// If the controller is already disposed, Events returns null. signalClose then does
        /// nothing.
        /// </summary>
        private int init(CLTMAPIThreadpoolController a_controller)
        {
            m_maxWorkerThreads = 0;
            m_defaultWorkerThreads = cDefaultWorkerThreads;
            m_workerThreads = new List<ICLTMAPIAdapterThread>();
            m_config = null;
            m_refController = a_controller;
            m_refEvents = a_controller.Events;
            return 0;
        }

        /// <summary>
        /// Passes true, so the finalizer also runs the full shutdown and clear path.
        /// </summary>
        ~CLTMAPIThreadpool()
        {
            dispose(true);
        }

        public void Dispose()
        {
            if (m_disposed)
                return;
            dispose(true);
            GC.SuppressFinalize(this);
        }

        public bool IsDisposed()
        {
            lock(m_lock)
            {
                return m_disposed;
            }
        }

        public void Close()
        {
            Dispose();
        }

        /// <summary>
        /// With disposing false nothing happens. The flag is checked again under the lock so that
        /// only one caller marks the pool disposed and runs the shutdown.
        /// </summary>
        private void dispose(bool disposing)
        {
            if (m_disposed)
                return;

            if (!disposing)
                return;

            lock(m_lock)
			{
                if (m_disposed)
                {
                    return;
                }
                m_disposed = true;
            }

            // Shutdown must run before clear, because removeWorkerThreads walks m_workerThreads
            // and clear sets it to null.
            shutdownThreadpool();
            clear();
        }

        /// <summary>
        /// An exception while stopping workers is logged and turned into ErrorException. dispose
        /// does not look at the result.
        /// </summary>
        private int shutdownThreadpool()
        {
            int iError = 0;

            try
            {
                removeWorkerThreads();
            }

            catch (Exception ex)
            {
                logex("dispose()", ex);
                iError = ErrorException;
            }

            return iError;
        }

		private void clear()
		{
            m_workerThreads = null;
            m_config = null;
		}

        /// <summary>
        /// Sets the close event shared with the workers without waiting for them.
        /// </summary>
        public void SignalClose()
	    {
            lock(m_lock)
			{
                signalClose();
            }
        }

		public void CancelIndexQueries()
		{
            lock(m_lock)
			{
                cancelIndexQueries();
            }
        }

        /// <summary>
        /// Returns ErrorDisposed or the summed error of all the worker starts. For example, one
        /// failed worker gives -16.
        /// </summary>
        public int Startup()
        {
            if (m_disposed)
                return ErrorDisposed;
            return startupThreadpool();
        }

        public int MaxWorkerThreads
        {
            get { return m_maxWorkerThreads; }
            set { m_maxWorkerThreads = value; }
        }

        /// <summary>
        /// Clamps against the current maximum. With max 4, setting 10 stores 4; with max 0 any
        /// value is kept. The controller therefore sets MaxWorkerThreads first.
        /// </summary>
        public int DefaultWorkerThreads
        {
            get { return m_defaultWorkerThreads; }
            set
            {
                m_defaultWorkerThreads = value;
                if (m_maxWorkerThreads > 0)
                {
                    if (m_defaultWorkerThreads > m_maxWorkerThreads)
                        m_defaultWorkerThreads = m_maxWorkerThreads;
                }
            }
        }

        /// <summary>
        /// The field is read once into a local, because dispose can set it to null on another
        /// thread.
        /// </summary>
        public int WorkerThreads
        {
            get
            {
                List<ICLTMAPIAdapterThread> workers = m_workerThreads;
                if (workers == null)
                    return 0;
                return workers.Count;
            }
        }

        public CLTMAPIConfigBase Config
        {
            get { return m_config; }
            set { m_config = value; }
        }

        /// <summary>
        /// Returns true as soon as one worker is not closed. It returns false after dispose or when
        /// no list exists.
        /// </summary>
        public bool IsWorking()
		{
            List<ICLTMAPIAdapterThread> workers;
            bool found = false;

            lock(m_lock)
			{
                if (m_disposed)
                    return false;

                workers = m_workerThreads;
                if (workers == null)
                    return false;

                foreach (ICLTMAPIAdapterThread t in workers)
                {
                    if (t.IsClosed() == false)
                    {
                        found = true;
                        break;
                    }
                }
            }
            return found;
		}

        /// <summary>
        /// Returns the number of workers left after pruning. If the list was null,
        /// removeClosedThreads creates an empty one, so the result is 0.
        /// </summary>
        public int RemoveClosedThreads()
		{
            int iCountOpen = 0;

            lock(m_lock)
			{
                removeClosedThreads();
                iCountOpen = m_workerThreads.Count;
            }
            return iCountOpen;
		}

        /// <summary>
        /// Brings the pool up to the current target and returns the count described at
        /// fillupThreadpool.
        /// </summary>
        public int FillupThreadpool()
		{
            return fillupThreadpool(m_defaultWorkerThreads);
		}

        /// <summary>
        /// Raises the target by at most max minus target. Example: max 8, target 3, request 10
        /// gives an increment of 5 and a target of 8. If 8 workers then report open, the result is
        /// 5. If the list was already at or above 8, fillupThreadpool returns 8 without adding, and
        /// the result is also 5.
        /// </summary>
        public int ExtentThreadpool(int a_additionalWorkersRequested)
        {
            if (a_additionalWorkersRequested < 1)
                return 0;

            int nWorkers = a_additionalWorkersRequested;
            int nCountBefore;

            lock(m_lock)
			{
                // This read and the target update happen under the lock. The fill-up afterwards
                // takes the lock again by itself.
                int maxIncrements = m_maxWorkerThreads - m_defaultWorkerThreads;
                if (maxIncrements < 1)
                    return 0;

                nWorkers = maxIncrements < a_additionalWorkersRequested ? maxIncrements : a_additionalWorkersRequested;
                nCountBefore = m_defaultWorkerThreads;
                m_defaultWorkerThreads += nWorkers;
            }

            int nCountAfter = fillupThreadpool(m_defaultWorkerThreads);
            int nActual = nCountAfter - nCountBefore;
            return nActual;
        }

        /// <summary>
        /// Lowers the target unless it would drop below min. min is 1 when max is above 1, else max
        /// itself. Example: target 4, nWorkersLess 2: the target becomes 2, the first two workers
        /// stay, the last two are signalled, and with both kept workers open the result is 4 - 2 =
        /// 2. The signalled workers come back in a_closedThreads, which stays null when nothing was
        /// removed. They are not closed here.
        /// </summary>
        public int ReduceWorkerThreads(int nWorkersLess, out List<ICLTMAPIAdapterThread>a_closedThreads)
        {
            a_closedThreads = null;

            if (nWorkersLess < 1)
                return 0;

            int nCountBefore, nCountAfter;

            lock(m_lock)
			{
                const int cMinThreadCount = cDefaultWorkerThreads;
                int min = m_maxWorkerThreads > cMinThreadCount ? cDefaultWorkerThreads : m_maxWorkerThreads;
                if (m_defaultWorkerThreads - nWorkersLess < min)
                    return 0;

                nCountBefore = m_defaultWorkerThreads;
                m_defaultWorkerThreads -= nWorkersLess;
            }

            nCountAfter = reduceThreadpool(m_defaultWorkerThreads, out a_closedThreads);

            int nActual = nCountBefore - nCountAfter;
            return nActual;
		}

        /// <summary>
        /// True only when both the cap and the current worker count exceed the limit. The
        /// Interlocked call only copies the field into the local.
        /// </summary>
        public bool CanReduceWorkerThreads(int cDefaultWorkerLimit)
        {
            if (m_maxWorkerThreads <= cDefaultWorkerLimit)
                return false;
            List<ICLTMAPIAdapterThread> workers = null;
            System.Threading.Interlocked.Exchange<List<ICLTMAPIAdapterThread>>(ref workers, m_workerThreads);
            if (workers == null)
                return false;
            if (workers.Count <= cDefaultWorkerLimit)
                return false;
            return true;
        }

        /// <summary>
        /// Returns true only when addWorkingThread returns 0, meaning the new worker reported
        /// working within the clamped timeout and was added.
        /// </summary>
        public bool AddThread(int a_timeout)
        {
            int iError = 0;

            iError = addWorkingThread(a_timeout);
            if (iError == 0)
                return true;
            return false;
        }

        private void signalClose()
        {
            if (m_refEvents != null)
            {
                m_refEvents.SignalClose();
            }
        }

        /// <summary>
        /// Asks every listed worker to close its search. It runs without the lock on the dispose
        /// path.
        /// </summary>
        private void signalCloseSearches()
        {
            if (m_workerThreads == null)
                return;
            foreach (ICLTMAPIAdapterThread t in m_workerThreads)
            {
                t.CloseSearch();
            }
        }

        private void cancelIndexQueries()
        {
            if (m_workerThreads == null)
                return;
            foreach (ICLTMAPIAdapterThread t in m_workerThreads)
            {
                t.CancelIndexQueries();
            }
        }

        private int startupThreadpool()
        {
            int iError = 0;

            try
            {
                iError = addWorkerThreads(m_defaultWorkerThreads);
            }

            catch (Exception ex)
            {
                logex("startupThreadpool", ex);
                iError = ErrorException;
            }

            return iError;
        }

        /// <summary>
        /// Adds workers until the list reaches the target. Example: 1 worker and target 3 leads to
        /// two addWorkerThread calls. A worker whose Startup fails is not added, so the list can
        /// stay short. The value returned is the count of snapshot workers not closed after a 50 ms
        /// pause, or the target itself when nothing had to be added.
        /// </summary>
        private int fillupThreadpool(int nWorkerThreads)
        {
            int nWorkers;
            List<ICLTMAPIAdapterThread> workers = null;
            
            lock(m_lock)
            {
                nWorkers = nWorkerThreads;
                if (m_workerThreads.Count >= nWorkerThreads)
                    return nWorkers;

                for (int i = m_workerThreads.Count; i < nWorkerThreads; i++)
                {
                    addWorkerThread();
                }
                workers = new List<ICLTMAPIAdapterThread>(m_workerThreads);
            }

            // give thread pool time to reconstruct threads
            Thread.Sleep(50); 
            
            // The snapshot taken under the lock is a copy of the field's list, so it is
            // iterated here without the lock.
            nWorkers = 0;
            foreach (ICLTMAPIAdapterThread t in workers)
            {
                if (t != null)
                {
                    if (t.IsClosed() == false)
                        ++nWorkers;
                }
            }
            return nWorkers;
        }

        /// <summary>
        /// Keeps the first nWorkerThreads entries and signals Close to all later ones, collecting
        /// the signalled workers for the caller. Null entries are dropped from both lists. It
        /// returns the number of kept workers still open. A target below 1 returns 0 and changes
        /// nothing. A list already at or below the target returns the target, and a_closedThreads
        /// stays null.
        /// </summary>
        private int reduceThreadpool(int nWorkerThreads, out List<ICLTMAPIAdapterThread> a_closedThreads)
        {
            a_closedThreads = null;
            if (nWorkerThreads < 1)
                return 0;

            int nWorkers;
            List<ICLTMAPIAdapterThread> newActiveWorkers = new List<ICLTMAPIAdapterThread>();
            List<ICLTMAPIAdapterThread> newClosedWorkers = new List<ICLTMAPIAdapterThread>();
            lock(m_lock)
            {
                nWorkers = nWorkerThreads;
                if (m_workerThreads.Count <= nWorkerThreads)
                    return nWorkers;

                ICLTMAPIAdapterThread t;

                for (int j = 0; j < m_workerThreads.Count; j++)
                {
                    t = m_workerThreads[j];
                    if (t != null)
                    {
                        if (j < nWorkerThreads)
                        {
                            newActiveWorkers.Add(t);
                        }
                        else
                        {
                            t.SignalThread(CLTMAPIThreadSignal.Close);
                            newClosedWorkers.Add(t);
                        }
                    }
                }
                // The kept workers replace the list, so only the returned closed list still refers
                // to the signalled ones.
                m_workerThreads = newActiveWorkers;
            }

            // give thread pool time to reconstruct threads
            Thread.Sleep(50); 

            nWorkers = 0;
            foreach (ICLTMAPIAdapterThread t in newActiveWorkers)
            {
                if (t != null)
                {
                    if (t.IsClosed() == false)
                        ++nWorkers;
                }
            }

            a_closedThreads = newClosedWorkers;

            return nWorkers;
        }

        /// <summary>
        /// Rebuilds the list with the workers that are still open. Each closed worker has its Error
        /// appended to a single log message and is then closed. Null entries are dropped. The
        /// message is written once, and only if at least one worker had closed.
        /// </summary>
        private void removeClosedThreads()
        {
            if (m_workerThreads == null)
            {
                m_workerThreads = new List<ICLTMAPIAdapterThread>();
                return;
            }

            StringBuilder sb = null;
            List<ICLTMAPIAdapterThread> newClosedWorkers = new List<ICLTMAPIAdapterThread>();

            foreach (ICLTMAPIAdapterThread t in m_workerThreads)
            {
                if (t != null)
                {
                    if (t.IsClosed() == true)
                    {
                        if (sb == null)
                        {
                            sb = new StringBuilder();
                            initLog(sb, "removing closed worker threads");
                        }
                        appendLog(sb, t.Error);
                        t.Close();
                    }
                    else
                    {
                        newClosedWorkers.Add(t);
                    }
                }
            }
            m_workerThreads = newClosedWorkers;

            if (sb != null)
            {
                loge("removeWorkerThreads()", sb.ToString());
            }
        }

        /// <summary>
        /// Always returns 0. It throws if m_config is null, which startupThreadpool and
        /// fillupThreadpool callers do not catch in every path.
        /// </summary>
        private int createWorkerThread(ref ICLTMAPIAdapterThread a_thread)
        {
            int iError = 0;
            a_thread = null;

            ICLTMAPIAdapterThread t = new WorkerThreadType();
            t.Construct(m_config.Clone(), m_refController);

            a_thread = t;

            return iError;
        }

        /// <summary>
        /// Waits up to 2000 ms for the worker to close. If it has not closed, the result is -17 and
        /// the worker is left unclosed.
        /// </summary>
        private int closeWorkerThread(ICLTMAPIAdapterThread a_thread)
        {
            int iError = 0;
            const int closeTimeout = 2000;

            if (a_thread == null)
                return 0;

            if (a_thread.WaitClosed(closeTimeout) == false)
                return -17;

            a_thread.Close();
            return iError;
        }

        /// <summary>
        /// The timeout is clamped to 200..10000 ms. Creation and Startup happen under the lock;
        /// polling happens outside it. Every 200 ms the code checks IsWorking and stops early on
        /// IsClosing. With 5000 ms that is at most 25 polls. Only a working worker is added.
        /// Otherwise it is signalled to close and polled every 400 ms while waitCount is at most
        /// the clamped timeout. For 5000 that means checks at 0 through 4800 ms, 13 in all. It is
        /// closed only if it reports closed, and the result stays -16.
        /// </summary>
        private int addWorkingThread(int a_timeout)
        {
            int iError = -16;
            int waitCount;

            int count = a_timeout;
            if (count < 200)
            {
                count = 200;
            }
            else if (count > 10000)
            {
                count = 10000;
            }
            ICLTMAPIAdapterThread thread = null;
            lock(m_lock)
			{
                iError = createWorkerThread(ref thread);
                if (iError != 0)
                    return iError;

                iError = thread.Startup(m_refController);
                if (iError != 0)
                    return -16;
            }

            waitCount = 0;
            iError = -16;
            do
            {
                Thread.Sleep(200);
                if (thread.IsWorking() == true)
                {
                    iError = 0;
                    break;
                }
                else
                {
                    if (thread.IsClosing() == true)
                        break;
                }

                waitCount += 200;
            }
            while (waitCount < count);

            if (iError == 0)
            {
                lock(m_lock)
			    {
                    if (m_workerThreads != null)
                        m_workerThreads.Add(thread);
                }
                return iError;
            }

            thread.SignalThread(CLTMAPIThreadSignal.Close);
            waitCount = 0;
            do
            {
                if (thread.IsClosed() == true)
                {
                    thread.Close();
                    thread = null;
                    break;
                }
                Thread.Sleep(400);
                waitCount += 400;
            }
            while (waitCount <= count);

            return iError;
        }

        /// <summary>
        /// Adds the worker only when its Startup, which is given this pool, returns 0. Any Startup
        /// failure maps to -16. Callers hold the lock or run during Startup.
        /// </summary>
        private int addWorkerThread()
        {
            int iError = 0;
            ICLTMAPIAdapterThread t = null;

            iError = createWorkerThread(ref t);
            if (iError != 0)
                return iError;

            iError = t.Startup(this);
            if (iError != 0)
                return -16;
            m_workerThreads.Add(t);

            return iError;
        }

        // start the worker threads
        private int addWorkerThreads(int a_count)
        {
            // Errors are summed, so two failed workers give -32.
            if (m_workerThreads == null)
                m_workerThreads = new List<ICLTMAPIAdapterThread>();

            int iError = 0;
            for (int i = 0; i < a_count; ++i)
            {
                iError += addWorkerThread();
            }

            return iError;
        }

        // stop and remove the worker threads
        private int removeWorkerThreads()
        {
            const int cClosingWaitTimeout = 2000;
            // 2000 / 200 gives at most 10 wait rounds, each followed by a 100 ms pause.
            const int cClosingWaitIterations = cClosingWaitTimeout / 200;

            if (m_workerThreads == null)
                return 0;

            int i = cClosingWaitIterations;

            // Sets the shared close event and cancels every search first, so the waits below can
            // see workers finish.
            signalWorkerThreads();
            while (i > 0)
            {
                if (waitWorkerThreads(200) == true)
                    break;

                --i;
                Thread.Sleep(100);
            }

            // Close all threads ..
            foreach (ICLTMAPIAdapterThread wrkThread in m_workerThreads)
            {
                if (wrkThread != null)
                {
                    if (wrkThread.IsClosed())
                    {
                        wrkThread.Close();
                    }
                }
            }

            return 0;
        }

        private void signalWorkerThreads()
        {
            signalClose();
            signalCloseSearches();
        }

        /// <summary>
        /// Waits for each worker in turn with the same timeout, so one round can take 200 ms per
        /// worker. It returns true only if every non-null worker closed in time.
        /// </summary>
        private bool waitWorkerThreads(int a_timeout)
        {
            bool iError = true;
            bool bResult = true;

            foreach (ICLTMAPIAdapterThread wrkThread in m_workerThreads)
            {
                if (wrkThread != null)
                {
                    bResult = wrkThread.WaitClosed(a_timeout);
                    iError &= bResult;
                }
            }

            return iError;
        }

        private void initLog(StringBuilder sb, string a_initMsg)
        {
            // Prefixes the message with the adapter name, which is empty when there is no config
            // or name.
            sb.Append(String.Format("Adapter {0}", getAdapterName()));

            sb.Append(" MAPIThreadpool ");
            if (a_initMsg != null)
                sb.Append(a_initMsg);
            sb.Append(" \n");
        }

        private void appendLog(StringBuilder sb, CLTMAPIAdapterError a_err)
        {
            if (a_err == null)
                return;
            if (sb == null)
                return;

            string sMsg;
            string sDesc;
            sDesc = (a_err.Description == null) ? "" : a_err.Description;
            // The code is cast to uint and printed in hex, so a negative code such as -1 appears
            // as FFFFFFFF.
            uint iError = (uint)a_err.Error;
            sMsg = String.Format("(thread closed: error 0x{0}, type {1}, {2})\n", iError.ToString("X"), a_err.Type.ToString(), sDesc);
            sb.Append(sMsg);
        }

        private string getAdapterName()
        {
            if (m_config == null) return "";
            if (m_config.Name == null)
                return "";
            return m_config.Name;
        }

        private static void logd(string a_func, string a_msg)
        {
            string sFunc = String.Format("{0}.{1}", LogClass, a_func);
            Log.CLTMAPI.LOG_DEBUG(sFunc, ResX.Log_GenericDebugObj(a_msg));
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
            // Logs the exception together with the stack at the point of logging, not only the
            // exception's own trace.
            string sMsg = String.Format("Exception:\r\n{0}\r\nStackTrace:\r\n{1}", x, new System.Diagnostics.StackTrace());
            Log.CLTMAPI.LOG_ERROR(sFunc, ResX.Log_GenericExceptionObj(sMsg));
        }
    }
}
