/*
 * Runs posted callbacks on its own threads. PostRequest appends a WorkRequest to requestQueue and
 * may start a thread. Each thread in ThreadProc takes the first request under lock(this), runs it
 * outside the lock and marks it done; threads that find the queue empty wait on the same monitor.
 * Every change to requestQueue, m_threads, m_activeThreadCount, m_isStarted and request states
 * happens under lock(this), and Monitor.Pulse wakes waiting threads. Start must be called before
 * PostRequest accepts anything; Stop and StopAndWait turn posting off while the threads drain the
 * queue and then end.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Thread pool with its own threads: starts with the initial number of threads, adds threads up
    /// to the maximum while NewThreadTrigger or more requests wait, and lets added threads end after
    /// they have been idle for the decay time. Requests run in the order they were posted.
    /// </summary>
    public class ATThreadPool
    {
        public const int DefaultNewThreadTrigger = 1;
        public const int DefaultDynamicThreadDecayTime = 60000;
        /// <summary>0: the queue has no limit.</summary>
        public const int DefaultRequestQueueLimit = 0;

        /// <summary>
        /// A queued request. state: 0 waiting, 1 running, 2 done, 3 cancelled.
        /// </summary>
        public class WorkRequest : IATWorkRequest
        {
            /// <summary>
            /// Back reference used by Cancel; set by PostRequest.
            /// </summary>
            internal ATThreadPool pool;
            internal ExecutionContext executionContext;
            public ATWorkRequestDelegate targetProc;
            public object procArg;
            /// <summary>
            /// Read and written only under the pool's lock, so Cancel and a thread taking the
            /// request cannot both win.
            /// </summary>
            public int state;
            /// <summary>Time the request was posted; handed to the callback as its enqueue time.</summary>
            public DateTime timeStampStarted;

            public bool Cancel()
            {
                return pool.CancelRequest(this);
            }
        }

        /// <summary>
        /// Thread and queue counts of the pool after a change.
        /// </summary>
        public class PerformanceInfosEventArgs : EventArgs
        {
            public PerformanceInfosEventArgs(string a_poolName, int a_threadCount, int a_activeThreadCount, int a_queueLength)
            {
                PoolName = a_poolName;
                ThreadCount = a_threadCount;
                ActiveThreadCount = a_activeThreadCount;
                QueueLength = a_queueLength;
            }

            public string PoolName { get; private set; }
            public int ThreadCount { get; private set; }
            public int ActiveThreadCount { get; private set; }
            public int QueueLength { get; private set; }
        }

        /// <summary>
        /// Waiting requests; guarded by lock(this).
        /// </summary>
        protected LinkedList<WorkRequest> requestQueue = new LinkedList<WorkRequest>();

        private readonly int m_initialThreadCount;
        private readonly int m_maxThreadCount;
        private readonly string m_poolName;
        private readonly ThreadPriority m_threadPriority;
        private readonly int m_requestQueueLimit;
        private readonly List<Thread> m_threads = new List<Thread>();
        private int m_activeThreadCount;
        private bool m_isStarted;

        public event EventHandler<PerformanceInfosEventArgs> PerformanceInfosChanged;

        public ATThreadPool(int a_initialThreadCount, int a_maxThreadCount, string a_poolName)
            : this(a_initialThreadCount, a_maxThreadCount, a_poolName, DefaultNewThreadTrigger, DefaultDynamicThreadDecayTime, ThreadPriority.Normal, DefaultRequestQueueLimit)
        {
        }

        public ATThreadPool(int a_initialThreadCount, int a_maxThreadCount, string a_poolName, int a_newThreadTrigger, int a_dynamicThreadDecayTime, ThreadPriority a_threadPriority, int a_requestQueueLimit)
        {
            // The maximum must be at least 1 and the initial count between 0 and the maximum;
            // initial 5 with maximum 3 throws.
            if (a_maxThreadCount < 1 || a_initialThreadCount < 0 || a_initialThreadCount > a_maxThreadCount)
                throw new ArgumentOutOfRangeException(nameof(a_maxThreadCount));
            m_initialThreadCount = a_initialThreadCount;
            m_maxThreadCount = a_maxThreadCount;
            m_poolName = a_poolName;
            NewThreadTrigger = a_newThreadTrigger;
            DynamicThreadDecayTime = a_dynamicThreadDecayTime;
            m_threadPriority = a_threadPriority;
            m_requestQueueLimit = a_requestQueueLimit;
        }

        /// <summary>Number of waiting requests at which another thread is started.</summary>
        public int NewThreadTrigger { get; set; }

        /// <summary>Milliseconds an added thread may stay idle before it ends.</summary>
        public int DynamicThreadDecayTime { get; set; }

        /// <summary>Runs each request in the execution (and call) context of the thread that posted it.</summary>
        public bool PropogateCallContext { get; set; }

        public string PoolName => m_poolName;

        public bool IsStarted
        {
            get { lock (this) return m_isStarted; }
        }

        public virtual void Start()
        {
            lock (this)
            {
                if (m_isStarted)
                    return;
                m_isStarted = true;
                // Threads are created inside the lock because StartThread changes m_threads and
                // relies on its callers holding the lock.
                for (int i = 0; i < m_initialThreadCount; i++)
                    StartThread();
            }
        }

        /// <summary>Stops taking requests; waiting requests are still run.</summary>
        public void Stop()
        {
            lock (this)
            {
                m_isStarted = false;
                // Wakes idle threads so they see m_isStarted false; a thread only leaves once the
                // queue is empty, so waiting requests still run.
                Monitor.PulseAll(this);
            }
        }

        public void StopAndWait()
        {
            StopAndWait(Timeout.Infinite);
        }

        /// <summary>Stops and waits up to a_timeout milliseconds for the threads to finish the waiting requests.</summary>
        public void StopAndWait(int a_timeout)
        {
            Thread[] threads;
            lock (this)
            {
                m_isStarted = false;
                Monitor.PulseAll(this);
                threads = m_threads.ToArray();
            }
            // One deadline for all threads: each Join gets only the time left, never below 0, so
            // the whole wait stays within a_timeout.
            DateTime end = a_timeout == Timeout.Infinite ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds(a_timeout);
            foreach (Thread thread in threads)
            {
                // Skipping the calling thread lets a callback running on the pool call StopAndWait
                // without joining itself.
                if (thread == Thread.CurrentThread)
                    continue;
                if (a_timeout == Timeout.Infinite)
                    thread.Join();
                else
                    thread.Join(Math.Max(0, (int)(end - DateTime.UtcNow).TotalMilliseconds));
            }
        }

        public bool PostRequest(ATWorkRequestDelegate a_callback, object a_state)
        {
            IATWorkRequest request = null;
            return PostRequest(a_callback, a_state, ref request);
        }

        /// <summary>
        /// Queues a request; false when the pool is not started or the queue is full.
        /// </summary>
        public bool PostRequest(ATWorkRequestDelegate a_callback, object a_state, ref IATWorkRequest a_request)
        {
            // Built outside the lock; the execution context is captured on the posting thread so
            // the callback can run in it.
            var request = new WorkRequest
            {
                pool = this,
                targetProc = a_callback,
                procArg = a_state,
                timeStampStarted = DateTime.Now,
                executionContext = PropogateCallContext ? ExecutionContext.Capture() : null,
            };
            lock (this)
            {
                if (!m_isStarted)
                    return false;
                if (m_requestQueueLimit > 0 && requestQueue.Count >= m_requestQueueLimit)
                    return false;
                requestQueue.AddLast(request);
                int idleThreads = m_threads.Count - m_activeThreadCount;
                // A thread is added below the maximum when the pool has none, or when fewer
                // threads are idle than requests are waiting and at least NewThreadTrigger are
                // waiting. Example: with 2 threads both busy, one request queued and trigger 1, 0
                // idle < 1 and 1 >= 1, so a third thread starts.
                if (m_threads.Count < m_maxThreadCount && (m_threads.Count == 0 || (idleThreads < requestQueue.Count && requestQueue.Count >= NewThreadTrigger)))
                    StartThread();
                // Wakes one waiting thread to take the new request.
                Monitor.Pulse(this);
            }
            // The out request is set only when the request was queued.
            a_request = request;
            RaisePerformanceInfosChanged();
            return true;
        }

        internal bool CancelRequest(WorkRequest a_request)
        {
            lock (this)
            {
                // Only a waiting request can be cancelled; one that is running or done returns
                // false.
                if (a_request.state != 0)
                    return false;
                a_request.state = 3;
                requestQueue.Remove(a_request);
                return true;
            }
        }

        private void StartThread()
        {
            var thread = new Thread(ThreadProc)
            {
                IsBackground = true,
                Priority = m_threadPriority,
                Name = m_poolName,
            };
            m_threads.Add(thread);
            thread.Start();
        }

        private void ThreadProc()
        {
            DateTime idleSince = DateTime.UtcNow;
            while (true)
            {
                WorkRequest request;
                lock (this)
                {
                    while (requestQueue.Count == 0)
                    {
                        // Any thread may end by decay while the count is above the initial count,
                        // not only a thread that was added later.
                        bool surplus = m_threads.Count > m_initialThreadCount;
                        if (!m_isStarted || (surplus && (DateTime.UtcNow - idleSince).TotalMilliseconds >= DynamicThreadDecayTime))
                        {
                            // The thread leaves m_threads under the lock before it returns, so the
                            // thread counts PostRequest sees stay accurate.
                            m_threads.Remove(Thread.CurrentThread);
                            return;
                        }
                        // Surplus threads wake after the decay time to recheck; the others wait
                        // until pulsed. The timeout is at least 1 ms, so the wait always blocks
                        // for some time.
                        Monitor.Wait(this, surplus ? Math.Max(1, DynamicThreadDecayTime) : Timeout.Infinite);
                    }
                    request = requestQueue.First.Value;
                    requestQueue.RemoveFirst();
                    request.state = 1;
                    // m_activeThreadCount counts running requests; PostRequest uses it to find
                    // idle threads.
                    m_activeThreadCount++;
                }

                try
                {
                    if (request.executionContext != null)
                        ExecutionContext.Run(request.executionContext, _ => request.targetProc(request.procArg, request.timeStampStarted), null);
                    else
                        request.targetProc(request.procArg, request.timeStampStarted);
                }
                catch (Exception ex)
                {
                    // A failing callback is passed to AtlasCltLog.Common.WARNING, and the thread
                    // goes on with the next request.
                    AtlasCltLog.Common.WARNING(ex);
                }
                finally
                {
                    lock (this)
                    {
                        request.state = 2;
                        m_activeThreadCount--;
                    }
                    // The idle clock restarts after each request, so decay counts from the last
                    // finished request.
                    idleSince = DateTime.UtcNow;
                    RaisePerformanceInfosChanged();
                }
            }
        }

        private void RaisePerformanceInfosChanged()
        {
            // The handler is copied once so the null check and the call use the same delegate,
            // even if subscribers change meanwhile.
            EventHandler<PerformanceInfosEventArgs> handler = PerformanceInfosChanged;
            if (handler == null)
                return;
            PerformanceInfosEventArgs args;
            lock (this)
                args = new PerformanceInfosEventArgs(m_poolName, m_threads.Count, m_activeThreadCount, requestQueue.Count);
            try
            {
                handler(this, args);
            }
            catch (Exception ex)
            {
                // A failing handler is passed to the log and does not reach PostRequest or the
                // worker thread.
                AtlasCltLog.Common.WARNING(ex);
            }
        }
    }
}
