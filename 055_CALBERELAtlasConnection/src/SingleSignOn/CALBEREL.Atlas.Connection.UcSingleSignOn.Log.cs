/*
 * Gives cached access to the connection-category client log, creating it on first use.
 */
namespace CALBEREL.Atlas.Connection.SingleSignOn
{
    using CALBEREL.Atlas.Log;

    internal sealed class Log
    {
        private static IATLog m_logConnection;

        public static IATLog Connection => m_logConnection ?? (m_logConnection = ATLogFactory.GetOrCreateClientLog("Atlas.LogCategory.Connection"));
    }
}
