/*
 * A byte-sized weekday set with one bit per day, Sunday 1 through Saturday 64; Workday (62),
 * Weekend (65) and Day (127) are unions of those bits.
 */
using System;

namespace CALBEREL.Atlas.UserPresence.CalendarDatabase
{
	[Flags]
	public enum   DayOfWeekMask : byte
	{
		None = (byte)0,
		Sunday = (byte)1,
		Monday = (byte)2,
		Tuesday = (byte)4,
		Wednesday = (byte)8,
		Thursday = (byte)16,
		Friday = (byte)32,
		Saturday = (byte)64,
		Workday = Monday | Tuesday | Wednesday | Thursday | Friday,
		Weekend = Sunday | Saturday,
		Day = Workday | Weekend,
	}
}
