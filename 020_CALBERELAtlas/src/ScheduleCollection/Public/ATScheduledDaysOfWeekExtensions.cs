/*
 * Helpers that translate between System.DayOfWeek and the ATScheduledDaysOfWeek flag set and step
 * from one day to another. Most helpers test flags with bitwise AND, so a value holding several
 * days is accepted, and which day then wins depends on each method's check order.
 */
using System;

namespace CALBEREL.Atlas.ScheduleCollection.Public
{
  public static class ATScheduledDaysOfWeekExtensions
  {
    /// <summary>
    /// Maps one weekday to its single flag; any value outside Sunday to Saturday gives Unknown.
    /// </summary>
    internal static ATScheduledDaysOfWeek GetAtDayOfWeek(this DayOfWeek day)
    {
      switch(day)
      {
        case DayOfWeek.Sunday: return ATScheduledDaysOfWeek.Sunday;
        case DayOfWeek.Monday: return ATScheduledDaysOfWeek.Monday;
        case DayOfWeek.Tuesday: return ATScheduledDaysOfWeek.Tuesday;
        case DayOfWeek.Wednesday: return ATScheduledDaysOfWeek.Wednesday;
        case DayOfWeek.Thursday: return ATScheduledDaysOfWeek.Thursday;
        case DayOfWeek.Friday: return ATScheduledDaysOfWeek.Friday;
        case DayOfWeek.Saturday: return ATScheduledDaysOfWeek.Saturday;
        default: return ATScheduledDaysOfWeek.Unknown;
      }
    }

    /// <summary>
    /// True when the flag set contains the weekday, so Monday|Friday matches both Monday and
    /// Friday; out-of-range weekdays give false.
    /// </summary>
    public static bool IsEqual(this ATScheduledDaysOfWeek flags, DayOfWeek other)
    {
      switch(other)
      {
        case DayOfWeek.Sunday: return (flags & ATScheduledDaysOfWeek.Sunday) != 0;
        case DayOfWeek.Monday: return (flags & ATScheduledDaysOfWeek.Monday) != 0;
        case DayOfWeek.Tuesday: return (flags & ATScheduledDaysOfWeek.Tuesday) != 0;
        case DayOfWeek.Wednesday: return (flags & ATScheduledDaysOfWeek.Wednesday) != 0;
        case DayOfWeek.Thursday: return (flags & ATScheduledDaysOfWeek.Thursday) != 0;
        case DayOfWeek.Friday: return (flags & ATScheduledDaysOfWeek.Friday) != 0;
        case DayOfWeek.Saturday: return (flags & ATScheduledDaysOfWeek.Saturday) != 0;
      }
      return false;
    }

    /// <summary>
    /// method will increment upon next day of the week and set all others to false
    /// </summary>
    public static ATScheduledDaysOfWeek Increment(this ATScheduledDaysOfWeek days)
    {
      // An empty value starts the week at Sunday, and only an exact Saturday ends it with Unknown.
      if((int)days == 0) { return ATScheduledDaysOfWeek.Sunday; }
      if(days == ATScheduledDaysOfWeek.Saturday) { return ATScheduledDaysOfWeek.Unknown; }
      uint day = (uint)days;
      // Shifts every set bit up one place, so several set days all move together rather than
      // collapsing to one day.
      day <<= 1;
      return (ATScheduledDaysOfWeek)day;
    }

    /// <summary>
    /// With several flags set, the first match in this Monday-to-Sunday order decides; for example,
    /// Monday|Friday yields Sunday.
    /// </summary>
    public static ATScheduledDaysOfWeek GetDayBevore(this ATScheduledDaysOfWeek day)
    {
      if((day & ATScheduledDaysOfWeek.Monday) != 0) { return ATScheduledDaysOfWeek.Sunday; }
      if((day & ATScheduledDaysOfWeek.Tuesday) != 0) { return ATScheduledDaysOfWeek.Monday; }
      if((day & ATScheduledDaysOfWeek.Wednesday) != 0) { return ATScheduledDaysOfWeek.Tuesday; }
      if((day & ATScheduledDaysOfWeek.Thursday) != 0) { return ATScheduledDaysOfWeek.Wednesday; }
      if((day & ATScheduledDaysOfWeek.Friday) != 0) { return ATScheduledDaysOfWeek.Thursday; }
      if((day & ATScheduledDaysOfWeek.Saturday) != 0) { return ATScheduledDaysOfWeek.Friday; }
      if((day & ATScheduledDaysOfWeek.Sunday) != 0) { return ATScheduledDaysOfWeek.Saturday; }
      return ATScheduledDaysOfWeek.Unknown;
    }

    /// <summary>
    /// Checks Sunday first, then Saturday down to Monday; for example, Monday|Friday yields
    /// Saturday, because Friday is tested before Monday.
    /// </summary>
    public static ATScheduledDaysOfWeek GetDayAfter(this ATScheduledDaysOfWeek day)
    {
      if((day & ATScheduledDaysOfWeek.Sunday) != 0) { return ATScheduledDaysOfWeek.Monday; }
      if((day & ATScheduledDaysOfWeek.Saturday) != 0) { return ATScheduledDaysOfWeek.Sunday; }
      if((day & ATScheduledDaysOfWeek.Friday) != 0) { return ATScheduledDaysOfWeek.Saturday; }
      if((day & ATScheduledDaysOfWeek.Thursday) != 0) { return ATScheduledDaysOfWeek.Friday; }
      if((day & ATScheduledDaysOfWeek.Wednesday) != 0) { return ATScheduledDaysOfWeek.Thursday; }
      if((day & ATScheduledDaysOfWeek.Tuesday) != 0) { return ATScheduledDaysOfWeek.Wednesday; }
      if((day & ATScheduledDaysOfWeek.Monday) != 0) { return ATScheduledDaysOfWeek.Tuesday; }
      return ATScheduledDaysOfWeek.Unknown;
    }

    /// <summary>
    /// Adds the flags to the caller's variable through ref; the receiver value itself is unchanged.
    /// </summary>
    public static void AddTo(this ATScheduledDaysOfWeek a_flags, ref ATScheduledDaysOfWeek a_days)
    {
      a_days |= a_flags;
    }
  }
}
