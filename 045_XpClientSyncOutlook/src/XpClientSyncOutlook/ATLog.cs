/*
 * Creates one shared client log the first time Write is read, installing
 * ATClientLogManagerUserRegistry as the log manager before the log is fetched.
 */
using CALBEREL.Atlas.Log;

namespace XpClientSyncOutlook
{
    internal static class ATLog
    {
        private static IATLog _logger;

        static ATLog()
        {
            // Needed to initialize Log module badly!
            ATLogManagerBase.Instance = new ATClientLogManagerUserRegistry();

            _logger = ATLogFactory.GetOrCreateClientLog("XpSyncOutlookRedemption");
        }

        internal static IATLog Write
        {
            get { return _logger; }
        }
    }
}
