/*
 * Provides the calendar sync log. The static constructor first installs a client log manager and
 * then creates the named client log that every Office365CalendarSync access returns.
 */
using System.Runtime.ConstrainedExecution;

using CALBEREL.Atlas.Log;


namespace CALBEREL.Office365.CalendarSync
{
    /// <summary>
    /// Encapsulates access to the calendar sync log.
    /// </summary>
    internal static class Log
    {
        static Log()
        {
            ATLogManagerBase.Instance = new ATClientLogManagerUserRegistry();
            Office365CalendarSync = ATLogFactory.GetOrCreateClientLog("CALBEREL.Office365.ClientSync.CalendarSync", default(ATLogLevelCategory));
        }

        internal static IATLog Office365CalendarSync
        {
            get;
        }
    }
}
