/*
 * Holds two search workers that carry no search of their own. CLTMAPIQueryCancelIndex is a marker:
 * Execute sets Working and enqueues it on the adapter at High priority. Any AddResult, Cleanup or
 * AddCompleted call then completes it and raises OnStateChange with Completed. Its
 * CancelIndexQuery type makes CLTMAPIMailboxSearchEvents.Enqueue refuse it, and
 * CLTMAPIMailboxSearchEvents.nextQuery completes it with a null entry. CLTMAPIQueryError is never
 * enqueued: Execute stores the request and CancelOperation reports Working and then Failed to
 * subscribers, while its State property always reads Failed. Both swallow exceptions thrown by
 * state handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;


using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

using CALBEREL.Atlas.VDir.Adapter;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// We lookup in all our background threads in the queue for the target. The target is either a search or a modify operation
    /// The execution of the opertion should be aborted and we mark the state of the operation as canceled.
    /// </summary>
    public class CLTMAPIQueryCancelIndex : IMAPIQuery
    {
        /// <summary>
        /// Prefix for every log object name that the logging helpers build.
        /// </summary>
        internal const string LogClass = "CLTMAPIQueryCancelIndex";

        //Status of Search
        //0: idle
        //1: started
        //2: done. All query criteria executed.
        private VDSearchWorker_State m_state;

        /// <summary>
        /// Guards only the write in setState; AddCompleted and State touch m_state without it.
        /// </summary>
        private object m_lock = new object();

        /// <summary>
        /// Execute enqueues this marker on the adapter at High priority.
        /// </summary>
        private CLTMAPIAdapterBase m_adapter;

        //A message from the win32 api on failure
        private string m_errorMessage = "CLTMAPIQueryCancelIndex";

        //ID used to differneciate concurrent search for monitoring
        private int m_Id = -1;

        //The WorkItem duration in milliseconds.
        private double m_duration;

        /// <summary>
        /// Set by StartTiming and StopTiming. calculateDuration subtracts these two values,
        /// clamping the result at 0.
        /// </summary>
        private DateTime m_start;
        private DateTime m_stop;

        public CLTMAPIQueryCancelIndex(CLTMAPIAdapterBase a_adapter)
        {
            // m_state keeps the enum's default value until Execute or AddCompleted runs.
            this.m_adapter = a_adapter;
        }
        public VDAdapterBase Adapter
        {
            get { return this.m_adapter; }
        }

        public VDSearchWorker_State State
        {
            // Read without the lock.
            get { return this.m_state; }
        }

        private int init(RfcSearchRequest a_request)
        {
            // Does nothing and always returns 0; Execute never calls it.
            return 0;
        }

        public void Execute(List<RfcSearchRequest> a_requestsList)
        {
            // The request list is ignored, so null or empty lists are accepted. Exceptions from
            // setState or EnqueueQuery are swallowed.
            try
            {
                setState(VDSearchWorker_State.Working);

                this.m_adapter.EnqueueQuery(this, MAPIQueryPriority.High);
            }
            catch (Exception){}
            finally{}
        }

        public int MaxNumberRequestsAggregatable
        {
            get { return 1; }
        }

        /// <summary>
        /// Does nothing; this marker ends only through AddResult, Cleanup or AddCompleted.
        /// </summary>
        public void CancelOperation()
        {
        }

        public int AddResult(RfcSearchResultEntry a_entry, VDSearchWorker_State a_result)
        {
            // The entry and the requested state are ignored: the marker always becomes Completed
            // and the method returns 0.
            AddCompleted();

            return 0;
        }

        public int AddResult(Byte[] a_entry, VDSearchWorker_State a_result)
        {
            // Same as the entry overload: the bytes and the state are ignored.
            AddCompleted();

            return 0;
        }

        public string GetErrorMsg()
        {
            // Returns the class name unless a caller changes it; nothing in this class changes it.
            return this.m_errorMessage;
        }

        /// <summary>
        /// Does nothing; the state is not reset.
        /// </summary>
        public void Reset()
        {
        }

        public double DurationIndex
        {
            get { return 0.0; }
        }

        public double DurationDB
        {
            get { return 0.0; }
        }
        public event VDSearchWorker_NewResultDelegate OnNewResult;
        public event VDSearchWorker_StateDelegate OnStateChange;
            
        public void Cleanup()
        {
            // Cleanup completes the marker rather than canceling it, so subscribers see Completed.
            this.AddCompleted();
        }
        public bool AddRequest(MAPIQueryRequest a_request, object a_param)
        {
            return true;
        }

        #region "interface is partially implemented (required internally)"
        
        /// <summary>
        /// Writes m_state without the lock, then raises the event through onStateChange, which logs
        /// first. Handler exceptions are swallowed, and the result is always 1.
        /// </summary>
        public int AddCompleted()
        {
            try
            {
                this.m_state = VDSearchWorker_State.Completed;
                this.signalStateChange(VDSearchWorker_State.Completed);
            }
            catch
            {
            }

            return 1;
        }

        public MAPIQueryType QueryType
        {
            get
            {
                return MAPIQueryType.CancelIndexQuery;
            }
        }
        /// <summary>
        /// Reports 0 because the marker produces no entries.
        /// </summary>
        public int SizeLimit
        {
            get { return 0; }
        }

        #endregion

        #region "Performance counter"
        public double Duration 
        {
            get {
                return m_duration;
            }
            set {
                this.m_duration = value;
            }
        }
        public void StartTiming()
        {
            this.m_start = DateTime.Now;
        }

        public void StopTiming()
        {
            // Unlike CLTMAPIQuery, the log line shows the full start and stop DateTime values, not
            // only their seconds.
            this.m_stop = DateTime.Now;

            int ms = (int)this.calculateDuration();
            string message = String.Format("IndexQueryStopTiming duration DUR({0}), EB({1} {2}), ID({3})", new Object[] { ms, this.m_stop, this.m_start, this.m_Id });
            logd("IndexQueryStopTiming", message);
        }

        public int Id
        {
            get { return this.m_Id; }
            set { this.m_Id = value; }
        }
        //====================================================================================================
        #region "Internals"
        public RfcSearchRequest Request
        {
            // Returns null. Code that reads the request of a queued item must handle this case.
            get { return null; }
        }

        public RfcLdapDN AdapterBaseDN
        {
            get {
                // Builds a new DN object on every call.
                return new RfcLdapDN("cn=cancelIndexQuery");
            }
        }
        /// <summary>
        /// Handler exceptions are swallowed and the result is always true. The event fires outside
        /// m_lock.
        /// </summary>
        private bool setState(VDSearchWorker_State a_state)
        {
            try
            {
                lock (this.m_lock)
                {
                    this.m_state = a_state;
                }

                this.signalStateChange();
            }
            catch
            {
            }

            return true;
        }

        private void signalStateChange()
        {
            // Unlike CLTMAPIQuery, every state change is logged, even when no subscriber is
            // attached.
            this.onStateChange(this, this.m_state);
        }

        private void signalStateChange(VDSearchWorker_State a_state)
        {
            this.onStateChange(this, a_state);        
        }

        private void onStateChange(IVDSearchWorker a_worker, VDSearchWorker_State a_state)
        {
            Log.CLTMAPI.LOG_DEBUG("VDAdapterMAPI.CLTMAPIQueryCancelIndex", ResX.Log_GenericDebugObj(a_state.ToString()));

            // The null check is needed because a marker with no subscribers still reaches this
            // point.
            if (null != this.OnStateChange)
                this.OnStateChange(this, a_state);
        }

        private static bool isScanFinished(VDSearchWorker_State a_state)
        {
            // Only Completed counts as finished. Canceled is reported separately by isScanAborted.
            if (VDSearchWorker_State.Completed == a_state) return true;

            return false;
        }
        private static bool isScanAborted(VDSearchWorker_State a_state)
        {
            if (VDSearchWorker_State.Canceled == a_state) return true;

            return false;
        }

        //Given in milliseconds.
        private double calculateDuration()
        {
            // Milliseconds between StartTiming and StopTiming; a negative span becomes 0.
            DateTime tm1 = this.m_start;
            DateTime tm0 = this.m_stop;

            TimeSpan ts = tm0 - tm1;

            double ms = ts.TotalMilliseconds;

            return (ms < 0.0 ? 0.0 : ms);
        }
        #endregion

        #region "Logging"
        //> set Logging
        private static void logd(string a_func, string a_msg)
        {
            string messageObject = String.Format("{0}.{1}", LogClass, a_func);
            Log.CLTMAPI.LOG_DEBUG(messageObject, ResX.Log_GenericDebugObj(a_msg));
        }

        private static void logi(string a_func, string a_msg)
        {
            string messageObject = String.Format("{0}.{1}", LogClass, a_func);
            Log.CLTMAPI.LOG_INFO(messageObject, ResX.Log_GenericInfoObj(a_msg));
        }

        private static void logw(string a_func, string a_msg)
        {
            string messageObject = String.Format("{0}.{1}", LogClass, a_func);
            Log.CLTMAPI.LOG_WARNING(messageObject, ResX.Log_GenericWarningObj(a_msg));
        }
        private static void loge(string a_func, string a_msg)
        {
            string messageObject = String.Format("{0}.{1}", LogClass, a_func);
            Log.CLTMAPI.LOG_ERROR(messageObject, ResX.Log_GenericErrorObj(a_msg));
        }

        //< set Logging
        private void logex(string a_func, Exception x)
        {
            // The message contains the exception and a new StackTrace, which shows the path to
            // this logging call rather than to the throw.
            string messageObject = String.Format("{0}.{1}", LogClass, a_func);

            string message = String.Format("Exception:\r\n{0}\r\nStackTrace:\r\n{1}", x, new StackTrace());

            Log.CLTMAPI.LOG_ERROR(messageObject, ResX.Log_GenericExceptionObj(message));
        }
        #endregion
        #endregion
    }//CLTMAPIQueryCancelIndex
    
    /// <summary>
    /// Used to tell the Background Worker that the current query is finished
    /// </summary>
    public class CLTMAPIQueryError : IVDSearchWorker
    {
        /// <summary>
        /// Returned by Adapter; this worker never enqueues itself on it.
        /// </summary>
        private VDAdapterBase m_adapter;
        private VDSearchWorker_State m_state;

        private RfcSearchRequest m_search;
        /// <summary>
        /// Guards only the write in setState.
        /// </summary>
        private object m_lock = new object();
        
        //A message from the win32 api on failure
        private string m_errorMessage = "CLTMAPIQueryError";

        /// <summary>
        /// A null message keeps the default error text.
        /// </summary>
        public CLTMAPIQueryError(VDAdapterBase a_adapter, string a_errorMessage)
        {
            this.m_adapter = a_adapter;

            if (null != a_errorMessage) this.m_errorMessage = a_errorMessage;
        }

        private int init(RfcSearchRequest a_request)
        {
            // Stores the request only; no size limit or other field is derived from it.
            this.m_search = a_request;
            return 0;
        }
        public VDAdapterBase Adapter
        {
            get { return this.m_adapter; }
        }

        public VDSearchWorker_State State
        {
            // Always Failed, whatever m_state currently holds.
            get { return VDSearchWorker_State.Failed; }
        }

        public void Execute(List<RfcSearchRequest> a_requestsList)
        {
            // Only index 0 is used. An empty list throws ArgumentOutOfRangeException before the
            // try block, and exceptions raised inside the try are swallowed.
            if (null == a_requestsList) return;

            RfcSearchRequest request = a_requestsList[0];
            if (null == request) return;

            try
            {
                this.init(request);

                this.CancelOperation();
            }
            catch (Exception) { }
        }

        public int MaxNumberRequestsAggregatable
        {
            get { return 1; }
        }

        public void CancelOperation()
        {
            // Subscribers first receive Working from setState, then Failed from AddCompleted, so
            // they see a start followed by a failure.
            this.setState(VDSearchWorker_State.Working);

            lock (this.m_lock)
            {
                this.m_state = VDSearchWorker_State.Failed;
            }

            AddCompleted(this.m_state);
        }

        public string GetErrorMsg()
        {
            return this.m_errorMessage;
        }

        public void Reset()
        {
            // Written without the lock; the State property still reports Failed afterwards.
            this.m_state = VDSearchWorker_State.Initialized;
            this.m_search = null;
        }

        public double DurationIndex
        {
            get { return 0.0; }
        }

        public double DurationDB
        {
            get { return 0.0; }
        }

        public double Duration
        {
            // Always 0; the setter discards the value.
            get { return 0.0;  }
            set{}
        }
        public event VDSearchWorker_NewResultDelegate OnNewResult;
        public event VDSearchWorker_StateDelegate OnStateChange;

        /// <summary>
        /// m_state maps Working to Completed, but the event carries a_result unchanged. For
        /// example, AddCompleted(Working) stores Completed and signals Working. Always returns 1.
        /// </summary>
        public int AddCompleted(VDSearchWorker_State a_result)
        {
            try
            {
                this.m_state = a_result;
                if (VDSearchWorker_State.Working == this.m_state)
                    this.m_state = VDSearchWorker_State.Completed;

                this.SignalStateChange(a_result);
            }
            catch
            {
            }

            return 1;
        }

        //Called by the timeout handler in the SPI
        //The SPI will then break the timeout handler thread in order to interrupt the infinite scan of the outlook JET
        private int addResult(RfcSearchResultEntry a_entry, VDSearchWorker_State a_result)
        {
            // Working maps to Completed, like the ending path of CLTMAPIQuery, and the entry is
            // ignored.
            VDSearchWorker_State state = a_result;
            if (VDSearchWorker_State.Working == state) state = VDSearchWorker_State.Completed;
            this.setState(state);

            return 1;
        }

        private void SignalStateChange()
        {
            if (null == this.OnStateChange) return;

            this.OnStateChange(this, this.m_state);
        }
        private void SignalStateChange(VDSearchWorker_State a_state)
        {
            // With no subscribers, nothing is signaled.
            if (null == this.OnStateChange) return;

            this.OnStateChange(this, a_state);
        }

        /// <summary>
        /// Handler exceptions are swallowed and the result is always true. The event fires after
        /// the lock is released.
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
    }//CLTMAPIQueryError
}
