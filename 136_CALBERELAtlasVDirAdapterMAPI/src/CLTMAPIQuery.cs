/*
 * Runs one LDAP search request as a worker on a MAPI adapter. Execute takes the first request,
 * narrows the size limit, marks the query Working and enqueues it on the adapter, which later
 * delivers results through AddResult. AddResult forwards each entry to OnNewResult subscribers and
 * moves the state only when it is given a non-Working state. A null entry, or no subscriber, ends
 * the query and turns Working into Completed. Every state change raises OnStateChange, and
 * CancelOperation sets Canceled plus a result code of 2 that AddResult then returns. Message ids
 * come from a static counter shared by all instances, and StartTiming/StopTiming bracket a run for
 * debug logging.
 */
using System;
using System.Collections.Generic;


using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

using CALBEREL.Atlas.VDir.Adapter;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    public class CLTMAPIQuery : ICLTMAPIQuery
    {
        internal const string LogClass = "CLTMAPIQuery";

        /// <summary>
        /// Set once in the constructor; Execute enqueues this query on it.
        /// </summary>
        private CLTMAPIAdapterBase m_adapter;

        /// <summary>
        /// Copied from the adapter's DN at construction, so a later change to the adapter's DN is
        /// not seen here.
        /// </summary>
        private RfcLdapDN m_adapterBaseDN;

        //Search query currently executed
        private RfcSearchRequest m_search;

        //the search result size limit
        private int m_sizeLimit;

        //Status of Search
        //0: idle
        //1: started
        //2: done. All query criteria executed.
        private VDSearchWorker_State m_state;


        /// <summary>
        /// 0 until CancelOperation sets 2. AddResult returns this value, so callers see 2 once the
        /// query is canceled. It is volatile because AddResult reads it outside m_lock.
        /// </summary>
        private volatile int m_result;
        private object m_lock = new object();

        private string m_lastError;

        //The WorkItem duration in milliseconds.
        private double m_duration;


        //The search is timestamped.
        private int m_messageId;
        /// <summary>
        /// Holds the Ticks of the timestamp that setMessageIdentification took while drawing the
        /// id.
        /// </summary>
        private long m_messageTimestamp;

        //Indicates the current time used for the request of a message identifier.
        //Recommendation thats is the same timestamp as setMessageIdentifier.
        //This information tells us when we requested a message identifier.
        private DateTime m_timestamp;


        //Search max Duration
        private DateTime m_start;
        /// <summary>
        /// Set only by StopTiming; calculateDuration subtracts m_start from it.
        /// </summary>
        private DateTime m_stop;

        /// <summary>
        /// Monitoring id used only in the StopTiming log line.
        /// </summary>
        private int m_Id;



        /// <summary>
        /// a_adapter must be non-null because its DN is read here. The size limit starts at
        /// int.MaxValue so that init's minimum keeps the request's own limit.
        /// </summary>
        public CLTMAPIQuery(CLTMAPIAdapterBase a_adapter)
        {
            this.m_adapter = a_adapter;
            this.m_sizeLimit = int.MaxValue;

            this.m_adapterBaseDN = a_adapter.DN;

            this.m_lastError = null;

            this.m_search = null;
            this.m_result = 0;

            this.m_state = VDSearchWorker_State.Initialized;
        }

        /// <summary>
        /// The limit only shrinks. For example, a request limit of 500 gives 500, and a later
        /// request of 1000 leaves it at 500. The a_request argument must be non-null.
        /// </summary>
        private int init(RfcSearchRequest a_request)
        {
            this.m_search = a_request;
            if (a_request.sizeLimit < this.m_sizeLimit) this.m_sizeLimit = a_request.sizeLimit;

            return 0;
        }
        #region IVDSearchWorker Members

        public VDAdapterBase Adapter
        {
            get { return this.m_adapter; }
        }

        public VDSearchWorker_State State
        {
            get
            {
                lock (m_lock) {
                    return this.m_state;
                }
            }
        }

        /// <summary>
        /// Only index 0 is used, in line with MaxNumberRequestsAggregatable of 1. An empty list
        /// throws ArgumentOutOfRangeException here, before the try block.
        /// </summary>
        public void Execute(List<RfcSearchRequest> a_requestsList)
        {
            if (null == a_requestsList) return;

            RfcSearchRequest request = a_requestsList[0];
            if (null == request) return;

            try
            {
                // Exceptions from init, from setState or from the adapter's EnqueueQuery are
                // swallowed. If enqueuing throws, the state is already Working and stays so.
                this.init(request);

                this.setState(VDSearchWorker_State.Working);
                this.m_adapter.EnqueueQuery(this);
            }
            catch (Exception) { }
        }

        public int MaxNumberRequestsAggregatable
        {
            get { return 1; }
        }

        /// <summary>
        /// The state is written inside the lock, then written again by setState. Subscribers
        /// receive a single OnStateChange with Canceled.
        /// </summary>
        public void CancelOperation()
        {
            lock (m_lock)
            {
                this.m_result = 2;
                this.m_state = VDSearchWorker_State.Canceled;
            }

            setState(VDSearchWorker_State.Canceled);
        }

        public string GetErrorMsg()
        {
            lock (this.m_lock)
            {
                return this.m_lastError;
            }
        }

        /// <summary>
        /// Clears state, error and request without the lock. m_result and the narrowed size limit
        /// are kept.
        /// </summary>
        public void Reset()
        {
            this.m_state = VDSearchWorker_State.Initialized;
            this.m_lastError = null;
            this.m_search = null;
        }

        public double DurationIndex
        {
            get { return 0.0; }
        }

        public double DurationDB
        {
            get { return this.m_duration; }
        }
        public double Duration
        {
            get
            {
                return this.m_duration;
            }
            set
            {
                this.m_duration = value;
            }
        }

        public event VDSearchWorker_NewResultDelegate OnNewResult;
        public event VDSearchWorker_StateDelegate OnStateChange;
        public void Cleanup()
        {
            this.CancelOperation();
        }

        /// <summary>
        /// Ignores both arguments and always reports success.
        /// </summary>
        public bool AddRequest(MAPIQueryRequest a_request, object a_param)
        {
            return true;
        }
        #endregion

        #region ICLTMAPIQuery Members
        public RfcSearchRequest Request
        {
            get { return this.m_search; }
        }

        /// <summary>
        /// This and the following request-based getters dereference m_search, so they throw
        /// NullReferenceException before Execute or after Reset.
        /// </summary>
        public RfcFilter Filter
        {
            get { return this.m_search.filter; }
        }

        public int Scope
        {
            get { return this.m_search.scope; }
        }
        public RfcLdapDN BaseObject
        {
            get { return this.m_search.baseObject; }
        }
        public String[] Attributes
        {
            get { return m_search.attributesArray; }
        }
        public RfcLdapDN AdapterBaseDN
        {
            get { return this.m_adapterBaseDN; }
        }

        public int SizeLimit
        {
            get { return this.m_sizeLimit; }
            set { this.m_sizeLimit = value; }
        }

        public bool TypesOnly
        {
            get { return this.m_search.typesOnly; }
        }
        /// <summary>
        /// Exceptions from handlers are swallowed. The return value is m_result (0, or 2 after
        /// cancel), not the 1 that the private addResult returns on the ending path.
        /// </summary>
        public int AddResult(RfcSearchResultEntry a_entry, VDSearchWorker_State a_result)
        {
            try
            {
                this.addResult(a_entry, a_result);
            }
            catch
            {
            }

            return this.m_result;
        }


        /// <summary>
        /// Adds the parameter entry to the list of entry results.
        /// The entry could be (not subclasses of RfcSearchResultEntry) any internal class.
        /// </summary>
        /// <param name="a_entry"></param>
        /// <param name="a_result"></param>
        /// <returns></returns>
        public int AddResult(Byte[] a_entry, VDSearchWorker_State a_result)
        {
            // Same contract as the entry overload: errors are swallowed and m_result is returned.
            try
            {
                this.addResult(a_entry, a_result);
            }
            catch
            {
            }

            return this.m_result;
        }
        public MAPIQueryType QueryType
        {
            get { return MAPIQueryType.Query; }
        }
        #endregion

        /// <summary>
        /// With no subscriber or a null entry, the query ends: for example (null, Working) becomes
        /// Completed and raises OnStateChange. Otherwise the entry is delivered, and the state
        /// changes only when a_result is not Working.
        /// </summary>
        private int addResult(RfcSearchResultEntry a_entry, VDSearchWorker_State a_result)
        {
            if (null == this.OnNewResult || null == a_entry)
            {
                VDSearchWorker_State state = a_result;
                if (VDSearchWorker_State.Working == state) state = VDSearchWorker_State.Completed;
                this.setState(state);
                return 1;
            }

            this.OnNewResult(this, a_entry);
            if (VDSearchWorker_State.Working != a_result)
            {
                this.setState(a_result);
            }

            return this.m_result;
        }
        /// <summary>
        /// Subscribers receive a null entry, never the bytes. Timing stops on the ending path, and
        /// on the delivery path only when a_result is Completed.
        /// </summary>
        private int addResult(Byte[] a_entry, VDSearchWorker_State a_result)
        {
            if (null == this.OnNewResult || null == a_entry)
            {
                VDSearchWorker_State state = a_result;
                if (VDSearchWorker_State.Working == state) state = VDSearchWorker_State.Completed;

                // Always passes Completed, so the duration is logged even when the state being set
                // is Canceled or Failed.
                this.stopTiming(VDSearchWorker_State.Completed);

                this.setState(state);
                return 1;
            }

            RfcSearchResultEntry dummy = null;
            //We dont can transer a MAPIResultCollection or any other object whithaving no reference in ICLTMAPIAdapter.

            this.OnNewResult(this, dummy);
            if (VDSearchWorker_State.Working != a_result)
            {
                this.stopTiming(a_result);
                this.setState(a_result);
            }

            return this.m_result;
        }

        #region helpers for system monitoring

        public int Id
        {
            get { return this.m_Id; }
            set { this.m_Id = value; }
        }

        private void stopTiming(VDSearchWorker_State a_state)
        {
            // Any state other than Completed leaves the timing untouched.
            if (VDSearchWorker_State.Completed != a_state) return;

            this.StopTiming();
        }

        /// <summary>
        /// Timestamp for performence measuring. Called by CLTMAPIMailboxEventMap
        /// </summary>
        public void StartTiming()
        {
            // Uses local time, as StopTiming does, so the two values are comparable.
            this.m_start = DateTime.Now;
        }

        /// <summary>
        /// Timestamp for performence measuring. Called by CLTMAPIMailboxEventMap
        /// </summary>
        public void StopTiming()
        {
            // The log line shows the whole duration in milliseconds, but only the Second component
            // of the stop and start times.
            this.m_stop = DateTime.Now;

            int ms = (int)this.calculateDuration();
            string message = String.Format("CLTMAPIQuery.StopTiming duration DUR({0}), EB({1} {2}), ID({3})", ms, this.m_stop.Second, this.m_start.Second, this.m_Id);
            logd("CLTMAPIQuery.StopTiming", message);
        }
        private double calculateDuration()
        {
            // A negative span, for example after the clock is set back, is clamped to 0.
            DateTime tm1 = m_start;
            DateTime tm0 = m_stop;

            TimeSpan ts = tm0 - tm1;
            double ms = ts.TotalMilliseconds;
            return (ms < 0.0 ? 0.0 : ms);
        }
        #endregion
        private void SignalStateChange()
        {
            // With no subscribers, the state still changes and nothing else happens.
            if (null == this.OnStateChange) return;

            this.OnStateChange(this, this.m_state);
        }
        private void SignalStateChange(VDSearchWorker_State a_state)
        {
            if (null == this.OnStateChange) return;

            this.OnStateChange(this, a_state);        
        }

        /// <summary>
        /// Exceptions thrown by OnStateChange handlers are swallowed, and the result is always
        /// true. The event fires outside m_lock.
        /// </summary>
        private bool setState(VDSearchWorker_State a_state)
        {
            try
            {
                lock (this.m_lock)
                {
                    this.m_state = a_state;
                }

                this.SignalStateChange();
            }
            catch
            {
            }

            return true;
        }

        #region Fields to fullfill the general interface IVDSearchWorker, but required internally
        public void CreateMessageIdentifier()
        {
            // Each call draws a new id from the shared pool and records the matching timestamp.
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
            // Zero marks the absence of an id; the timestamp is still set to the current time.
            this.m_messageId = 0;
            this.m_messageTimestamp = 0;
            this.m_timestamp = DateTime.Now;
        }

        /// <summary>
        /// This lock and counter are shared by every CLTMAPIQuery in the process.
        /// </summary>
        static readonly object s_lock = new object();
        static int s_nextId = 0;

        private void setMessageIdentification()
        {
            this.m_messageId = getNextMessageId(10 /*ms*/, ref this.m_timestamp);
            this.m_messageTimestamp = this.m_timestamp.Ticks;
        }

        /// <summary>
        /// Ids stay in the range 1 to 2147483637. For example, when the counter is at 2147483637,
        /// the increment gives 2147483638, which is over the limit, so 1 is returned. The sleep
        /// runs inside the lock, so concurrent callers are serialized and consecutive timestamps
        /// differ by at least nMilliSecondsToSleep.
        /// </summary>
        private static int getNextMessageId(int nMilliSecondsToSleep, ref DateTime timestamp)
        {
            int nextId = 0;

            lock (s_lock)
            {

                //All MAPIQuery use the same ID pool.
                ++s_nextId;

                //a single search (multi-query) should signal the same (the first) id to the SPI inside
                //the QueryRows and related methods

                if (s_nextId < 1) s_nextId = 1;

                // The wrap happens 10 below Int32.MaxValue, so the increment can never overflow.
                if (s_nextId > 2147483637 /*Int32.MaxValue - 10*/) s_nextId = 1;

                nextId = s_nextId;

                timestamp = System.DateTime.Now;

                //needed to avoid "0" timestamps within async request and responses
                System.Threading.Thread.Sleep(nMilliSecondsToSleep);
            }

            return nextId;
        }
        #endregion

        #region  Logging
        private static void logd(string a_func, string a_msg)
        {
            // The log object name is the class name plus the function name, for example
            // "CLTMAPIQuery.CLTMAPIQuery.StopTiming" for the StopTiming call.
            string messageObject = String.Format("{0}.{1}", LogClass, a_func);

            Log.CLTMAPI.LOG_DEBUG(messageObject, ResX.Log_GenericDebugObj(a_msg));
        }
        #endregion

    }//~class CLTMAPIQuery
}
