/*
 * Fans each logging call out to a list of attached IATLog instances, while level checks and
 * activity tracing go to the shared ATLogVerifier.Instance instead. Add creates the list on first
 * use and appends to it under _lock. ForEach takes the same lock and runs a supplied action on
 * each non-null entry, so the ASSERT, ERROR, INFO, TRACE and WARNING overloads pass their
 * arguments, including caller member, file and line, unchanged to every sub logger. Clear drops
 * the whole list, after which Count reports zero and logging calls do nothing until Add is called
 * again.
 */
using CALBEREL.Atlas.Log;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace CALBEREL.Atlas.EWS.Logging
{
//===================================================================
/** <summary>Generic delegator for the simple logger.</summary>
 *
 *  <remarks>Delegated for internal purposes.
 *           Thread save if finished bein configured.</remarks>
 */
public class 
EWSDelegateLogger
: IATLog
{
    // Members

    protected readonly object
    _lock = new object(); /* Get thread save */

    /** <summary>List of additional loggers.</summary>
     */
    private List<IATLog>
    _loggers;

    /** <summary>Get the shared ATLogger instance.</summary>
     *  <returns>The verifier's logger instance.</returns>
     */
    protected IATLog
    Logger
    {
        get
        {
            // Resolved on every read, so IsLogEnabled, StartTraceActivity and UseTraceActivity
            // depend on the shared verifier instance, not on the attached sub loggers.
            return ATLogVerifier.Instance;
        }
    }


    // Operations
    //---------------------------------------------------------------
    /** <summary>Clear list.</summary>
     *  <remarks>Avoid overflow while running :-/.</remarks>
     *  <remarks>Danger: Use as soon my instance is no longer accessed.</remarks>
     */
    public void
    Clear()
    {
        lock (_lock)
        {
            // Setting the list to null rather than emptying it means the next Add builds a fresh
            // list; loggers already attached are released here, not closed or disposed.
            _loggers = null;
        }
    }

    /** <summary>Number of loggers attached.</summary>
     *  <returns>Return number or zero on failre.</returns>
     */
    public int
    Count
    {
        get
        {
            lock (_lock)
            {
                // A null list is the state both before the first Add and after Clear, so both
                // report zero.
                if (null == _loggers)
                {
                    return 0;
                }
                return _loggers.Count;
            }
        }
    }

    /** <summary>Add a new sub logger.</summary>
     */
    public bool
    Add(IATLog log)
    {
        // Null loggers are rejected with false and never stored, so the list holds only non-null
        // entries added through this method.
        if (null == log)
        {
            return false;
        }

        lock (_lock)
        {
            // The list is created inside the lock, so two concurrent first calls cannot each
            // create their own list and lose one logger.
            if (null == _loggers)
            {
                _loggers = new List<IATLog>();
            }
            // Duplicates are not checked: adding the same logger twice makes it receive every
            // message twice.
            _loggers.Add(log);
        }

        return true;
    }

    /** <summary>Enumerator.</summary>
     */
    protected void
    ForEach(Action<IATLog> fnCallLogger)
    {
        // With no list or an empty list the action is never invoked, so logging through an
        // instance with no attached loggers does nothing.
        if (null == _loggers)
        {
            return;
        }
        if (_loggers.Count < 1)
        {
            return;
        }

        // The lock is held for the whole loop, so Add and Clear wait until every sub logger has
        // been called.
        lock (_lock)
        {
            foreach (IATLog logger in _loggers)
            {
                try
                {
                    if (null != logger)
                    {
                        // An exception from one sub logger is swallowed by the empty catch, so the
                        // remaining loggers still receive the message and the caller sees no
                        // failure.
                        fnCallLogger(logger);
                    }
                }
                catch
                {
                }
            }
        }
    }


    // IATLog
    //---------------------------------------------------------------
    /** <summary>Inform about an assertion.</summary>
     */
    public void
    ASSERT(object a_msg,
          IEnumerable<object> a_params = null,
          bool? a_condition = null,
       [CallerMemberName] string a_memberName = "",
       [CallerFilePath] string a_filePath = "",
       [CallerLineNumber] int a_lineNumber = 0)
    {
        // loop ...
        ForEach(Logger =>
        {
            // Inside these lambdas the parameter named Logger shadows the Logger property, so the
            // call goes to the current sub logger, not to ATLogVerifier.Instance; the caller
            // information captured at this method's call site is forwarded so sub loggers report
            // the original location.
            Logger.ASSERT(a_msg, a_params, a_condition,
                a_memberName, a_filePath, a_lineNumber);
        });
    }

    /** <summary>Log an error &amp; regular abort.</summary>
     */
    public void
    ERROR(object a_msg,
        IEnumerable<object> a_params = null,
        ATLogLevel a_level = ATLogLevel.Error,
       [CallerMemberName] string a_memberName = "",
       [CallerFilePath] string a_filePath = "",
       [CallerLineNumber] int a_lineNumber = 0)
    {
        // loop ...
        ForEach(Logger =>
        {
            Logger.ERROR(a_msg, a_params, a_level,
                a_memberName, a_filePath, a_lineNumber);
        });
    }

    /** <summary>Log an error &amp; regular abort.</summary>
     */
    public void
    ERROR(Func<object> a_msgFunc,
        ATLogLevel a_level = ATLogLevel.Error,
       [CallerMemberName] string a_memberName = "",
       [CallerFilePath] string a_filePath = "",
       [CallerLineNumber] int a_lineNumber = 0)
    {
        // loop ...
        ForEach(Logger =>
        {
            // The message function is passed through unevaluated; each sub logger decides whether
            // to call it, so it may run once per attached logger or not at all.
            Logger.ERROR(a_msgFunc, a_level,
                a_memberName, a_filePath, a_lineNumber);
        });
    }

    /** <summary>Inform about things.</summary>
     */
    public void
    INFO(object a_msg,
        IEnumerable<object> a_params = null,
        ATLogLevel a_level = ATLogLevel.Information,
       [CallerMemberName] string a_memberName = "",
       [CallerFilePath] string a_filePath = "",
       [CallerLineNumber] int a_lineNumber = 0)
    {
        // loop ...
        ForEach(Logger =>
        {
            Logger.INFO(a_msg, a_params, a_level,
                a_memberName, a_filePath, a_lineNumber);
        });
    }

    /** <summary>Inform about things.</summary>
     */
    public void
    INFO(Func<object> a_msgFunc,
        ATLogLevel a_level = ATLogLevel.Information,
       [CallerMemberName] string a_memberName = "",
       [CallerFilePath] string a_filePath = "",
       [CallerLineNumber] int a_lineNumber = 0)
    {
        // loop ...
        ForEach(Logger =>
        {
            Logger.INFO(a_msgFunc, a_level,
                a_memberName, a_filePath, a_lineNumber);
        });
    }

    /** <summary>Test if a log-level is available and reported.</summary>
     *  <returns>Return true if logLevel is within the range.</returns>
     */
    public bool
    IsLogEnabled(ATLogLevel a_logLevel)
    {
        // Answered by the shared verifier logger alone; the attached sub loggers' own levels are
        // not consulted, so a true result does not mean any sub logger will write the message.
        return Logger.IsLogEnabled(a_logLevel);
    }

    /** <summary>Start a new activity scope.</summary>
     *  <returns>Return an older scope, or a new one if GUID is null.</returns>
     */
    public Log.TraceListenerExtensions.IATActivityTracer
    StartTraceActivity(string a_activityName, Guid? a_guid = default)
    {
        // Activity tracing is delegated only to the shared verifier logger, not fanned out to the
        // sub loggers.
        return Logger.StartTraceActivity(a_activityName, a_guid);
    }

    /** <summary>Trace an activty.</summary>
     */
    public void
    TRACE(object a_msg,
        IEnumerable<object> a_params = null,
        ATLogEventType a_type = ATLogEventType.Auto,
        ATLogLevel a_level = ATLogLevel.DebugHigh,
       [CallerMemberName] string a_memberName = "",
       [CallerFilePath] string a_filePath = "",
       [CallerLineNumber] int a_lineNumber = 0)
    {
        // loop ...
        ForEach(Logger =>
        {
            Logger.TRACE(a_msg, a_params, a_type, a_level,
                a_memberName, a_filePath, a_lineNumber);
        });
    }

    /** <summary>Trace an activty.</summary>
     */
    public void
    TRACE(Func<object> a_msgFunc,
        ATLogEventType a_type = ATLogEventType.Auto,
        ATLogLevel a_level = ATLogLevel.DebugHigh,
       [CallerMemberName] string a_memberName = "",
       [CallerFilePath] string a_filePath = "",
       [CallerLineNumber] int a_lineNumber = 0)
    {
        // loop ...
        ForEach(Logger =>
        {
            Logger.TRACE(a_msgFunc, a_type, a_level,
                a_memberName, a_filePath, a_lineNumber);
        });
    }

    /** <summary>Reuse a traced activty.</summary>
     *  <returns>Return activity instance.</returns>
     */
    public Log.TraceListenerExtensions.IATActivityTracer
    UseTraceActivity(Guid a_guid)
    {
        return Logger.UseTraceActivity(a_guid);
    }

    /** <summary>Warning.</summary>
     */
    public void
    WARNING(object a_msg,
          IEnumerable<object> a_params = null,
          ATLogLevel a_level = ATLogLevel.Warning,
       [CallerMemberName] string a_memberName = "",
       [CallerFilePath] string a_filePath = "",
       [CallerLineNumber] int a_lineNumber = 0)
    {
        // loop ...
        ForEach(Logger =>
        {
            Logger.WARNING(a_msg, a_params, a_level,
                a_memberName, a_filePath, a_lineNumber);
        });
    }

    /** <summary>Warning.</summary>
     */
    public void
    WARNING(Func<object> a_msgFunc,
          ATLogLevel a_level = ATLogLevel.Warning,
       [CallerMemberName] string a_memberName = "",
       [CallerFilePath] string a_filePath = "",
       [CallerLineNumber] int a_lineNumber = 0)
    {
        // loop ...
        ForEach(Logger =>
        {
            Logger.WARNING(a_msgFunc, a_level,
                a_memberName, a_filePath, a_lineNumber);
        });
    }
}
}   // namespace CALBEREL.Atlas.EWS.Logging
