using CALBEREL.Atlas.Log;

namespace CALBEREL.XPhone.View
{
    /// <summary>
    /// Instanz eines ATLog-Loggers, der für diese Assembly verwendet wird.
    /// </summary>
    internal static class Log
    {
        static Log()
        {
            // Created once in the static constructor so that every class in this assembly shares
            // the same client log.
            Write = ATLogFactory.GetOrCreateClientLog("CALBEREL.XPhone.View", ATLogLevelCategory.Common);
        }
        internal static IATLog Write { get; }
    }

}
