/*
 * Provides the module-wide log, set up once by a static constructor, plus a helper that writes raw
 * text to the console.
 */
using CALBEREL.Atlas.Log;
using System;

namespace CALBEREL.XpSyncOutlookEWS
{
    static class Log
    {
        /// <summary>
        /// The registry-based log manager must be installed before GetOrCreateClientLog runs, so
        /// that the client log is created by that manager.
        /// </summary>
        static Log()
        {
            CALBEREL.Atlas.Log.ATLogManagerBase.Instance = new CALBEREL.Atlas.Log.ATClientLogManagerUserRegistry();
            EWSOutlookSync = CALBEREL.Atlas.Log.ATLogFactory.GetOrCreateClientLog("CALBEREL.XpSyncOutlookEWS", default(ATLogLevelCategory));
        }

        //---------------------------------------------------------------------
        internal static CALBEREL.Atlas.Log.IATLog EWSOutlookSync { get; }

        public static void WriteConsole(string a_text)
        {
            // Write adds no line break, so callers include their own.
            System.Console.Write(a_text);
        }
    }
}
