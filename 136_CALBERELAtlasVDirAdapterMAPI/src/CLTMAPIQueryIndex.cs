namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.Resource;
    using CALBEREL.Atlas.VDir;
    using CALBEREL.Atlas.VDir.Adapter;
    using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
    using CALBEREL.Atlas.VDir.LDAP;
    using CALBEREL.Atlas.VDir.Security;
    using Novell.Directory.Ldap;

    /// <summary>
    /// CLTMAPIQuery instance gets created on each search query to ADAPTER-CLTMAPI-ServerPart over pipe
    /// Query will be enqueued in the Query queue of ADAPTER-CLTMAPI-ServerPart by calling Execute().
    /// ADAPTER-CLTMAPI-ServerPart will
    /// then start mapping the AdapterBaseDN to the MAPI configuration data and start querying the MAPI store for results.
    /// The results will be send back over the pipe to the client process ( where the calling instance of CLTMAPIQuery runs)
    /// </summary>
    public class CLTMAPIQueryIndex : ICLTMAPIQuery, IVDSearchWorker
    {
        /// <summary>
        /// Prefix for the method names passed to logd, giving "CLTMAPIQueryIndex.&lt;method&gt;" in
        /// the log.
        /// </summary>
        internal const string LogClass = "CLTMAPIQueryIndex";

        private IVDIndexStrategy m_indexStrategy = null;
        private CLTMAPIAdapterBase m_adapter = null;
        private VDSearchWorker_State m_state = VDSearchWorker_State.Initialized;
        private string m_lastError = null;
        private RfcSearchRequest m_search = null; // RfcSearchRequest in MAPI format
        private RfcLdapDN m_adapterBaseDN = null;
        private int m_result = 0;
        public int m_count = 0;
        private double m_duration = 0;
        private int m_messageId = 0;
        private long m_messageTimestamp = 0L;
        private DateTime m_timestamp;

        // timing data
        private DateTime m_start;
        private DateTime m_stop;

        // object of this class should always be identified
        private int m_Id;

        // object lock
        private object m_lock = new object();

        /// <summary>
        /// Static, so every new instance replaces the mapping that all other instances read when
        /// building their attribute list.
        /// </summary>
        private static MAPIFieldMapping m_mapping = null;
        private static readonly object s_lock = new object();
        private static int s_nextId = 0;

        // continue enqueuing result entries in AddResult ?
        private bool m_continueTransfer = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="CLTMAPIQueryIndex"/> class.
        /// </summary>
        public CLTMAPIQueryIndex(CLTMAPIAdapterBase a_adapter, MAPIFieldMapping a_mapping)
        {
            this.m_adapter = a_adapter;
            this.m_adapterBaseDN = a_adapter.DN;
            this.m_indexStrategy = a_adapter.IndexStrategy;
            this.m_lastError = null;
            this.m_search = null;
            this.m_result = 0;

            // Each construction copies the caller's mapping into the shared static field, so the
            // most recently built query decides the columns of every later index scan.
            m_mapping = new MAPIFieldMapping(a_mapping.Mapping);
        }

        /// <summary>
        /// initialize this object
        /// </summary>
        /// <param name="a_request">search request with full dn search basis.</param>
        /// <returns>returns 0 if successful, > 0 othwerwise</returns>
        int init(RfcSearchRequest a_request)
        {
            m_search = a_request;

            return 0;
        }

        /// <summary>
        /// return owner/parent of this request
        /// </summary>
        public VDAdapterBase Adapter
        {
            get { return this.m_adapter; }
        }

        /// <summary>
        /// return the state of this query
        /// </summary>
        public VDSearchWorker_State State
        {
            get
            {
                lock (this.m_lock)
                {
                    return this.m_state;
                }
            }
        }

        /// <summary>
        /// Initialize CLTMAPIQuery  with a new search-request
        /// </summary>
        public void Execute(List<RfcSearchRequest> a_requestsList)
        {
            // The request is always rebuilt from the adapter base DN, so the requests passed in
            // are ignored and the query must be initialized before it is queued.
            init(createSearchRequestForIndex());
            // The query is queued before its state becomes Working; a result that arrives in
            // between still sees the earlier state.
            this.m_adapter.EnqueueQuery(this);
            this.setState(VDSearchWorker_State.Working);
        }

        /// <summary>
        /// note that a query can only hold one search request.
        /// this may change in future implementation and will result
        /// into a modification of the AddRequest() method
        /// </summary>
        public int MaxNumberRequestsAggregatable
        {
            get { return 1; }
        }

        public void Reset()
        {}
        /// <summary>
        /// Cancle a MAPIQuery that was submitted for execution
        /// Probably Using/Calling code nows no longer interested
        /// in its result
        /// </summary>
        public void CancelOperation()
        {
            // The result code 2 and the Aborted state are set under the lock so that readers of
            // State never see one without the other.
            lock (this.m_lock)
            {
                this.m_result = 2;
                this.m_state = VDSearchWorker_State.Canceled;
            }

            // setState is called again after the lock is released so that listeners are notified
            // and the index strategy gets ScanAborted.
            this.setState(VDSearchWorker_State.Canceled);
        }

        /// <summary>
        /// return latest query error
        /// </summary>
        public string GetErrorMsg()
        {
            lock (this.m_lock)
            {
                return this.m_lastError;
            }
        }

        public double DurationIndex
        {
            get { return 0; }
        }

        public double DurationDB
        {
            get { return this.m_duration; }
        }

        public double Duration
        {
            get { return this.m_duration; }
            set { this.m_duration = value; }
        }

        public event VDSearchWorker_NewResultDelegate OnNewResult;
        public event VDSearchWorker_StateDelegate OnStateChange;

        public void Cleanup()
        {
            this.CancelOperation();
        }

        #region ICLTMAPIQuery
        public bool AddRequest(MAPIQueryRequest a_request, object a_param)
        {
            // Stops the transfer: later result entries are no longer handed to the index, and the
            // result code 2 reaches the caller.
            System.Threading.Volatile.Write(ref this.m_continueTransfer, false);
            this.m_result = 2;

            return true;
        }

        /// <summary>
        /// return the search request
        /// </summary>
        public RfcSearchRequest Request
        {
            get { return this.m_search; }
        }

        public RfcLdapDN BaseObject
        {
            get
            {
                return this.m_search.baseObject;
            }
        }

        /// <summary>
        /// return the attribute list
        /// </summary>
        public string[] Attributes
        {
            get { return this.m_search.attributesArray; }
        }

        /// <summary>
        /// base dn of the adapter that received the query
        /// </summary>
        public RfcLdapDN AdapterBaseDN
        {
            get { return this.m_adapterBaseDN; }
        }

        /// <summary>
        /// return the size limit
        /// </summary>
        public int SizeLimit
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Deliver a result entry to this request
        /// </summary>
        public int AddResult(RfcSearchResultEntry a_entry, VDSearchWorker_State a_result)
        {
            // Exceptions from the result path are swallowed so the pipe reader keeps running; the
            // caller only sees m_result.
            try
            {
                this.addResult(a_entry, a_result);
            }
            catch (Exception e)
            {
                string s = e.Message;
            }

            // 0 while the scan runs normally, 2 once cancelled or once AddRequest has been called,
            // 1 is returned directly by addResult on the end-of-data path.
            return this.m_result;
        }

        public int AddResult(byte[] a_entry, VDSearchWorker_State a_result)
        {
            try
            {
                this.addResult(a_entry, a_result);
            }
            catch (Exception e)
            {
                string s = e.Message;
            }

            return this.m_result;
        }

        /// <summary>
        /// return the query type
        /// </summary>
        public MAPIQueryType QueryType
        {
            get { return MAPIQueryType.IndexQuery; }
        }

        /// <summary>
        /// id of this query
        /// </summary>
        public int Id
        {
            get
            {
                return this.m_Id;
            }
            set
            {
                this.m_Id = value;
            }
        }
        #endregion

        private void stopTiming(VDSearchWorker_State a_state)
        {
            // Only a Completed scan is timed and logged; aborted and failed scans leave m_stop
            // unchanged.
            if (VDSearchWorker_State.Completed != a_state)
            { return; }

            StopTiming();
        }

        public void StartTiming()
        {
            this.m_start = DateTime.Now;
        }

        public void StopTiming()
        {
            this.m_stop = DateTime.Now;
            // The duration is truncated to whole milliseconds for the log, for example 1234.7 ms
            // logs as 1234.
            int nDuration = (int)this.calculateDuration();

            string msg = string.Format("CLTMAPIQueryIndex.StopTiming duration DUR({0}), EB({1} {2}), ID({3})",
                nDuration, this.m_stop.Second, this.m_start.Second, this.m_Id);

            logd("CLTMAPIQueryIndex.StopTiming", msg);
        }

        /// <summary>
        /// calculate duration in milliseconds
        /// </summary>
        private double calculateDuration()
        {
            DateTime t1 = this.m_start;
            DateTime t2 = this.m_stop;

            TimeSpan span = t2 - t1;
            double r = span.TotalMilliseconds;

            // A negative span, such as when StartTiming was never called or the clock moved back,
            // is reported as 0.
            if (r < 0)
            { return 0; }

            return r;
        }

        /// <summary>
        /// should we continu enqueuing result entries
        /// </summary>
        /// <returns>true : if client is still waiting for records, false otherwise</returns>
        private bool continueTransfer()
        {
            // The exchange only copies the field into a local box, so this is a plain read of
            // m_continueTransfer.
            object isTransfer = false;
            System.Threading.Interlocked.Exchange(ref isTransfer, this.m_continueTransfer);
            return (bool)isTransfer;
        }

        /// <summary>
        /// Deliver a result entry to this request
        /// </summary>
        /// <param name="a_entry">sent by adpater. contains the 1st batch of an LDAP Search query
        /// the Adapters sends the result as soon as it is available and leaves it up to the calling process
        /// to read until all results are available. Calling code will signal the expected end of data through
        /// state.</param>
        /// <param name="a_result">state of the result list</param>
        /// <returns>send current result , also state VDBUSY or VDERROR will be returned</returns>
        private int addResult(RfcSearchResultEntry a_entry, VDSearchWorker_State a_result)
        {
            // the server side adapter does not have an own index and will search the mapi data store
            if (this.m_indexStrategy == null
                || a_entry == null)
            {
                VDSearchWorker_State state = a_result;

                // A Working state that comes with end of data is reported as Completed so the
                // index strategy receives ScanFinished.
                if (VDSearchWorker_State.Working == state)
                {
                    state = VDSearchWorker_State.Completed;
                }

                this.setState(state);
                // 1 tells the sender that the stream is finished for this query.
                return 1;
            }

            if (this.continueTransfer())
            {
                // m_count counts only the entries that were handed to the index, not the entries
                // that were received.
                ++this.m_count;

                //adding a copy of the server information into the client adapter
                this.onNewResult(this, a_entry);
            }

            // A final state can arrive with the last entry; after that entry is stored the scan is
            // ended by the state change.
            if (VDSearchWorker_State.Working != a_result)
            { // search Finished?
                this.setState(a_result);
            }

            return this.m_result;
        }

        private int addResult(byte[] a_entry, VDSearchWorker_State a_result)
        {
            if (null == a_entry)
            {
                VDSearchWorker_State xresult = a_result;
                if ( VDSearchWorker_State.Working == xresult)
                {
                    xresult = VDSearchWorker_State.Completed;
                }
                // The null path always calls stopTiming with Completed, so the duration is logged
                // even when the state passed in is Error.
                this.stopTiming(VDSearchWorker_State.Completed);
                this.setState(xresult);
                return 1;
            }

            // The byte payload is not decoded here; listeners receive a null entry for each byte
            // record.
            RfcSearchResultEntry result = null;

            if (this.continueTransfer())
            {
                ++this.m_count;
                // This raises the public event directly, which throws when no handler is attached;
                // AddResult swallows that exception.
                this.OnNewResult(this, result);
            }

            if (VDSearchWorker_State.Working != a_result)
            { // search Finished?
                this.stopTiming(a_result);
                this.setState(a_result);

            }

            return this.m_result;
        }

        /// <summary>
        /// A base-scope search on the adapter DN with an empty filter, no size limit and a 300
        /// second time limit, asking for every mapped attribute.
        /// </summary>
        private RfcSearchRequest createSearchRequestForIndex()
        {
            return new RfcSearchRequest(this.m_adapterBaseDN,
                                    Novell.Directory.Ldap.LdapConnection.SCOPE_BASE,
                                    LdapSearchConstraints.DEREF_ALWAYS,
                                    0,
                                    300,
                                    false,
                                    new RfcFilter("") /* create empty filter */,
                                    this.getAttributes(),
                                    VDPrincipal.Anonymous, this.Adapter.DialParamGuid);
        }

        private string[] getAttributes()
        {
            // Values are the attribute names of the mapping; keys with the same tag collapse, so
            // each column is requested once.
            Dictionary<uint, string> map = new Dictionary<uint, string>();
            m_mapping.ToMap(map);

            return map.Values.ToArray();
        }

        private bool setState(VDSearchWorker_State a_state)
        {
            try
            {
                lock (this.m_lock)
                {
                    this.m_state = a_state;
                }

                // Listeners are notified outside the lock, and a failing listener never stops the
                // state change.
                this.signalStateChange();
            }
            catch
            {}

            return true;
        }

        private void onNewResult(IVDSearchWorker a_worker, RfcSearchResultEntry a_resultEntry)
        {
            // The cast assumes the adapter's index strategy is a VDIndexStrategyCS and throws for
            // any other type.
            VDIndexStrategyCS index2 = (VDIndexStrategyCS)m_indexStrategy;
            index2.AddContact(a_resultEntry);
        }


        /// <summary>
        /// signal the current state to the listeners
        /// </summary>
        private void signalStateChange()
        {
            // This reads m_state without the lock, so it can report a state set by a later call.
            this.onStateChange(this, this.m_state);
        }

        private void signalStateChange(VDSearchWorker_State a_state)
        {
            this.onStateChange(this, a_state);
        }

        private void onStateChange(IVDSearchWorker a_worker, VDSearchWorker_State a_state)
        {
            Log.CLTMAPI.LOG_DEBUG(
                "VDAdapterCLTMAPI.CLTMAPIQueryIndex",
                ResX.Log_GenericDebugObj(a_state.ToString()));

            // Completed ends the scan in the index; Aborted and Error both discard it, and Working
            // reaches the index not at all.
            if (isScanFinished(a_state))
            {
                Log.CLTMAPI.LOG_DEBUG(
                    "VDAdapterCLTMAPI.CLTMAPIQueryIndex",
                    ResX.Log_GenericDebugObj("scan finished"));
                VDIndexStrategyCS index2 = (VDIndexStrategyCS)m_indexStrategy;
                index2.ScanFinished();
            }
            else if (isScanAborted(a_state))
            {
                VDIndexStrategyCS index2 = (VDIndexStrategyCS)m_indexStrategy;
                index2.ScanAborted();
            }

            // External listeners are told only after the index strategy has handled the change.
            if (null != this.OnStateChange)
            {
                this.OnStateChange(this, a_state);
            }
        }

        private static bool isScanFinished(VDSearchWorker_State a_state)
        {
            if (VDSearchWorker_State.Completed == a_state)
                return true;
            return false;
        }

        private static bool isScanAborted(VDSearchWorker_State a_state)
        {
            if (VDSearchWorker_State.Canceled == a_state)
                return true;
            if (VDSearchWorker_State.Failed == a_state)
                return true;
            return false;
        }

        public void CreateMessageIdentifier()
        {
            this.setMessageIdentification();
        }

        public int MessageId
        {
            get { return this.m_messageId; }
        }

        public long MessageTimestamp
        {
            get { return this.m_messageTimestamp; }
        }

        private void clearMessageIdentification()
        {
            this.m_messageId = 0;
            this.m_messageTimestamp = 0;
            this.m_timestamp = DateTime.Now;
        }

        private void setMessageIdentification()
        {
            this.m_messageId = getNextMessageId(10, ref this.m_timestamp);
            this.m_messageTimestamp = this.m_timestamp.Ticks;
        }

        /// <summary>
        /// Create a server wide unique ClientId
        /// </summary>
        private static int getNextMessageId(int nMilliSecondsToSleep, ref DateTime timestamp)
        {
            int rc = 0;

            //
            // setup a client id unique on this server
            //
            lock (s_lock)
            {
                // The counter runs from 1 and restarts at 1 when it nears int.MaxValue. The
                // comparison is done before the counter can overflow.
                ++s_nextId;

                //
                // if my client id wraps around start from the beginnning
                //
                if (s_nextId < 1)
                { s_nextId = 1; }

                //
                // if client id is close to wrapping around start from the beginnning
                //
                if (s_nextId > (int.MaxValue - 10))
                { s_nextId = 1; }

                //
                // take client id for return value
                //
                rc = s_nextId;

                timestamp = DateTime.Now;

                //
                // delay next client
                //
                System.Threading.Thread.Sleep(nMilliSecondsToSleep);
            }

            return rc;
        }


        /// <summary>log debug message</summary>
        private static void logd(string a_func, string a_msg)
        {
            string func = string.Format("{0}.{1}", LogClass, a_func);
            Log.CLTMAPI.LOG_DEBUG(func, ResX.Log_GenericDebugObj(a_msg));
        }
    }
}
