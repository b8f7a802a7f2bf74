/*
 * A named period from Start to End, with an Annual flag.
 */
using System;

namespace CALBEREL.Atlas.ScheduleCollection.Public
{
	public interface IATScheduledExclusion
	{
		Guid ID { get; }
		string Name { get; }
		string Description { get; } 
		DateTime Start { get; }
		DateTime End { get; }
		bool Annual { get; }
	}
}
