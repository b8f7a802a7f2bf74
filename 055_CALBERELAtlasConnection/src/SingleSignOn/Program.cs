/*
 * Entry point of the single sign-on tray process. It registers the resource language inspector and
 * credential cleanup, opens the SSO service, shows the tray icon and runs a message loop without a
 * main form. The loop ends when Application.Exit is called, which the AllConnectionsClosed handler
 * does; the service is then closed and the tray icon is hidden and disposed.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.Connection.SingleSignOn
{
	internal static class Program
	{
		private static ATClientResourceLanguageSingle m_resourceLanguageInspector;

		[STAThread]
		private static void Main()
		{
			try
			{
				m_resourceLanguageInspector = new ATClientResourceLanguageSingle();
				ATResourceServices.SetResourceLanguageInspector(m_resourceLanguageInspector);

				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);

				CredentialCleanUp.RegisterRemoveCredentials();

				RunService();
			}
			catch
			{
			}
		}

		private static void RunService()
		{
			SsoNotifyIconWrapper ssoNotifyIconWrapper = null;
			try
			{
				AtlasCltLog.Common.TRACE("Start...");

				SsoServiceStarter.Open();

				SsoServiceStarter.AllConnectionsClosed += SsoServiceStarter_AllConnectionsClosed;

				ssoNotifyIconWrapper = new SsoNotifyIconWrapper();

				// With no main form, this returns only after Application.Exit, such as from
				// SsoServiceStarter_AllConnectionsClosed.
				Application.Run();

				var stopWatch = Stopwatch.StartNew();

				AtlasCltLog.Common.TRACE("Start: SsoServiceStarter.Closing...");
				SsoServiceStarter.Close();
				AtlasCltLog.Common.TRACE("Start: SsoServiceStarter.Closed after {0} ms.", stopWatch.ElapsedMilliseconds);
			}
			catch (Exception exception)
			{
				AtlasCltLog.Connection.TRACE(exception);
			}
			finally
			{
				if (ssoNotifyIconWrapper != null)
				{
					ssoNotifyIconWrapper.Hide();
					ssoNotifyIconWrapper.Dispose();
					ssoNotifyIconWrapper = null;
				}
			}
		}

		private static void SsoServiceStarter_AllConnectionsClosed(object a_sender, EventArgs a_e)
		{
			AtlasCltLog.Connection.TRACE("Alle Verbindungen zum UCSingleSignOn geschlossen. Beende UCSingleSignOn...");
			Application.Exit();
		}
	}
}
