/*
 * A single time range given by Start and End.
 */
using System;

namespace CALBEREL.Atlas.ScheduleCollection.Public
{
	public interface IATScheduledTime
	{
		DateTime Start { get; }
		DateTime End { get; }
	}
}
