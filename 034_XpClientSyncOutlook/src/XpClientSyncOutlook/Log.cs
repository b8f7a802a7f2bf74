/*
 * Routes the program's messages to the console and, except for Write, also to a shared client log
 * at INFO or ERROR level. ATLog sets up that client log once, on first use.
 */
using System;
using CALBEREL.Atlas.Log;

namespace XpClientSyncOutlook
{
    internal static class Log
    {
        /// <summary>
        /// Console only: text written here never reaches the client log.
        /// </summary>
        public static void Write(string a_text)
        {
            Console.Write(a_text);
        }

        public static void WriteLine(string a_text)
        {
            ATLog.Write.INFO(a_text);
            Console.WriteLine(a_text);
        }

        // Add error output to calendar sync tool
        public static void WriteErrorLine(string a_text)
        {
            ATLog.Write.ERROR(a_text);
            Console.WriteLine(a_text);
        }

        public static void WriteLine()
        {
            ATLog.Write.INFO("");
            Console.WriteLine();
        }
    }

    internal static class ATLog
    {
        /// <summary>
        /// Installs the log manager before fetching the named client log; both steps run once, the
        /// first time ATLog.Write is read.
        /// </summary>
        static ATLog()
        {
            ATLogManagerBase.Instance = new ATClientLogManagerUserRegistry();
            _logger = ATLogFactory.GetOrCreateClientLog("XpSyncOutlookRedemption64", ATLogLevelCategory.Undefined);
        }

        static IATLog _logger;
        internal static IATLog Write { get { return _logger; } }
    }
}
