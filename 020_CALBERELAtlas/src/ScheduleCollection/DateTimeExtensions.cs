/*
 * Extension helpers that return a date's first instant and its last tick, one tick before the next
 * midnight.
 */
using System;

namespace CALBEREL.Atlas.ScheduleCollection
{
  internal static class DateTimeExtensions
  {
    internal static DateTime StartOfDay(this DateTime a_date)
    {
      return a_date.Date;
    }

    internal static DateTime EndOfDay(this DateTime a_date)
    {
      return a_date.Date.AddDays(1).AddTicks(-1);
    }
  }
}
