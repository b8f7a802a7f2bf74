/*
 * Runs virtual-directory jobs on a worker pool. Initialize builds and starts the pool. AddJob
 * posts each job's Execute with its Validate as a validation delegate and stores the returned
 * request handle on the job. Shutdown waits up to 60 seconds and then drops the pool. AddJob and
 * JobCount both read m_pool, so Initialize must run before either is used.
 */
using CALBEREL.Atlas.ExternalProcess;
using System;
using System.Threading;

namespace CALBEREL.Atlas.VDir
{
    #region JobManager

    internal class JobManager
    {
        public JobManager(VirtualDirectory a_vdir)
        {
            VDir = a_vdir;
            // This default of 5 holds only until Initialize overwrites it.
            ThreadCount = 5;
        }

        public void Initialize(int a_threadCount)
        {
            ThreadCount = a_threadCount;

            // Client processes get a pool with fixed arguments that ignore a_threadCount. Other
            // processes pass a_threadCount as both pool counts.
            if (ATProcessInfo.IsClientProcess)
            {
                m_pool = new VDThreadPool(1, 5, "VDir Jobs", 500, 30 * 1000, ThreadPriority.Normal, -1);
			}
            else
                m_pool = new VDThreadPool(ThreadCount, ThreadCount, "VDir Jobs");

            m_pool.Start();
        }

        public void Shutdown()
        {
            if (m_pool != null)
            {
                // handle any outstanding requests.  If after 60 seconds the worker
                // threads still aren't done, just fall thru and kill everything
                double milliSeconds = TimeSpan.FromSeconds(60).TotalMilliseconds;

                m_pool.StopAndWait((int)milliSeconds);

                // Clearing the field turns a second Shutdown call into a no-op.
                m_pool = null;
            }
        }

        public void AddJob(IVDJob a_newJob)
        {
            if (a_newJob == null)
            {
                throw new ArgumentNullException("a_newJob");
            }

            IATWorkRequest lwr = null;

            // PostRequest fills lwr through ref. A false return means the job was not queued, and
            // the method throws before the job or the counter is touched.
            if (!m_pool.PostRequest(a_newJob.Execute, new ATWorkRequestDelegate(a_newJob.Validate), ref lwr))
            {
                throw new System.InsufficientMemoryException("JobManager.AddJob: Kein Platz in der Queue.");
            }

            a_newJob.JobManager_QueueItem = lwr;

            Log.Common.LOG_DEBUG("JobManager.AddJob", "Job {0} added to queue at {1}.", a_newJob.JobIdentity, DateTime.Now);

            // Raises the queue-length counter by one for each added job, keyed by this directory's
            // DN string.
            VDPerformanceCounterServices.Instance.IncJobQueueLength(VDir.DN.stringValue(), 1);
        }

        public int JobCount
        {
            get
            {
                return m_pool.RequestQueueCount;
            }
        }

        #region Properties

        private int ThreadCount
        {
            get;
            set;
        }

        private VirtualDirectory VDir
        {
            get;
            set;
        }

        #endregion Properties

        #region Data Members
        private VDThreadPool m_pool = null;
        #endregion Data Members
    }

    #endregion JobManager
}
