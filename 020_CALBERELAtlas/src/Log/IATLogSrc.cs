/*
 * Mirrors the ERROR, WARNING, INFO, TRACE and ASSERT methods of IATLog, with a leading delegate
 * that yields the log source, so an implementation can build the source only when it writes an
 * entry. Every method but ASSERT_SRC comes in two overloads. One takes the message object with
 * optional extra params, and the other takes a message delegate without params. The compiler fills
 * in the last three parameters at the call site.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// Log interface whose methods take a delegate providing the log source
    /// </summary>
    public interface IATLogSrc
    {
        #region Log method delegates
        /// <summary>
        /// Passing a string message picks this overload, while passing a lambda such as () =&gt;
        /// text picks the next one, since a lambda converts to Func&lt;object&gt; but not to
        /// object.
        /// </summary>
        void ERROR_SRC(Func<object> a_sourceFunc, object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Error,
                    [CallerMemberName] string a_memberName = "",
                    [CallerFilePath] string a_filePath = "",
                    [CallerLineNumber] int a_lineNumber = 0);
        /// <summary>
        /// No a_params here, so any extra detail has to be part of the delegate's result.
        /// </summary>
        void ERROR_SRC(Func<object> a_sourceFunc, Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Error,
                    [CallerMemberName] string a_memberName = "",
                    [CallerFilePath] string a_filePath = "",
                    [CallerLineNumber] int a_lineNumber = 0);
        void WARNING_SRC(Func<object> a_sourceFunc, object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Warning,
                    [CallerMemberName] string a_memberName = "",
                    [CallerFilePath] string a_filePath = "",
                    [CallerLineNumber] int a_lineNumber = 0);
        void WARNING_SRC(Func<object> a_sourceFunc, Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Warning,
                    [CallerMemberName] string a_memberName = "",
                    [CallerFilePath] string a_filePath = "",
                    [CallerLineNumber] int a_lineNumber = 0);
        void INFO_SRC(Func<object> a_sourceFunc, object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Information,
                    [CallerMemberName] string a_memberName = "",
                    [CallerFilePath] string a_filePath = "",
                    [CallerLineNumber] int a_lineNumber = 0);
        void INFO_SRC(Func<object> a_sourceFunc, Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Information,
                    [CallerMemberName] string a_memberName = "",
                    [CallerFilePath] string a_filePath = "",
                    [CallerLineNumber] int a_lineNumber = 0);
        /// <summary>
        /// Defaults to ATLogEventType.Auto and ATLogLevel.Debug, value 8, one below DebugHigh.
        /// </summary>
        void TRACE_SRC(Func<object> a_sourceFunc, object a_msg, IEnumerable<object> a_params = null, ATLogEventType a_type = ATLogEventType.Auto, ATLogLevel a_level = ATLogLevel.Debug,
                    [CallerMemberName] string a_memberName = "",
                    [CallerFilePath] string a_filePath = "",
                    [CallerLineNumber] int a_lineNumber = 0);
        void TRACE_SRC(Func<object> a_sourceFunc, Func<object> a_msgFunc, ATLogEventType a_type = ATLogEventType.Auto, ATLogLevel a_level = ATLogLevel.Debug,
                    [CallerMemberName] string a_memberName = "",
                    [CallerFilePath] string a_filePath = "",
                    [CallerLineNumber] int a_lineNumber = 0);
        /// <summary>
        /// Has no level parameter and no delegate overload, and a_condition stays null when the
        /// caller omits it.
        /// </summary>
        void ASSERT_SRC(Func<object> a_sourceFunc, object a_msg, IEnumerable<object> a_params = null, bool? a_condition = null,
                    [CallerMemberName] string a_memberName = "",
                    [CallerFilePath] string a_filePath = "",
                    [CallerLineNumber] int a_lineNumber = 0);
        #endregion
    }
}
