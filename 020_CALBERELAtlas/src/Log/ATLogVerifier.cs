/*
 * A do-nothing logger: one shared instance implements all three logging interfaces, reports
 * logging as disabled for every query, and returns from every write, assert and fail method
 * without acting on its arguments. Verify substitutes this instance for a null logger, which is
 * how ATLogFactory.GetLog returns an object even when nothing could be resolved. Only the two
 * activity-tracing methods do work, and they hand off to ATActivityTracer with the enabled flag
 * false.
 */
using CALBEREL.Atlas.Log.TraceListenerExtensions;
using CALBEREL.Atlas.Resource;
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Log {
  public class ATLogVerifier : IATLoggingEx, IATLog, IATLogSrc {
    /// <summary>
    /// The private constructor keeps this static field the only instance.
    /// </summary>
    public static readonly ATLogVerifier Instance = new ATLogVerifier();

    private ATLogVerifier() { }

    /// <summary>
    /// Убеждается, что переданный или статичиский инстанс лога получен.
    /// </summary>
    public static T Verify<T>(T a_logger = null) where T : class {
      // For a null argument the shared instance is cast to T. This works for the implemented
      // interfaces, object or ATLogVerifier itself, so Verify<IATLog>(null) returns Instance. An
      // unrelated T such as string gives null after the cast and throws
      // ArgumentOutOfRangeException. A non-null argument is returned unchanged.
      if (a_logger == null) {
        a_logger = Instance as T;

        if (a_logger == null) {
          throw new ArgumentOutOfRangeException($"VerifyLog: Generic type {typeof(T)} not supported");
        }
      }
      return a_logger;
    }

    /************************ IATLogger ***********************/
    public bool IsDebugEnabled {
      // Always false, so callers that check this before building debug output skip that work.
      get { return false; }
    }

    public bool IsLogEnabled(ATLogLevel a_logLevel) {
      // Every level is reported as disabled, Error included; the tracer methods below pass this
      // result on.
      return false;
    }

    /// <summary>
    /// The fail, assert and write-line overloads ignore all arguments; a false assert condition
    /// raises nothing and format arguments are never applied.
    /// </summary>
    public void Fail(string a_source, string a_msg) { }
    public void Fail(string a_source, Exception a_msg) { }
    public void Fail(string a_source, string a_msg, params object[] a_msgArgs) { }
    public void Assert(bool a_switch, string a_source) { }
    public void Assert(bool a_switch, string a_source, string a_msg) { }
    public void Assert(bool a_switch, string a_source, Exception a_msg) { }
    public void Assert(bool a_switch, string a_source, string a_msg, params object[] a_msgArgs) { }
    public void WriteLine(string a_source, string a_msg) { }
    public void WriteLine(string a_source, Exception a_msg) { }
    public void WriteLine(string a_source, string a_msg, params object[] a_msgArgs) { }
    public void WriteLineIf(bool a_condition, string a_source, string a_msg) { }
    public void WriteLineIf(bool a_condition, string a_source, Exception a_msg) { }
    public void WriteLineIf(bool a_condition, string a_source, string a_msg, params object[] a_msgArgs) { }

    /// <summary>
    /// ALERT level, sorgfaeltig verwenden!
    /// </summary>
    public void LOG_ALERT(ATLogEventType a_type, string a_source, string a_msg, params object[] a_msgArgs) { }
    /// <summary>
    /// Like the other level groups below, these overloads discard event type, source and message,
    /// so ATFormatString values are never formatted.
    /// </summary>
    public void LOG_ALERT(ATLogEventType a_type, string a_source, string a_msg) { }
    public void LOG_ALERT(string a_source, ATFormatString a_msg) { }
    public void LOG_ALERT(ATLogEventType a_type, string a_source, ATFormatString a_msg) { }
    public void LOG_ALERT(string a_source, Exception a_msg) { }
    public void LOG_ALERT(ATLogEventType a_type, string a_source, Exception a_msg) { }

    /// <summary>
    /// ERROR level: Error Fehler-Log.
    /// </summary>
    public void LOG_ERROR(ATLogEventType a_type, string a_source, string a_msg, params object[] a_msgArgs) { }
    public void LOG_ERROR(ATLogEventType a_type, string a_source, string a_msg) { }
    public void LOG_ERROR(string a_source, ATFormatString a_msg) { }
    public void LOG_ERROR(ATLogEventType a_type, string a_source, ATFormatString a_msg) { }
    /// <summary>
    /// The exception overloads at each level neither record nor rethrow the exception passed in.
    /// </summary>
    public void LOG_ERROR(string a_source, Exception a_msg) { }
    public void LOG_ERROR(ATLogEventType a_type, string a_source, Exception a_msg) { }

    /// <summary>
    /// WARNING level: Serious Problem aufgetreten.
    /// </summary>
    public void LOG_WARNING(ATLogEventType a_type, string a_source, string a_msg, params object[] a_msgArgs) { }
    public void LOG_WARNING(ATLogEventType a_type, string a_source, string a_msg) { }
    public void LOG_WARNING(string a_source, ATFormatString a_msg) { }
    public void LOG_WARNING(ATLogEventType a_type, string a_source, ATFormatString a_msg) { }
    public void LOG_WARNING(string a_source, Exception a_msg) { }
    public void LOG_WARNING(ATLogEventType a_type, string a_source, Exception a_msg) { }

    /// <summary>
    /// INFO level: kurze Statusmitteilungen.
    /// </summary>
    public void LOG_INFO(ATLogEventType a_type, string a_source, string a_msg, params object[] a_msgArgs) { }
    public void LOG_INFO(ATLogEventType a_type, string a_source, string a_msg) { }
    public void LOG_INFO(string a_source, ATFormatString a_msg) { }
    public void LOG_INFO(ATLogEventType a_type, string a_source, ATFormatString a_msg) { }
    public void LOG_INFO(string a_source, Exception a_msg) { }
    public void LOG_INFO(ATLogEventType a_type, string a_source, Exception a_msg) { }
    /// <summary>
    /// DEBUG level
    /// </summary>
    public void LOG_DEBUG(string a_source, string a_msg, params object[] a_msgArgs) { }
    public void LOG_DEBUG(string a_source, string a_msg) { }
    public void LOG_DEBUG(ATLogEventType a_type, string a_source, string a_msg, params object[] a_msgArgs) { }
    public void LOG_DEBUG(ATLogEventType a_type, string a_source, string a_msg) { }
    public void LOG_DEBUG(string a_source, ATFormatString a_msg) { }
    public void LOG_DEBUG(ATLogEventType a_type, string a_source, ATFormatString a_msg) { }
    public void LOG_DEBUG(string a_source, Exception a_msg) { }
    public void LOG_DEBUG(ATLogEventType a_type, string a_source, Exception a_msg) { }

    /// <summary>
    /// DEBUGHIGH level: einfache Entwickler-Nachrichten.
    /// </summary>
    public void LOG_DEBUGHIGH(string a_source, string a_msg, params object[] a_msgArgs) { }
    public void LOG_DEBUGHIGH(string a_source, string a_msg) { }
    public void LOG_DEBUGHIGH(ATLogEventType a_type, string a_source, string a_msg, params object[] a_msgArgs) { }
    public void LOG_DEBUGHIGH(ATLogEventType a_type, string a_source, string a_msg) { }
    public void LOG_DEBUGHIGH(string a_source, ATFormatString a_msg) { }
    public void LOG_DEBUGHIGH(ATLogEventType a_type, string a_source, ATFormatString a_msg) { }
    public void LOG_DEBUGHIGH(string a_source, Exception a_msg) { }
    public void LOG_DEBUGHIGH(ATLogEventType a_type, string a_source, Exception a_msg) { }

    /// <summary>
    /// Caller-info parameters and default levels are accepted only to match the interface
    /// signatures; none is read.
    /// </summary>
    public void ERROR(object a_msg
      , IEnumerable<object> a_params = null
      , ATLogLevel a_level = ATLogLevel.Error
      , string a_memberName = ""
      , string a_filePath = ""
      , int a_lineNumber = 0) { }

    public void WARNING(object a_msg
      , IEnumerable<object> a_params = null
      , ATLogLevel a_level = ATLogLevel.Warning
      , string a_memberName = ""
      , string a_filePath = ""
      , int a_lineNumber = 0) { }

    public void INFO(object a_msg
      , IEnumerable<object> a_params = null
      , ATLogLevel a_level = ATLogLevel.Information
      , string a_memberName = ""
      , string a_filePath = ""
      , int a_lineNumber = 0) { }

    public void TRACE(object a_msg
      , IEnumerable<object> a_params = null
      , ATLogEventType a_type = ATLogEventType.Auto
      , ATLogLevel a_level = ATLogLevel.Debug
      , string a_memberName = ""
      , string a_filePath = ""
      , int a_lineNumber = 0) { }

    public void ASSERT(object a_msg
      , IEnumerable<object> a_params = null
      , bool? a_condition = null
      , string a_memberName = ""
      , string a_filePath = ""
      , int a_lineNumber = 0) { }

    /// <summary>
    /// Gives the same answer as IsLogEnabled for every level.
    /// </summary>
    public bool IsActive(ATLogLevel a_logLevel) {
      return false;
    }

    public IATActivityTracer StartTraceActivity(string a_activityName, Guid? a_guid = null) {
      // Starts a tracer with null as its third argument and false as the enabled flag, because
      // IsLogEnabled(ATLogLevel.Error) returns false here.
      return ATActivityTracer.StartTrace(a_activityName
          , a_guid
          , null
          , IsLogEnabled(ATLogLevel.Error));
    }
    public IATActivityTracer UseTraceActivity(Guid a_guid) {
      // Joins an existing activity by its guid, with the same null argument and false enabled flag
      // as StartTraceActivity.
      return ATActivityTracer.UseTrace(a_guid
          , null
          , IsLogEnabled(ATLogLevel.Error));
    }

    /// <summary>
    /// The Func overloads never invoke the delegate, so message factories passed here do not run
    /// and their side effects do not happen.
    /// </summary>
    public void ERROR(Func<object> a_msgFunc
      , ATLogLevel a_level = ATLogLevel.Error
      , string a_memberName = ""
      , string a_filePath = ""
      , int a_lineNumber = 0) { }
    public void WARNING(Func<object> a_msgFunc
      , ATLogLevel a_level = ATLogLevel.Warning
      , string a_memberName = ""
      , string a_filePath = ""
      , int a_lineNumber = 0) { }
    public void INFO(Func<object> a_msgFunc
      , ATLogLevel a_level = ATLogLevel.Information
      , string a_memberName = ""
      , string a_filePath = ""
      , int a_lineNumber = 0) { }
    public void TRACE(Func<object> a_msgFunc
      , ATLogEventType a_type = ATLogEventType.Auto
      , ATLogLevel a_level = ATLogLevel.Debug
      , string a_memberName = ""
      , string a_filePath = ""
      , int a_lineNumber = 0) { }

    /// <summary>
    /// None of the _SRC variants invokes either the source delegate or the message delegate.
    /// </summary>
    public void ERROR_SRC(Func<object> a_sourceFunc
      , object a_msg
      , IEnumerable<object> a_params = null
      , ATLogLevel a_level = ATLogLevel.Error
      , string a_memberName = ""
      , string a_filePath = ""
      , int a_lineNumber = 0) { }

    public void ERROR_SRC(Func<object> a_sourceFunc
      , Func<object> a_msgFunc
      , ATLogLevel a_level = ATLogLevel.Error
      , string a_memberName = ""
      , string a_filePath = ""
      , int a_lineNumber = 0) { }

    public void WARNING_SRC(Func<object> a_sourceFunc
      , object a_msg
      , IEnumerable<object> a_params = null
      , ATLogLevel a_level = ATLogLevel.Warning
      , string a_memberName = ""
      , string a_filePath = ""
      , int a_lineNumber = 0) { }
    public void WARNING_SRC(Func<object> a_sourceFunc
      , Func<object> a_msgFunc
      , ATLogLevel a_level = ATLogLevel.Warning
      , string a_memberName = ""
      , string a_filePath = ""
      , int a_lineNumber = 0) { }

    public void INFO_SRC(Func<object> a_sourceFunc
      , object a_msg
      , IEnumerable<object> a_params = null
      , ATLogLevel a_level = ATLogLevel.Information
      , string a_memberName = ""
      , string a_filePath = ""
      , int a_lineNumber = 0) { }
    public void INFO_SRC(Func<object> a_sourceFunc
      , Func<object> a_msgFunc
      , ATLogLevel a_level = ATLogLevel.Information
      , string a_memberName = ""
      , string a_filePath = ""
      , int a_lineNumber = 0) { }

    public void TRACE_SRC(Func<object> a_sourceFunc
      , object a_msg
      , IEnumerable<object> a_params = null
      , ATLogEventType a_type = ATLogEventType.Auto
      , ATLogLevel a_level = ATLogLevel.Debug
      , string a_memberName = ""
      , string a_filePath = ""
      , int a_lineNumber = 0) { }
    public void TRACE_SRC(Func<object> a_sourceFunc
      , Func<object> a_msgFunc
      , ATLogEventType a_type = ATLogEventType.Auto
      , ATLogLevel a_level = ATLogLevel.Debug
      , string a_memberName = ""
      , string a_filePath = ""
      , int a_lineNumber = 0) { }

    /// <summary>
    /// The condition is ignored as well, so false, true and null all produce no output and no
    /// exception.
    /// </summary>
    public void ASSERT_SRC(Func<object> a_sourceFunc
      , object a_msg
      , IEnumerable<object> a_params = null
      , bool? a_condition = null
      , string a_memberName = ""
      , string a_filePath = ""
      , int a_lineNumber = 0) { }
  }
}
