/*
 * Kinds of schedule events; DataContract and EnumMember let them serialize by member name.
 */
using System.Runtime.Serialization;


namespace CALBEREL.Atlas.ScheduleCollection.Public
{
	[DataContract]
	public enum ATScheduleEventType
	{
		[EnumMember]
		Unknowen = 0,

		[EnumMember]
		InSchedule = 1,
		
		[EnumMember]
		OutOfSchedule = 2,

		[EnumMember]
		TimeZoneChanged = 3
	}
}
