/*
 * Reuses the weekly calculator with a fixed one-week interval and Monday through Friday as the
 * days.
 */
using System;

namespace CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern
{
    class Repeat_every_workingday : Repeat_on_DaysOfWeek_of_every_nth_week
    {
        public Repeat_every_workingday() : base(RecurrenceType_t.Repeat_every_workingday)
        {
            n = 1;
            DaysOfWeek = new DayOfWeek[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday };
        }
    }
}
