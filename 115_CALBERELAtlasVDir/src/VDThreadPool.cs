using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// VDThreadPool manages the allocation of threads for work requests.
    /// </summary>
    public class VDThreadPool : ATThreadPool
    {     
        /// <summary>
        /// Polling thread that runs on top of the base pool's own threads.
        /// </summary>
        private Thread m_worker;
        
        #region construction/termination

        ///<summary>
        /// Constructor.
        /// </summary>
        public VDThreadPool(int a_initialThreadCount, int a_maxThreadCount, string a_poolName) :
            base(a_initialThreadCount, a_maxThreadCount, a_poolName)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="initialThreadCount">Initial number of threads in the pool.</param>
        /// <param name="maxThreadCount">Maximum number of threads allowed in the pool.</param>
        /// <param name="poolName">Name of the pool.</param>
        /// <param name="newThreadTrigger">Number of queued requests that will trigger creation of a new thread in the pool.</param>
        /// <param name="dynamicThreadDecayTime">Maximum time that a create thread may remain idle before it is eligible for reaping.</param>
        /// <param name="threadPriority">Priority of the created threads.</param>
        /// <param name="requestQueueLimit">Limit of the queue of unscheduled ATThreadPool.WorkRequests.</param>
        public VDThreadPool(
            int            initialThreadCount,
            int            maxThreadCount,
            string         poolName,
            int            newThreadTrigger, 
            int            dynamicThreadDecayTime,
            ThreadPriority threadPriority,
            int            requestQueueLimit) :
            base(initialThreadCount, maxThreadCount, poolName, newThreadTrigger, dynamicThreadDecayTime, threadPriority, requestQueueLimit)
        {
        }

        #endregion

        #region public stuff
        
        /// <summary>
        /// Start the thread pool.
        /// </summary>
        override public void Start()
        {
            base.Start();
            // The worker is started after the base, because it loops only while IsStarted is true.
            StartWorker();
        }

        /// <summary>
        /// Number of queued requests
        /// </summary>
        public int RequestQueueCount
        {
            get
            {
                // Locks the pool object itself, the same lock the worker uses when it reads the
                // queue.
                lock(this)
                {
                    return requestQueue!=null ? requestQueue.Count : 0;
                }
            }
        }
        #endregion

        #region private stuff

        // Start worker thread
        private void StartWorker()
        {
            try
            {
                // Calling Start more than once does not create a second worker while the current
                // one is alive.
                if (m_worker == null || !m_worker.IsAlive)
                {
                    m_worker = new Thread(new ThreadStart(Worker));
                    m_worker.IsBackground = true;
                    m_worker.SetApartmentState(ApartmentState.MTA);
                    m_worker.Start();
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_WARNING("VDThreadPool.StartWorker",
                    new ATFormatString("Exception thrown starting worker thread:\n{0}\n{1}", ex.Message, ex.StackTrace));
            }
        }

        // Worker thread
        private void Worker()
        {
            // Clears any authentication context so the worker does not run callbacks under another
            // caller's identity.
            AuthenticationCallContext.DeleteContext();

            try
            {
                while(IsStarted)
                {
                    // Polls once a second, so a queued delegate waits about one second before it
                    // runs here.
                    Thread.Sleep(TimeSpan.FromSeconds(1));

                    // Get requests to execute
                    List<WorkRequest> requests = null;
                    
                    lock (this)
                    {
                        // Takes a snapshot under the lock of the requests whose state is 0, so
                        // callbacks run without holding the lock and the queue can change
                        // meanwhile.
                        requests = requestQueue.Cast<WorkRequest>().Where(wr => wr.state == 0).ToList();
                    }

                    // Execute requests
                    foreach (var request in requests)
                    {
                        try
                        {
                            if (request.procArg is ATWorkRequestDelegate dlg)
                            {
                                // Only delegate-type requests are called, with a null first
                                // argument and the request's start timestamp. Nothing here removes
                                // or marks the request, so it is picked up again on every pass
                                // while its state stays 0.
                                dlg(null, request.timeStampStarted);
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Common.LOG_DEBUG("VDThreadPool.Worker", String.Format("Exception thrown performing callback:\n{0}\n{1}",
                                e.Message, e.StackTrace));
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // Cancels the abort so the thread ends normally instead of the abort being
                // rethrown at the end of the catch block.
                Thread.ResetAbort();
            }
        }
        #endregion
    }    
}
