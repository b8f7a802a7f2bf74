/*
 * Extends IATLog with a restated copy of most IATLogging members, without inheriting IATLogging.
 * It widens each with Exception overloads and, for the LOG_ methods, with ATLogEventType and
 * ATFormatString overloads. It leaves out SetLogLevel, GetLogLevel and the level-taking WriteLine.
 * LOG_ALERT, LOG_ERROR, LOG_WARNING and LOG_INFO have six overloads each, none taking a bare
 * string message without an event type. LOG_DEBUG and LOG_DEBUGHIGH have eight each, adding that
 * form.
 */
using System;
using System.Runtime.CompilerServices;

using CALBEREL.Atlas.Log.TraceListenerExtensions;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// More advanced log interface.
    /// </summary>
    public interface IATLoggingEx : IATLog
    {
        // retain from IATLogging
        bool IsDebugEnabled { get; }
        /// <summary>
        /// Same signature as IATLog.IsLogEnabled, so this declaration hides it. A class with one
        /// public IsLogEnabled satisfies both, but an explicit implementation has to cover each
        /// interface.
        /// </summary>
        bool IsLogEnabled(ATLogLevel a_logLevel);
        bool IsActive(ATLogLevel a_logLevel);
        /// <summary>
        /// Unlike IATLogging, the source parameters here are named a_source, which matters to
        /// callers using named arguments.
        /// </summary>
        void Fail(string a_source, string a_msg);
        /// <summary>
        /// The Exception overloads of Fail, Assert, WriteLine and WriteLineIf take the exception
        /// itself instead of a formatted string.
        /// </summary>
        void Fail(string a_source, Exception a_msg);
        void Fail(string a_source, string a_msg, params object[] a_msgArgs);
        void Assert(bool a_switch, string a_source);
        void Assert(bool a_switch, string a_source, string a_msg);
        void Assert(bool a_switch, string a_source, Exception a_msg);
        void Assert(bool a_switch, string a_source, string a_msg, params object[] a_msgArgs);
        void WriteLine(string a_source, string a_msg);
        void WriteLine(string a_source, Exception a_msg);
        void WriteLine(string a_source, string a_msg, params object[] a_msgArgs);
        void WriteLineIf(bool a_condition, string a_source, string a_msg);
        void WriteLineIf(bool a_condition, string a_source, Exception a_msg);
        void WriteLineIf(bool a_condition, string a_source, string a_msg, params object[] a_msgArgs);

        /// <summary>
        /// Without an event type, a LOG_ALERT message has to be an ATFormatString or an Exception,
        /// as no overload takes a source and a plain string alone.
        /// </summary>
        void LOG_ALERT(ATLogEventType a_type, string a_source, string a_msg, params object[] a_msgArgs);
        void LOG_ALERT(ATLogEventType a_type, string a_source, string a_msg);
        void LOG_ALERT(string a_source, ATFormatString a_msg);
        void LOG_ALERT(ATLogEventType a_type, string a_source, ATFormatString a_msg);
        void LOG_ALERT(string a_source, Exception a_msg);
        void LOG_ALERT(ATLogEventType a_type, string a_source, Exception a_msg);

        /// <summary>
        /// Same six overloads as LOG_ALERT.
        /// </summary>
        void LOG_ERROR(ATLogEventType a_type, string a_source, string a_msg, params object[] a_msgArgs);
        void LOG_ERROR(ATLogEventType a_type, string a_source, string a_msg);
        void LOG_ERROR(string a_source, ATFormatString a_msg);
        void LOG_ERROR(ATLogEventType a_type, string a_source, ATFormatString a_msg);
        void LOG_ERROR(string a_source, Exception a_msg);
        void LOG_ERROR(ATLogEventType a_type, string a_source, Exception a_msg);

        void LOG_WARNING(ATLogEventType a_type, string a_source, string a_msg, params object[] a_msgArgs);
        void LOG_WARNING(ATLogEventType a_type, string a_source, string a_msg);
        void LOG_WARNING(string a_source, ATFormatString a_msg);
        void LOG_WARNING(ATLogEventType a_type, string a_source, ATFormatString a_msg);
        void LOG_WARNING(string a_source, Exception a_msg);
        void LOG_WARNING(ATLogEventType a_type, string a_source, Exception a_msg);

        void LOG_INFO(ATLogEventType a_type, string a_source, string a_msg, params object[] a_msgArgs);
        void LOG_INFO(ATLogEventType a_type, string a_source, string a_msg);
        void LOG_INFO(string a_source, ATFormatString a_msg);
        void LOG_INFO(ATLogEventType a_type, string a_source, ATFormatString a_msg);
        void LOG_INFO(string a_source, Exception a_msg);
        void LOG_INFO(ATLogEventType a_type, string a_source, Exception a_msg);

        /// <summary>
        /// These two forms without an event type match the IATLogging signatures, so calls written
        /// against that interface compile here too.
        /// </summary>
        void LOG_DEBUG(string a_source, string a_msg, params object[] a_msgArgs);
        void LOG_DEBUG(string a_source, string a_msg);
        void LOG_DEBUG(ATLogEventType a_type, string a_source, string a_msg, params object[] a_msgArgs);
        void LOG_DEBUG(ATLogEventType a_type, string a_source, string a_msg);
        void LOG_DEBUG(string a_source, ATFormatString a_msg);
        void LOG_DEBUG(ATLogEventType a_type, string a_source, ATFormatString a_msg);
        void LOG_DEBUG(string a_source, Exception a_msg);
        void LOG_DEBUG(ATLogEventType a_type, string a_source, Exception a_msg);

        /// <summary>
        /// Same eight overloads as LOG_DEBUG, for DebugHigh.
        /// </summary>
        void LOG_DEBUGHIGH(string a_source, string a_msg, params object[] a_msgArgs);
        void LOG_DEBUGHIGH(string a_source, string a_msg);
        void LOG_DEBUGHIGH(ATLogEventType a_type, string a_source, string a_msg, params object[] a_msgArgs);
        void LOG_DEBUGHIGH(ATLogEventType a_type, string a_source, string a_msg);
        void LOG_DEBUGHIGH(string a_source, ATFormatString a_msg);
        void LOG_DEBUGHIGH(ATLogEventType a_type, string a_source, ATFormatString a_msg);
        void LOG_DEBUGHIGH(string a_source, Exception a_msg);
        void LOG_DEBUGHIGH(ATLogEventType a_type, string a_source, Exception a_msg);
    }
}
