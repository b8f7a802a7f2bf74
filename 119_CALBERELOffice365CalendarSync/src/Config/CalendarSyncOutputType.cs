/*
 * Output types are bit flags, so several can be set together; Disabled is the empty set.
 */
using System;

namespace CALBEREL.Office365.CalendarSync.Config
{
	[Flags]
	public enum CalendarSyncOutputType
	{
		Disabled		= 0x00000000,
		UserPresence		= 0x00000001,
		XMLFile				= 0x00000002,
	}

	public class CalendarSyncOutput
	{
		/// <summary>
		/// Tests one flag with a bitwise AND; set 3 (UserPresence|XMLFile) with XMLFile (2) gives
		/// 2, so true.
		/// </summary>
		public static bool IsOutputTypeEnabled(CalendarSyncOutputType a_outputTypesSet, CalendarSyncOutputType a_outputType)
		{
			var i = (int)a_outputType;
			var r = (int)a_outputTypesSet & i;

			if (0 != r)
				return true;

			return false;
		}

		public static bool IsOutputEnabled(CalendarSyncOutputType a_outputTypesSet)
		{
			if (CalendarSyncOutputType.Disabled == a_outputTypesSet)
				return false;

			return true;
		}

		public static bool IsOutputDisabled(CalendarSyncOutputType a_outputTypesSet)
		{
			return !IsOutputEnabled(a_outputTypesSet);
		}
	}
}
