/*
 * Finds the next occurrence on the m-th matching weekday of every n-th month. NextRecurrenceDate
 * adds n months and reads the year, month and era back. It then gets the weekday of the month's
 * first day and passes it, with the month's length, to SelectDay, which the yearly variant also
 * calls.
 */
using System;
using System.Globalization;
using System.Linq;

namespace CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern
{
    class Repeat_on_mth_DayOfWeek_of_every_nth_month : RecurrenceCalculator
    {
        /// <summary>
        /// Repeat on every n-th month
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

        public Repeat_on_mth_DayOfWeek_of_every_nth_month() : base(RecurrenceType_t.Repeat_on_mth_DayOfWeek_of_every_nth_month)
        {
        }

        public override DateTime NextRecurrenceDate(DateTime previousRecurrence, Calendar cal)
        {
            if (n < 1) n = 1;
            DateTime nextRecur = cal.AddMonths(previousRecurrence, n).Date;
            int era = cal.GetEra(nextRecur);
            int year = cal.GetYear(nextRecur);
            int month = cal.GetMonth(nextRecur);
            int maxDaysInMonth = cal.GetDaysInMonth(year, month, era);
            DayOfWeek dowFirst = cal.GetDayOfWeek(cal.ToDateTime(year, month, 1, 0, 0, 0, 0, era));
            int day = SelectDay(this.DayOfWeekMask, m, dowFirst, maxDaysInMonth);
            return cal.ToDateTime(year, month, day, 0, 0, 0, 0, era);
        }

        /// <summary>
        /// Walks days 1 to the month's length, deriving each weekday from the first day's weekday,
        /// and counts the days the mask contains. First to Fourth stop at the matching count; any
        /// other occurrence value runs to month end and keeps the last match. If the month has no
        /// matching day, the result is 1.
        /// </summary>
        public static int SelectDay(DayOfWeekMask a_dayOfWeekMask, DayOfWeekInMonthOccurrence_t a_occurrence, DayOfWeek a_dowOfFirstDayOfThisMonth, int a_numberOfDaysInThisMonth)
        {
            int day = 1;
            int hitCount = 0;
            for (int d = 1; d <= a_numberOfDaysInThisMonth; d++)
            {
                // Example with a seven-day DAYS_PER_WEEK: the month starts on Wednesday (3) and
                // the mask is Monday. d = 6 gives (3 + 5) % 7 = 1, Monday, so Second returns 13.
                // In a 30-day month, a non-counted occurrence value returns 27.
                DayOfWeek dow = (DayOfWeek)(((int)a_dowOfFirstDayOfThisMonth + d - 1) % DAYS_PER_WEEK);
                if (a_dayOfWeekMask.Contains(dow))
                {
                    day = d;
                    hitCount++;
                    if ((a_occurrence == DayOfWeekInMonthOccurrence_t.First) && (hitCount == 1)
                        || (a_occurrence == DayOfWeekInMonthOccurrence_t.Second) && (hitCount == 2)
                        || (a_occurrence == DayOfWeekInMonthOccurrence_t.Third) && (hitCount == 3)
                        || (a_occurrence == DayOfWeekInMonthOccurrence_t.Fourth) && (hitCount == 4))
                        break;
                }
            }
            return day;
        }

        public override string ToString()
        {
            return (n <= 1) ? (string.Format("On the {0} {1} of every month", m, this.DayOfWeekMask))
                : (string.Format("On the {0} {1} of every {2} month", m, this.DayOfWeekMask, n.th()));
        }
    }
}
