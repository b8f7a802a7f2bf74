/*
 * Logs to a text file opened at construction. CreateTextfile asks O365LogHelper for a path built
 * from "EwsTest" and opens a StreamWriter on it. It gives null instead of throwing when the path
 * is empty or the file cannot be opened. Dispose and the finalizer both end in Close, which
 * flushes and closes that stream. Flush is overridden to flush only when the writer really is a
 * StreamWriter, and it always reports true.
 */
using System;
using System.IO;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Office365.CalendarSync.Logging
{
    /// <summary>
    /// DEFAULT: create/truncate file
    /// if a file with same name already exists and is locked by an another
    /// process then the new logger will get no stream!
    /// so consider your scenario and add a new timestamp to its filename
    /// </summary>
    public class O365FileLogger : O365StreamLogger, IO365LogEx, IDisposable
    {
        public O365FileLogger(ATLogLevel a_level)
            : base(CreateTextfile(), a_level)
        {
        }

        public O365FileLogger()
            : base(CreateTextfile(),ATLogLevel.DebugHigh)
        {
        }

        ~O365FileLogger()
        {
            Dispose();
        }

        public void Dispose()
        {
            Close();
        }

        public void Close()
        {
            try
            {
                // Guards against the null writer that CreateTextfile gives on failure. Any
                // exception while closing is swallowed, so the finalizer does not throw.
                if (OutStream != null)
                {
                    OutStream.Flush();
                    OutStream.Close();
                    OutStream.Dispose();
                }
            }
            catch
            {
            }
        }

        #region IO365LogEx
        /// <summary>
        /// Gives null, so TryGetClone hands back null for a file logger instead of the logger
        /// itself.
        /// </summary>
        public IO365LogEx Clone()
        {
            return null;
        }

        public bool Open()
        {
            try
            {
                return true;
            }
            catch
            {
            }

            return false;
        }

        protected override bool Flush(TextWriter writer)
        {

            try
            {
                var sw = writer as StreamWriter;
                if (sw != null)
                    sw.Flush();
            }
            catch
            {

            }

            return true;
        }
        #endregion

        #region helper
        protected static StreamWriter CreateTextfile()
        {
            var ret= CreateTextfile(O365LogHelper.CreateTestFullpath("EwsTest"));
            return ret;
        }

        protected static StreamWriter CreateTextfile(string path)
        {
            if(string.IsNullOrEmpty(path))
            {
                return null;
            }

            try
            {
                return new StreamWriter(path);
            }
            catch
            {

            }

            return null;
        }
        #endregion
    }
}
