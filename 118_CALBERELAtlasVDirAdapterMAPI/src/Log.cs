/*
 * Picks the log sink for the MAPI adapter. A client process gets a shared log bridge that is built
 * once with the type. Any other process gets a server log that is created lazily on first access.
 */
using CALBEREL.Atlas.ExternalProcess;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    internal sealed class Log
    {
        #region members

        private static object m_csMAPI = new object();
        
        private static readonly IATLoggingEx CltLogBridge = new ATLogBridgeToATLoggingEx(ATLogFactory.GetOrCreateSharedLog("VDir", "CLTMAPI", "VDirCLTMAPI"));

        static private IATLoggingEx m_logMAPI = null;

        #endregion members

        /// <summary>
        /// Oeffentliche Log-Category fuer diese Anwendung.
        /// </summary>
        public static IATLoggingEx CLTMAPI
        {
            get
            {
                // The process check runs on every access, so client processes never create the
                // server log.
                if (ATProcessInfo.IsClientProcess)
                {
                    return CltLogBridge;
                }

                if (m_logMAPI == null)
                {
                    // Double-checked locking: the second null test inside the lock stops two
                    // threads from each creating a server log.
                    lock (m_csMAPI)
                    {
                        if (m_logMAPI == null)
                            m_logMAPI = new ATLogBridgeToATLoggingEx(ATLogFactory.GetOrCreateServerLog("VDir", "CLTMAPI"));
                    }
                }
                return m_logMAPI;
            }
        }
    }
}
