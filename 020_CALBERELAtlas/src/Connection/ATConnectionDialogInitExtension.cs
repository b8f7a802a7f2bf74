/*
 * Fills blank Windows login fields of a connection dialog's login data from the Windows identity
 * running the process. Reading the identity never throws to the caller: any failure is only
 * traced, and the outputs then stay empty strings.
 */
using CALBEREL.Atlas.Log;
using System;
using System.Security.Principal;

namespace CALBEREL.Atlas.Connection
{
	/////////////////////////////////////////////////////////////////////////////
	// ATConnectionDialogInitExtension //
	/////////////////////////////////////////////////////////////////////////////

	public static class ATConnectionDialogInitExtension
	{
		/// <summary>
		/// The current identity is read only when the domain or the username is blank. Of the two
		/// values read, only the domain is written, and only when it was blank, so a domain the
		/// user entered is kept.
		/// </summary>
		public static void AddMissingDataFromWindows(this ATConnectionDialogInit a_dialogInit)
		{
			if (String.IsNullOrWhiteSpace(a_dialogInit.LoginData.WindowsDomain) ||
			    String.IsNullOrWhiteSpace(a_dialogInit.LoginData.WindowsUsername))
			{
				String windowsDomain;
				String windowsUsername;
				GetWindowsDataFromCurrentUser(out windowsDomain, out windowsUsername);

				if (String.IsNullOrWhiteSpace(a_dialogInit.LoginData.WindowsDomain))
				{
					a_dialogInit.LoginData.WindowsDomain = windowsDomain;
				}
			}
		}

		private static void GetWindowsDataFromCurrentUser(out String a_domain, out String a_username)
		{
			a_domain = String.Empty;
			a_username = String.Empty;
			try
			{
				var windowsIdentity = WindowsIdentity.GetCurrent();

				if (windowsIdentity != null)
				{
					var name = windowsIdentity.Name;

					ATClientLoginDataHelper.ExtractDomainFromUsername(name, out a_domain, out a_username);
				}
			}
			catch (Exception ex)
			{
				AtlasCltLog.Connection.TRACE(ex);
			}
		}
	}
}
