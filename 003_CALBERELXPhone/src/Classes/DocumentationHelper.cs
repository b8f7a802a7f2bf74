/*
 * Opens a help page: it checks the base URL and the resource id, builds a help URL for the current
 * UI culture, and starts that URL with Process.Start.
 */
using System;
using System.Diagnostics;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.XPhone.Classes
{
	public static class DocumentationHelper
	{
		public static void Open(string a_documentationUrl, int a_resourceId)
		{
			if (string.IsNullOrWhiteSpace(a_documentationUrl))
			{
				throw new ArgumentNullException(nameof(a_documentationUrl));
			}

			// A zero or negative id throws ArgumentNullException, the same exception type used for
			// a blank URL.
			if (a_resourceId <= 0)
			{
				throw new ArgumentNullException(nameof(a_resourceId));
			}

			Process.Start(ATHelpLookupServices.Instance.GetHelpUrl(a_resourceId, System.Threading.Thread.CurrentThread.CurrentUICulture, a_documentationUrl));
		}
	}
}
