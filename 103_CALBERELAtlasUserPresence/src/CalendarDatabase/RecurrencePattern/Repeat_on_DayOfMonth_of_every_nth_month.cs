/*
 * Finds the next occurrence on a fixed day of every n-th month. It adds n months, reads the
 * resulting year, month and era back from the calendar, clamps the day to that month's length and
 * returns midnight. Values below 1 for n and DayOfMonth are rewritten to 1.
 */
using System;
using System.Globalization;
using System.Linq;

namespace CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern
{
    class Repeat_on_DayOfMonth_of_every_nth_month : RecurrenceCalculator
    {
        /// <summary>
        /// Every n-th month
        /// </summary>
        public int n
        { get; set; } = 1;

        public int DayOfMonth
        { get; set; } = DateTime.Now.Day;

        public Repeat_on_DayOfMonth_of_every_nth_month() : base(RecurrenceType_t.Repeat_on_DayOfMonth_of_every_nth_month)
        {
        }

        public override DateTime NextRecurrenceDate(DateTime previousRecurrence, Calendar cal)
        {
            if (n < 1) n = 1;
            if (DayOfMonth < 1) DayOfMonth = 1;

            DateTime nextRecur = cal.AddMonths(previousRecurrence, n).Date;
            int era = cal.GetEra(nextRecur);
            int year = cal.GetYear(nextRecur);
            int month = cal.GetMonth(nextRecur);
            int maxDaysInMonth = cal.GetDaysInMonth(year, month, era);
            // Example: DayOfMonth 31 landing in a 30-day month gives day 30, and int.MaxValue
            // gives the month's last day.
            return cal.ToDateTime(year, month, Math.Min(DayOfMonth, maxDaysInMonth), 0, 0, 0, 0, era);
        }

        public override string ToString()
        {
            return (n == 1)?("On the "+DayOfMonth.th()+" day of every month")
                :("On the "+DayOfMonth.th()+" day of every "+n.th()+" month");
        }
    }
}
