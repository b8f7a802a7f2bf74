/*
 * Supplies the MAPI adapter's logging channel. Client processes get a shared log bridge that is
 * built when the class initializes. Other processes get a server log bridge that is created on
 * first access and then reused.
 */
using System;
using CALBEREL.Atlas.ExternalProcess;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    sealed class Log
    {
        private static Object m_csMAPI = 0x1;
        static private IATLoggingEx m_logMAPI;
        private static readonly IATLoggingEx CltLogBridge = new ATLogBridgeToATLoggingEx(
            ATLogFactory.GetOrCreateSharedLog("VDir", "CLTMAPI", "VDirCLTMAPI", ATLogLevelCategory.Stable));

        public static IATLoggingEx CLTMAPI
        {
            get
            {
                if (ATProcessInfo.IsClientProcess)
                {
                    return CltLogBridge;
                }

                // The field is checked once without the lock and again inside it, so several
                // threads calling at the same time create only one server bridge, and later calls
                // skip the lock.
                if (m_logMAPI == null)
                {
                    lock (m_csMAPI)
                    {
                        if (m_logMAPI == null)
                        {
                            m_logMAPI = new ATLogBridgeToATLoggingEx(ATLogFactory.GetOrCreateServerLog("VDir", "CLTMAPI"));
                        }
                    }
                }

                return m_logMAPI;
            }
        }
    }
}
