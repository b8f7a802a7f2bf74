using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Unity;
using CALBEREL.Atlas.Log.TraceListenerExtensions;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// Implementation of &lt;IToolLogger&gt; for use by Client-Tools
    /// </summary>
    public class ATClientLogToolImpl : IATLoggingEx, IATLog, IATLogSrc
    {
        /// <summary>
        /// The file log.
        /// </summary>
        private readonly IATLog FileLog;

        /// <summary>
        /// The file log for evaluating stack frames.
        /// </summary>
        private readonly IATLogSrc FileLogSrc;

        /// <summary>
        /// The external handler action.
        /// </summary>
        private readonly Action<(ATLogEventType, bool, string)> m_externalHandler;

        /// <summary>
        /// The external handler synchronization context.
        /// </summary>
        private readonly SynchronizationContext m_externalHandlerContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:CALBEREL.Atlas.Log.ATClientLogToolImpl" /> class.
        /// </summary>
        public ATClientLogToolImpl(string a_toolName, bool a_debugWriteEnabled = true, bool a_fileLogEnabled = false
            , Action<(ATLogEventType, bool, string)> a_externalHandler = null, SynchronizationContext a_externalHandlerContext = null)
        {
            // A name that is null, empty or only whitespace is rejected up front. Any such name
            // would leave the registry key path with an empty segment.
            if (string.IsNullOrWhiteSpace(a_toolName)) { throw new ArgumentNullException(nameof(a_toolName)); }

            // Later parts of the class build the per-tool registry key from this trimmed name.
            // With an untrimmed name, "Export " and "Export" would map to different keys and
            // different file logs.
            ToolName = a_toolName.Trim();
            DebugWriteEnabled = a_debugWriteEnabled;

            FileLogEnabled = a_fileLogEnabled;
            m_externalHandler = a_externalHandler;
            m_externalHandlerContext = a_externalHandlerContext;
            // When file logging is off, FileLog and FileLogSrc stay null. Every forward to them
            // below uses ?. for that reason.
            if (FileLogEnabled)
            {
                try {
                    // The user-registry config manager is registered in the Unity container before
                    // ATLogManagerBase.Instance is read below. That lets the configuration read
                    // and saved next come from this tool's own key under the current user.
                    ATModelServices.Unity.RegisterInstance<ATLogManagerBase>(new ATClientLogManagerUserRegistryConfig(@"Software\CALBEREL\Telephony\" + ToolName + @"\Log"));

                    // A null configuration is skipped, so no log levels are changed. File logging
                    // is still set up below.
                    var config = ATLogManagerBase.Instance.GetConfiguration();
                    if (config != null) {
                        var changed = false;
                        // A category is only switched to Verbose if it already exists in the
                        // configuration; a missing category is not added. The changed flag is
                        // raised only when a level really moves, so an already-verbose setup is
                        // not written back to the registry.
                        if (config.TryGetValue(ATLogLevelCategory.Common, out var infoCommon) && infoCommon.LogLevel != TraceLevel.Verbose) {
                            infoCommon.LogLevel = TraceLevel.Verbose;
                            changed = true;
                        }
                        if (config.TryGetValue(ATLogLevelCategory.ClientServerCommunication, out var infoComm) && infoComm.LogLevel != TraceLevel.Verbose) {
                            infoComm.LogLevel = TraceLevel.Verbose;
                            changed = true;
                        }
                        if (changed) {
                            // Saving happens once, after both categories are checked, and only
                            // when at least one of them changed.
                            ATLogManagerBase.Instance.SaveConfiguration(config);
                        }
                    }
                }
                catch (Exception ex) {
                    // Any failure while registering or updating the configuration is rethrown as
                    // ApplicationException. Only the inner message is kept, not the original
                    // exception, so the caller sees only the message text.
                    throw new ApplicationException($"Activating File-Logging for tool {ToolName} failed: {ex.Message}");
                }

                // The file log is created only after the verbose levels have been saved. A log
                // created earlier might pick up the old, less detailed levels.
                FileLog = ATLogFactory.GetOrCreateClientLog(ToolName, ATLogLevelCategory.Common).Verify();
                // The file log must also implement IATLogSrc, because the *_SRC methods forward to
                // FileLogSrc. Verify() is the check applied to both results here.
                FileLogSrc = (FileLog as IATLogSrc).Verify();

                // This first entry goes only to the file log. It does not pass through the
                // external handler.
                FileLog.TRACE(() => "Logging started");
            }
        }

        #region Properties

        /// <summary>
        /// Gets the name of the tool.
        /// </summary>
        public string ToolName { get; }

        /// <summary>
        /// Gets a value indicating whether file log is enabled.
        /// </summary>
        public bool FileLogEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether debug write is enabled.
        /// </summary>
        public bool DebugWriteEnabled { get; }

        #endregion Properties

        #region IToolLogger

        /// <summary>
        /// Writes a message to the debug window, logfile, etc.
        /// </summary>
        public void Log(Func<object> a_format, ATLogEventType a_logEventType = ATLogEventType.Information, bool a_popup = false)
        {
            try
            {
                // The factory is only invoked here, so a message that is never logged costs
                // nothing to build. A null factory or a null result becomes a null message. Any
                // exception, including one thrown by the factory, is swallowed so that logging
                // never throws to the caller.
                Log(a_logEventType, a_popup, a_format?.Invoke()?.ToString());
            }
            catch { }
        }

        /// <summary>
        /// Writes a message to the debug window, logfile, etc.
        /// </summary>
        public void Log(string a_format, params object[] a_args)
        {
            Log(ATLogEventType.Information, a_format, a_args);
        }

        /// <summary>
        /// Writes a message to the debug window, logfile, etc.
        /// </summary>
        public void Log(ATLogEventType a_logEventType, string a_format, params object[] a_args)
        {
            Log(a_logEventType, false, a_format, a_args);
        }

        /// <summary>
        /// Writes a message to the debug window, logfile, etc.
        /// </summary>
        public void Log(ATLogEventType a_logEventType, bool a_popup, string a_format, params object[] a_args)
        {
            try
            {
                // String.Format runs only when at least one argument is given. A text with literal
                // braces and no arguments, such as "{x}", is therefore passed through unchanged.
                // With arguments, a mismatched placeholder throws and is swallowed by the catch
                // below, so the message is dropped.
                var msg = a_args?.Length > 0 ? String.Format(a_format, a_args) : a_format;
                var log = FormatLog(a_logEventType, null, null, msg);
                // Like TRACE and ASSERT, this path writes to the file log as well as the external
                // handler.
                FileLog?.TRACE(() => msg, a_logEventType);
                DoLog(a_logEventType, log, a_popup);
            }
            catch { }
        }

        /// <summary>
        /// This is the single point where formatted text leaves the logger. With no handler set,
        /// the text is discarded.
        /// </summary>
        private void DoLog(ATLogEventType a_logEventType, string a_text, bool a_popup = false)
        {
            try
            {
                if (m_externalHandler != null)
                {
                    // With a context, for example a UI SynchronizationContext, the handler runs
                    // asynchronously on that context. Exceptions it throws there are not caught by
                    // this try block. Without a context, the handler runs on the calling thread,
                    // and its exceptions are swallowed here.
                    if (m_externalHandlerContext != null)
                    {
                        m_externalHandlerContext.Post(x =>
                        {
                            // The tuple is built inside the lambda from captured parameters. It
                            // holds the event type, the popup flag and the text, in that order.
                            m_externalHandler((a_logEventType, a_popup, a_text));
                        }, null);
                    }
                    else
                    {
                        m_externalHandler((a_logEventType, a_popup, a_text));
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Emits an error message.
        /// </summary>
        public void Fail(string a_source, string a_msg, params object[] a_msgArgs)
        {
            // Fail and Assert pass popup = true, so the handler can surface them in the GUI. The
            // WriteLine variants below pass false.
            LogDebug(ATLogEventType.Error, ATLogLevel.Debug, a_source, true, ATFormatString.CreateForLogging(a_msg, a_msgArgs));
        }

        /// <summary>
        /// Emits an error message.
        /// </summary>
        public void Fail(string a_source, string a_msg)
        {
            LogDebug(ATLogEventType.Error, ATLogLevel.Debug, a_source, true, ATFormatString.CreateForLogging(a_msg));
        }

        /// <summary>
        /// Emits an error message.
        /// </summary>
        public void Fail(string a_source, Exception a_msg)
        {
            // The exception is wrapped as the single argument of "{0}" so its text is never parsed
            // as a format string. The same pattern is used for every Exception overload.
            LogDebug(ATLogEventType.Error, ATLogLevel.Debug, a_source, true, ATFormatString.CreateForLogging("{0}", a_msg));
        }

        /// <summary>
        /// Checks for a condition; if the condition is false, emits a warning.
        /// </summary>
        public void Assert(bool a_switch, string a_source, string a_msg, params object[] a_msgArgs)
        {
            if (!a_switch)
            {
                LogDebug(ATLogEventType.Warning, ATLogLevel.Debug, a_source, true, ATFormatString.CreateForLogging(a_msg, a_msgArgs));
            }
        }

        /// <summary>
        /// Checks for a condition; if the condition is false, emits a warning.
        /// </summary>
        public void Assert(bool a_switch, string a_source, string a_msg)
        {
            if (!a_switch)
            {
                LogDebug(ATLogEventType.Warning, ATLogLevel.Debug, a_source, true, ATFormatString.CreateForLogging(a_msg));
            }
        }

        /// <summary>
        /// Checks for a condition; if the condition is false, emits a warning.
        /// </summary>
        public void Assert(bool a_switch, string a_source, Exception a_msg)
        {
            if (!a_switch)
            {
                LogDebug(ATLogEventType.Warning, ATLogLevel.Debug, a_source, true, ATFormatString.CreateForLogging("{0}", a_msg));
            }
        }

        /// <summary>
        /// Checks for a condition; if the condition is false, emits a warning.
        /// </summary>
        public void Assert(bool a_switch, string a_source)
        {
            if (!a_switch)
            {
                // With no message the warning still carries the type, level and source. The
                // CreateForLogging call takes no arguments.
                LogDebug(ATLogEventType.Warning, ATLogLevel.Debug, a_source, true, ATFormatString.CreateForLogging());
            }
        }

        /// <summary>
        /// Writes an informational message to the log file.
        /// </summary>
        public void WriteLineIf(bool a_condition, string a_source, string a_msg, params object[] a_msgArgs)
        {
            if (a_condition)
            {
                // WriteLine entries are always Information at DebugHigh. They do not pop up.
                LogDebug(ATLogEventType.Information, ATLogLevel.DebugHigh, a_source, false, ATFormatString.CreateForLogging(a_msg, a_msgArgs));
            }
        }

        /// <summary>
        /// Writes an informational message to the log file.
        /// </summary>
        public void WriteLineIf(bool a_condition, string a_source, string a_msg)
        {
            if (a_condition)
            {
                LogDebug(ATLogEventType.Information, ATLogLevel.DebugHigh, a_source, false, ATFormatString.CreateForLogging(a_msg));
            }
        }

        /// <summary>
        /// Writes an informational message to the log file.
        /// </summary>
        public void WriteLineIf(bool a_condition, string a_source, Exception a_msg)
        {
            if (a_condition)
            {
                LogDebug(ATLogEventType.Information, ATLogLevel.DebugHigh, a_source, false, ATFormatString.CreateForLogging("{0}", a_msg));
            }
        }

        /// <summary>
        /// Writes an informational message to the log file.
        /// </summary>
        public void WriteLine(string a_source, string a_msg, params object[] a_msgArgs)
        {
            LogDebug(ATLogEventType.Information, ATLogLevel.DebugHigh, a_source, false, ATFormatString.CreateForLogging(a_msg, a_msgArgs));
        }

        /// <summary>
        /// Writes an informational message to the log file.
        /// </summary>
        public void WriteLine(string a_source, string a_msg)
        {
            LogDebug(ATLogEventType.Information, ATLogLevel.DebugHigh, a_source, false, ATFormatString.CreateForLogging(a_msg));
        }

        /// <summary>
        /// Writes an informational message to the log file.
        /// </summary>
        public void WriteLine(string a_source, Exception a_msg)
        {
            LogDebug(ATLogEventType.Information, ATLogLevel.DebugHigh, a_source, false, ATFormatString.CreateForLogging("{0}", a_msg));
        }

        /// <summary>
        /// Formats the message for debug level DebugHigh and writes it to the debug log files
        /// </summary>
        public void LOG_DEBUGHIGH(ATLogEventType a_type, string a_source
            , CALBEREL.Atlas.Resource.ATFormatString a_msg)
        {
            Log(a_type, ATLogLevel.DebugHigh, a_source, a_msg);
        }

        /// <summary>
        /// Formats the message for debug level DebugHigh and writes it to the debug log files
        /// </summary>
        public void LOG_DEBUGHIGH(string a_source
            , CALBEREL.Atlas.Resource.ATFormatString a_msg)
        {
            // ATLogEventType.Auto is passed through here unresolved. LogDebug does not map it to
            // Error or Information, so FormatLog prints it as "UNK". All overloads in this region
            // without a type parameter behave the same way.
            Log(ATLogEventType.Auto, ATLogLevel.DebugHigh, a_source, a_msg);
        }

        /// <summary>
        /// Formats the message for debug level DebugHigh and writes it to the debug log files
        /// </summary>
        public void LOG_DEBUGHIGH(ATLogEventType a_type, string a_source
            , Exception a_msg)
        {
            Log(a_type, ATLogLevel.DebugHigh, a_source, ATFormatString.CreateForLogging("{0}", a_msg));
        }

        /// <summary>
        /// Formats the message for debug level DebugHigh and writes it to the debug log files
        /// </summary>
        public void LOG_DEBUGHIGH(string a_source
            , Exception a_msg)
        {
            Log(ATLogEventType.Auto, ATLogLevel.DebugHigh, a_source, ATFormatString.CreateForLogging("{0}", a_msg));
        }

        /// <summary>
        /// Formats the message for debug level DebugHigh and writes it to the debug log files
        /// </summary>
        public void LOG_DEBUGHIGH(ATLogEventType a_type, string a_source
            , string a_msg)
        {
            Log(a_type, ATLogLevel.DebugHigh, a_source, ATFormatString.CreateForLogging(a_msg));
        }

        /// <summary>
        /// Formats the message for debug level DebugHigh and writes it to the debug log files
        /// </summary>
        public void LOG_DEBUGHIGH(ATLogEventType a_type, string a_source
            , string a_msg, params object[] a_msgArgs)
        {
            Log(a_type, ATLogLevel.DebugHigh, a_source, ATFormatString.CreateForLogging(a_msg, a_msgArgs));
        }

        /// <summary>
        /// Formats the message for debug level DebugHigh and writes it to the debug log files
        /// </summary>
        public void LOG_DEBUGHIGH(string a_source, string a_msg)
        {
            Log(ATLogEventType.Auto, ATLogLevel.DebugHigh, a_source, ATFormatString.CreateForLogging(a_msg));
        }

        /// <summary>
        /// Formats the message for debug level DebugHigh and writes it to the debug log files
        /// </summary>
        public void LOG_DEBUGHIGH(string a_source, string a_msg, params object[] a_msgArgs)
        {
            Log(ATLogEventType.Auto, ATLogLevel.DebugHigh, a_source, ATFormatString.CreateForLogging(a_msg, a_msgArgs));
        }

        /// <summary>
        /// Formats the message for debug level Debug and writes it to the debug log files
        /// </summary>
        public void LOG_DEBUG(ATLogEventType a_type, string a_source
            , CALBEREL.Atlas.Resource.ATFormatString a_msg)
        {
            Log(a_type, ATLogLevel.Debug, a_source, a_msg);
        }

        /// <summary>
        /// Formats the message for debug level Debug and writes it to the debug log files
        /// </summary>
        public void LOG_DEBUG(string a_source
            , CALBEREL.Atlas.Resource.ATFormatString a_msg)
        {
            Log(ATLogEventType.Auto, ATLogLevel.Debug, a_source, a_msg);
        }

        /// <summary>
        /// Formats the message for debug level Debug and writes it to the debug log files
        /// </summary>
        public void LOG_DEBUG(ATLogEventType a_type, string a_source
            , Exception a_msg)
        {
            Log(a_type, ATLogLevel.Debug, a_source, ATFormatString.CreateForLogging("{0}", a_msg));
        }

        /// <summary>
        /// Formats the message for debug level Debug and writes it to the debug log files
        /// </summary>
        public void LOG_DEBUG(string a_source
            , Exception a_msg)
        {
            Log(ATLogEventType.Auto, ATLogLevel.Debug, a_source, ATFormatString.CreateForLogging("{0}", a_msg));
        }

        /// <summary>
        /// Formats the message for debug level Debug and writes it to the debug log files
        /// </summary>
        public void LOG_DEBUG(ATLogEventType a_type, string a_source
            , string a_msg)
        {
            Log(a_type, ATLogLevel.Debug, a_source, ATFormatString.CreateForLogging(a_msg));
        }

        /// <summary>
        /// Formats the message for debug level Debug and writes it to the debug log files
        /// </summary>
        public void LOG_DEBUG(ATLogEventType a_type, string a_source
            , string a_msg, params object[] a_msgArgs)
        {
            Log(a_type, ATLogLevel.Debug, a_source, ATFormatString.CreateForLogging(a_msg, a_msgArgs));
        }

        /// <summary>
        /// Formats the message for debug level Debug and writes it to the debug log files
        /// </summary>
        public void LOG_DEBUG(string a_source, string a_msg, params object[] a_msgArgs)
        {
            Log(ATLogEventType.Auto, ATLogLevel.Debug, a_source, ATFormatString.CreateForLogging(a_msg, a_msgArgs));
        }

        /// <summary>
        /// Formats the message for debug level Debug and writes it to the debug log files
        /// </summary>
        public void LOG_DEBUG(string a_source, string a_msg)
        {
            Log(ATLogEventType.Auto, ATLogLevel.Debug, a_source, ATFormatString.CreateForLogging(a_msg));
        }

        /// <summary>
        /// Formats the message for debug level Information and writes it to the debug log files
        /// </summary>
        public void LOG_INFO(ATLogEventType a_type, string a_source
            , CALBEREL.Atlas.Resource.ATFormatString a_msg)
        {
            Log(a_type, ATLogLevel.Information, a_source, a_msg);
        }

        public void LOG_INFO(string a_source
            , CALBEREL.Atlas.Resource.ATFormatString a_msg)
        {
            Log(ATLogEventType.Auto, ATLogLevel.Information, a_source, a_msg);
        }

        public void LOG_INFO(ATLogEventType a_type, string a_source
            , Exception a_msg)
        {
            Log(a_type, ATLogLevel.Information, a_source, ATFormatString.CreateForLogging("{0}", a_msg));
        }

        public void LOG_INFO(string a_source
            , Exception a_msg)
        {
            Log(ATLogEventType.Auto, ATLogLevel.Information, a_source, ATFormatString.CreateForLogging("{0}", a_msg));
        }

        public void LOG_INFO(ATLogEventType a_type, string a_source
            , string a_msg)
        {
            Log(a_type, ATLogLevel.Information, a_source, ATFormatString.CreateForLogging(a_msg));
        }

        public void LOG_INFO(ATLogEventType a_type, string a_source
            , string a_msg, params object[] a_msgArgs)
        {
            Log(a_type, ATLogLevel.Information, a_source, ATFormatString.CreateForLogging(a_msg, a_msgArgs));
        }

        /// <summary>
        /// Formats the message for debug level Error and writes it to the debug log files
        /// </summary>
        public void LOG_ERROR(ATLogEventType a_type, string a_source, ATFormatString a_msg)
        {
            Log(a_type, ATLogLevel.Error, a_source, a_msg);
        }

        public void LOG_ERROR(string a_source
            , CALBEREL.Atlas.Resource.ATFormatString a_msg)
        {
            Log(ATLogEventType.Auto, ATLogLevel.Error, a_source, a_msg);
        }

        public void LOG_ERROR(ATLogEventType a_type, string a_source
            , Exception a_msg)
        {
            Log(a_type, ATLogLevel.Error, a_source, ATFormatString.CreateForLogging("{0}", a_msg));
        }

        public void LOG_ERROR(string a_source
            , Exception a_msg)
        {
            Log(ATLogEventType.Auto, ATLogLevel.Error, a_source, ATFormatString.CreateForLogging("{0}", a_msg));
        }

        public void LOG_ERROR(ATLogEventType a_type, string a_source
            , string a_msg)
        {
            Log(a_type, ATLogLevel.Error, a_source, ATFormatString.CreateForLogging(a_msg));
        }

        public void LOG_ERROR(ATLogEventType a_type, string a_source
            , string a_msg, params object[] a_msgArgs)
        {
            Log(a_type, ATLogLevel.Error, a_source, ATFormatString.CreateForLogging(a_msg, a_msgArgs));
        }

        /// <summary>
        /// Formats the message for debug level Warning and writes it to the debug log files
        /// </summary>
        public void LOG_WARNING(ATLogEventType a_type, string a_source
            , CALBEREL.Atlas.Resource.ATFormatString a_msg)
        {
            Log(a_type, ATLogLevel.Warning, a_source, a_msg);
        }

        public void LOG_WARNING(string a_source
            , CALBEREL.Atlas.Resource.ATFormatString a_msg)
        {
            Log(ATLogEventType.Auto, ATLogLevel.Warning, a_source, a_msg);
        }

        public void LOG_WARNING(ATLogEventType a_type, string a_source
            , Exception a_msg)
        {
            Log(a_type, ATLogLevel.Warning, a_source, ATFormatString.CreateForLogging("{0}", a_msg));
        }

        public void LOG_WARNING(string a_source
            , Exception a_msg)
        {
            Log(ATLogEventType.Auto, ATLogLevel.Warning, a_source, ATFormatString.CreateForLogging("{0}", a_msg));
        }

        public void LOG_WARNING(ATLogEventType a_type, string a_source
            , string a_msg)
        {
            Log(a_type, ATLogLevel.Warning, a_source, ATFormatString.CreateForLogging(a_msg));
        }

        public void LOG_WARNING(ATLogEventType a_type, string a_source
            , string a_msg, params object[] a_msgArgs)
        {
            Log(a_type, ATLogLevel.Warning, a_source, ATFormatString.CreateForLogging(a_msg, a_msgArgs));
        }

        /// <summary>
        /// Formats the message for debug level Alert and writes it to the debug log files
        /// </summary>
        public void LOG_ALERT(ATLogEventType a_type, string a_source
            , CALBEREL.Atlas.Resource.ATFormatString a_msg)
        {
            Log(a_type, ATLogLevel.Alert, a_source, a_msg);
        }
        public void LOG_ALERT(string a_source
            , CALBEREL.Atlas.Resource.ATFormatString a_msg)
        {
            Log(ATLogEventType.Auto, ATLogLevel.Alert, a_source, a_msg);
        }

        public void LOG_ALERT(ATLogEventType a_type, string a_source
            , Exception a_msg)
        {
            Log(a_type, ATLogLevel.Alert, a_source, ATFormatString.CreateForLogging("{0}", a_msg));
        }

        public void LOG_ALERT(string a_source
            , Exception a_msg)
        {
            Log(ATLogEventType.Auto, ATLogLevel.Alert, a_source, ATFormatString.CreateForLogging("{0}", a_msg));
        }

        public void LOG_ALERT(ATLogEventType a_type, string a_source
            , string a_msg)
        {
            Log(a_type, ATLogLevel.Alert, a_source, ATFormatString.CreateForLogging(a_msg));
        }

        public void LOG_ALERT(ATLogEventType a_type, string a_source
            , string a_msg, params object[] a_msgArgs)
        {
            Log(a_type, ATLogLevel.Alert, a_source, ATFormatString.CreateForLogging(a_msg, a_msgArgs));
        }
        #endregion

        #region IATLog
        /// <summary>
        ///   Gets a value indicating whether the debug log level is enabled.
        /// </summary>
        public bool IsDebugEnabled
        {
            // This value is always true, because IsActive ignores its argument.
            get => IsActive(ATLogLevel.Debug);
        }

        /// <summary>
        ///   Gets a value indicating whether the specified log level is enabled.
        /// </summary>
        /// <param name="a_logLevel">The log level.</param>
        public bool IsLogEnabled(ATLogLevel a_logLevel)
        {
            // The requested level is not used; only Debug is checked, which is always active. So
            // the early returns in the Func-based TRACE and TRACE_SRC never skip a message.
            return IsActive(ATLogLevel.Debug);
        }

        /// <summary>
        ///   Gets a value indicating whether the specified log level is enabled.
        /// </summary>
        /// <param name="a_logLevel">The log level.</param>
        public bool IsActive(ATLogLevel a_logLevel)
        {
            // Every level is reported as enabled. Filtering by level is left to the file log,
            // which receives all calls regardless.
            return true;
        }

        /// <summary>
        ///   Formats the message, checks for presence of a debug condition (i.e. a_level >= this.LogLevel) and writes the message to the log.
        /// </summary>
        /// <param name="a_msg">The message.</param>
        /// <param name="a_params">The parameters.\n If the message contains any placeholders like {this} or {that} the parameter list must contain the corresponding values.</param>
        /// <param name="a_level">The level.</param>
        /// <param name="a_memberName">The member name.</param>
        /// <param name="a_filePath">The file path.</param>
        /// <param name="a_lineNumber">The line number.</param>
        public void ERROR(object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Error, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
            => TRACE(a_msg, a_params, ATLogEventType.Error, a_level, a_memberName, a_filePath, a_lineNumber);

        /// <summary>
        ///   Checks for presence of a debug condition (i.e. a_level >= this.LogLevel) and writes the message to the log.
        /// </summary>
        /// <param name="a_msgFunc">The message function.</param>
        /// <param name="a_level">The level.</param>
        /// <param name="a_memberName">The member name.</param>
        /// <param name="a_filePath">The file path.</param>
        /// <param name="a_lineNumber">The line number.</param>
        public void ERROR(Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Error
            , [CallerMemberName] string a_memberName = ""
            , [CallerFilePath] string a_filePath = ""
            , [CallerLineNumber] int a_lineNumber = 0)
            => TRACE(a_msgFunc, ATLogEventType.Error, a_level, a_memberName, a_filePath, a_lineNumber);

        /// <summary>
        ///   Formats the message, checks for presence of a debug condition (i.e. a_level >= this.LogLevel) and writes the message to the log.
        /// </summary>
        /// <param name="a_msg">The message.</param>
        /// <param name="a_params">The parameters.\n If the message contains any placeholders like {this} or {that} the parameter list must contain the corresponding values.</param>
        /// <param name="a_level">The level.</param>
        /// <param name="a_memberName">The member name.</param>
        /// <param name="a_filePath">The file path.</param>
        /// <param name="a_lineNumber">The line number.</param>
        public void WARNING(object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Warning
            , [System.Runtime.CompilerServices.CallerMemberName] string a_memberName = ""
            , [System.Runtime.CompilerServices.CallerFilePath] string a_filePath = ""
            , [System.Runtime.CompilerServices.CallerLineNumber] int a_lineNumber = 0)
            => TRACE(a_msg, a_params, ATLogEventType.Warning, a_level, a_memberName, a_filePath, a_lineNumber);

        /// <summary>
        ///   Checks for presence of a debug condition (i.e. a_level >= this.LogLevel) and writes the message to the log.
        /// </summary>
        /// <param name="a_msgFunc">The message function.</param>
        /// <param name="a_level">The level.</param>
        /// <param name="a_memberName">The member name.</param>
        /// <param name="a_filePath">The file path.</param>
        /// <param name="a_lineNumber">The line number.</param>
        public void WARNING(Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Warning
            , [System.Runtime.CompilerServices.CallerMemberName] string a_memberName = ""
            , [System.Runtime.CompilerServices.CallerFilePath] string a_filePath = ""
            , [System.Runtime.CompilerServices.CallerLineNumber] int a_lineNumber = 0)
            => TRACE(a_msgFunc, ATLogEventType.Warning, a_level, a_memberName, a_filePath, a_lineNumber);

        /// <summary>
        ///   Formats the message, checks for presence of a debug condition (i.e. a_level >= this.LogLevel) and writes the message to the log.
        /// </summary>
        /// <param name="a_msg">The message.</param>
        /// <param name="a_params">The parameters.\n If the message contains any placeholders like {this} or {that} the parameter list must contain the corresponding values.</param>
        /// <param name="a_level">The level.</param>
        /// <param name="a_memberName">The member name.</param>
        /// <param name="a_filePath">The file path.</param>
        /// <param name="a_lineNumber">The line number.</param>
        public void INFO(object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Information
            , [System.Runtime.CompilerServices.CallerMemberName] string a_memberName = ""
            , [System.Runtime.CompilerServices.CallerFilePath] string a_filePath = ""
            , [System.Runtime.CompilerServices.CallerLineNumber] int a_lineNumber = 0)
            => TRACE(a_msg, a_params, ATLogEventType.Information, a_level, a_memberName, a_filePath, a_lineNumber);

        /// <summary>
        ///   Checks for presence of a debug condition (i.e. a_level >= this.LogLevel) and writes the message to the log.
        /// </summary>
        /// <param name="a_msgFunc">The message function.</param>
        /// <param name="a_level">The level.</param>
        /// <param name="a_memberName">The member name.</param>
        /// <param name="a_filePath">The file path.</param>
        /// <param name="a_lineNumber">The line number.</param>
        public void INFO(Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Information
            , [System.Runtime.CompilerServices.CallerMemberName] string a_memberName = ""
            , [System.Runtime.CompilerServices.CallerFilePath] string a_filePath = ""
            , [System.Runtime.CompilerServices.CallerLineNumber] int a_lineNumber = 0)
            => TRACE(a_msgFunc, ATLogEventType.Information, a_level, a_memberName, a_filePath, a_lineNumber);

        /// <summary>
        ///   Formats the message, checks for presence of a debug condition (i.e. a_level >= this.LogLevel) and writes the message to the log.
        /// </summary>
        /// <param name="a_msg">The message.</param>
        /// <param name="a_params">The parameters.\n If the message contains any placeholders like {this} or {that} the parameter list must contain the corresponding values.</param>
        /// <param name="a_level">The level.</param>
        /// <param name="a_memberName">The member name.</param>
        /// <param name="a_filePath">The file path.</param>
        /// <param name="a_lineNumber">The line number.</param>
        public void TRACE(object a_msg, IEnumerable<object>	a_params = null, ATLogEventType a_type = ATLogEventType.Auto, ATLogLevel a_level = ATLogLevel.Debug
            , [System.Runtime.CompilerServices.CallerMemberName] string a_memberName = ""
            , [System.Runtime.CompilerServices.CallerFilePath] string a_filePath = ""
            , [System.Runtime.CompilerServices.CallerLineNumber] int a_lineNumber = 0)
        {
            // Auto is resolved before forwarding. A message or argument holding an exception
            // becomes Error; anything else becomes Information. Both the file log and the handler
            // therefore see a concrete type.
            if (a_type == ATLogEventType.Auto)
            {
                a_type = ATLogHelper.HasException(a_msg, a_params) ? ATLogEventType.Error : ATLogEventType.Information;
            }

            // The file log is written first and outside the try block. An exception from it is not
            // swallowed here and reaches the caller.
            FileLog?.TRACE(a_msg, a_params, a_type, a_level, a_memberName, a_filePath, a_lineNumber);

            try
            {
                // The caller member name goes into the source and is also passed separately.
                // FormatLog uses the separate copy to avoid appending it twice.
                var log = FormatLog(a_type, a_level, ATLogHelper.FormatSource(a_memberName, a_filePath, a_lineNumber), ATLogHelper.FormatMessage(a_msg, a_params, IsActive(ATLogLevel.Debug)), a_memberName);
                DoLog(a_type, log);
            }
            catch { }
        }

        /// <summary>
        ///   Checks for presence of a debug condition (i.e. a_level >= this.LogLevel) and writes the message to the log.
        /// </summary>
        /// <param name="a_msgFunc">The message function.</param>
        /// <param name="a_level">The level.</param>
        /// <param name="a_memberName">The member name.</param>
        /// <param name="a_filePath">The file path.</param>
        /// <param name="a_lineNumber">The line number.</param>
        public void TRACE(Func<object> a_msgFunc, ATLogEventType a_type = ATLogEventType.Auto, ATLogLevel a_level = ATLogLevel.Debug
            , [System.Runtime.CompilerServices.CallerMemberName] string a_memberName = ""
            , [System.Runtime.CompilerServices.CallerFilePath] string a_filePath = ""
            , [System.Runtime.CompilerServices.CallerLineNumber] int a_lineNumber = 0)
        {
            // a_msgFunc is invoked without a null check. A null func throws inside the try block,
            // and that exception becomes the "Error while logging" text rather than propagating.
            if (!IsLogEnabled(a_level)) { return; }
            object msg;
            try { msg = a_msgFunc(); }
            catch (Exception ex) { msg = "Error while logging: " + ATLogHelper.CreateFullExceptionText(ex); }
            // An empty argument array is passed rather than null, so the object overload receives
            // an explicit empty parameter list.
            TRACE(msg, new object[0], a_type, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        /// <summary>
        ///   Checks for presence of a debug condition (i.e. Condition=true or null) and writes the message to the log.
        ///   Do not use in customer version.
        /// </summary>
        /// <param name="a_msg">The message.</param>
        /// <param name="a_params">The parameters.\n If the message contains any placeholders like {this} or {that} the parameter list must contain the corresponding values.</param>
        /// <param name="a_condition">The condition.If true, no log output occurs. If false an ASSERT is writen to the log. Default: (!(a_msg is Exception))</param>
        /// <param name="a_memberName">The member name.</param>
        /// <param name="a_filePath">The file path.</param>
        /// <param name="a_lineNumber">The line number.</param>
        public void ASSERT(object a_msg, IEnumerable<object> a_params = null, bool? a_condition = null
            , [CallerMemberName] string a_memberName = ""
            , [CallerFilePath] string a_filePath = ""
            , [CallerLineNumber] int a_lineNumber = 0)
        {
            // When no condition is given, the assert fires only for exceptions. Any other message
            // counts as a passing condition and produces no output.
            if (!a_condition.HasValue) { a_condition = !(a_msg is Exception); }
            // A true condition returns before anything is written, to either the file log or the
            // handler.
            if (a_condition.Value) { return; }

            FileLog?.ASSERT(a_msg, a_params, a_condition, a_memberName, a_filePath, a_lineNumber);

            try
            {
                var log = FormatLog(ATLogEventType.Warning, ATLogLevel.Debug, ATLogHelper.FormatSource(a_memberName, a_filePath, a_lineNumber), ATLogHelper.FormatMessage(a_msg, a_params, IsActive(ATLogLevel.Debug)), a_memberName);
                // The "ASSERT " prefix is added only to the handler text. Its event type is always
                // Warning at level Debug.
                DoLog(ATLogEventType.Warning, "ASSERT " + log);
            }
            catch { }
        }

        /// <summary>
        ///   Activity tracing is not supported by this logger.
        /// </summary>
        /// <param name="a_activityName">Name of the activity.</param>
        /// <param name="a_guid">The unique identifier.</param>
        /// <returns></returns>
        public IATActivityTracer StartTraceActivity(string a_activityName, Guid? a_guid = default)
        {
            // Callers must not start activities on this logger. Both activity methods always
            // throw.
            throw new NotSupportedException();
        }

        /// <summary>
        ///   Activity tracing is not supported by this logger.
        /// </summary>
        /// <param name="a_guid">The unique identifier.</param>
        /// <returns></returns>
        public IATActivityTracer UseTraceActivity(Guid a_guid)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region IATLogSrc
        /// <summary>
        ///   Checks for presence of a debug condition (i.e. this.IsErrorEnabled>=true) and writes the message to the log.
        /// </summary>
        /// <param name="a_sourceFunc">Specifies the source of the trace message (i.e "DialogX.Method1()" or "this.GetType().FullName,A.MethodName").</param>
        /// <param name="a_msg">The message.</param>
        /// <param name="a_params">The parameters.</param>
        /// <param name="a_level">The level.</param>
        /// <param name="a_memberName">The member name.</param>
        /// <param name="a_filePath">The file path.</param>
        /// <param name="a_lineNumber">The line number.</param>
        public void ERROR_SRC(Func<object> a_sourceFunc, object a_msg, IEnumerable<object> a_params, ATLogLevel a_level
            , [CallerMemberName] string a_memberName = ""
            , [CallerFilePath] string a_filePath = ""
            , [CallerLineNumber] int a_lineNumber = 0)
            => TRACE_SRC(a_sourceFunc, a_msg, a_params, ATLogEventType.Error, a_level, a_memberName, a_filePath, a_lineNumber);

        /// <summary>
        ///   Checks for presence of a debug condition (i.e. this.IsErrorEnabled>=true) and writes the message to the log.
        /// </summary>
        /// <param name="a_sourceFunc">Specifies the source of the trace message (i.e "DialogX.Method1()" or "this.GetType().FullName,A.MethodName").</param>
        /// <param name="a_msgFunc">The message function.</param>
        /// <param name="a_level">The level.</param>
        /// <param name="a_memberName">The member name.</param>
        /// <param name="a_filePath">The file path.</param>
        /// <param name="a_lineNumber">The line number.</param>
        public void ERROR_SRC(Func<object> a_sourceFunc, Func<object> a_msgFunc, ATLogLevel a_level
            , [CallerMemberName] string a_memberName = ""
            , [CallerFilePath] string a_filePath = ""
            , [CallerLineNumber] int a_lineNumber = 0)
            => TRACE_SRC(a_sourceFunc, a_msgFunc, ATLogEventType.Error, a_level, a_memberName, a_filePath, a_lineNumber);

        /// <summary>
        ///   Checks for presence of a debug condition (i.e. this.IsErrorEnabled>=true) and writes the message to the log.
        /// </summary>
        /// <param name="a_sourceFunc">Specifies the source of the trace message (i.e "DialogX.Method1()" or "this.GetType().FullName,A.MethodName").</param>
        /// <param name="a_msg">The message.</param>
        /// <param name="a_params">The parameters.</param>
        /// <param name="a_level">The level.</param>
        /// <param name="a_memberName">The member name.</param>
        /// <param name="a_filePath">The file path.</param>
        /// <param name="a_lineNumber">The line number.</param>
        public void WARNING_SRC(Func<object> a_sourceFunc, object a_msg, IEnumerable<object> a_params, ATLogLevel a_level
            , [CallerMemberName] string a_memberName = ""
            , [CallerFilePath] string a_filePath = ""
            , [CallerLineNumber] int a_lineNumber = 0)
            => TRACE_SRC(a_sourceFunc, a_msg, a_params, ATLogEventType.Warning, a_level, a_memberName, a_filePath, a_lineNumber);

        /// <summary>
        ///   Checks for presence of a debug condition (i.e. this.IsErrorEnabled>=true) and writes the message to the log.
        /// </summary>
        /// <param name="a_sourceFunc">Specifies the source of the trace message (i.e "DialogX.Method1()" or "this.GetType().FullName,A.MethodName").</param>
        /// <param name="a_msgFunc">The message function.</param>
        /// <param name="a_level">The level.</param>
        /// <param name="a_memberName">The member name.</param>
        /// <param name="a_filePath">The file path.</param>
        /// <param name="a_lineNumber">The line number.</param>
        public void WARNING_SRC(Func<object> a_sourceFunc, Func<object> a_msgFunc, ATLogLevel a_level
            , [CallerMemberName] string a_memberName = ""
            , [CallerFilePath] string a_filePath = ""
            , [CallerLineNumber] int a_lineNumber = 0)
            => TRACE_SRC(a_sourceFunc, a_msgFunc, ATLogEventType.Warning, a_level, a_memberName, a_filePath, a_lineNumber);

        /// <summary>
        ///   Checks for presence of a debug condition (i.e. this.IsErrorEnabled>=true) and writes the message to the log.
        /// </summary>
        /// <param name="a_sourceFunc">Specifies the source of the trace message (i.e "DialogX.Method1()" or "this.GetType().FullName,A.MethodName").</param>
        /// <param name="a_msg">The message.</param>
        /// <param name="a_params">The parameters.</param>
        /// <param name="a_level">The level.</param>
        /// <param name="a_memberName">The member name.</param>
        /// <param name="a_filePath">The file path.</param>
        /// <param name="a_lineNumber">The line number.</param>
        public void INFO_SRC(Func<object> a_sourceFunc, object a_msg, IEnumerable<object> a_params, ATLogLevel a_level
            , [CallerMemberName] string a_memberName = ""
            , [CallerFilePath] string a_filePath = ""
            , [CallerLineNumber] int a_lineNumber = 0)
            => TRACE_SRC(a_sourceFunc, a_msg, a_params, ATLogEventType.Information, a_level, a_memberName, a_filePath, a_lineNumber);

        /// <summary>
        ///   Checks for presence of a debug condition (i.e. this.IsErrorEnabled>=true) and writes the message to the log.
        /// </summary>
        /// <param name="a_sourceFunc">Specifies the source of the trace message (i.e "DialogX.Method1()" or "this.GetType().FullName,A.MethodName").</param>
        /// <param name="a_msgFunc">The message function.</param>
        /// <param name="a_level">The level.</param>
        /// <param name="a_memberName">The member name.</param>
        /// <param name="a_filePath">The file path.</param>
        /// <param name="a_lineNumber">The line number.</param>
        public void INFO_SRC(Func<object> a_sourceFunc, Func<object> a_msgFunc, ATLogLevel a_level
            , [CallerMemberName] string a_memberName = ""
            , [CallerFilePath] string a_filePath = ""
            , [CallerLineNumber] int a_lineNumber = 0)
            => TRACE_SRC(a_sourceFunc, a_msgFunc, ATLogEventType.Information, a_level, a_memberName, a_filePath, a_lineNumber);

        /// <summary>
        ///   Checks for presence of a debug condition (i.e. this.IsErrorEnabled>=true) and writes the message to the log.
        /// </summary>
        /// <param name="a_sourceFunc">Specifies the source of the trace message (i.e "DialogX.Method1()" or "this.GetType().FullName,A.MethodName").</param>
        /// <param name="a_msg">The message.</param>
        /// <param name="a_params">The parameters.</param>
        /// <param name="a_level">The level.</param>
        /// <param name="a_memberName">The member name.</param>
        /// <param name="a_filePath">The file path.</param>
        /// <param name="a_lineNumber">The line number.</param>
        public void TRACE_SRC(Func<object> a_sourceFunc, object a_msg, IEnumerable<object> a_params, ATLogEventType a_type, ATLogLevel a_level
            , [CallerMemberName] string a_memberName = ""
            , [CallerFilePath] string a_filePath = ""
            , [CallerLineNumber] int a_lineNumber = 0)
        {
            if (a_type == ATLogEventType.Auto)
            {
                a_type = ATLogHelper.HasException(a_msg, a_params) ? ATLogEventType.Error : ATLogEventType.Information;
            }

            // The source func is forwarded unevaluated. The file log evaluates it on its own, so a
            // func with side effects may run twice.
            FileLogSrc?.TRACE_SRC(a_sourceFunc, a_msg, a_params, a_type, a_level, a_memberName, a_filePath, a_lineNumber);

            try
            {
                // This is the fallback when no usable source is returned: the calling member name
                // alone.
                string source = a_memberName;
                string srcSubst = null; // used if a_sourceFunc returned something like ".MyClass::First+<GetStackStrings>d__8`1"

                if (a_sourceFunc != null)
                {
                    try
                    {
                        // If the func returns null, ToString throws. The inner catch then keeps
                        // the member-name fallback.
                        var src = a_sourceFunc.Invoke().ToString();
                        if (!string.IsNullOrEmpty(src))
                        {
                            // Special case: a_sourceFunc returned something like ".MyClass::First+<GetStackStrings>d__8`1"
                            if (src.StartsWith("."))
                            {
                                // Substitute tool name.
                                srcSubst = "ATTTestClient" + src; // "ATTTestClient" + ".MyClass::First+<GetStackStrings>d__8`1" => ATTTestClient.MyClass::First+<GetStackStrings>d__8`1
                            }
                            else if (!string.IsNullOrEmpty(a_memberName) && !src.EndsWith(a_memberName))
                            {
                                source = (!a_memberName.StartsWith(".") && !src.EndsWith("."))
                                    ? src + "." + a_memberName
                                    : src + a_memberName;
                            }
                            else
                            {
                                // The source already ends with the member name, or no member name
                                // is known, so it is used as returned.
                                source = src;
                            }
                        }
                    }
                    catch { }
                }

                // The level printed is always Debug, not a_level. Messages are formatted with the
                // non-debug detail flag, false, unlike TRACE, which passes IsActive(Debug).
                var log = FormatLog(a_type, ATLogLevel.Debug, ATLogHelper.FormatSource(source, a_filePath, a_lineNumber), ATLogHelper.FormatMessage(a_msg, a_params, false), a_memberName);
                DoLog(a_type, log);
            }
            catch { }
        }

        /// <summary>
        ///   Checks for presence of a debug condition (i.e. this.IsErrorEnabled>=true) and writes the message to the log.
        /// </summary>
        /// <param name="a_sourceFunc">Specifies the source of the trace message (i.e "DialogX.Method1()" or "this.GetType().FullName,A.MethodName").</param>
        /// <param name="a_msgFunc">The message function.</param>
        /// <param name="a_level">The level.</param>
        /// <param name="a_memberName">The member name.</param>
        /// <param name="a_filePath">The file path.</param>
        /// <param name="a_lineNumber">The line number.</param>
        public void TRACE_SRC(Func<object> a_sourceFunc, Func<object> a_msgFunc, ATLogEventType a_type, ATLogLevel a_level
            , [CallerMemberName] string a_memberName = ""
            , [CallerFilePath] string a_filePath = ""
            , [CallerLineNumber] int a_lineNumber = 0)
        {
            // As in TRACE, this check never returns early, because every level is reported as
            // enabled.
            if (!IsLogEnabled(a_level)) { return; }
            object msg;
            try { msg = a_msgFunc(); }
            catch (Exception ex) { msg = "Error while logging: " + ATLogHelper.CreateFullExceptionText(ex); }
            // Only the message is evaluated eagerly here. The source func is still evaluated
            // later, inside the object overload.
            TRACE_SRC(a_sourceFunc, msg, new object[0], a_type, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        /// <summary>
        ///   Checks for presence of a debug condition (i.e. Condition=true or null) and writes the message to the log.
        ///   Do not use in customer version.
        /// </summary>
        /// <param name="a_sourceFunc">Specifies the source of the trace message (i.e a_sourceFunc => this.GetType().FullName,".MethodName").</param>
        /// <param name="a_msg">The message.</param>
        /// <param name="a_params">The parameters.\n If the message contains any placeholders like {this} or {that} the parameter list must contain the corresponding values.</param>
        /// <param name="a_condition">The condition.If true, no log output occurs. If false an ASSERT is writen to the log. Default: (!(a_msg is Exception))</param>
        /// <param name="a_memberName">The member name.</param>
        /// <param name="a_filePath">The file path.</param>
        /// <param name="a_lineNumber">The line number.</param>
        public void ASSERT_SRC(Func<object> a_sourceFunc, object a_msg, IEnumerable<object> a_params, bool? a_condition
            , [CallerMemberName] string a_memberName = ""
            , [CallerFilePath] string a_filePath = ""
            , [CallerLineNumber] int a_lineNumber = 0)
        {
            // The default condition is the same as in ASSERT: only an exception message triggers
            // output.
            if (!a_condition.HasValue) { a_condition = !(a_msg is Exception); }
            if (a_condition.Value) { return; }

            // The nullable condition is forwarded as-is. At this point it is always false.
            FileLogSrc?.ASSERT_SRC(a_sourceFunc, a_msg, a_params, a_condition, a_memberName, a_filePath, a_lineNumber);

            try
            {
                string source = a_memberName;
                string srcSubst = null; // used if a_sourceFunc returned something like ".MyClass::First+<GetStackStrings>d__8`1"

                if (a_sourceFunc != null)
                {
                    try
                    {
                        var src = a_sourceFunc.Invoke().ToString();
                        if (!string.IsNullOrEmpty(src))
                        {
                            // Special case: a_sourceFunc returned something like ".MyClass::First+<GetStackStrings>d__8`1"
                            if (src.StartsWith("."))
                            {
                                // Substitute tool name.
                                srcSubst = "ATTTestClient" + src; // "ATTTestClient" + ".MyClass::First+<GetStackStrings>d__8`1" => ATTTestClient.MyClass::First+<GetStackStrings>d__8`1
                            }
                            else if (!string.IsNullOrEmpty(a_memberName) && !src.EndsWith(a_memberName))
                            {
                                // The join rules for source and member name match TRACE_SRC, so
                                // both produce the same source text.
                                source = (!a_memberName.StartsWith(".") && !src.EndsWith("."))
                                    ? src + "." + a_memberName
                                    : src + a_memberName;
                            }
                            else
                            {
                                source = src;
                            }
                        }
                    }
                    catch { }
                }

                var log = FormatLog(ATLogEventType.Warning, ATLogLevel.Debug, ATLogHelper.FormatSource(source, a_filePath, a_lineNumber), ATLogHelper.FormatMessage(a_msg, a_params, false), a_memberName);
                // The handler text is prefixed "ASSERT " and always sent as a Warning, whatever
                // the message contains.
                DoLog(ATLogEventType.Warning, "ASSERT " + log);
            }
            catch { }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Log a message in the specified level.
        /// The message will be logged regardless of log level.
        /// </summary>
        /// <param name="a_logEventType">The log event type.</param>
        /// <param name="a_logLevel">The log level.</param>
        /// <param name="a_source">The source.</param>
        /// <param name="a_msg">The message.</param>
        private void Log(ATLogEventType a_logEventType, ATLogLevel a_logLevel, string a_source, ATFormatString a_msg)
        {
            // Despite the name, this overload calls LogDebug with popup = false. Because IsActive
            // is always true, nothing is filtered.
            LogDebug(a_logEventType, a_logLevel, a_source, false, a_msg);
        }

        /// <summary>
        /// Log a message in the debug level.
        /// The message will be logged only if the debug level is on.
        /// </summary>
        /// <param name="a_logEventType">The log event type.</param>
        /// <param name="a_logLevel">The log level.</param>
        /// <param name="a_source">The source.</param>
        /// <param name="a_popup">The flag specifies if message appears in GUI.</param>
        /// <param name="a_msg">The message.</param>
        private void LogDebug(ATLogEventType a_logEventType, ATLogLevel a_logLevel, string a_source, bool a_popup, ATFormatString a_msg)
        {
            try
            {
                // The message is formatted twice on this path: once here, with type, level and
                // source, and again in the public Log(type, popup, format), which prepends a
                // second header with no level and no source. For example, "12:00:00.000 ERR: " may
                // end up in front of "12:00:00.000 ERR LDebug: Src…".
                var log = FormatLog(a_logEventType, a_logLevel, a_source, ATFormatString.GetValueForLogging(a_msg, IsActive(ATLogLevel.Debug)));
                // The formatted text is passed as a format string with no arguments. That overload
                // therefore skips String.Format, so braces in the text do not throw.
                this.Log(a_logEventType, a_popup, log);
            }
            catch { }
        }

        /// <summary>
        /// Formats the specified message to log format.
        /// </summary>
        /// <param name="a_logEventType">The log event type.</param>
        /// <param name="a_logLevel">The log level.</param>
        /// <param name="a_source">The source.</param>
        /// <param name="a_msg">The message.</param>
        private string FormatLog(ATLogEventType a_logEventType, ATLogLevel? a_logLevel, string a_source, string a_msg, string a_memberName = null)
        {
            try
            {
                StringBuilder sb = new StringBuilder(200);
                // The timestamp uses local time with milliseconds and no date, for example
                // "14:03:07.125". Entries from different days cannot be told apart by this field
                // alone.
                sb.Append(DateTime.Now.ToString("HH:mm:ss.fff"));
                sb.Append(" ");
                switch (a_logEventType)
                {
                    case ATLogEventType.Information: sb.Append("INF"); break;
                    case ATLogEventType.Warning: sb.Append("WRN"); break;
                    case ATLogEventType.Error: sb.Append("ERR"); break;
                    // Auto and any other unmapped type print as "UNK".
                    default: sb.Append("UNK"); break;
                }

                if (a_logLevel != null)
                {
                    // The level name follows "L" directly, for example "LDebug" or "LDebugHigh".
                    // When the level is null, as on the plain Log(string…) paths, this part is
                    // omitted.
                    sb.Append(" L");
                    sb.Append(a_logLevel.ToString());
                }

                sb.Append(": ");

                // A null source appends nothing, so the header can end right after ": ".
                sb.Append(a_source);

                if (!string.IsNullOrEmpty(a_memberName))
                {
                    // The member name is skipped when the message already starts with it,
                    // case-insensitively. It is also skipped when the source already ends with it,
                    // so a source like "Dlg.Run" plus member "Run" does not become "Dlg.Run.Run".
                    var bAdd = (a_msg == null || !a_msg.StartsWith(a_memberName, StringComparison.InvariantCultureIgnoreCase));
                    if (bAdd && a_source != null && a_source.EndsWith(a_memberName, StringComparison.InvariantCultureIgnoreCase)) { bAdd = false; }
                    if (bAdd)
                    {
                        // A "." separator is added unless the member name already begins with one.
                        if (!a_memberName.StartsWith(".")) { sb.Append("."); }
                        sb.Append(a_memberName);
                    }
                }

                // The message goes on its own line, indented by four spaces and followed by a
                // newline. An empty or null message leaves a header-only line with no line break.
                if (a_msg?.Length > 0)
                {
                    sb.AppendLine();
                    sb.Append("    ");
                    sb.Append(a_msg);
                    sb.AppendLine();
                }

                return sb.ToString();
            }
            catch (Exception ex)
            {
                // Formatting failures return a marker text instead of throwing. The caller still
                // forwards a line to the handler.
                return "FAILED: Exception in " + GetType().Name + ".FormatLog: " + ex.Message;
            }
        }
        #endregion
    }
}
