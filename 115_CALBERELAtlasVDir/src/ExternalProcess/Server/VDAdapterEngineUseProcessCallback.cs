using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.ExternalProcess.Shared;



namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    public class VDAdapterEngineUseProcessCallback : IVDAdapterEngineProcessCallback, IVDSearchWorkerProcessWrapperCallback, IVDSingleProcessAdapterEngineProcessCallbackCloneable
    {
        private readonly IATLoggingEx m_logger;
        private readonly int m_currentProcessId;



        /// <summary>
        /// Initializes a new instance of the <see cref="VDAdapterEngineUseProcessCallback"/> class.
        /// </summary>
        /// <param name="a_logger">The system logger.</param>
		public VDAdapterEngineUseProcessCallback(IATLoggingEx a_logger)
        {
            m_logger = a_logger;
            m_currentProcessId = getCurrentProcessId();
        }
        #region IVDSearchWorkerProcessWrapperCallback members

        /// <summary>
        /// Called by the VDirAdapter when a single vdsearchworker gets results.
        /// </summary>
        /// <param name="a_searchWorkerId">The searchworker id.</param>
        /// <param name="a_resultEntry">The result entry.</param>
        public void SearchWorker_SendOnNewResultEvent(string a_searchWorkerId, byte[] a_resultEntry)
        {
            try
            {
                // Copying the event to a local first means a handler that unsubscribes between the
                // null check and the call cannot cause a NullReferenceException.
                var callback = SearchWorker_SendOnNewResult;
                if (null != callback)
                {
                    // Exceptions from the handler are caught below and logged as warnings, so they
                    // never reach the adapter side that raised the callback.
                    callback(a_searchWorkerId, a_resultEntry);
                    return;
                }

                // This is reached only when no handler is subscribed; the result entry is then
                // dropped and only the worker id is logged.
                this.logWarning($"No SearchWorker_SendOnNewResult oberserver registered. SearchWorkerId: '{a_searchWorkerId}'");
            }
            catch (Exception ex)
            {
                this.logWarning(ex);
            }
        }

        /// <summary>
        /// Called by the VDirAdapter when a single vdsearchworker state has been changed.
        /// </summary>
        /// <param name="a_searchWorkerId">The searchworker id.</param>
        /// <param name="a_state">The state.</param>
        public void SearchWorker_SendOnStateChangedEvent(string a_searchWorkerId, VDSearchWorker_State a_state)
        {
            try
            {
                // A local copy is taken for the same reason as in
                // SearchWorker_SendOnNewResultEvent.
                var callback = SearchWorker_SendOnStateChanged;
                if (null != callback)
                {
                    callback(a_searchWorkerId, a_state);
                    return;
                }

                // When no handler is subscribed, the state change is dropped and only logged.
                this.logWarning($"No SearchWorker_SendOnStateChangedEvent oberserver registered. SearchWorkerId: '{a_searchWorkerId}' State: '{a_state}'");
            }
            catch (Exception ex)
            {
                this.logWarning(ex);
            }
        }
        #endregion

        #region IVDAdapterEngineProcessCallback members

        /// <summary>
        /// Called by the VDirAdapter on new result of a search job.
        /// </summary>
        /// <param name="a_searchJobId">The search job id.</param>
        /// <param name="a_searchJobState">State of the search job.</param>
        /// <param name="a_resultEntry">The result entry.</param>
        /// <returns></returns>
        public int OnNewResultCallback(string a_searchJobId, int a_searchJobState, byte[] a_resultEntry)
        {
            try
            {
                // A local copy is taken so a concurrent unsubscribe cannot null the delegate
                // between the check and the call.
                var callback = SearchJob_OnNewResult;
                if (null != callback)
                {
                    callback(a_searchJobId, a_searchJobState, a_resultEntry);
                    return 0;
                }

                this.logWarning($"null == SearchJob_OnNewResult. SearchJobId: '{a_searchJobId}'");
            }
            catch (Exception ex)
            {
                this.logWarning(ex);
            }

            // This is reached both after the missing-handler warning and after a caught exception.
            return 1;
        }

        #region calls for VDirAdapter directly
        /// <summary>
        /// Processes the state changed.
        /// </summary>
        /// <param name="a_newState">New state of the a_new.</param>
        /// <param name="a_lastErrorMessage">The last error message.</param>
        public void ProcessStateChanged (VDAdapterState a_newState, string a_lastErrorMessage)
        {
            try
            {
                // Every reported state is logged at debug level, even when no handler is
                // subscribed.
                this.logDebug($"Process reported new State: {a_newState}");
                var callback = Adapter_ProcessStateChanged;
                // Unlike the search worker and search job callbacks, a missing handler here is
                // silently ignored and produces no warning.
                if (null != callback)
                {
                    callback(a_newState, a_lastErrorMessage);
                }
            }
            catch (Exception ex)
            {
                this.logWarning(ex);
            }
        }
        #endregion

        /// <summary>
        /// Processes the notification.
        /// </summary>
        /// <param name="a_message">The a_message.</param>
        /// <param name="a_messageDetail">Detail of the a_message.</param>
        public void ProcessNotification(int a_message, string a_messageDetail)
        {
            try
            {
                // Only the numeric message is logged; the detail text is passed on to handlers but
                // never written to the log.
                this.logDebug($"message received: {a_message}");
                var callback = Adapter_ProcessNotification;
                // As with ProcessStateChanged, a missing handler is silently ignored.
                if (null != callback)
                {
                    callback(a_message, a_messageDetail);
                }
            }
            catch (Exception ex)
            {
                this.logWarning(ex);
            }
        }
        #endregion

        #region events
        public event ProcessCallback_SendOnNewResultDelegate SearchWorker_SendOnNewResult;
        public event ProcessCallback_SendOnStateChangedDelegate SearchWorker_SendOnStateChanged;
        public event ProcessCallback_OnNewResultDelegate SearchJob_OnNewResult;
        public event Adapter_ProcessStateChangedDelegate Adapter_ProcessStateChanged;
        public event Adapter_ProcessNotificationDelegate Adapter_ProcessNotification;




        /// <summary>
        /// Removes every subscriber from all five events at once. After this, result callbacks log
        /// warnings and OnNewResultCallback returns 1 until handlers subscribe again.
        /// </summary>
        public void ClearEvents()
        {
            // Each event is cleared in its own try block, so a failure on one does not stop the
            // others from being cleared.
            try
            {
                SearchWorker_SendOnNewResult = null;
            }
            catch { }

            try
            {
                SearchWorker_SendOnStateChanged = null;
            }
            catch { }

            try
            {
                SearchJob_OnNewResult = null;
            }
            catch { }

            try
            {
                Adapter_ProcessStateChanged = null;
            }
            catch { }

            try
            {
                Adapter_ProcessNotification = null;
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// The clone shares only the logger. It starts with no event subscribers and reads the
        /// process id again in its constructor, so callers must subscribe their handlers again.
        /// </summary>
        public IVDAdapterEngineProcessCallback Clone()
        {
            return new VDAdapterEngineUseProcessCallback(m_logger);
        }

        /// <summary>
        /// Formats the file name, function and line number for logging purposes.
        /// </summary>
        /// <param name="a_fileName">Filename.</param>
        /// <param name="a_function">name of the function.</param>
        /// <param name="a_lineNumber">Code line number.</param>
        /// <returns></returns>
        private string getLogSource(string a_fileName = "",
            string a_function = "",
            int a_lineNumber = 0)
        {
            try
            {
                return $"pid({m_currentProcessId}) ({a_fileName}.{a_function}.{a_lineNumber})";
            }
            catch { }

            // This fallback applies only if building the string throws.
            return "n.a.";
        }

        /// <summary>
        /// Gets the object for the active system logging implementation.
        /// </summary>
        protected IATLoggingEx Logger
        {
            // Falls back to Log.Common when no logger was supplied. The private log helpers below
            // read m_logger directly rather than this property.
            get { return m_logger ?? Log.Common; }
        }

        /// <summary>
        /// Called once from the constructor, so every log line from an instance carries the same
        /// id.
        /// </summary>
        private static int getCurrentProcessId()
        {
            var proc = Process.GetCurrentProcess();
            if (null != proc)
            {
                return proc.Id;
            }

            // 0 is used as the id when no process object is returned.
            return 0;
        }

        #region Logging methods

        /// <summary>
        /// Logs a debug message.
        /// </summary>
        /// <param name="a_msg">The error message.</param>
        /// <param name="a_lineNumber">The number of the code line where the error occurs.</param>
        /// <param name="a_function">The function where the error occursu.</param>
        /// <param name="a_fileName">The code file where the error occurs.</param>
        private void logDebug(string a_msg,
            [CallerLineNumber] int a_lineNumber = 0, 
            [CallerMemberName] string a_function = "", 
            [CallerFilePath] string a_fileName = "")
        {
            // A null message is skipped without logging anything.
            if (a_msg == null)
                return;

            var logger = m_logger;
            // With no logger supplied, nothing is logged; these helpers never fall back to
            // Log.Common.
            if (logger == null)
                return;

            var source = getLogSource(a_fileName, a_function, a_lineNumber);
            logger.LOG_DEBUG(source, a_msg);
        }


        /// <summary>
        /// Logs a debug exception.
        /// </summary>
        /// <param name="a_ex">The The exception.</param>
        /// <param name="a_lineNumber">The number of the code line where the error occurs.</param>
        /// <param name="a_function">The function where the error occursu.</param>
        /// <param name="a_fileName">The code file where the error occurs.</param>
        protected void logDebug(Exception a_ex,
            [CallerLineNumber] int a_lineNumber = 0, 
            [CallerMemberName] string a_function = "", 
            [CallerFilePath] string a_fileName = "")
        {
            var logger = m_logger;
            if (logger == null)
                return;

            var source = getLogSource(a_fileName, a_function, a_lineNumber);
            logger.LOG_DEBUG(source, a_ex);
        }

        /// <summary>
        /// Logs a warning message.
        /// </summary>
        /// <param name="a_msg">The error message.</param>
        /// <param name="a_lineNumber">The number of the code line where the error occurs.</param>
        /// <param name="a_function">The function where the error occursu.</param>
        /// <param name="a_fileName">The code file where the error occurs.</param>
        protected void logWarning(string a_msg,
            [CallerLineNumber] int a_lineNumber = 0,
            [CallerMemberName] string a_function = "",
            [CallerFilePath] string a_fileName = "")
        {
            // A null message produces no warning at all.
            if (a_msg == null)
                return;

            var logger = m_logger;
            if (logger == null)
                return;

            var source = getLogSource(a_fileName, a_function, a_lineNumber);
            // String warnings are tagged as LET_DIAGNOSE. The exception overload below passes no
            // event type.
            logger.LOG_WARNING(ATLogEventType.LET_DIAGNOSE, source, a_msg);
        }

        /// <summary>
        /// Logs a warning exception.
        /// </summary>
        /// <param name="a_ex">The exception.</param>
        /// <param name="a_lineNumber">The number of the code line where the error occurs.</param>
        /// <param name="a_function">The function where the error occursu.</param>
        /// <param name="a_fileName">The code file where the error occurs.</param>
        protected void logWarning(Exception a_ex,
            [CallerLineNumber] int a_lineNumber = 0, 
            [CallerMemberName] string a_function = "", 
            [CallerFilePath] string a_fileName = "")
        {
            // Called from every catch block in the callbacks, so it must not throw itself; a
            // missing logger simply skips the entry.
            var logger = m_logger;
            if (logger == null)
                return;

            var source = getLogSource(a_fileName, a_function, a_lineNumber);
            logger.LOG_WARNING(source, a_ex);
        }

        /// <summary>
        /// Logs a error.
        /// </summary>
        /// <param name="a_ex">The exception</param>
        /// <param name="a_lineNumber">The line number.</param>
        /// <param name="a_function">The function.</param>
        /// <param name="a_fileName">Name of the a_file.</param>
        protected void logError(Exception a_ex,
            [CallerLineNumber] int a_lineNumber = 0, 
            [CallerMemberName] string a_function = "", 
            [CallerFilePath] string a_fileName = "")
        {
            var logger = m_logger;
            if (logger == null)
                return;

            var source = getLogSource(a_fileName, a_function, a_lineNumber);
            logger.LOG_ERROR(source, a_ex);
        }

        #endregion
    }
}
