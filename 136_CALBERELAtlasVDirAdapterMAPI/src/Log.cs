/*
 * Supplies the CLTMAPI log for the adapter. In a client process, every call returns one shared log
 * bridge created with the type. In any other process, a server log is created on first use and
 * then cached.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.ExternalProcess;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    internal sealed class Log: object
    {
        static private IATLoggingEx m_logMAPI;

        /// <summary>
        /// Serves only as a lock object. The second null check inside the lock makes concurrent
        /// first calls create just one server log.
        /// </summary>
        static private object m_csMAPI = 1;

        public static IATLoggingEx CLTMAPI
        {
            get
            {
                if (ATProcessInfo.IsClientProcess)
                {
                    return CltLogBridge;
                }
                else
                if (m_logMAPI == null)
                {
                    lock (m_csMAPI)
                    {
                        if (m_logMAPI == null) 
                        {
                            m_logMAPI = new ATLogBridgeToATLoggingEx(ATLogFactory.GetOrCreateServerLog(
                                "VDir",
                                "CLTMAPI"
                            ));
                        }
                    }
                }
                return m_logMAPI;
            }
        }
        /// <summary>
        /// Initialized with the type, so this shared log is created even in processes that never
        /// take the client branch.
        /// </summary>
        private static readonly IATLoggingEx CltLogBridge = new ATLogBridgeToATLoggingEx(
            ATLogFactory.GetOrCreateSharedLog(
                "VDir",
                "CLTMAPI",
                "VDirCLTMAPI",
                default(ATLogLevelCategory)
            )
        );
    }
}
