/*
 * Creates one client logger for the whole program and shares it through Write; the static
 * constructor installs the user-registry log manager first.
 */
using CALBEREL.Atlas.Log;

namespace CALBEREL.XpSyncOutlookDotNet
{
    internal static class Log
    {
        private readonly static IATLog _logger;

        static Log()
        {
            ATLogManagerBase.Instance = new ATClientLogManagerUserRegistry();            
            _logger = ATLogFactory.GetOrCreateClientLog("XpSyncOutlook",ATLogLevelCategory.Common);
        }

        internal static IATLog Write => _logger;
    }

}
