/*
 * Exposes the configuration logger from XPLog through one static Main property.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone
{
	internal static class XPConfigLog
	{
		public static IATLog Main { get { return XPLog.Configuration; } }
	}
}
