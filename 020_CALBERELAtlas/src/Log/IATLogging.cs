/*
 * Declares the client logger: querying, setting and reading the log level, Fail, Assert and
 * WriteLine calls keyed by a log source, and the LOG_ level methods. LOG_INFO, LOG_ERROR,
 * LOG_WARNING and LOG_ALERT take a parameter named a_msgResId, while LOG_DEBUG and LOG_DEBUGHIGH
 * take a_msg.
 */
using System.Runtime.CompilerServices;

using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log.TraceListenerExtensions;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// Interface to clients logger
    /// </summary>
    public interface IATLogging
    {
        bool IsDebugEnabled { get; }

        bool IsLogEnabled(ATLogLevel a_logLevel);

        bool IsActive(ATLogLevel a_logLevel);

        /// <summary>
        /// Pairs with GetLogLevel. ATLogLevel runs from Off = 0 to DebugHigh = 9, with a gap
        /// between Information = 4 and Debug = 8.
        /// </summary>
        void SetLogLevel(ATLogLevel a_logLevel);

        ATLogLevel GetLogLevel();

        void Fail(string a_logSource, string a_msg);

        void Fail(string a_logSource, string a_msg, params object[] a_msgArgs);
        
        void Assert(bool a_switch, string a_logSource);
        
        void Assert(bool a_switch, string a_logSource, string a_msg);

        void Assert(bool a_switch, string a_logSource, string a_msg, params object[] a_msgArgs);

        void WriteLine(string a_logSource, string a_msg);

        /// <summary>
        /// A call with only source and message binds to the overload above, since C# prefers a
        /// method in its normal form over an expanded params form.
        /// </summary>
        void WriteLine(string a_logSource, string a_msg, params object[] a_msgArgs);

        void WriteLine(ATLogLevel a_logLevel, string a_logSource, string a_msg);

        /// <summary>
        /// Like the pair above but with an explicit level, which the source-only overloads lack.
        /// </summary>
        void WriteLine(ATLogLevel a_logLevel, string a_logSource, string a_msg, params object[] a_msgArgs);

        void WriteLineIf(bool a_condition, string a_logSource, string a_msg);

        void WriteLineIf(bool a_condition, string a_logSource, string a_msg, params object[] a_msgArgs);

        void LOG_INFO(string a_source, string a_msgResId, params object[] a_msgArgs);

        void LOG_INFO(string a_source, string a_msgResId);

        void LOG_ERROR(string a_source, string a_msgResId, params object[] a_msgArgs);

        void LOG_ERROR(string a_source, string a_msgResId);

        void LOG_WARNING(string a_source, string a_msgResId, params object[] a_msgArgs);

        void LOG_WARNING(string a_source, string a_msgResId);

        void LOG_ALERT(string a_source, string a_msgResId, params object[] a_msgArgs);

        void LOG_ALERT(string a_source, string a_msgResId);

        void LOG_DEBUG(string a_source, string a_msg, params object[] a_msgArgs);

        void LOG_DEBUG(string a_source, string a_msg);

        void LOG_DEBUGHIGH(string a_source, string a_msg, params object[] a_msgArgs);

        void LOG_DEBUGHIGH(string a_source, string a_msg);
    }
}
