/*
 * Wraps another log and stamps each entry with a source text that the owner supplies. The wrapper
 * checks once, at construction, whether the wrapped log supports sources. Each write call then
 * goes either to the source-aware _SRC method, with the lazy source delegate, or to the plain
 * method. Level checks and activity tracing pass straight through and carry no source. Every write
 * forwards the caller-info arguments explicitly, so entries name the original call site and not
 * this class.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CALBEREL.Atlas.Log.TraceListenerExtensions;

namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// A log that writes every entry to the given log under the source the owner names, e.g.
    /// "ContactSet(3)". The source delegate is only called when an entry is written. A log without
    /// source support (IATLogSrc) gets the plain entries.
    /// </summary>
    public class ATLogSourceHelper : IATLog
    {
        private readonly IATLog m_log;
        private readonly IATLogSrc m_logSrc;
        private readonly Func<object> m_source;

        public ATLogSourceHelper(IATLog a_log, Func<string> a_source)
        {
            // Verify swaps a null log for the no-op logger, so no later call needs a null check.
            m_log = ATLogVerifier.Verify(a_log);
            // The cast is done once, here. A log that does not implement IATLogSrc makes every
            // write fall back to the plain overload, which loses the source.
            m_logSrc = m_log as IATLogSrc;
            // Wraps the string delegate as Func<object>, the form the _SRC methods take. Because
            // of the ?. operator, a null a_source yields a null source instead of throwing. The
            // wrapped delegate runs only when a _SRC method calls it.
            m_source = () => a_source?.Invoke();
        }

        public bool IsLogEnabled(ATLogLevel a_logLevel)
        {
            return m_log.IsLogEnabled(a_logLevel);
        }

        /// <summary>
        /// The member name, file path and line number are passed on as received. If they were left
        /// out, the compiler would fill them with this method's own caller data.
        /// </summary>
        public void ERROR(object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Error, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            if (m_logSrc != null) m_logSrc.ERROR_SRC(m_source, a_msg, a_params, a_level, a_memberName, a_filePath, a_lineNumber);
            else m_log.ERROR(a_msg, a_params, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        /// <summary>
        /// The overload taking a message delegate hands the delegate itself on, so the wrapped log
        /// decides whether to build the message at all.
        /// </summary>
        public void ERROR(Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Error, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            if (m_logSrc != null) m_logSrc.ERROR_SRC(m_source, a_msgFunc, a_level, a_memberName, a_filePath, a_lineNumber);
            else m_log.ERROR(a_msgFunc, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        public void WARNING(object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Warning, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            if (m_logSrc != null) m_logSrc.WARNING_SRC(m_source, a_msg, a_params, a_level, a_memberName, a_filePath, a_lineNumber);
            else m_log.WARNING(a_msg, a_params, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        public void WARNING(Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Warning, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            if (m_logSrc != null) m_logSrc.WARNING_SRC(m_source, a_msgFunc, a_level, a_memberName, a_filePath, a_lineNumber);
            else m_log.WARNING(a_msgFunc, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        public void INFO(object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Information, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            if (m_logSrc != null) m_logSrc.INFO_SRC(m_source, a_msg, a_params, a_level, a_memberName, a_filePath, a_lineNumber);
            else m_log.INFO(a_msg, a_params, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        public void INFO(Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Information, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            if (m_logSrc != null) m_logSrc.INFO_SRC(m_source, a_msgFunc, a_level, a_memberName, a_filePath, a_lineNumber);
            else m_log.INFO(a_msgFunc, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        /// <summary>
        /// TRACE also forwards the event type, which defaults to Auto.
        /// </summary>
        public void TRACE(object a_msg, IEnumerable<object> a_params = null, ATLogEventType a_type = ATLogEventType.Auto, ATLogLevel a_level = ATLogLevel.Debug, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            if (m_logSrc != null) m_logSrc.TRACE_SRC(m_source, a_msg, a_params, a_type, a_level, a_memberName, a_filePath, a_lineNumber);
            else m_log.TRACE(a_msg, a_params, a_type, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        public void TRACE(Func<object> a_msgFunc, ATLogEventType a_type = ATLogEventType.Auto, ATLogLevel a_level = ATLogLevel.Debug, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            if (m_logSrc != null) m_logSrc.TRACE_SRC(m_source, a_msgFunc, a_type, a_level, a_memberName, a_filePath, a_lineNumber);
            else m_log.TRACE(a_msgFunc, a_type, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        /// <summary>
        /// The nullable condition and the parameters are handed on unchanged; this class does not
        /// evaluate them.
        /// </summary>
        public void ASSERT(object a_msg, IEnumerable<object> a_params = null, bool? a_condition = null, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            if (m_logSrc != null) m_logSrc.ASSERT_SRC(m_source, a_msg, a_params, a_condition, a_memberName, a_filePath, a_lineNumber);
            else m_log.ASSERT(a_msg, a_params, a_condition, a_memberName, a_filePath, a_lineNumber);
        }

        /// <summary>
        /// Activities start on the wrapped log directly, so the source text does not apply to them.
        /// </summary>
        public IATActivityTracer StartTraceActivity(string a_activityName, Guid? a_guid = null)
        {
            return m_log.StartTraceActivity(a_activityName, a_guid);
        }

        public IATActivityTracer UseTraceActivity(Guid a_guid)
        {
            return m_log.UseTraceActivity(a_guid);
        }
    }
}
