/*
 * Abstract base for adapter worker threads, giving derived classes a lifecycle contract, a
 * two-stage error record and tagged logging. Errors are gathered in a working record by
 * appendErrorDesc. They become visible only when publishError moves that record, under the lock,
 * into the published slot that the Error property reads. The log helpers build a "class.function"
 * tag from getLogClass and write to the category from getLogCategory, and derived classes may
 * override both.
 */
using System;

using CALBEREL.Atlas.Resource;
using System.Diagnostics.CodeAnalysis;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Threadpool
{
    internal abstract class ICLTMAPIAdapterThread
    {
        /// <summary>
        /// Thread-level result codes, negative for failures, unlike the unsigned HRESULT codes of
        /// MAPIMailboxClient.
        /// </summary>
        public const int ErrorSuccess = 0;
        public const int ErrorUnknown = -1;
        public const int ErrorInit = -2;
        public const int ErrorInvalidArg = -3;
        public const int ErrorInvalidConfig = -11;
        public const int ErrorThreadStartFailed = -16;
        public const int ErrorDisposed = -10001;
        public const int ErrorException = -10002;

        protected object m_lock = new object();
        protected CLTMAPIAdapterError m_error;
        protected CLTMAPIAdapterError m_errorPublished;
        /// <summary>
        /// Stays -1 until a derived class assigns an id.
        /// </summary>
        protected int m_currentId = -1;
        protected int m_name;

        public abstract void Close();
        public abstract void CloseSearch();
        public abstract bool WaitClosed(int Timeout);
        public abstract bool IsClosed();
        public abstract bool IsClosing();
        public abstract bool IsWorking();
        public abstract int Startup(object a_pool);
        public abstract int Construct(CLTMAPIConfigBase a_config, object a_controller);
        public int GetCurrentId()
        {
            return m_currentId;
        }

        public virtual int GetName()
        {
            return m_name;
        }
        public virtual void SetName(int a_name)
        {
            m_name = a_name;
        }
        /// <summary>
        /// By default this reports success with nothing to cancel. Derived classes that run index
        /// queries override it.
        /// </summary>
        public virtual bool CancelIndexQueries()
        {
            return true;
        }
        /// <summary>
        /// By default every signal is rejected; only overrides act on one.
        /// </summary>
        public virtual bool SignalThread(CLTMAPIThreadSignal a_signal)
        {
            return false;
        }
        public CLTMAPIAdapterError Error
        {
            get
            {
                lock (m_lock) { return m_errorPublished; }
            }
        }

        #region error handling
        /// <summary>
        /// Clears only the published error. The working record in m_error is left as it is.
        /// </summary>
        protected void clearError()
        {
            lock (m_lock) { m_errorPublished = null; }
        }
        protected void publishError()
        {
            publishError(ref m_error);
        }
        /// <summary>
        /// Hands the record over and nulls the source through ref. The next appendErrorDesc then
        /// starts a fresh record instead of adding to the published one.
        /// </summary>
        protected void publishError(ref CLTMAPIAdapterError a_error)
        {
            lock (m_lock)
            {
                m_errorPublished = a_error;
                a_error = null;
            }
        }
        /// <summary>
        /// The first call fixes the type and code; later calls before publishing only pass their
        /// text to Append. Example: appendErrorDesc(-2, "init") followed by appendErrorDesc(-3,
        /// "retry") leaves one record with code -2, to which "retry" was appended.
        /// </summary>
        protected void appendErrorDesc(CLTMAPIAdapterErrorType a_type, int a_error, string a_desc)
        {
            if (m_error == null)
            {
                m_error = new CLTMAPIAdapterError(a_type, a_error, a_desc);
            }
            else
            {
                m_error.Append(a_desc);
            }
        }
        /// <summary>
        /// Defaults the type to Mapi. The text-only form below also uses code 0.
        /// </summary>
        protected void appendErrorDesc(int a_error, string a_desc)
        {
            appendErrorDesc(CLTMAPIAdapterErrorType.Mapi, a_error, a_desc);
        }
        protected void appendErrorDesc(string a_desc)
        {
            appendErrorDesc(CLTMAPIAdapterErrorType.Mapi, 0, a_desc);
        }
        #endregion error handling
        #region logging

        /// <summary>
        /// debug trace method.
        /// </summary>
        /// <param name="a_func"></param>
        /// <param name="a_msg"></param>
        protected void logd(string a_func, string a_msg)
        {
            string log_class = string.Format("{0}.{1}", getLogClass(), a_func);

            getLogCategory().LOG_DEBUG(log_class, ResX.Log_GenericDebugObj(a_msg));
        }

        /// <summary>
        /// info trace method.
        /// </summary>
        /// <param name="a_func"></param>
        /// <param name="a_msg"></param>
        protected void logi(string a_func, string a_msg)
        {
            string log_class = string.Format("{0}.{1}", getLogClass(), a_func);

            getLogCategory().LOG_INFO(log_class, ResX.Log_GenericInfoObj(a_msg));
        }

        /// <summary>
        /// warning trace method.
        /// </summary>
        /// <param name="a_func"></param>
        /// <param name="a_msg"></param>
        protected void logw(string a_func, string a_msg)
        {
            string log_class = string.Format("{0}.{1}", getLogClass(), a_func);

            getLogCategory().LOG_WARNING(log_class, ResX.Log_GenericWarningObj(a_msg));
        }

        /// <summary>
        /// error trace method.
        /// </summary>
        /// <param name="a_func"></param>
        /// <param name="a_msg"></param>
        protected void loge(string a_func, string a_msg)
        {
            string log_class = string.Format("{0}.{1}", getLogClass(), a_func);

            getLogCategory().LOG_ERROR(log_class, ResX.Log_GenericErrorObj(a_msg));
        }

        /// <summary>
        /// exception trace method.
        /// </summary>
        /// <param name="a_func"></param>
        /// <param name="x"></param>
        protected void logex(string a_func, Exception x)
        {
            string log_class = string.Format("{0}.{1}", getLogClass(), a_func);
            // The stack trace is captured here, at the logging call, in addition to the
            // exception's own text.
            string msg = string.Format("Exception:\r\n{0}\r\nStackTrace:\r\n{1}", x, new System.Diagnostics.StackTrace());
            getLogCategory().LOG_ERROR(log_class, ResX.Log_GenericExceptionObj(msg));
        }

        /// <summary>
        /// Returns the current log class name.
        /// </summary>
        /// <returns></returns>
        protected virtual string getLogClass()
        {
            // With this default, logi("Run", msg) is tagged CLTMAPIThreadBase.Run; overriding it
            // changes the prefix for every helper.
            return "CLTMAPIThreadBase";
        }
        protected virtual CALBEREL.Atlas.Log.IATLoggingEx getLogCategory()
        {
            return Log.CLTMAPI;
        }
        #endregion logging
    }
}
