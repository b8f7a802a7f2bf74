/*
 * Base for the stream loggers: every IATLog logging call is reduced to one of two abstract Writeln
 * overloads. One overload takes a ready message and the other takes a function that builds it. The
 * caller's level is forwarded unchanged, while params, caller member, file and line are ignored
 * here. These methods do no filtering. IsLogEnabled compares a level with the one fixed at
 * construction, and GetLogMessage turns a level into an ERR, WARN or INFO label for subclasses to
 * print.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Log.TraceListenerExtensions;

namespace CALBEREL.Office365.CalendarSync.Logging
{
    public abstract class O365LoggerBase : IATLog
    {
        #region define local vars and methods
        /// <summary>
        /// Labels returned by GetLogMessage.
        /// </summary>
        public const string ErrMessage = "ERR";
        public const string WarnMessage = "WARN";
        public const string InfoMessage = "INFO";

        /// <summary>
        /// Level of the loggers created without one: everything up to trace messages is written.
        /// </summary>
        public const ATLogLevel DefaultLogLevel = ATLogLevel.DebugHigh;

        /// <summary>
        /// Set by the constructor. It is protected and not readonly, so subclasses can read or
        /// change it.
        /// </summary>
        protected ATLogLevel m_logLevel;

        protected abstract void Writeln(ATLogLevel a_level, object a_msg);
        protected abstract void Writeln(ATLogLevel a_level, Func<object> a_msgFunc);
        #endregion

        #region Construct- distruction
        protected O365LoggerBase(ATLogLevel a_level)
        {
            m_logLevel = a_level;
        }
        #endregion

        public ATLogLevel LogLevel
        {
            get
            {
                return m_logLevel;
            }
        }

        #region IATLogging
        public void ASSERT(object a_msg, IEnumerable<object> a_params = null, bool? a_condition = default(bool?), [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            // The condition is not checked: the message is always written, at DebugHigh.
            Writeln(ATLogLevel.DebugHigh,a_msg);
        }

        public void ERROR(object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Error, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            Writeln(a_level, a_msg);
        }

        public void ERROR(Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Error, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            // The function is passed on unevaluated; whether and when it runs is up to the
            // subclass's Writeln.
            Writeln(a_level, a_msgFunc);
        }

        public void INFO(object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Information, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            Writeln(a_level, a_msg);
        }

        public void INFO(Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Information, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            Writeln(a_level, a_msgFunc);
        }

        /// <summary>
        /// don't log if level too high
        /// </summary>
        /// <param name="a_logLevel"></param>
        /// <returns></returns>
        public bool IsLogEnabled(ATLogLevel a_logLevel)
        {
            // don't log if level too high
            var level = (int)m_logLevel;
            // Levels compare by their int values. With a configured value of 3, levels 0 to 3 are
            // enabled and 4 is not.
            if ((int)a_logLevel <= level)
            {
                return true;
            }

            return false;
        }

        public IATActivityTracer StartTraceActivity(string a_activityName, Guid? a_guid = default(Guid?))
        {
            // No activity tracing here: both trace activity methods return null, so callers get no
            // tracer.
            return null;
        }

        /// <summary>
        /// The event type is dropped; only the level reaches Writeln.
        /// </summary>
        public void TRACE(object a_msg, IEnumerable<object> a_params = null, ATLogEventType a_type = ATLogEventType.Information, ATLogLevel a_level = ATLogLevel.DebugHigh, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            Writeln(a_level, a_msg);
        }

        public void TRACE(Func<object> a_msgFunc, ATLogEventType a_type = ATLogEventType.Information, ATLogLevel a_level = ATLogLevel.DebugHigh, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            Writeln(a_level, a_msgFunc);
        }

        public IATActivityTracer UseTraceActivity(Guid a_guid)
        {
            return null;
        }

        public void WARNING(object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Warning, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            Writeln(a_level, a_msg);
        }

        public void WARNING(Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Warning, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            Writeln(a_level, a_msgFunc);
        }
        #endregion

        #region static helpers
        protected static string GetLogMessage(ATLogLevel a_logLevel)
        {
            // Thresholds are checked from the lowest value up, so a level at or below Error's
            // value is ERR even when it is also below Warning's. For example, with Error as 1 and
            // Warning as 2, value 2 gives WARN and 5 gives INFO.
            var iLevel = (int)a_logLevel;
            if (iLevel <= (int)ATLogLevel.Error)
            {
                return ErrMessage;
            }

            if (iLevel <= (int)ATLogLevel.Warning)
            {
                return WarnMessage;
            }

            return InfoMessage;
        }
        #endregion
    }
}
