using System.Xml.Serialization;

namespace CALBEREL.Atlas.RdpProxy
{
    /// <summary>
    ///   RdpProxy logging class.
    /// </summary>
    internal sealed class Log
    {
        private static Atlas.Log.IATLog m_log;

        /// <summary>
        ///   Returns the common log of the RdpProxy.
        /// </summary>
        /// <value>
        ///   The common log.
        /// </value>
        internal static Atlas.Log.IATLog Common
        {
            get
            {
                // The shared log is created lazily on first access; the check is unlocked, so two
                // first callers may each request it, and the factory's get-or-create returns the
                // shared instance.
                if (m_log == null)
                {
                    m_log = Atlas.Log.ATLogFactory.GetOrCreateSharedLog(RdpProxyCltDefines.Logging.LogModule, RdpProxyCltDefines.Logging.LogCategoryCommon, RdpProxyCltDefines.Logging.LogCategoryCommon,  Atlas.Log.ATLogLevelCategory.Common);
                } 

                return m_log;
            }
        }
    }
}
