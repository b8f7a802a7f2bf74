/*
 * Starts a helper executable that sits in the application's base directory. If the file is
 * missing, or anything throws, the problem is logged and the caller never sees an exception.
 */
using System;
using System.Diagnostics;
using System.IO;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;

namespace CALBEREL.XPhone.Classes
{
	public static class AddInHelper
	{
		private static readonly IATLog s_log = ATLogFactory.GetOrCreateClientLog("XPhoneClient", ATLogLevelCategory.Info);

		private const string ForceAddInLoadExe = "Outlook.ForceAddInLoad.App.exe";

		public static void ForceOutlookAddInLoad()
		{
			try
			{
				// The path is built from the AppDomain's ApplicationBase, not the current working
				// directory, so the result is the same wherever the process was started from.
				string exePath = GetForceAddInLoadExePath();
				if (File.Exists(exePath))
				{
					// No arguments are passed, and the call returns as soon as the process has
					// started, without waiting for it to exit.
					ExecuteProcess(exePath, null);
				}
				else
				{
					s_log.ERROR(string.Format("{0} not found.", AddInHelper.ForceAddInLoadExe));
				}
			}
			catch (Exception ex)
			{
				s_log.ERROR(ex);
			}
		}

		private static string GetForceAddInLoadExePath()
		{
			return Path.Combine(GetBasePath(), ForceAddInLoadExe);
		}

		private static string GetBasePath()
		{
			return AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
		}

		private static void ExecuteProcess(string a_processName, string a_argument)
		{
			ProcessStartInfo processStartInfo = new ProcessStartInfo(a_processName, a_argument);
			// With UseShellExecute off, the file is started directly as an executable rather than
			// being handed to the shell.
			processStartInfo.UseShellExecute = false;
			Process process = Process.Start(processStartInfo);
			// Only the local Process handle is released here; the launched program keeps running.
			ATCSServices.SafeDispose(process);
		}
	}
}
