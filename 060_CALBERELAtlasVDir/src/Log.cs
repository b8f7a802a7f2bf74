/*
 * Provides a lazily created, shared logger for the "VDir" server log, "General" category. It is
 * built once under a lock with a second null check, so concurrent first readers share one
 * instance.
 */
namespace CALBEREL.Atlas.VDir
{
    public sealed class Log
    {
        private static CALBEREL.Atlas.Log.IATLoggingEx m_logCommon;

        public static CALBEREL.Atlas.Log.IATLoggingEx Common
        {
            get
            {
                if ((m_logCommon == null)) {
                    lock (m_csCommon) {
                        if ((m_logCommon == null)) {
                            m_logCommon = new CALBEREL.Atlas.Log.ATLogBridgeToATLoggingEx(CALBEREL.Atlas.Log.ATLogFactory.GetOrCreateServerLog("VDir", "General"));
                        }
                    }
                }
                return m_logCommon;
            }
        }
        /// <summary>
        /// The static initializer runs before Common is first read, so the lock object is never
        /// null there.
        /// </summary>
        private static object m_csCommon = 1;
    }
}
