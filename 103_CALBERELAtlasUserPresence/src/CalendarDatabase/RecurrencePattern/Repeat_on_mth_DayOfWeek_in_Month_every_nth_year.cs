/*
 * Finds the next yearly occurrence on the m-th matching weekday of a fixed month. It adds n years
 * and clamps Month to the number of months in that year. It then finds the weekday of the month's
 * first day and lets SelectDay from the monthly variant pick the day, returning midnight in the
 * calendar's era.
 */
using System;
using System.Globalization;
using System.Linq;

namespace CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern
{
    class Repeat_on_mth_DayOfWeek_in_Month_every_nth_year : RecurrenceCalculator
    {
        /// <summary>
        /// Repeat every n-th year
        /// </summary>
        public int n
        { get; set; } = 1;

        /// <summary>
        /// Repeat on first, second, third, fourth, or last day of week in month
        /// </summary>
        public DayOfWeekInMonthOccurrence_t m
        { get; set; } = DayOfWeekInMonthOccurrence_t.First;

        /// <summary>
        /// Repeat on these days of week
        /// </summary>
        public DayOfWeekMask DayOfWeekMask
        { get; set; } = CalendarDatabase.DayOfWeekMask.Day;

        /// <summary>
        /// Repeat in this month.
        /// </summary>
        public int Month
        { get; set; } = 1;

        public Repeat_on_mth_DayOfWeek_in_Month_every_nth_year() : base(RecurrenceType_t.Repeat_on_mth_DayOfWeek_in_Month_every_nth_year)
        {
        }

        public override DateTime NextRecurrenceDate(DateTime previousRecurrence, Calendar cal)
        {
            if (n < 1) n = 1;
            // Adding whole years to the previous hit keeps only its year; the month and day come
            // from Month and SelectDay, not from the previous date.
            DateTime nextRecur = cal.AddYears(previousRecurrence, n).Date;
            int era = cal.GetEra(nextRecur);
            int year = cal.GetYear(nextRecur);
            int maxMonthsInYear = cal.GetMonthsInYear(year, era);
            // A Month above the year's month count, such as 13 in a 12-month year, becomes the
            // last month.
            int month = Math.Min(Month, maxMonthsInYear);
            int maxDaysInMonth = cal.GetDaysInMonth(year, month, era);
            DayOfWeek dowFirst = cal.GetDayOfWeek(cal.ToDateTime(year, month, 1, 0, 0, 0, 0, era));
            int day = Repeat_on_mth_DayOfWeek_of_every_nth_month.SelectDay(this.DayOfWeekMask, m, dowFirst, maxDaysInMonth);
            return cal.ToDateTime(year, month, day, 0, 0, 0, 0, era);
        }

        public override string ToString()
        {
            return (n <= 1)?(string.Format("On the {0} {1} in the {2} month every year", m, this.DayOfWeekMask, Month.th()))
                :(string.Format("On the {0} {1} in the {2} month every {3} year", m, this.DayOfWeekMask, Month.th(), n.th()));
        }
    }
}
