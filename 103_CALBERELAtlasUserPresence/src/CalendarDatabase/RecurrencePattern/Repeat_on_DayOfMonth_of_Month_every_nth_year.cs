/*
 * Finds the next yearly occurrence on a fixed month and day. It adds n years, clamps the month to
 * the year's month count and the day to that month's length, and returns midnight. DayOfMonth and
 * Month default to today's values at construction.
 */
using System;
using System.Globalization;
using System.Linq;

namespace CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern
{
    class Repeat_on_DayOfMonth_of_Month_every_nth_year : RecurrenceCalculator
    {
        public int n
        { get; set; } = 1;

        public int DayOfMonth
        { get; set; } = DateTime.Now.Day;

        public int Month
        { get; set; } = DateTime.Now.Month;

        public Repeat_on_DayOfMonth_of_Month_every_nth_year() : base(RecurrenceType_t.Repeat_on_DayOfMonth_of_Month_every_nth_year)
        {
        }

        public override DateTime NextRecurrenceDate(DateTime previousRecurrence, Calendar cal)
        {
            if (n < 1) n = 1;
            if (DayOfMonth < 1) DayOfMonth = 1;

            DateTime nextRecur = cal.AddYears(previousRecurrence, n).Date;
            int year = cal.GetYear(nextRecur);
            int era = cal.GetEra(nextRecur);
            int maxMonthsInYear = cal.GetMonthsInYear(year, era);
            // Clamping example: Month 2 with DayOfMonth 29, in a year whose February has 28 days,
            // gives day 28. Month 13 in a 12-month year gives month 12.
            int month = Math.Min(Month, maxMonthsInYear);
            int maxDaysInMonth = cal.GetDaysInMonth(year, month, era);
            return cal.ToDateTime(year, month, Math.Min(DayOfMonth, maxDaysInMonth), 0, 0, 0, 0, era);
        }

        public override string ToString()
        {
            return (n == 1) ? ("On the " + DayOfMonth.th() + " day in the " + Month.th() + " month every year")
                : ("On the " + DayOfMonth.th() + " day in the " + Month.th() + " month every " + n.th() + " year");
        }
    }
}
