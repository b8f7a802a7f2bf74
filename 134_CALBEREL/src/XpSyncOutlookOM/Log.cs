/*
 * On first use, installs a client log manager as the process-wide instance and then fetches the
 * named client log once, which Write hands to every caller.
 */
using CALBEREL.Atlas.Log;

namespace  CALBEREL.XpSyncOutlookOM
{
    internal static class Log
    {
        private static IATLog _logger;

        /// <summary>
        /// Static Constructor
        /// </summary>
        static Log()
        {
            ATLogManagerBase.Instance = new ATClientLogManagerUserRegistry();
            Log._logger = ATLogFactory.GetOrCreateClientLog("XpSyncOutlookOM");
        }

        /// <summary>
        /// Writeable instance
        /// </summary>
        internal static IATLog Write => _logger;
    }
}
