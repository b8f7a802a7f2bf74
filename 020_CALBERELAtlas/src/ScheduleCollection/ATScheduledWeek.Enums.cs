/*
 * Holds the schedule enums: a weekday bit set and the kind of schedule event. Both are
 * data-contract enums, so members serialize by name.
 */
using CALBEREL.Atlas.Log;
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CALBEREL.Atlas.ScheduleCollection
{
    /// <summary>
    /// One power-of-two bit per day lets any combination of days fit in one value, and Unknown (0)
    /// is the empty set.
    /// </summary>
    [DataContract]
    [Flags]
    public enum ATDaysOfWeek
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Monday = 1,
        [EnumMember]
        Tuesday = 2,
        [EnumMember]
        Wednesday = 4,
        [EnumMember]
        Thursday = 8,
        [EnumMember]
        Friday = 16,
        [EnumMember]
        Saturday = 32,
        [EnumMember]
        Sunday = 64
    }


    [DataContract]
    public enum ATScheduleEventType
    {
        [EnumMember]
        Unknowen,
        [EnumMember]
        InSchedule,
        [EnumMember]
        OutOfSchedule,
        [EnumMember]
        TimeZoneChanged
    }
}
