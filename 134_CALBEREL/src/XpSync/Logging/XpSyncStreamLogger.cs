/*
 * Formats log calls as single lines of the form LEVEL: message. and writes them to a
 * caller-supplied TextWriter. Every IATLog entry point funnels into the instance Writeln, which
 * first checks the configured level. It then hands off to a static writer that handles a null
 * stream or a null message. Parameters, caller information, event types and activity tracing are
 * accepted for the interface but not used. The writer is held for the logger's lifetime and
 * exposed through OutStream so subclasses can close or read it; this class itself never closes it.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Log.TraceListenerExtensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace CALBEREL.XpSync.Logging
{
    /// <summary>
    /// Logger that writes into text writer.
    /// </summary>
    public class XpSyncStreamLogger : IATLog
    {

        /// <summary>
        /// Error prefix.
        /// </summary>
        public const string ErrMessage = "ERR";

        /// <summary>
        /// Warning prefix.
        /// </summary>
        public const string WarnMessage = "WARN";

        /// <summary>
        /// Info prefix.
        /// </summary>
        public const string InfoMessage = "INFO";

        /// <summary>
        /// May be null; the static Writeln overloads then return without writing, so a logger built
        /// around a failed file open discards all output.
        /// </summary>
        private readonly TextWriter m_outStream;

        private ATLogLevel m_logLevel;

        public XpSyncStreamLogger(TextWriter a_outStream, ATLogLevel a_level)
        {
            m_outStream = a_outStream;
            // The level cannot change after construction; only LogLevel and IsLogEnabled read it.
            m_logLevel = a_level;
        }

        /// <summary>
        /// Sets the threshold to ATLogLevel.Debug, the level ASSERT always writes at, so asserts
        /// pass the check with this constructor.
        /// </summary>
        public XpSyncStreamLogger(TextWriter a_outStream)
            : this(a_outStream, ATLogLevel.Debug)
        {


        }



        #region --- IATLog implementation ---

        /// <see cref="IATLog.LogLevel"/>
        public ATLogLevel LogLevel
        {
            get
            {
                return m_logLevel;
            }
        }

        /// <see cref="IATLog.ASSERT"/>
        public void ASSERT(object a_msg, IEnumerable<object> a_params = null, bool? a_condition = null, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            // The condition is ignored, so the message is written whenever Debug passes the level
            // check, whether or not the assertion held.
            Writeln(ATLogLevel.Debug, a_msg);
        }

        /// <see cref="IATLog.ERROR(object)"/>
        public void ERROR(object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Error, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            Writeln(a_level, a_msg);
        }

        /// <see cref="IATLog.ERROR(Func{object})"/>
        public void ERROR(Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Error, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            Writeln(a_level, a_msgFunc);
        }

        /// <see cref="IATLog.INFO(object)"/>
        public void INFO(object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Information, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            Writeln(a_level, a_msg);
        }

        /// <see cref="IATLog.INFO(Func{object})"/>
        public void INFO(Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Information, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            Writeln(a_level, a_msgFunc);
        }

        /// <see cref="IATLog.IsLogEnabled(ATLogLevel)"/>
        public bool IsLogEnabled(ATLogLevel a_logLevel)
        {
            int mode = (int)m_logLevel;
            // Lower integer values count as more important. With the threshold at value 3, a
            // message at 2 or 3 is written and one at 4 is dropped.
            if ((int)a_logLevel <= mode)
            {
                return true;
            }

            return false;
        }

        /// <see cref="IATLog.StartTraceActivity"/>
        public IATActivityTracer StartTraceActivity(string a_activityName, Guid? a_guid = null)
        {
            // No tracer is created; callers receive null.
            return null;
        }

        /// <see cref="IATLog.TRACE"/>
        public void TRACE(object a_msg, IEnumerable<object> a_params = null, ATLogEventType a_type = ATLogEventType.Auto, ATLogLevel a_level = ATLogLevel.Debug, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            Writeln(a_level, a_msg);
        }

        /// <see cref="IATLog.TRACE(Func{object})"/>
        public void TRACE(Func<object> a_msgFunc, ATLogEventType a_type = ATLogEventType.Auto, ATLogLevel a_level = ATLogLevel.Debug, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            Writeln(a_level, a_msgFunc);
        }

        /// <see cref="IATLog.UseTraceActivity(Guid)"/>
        public IATActivityTracer UseTraceActivity(Guid a_guid)
        {
            return null;
        }

        /// <see cref="IATLog.WARNING(object)"/>
        public void WARNING(object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Warning, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            Writeln(a_level, a_msg);
        }

        /// <see cref="IATLog.WARNING(Func{object})"/>
        public void WARNING(Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Warning, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0)
        {
            Writeln(a_level, a_msgFunc);

        }

        protected void Writeln(ATLogLevel a_level, object a_msg)
        {
            // The level check runs before anything else, so a filtered message costs only this
            // comparison.
            if (false == IsLogEnabled(a_level))
            {
                return;
            }

            Writeln(OutStream, GetLogMessage(a_level), a_msg);
        }

        protected void Writeln(ATLogLevel a_level, Func<object> a_msgFunc)
        {
            if (false == IsLogEnabled(a_level))
            {
                return;
            }

            // The delegate is passed unevaluated, so it is only invoked after the level check
            // passes.
            Writeln(OutStream, GetLogMessage(a_level), a_msgFunc);
        }

        #endregion

        #region --- Protected methods ---

        /// <summary>
        /// Writes to text writer.
        /// </summary>
        protected static void Writeln(TextWriter outStream, string sLevel, Func<object> a_msgFunc)
        {
            if (null == outStream || String.IsNullOrEmpty(sLevel))
            {
                return;
            }

            if (null == a_msgFunc)
            {
                // A missing delegate is reported as a line of its own instead of being dropped.
                outStream.WriteLine(sLevel + ": no msg func provided.");
                return;
            }

            //try get log message
            string sMsg;
            try
            {
                // If the delegate throws or returns null, a line is still written with an empty
                // message, such as INFO: .
                var objMsg = a_msgFunc();

                if (objMsg != null)
                {
                    sMsg = objMsg.ToString();
                }
                else
                {
                    sMsg = "";
                }

            }
            catch
            {
                sMsg = "";

            }

            //log message
            outStream.WriteLine(sLevel + ": " + sMsg + ".");

        }


        /// <summary>
        /// Writes to text writer.
        /// </summary>
        protected static void Writeln(TextWriter outStream, string sLevel, object a_msg)
        {
            if (null == outStream || String.IsNullOrEmpty(sLevel))
            {
                return;
            }

            if (null == a_msg)
            {
                outStream.WriteLine(sLevel + ": no msg provided.");
                return;
            }

            // Example: level WARN and the message disk low give the line WARN: disk low. A period
            // is always appended.
            outStream.WriteLine(String.Format("{0}: {1}.", sLevel, a_msg));


        }



        /// <summary>
        /// Gets text for message log level.
        /// </summary>
        protected static string GetLogMessage(ATLogLevel a_logLevel)
        {
            int mode = (int)a_logLevel;

            int errMode = (int)ATLogLevel.Error;
            // Order matters: Error is tested before Warning, and every level whose value is above
            // Warning's is labelled INFO.
            if (mode <= errMode)
            {
                return ErrMessage;
            }

            int warnMode = (int)ATLogLevel.Warning;
            if (mode <= warnMode)
            {
                return WarnMessage;
            }

            return InfoMessage;
        }


        /// <summary>
        /// Flush logger.
        /// </summary>
        protected virtual bool Flush(TextWriter a_writer)
        {
            // The base has nothing to flush and reports success; XpSyncFileLogger overrides this
            // to flush a StreamWriter.
            return true;
        }

        #endregion


        #region --- Public properties ---

        /// <summary>
        /// Out stream.
        /// </summary>
        public TextWriter OutStream
        {
            get
            {
                // Read-only: the writer is set once in the constructor, so subclasses act on the
                // same instance that every write uses.
                return m_outStream;
            }
        }
        #endregion

    }
}
