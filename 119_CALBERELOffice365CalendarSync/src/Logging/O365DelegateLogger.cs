/*
 * Fans each log call out to a list of other loggers, so one IATLog can stand for several sinks.
 * Add builds the list on first use and Clear drops it. Every ERROR, WARNING, INFO, TRACE and
 * ASSERT call goes through ForEach, which walks the list under the same lock and calls each logger
 * in turn. The level check and the trace activity methods do not use the list: they go to the
 * ATLogVerifier.Instance returned by the Logger property.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Log.TraceListenerExtensions;
using CALBEREL.XPGraphAPILibrary.Tasks;

namespace CALBEREL.Office365.CalendarSync.Logging
{
    /// <summary>
    /// warps one or more logger
    /// if a logger object will become disposed it will not removed from logger list automatically
    /// </summary>
    public class O365DelegateLogger : IATLog
    {
        /// <summary>
        /// Only IsLogEnabled, StartTraceActivity and UseTraceActivity read this. The lambdas below
        /// name their parameter Logger too, which hides this property inside them.
        /// </summary>
        protected IATLog Logger
        {
            get
            {
                return ATLogVerifier.Instance;
            }
        }

        /// <summary>
        /// Guards _loggers for Add, Clear, Count and the loop in ForEach. It is protected so
        /// subclasses can take the same lock.
        /// </summary>
        protected readonly object _lock = new object();
        /// <summary>
        /// Null until the first successful Add and again after Clear. It may hold the same logger
        /// more than once, and that logger then gets every message once per entry.
        /// </summary>
        List<IATLog> _loggers;

        public O365DelegateLogger()
        {
        }

        public void Clear()
        {
            lock(_lock)
            {
                // Dropping the list rather than emptying it sends Count back to 0, and the next
                // Add starts a fresh list.
                _loggers = null;
            }
        }

        public int Count
        {
            get
            {
                lock(_lock)
                {
                    if(_loggers==null)
                    {
                        return 0;
                    }

                    return _loggers.Count;
                }
            }
        }

        public bool Add(IATLog log)
        {
            // A null logger is refused with false and never enters the list.
            if (log == null)
            {
                return false;
            }

            lock (_lock)
            {
                if (_loggers == null)
                {
                    _loggers = new List<IATLog>();
                }
                _loggers.Add(log);
            }

            return true;
        }

        /// <summary>
        /// Calls fnCallLogger once per stored logger, in the order they were added. The lock is
        /// held for the whole round, so Add, Clear or Count on another thread wait until every
        /// logger has been called.
        /// </summary>
        protected void ForEach(Action<IATLog> fnCallLogger)
        {
            // Returns before taking the lock when nothing has been added or the list was cleared.
            if (_loggers == null)
            {
                return;
            }

            if (_loggers.Count < 1)
            {
                return;
            }

            lock (_lock)
            {
                foreach (var Logger in _loggers)
                {
                    // Each call has its own try, so a logger that throws is skipped and the rest
                    // still get the message. The exception is dropped, not logged.
                    try
                    {
                        if (Logger == null)
                        {
                            // please: don't interrupt processing
                            continue;
                        }

                        fnCallLogger(Logger);
                    }
                    catch
                    {
                        // please: don't interrupt processing
                    }
                }
            }
        }

        #region IATLogging
        public void ASSERT(object a_msg, IEnumerable<object> a_params = null, bool? a_condition = null, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "",
            [CallerLineNumber] int a_lineNumber = 0)
        {
            // The caller member, file and line captured here are passed on explicitly, so each
            // stored logger sees the original call site rather than this class.
            ForEach((Logger) =>
                Logger.ASSERT(a_msg, a_params, a_condition, a_memberName, a_filePath, a_lineNumber));
        }

        public void ERROR(object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Error, [CallerMemberName] string a_memberName = "",
            [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            ForEach((Logger) =>
                Logger.ERROR(a_msg, a_params, a_level, a_memberName, a_filePath, a_lineNumber));
        }

        public void ERROR(Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Error, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "",
            [CallerLineNumber] int a_lineNumber = 0)
        {
            ForEach((Logger) =>
                Logger.ERROR(a_msgFunc, a_level, a_memberName, a_filePath, a_lineNumber));
        }

        public void INFO(object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Information, [CallerMemberName] string a_memberName = "",
            [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            ForEach((Logger) =>
                Logger.INFO(a_msg, a_params, a_level, a_memberName, a_filePath, a_lineNumber));
        }

        public void INFO(Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Information, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "",
            [CallerLineNumber] int a_lineNumber = 0)
        {
            ForEach((Logger) =>
                Logger.INFO(a_msgFunc, a_level, a_memberName, a_filePath, a_lineNumber));
        }

        /// <summary>
        /// The answer comes from ATLogVerifier.Instance, not from the wrapped loggers, so it can
        /// differ from what the stored loggers would decide.
        /// </summary>
        public bool IsLogEnabled(ATLogLevel a_logLevel)
        {
            return Logger.IsLogEnabled(a_logLevel);
        }

        /// <summary>
        /// Trace activities likewise come from ATLogVerifier.Instance and are not spread to the
        /// stored loggers.
        /// </summary>
        public IATActivityTracer StartTraceActivity(string a_activityName, Guid? a_guid = null)
        {
            return Logger.StartTraceActivity(a_activityName, a_guid);
        }

        public void TRACE(object a_msg, IEnumerable<object> a_params = null, ATLogEventType a_type = ATLogEventType.Information, ATLogLevel a_level = ATLogLevel.DebugHigh,
            [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            ForEach((Logger) =>
                Logger.TRACE(a_msg, a_params, a_type, a_level, a_memberName, a_filePath, a_lineNumber));
        }

        public void TRACE(Func<object> a_msgFunc, ATLogEventType a_type = ATLogEventType.Information, ATLogLevel a_level = ATLogLevel.DebugHigh,
            [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            ForEach((Logger) =>
                Logger.TRACE(a_msgFunc, a_type, a_level, a_memberName, a_filePath, a_lineNumber));
        }

        public IATActivityTracer UseTraceActivity(Guid a_guid)
        {
            return Logger.UseTraceActivity(a_guid);
        }

        public void WARNING(object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Warning, [CallerMemberName] string a_memberName = "",
            [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            ForEach((Logger) =>
                Logger.WARNING(a_msg, a_params, a_level, a_memberName, a_filePath, a_lineNumber));
        }

        public void WARNING(Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Warning, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "",
            [CallerLineNumber] int a_lineNumber = 0)
        {
            ForEach((Logger) =>
                Logger.WARNING(a_msgFunc, a_level, a_memberName, a_filePath, a_lineNumber));
        }
        #endregion
    }
}
