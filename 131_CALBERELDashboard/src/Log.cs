/*
 * Holds one shared Dashboard client log; IsDebugLevelEnabled looks that log up again on every
 * read.
 */
using CALBEREL.Atlas.Log;

namespace CALBEREL.Dashboard
{
    public static class Log
    {
        public static readonly IATLog Common = ATLogFactory.GetOrCreateClientLog("Dashboard");
        public static bool IsDebugLevelEnabled => ATLogFactory.GetOrCreateClientLog("Dashboard").IsLogEnabled(ATLogLevel.Debug);
    }
}
