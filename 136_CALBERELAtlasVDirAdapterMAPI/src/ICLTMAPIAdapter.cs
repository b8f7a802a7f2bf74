namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    using System;
    using System.Diagnostics;
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.Resource;
    using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

    /// <summary>
    /// C4BCLTMAPIAdapter contains a pipe client to send requests to a C4BSRVMAPIAdapter agent
    /// whcih runs in separate process space and does the work for the C4BCLTMAPIAdapter.
    /// 
    /// The DLL generated from this project will be used by all mapi related adapter client
    /// applications. The calling mapi applicatoion needs to also reference this dll/implementation
    /// in order to use the public methods of this implementation.
    /// 
    /// Pipe communication kernel32 will throw an exception if the client is not started before the
    /// server.
    /// </summary>
    internal abstract class ICLTMAPIAdapter : IDisposable
    {
        // error constants
        public const int ErrorDisposed = 10001;
        /// <summary>
        /// Error codes start at 10001, outside the range of small status values.
        /// </summary>
        public const int ErrorException = 10002;
        public const int ErrorMapiNotWorking = 10010;
        public const int ErrorMappingInitialize = 10050;

        // holds error information if some trouble is encountered.
        protected CLTMAPIAdapterError m_error = null;
        /// <summary>
        /// Read and written across threads through the Interlocked and Volatile helpers below.
        /// </summary>
        protected bool m_cancelRequest = false;

        public abstract uint Startup();
        public abstract void Close();
        public abstract bool IsValid();
        public abstract void CloseSearch();
        public abstract uint Search(IMAPIQuery a_query);

        #region IDisposable implementation
        /// <summary>
        ///public implementation of Dispose pattern callable by consumers. 
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        ///protected implementation of Dispose pattern. 
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
        }

        #endregion

        /// <summary>
        /// get latest adapter error and remember this has been consumed
        /// </summary>
        public CLTMAPIAdapterError GetError(bool a_releaseError)
        {
            // With a_releaseError true the stored error is handed out once; the next call returns
            // null until a new error is set.
            return this.getError(a_releaseError);
        }

        public CLTMAPIAdapterError GetError()
        {
            return this.getError(true);
        }

        protected CLTMAPIAdapterError getError(bool a_releaseError)
        {
            CLTMAPIAdapterError rc = this.m_error;
            if (a_releaseError)
            {
                this.m_error = null;
            }

            return rc;
        }

        protected bool getCancelOutstandingRequests()
        {
            // The exchange only writes to a local box, so this is a read of m_cancelRequest, not a
            // reset.
            object isCanceled = false;
            System.Threading.Interlocked.Exchange(ref isCanceled, this.m_cancelRequest);
            return (bool)isCanceled;
        }

        protected void signalCancelOutstandingRequests()
        {
            System.Threading.Volatile.Write(ref this.m_cancelRequest, true);
        }
        protected void resetCancelOutstandingRequests()
        {
            System.Threading.Volatile.Write(ref this.m_cancelRequest, false);
        }
        protected eMapiError execQueryError(CLTMAPIArguments a_args)
        {
            a_args.StopTiming();
            // The cast to RfcSearchResultEntry picks the overload for records; a null entry ends
            // the query with the state given.
            a_args.Query.AddResult((RfcSearchResultEntry)null, VDSearchWorker_State.Failed);
            return eMapiError.Success;
        }

        protected eMapiError execQueryCompleted(IMAPIQuery a_query)
        {
            eMapiError rc = eMapiError.Success;
            a_query.AddResult((RfcSearchResultEntry)null, VDSearchWorker_State.Completed);

            return rc;
        }

        protected eMapiError execQueryCompleted(CLTMAPIArguments a_args)
        {
            a_args.StopTiming();
            a_args.Query.AddResult((RfcSearchResultEntry)null, VDSearchWorker_State.Completed);

            return eMapiError.Success;
        }

        /// <summary>log debug message</summary>
        protected void logd(string a_func, string a_msg)
        {
            string func = string.Format("{0}.{1}", this.getLogClass(), a_func);
            this.getLogCategory().LOG_DEBUG(func, ResX.Log_GenericDebugObj(a_msg));
        }

        /// <summary>log info message</summary>
        protected void logi(string a_func, string a_msg)
        {
            string func = string.Format("{0}.{1}", this.getLogClass(), a_func);
            this.getLogCategory().LOG_INFO(func, ResX.Log_GenericInfoObj(a_msg));
        }

        /// <summary>log warning message</summary>
        protected void logw(string a_func, string a_msg)
        {
            string func = string.Format("{0}.{1}", this.getLogClass(), a_func);
            this.getLogCategory().LOG_WARNING(func,ResX.Log_GenericWarningObj(a_msg));
        }

        /// <summary>log error message</summary>
        protected void loge(string a_func, string a_msg)
        {
            string func = string.Format("{0}.{1}", this.getLogClass(), a_func);
            this.getLogCategory().LOG_ERROR(func, ResX.Log_GenericErrorObj(a_msg));
        }

        /// <summary>log exception message</summary>
        protected void logex(string a_func, Exception x)
        {
            string func = string.Format("{0}.{1}", this.getLogClass(), a_func);
            // Logs the exception and the stack at the logging call, which shows where the
            // exception was caught.
            string msg = string.Format("Exception:\r\n{0}\r\nStackTrace:\r\n{1}", x, new StackTrace());
            this.getLogCategory().LOG_ERROR(func, ResX.Log_GenericExceptionObj(msg));
        }

        protected virtual string getLogClass()
        {
            return "ICLTMAPIAdapter";
        }

        protected virtual IATLoggingEx getLogCategory()
        {
            return Log.CLTMAPI;
        }

    }
}
