/*
 * Runs one LDAP search job for a single adapter by combining an optional index search worker, the
 * adapter's own search worker and two adapter caches (an index cache of hit lists and a DB cache
 * of single entries). Execute first tries the index cache, then picks by scope between the index
 * worker, a DB cache answer or the adapter worker. Index hits are queued and
 * ProcessNextIndexResult resolves each one from the DB cache or batches it into base-scope
 * requests for the adapter worker. Every forwarded entry gets fuzzyMatch and priority attributes
 * and passes ValidFuzzyResult. The child workers' callbacks call CheckAllWorkDone, which sets
 * Completed once nothing is Working and the queue and batch list are empty; SyncRoot guards the
 * queue, the batch list and the reentrancy flag.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Acts as an IVDSearchWorker to its callers. It accepts exactly one request per Execute and
    /// raises its own OnNewResult and OnStateChange in response to events from its two child
    /// workers.
    /// </summary>
    class JobSearchWorker : IVDSearchWorker
    {
        #region fields
        VDAdapterBase m_adapter = null;
        VDSearchWorker_State m_state = VDSearchWorker_State.Initialized;
        /// <summary>
        /// Stays null when the adapter has no index strategy. Every index-related branch tests for
        /// that, so such adapters search only through the adapter worker.
        /// </summary>
        IVDSearchWorker m_indexSearchWorker = null;
        IVDSearchWorker m_adapterSearchWorker = null;
        string m_errorMsg = string.Empty;
        object m_stateLock = new Object();
        /// <summary>
        /// Index hits waiting to be resolved against the DB cache or the adapter. OnNewIndexResult
        /// and SendIndexCacheResults fill it, ProcessNextIndexResult drains it, and all access
        /// happens under SyncRoot.
        /// </summary>
        Queue<RfcSearchResultEntry> m_indexResultQueue = new Queue<RfcSearchResultEntry>();
        /// <summary>
        /// Keyed by DN string. UpdateFuzzyAttribute reads it to copy fuzzyMatch from the index hit,
        /// and its values become the hit list stored in the index cache. It is filled only when
        /// Request.AddToCache is set.
        /// </summary>
        Dictionary<string, RfcSearchResultEntry> m_indexResultDict = new Dictionary<string, RfcSearchResultEntry>();
        object m_sync = new object();
        /// <summary>
        /// Counts every entry passed to OnNewResult. m_cacheResultCount counts the subset that came
        /// from a cache, and both feed AddSearchStatistic on completion.
        /// </summary>
        uint m_resultCount = 0;
        uint m_cacheResultCount = 0;
        /// <summary>
        /// Set only after Execute passes its guards, so a Completed state reached without a real
        /// search records no duration statistics.
        /// </summary>
        bool m_searchExecuted = false;
        private string m_jobIdentity = string.Empty;
        private DateTime m_startTime = DateTime.MinValue;
        /// <summary>
        /// Assigned once in the constructor from the index strategy's ReplicationStrategy. When
        /// true, index hits are forwarded as they are, without fetching entries from the DB cache
        /// or the adapter.
        /// </summary>
        bool SearchOnlyInIndex { get; }
        /// <summary>
        /// Reentrancy flag for ProcessNextIndexResult. It is read and written only under SyncRoot,
        /// so at most one thread drains the queue at a time.
        /// </summary>
        bool m_inProzessNextIndexresult = false;
        /// <summary>
        /// Base-scope requests built from index hits that wait to be sent as one batch to the
        /// adapter worker. A batch is flushed when it reaches the adapter worker's
        /// MaxNumberRequestsAggregatable or when the index search is done.
        /// </summary>
        private List<RfcSearchRequest> m_bulkRequestList = new List<RfcSearchRequest>();
        public JobSearchWorker(VDAdapterBase a_adapter)
        {
            // Any failure during setup leaves the worker Failed with the exception message kept,
            // so a later Execute returns at once because the state is not Initialized.
            try
            {
                m_adapter = a_adapter;

                IVDIndexStrategy indexStrategy = m_adapter.IndexStrategy;
                if (indexStrategy != null)
                {
                    m_indexSearchWorker = indexStrategy.GetSearchWorker();
                    // Index worker events are handled on whatever thread that worker raises them,
                    // which is why the shared collections are locked.
                    m_indexSearchWorker.OnNewResult += new VDSearchWorker_NewResultDelegate(OnNewIndexResult);
                    m_indexSearchWorker.OnStateChange += new VDSearchWorker_StateDelegate(OnStateChangeIndexWorker);
                    SearchOnlyInIndex = indexStrategy.ReplicationStrategy; // if 'true' not search every entry for index hits in adapter
                }
                
                // The adapter worker is created in every successful construction.
                // ProcessNextIndexResult and CheckAllWorkDone read its State without a null test.
                m_adapterSearchWorker = m_adapter.GetSearchWorker();
                m_adapterSearchWorker.OnNewResult += new VDSearchWorker_NewResultDelegate(OnNewAdapterResult);
                m_adapterSearchWorker.OnStateChange += new VDSearchWorker_StateDelegate(OnStateChangeAdapterWorker);

                // m_state already starts as Initialized, so this assignment returns early in the
                // setter and raises no event.
                State = VDSearchWorker_State.Initialized;
                m_searchExecuted = false;
            }
            catch (Exception t)
            {
                State = VDSearchWorker_State.Failed;
                m_errorMsg = t.Message;
                Log.Common.LOG_ERROR(string.Format("CALBEREL.Atlas.VDir.JobSearchWorker.ctor. a_adapter: {0}.", a_adapter.Name), t);
            }
        }


        /// <summary>
        /// The job identity is used only in log and debug messages.
        /// </summary>
        public JobSearchWorker(VDAdapterBase a_adapter, string a_jobIdentity) : this(a_adapter)
        {
            m_jobIdentity = a_jobIdentity;
        }
        #endregion 

        #region interface
        public VDAdapterBase Adapter { get { return m_adapter; } }

        /// <summary>
        /// The setter updates the state under m_stateLock, then runs statistics and OnStateChange
        /// outside the lock, so handlers that set the state again do not run while that lock is
        /// held.
        /// </summary>
        public VDSearchWorker_State State 
        { 
            get 
            { 
                return m_state; 
            }
            private set
            {
                VDSearchWorker_State l_newState;

                lock (m_stateLock)
                {
                    // Repeated assignments of the same value are dropped, so OnStateChange fires
                    // once per distinct transition even though CheckAllWorkDone sets Completed on
                    // every call that finds the work done.
                    if (m_state == value) return; // no changes

                    if (Log.Common.IsLogEnabled(ATLogLevel.DebugHigh))
                    {
                        Log.Common.LOG_DEBUGHIGH("JobSearchWorker.State", ResXEngine.Ids_VDValidStateChangeLog("JobSearchWorker " + m_jobIdentity, m_adapter.Name, 
                            Enum.GetName(typeof(VDSearchWorker_State), m_state),
                            Enum.GetName(typeof(VDSearchWorker_State), value)));
                    }

                    l_newState = value;
                    m_state = value;
                }

                // Duration runs from m_startTime, which Execute sets. Example: a start at 10:00:00
                // and completion at 10:06:00 give 360000 ms, which is at least 300000 ms (five
                // minutes), so the extra trace line is written.
                if (m_searchExecuted && l_newState == VDSearchWorker_State.Completed)
                {
                    TimeSpan searchDuration = DateTime.Now - m_startTime;
                    VDPerformanceCounterServices.Instance.SetJobDuration(m_adapter.DN.stringValue(), searchDuration.Ticks);
                    if (searchDuration.TotalMilliseconds >= 300000.0)
                    {
                        Log.Common.TRACE(() => $"Adapter: {m_adapter.Name}, now: {DateTime.Now}, startTime: {m_startTime}, resultCount: {m_resultCount}, cacheResultCount: {m_cacheResultCount}", ATLogEventType.Information, ATLogLevel.Information);
                    }

                    // Casting to uint drops the fractional milliseconds.
                    m_adapter.AddSearchStatistic((uint)searchDuration.TotalMilliseconds, m_resultCount, m_cacheResultCount);
                }

                if (OnStateChange != null)
                {
                    OnStateChange(this, l_newState);
                }
            }
        }

        public void Execute(List<RfcSearchRequest> a_requests)
        {
            // The start time and both durations are reset before the guards, so a rejected call
            // also clears them.
            m_startTime = DateTime.Now;
            DurationIndex = 0;
            DurationDB = 0;
            // Only an Initialized worker accepts work. Reset has an empty body, so a worker that
            // has run once cannot be run again.
            if (State != VDSearchWorker_State.Initialized)
            {
                return;
            }
            // Null, empty or multi-request lists are ignored without any state change, because
            // MaxNumberRequestsAggregatable is 1.
            if (a_requests == null || a_requests.Count == 0 || a_requests.Count > MaxNumberRequestsAggregatable)
            {
                return;
            }

            RfcSearchRequest l_request = a_requests[0];
            // Working is set before any child worker starts, so their callbacks see an active job.
            // Clearing m_inProzessNextIndexresult lets the first callback start draining the
            // queue.
            State = VDSearchWorker_State.Working;
            m_inProzessNextIndexresult = false;
            m_searchExecuted = true;
            try
            {
                VDPerformanceCounterServices.Instance.IncJobs(m_adapter.DN.stringValue());
                // Request must be set before the cache keys are built, because RequestUserID reads
                // Request.Principal.
                Request = l_request;
                m_indexResultDict.Clear();
                m_indexResultQueue.Clear();
                m_bulkRequestList.Clear();

                List<RfcSearchResultEntry> l_results;
                // On an index cache hit the stored entries are replayed on a thread-pool thread.
                // Execute returns with the state still Working, and SendIndexCacheResults finishes
                // the job.
                if (m_adapter.TryGetFromIndexCache(RequestUserID, GetIndexCacheElementKey(l_request), out l_results))
                {
                    ThreadPool.QueueUserWorkItem(SendIndexCacheResults, l_results);
                    return;
                }

                bool l_searchIndex = false;
                if (m_indexSearchWorker != null)
                {
                    // In replication mode every request goes to the index. Otherwise base scope
                    // never uses it, one-level scope uses it only when the base is the adapter DN
                    // itself, and subtree scope uses it when the request DN fails the IsDescant
                    // test against the adapter DN.
                    if (SearchOnlyInIndex)
                        { l_searchIndex = true; }
                    else
                    {
                        switch (l_request.scope)
                        {
                            case Novell.Directory.Ldap.LdapConnection.SCOPE_BASE:
                            default:
                                break;
                            case Novell.Directory.Ldap.LdapConnection.SCOPE_ONE:
                                if (l_request.getRequestDN() == m_adapter.DN)
                                    { l_searchIndex = true; }
                                break;
                            case Novell.Directory.Ldap.LdapConnection.SCOPE_SUB:
                                if (!l_request.getRequestDN().IsDescant(m_adapter.DN))
                                    { l_searchIndex = true; }
                                break;
                        }
                    }
                }
             
                if (l_searchIndex)
                {
                    // Hits arrive through OnNewIndexResult and its state changes through
                    // OnStateChangeIndexWorker.
                    m_indexSearchWorker.Execute(new List<RfcSearchRequest>() { l_request });
                }
                else
                {
                    RfcSearchResultEntry l_dbCacheResult;
                    // A base-scope request whose entry is in the DB cache is answered at once. The
                    // entry is tagged with fuzzyMatch from cache and with a priority, counted as a
                    // cache result, and the job completes without starting any child worker.
                    if (l_request.scope == Novell.Directory.Ldap.LdapConnection.SCOPE_BASE &&
                        m_adapter.TryGetFromDBCache(RequestUserID, l_request.attributesArray, GetDBCacheElementKey(l_request.baseObject), out l_dbCacheResult))
                    {
                        Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.JobSearchWorker.Execute", "Entry '{0}' for '{1}' found in cache.", l_dbCacheResult.objectName.stringValue(), m_jobIdentity);
                        UpdateFuzzyAttribute(l_dbCacheResult, true);
                        UpdatePriorityAttribute(l_dbCacheResult);
                        m_cacheResultCount++;
                        m_resultCount++;
                        if (OnNewResult != null)
                        {
                            OnNewResult(this, l_dbCacheResult);
                        }
                        State = VDSearchWorker_State.Completed;
                        return;
                    }

                    bool l_searchAdapter = false;
                    if (m_adapterSearchWorker != null)
                    {
                        // Without the index, base scope queries the adapter when the request DN
                        // passes IsDescant against the adapter DN, one-level scope when it passes
                        // against the virtual directory DN, and subtree scope always.
                        switch (l_request.scope)
                        {
                            case Novell.Directory.Ldap.LdapConnection.SCOPE_BASE:
                                if (l_request.getRequestDN().IsDescant(m_adapter.DN))
                                    { l_searchAdapter = true; }
                                break;
                            case Novell.Directory.Ldap.LdapConnection.SCOPE_ONE:
                                if (l_request.getRequestDN().IsDescant(m_adapter.VirtualDirectory.DN))
                                    { l_searchAdapter = true; }
                                break;
                            case Novell.Directory.Ldap.LdapConnection.SCOPE_SUB:
                                l_searchAdapter = true;
                                break;
                            default:
                                break;
                        }
                    }

                    if (l_searchAdapter)
                    {
                        m_adapterSearchWorker.Execute(new List<RfcSearchRequest>() { l_request });
                    }
                    else
                    {
                        // When neither worker applies, the job completes with zero results.
                        State = VDSearchWorker_State.Completed;
                    }
                }
            }
            catch (Exception t)
            {
                // The exception message is kept for GetErrorMsg. The log text uses l_request,
                // which was assigned before the try.
                State = VDSearchWorker_State.Failed;
                m_errorMsg = t.Message;
                Log.Common.LOG_ERROR(string.Format("CALBEREL.Atlas.VDir.JobSearchWorker.Execute. a_request: {0}.", l_request.baseObject.stringValue()), t);
            }
        }

        /// <summary>
        /// Only one request per job is accepted. ProcessNextIndexResult instead batches by the
        /// adapter worker's own value.
        /// </summary>
        public int MaxNumberRequestsAggregatable { get { return 1; } }

        /// <summary>
        /// Canceled is set first so the loop in SendIndexCacheResults stops. Exceptions from either
        /// child's cancel are swallowed so both get asked, and the pending queue and batch are
        /// emptied under SyncRoot.
        /// </summary>
        public void CancelOperation()
        {
            State = VDSearchWorker_State.Canceled;
            if (m_indexSearchWorker != null)
            {
                try
                {
                    m_indexSearchWorker.CancelOperation();
                }
                catch { }
            }
            if (m_adapterSearchWorker != null)
            {
                try
                {
                    m_adapterSearchWorker.CancelOperation();
                }
                catch { }
            }
            lock (SyncRoot)
            {
                m_indexResultQueue.Clear();
                m_bulkRequestList.Clear();
            }
        }

        public string GetErrorMsg()
        {
            return m_errorMsg;
        }

        public void Reset()
        {
        }

        /// <summary>
        /// DurationIndex adds up the index worker's time and DurationDB the adapter worker's time,
        /// each as that child finishes.
        /// </summary>
        public double DurationIndex { get; private set; }
        public double DurationDB { get; private set; }
        public event VDSearchWorker_NewResultDelegate OnNewResult;
        public event VDSearchWorker_StateDelegate OnStateChange;
        #endregion

        #region OnNewIndexResult:IVDSearchWorker.OnNewResult
        /// <summary>
        /// receive from LuceneSearchWorker (if enabled) new results (no thread!)
        /// </summary>
        /// <param name="a_worker"></param>
        /// <param name="a_resultEntry"></param>
        void OnNewIndexResult(IVDSearchWorker a_worker, RfcSearchResultEntry a_resultEntry)
        {
            // Null entries are ignored and do not affect the done check.
            if (a_resultEntry == null)
            {
                return;
            }
            try
            {
                lock (SyncRoot)
                {
                    // With AddToCache, the hit is also recorded by DN. A duplicate DN makes
                    // Dictionary.Add throw, and that error is logged but the hit is still queued
                    // below.
                    if (Request.AddToCache)
                    {
                        try
                        {
                            m_indexResultDict.Add(a_resultEntry.objectName.stringValue(), a_resultEntry);
                        }
                        catch(Exception t)
                        {
                            ATFormatString l_msg = new ATFormatString("Key: {0}\n{1}", a_resultEntry.objectName.stringValue(), t);
                            Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.JobSearchWorker.OnNewIndexResult", l_msg);
                        }
                    }
                    m_indexResultQueue.Enqueue(a_resultEntry);
                }
                // After each hit the done state is rechecked and draining is attempted. The flag
                // inside ProcessNextIndexResult keeps concurrent calls from both draining.
                CheckAllWorkDone();
                ProcessNextIndexResult();
            }
            catch (Exception t)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.JobSearchWorker.OnNewIndexResult", t);
            }
        }
        /// <summary>
        /// receive from LuceneSearchWorker (if enabled) state changes 
        /// </summary>
        /// <param name="a_worker">worker</param>
        /// <param name="a_state">new state</param>
        void OnStateChangeIndexWorker(IVDSearchWorker a_worker, VDSearchWorker_State a_state)
        {
            Log.Common.LOG_DEBUGHIGH("JobSearchWorker.OnStateChangeIndexWorker", ResXEngine.Ids_VDValidStateChangeLog("IndexSearchWorker "  + m_jobIdentity, m_adapter.Name, 
                string.Empty, Enum.GetName(typeof(VDSearchWorker_State), a_state)) + "\r\n" + (a_state == VDSearchWorker_State.Completed ? m_indexResultDict.Count.ToString() + " entry(ies) found." : ""));
            switch (a_state)
            {
                case VDSearchWorker_State.Completed:
                    // The collected hits are stored in the index cache only for AddToCache
                    // requests with at most 1000 entries. A search with 1001 hits is therefore not
                    // cached.
                    if (Request.AddToCache && m_indexResultDict.Count <= 1000)
                    {
                        m_adapter.AddIndexCacheElement(RequestUserID, GetIndexCacheElementKey(Request), m_indexResultDict.Values.ToList());
                    }
                    // Time is added for Completed, Failed and Canceled, but only a completed
                    // search is cached.
                    DurationIndex += a_worker.DurationIndex;
                    break;
                case VDSearchWorker_State.Failed:
                case VDSearchWorker_State.Canceled:
                    DurationIndex += a_worker.DurationIndex;
                    break;
                case VDSearchWorker_State.Initialized:
                case VDSearchWorker_State.Working:
                    break;
            }
            // An index worker that has stopped lets ProcessNextIndexResult flush a partly filled
            // batch, or lets CheckAllWorkDone complete the job.
            CheckAllWorkDone();
            ProcessNextIndexResult();
        }
        #endregion

        #region OnNewAdapterResult:IVDSearchWorker.OnNewResult
        /// <summary>
        /// receive from adapter new results (no thread!)
        /// </summary>
        /// <param name="a_worker"></param>
        /// <param name="a_resultEntry"></param>
        void OnNewAdapterResult(IVDSearchWorker a_worker, RfcSearchResultEntry a_resultEntry)
        {
            if (a_resultEntry == null)
            {
                return;
            }

            // a_fromCache is false, so an existing fuzzyMatch value from the adapter is kept
            // unless the DN was recorded as an index hit.
            UpdateFuzzyAttribute(a_resultEntry, false);
            UpdatePriorityAttribute(a_resultEntry);

            // Entries rejected by the fuzzy check are neither cached, counted nor forwarded.
            if (! ValidFuzzyResult(a_resultEntry)) { return; }

            if (Request.AddToCache)
            {
                // The entry goes into the DB cache keyed by user and DN, together with the
                // request's attribute list, before it is forwarded.
                m_adapter.AddDBCacheElement(RequestUserID, Request.attributesArray, GetDBCacheElementKey(a_resultEntry.objectName), a_resultEntry);

                // Without an index worker, non-base adapter results are recorded as DN-only
                // entries carrying just fuzzyMatch. OnStateChangeAdapterWorker can then store them
                // as an index cache hit list for this request.
                if (m_indexSearchWorker == null && Request.scope != Novell.Directory.Ldap.LdapConnection.SCOPE_BASE)
                {
                    RfcSearchResultEntry l_resultEntry = new RfcSearchResultEntry(a_resultEntry.objectName);
                    IVDValue l_val;
                    if (a_resultEntry.attributes.TryGetValue("fuzzyMatch", out l_val))
                    {
                        RfcPartialAttributeList l_attributes = new RfcPartialAttributeList(1);

                        l_attributes.add(new RfcPartialAttribute("fuzzyMatch", new String[]{l_val.GetStringValue(0)}));
                        l_resultEntry.attributes = l_attributes;
                    }
                    // The indexer overwrites an existing DN instead of throwing, so duplicate
                    // adapter results keep the last entry.
                    m_indexResultDict[a_resultEntry.objectName.stringValue()] = l_resultEntry;
                }
            }
            m_resultCount++;
            if (OnNewResult != null)
            {
                OnNewResult(this, a_resultEntry);
            }

        }
        /// <summary>
        /// receive from adapter state changes 
        /// </summary>
        /// <param name="a_worker">worker</param>
        /// <param name="a_state">new state</param>
        void OnStateChangeAdapterWorker(IVDSearchWorker a_worker, VDSearchWorker_State a_state)
        {
            Log.Common.LOG_DEBUGHIGH("JobSearchWorker.OnStateChangeAdapterWorker", ResXEngine.Ids_VDValidStateChangeLog("AdapterSearchWorker " + m_jobIdentity, m_adapter.Name, 
                 string.Empty, Enum.GetName(typeof(VDSearchWorker_State), a_state)) + "\r\n" + "ResultQueueCount = " + m_indexResultQueue.Count.ToString());
            switch (a_state)
            {
                case VDSearchWorker_State.Initialized:
                case VDSearchWorker_State.Working:
                    // Initialized and Working return early, so they add no time and trigger no
                    // done check.
                    return; // nothing to do here
                case VDSearchWorker_State.Completed:
                    // These are the same conditions under which OnNewAdapterResult records DN-only
                    // entries, so the cached list matches what was collected, limited to 1000
                    // entries.
                    if (m_indexSearchWorker == null && Request.scope != Novell.Directory.Ldap.LdapConnection.SCOPE_BASE && Request.AddToCache && m_indexResultDict.Count <= 1000)
                    {
                        m_adapter.AddIndexCacheElement(RequestUserID, GetIndexCacheElementKey(Request), m_indexResultDict.Values.ToList());
                    }
                    break;
                case VDSearchWorker_State.Failed:
                    break;
                case VDSearchWorker_State.Canceled:
                    break;
            }
            // The adapter worker becoming idle frees it for the next batch, so draining resumes
            // from the entries that were requeued while it was Working.
            DurationDB += a_worker.DurationDB;
            CheckAllWorkDone();
            ProcessNextIndexResult();
        }
        #endregion

        #region CheckNextIndexResult
        /// <summary>
        /// Drains the index hit queue. Entries found in the DB cache are forwarded directly, and
        /// the rest are batched into base-scope adapter requests. Each batch is executed on the
        /// calling thread, and the outer loop continues until CheckAllWorkDone reports completion.
        /// </summary>
        void ProcessNextIndexResult()
        {
            lock (SyncRoot) {
                // A second caller returns at once and relies on the running loop, or on a later
                // callback, to process what it queued.
                if (m_inProzessNextIndexresult) {
                    return;
                }
                m_inProzessNextIndexresult = true;
            }
            RfcSearchResultEntry l_indexResult;
            List<RfcSearchRequest> l_bulkRequest = null;
            bool l_workStarted = false;

            try
            {
                while (!CheckAllWorkDone())
                {
                    while (!CheckAllWorkDone())
                    {
                        // With the index finished and the queue empty, only a leftover batch can
                        // remain. It is flushed if the adapter is idle, otherwise draining stops
                        // until the adapter's state change.
                        if (CheckIndexSearchDone())
                        {
                            lock (SyncRoot)
                            {
                                if (m_bulkRequestList.Count > 0 && m_adapterSearchWorker.State != VDSearchWorker_State.Working)
                                {
                                    l_bulkRequest = new List<RfcSearchRequest>(m_bulkRequestList.ToArray());
                                    m_bulkRequestList.Clear();
                                    break;
                                }
                                m_inProzessNextIndexresult = false;
                                return;
                            }
                        }

                        lock (SyncRoot)
                        {
                            if (m_indexResultQueue.Count == 0)
                                { m_inProzessNextIndexresult = false;  return; }
                            l_indexResult = (RfcSearchResultEntry)m_indexResultQueue.Dequeue();
                        }
                        // In replication mode the index hit itself is the result, so no DB cache
                        // lookup or adapter request is made.
                        if (SearchOnlyInIndex)
                        {
                            if (ValidFuzzyResult(l_indexResult)) {
                                m_resultCount++;
                                OnNewResult?.Invoke(this, l_indexResult);
                            }
                        }
                        else
                        {
                            RfcSearchResultEntry l_dbCacheResult;
                            // A DB cache hit saves an adapter request. A cached entry that fails
                            // the fuzzy check is skipped but still consumes the queue item.
                            if (m_adapter.TryGetFromDBCache(RequestUserID, Request.attributesArray, GetDBCacheElementKey(l_indexResult.objectName), out l_dbCacheResult))
                            {
                                Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.JobSearchWorker.ProcessNextIndexResult", "Entry '{0}' for '{1}' found in cache.", l_dbCacheResult.objectName.stringValue(), m_jobIdentity);
                                UpdateFuzzyAttribute(l_dbCacheResult, true);
                                UpdatePriorityAttribute(l_dbCacheResult);
                                if (ValidFuzzyResult(l_dbCacheResult)) {
                                    m_cacheResultCount++;
                                    m_resultCount++;
                                    OnNewResult?.Invoke(this, l_dbCacheResult);
                                }
                                continue;
                            }

                            lock (SyncRoot)
                            {
                                // While the adapter is busy the hit goes back to the queue tail
                                // and draining stops, so hits may be resolved out of arrival
                                // order. Example: with a batch size of 10 and only 3 hits, the
                                // batch is flushed through the check above once the index is done.
                                if (m_adapterSearchWorker.State != VDSearchWorker_State.Working)
                                {
                                    m_bulkRequestList.Add(CreateSearchRequest(l_indexResult));
                                    if (m_bulkRequestList.Count >= m_adapterSearchWorker.MaxNumberRequestsAggregatable)
                                    {
                                        l_bulkRequest = new List<RfcSearchRequest>(m_bulkRequestList.ToArray());
                                        m_bulkRequestList.Clear();
                                        break;
                                    }
                                    else continue;
                                }
                                else { m_indexResultQueue.Enqueue(l_indexResult); m_inProzessNextIndexresult = false; return; }
                            }
                        }
                    }

                    // A batch leaves the inner loop only with the adapter idle. The warning
                    // records the case where it became Working in the meantime.
                    if (l_bulkRequest != null)
                    {
                        if (m_adapterSearchWorker.State == VDSearchWorker_State.Working && Log.Common.IsDebugEnabled)
                        {
                            Log.Common.WARNING("CALBEREL.Atlas.VDir.JobSearchWorker.ProcesNextIndexResult m_adapterSearchWorker darf nicht Working sein!");
                        }
                        // Reset is called before each batch because the adapter worker is reused
                        // for every batch of the job.
                        m_adapterSearchWorker.Reset();
                        m_adapterSearchWorker.Execute(l_bulkRequest);
                        l_bulkRequest = null;
                        l_workStarted = true;
                    }
                    else
                    {
                        l_workStarted = false;
                    }
                }
            }
            catch (Exception t)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.JobSearchWorker.ProcesNextIndexResult", t);
            }
            finally
            {
                // The flag is always cleared, even after an exception. If a batch was started but
                // the adapter is already not Working, a debug entry records that it finished,
                // possibly by timeout.
                lock (SyncRoot)
                {
                    m_inProzessNextIndexresult = false;
                    if (l_workStarted && m_adapterSearchWorker.State != VDSearchWorker_State.Working)
                        { Log.Common.LOG_DEBUG("CALBEREL.Atlas.VDir.JobSearchWorker.ProcessNextIndexResult", new Exception("Executed adapter has finished: possible timeout")); }
                }
            }
        }
        #endregion

        #region CheckDone
        /// <summary>
        /// Reports the index side as finished when no index worker is Working and the queue is
        /// empty. Unlike CheckAllWorkDone it ignores the adapter and the batch list and never
        /// changes the state.
        /// </summary>
        bool CheckIndexSearchDone()
        {
            lock(SyncRoot)
            {
                if (m_indexSearchWorker != null && m_indexSearchWorker.State == VDSearchWorker_State.Working) return false;
            }
            if (m_indexResultQueue.Count != 0) return false;
            return true;
        }

        /// <summary>
        /// Used both as a test and as the place where the job completes: once the index worker and
        /// adapter worker are not Working and the queue and batch list are empty, it sets
        /// Completed, which records statistics and raises OnStateChange.
        /// </summary>
        bool CheckAllWorkDone()
        {
            lock (SyncRoot)
            {
                if (m_indexSearchWorker != null && m_indexSearchWorker.State == VDSearchWorker_State.Working) return false;
                if (m_indexResultQueue.Count != 0) return false;
                if (m_adapterSearchWorker.State == VDSearchWorker_State.Working) return false;
                if (m_bulkRequestList.Count != 0) return false;
            }
            // The state is set outside SyncRoot, so the setter's event handlers never run while
            // that lock is held.
            State = VDSearchWorker_State.Completed;
            return true;
        }
        #endregion

        #region request state synchronization oject 
        /// <summary>
        /// synchronization object
        /// </summary>
        object SyncRoot
        {
            get { return m_sync; }
        }
        /// <summary>
        /// Holds the request which is processed at the moment.
        /// </summary>
        RfcSearchRequest Request { get; set; }

        /// <summary>
        /// Builds a base-scope lookup for one hit's DN with no size limit and an empty filter. Time
        /// limit, types-only, dereferencing, attributes, principal and dial parameters are taken
        /// from the current Request.
        /// </summary>
        RfcSearchRequest CreateSearchRequest(RfcSearchResultEntry a_indexResult)
        {
            return new RfcSearchRequest(a_indexResult.objectName.stringValue(), Novell.Directory.Ldap.LdapConnection.SCOPE_BASE, Request.derefAliases, 0 /* no sizelimit */, Request.timeLimit, Request.typesOnly, new RfcFilter(""),
                                        Request.attributesArray, Request.Principal, Request.DialParamGuid);
        }
        #endregion

        #region cache handling
        /// <summary>
        /// Identifies a search per user and adapter by base, filter, size limit and scope. Example:
        /// user u1, adapter A, base ou=p, filter (sn=x), size 50 and scope value 2 give
        /// "u1|A|ou=p|(sn=x)|50|2".
        /// </summary>
        private string GetIndexCacheElementKey(RfcSearchRequest a_request)
        {
            return string.Format("{0}|{1}|{2}|{3}|{4}|{5}", RequestUserID, m_adapter.Name, a_request.baseObject.stringValue(), a_request.filter.filterToString(), a_request.sizeLimit, a_request.scope);
        }
        /// <summary>
        /// Identifies one entry per user. The attribute list is passed to the cache calls
        /// separately.
        /// </summary>
        private string GetDBCacheElementKey(RfcLdapDN a_dn)
        {
            return string.Format("{0}|{1}", RequestUserID, a_dn.stringValue());
        }

        /// <summary>
        /// Resolves a user id only when the adapter's index strategy is a VDIndexStrategyCSPA. Any
        /// error is logged as a warning and the default value is returned, so cache keys can still
        /// be built.
        /// </summary>
        string RequestUserID
        {
            get
            {
                string l_userId = string.Empty;
                try
                {
                    VDIndexStrategyCSPA l_CSPAStrategy = m_adapter.IndexStrategy as VDIndexStrategyCSPA;
                    if (l_CSPAStrategy != null)
                    {
                        l_userId = l_CSPAStrategy.GetUserIdFromPrincipal(Request.Principal);
                    }

                }
                catch (Exception t)
                {
                    Log.Common.LOG_WARNING("CALBEREL.Atlas.VDir.JobSearchWorker.RequestUserID", t);
                }
                return l_userId;
            }
        }

        /// <summary>
        /// Replays cached index hits on a thread-pool thread. The entries go through the same queue
        /// and ProcessNextIndexResult path as live index hits, so they are resolved against the DB
        /// cache or the adapter.
        /// </summary>
        void SendIndexCacheResults(object a_results)
        {
            // remove impersonation
            CALBEREL.Atlas.Security.AuthenticationCallContext.DeleteContext();

            try
            {
                List<RfcSearchResultEntry> l_results = a_results as List<RfcSearchResultEntry>;
                // With nothing cached, no child worker was started, so CheckAllWorkDone finds
                // everything idle and completes the job.
                if (l_results == null || l_results.Count == 0)
                {
                    CheckAllWorkDone();
                    return;
                }

                Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.JobSearchWorker.SendIndexCacheResults", "{0} entryID(s) for '{1}' found in '{2}' index cache.", l_results.Count, m_jobIdentity, m_adapter.Name);
                lock (SyncRoot)
                {
                    m_indexResultDict.Clear();
                    m_indexResultQueue.Clear();
                    m_bulkRequestList.Clear();
                    foreach (var l_result in l_results)
                    {
                        // After cancellation the loop stops and leaves the queue partly filled.
                        // CancelOperation has already cleared it or clears it after this lock is
                        // released.
                        if (State == VDSearchWorker_State.Canceled) return;
                        // Only entries that pass the IsDescant test against the adapter DN are
                        // replayed. With AddToCache they are also recorded so UpdateFuzzyAttribute
                        // can find their fuzzyMatch values.
                        if (l_result.objectName.IsDescant(m_adapter.DN))
                        {
                            if (Request.AddToCache)
                                { m_indexResultDict.Add(l_result.objectName.stringValue(), l_result); }
                            m_indexResultQueue.Enqueue(l_result);
                        }
                    }
                }
                if (SearchOnlyInIndex)
                {
                    // In replication mode the cache count is the full cached list, including
                    // entries skipped by the descendant test.
                    m_cacheResultCount = (uint)l_results.Count;
                }
                ProcessNextIndexResult();
            }
            catch (Exception t)
            {
                State = VDSearchWorker_State.Failed;
                m_errorMsg = t.Message;
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.JobSearchWorker.SendIndexCacheResults", t);
            }
        }
        #endregion

        #region fuzzy handling
        /// <summary>
        /// Decides the entry's fuzzyMatch value. The default is False, and an index hit recorded
        /// for the same DN supplies its own value. A missing attribute is added with that value,
        /// and an existing one is overwritten only when the entry came from a cache or an index
        /// hit. Example: an adapter entry with True and no index record keeps True, while the same
        /// entry from the DB cache becomes False.
        /// </summary>
        private void UpdateFuzzyAttribute(RfcSearchResultEntry a_resultEntry, bool a_fromCache)
        {
            bool l_fromCache = a_fromCache; // if false: fuzzy modifier exists
            string l_fuzzyMatch = bool.FalseString;
            IVDValue l_resultVal;
            RfcSearchResultEntry l_indexResult;
            if (m_indexResultDict.TryGetValue(a_resultEntry.objectName.stringValue(), out l_indexResult))
            {
                l_fromCache = true;
                if (l_indexResult.attributes.TryGetValue("fuzzyMatch", out l_resultVal))
                {
                    l_fuzzyMatch = l_resultVal.GetStringValue(0);
                }
            }
            if (! a_resultEntry.attributes.TryGetValue("fuzzyMatch", out l_resultVal))
            {
                l_resultVal = new RfcPartialAttribute("fuzzyMatch", new String[] { l_fuzzyMatch });
                a_resultEntry.AddValue(l_resultVal);
                return;
            }
            if (l_fromCache)
            {
                l_resultVal.SetValue(0, l_fuzzyMatch);
            }
        }

        /// <summary>
        /// Non-fuzzy entries get the adapter's priority. Fuzzy entries keep their own priority when
        /// it lies in 1..100 and otherwise get 100. Examples: 40 stays 40, while 250, 0 or a
        /// missing value become 100. The result is written back as a string.
        /// </summary>
        private void UpdatePriorityAttribute(RfcSearchResultEntry a_resultEntry)
        {
            IVDValue l_resultEntryIsFuzzy;

            int l_priority = m_adapter.Priority;
            if (a_resultEntry.attributes.TryGetValue("fuzzyMatch", out l_resultEntryIsFuzzy) && l_resultEntryIsFuzzy.GetStringValue(0) == bool.TrueString)
            {
                int l_currentPriority;
                if (TryGetCurrentPriority(a_resultEntry, out l_currentPriority))
                {
                    if (l_currentPriority > 100 || l_currentPriority <= 0)
                        { l_priority = 100; }
                    else
                        { l_priority = l_currentPriority; }
                }
                else
                {
                    l_priority = 100;
                }
            }

            IVDValue l_resultVal;
            if (!a_resultEntry.attributes.TryGetValue("priority", out l_resultVal))
            {
                l_resultVal = new RfcPartialAttribute("priority", new String[] { l_priority.ToString() });
                a_resultEntry.AddValue(l_resultVal);
                return;
            }
            l_resultVal.SetValue(0, l_priority.ToString());
        }

        /// <summary>
        /// Returns false when the priority attribute is missing, has no values or is not an
        /// integer, and swallows any exception while reading it; a_priority is then 0.
        /// </summary>
        private bool TryGetCurrentPriority(RfcSearchResultEntry a_resultEntry, out int a_priority)
        {
            bool l_success = false;
            a_priority = 0;

            try
            {
                IVDValue l_resultVal;
                if (a_resultEntry.attributes.TryGetValue("priority", out l_resultVal) &&
                    l_resultVal.ValueCount > 0 && 
                    Int32.TryParse(l_resultVal.GetStringValue(0), out a_priority))
                {
                    l_success = true;
                }
            }
            catch (Exception)
            {
            }
            return l_success;
        }

        /// <summary>
        /// Entries not marked fuzzy always pass. A fuzzy entry passes only in three cases: company
        /// alone; sn alone; or sn equal to company with no givenName.
        /// </summary>
        private bool ValidFuzzyResult(RfcSearchResultEntry a_resultEntry)
        {
            IVDValue l_resultEntryIsFuzzy;
            if (! a_resultEntry.attributes.TryGetValue("fuzzyMatch", out l_resultEntryIsFuzzy))
            {
                return true;        // no fuzzy query
            }
            if (l_resultEntryIsFuzzy.GetStringValue(0) == bool.FalseString)
            {
                return true;        // no fuzzy query
            }

            // Values are trimmed, so whitespace-only attributes count as empty. Example: givenName
            // Ann with sn Lee fails, and company X with sn X and no givenName passes.
            IVDValue l_resultEntryCompany;
            string l_company = string.Empty;
            if (a_resultEntry.attributes.TryGetValue("company", out l_resultEntryCompany))
            {
                l_company = l_resultEntryCompany.GetStringValue(0).Trim();
            }

            IVDValue l_resultEntryFirstName;
            string l_firstName = string.Empty;
            if (a_resultEntry.attributes.TryGetValue("givenName", out l_resultEntryFirstName))
            {
                l_firstName = l_resultEntryFirstName.GetStringValue(0).Trim();
            }

            IVDValue l_resultEntryLastName;
            string l_lastname = string.Empty;
            if (a_resultEntry.attributes.TryGetValue("sn", out l_resultEntryLastName))
            {
                l_lastname = l_resultEntryLastName.GetStringValue(0).Trim();
            }

            // company is used alone
            if (l_company != string.Empty && l_firstName == string.Empty && l_lastname == string.Empty) { return true; }
            // sn is used alone
            if (l_lastname != string.Empty && l_company == string.Empty && l_firstName == string.Empty) { return true; }
            // both are used alone
            if (l_lastname != string.Empty && l_company == l_lastname && l_firstName == string.Empty) { return true; }

            // ALL structures except the above return false
            return false;
        }
        #endregion
    }
}
