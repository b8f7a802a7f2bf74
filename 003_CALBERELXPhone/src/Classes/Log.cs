/*
 * Shared client log named "XPhone.Common" at the Info category, obtained once from ATLogFactory.
 */
using CALBEREL.Atlas.Log;

namespace CALBEREL.XPhone.Classes
{
	internal static class Log
	{
		public static readonly IATLog Common =
			ATLogFactory.GetOrCreateClientLog("XPhone.Common", ATLogLevelCategory.Info);
	}
}
