/*
 * Writes log entries as single lines to a TextWriter supplied by the caller. Both Writeln
 * overrides first drop levels that IsLogEnabled rejects. They then pass the level text from
 * GetLogMessage, together with either a message object or a message factory, to the static
 * writers. Each writer produces a line of the form "LEVEL: message.". The factory form runs the
 * factory only for enabled levels, and turns a thrown exception or a null result into an empty
 * message.
 */
using System;
using CALBEREL.Atlas.Log;
using System.IO;

namespace CALBEREL.Office365.CalendarSync.Logging
{
    /// <summary>
    /// A log writer implementation that logs into a stream object (e.g. memory, file, console)
    /// </summary>
    public class O365StreamLogger : O365LoggerBase
    {
        private readonly TextWriter m_outStream;

        public O365StreamLogger(TextWriter a_outStream, ATLogLevel a_level)
            : base(a_level)
        {
            // The writer is only written to here and is never disposed by this class.
            m_outStream = a_outStream;
        }

        public O365StreamLogger(TextWriter a_outStream)
            : this(a_outStream, DefaultLogLevel)
        {
        }

        protected override void Writeln(ATLogLevel a_level, object a_msg)
        {
            if (!IsLogEnabled(a_level))
            {
                return;
            }

            WritelLine(OutStream, GetLogMessage(a_level), a_msg);
        }

        protected override void Writeln(ATLogLevel a_level, Func<object> a_msgFunc)
        {
            if (!IsLogEnabled(a_level))
            {
                return;
            }

            WriteLine(OutStream, GetLogMessage(a_level), a_msgFunc);
        }

        protected static void WriteLine(TextWriter outStream, string sLevel, Func<object> a_msgFunc)
        {
            // An empty level text writes nothing at all.
            if (string.IsNullOrEmpty(sLevel)) {
                return;
            }

            if (a_msgFunc == null)
            {
                // A null factory still produces a placeholder line at this level.
                outStream.WriteLine(sLevel + ": no msg func provided.");
                return;
            }

            var sMessage = "";
            try
            {
                // An exception from the factory is swallowed, which leaves a line of the form
                // "LEVEL: .".
                var oMessage = a_msgFunc();
                if (oMessage != null)
                {
                    sMessage = oMessage.ToString();
                }
                else
                {
                    sMessage = "";
                }
            }
            catch
            {
                sMessage = "";
            }
            outStream.WriteLine(sLevel + ": " + sMessage + ".");
        }

        protected static void WritelLine(TextWriter outStream, string sLevel, Object a_msg)
        {
            if (string.IsNullOrEmpty(sLevel))
            {
                return;
            }

            if (a_msg == null)
            {
                outStream.WriteLine(sLevel + ": no msg provided.");
                return;
            }

            // string.Format renders the message through its ToString and appends the closing
            // period.
            outStream.WriteLine(string.Format("{0}: {1}.", sLevel, a_msg));
        }

        protected virtual bool Flush(TextWriter a_writer)
        {
            return true;
        }

        public TextWriter OutStream
        {
            get { return m_outStream; }
        }
    }
}
