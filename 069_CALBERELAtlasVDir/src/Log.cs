/*
 * Lazily creates the one logger shared by the VDir code on the first read of Common, wrapping the
 * server log for "VDir" and "General" in a bridge to IATLoggingEx. Later reads return the cached
 * instance.
 */
namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Helper class to provide access to logger
    /// </summary>
    internal sealed class Log
    {
        #region Private fields

        private static object m_csCommon = new object();
        private static CALBEREL.Atlas.Log.IATLoggingEx m_logCommon = null;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the Logger
        /// </summary>
        public static CALBEREL.Atlas.Log.IATLoggingEx Common
        {
            get
            {
                // The first check lets reads skip the lock once the logger exists.
                if (m_logCommon == null)
                {
                    lock (m_csCommon)
                    {
                        // The second check stops a thread that waited on the lock from creating a
                        // second logger.
                        if (m_logCommon == null)
                        {
                            m_logCommon = new CALBEREL.Atlas.Log.ATLogBridgeToATLoggingEx(CALBEREL.Atlas.Log.ATLogFactory.GetOrCreateServerLog("VDir", "General"));
                        }
                    }
                }
                return m_logCommon;
            }
        }
        #endregion Public Properties
    }
}
