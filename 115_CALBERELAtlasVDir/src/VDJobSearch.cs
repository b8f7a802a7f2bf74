/*
 * Runs one search request against a virtual directory by handing it to one worker per adapter and
 * gathering their entries through a shared result processor. The constructor clamps the request's
 * size and time limits from the endpoint. Execute marks the job started and gets the adapter list,
 * which a derived class may change. It emits entries for the directory or adapter base DNs, starts
 * a worker per adapter with a filter rewritten for that adapter, and polls each second until no
 * worker is Initialized or Working or the time-limit grace period ends. Cancel, Validate and
 * worker events can run on other threads, so the started, done and cancel flags and both lists are
 * guarded by one lock object. The done state is set once, and OnExecuteDone runs outside that
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir
{
    public abstract class VDJobSearch : IVDJob
    {
        /// <summary>
        /// Shared by all instances and incremented with Interlocked, so each job gets a distinct
        /// "Search-n" identity even when jobs are built at the same time.
        /// </summary>
        private static int s_instanceCounter;
        private string m_jobIdentity;

        private List<IVDSearchWorker> m_workerList;
        private List<VDAdapterBase> m_adapterList;
        /// <summary>
        /// Set by the first Cancel call and never cleared. Once it is set, new worker results are
        /// dropped and workers that have not started are not executed.
        /// </summary>
        private bool m_cancelPending;
        /// <summary>
        /// Volatile because SetRefused writes it without taking the lock, while Cancel reads it
        /// inside its retry loop.
        /// </summary>
        private volatile bool m_refused;
        private bool m_started;
        private bool m_done;
        /// <summary>
        /// Milliseconds between enqueue and start of execution. It is added to the stopwatch, so
        /// time spent queued counts against the time limit.
        /// </summary>
        private long m_timeInQueue;
        private JobSearchResultProcessor m_resultProcessor;
        protected int m_resultCode;
        /// <summary>
        /// Set by CheckDone when no worker is still Initialized or Working, or by
        /// ProcessTimeLimitExceeded once the grace period is over. WaitUntilDone polls it.
        /// </summary>
        private ManualResetEvent m_eventAllDone = new ManualResetEvent(false);
        private string m_msgSearchWorkerState;
        private object m_sync = new object();
        private Stopwatch m_stopwatch = new Stopwatch();
        /// <summary>
        /// MinValue means the time limit has not been hit yet. Otherwise it holds the moment it was
        /// first hit.
        /// </summary>
        private DateTime m_timeLimitExceededDT = DateTime.MinValue;
        /// <summary>
        /// Grace period in milliseconds after the first time-limit hit. When it runs out, the wait
        /// is released whatever state the workers are in.
        /// </summary>
        private int TIME_LIMIT_EXCEEDED_MAX_PROCESSING_TIME = 60 * 1000; // 1 Minute

        /// <summary>
        /// Hooks for derived jobs. OnExecuteStart runs once after the job is marked started, and
        /// OnExecuteDone runs once after the first successful SetDone. Exceptions from both are
        /// caught and logged.
        /// </summary>
        protected abstract void OnExecuteStart();
        protected abstract void OnExecuteDone();
        protected internal abstract void OnNewResult(RfcSearchResultEntry a_resultEntry);

        public VDJobSearch(IVDVirtualDirectory a_vdir, RfcSearchRequest a_request)
            : this(a_vdir, a_request, null)
        {
        }

        public VDJobSearch(IVDVirtualDirectory a_vdir, RfcSearchRequest a_request, VDEndpointBase a_endpoint)
        {
            int instanceCounter = Interlocked.Increment(ref s_instanceCounter);

            m_jobIdentity = string.Format("Search-{0}", instanceCounter);
            m_workerList = new List<IVDSearchWorker>();
            m_msgSearchWorkerState = string.Empty;

            this.VDir = a_vdir;
            this.Request = a_request;
            this.Endpoint = a_endpoint;

            // Adjust search limitations based on config
            if (this.Endpoint != null)
            {
                // A size limit of 0 means unlimited. If the request has none it takes the
                // endpoint's, and otherwise the smaller one wins. For example, request 0 with
                // endpoint 100 gives 100, and request 50 with endpoint 100 gives 50.
                if (this.Endpoint.SizeLimit != 0)
                {
                    this.Request.sizeLimit = (this.Request.sizeLimit == 0) ? this.Endpoint.SizeLimit : Math.Min(this.Request.sizeLimit, this.Endpoint.SizeLimit);
                }
                // For every endpoint type except CSV, both limits are capped at 300 seconds, 0
                // counts as 300, and the smaller wins. For example, request 0 becomes 300,
                // endpoint 120 stays 120, so the request ends at 120.
                if (this.Endpoint.GetEndpointType() != "CSV")
                {
                    //Ebenfalls intern die "hart" codierten max. 5min (siehe unten) nicht überschreiben.
                    Request.timeLimit = (this.Request.timeLimit == 0) ? 300 : Math.Min(this.Request.timeLimit, 300);
                    int endpointTimeLimit = this.Endpoint.TimeLimit;
                    endpointTimeLimit = (endpointTimeLimit == 0) ? 300 : Math.Min(endpointTimeLimit, 300);
                    if (endpointTimeLimit < this.Request.timeLimit)
                    {
                        this.Request.timeLimit = endpointTimeLimit;
                    }
                    //~Timeout
                }
                else if (this.Request.timeLimit == 0)
                {
                    // CSV endpoints keep any nonzero request limit, and an unlimited request
                    // becomes 86400 seconds. Without an endpoint, both limits are left as the
                    // request had them.
                    this.Request.timeLimit = 86400; //24h
                }
            }
            //~Adjust search limitations based on config
        }
        #region IVDJob_Members

        public string JobIdentity
        {
            get { return m_jobIdentity; }
        }

        /// <summary>
        /// Assigned from outside when the job is queued. Before the job starts, Cancel needs it to
        /// cancel the queued work and keeps retrying until it is set, unless the job was refused.
        /// </summary>
        public IATWorkRequest JobManager_QueueItem
        {
            get;
            set;
        }

        public void Execute(object a_obj, DateTime a_jobEnqueueTime)
        {
            VDPerformanceCounterServices.Instance.IncJobs(VDir.DN.stringValue());

            m_stopwatch.Reset();
            m_stopwatch.Start();

            DateTime jobExecutionStartTime = DateTime.Now;
            // Time spent in the queue, measured against the enqueue time passed in by the caller.
            m_timeInQueue = (long)(jobExecutionStartTime - a_jobEnqueueTime).TotalMilliseconds;
            Log.Common.LOG_DEBUG(
                "VDJobSearch.Execute",
                "SearchJob {0} startet at {1}. Time in queue: {2}",
                JobIdentity,
                jobExecutionStartTime,
                m_timeInQueue);
            double indexTime = 0;
            double dbTime = 0;
            // A new processor is created for each Execute. Workers_OnNewResult feeds it, CheckDone
            // removes adapters from it, and the final statistics read its total count.
            m_resultProcessor = new JobSearchResultProcessor(this);

            // Returns false if the job is already started or already done, for example when it was
            // cancelled while still queued. In that case only the cleanup and statistics below
            // run.
            if (SetStarted())
            {
                try
                {
                    lock (SyncRoot)
                    {
                        m_adapterList = VDir.GetAdaptersForSearch(this.Request);
                    }
                    // The override may replace the list through the ref parameter. If it or
                    // GenerateInfrastructureResults returns false, no worker is created, but the
                    // job is still marked done below.
                    bool succeededAdapterListFilled = OnAdapterListFilled(ref m_adapterList);
                    // Runs even when the previous step returned false. Its entries reach the
                    // result processor before any worker runs.
                    bool succeededInfrastructureResults = GenerateInfrastructureResults(this.Request, m_adapterList);

                    LogUsedAdaptersForSearch(succeededAdapterListFilled, succeededInfrastructureResults);

                    if (succeededAdapterListFilled && succeededInfrastructureResults)
                    {
                        lock (SyncRoot)
                        {
                            foreach (VDAdapterBase adapterBase in m_adapterList)
                            {
                                IVDSearchWorker searchWorker = new JobSearchWorker(adapterBase, JobIdentity);
                                // Only workers that come out of construction in the Initialized
                                // state are subscribed and tracked. Any other worker is dropped
                                // and never counts in CheckDone.
                                if (searchWorker.State == VDSearchWorker_State.Initialized)
                                {
                                    searchWorker.OnNewResult += Workers_OnNewResult;
                                    searchWorker.OnStateChange += Workers_OnStateChange;
                                    m_workerList.Add(searchWorker);
                                    // Registers the adapter with the processor. CheckDone removes
                                    // it again once the worker leaves Initialized/Working.
                                    m_resultProcessor.AddAdapterInfo(searchWorker.Adapter);
                                }
                            }
                        }

                        lock (SyncRoot)
                        {
                            // Checked under the same lock that Cancel takes. If Cancel already
                            // ran, it called CancelOperation on the listed workers, and skipping
                            // Execute here keeps them from being started afterward.
                            if (!m_cancelPending)
                            {
                                foreach (IVDSearchWorker searchWorker in m_workerList)
                                {
                                    // Each adapter gets its own rewritten request. A null result
                                    // means the worker is cancelled instead of executed.
                                    RfcSearchRequest adapterRequest = JobSearchFilterParser.ModifyFilterForWorker(searchWorker.Adapter, Request);

                                    if (adapterRequest != null)
                                    {
                                        try
                                        {
                                            // An exception from one worker is swallowed so the
                                            // remaining workers still start.
                                            searchWorker.Execute(new List<RfcSearchRequest>() { adapterRequest });
                                        }
#pragma warning disable 0168
                                        catch (Exception ex)
#pragma warning restore 0168
                                        {
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            searchWorker.CancelOperation();
                                        }
#pragma warning disable 0168
                                        catch (Exception ex)
#pragma warning restore 0168
                                        {
                                        }
                                    }
                                }
                            }
                        }

                        // Runs outside the lock so worker callbacks and Cancel can take it while
                        // this thread waits.
                        WaitUntilDone();
                    }

                    bool done = false;
                    lock (SyncRoot)
                    {
                        // SetDone returns true only for its first caller. Only that caller runs
                        // OnExecuteDone, and it does so after the lock is released.
                        done = SetDone(null);
                    }
                    if (done)
                    {
                        NotifyExecutionDone();
                    }


                    // Sums the index and DB durations of all workers, used only for the final
                    // debug log.
                    CalculateDuration(out indexTime, out dbTime);
                }
                catch (Exception ex)
                {
                    bool done = false;
                    lock (SyncRoot)
                    {
                        done = SetDone(ex);
                    }
                    if (done)
                    {
                        NotifyExecutionDone();
                    }
                    // Any exception during execution sets the execution-error code, replacing an
                    // earlier cancel or limit code.
                    m_resultCode = (int)VDirResultCode.ldap_exec_job;
                    Log.Common.LOG_ERROR(string.Format("Exception in VDJobSearch.Execute. SearchJob: {0}.", JobIdentity), ex);
                }
            }
            lock (SyncRoot)
            {
                m_eventAllDone.Close();
            }

            m_stopwatch.Stop();

            if (Endpoint != null)
            {
                // The reported time excludes time spent queued, and the third statistic is always
                // passed as 0.
                Endpoint.AddSearchStatistic((uint)m_stopwatch.ElapsedMilliseconds, (uint)m_resultProcessor.ResultCountTotal, (uint)0);
            }

            // Reported in stopwatch ticks, not milliseconds.
            VDPerformanceCounterServices.Instance.SetJobDuration(VDir.DN.stringValue(), m_stopwatch.ElapsedTicks);

            Log.Common.LOG_DEBUG(
                "VDJobSearch.Execute",
                "SearchJob {0} finished at {1}. Records found: {2}. Duration of search in index: {3:0}. Duration of search in DB: {4:0}. Execution time: {5:0}. Total time: {6:0}.",
                JobIdentity,
                DateTime.Now,
                m_resultProcessor.ResultCountTotal,
                indexTime,
                dbTime,
                m_stopwatch.ElapsedMilliseconds,
                m_timeInQueue + m_stopwatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Builds a multi-line debug message listing the adapters, request DN, scope, filter and
        /// the two step outcomes. It returns at once when debug logging is off, and it logs its own
        /// exceptions so logging cannot fail the search.
        /// </summary>
        private void LogUsedAdaptersForSearch(bool a_succeededAdapterListFilled, bool a_succeededInfrastructureResults)
        {
            try
            {
                if (!Log.Common.IsDebugEnabled)
                {
                    return;
                }

                var msg = new System.Text.StringBuilder("Used Adapters for search:");
                msg.AppendLine();

                lock (SyncRoot)
                {
                    if (m_adapterList.Count > 0)
                    {
                        m_adapterList.ForEach(a =>
                        {
                            msg.AppendFormat("-> Adapter: {0} - Name: {1}", a.DisplayName, a.Name);
                            msg.AppendLine();
                        });
                    }
                    else
                    {
                        msg.AppendLine("-> No adapters found !!");
                    }
                }

                msg.AppendFormat("SearchJob: '{0}'", JobIdentity);
                msg.AppendLine();

                msg.AppendFormat("Request.DN: {0}", Request.getRequestDN().DN.ToString());
                msg.AppendLine();

                string scope = string.Empty;
                // A scope that matches none of the three constants is logged as an empty name.
                switch (Request.scope)
                {
                    case Novell.Directory.Ldap.LdapConnection.SCOPE_BASE: scope = "SCOPE_BASE"; break;
                    case Novell.Directory.Ldap.LdapConnection.SCOPE_ONE: scope = "SCOPE_ONE"; break;
                    case Novell.Directory.Ldap.LdapConnection.SCOPE_SUB: scope = "SCOPE_SUB"; break;
                    default: break;
                }
                msg.AppendFormat("Request.Scope: {0}", scope);
                msg.AppendLine();

                msg.AppendFormat("Request.Filter: {0}", Request.filter.filterToString());
                msg.AppendLine();

                msg.AppendFormat("OnAdapterListFilled: {0}", a_succeededAdapterListFilled);
                msg.AppendLine();

                msg.AppendFormat("GenerateInfrastructureResults: {0}", a_succeededInfrastructureResults);

                Log.Common.LOG_DEBUG("VDJobSearch.Execute", msg.ToString());
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(ex);
            }
        }

        /// <summary>
        /// Called from VDJobManager ONLY!
        /// </summary>
        public void Validate(object a_obj, DateTime a_jobEnqueueTime)
        {
            try
            {
                // Compares milliseconds since enqueue with the time limit in seconds. For example,
                // a limit of 300 triggers once the job has waited more than 300000 ms.
                if ((long)(DateTime.Now - a_jobEnqueueTime).TotalMilliseconds > (Request.timeLimit * 1000))
                {
                    //we are inside lock(SyncRoot) in VDJobManager.QueuedJobs_Validate()!!!
                    //time limit exceeded rpc limit => cancel processing!!!
                    ProcessTimeLimitExceeded();
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR(string.Format("Exception in VDJobSearch.Validate. SearchJob: {0}.", JobIdentity), ex);
            }
        }
        #endregion // IVDJob_Members



        /// <summary>
        /// Return the virtual directory this job works for.
        /// </summary>
        public IVDVirtualDirectory VDir { get; private set; }
        /// <summary>
        /// Return a reference to the internal search request.
        /// </summary>
        public RfcSearchRequest Request { get; protected set; }

        /// <summary>
        /// Cancels the search job.
        /// </summary>
        public virtual void Cancel()
        {
            Log.Common.LOG_DEBUG(
                          "VDJobSearch.Cancel",
                          "SearchJob {0} canceled.",
                          JobIdentity);
            // retryOuter is set when the job has not started and has no queue item yet. The loop
            // then sleeps 1 ms and tries again with m_cancelPending already set, so this call
            // finishes the cancellation while other calls return.
            bool retryOuter = false;
            bool done;

            while (true)
            {
                //if A calls the rechter methods in the until now 'else part' of this 'if' below while B calls this method: they are outside of the lock below and can use 'JobManager_QueueItem' again -> dedlock!
                //But, the 2nd call (from A) to Cancel() will then exit and there is no need to call it again, as while B was inside, also A was inside...
                //So in best case Thread B ist still inside Cancel() and sets Thread A just in time.
                //The Performance Counter Job value gets decremented in exactly one call of this method. This is the call of B. So if A wold also call this method and falls throug the 'if below,
                //the performacne counter wold be decremented twice - but, A will not fall through the 'if'.
                if (retryOuter)
                {
                    Thread.Sleep(1);
                }
                done = false;

                lock (SyncRoot)
                {
                    // Any later Cancel call returns at once, so only the first call, or one that
                    // is retrying, goes on.
                    if (m_cancelPending && !retryOuter)
                    {
                        return;
                    }

                    // m_cancelPending is set before the retry check. If the loop continues, this
                    // call keeps going on the next pass while other Cancel calls return.
                    m_cancelPending = true;


                    // The job has not started, so its queue item is cancelled and the job is
                    // marked done here. A later Execute then finds SetStarted false and does no
                    // search.
                    if (!m_started)
                    {
                        if (JobManager_QueueItem == null)
                        {
                            // A refused job never gets a queue item, so there is nothing to wait for.
                            if (m_refused)
                            {
                                // Leaves the loop without setting the cancelled result code and
                                // without calling OnExecuteDone.
                                break;
                            }
                            retryOuter = true;
                            continue;
                        }
                        JobManager_QueueItem.Cancel();
                        done = SetDone(null);
                    }
                    else
                    {
                        // The job is running, so each worker is asked to cancel and CheckDone may
                        // release WaitUntilDone. Execute then marks the job done itself.
                        if (m_workerList != null)
                        {
                            foreach (IVDSearchWorker searchWorker in m_workerList)
                            {
                                try
                                {
                                    searchWorker.CancelOperation();
                                }
#pragma warning disable 0168
                                catch (Exception ex)
#pragma warning restore 0168
                                {
                                }
                            }
                        }
                        CheckDone();
                    }
                    // If we get canceled intentionally and we haven't been preempted by another result code then 
                    // set the result code to say we got canceled
                    m_resultCode = (int)VDirResultCode.ldap_cancelled;
                    break;
                }

            }



            // Runs outside the lock, and only when SetDone succeeded in the not-started branch.
            if (done)
            {
                NotifyExecutionDone();
            }

        }

        /// <summary>
        /// Called by the virtual directory when it does not queue this job, so a Cancel stops
        /// waiting for the queue item.
        /// </summary>
        public void SetRefused()
        {
            // Written without the lock. The volatile field lets a Cancel that is already looping
            // see it on its next pass.
            m_refused = true;
        }

        /// <summary>
        /// Return a synchronization object.
        /// </summary>
        protected object SyncRoot { get { return m_sync; } }
        /// <summary>
        /// Get a reference to the endpoint used for this search job.
        /// </summary>
        protected VDEndpointBase Endpoint { get; set; }

        /// <summary>
        /// Called to give the search job the possibility to to add/remove virtual adapters to/from the search.
        /// </summary>
        /// <returns><c>true</c> to continue executing the search, <c>false</c> if the search should be cancelled.</returns>
        protected virtual bool OnAdapterListFilled(ref List<VDAdapterBase> a_adapterList) 
        {
            // The default keeps the adapter list unchanged and lets the search go on.
            return true;
        }

        /// <summary>
        /// Called to check if DN/Scope of the search wants to retrieve directory service related result objects.
        /// </summary>
        /// <param name="a_request">The search request</param>
        /// <param name="a_adapterList">The adapters used for the search</param>
        /// <returns><c>true</c> if search (execution in children) should be continued, <c>false</c> otherwise.</returns>
        protected virtual bool GenerateInfrastructureResults(RfcSearchRequest a_request, List<VDAdapterBase> a_adapterList)
        {
            // Only a valid, nonempty base DN can produce infrastructure entries. Otherwise the
            // search goes on to the workers.
            if (Request.baseObject.IsValid && !Request.baseObject.IsEmpty)
            {
                // The base is the directory's own DN. BASE and SUB emit the directory entry, ONE
                // and SUB emit one entry per adapter, and only SUB goes on to the workers. For
                // example, SCOPE_BASE here yields just the directory entry and returns false.
                if (Request.baseObject == VDir.DN)
                {
                    if (Request.scope != Novell.Directory.Ldap.LdapConnection.SCOPE_ONE)
                    {
                        RfcSearchResultEntry baseEntry = VDir.GenerateInfrastructureResult(a_request, a_adapterList);
                        if (baseEntry != null)
                        {
                            // Injected with a null worker, so the demo-mode masking in
                            // Workers_OnNewResult, which needs a worker, never applies to these
                            // entries.
                            Workers_OnNewResult(null, baseEntry);
                        }
                    }

                    if (Request.scope != Novell.Directory.Ldap.LdapConnection.SCOPE_BASE)
                    {
                        foreach (VDAdapterBase adapterBase in m_adapterList)
                        {
                            RfcSearchResultEntry baseEntry = adapterBase.GenerateInfrastructureResult(a_request);
                            if (baseEntry != null)
                            {
                                Workers_OnNewResult(null, baseEntry);
                            }
                        }
                    }
                    //Wenn baseObject gefunden wurde, dann weiter nach unten suchen, ansonsten abbrechen
                    if (Request.scope != Novell.Directory.Ldap.LdapConnection.SCOPE_SUB)
                    {
                        return false;
                    }
                }
                else
                {
                    // The base may equal an adapter's DN. BASE and SUB emit that adapter's entry,
                    // and BASE stops the search there. A ONE-level search on an adapter DN emits
                    // nothing here and goes on to the workers.
                    if (Request.scope != Novell.Directory.Ldap.LdapConnection.SCOPE_ONE)
                    {
                        foreach (VDAdapterBase adapterBase in m_adapterList)
                        {
                            if (Request.baseObject == adapterBase.DN)
                            {
                                RfcSearchResultEntry baseEntry = adapterBase.GenerateInfrastructureResult(a_request);
                                if (baseEntry != null)
                                {
                                    Workers_OnNewResult(null, baseEntry);
                                }

                                if (Request.scope == Novell.Directory.Ldap.LdapConnection.SCOPE_BASE)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Called to terminate a search job due to e.g. time restrictions.
        /// </summary>
        protected virtual void OnTimeLimitExceeded()
        {
            Log.Common.LOG_DEBUG(
                        "VDJobSearch.OnTimeLimitExceeded()",
                        "Canceling SearchJob {0} due to exceeded time limit.",
                        JobIdentity);
            // Captures worker states before Cancel changes them. The limit code is set after
            // Cancel so that it replaces the cancelled code.
            SetSearchWorkerStateMessage();
            Cancel();
            m_resultCode = (int)VDirResultCode.ldap_timelimitexceded;
        }

        /// <summary>
        /// Called to terminate a search job due to e.g. size restrictions.
        /// </summary>
        protected internal virtual void OnSizeLimitExceeded()
        {
            Log.Common.LOG_DEBUG(
            "VDJobSearch.OnSizeLimitExceeded()", "Canceling SearchJob {0} due to exceeded size limit.",
            JobIdentity);
            SetSearchWorkerStateMessage();
            Cancel();
            m_resultCode = (int)VDirResultCode.ldap_sizelimitexceded;
        }

        /// <summary>
        /// CallerMemberName puts the calling method's name on the first line of the snapshot.
        /// </summary>
        private void SetSearchWorkerStateMessage([CallerMemberName] string a_callerMemberName = "")
        {
            lock (SyncRoot)
            {
                var searchWorkerStateBuilder = new StringBuilder(a_callerMemberName);
                searchWorkerStateBuilder.AppendLine();
                searchWorkerStateBuilder.AppendLine("AdapterSearchWorker states:");
                foreach (IVDSearchWorker searchWorker in m_workerList)
                {
                    searchWorkerStateBuilder.AppendFormat(
                        "-> Worker: '{0}' - DisplayName: '{1}' - State: '{2}'",
                        searchWorker.Adapter.Name,
                        searchWorker.Adapter.DisplayName,
                        searchWorker.State);
                    searchWorkerStateBuilder.AppendLine();
                }
                m_msgSearchWorkerState = searchWorkerStateBuilder.ToString();
            }
        }

        /// <summary>
        /// Returns the latest snapshot, which stays an empty string until a time or size limit was
        /// hit.
        /// </summary>
        protected internal string GetSearchWorkerStatesMessage()
        {
            return m_msgSearchWorkerState;
        }

        private void Workers_OnStateChange(IVDSearchWorker a_worker, VDSearchWorker_State a_state)
        {
            try
            {
                CheckDone();
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR(string.Format("Exception in VDJobSearch.Workers_OnStateChange. SearchJob: {0}.", JobIdentity), ex);
            }
        }

        private void Workers_OnNewResult(IVDSearchWorker a_worker, RfcSearchResultEntry a_resultEntry)
        {
            try
            {
                // Read without the lock. Entries that arrive after a cancel or after done are
                // dropped silently.
                if (!m_cancelPending && !m_done)
                {
                    bool hidePasswordValues = false;
                    // In Demo licensed mode, entries from any adapter type other than the three
                    // listed are masked before processing.
                    if (VDir.LicensedMode == VDLicensedMode.Demo && a_worker != null && a_worker.Adapter != null)
                    {
                        string adapterType = a_worker.Adapter.GetAdapterType();
                        if (adapterType != "XPSUSER" && 
                            adapterType != "SAMPLEDATA" &&
                            adapterType != "ADSIMUL")
                        {
                            hidePasswordValues = true;
                        }
                    }

                    if (hidePasswordValues)
                    {
                        HideAttributeValues(a_resultEntry);
                    }
                    m_resultProcessor.ProcessResult(a_worker, a_resultEntry);
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR(string.Format("Exception in VDJobSearch.Workers_OnNewResult. SearchJob: {0}.", JobIdentity), ex);
            }
        }

        /// <summary>
        /// Returns true if the job is already done or no worker is Initialized or Working, and in
        /// that case sets the event. Each call removes the adapter info of every finished worker.
        /// An empty worker list counts as all done.
        /// </summary>
        private bool CheckDone()
        {
            bool allDone = true;

            lock (SyncRoot)
            {
                if (m_done)
                {
                    return true;
                }
                foreach (IVDSearchWorker searchWorker in m_workerList)
                {
                    switch (searchWorker.State)
                    {
                        case VDSearchWorker_State.Initialized:
                        case VDSearchWorker_State.Working:
                            allDone = false;
                            break;
                        default:
                            if (m_resultProcessor != null)
                            {
                                m_resultProcessor.RemoveAdapterInfo(searchWorker.Adapter.Name);
                            }
                            break;
                    }
                }

                // If all workers are done signal WaitUntilDone()
                if (allDone)
                {
                    m_eventAllDone.Set();
                }
            }
            return allDone;
        }

        private void WaitUntilDone()
        {
            do
            {
                // Queue time plus execution time in milliseconds is compared with the limit in
                // seconds. For example, with 2000 ms queued and a 5 s limit, it triggers once the
                // stopwatch passes 3000 ms, and it is called again on every later one-second pass.
                if ((m_timeInQueue + m_stopwatch.ElapsedMilliseconds) > (Request.timeLimit * 1000))
                {
                    ProcessTimeLimitExceeded();
                }
                CheckDone();
            }
            while (!m_eventAllDone.WaitOne(TimeSpan.FromSeconds((1))));
        }


        private bool SetStarted()
        {
            lock (SyncRoot)
            {
                // A job cancelled while queued is already done, so it cannot be started.
                if (m_started || m_done)
                {
                    return false;
                }

                m_started = true;
            }

            try
            {
                OnExecuteStart();
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR(string.Format("Exception in VDJobSearch.SetStarted. SearchJob: {0}.", JobIdentity), ex);
            }
            return true;
        }

        /// <summary>
        /// Called inside SyncRoot
        /// </summary>
        private bool SetDone(Exception a_ex)
        {
            // The caller must hold SyncRoot. Returns true only the first time. When an exception
            // is passed, all workers are also asked to cancel.
            bool done = false;

            try
            {
                if (m_done)
                {
                    return done;
                }

                m_done = true;

                if (a_ex != null && m_workerList != null)
                {
                    foreach (IVDSearchWorker searchWorker in m_workerList)
                    {
                        try
                        {
                            searchWorker.CancelOperation();
                        }
#pragma warning disable 0168
                        catch (Exception ex)
#pragma warning restore 0168
                        {
                        }
                    }
                }
                done = true;
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR(string.Format("Exception in VDJobSearch.SetDone. SearchJob: {0}.", JobIdentity), ex);
            }

            VDPerformanceCounterServices.Instance.IncJobQueueLength(VDir.DN.stringValue(), -1);
            return done;
        }

        /// <summary>
        /// Called outside SyncRoot
        /// </summary>
        private void NotifyExecutionDone()
        {
            try
            {
                OnExecuteDone();
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR(string.Format("Exception in VDJobSearch.NotifyExecutionDone. SearchJob: {0}.", JobIdentity), ex);
            }
        }

        /// <summary>
        /// Hide attribute values from results. Used to prevent XPhone users from reading all users and passwords from adapters
        /// like SMAC (at least until reading passwords is generally forbidden and there are more detailed rights to user objects)
        /// </summary>
        /// <param name="a_resultEntry">The result entry whose attribute values should be hidden</param>
        protected void HideAttributeValues(RfcSearchResultEntry a_resultEntry)
        {
            // Attributes fall into three groups. Identity, class and flag attributes are kept,
            // docref, recordInfo and editInfo are emptied, and every other nonempty value has its
            // last five characters replaced. For example, "secret123" becomes "secr*****", and
            // "abc" becomes "*****".
            if (a_resultEntry.attributes != null)
            {
                const string WIPEOUT = "*****";
                for (int i = 0; i < a_resultEntry.attributes.size(); i++)
                {
                    RfcPartialAttribute attribute = a_resultEntry.attributes.toArray()[i];
                    if (attribute != null)
                    {

                        if (attribute.Column.EqualsID(VDConfigSchema.entryID)
                         || attribute.Column.EqualsID(VDConfigSchema.vdir)
                         || attribute.Column.EqualsID(VDConfigSchema.adapter)
                         || attribute.Column.EqualsID(VDConfigSchema.objectClass)
                         || attribute.Column.EqualsID(VDConfigSchema.distinguishedName)
                         || attribute.Column.EqualsID(VDConfigSchema.adapterType)
                         || attribute.Column.EqualsID(VDConfigSchema.priority)
                         || attribute.Column.EqualsID(VDConfigSchema.fuzzyMatch)
                         || attribute.Column.EqualsID(VDConfigSchema.aggregatedMatch)
                         || attribute.Column.EqualsID(VDConfigSchema.iconIndex)
                         || attribute.Column.EqualsID(VDConfigSchema.hasPhoto)
                         || attribute.Column.EqualsID(VDConfigSchema.jpegPhoto))
                        {
                            //ignore all values
                        }
                        else if (attribute.Column.EqualsID(VDConfigSchema.docref)
                              || attribute.Column.EqualsID(VDConfigSchema.recordInfo)
                              || attribute.Column.EqualsID(VDConfigSchema.editInfo))
                        {
                            attribute.RemoveAllValues();
                        }
                        else
                        {
                            for (int j = 0; j < attribute.ValueCount; j++)
                            {
                                string strValue = attribute.GetStringValue(j);
                                if (!string.IsNullOrEmpty(strValue))
                                {
                                    if (strValue.Length <= 5)
                                    {
                                        attribute.SetValue(j, WIPEOUT);
                                    }
                                    else
                                    {
                                        attribute.SetValue(j, string.Concat(strValue.Substring(0, strValue.Length - 5), WIPEOUT));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void CalculateDuration(out double a_durationIndex, out double a_durationDB)
        {
            a_durationIndex = 0;
            a_durationDB = 0;

            lock (SyncRoot)
            {
                foreach (IVDSearchWorker searchWorker in m_workerList)
                {
                    try
                    {
                        a_durationIndex += searchWorker.DurationIndex;
                        a_durationDB += searchWorker.DurationDB;

                    }
                    catch (Exception ex)
                    {
                        Log.Common.LOG_ERROR(string.Format("Exception in VDJobSearch.CalculateDuration. SearchJob: {0}.", JobIdentity), ex);
                    }
                }
            }
        }

        private void ProcessTimeLimitExceeded()
        {
            bool processTimeLimitExceededMethod = false;
            lock (SyncRoot)
            {
                // The first call records the time and runs OnTimeLimitExceeded outside the lock.
                // Later calls do nothing until 60 s have passed, then log a warning and set the
                // event, which ends WaitUntilDone. Both Validate and WaitUntilDone call this
                // method.
                if (m_timeLimitExceededDT == DateTime.MinValue)
                {
                    m_timeLimitExceededDT = DateTime.Now;
                    processTimeLimitExceededMethod = true;
                }
                else if ((DateTime.Now - m_timeLimitExceededDT).TotalMilliseconds > TIME_LIMIT_EXCEEDED_MAX_PROCESSING_TIME)
                {
                    Log.Common.LOG_WARNING("VDJobSearch.ProcessTimeLimitExceeded",
                                           ResXEngine.Ids_CancelDurationTimeLimitExceededObj(JobIdentity));
                    m_eventAllDone.Set();
                }
            }
            if (processTimeLimitExceededMethod)
            {
                OnTimeLimitExceeded();
            }
        }

        /// <summary>
        /// Stays 0 unless a cancel, limit or execution-error code was set. Derived classes can also
        /// write the protected field.
        /// </summary>
        public int ResultCode { get { return m_resultCode; } }
    }
}
