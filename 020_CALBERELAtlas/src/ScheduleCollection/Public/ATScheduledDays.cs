/*
 * Weekdays as single bits plus time ranges: Monday | Friday is 34, and Unknown (0) means no day.
 */
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.ScheduleCollection.Public
{
	[Flags]
	public enum ATScheduledDaysOfWeek
	{
		Unknown = 0,
		Sunday = 1,
		Monday = 2,
		Tuesday = 4,
		Wednesday = 8,
		Thursday = 16,
		Friday = 32,
		Saturday = 64
	}

	public interface IATScheduledDays : IEquatable<IATScheduledDays>
	{
		ATScheduledDaysOfWeek Days { get; }
		IReadOnlyList<IATScheduledTime> Times { get; }
	}
}
