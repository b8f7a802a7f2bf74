/*
 * Writes log entries as single text lines to a TextWriter, dropping any entry whose level is
 * outside the configured limit. Every ASSERT, ERROR, INFO, TRACE and WARNING overload passes its
 * level and message to the instance Writeln. That method checks IsLogEnabled, maps the level to an
 * ERR, WARN or INFO tag through GetLogMessage, and hands both to a static Writeln that formats the
 * line. Parameters, event type and caller information are accepted to match the IATLog signature
 * but are not written. Subclasses reach the writer through OutStream, which they may replace or
 * clear, and may override Flush.
 */
using CALBEREL.Atlas.Log;
using System;
using System.Collections.Generic;
using System.IO;

namespace CALBEREL.Atlas.EWS.Logging
{
//===================================================================
/** <summary>Simple logger based on the TextWriter interface.</summary>
 */
public class
EWSStreamLogger
: IATLog
{
    // Loggin 'level' - tag

    public const string ErrMessage = "ERR";

    public const string WarnMessage = "WARN";

    public const string InfoMessage = "INFO";



    // Instance members

    private TextWriter
    m_outStream;

    /// <summary>
    /// Upper bound compared numerically in IsLogEnabled; fixed at construction, since only a getter
    /// is exposed.
    /// </summary>
    private ATLogLevel
    m_logLevel;


    // Constructors
    //---------------------------------------------------------------
    /** <summary>Constructor.</summary>
     */
    public
    EWSStreamLogger(TextWriter a_outStream, ATLogLevel a_level)
    {
        // The writer is stored as given, including null; a null writer makes every log call return
        // without output.
        m_outStream = a_outStream;
        m_logLevel = a_level;
    }

    /** <summary>Constructor, default to ALL level.</summary>
     */
    public
    EWSStreamLogger(TextWriter a_outStream)
    : this(a_outStream, ATLogLevel.DebugHigh)
    {
        // Use default log-level
    }


    // Delegates
    //---------------------------------------------------------------
    /** <summary>Get current log level.</summary>
     *  <returns>Return LogLevel.</returns>
     */
    public ATLogLevel
    LogLevel
    {
        get
        {
            return m_logLevel;
        }
    }

    // Operations
    //---------------------------------------------------------------
    /** <summary>Log assertion.</summary>
     *  <remarks>This is the most import test assertion.</remarks>
     */
    public void
    ASSERT(object a_msg,
          IEnumerable<object> a_params = null,
          bool? a_condition = null,
       [System.Runtime.CompilerServices.CallerMemberName] string a_memberName = "",
       [System.Runtime.CompilerServices.CallerFilePath] string a_filePath = "",
       [System.Runtime.CompilerServices.CallerLineNumber] int a_lineNumber = 0)
    {
        // Always written at DebugHigh, so the text appears only when the configured level admits
        // DebugHigh; a_condition and a_params do not affect what is written.
        Writeln(ATLogLevel.DebugHigh, a_msg);
    }

    /** <summary>Write line to output.</summary>
     */
    public void
    ERROR(object a_msg,
        IEnumerable<object> a_params = null,
        ATLogLevel a_level = ATLogLevel.Error,
       [System.Runtime.CompilerServices.CallerMemberName] string a_memberName = "",
       [System.Runtime.CompilerServices.CallerFilePath] string a_filePath = "",
       [System.Runtime.CompilerServices.CallerLineNumber] int a_lineNumber = 0)
    {
        Writeln(a_level, a_msg);
    }

    /** <summary>Write line on error.</summary>
     */
    public void
    ERROR(Func<object> a_msgFunc,
        ATLogLevel a_level = ATLogLevel.Error,
       [System.Runtime.CompilerServices.CallerMemberName] string a_memberName = "",
       [System.Runtime.CompilerServices.CallerFilePath] string a_filePath = "",
       [System.Runtime.CompilerServices.CallerLineNumber] int a_lineNumber = 0)
    {
        // The function is only invoked after the level check passes, so a costly message is not
        // built when the level is filtered out.
        Writeln(a_level, a_msgFunc);
    }

    /** <summary>Log informatoin.</summary>
     */
    public void
    INFO(object a_msg,
        IEnumerable<object> a_params = null,
        ATLogLevel a_level = ATLogLevel.Information,
       [System.Runtime.CompilerServices.CallerMemberName] string a_memberName = "",
       [System.Runtime.CompilerServices.CallerFilePath] string a_filePath = "",
       [System.Runtime.CompilerServices.CallerLineNumber] int a_lineNumber = 0)
    {
        Writeln(a_level, a_msg);
    }

    /** <summary>Log informatoin.</summary>
     */
    public void
    INFO(Func<object> a_msgFunc,
        ATLogLevel a_level = ATLogLevel.Information,
       [System.Runtime.CompilerServices.CallerMemberName] string a_memberName = "",
       [System.Runtime.CompilerServices.CallerFilePath] string a_filePath = "",
       [System.Runtime.CompilerServices.CallerLineNumber] int a_lineNumber = 0)
    {
        Writeln(a_level, a_msgFunc);
    }

    /** <summary>Test if logging for a given LevelLevel is active.</summary>
     *  <returns>Return true if enabled.</returns>
     */
    public bool
    IsLogEnabled(ATLogLevel a_logLevel)
    {
        // Compares raw enum values: a level is enabled when its numeric value is at or below the
        // configured one. With the default DebugHigh, DebugHigh itself, used by ASSERT and TRACE,
        // passes.
        int max = (int)m_logLevel;
        if ((int)a_logLevel <= max)
        {
            return true;
        }
        return false;
    }

    /** <summary>Temporarly start a new activity.</summary>
     */
    public Log.TraceListenerExtensions.IATActivityTracer
    StartTraceActivity(string a_activityName, Guid? a_guid = null)
    {
        // No activity tracking exists here; callers receive null and must handle it.
        return null;
    }

    /** <summary>Trace Routine called.</summary>
     */
    public void
    TRACE(object a_msg,
        IEnumerable<object> a_params = null,
        ATLogEventType a_type = ATLogEventType.Auto,
        ATLogLevel a_level = ATLogLevel.DebugHigh,
       [System.Runtime.CompilerServices.CallerMemberName] string a_memberName = "",
       [System.Runtime.CompilerServices.CallerFilePath] string a_filePath = "",
       [System.Runtime.CompilerServices.CallerLineNumber] int a_lineNumber = 0)
    {
        Writeln(a_level, a_msg);
    }

    /** <summary>Trace Routine called.</summary>
     */
    public void
    TRACE(Func<object> a_msgFunc,
        ATLogEventType a_type = ATLogEventType.Auto,
        ATLogLevel a_level = ATLogLevel.DebugHigh,
       [System.Runtime.CompilerServices.CallerMemberName] string a_memberName = "",
       [System.Runtime.CompilerServices.CallerFilePath] string a_filePath = "",
       [System.Runtime.CompilerServices.CallerLineNumber] int a_lineNumber = 0)
    {
        Writeln(a_level, a_msgFunc);
    }

    /** <summary>Consume a given activity.</summary>
     *  <returns>Return an activity tracer.</returns>
     */
    public Log.TraceListenerExtensions.IATActivityTracer
    UseTraceActivity(Guid a_guid)
    {
        return null;
    }

    /** <summary>Warning.</summary>
     */
    public void
    WARNING(object a_msg,
          IEnumerable<object> a_params = null,
          ATLogLevel a_level = ATLogLevel.Warning,
       [System.Runtime.CompilerServices.CallerMemberName] string a_memberName = "",
       [System.Runtime.CompilerServices.CallerFilePath] string a_filePath = "",
       [System.Runtime.CompilerServices.CallerLineNumber] int a_lineNumber = 0)
    {
        Writeln(a_level, a_msg);
    }

    /** <summary>Warning.</summary>
     */
    public void
    WARNING(Func<object> a_msgFunc,
          ATLogLevel a_level = ATLogLevel.Warning,
       [System.Runtime.CompilerServices.CallerMemberName] string a_memberName = "",
       [System.Runtime.CompilerServices.CallerFilePath] string a_filePath = "",
       [System.Runtime.CompilerServices.CallerLineNumber] int a_lineNumber = 0)
    {
        Writeln(a_level, a_msgFunc);
    }

    // Helpers
    //---------------------------------------------------------------
    /** <summary>Write line.</summary>
     */
    protected void
    Writeln(ATLogLevel a_level, object a_msg)
    {
        if (!IsLogEnabled(a_level))
        {
            return;
        }

        // Reads the writer through OutStream on each call, so a writer swapped or cleared by a
        // subclass takes effect for the next line.
        Writeln(OutStream, GetLogMessage(a_level), a_msg);
    }

    /** <summary>Write line.</summary>
     */
    protected void
    Writeln(ATLogLevel a_level, Func<object> a_msgFunc)
    {
        if (!IsLogEnabled(a_level))
        {
            return;
        }

        Writeln(OutStream, GetLogMessage(a_level), a_msgFunc);
    }

    /** <summary>Write line.</summary>
     */
    protected static void
    Writeln(TextWriter outStream, string sLevel, Func<object> a_msgFunc)
    {
        // An empty tag drops the entry; GetLogMessage returns one of the three non-empty constants
        // in every branch, so this only filters direct calls from subclasses.
        if (string.IsNullOrEmpty(sLevel))
        {
            return;
        }
        if (null == outStream)
        {
            return;
        }

        if (null == a_msgFunc)
        {
            // A missing function still yields a line, so the entry is not lost without trace.
            outStream.WriteLine(sLevel + ": no msg func provided.");
            return;
        }

        string msg;
        try
        {
            // A throwing function and a null result both produce an empty message, giving a line
            // such as "ERR: .".
            object obj = a_msgFunc();
            if (null != obj)
            {
                msg = obj.ToString();
            }
            else
            {
                msg = "";
            }
        }
        catch
        {
            msg = "";
        }
        // Unlike the object overload, this form appends a trailing period: a function returning
        // "disk low" at Error level writes "ERR: disk low.".
        outStream.WriteLine(sLevel + ": " + msg + ".");
    }

    /** <summary>Write line.</summary>
     */
    protected static void
    Writeln(TextWriter outStream, string sLevel, object a_msg)
    {
        if (string.IsNullOrEmpty(sLevel))
        {
            return;
        }
        if (null == outStream)
        {
            return;
        }

        if (null == a_msg)
        {
            outStream.WriteLine(sLevel + ": no msg provided.");
            return;
        }

        // The message is formatted through its ToString; at Error level the object "disk low"
        // becomes "ERR: disk low", with no trailing period.
        outStream.WriteLine(string.Format("{0}: {1}", sLevel, a_msg));
    }

    /** <summary>Get string representation of the log level.</summary>
     *  <returns>Return a string representation.</returns>
     */
    protected static string
    GetLogMessage(ATLogLevel a_logLevel)
    {
        int logLevel = (int)a_logLevel;
        int errorLevel = (int)ATLogLevel.Error;
        // Tags are chosen by numeric value: a level at or below Error's value gets ERR, otherwise
        // one at or below Warning's value gets WARN, and anything else gets INFO. Error itself
        // therefore maps to ERR.
        if (logLevel <= errorLevel)
        {
            return ErrMessage;
        }

        int warnLevel = (int)ATLogLevel.Warning;
        if (logLevel <= warnLevel)
        {
            return WarnMessage;
        }

        return InfoMessage;
    }


    /** <summary>Flush unwritten buffered content.</summary>
     *  <returns>Return true on success.</returns>
     */
    protected virtual bool
    Flush(TextWriter a_writer)
    {
        // The base class does no extra work and reports success; subclasses may override it.
        // Writeln does not call it, so flushing happens only where some caller invokes it.
        return true;
    }

    /** <summary>Helper to get &amp; set the output stream.</summary>
     *  <returns>The output stream.</returns>
     */
    public TextWriter
    OutStream
    {
        get
        {
            return m_outStream;
        }
        // Protected so only subclasses can swap the writer, for example setting it to null when
        // closing, after which further log calls write nothing.
        protected set
        {
            m_outStream = value;
        }
    }
}
}   // namespace CALBEREL.Atlas.EWS.Logging
