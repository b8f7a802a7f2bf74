/*
 * Sets a UI culture on the calling thread and as the default for new threads; LoadAndSetLanguage
 * reapplies the current UI culture that way.
 */
using System.Globalization;
using System.Threading;

namespace CALBEREL.Atlas.Connection.SingleSignOn
{
	internal static class LanguageHelper
	{
		public static void LoadAndSetLanguage()
		{
			SetCultureToThreads(CultureInfo.CurrentUICulture);
		}

		public static void SetLanguage(CultureInfo a_cultureInfo)
		{
			SetCultureToThreads(a_cultureInfo);
		}

		private static void SetCultureToThreads(CultureInfo a_cultureInfo)
		{
			Thread.CurrentThread.CurrentUICulture = a_cultureInfo;
			CultureInfo.DefaultThreadCurrentUICulture = a_cultureInfo;
		}
	}
}
