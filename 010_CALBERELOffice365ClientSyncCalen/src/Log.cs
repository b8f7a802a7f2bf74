using CALBEREL.Atlas.Log;

namespace CALBEREL.Office365.ClientSync.Calendar
{
    /// <summary>
    /// Log of the Office365 calendar sync program.
    /// </summary>
    internal static class Log
    {
        /// <summary>
        /// The log manager has to be installed before the client log is created through it.
        /// </summary>
        static Log()
        {
            ATLogManagerBase.Instance = new ATClientLogManagerUserRegistry();
            Write = ATLogFactory.GetOrCreateClientLog("CALBEREL.Office365.ClientSync.Calendar", default(ATLogLevelCategory));
        }

        internal static IATLog Write { get; }
    }
}
