/*
 * Chooses the logger for the current process: the external-process helper log when running
 * externally, a shared client log bridge in a client process, and otherwise a lazily created
 * server log.
 */
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.VDir
{
	internal sealed class Log
	{
		private static readonly IATLoggingEx CltLogBridge = new ATLogBridgeToATLoggingEx(ATLogFactory.GetOrCreateSharedLog("VDir", "", "VDirDirectorySearch", default(ATLogLevelCategory)));

		private static object m_csModule = 1;
		private static IATLoggingEx m_logModule;

		public static IATLoggingEx Common
		{
			get
			{
				if (Atlas.ExternalProcess.ATProcessInfo.IsInExternalProcess)
				{
					return ExternalProcess.Process.ATExternalProcessLogHelper.Log;
				}

				if (Atlas.ExternalProcess.ATProcessInfo.IsClientProcess)
				{
					return CltLogBridge;
				}

				// The check is repeated inside the lock on m_csModule, a boxed object used only as
				// a lock, so the server log bridge is created once even when several threads read
				// Common together.
				if (null == m_logModule)
				{
					lock (m_csModule)
					{
						if (null == m_logModule)
						{
							m_logModule = new ATLogBridgeToATLoggingEx(ATLogFactory.GetOrCreateServerLog("VDir", "General"));
						}
					}
				}

				return m_logModule;
			}
		}
	}
}
