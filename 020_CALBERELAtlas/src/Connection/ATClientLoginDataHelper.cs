/*
 * Splits a combined login name into domain and user name at the first backslash, and returns empty
 * strings instead of throwing.
 */
using System;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Connection
{
	/// <summary>
	/// Helper methods for client login data
	/// </summary>
	public static class ATClientLoginDataHelper
	{
		#region public methods
		/// <summary>
		/// Split a "domain\user" string into domain and username
		/// </summary>
		public static void ExtractDomainFromUsername(string a_userAndDomain, out string a_domain, out string a_username)
		{
			try
			{
				int domainIndex = a_userAndDomain.IndexOf('\\');

				if (domainIndex >= 0)
				{
					a_username = a_userAndDomain.Substring(domainIndex + 1);
					a_domain = a_userAndDomain.Substring(0, domainIndex);
				}
				else
				{
					a_username = a_userAndDomain;
					a_domain = String.Empty;
				}
			}
			catch (Exception ex)
			{
				AtlasCltLog.Connection.TRACE("Fehler in ExtractDomainFromUsername: {0} Fehler: {1}", new object[] { a_userAndDomain, ex });
				a_username = String.Empty;
				a_domain = String.Empty;
			}
		}
		#endregion public methods
	}
}
