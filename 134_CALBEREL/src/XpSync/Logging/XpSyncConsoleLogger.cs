using System;
using CALBEREL.Atlas.Log;

namespace CALBEREL.XpSync.Logging
{
    /// <summary>
    /// Debug logger writing to the console.
    /// </summary>
    public class XpSyncConsoleLogger : XpSyncStreamLogger, IXpSyncLogEx
    {
        public XpSyncConsoleLogger(ATLogLevel a_level)
            : base(Console.Out, a_level)
        {
        }

        public XpSyncConsoleLogger()
            : base(Console.Out)
        {
        }

        /// <see cref="IXpSyncLogEx.Clone"/>
        public IXpSyncLogEx Clone()
        {
            return new XpSyncConsoleLogger(LogLevel);
        }

        /// <see cref="IXpSyncLogEx.Close"/>
        public void Close()
        {
            OutStream.Flush();
        }

        /// <summary>
        /// Keeps the console open until the user has read the output: waits for a line (returns at once when there is
        /// no input).
        /// </summary>
        public void WaitForFinish(string a_msg)
        {
            if (a_msg != null)
                OutStream.WriteLine(a_msg);
            Console.ReadLine();
        }
    }
}
