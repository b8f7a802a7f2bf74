// Stand-in for the EWS managed API (Exchange is a server that is not here): recurrence patterns as data, and the
// rule each one gives for the days of its series, which a calendar view uses to expand a recurring master into
// its occurrences (weeks start on Sunday; an end date counts inclusive).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum DayOfTheWeek { Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, Day, Weekday, WeekendDay }

    public enum DayOfTheWeekIndex { First, Second, Third, Fourth, Last }

    public enum Month { January = 1, February, March, April, May, June, July, August, September, October, November, December }

    public sealed class DayOfTheWeekCollection : List<DayOfTheWeek>
    {
        public DayOfTheWeekCollection() { }

        public DayOfTheWeekCollection(IEnumerable<DayOfTheWeek> days) : base(days) { }
    }

    public abstract class Recurrence
    {
        public DateTime StartDate { get; set; }

        /// <summary>
        /// EndDate and NumberOfOccurrences can both be set here, and Days stops at whichever limit
        /// comes first. In the library, setting either one clears the other.
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// A count below 1 is accepted here and yields no days at all, whereas the library's setter
        /// throws for it.
        /// </summary>
        public int? NumberOfOccurrences { get; set; }

        public bool HasEnd => EndDate.HasValue || NumberOfOccurrences.HasValue;

        /// <summary>Whether the series has an instance on this day.</summary>
        protected abstract bool OccursOn(DateTime day);

        /// <summary>The days of the series from StartDate up to the day of 'last', within its end date or count.</summary>
        internal IEnumerable<DateTime> Days(DateTime last)
        {
            int count = 0;
            for (DateTime day = StartDate.Date; day <= last.Date; day = day.AddDays(1))
            {
                if ((EndDate.HasValue && day > EndDate.Value.Date) || (NumberOfOccurrences.HasValue && count >= NumberOfOccurrences.Value))
                    yield break;
                if (!OccursOn(day))
                    continue;
                count++;
                yield return day;
            }
        }

        protected int DaysFromStart(DateTime day) => (day - StartDate.Date).Days;

        protected int MonthsFromStart(DateTime day) => (day.Year - StartDate.Year) * 12 + day.Month - StartDate.Month;

        protected static bool Every(int steps, int interval) => steps % Math.Max(interval, 1) == 0;

        /// <summary>A day of month past the month's end falls on its last day.</summary>
        protected static bool IsDayOfMonth(DateTime day, int dayOfMonth) => day.Day == Math.Min(dayOfMonth, DateTime.DaysInMonth(day.Year, day.Month));

        protected static bool IsDay(DateTime day, DayOfTheWeek dayOfTheWeek) => dayOfTheWeek switch
        {
            DayOfTheWeek.Day => true,
            DayOfTheWeek.Weekday => day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday,
            DayOfTheWeek.WeekendDay => day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday,
            _ => (int)day.DayOfWeek == (int)dayOfTheWeek,
        };

        /// <summary>E.g. the second Tuesday or the last weekday of the day's month.</summary>
        protected static bool IsRelativeDay(DateTime day, DayOfTheWeek dayOfTheWeek, DayOfTheWeekIndex index)
        {
            List<DateTime> days = Enumerable.Range(1, DateTime.DaysInMonth(day.Year, day.Month))
                .Select(d => new DateTime(day.Year, day.Month, d)).Where(d => IsDay(d, dayOfTheWeek)).ToList();
            return day.Date == (index == DayOfTheWeekIndex.Last ? days[days.Count - 1] : days[(int)index]);
        }

        public abstract class IntervalPattern : Recurrence
        {
            /// <summary>
            /// Values below 1 pass unchecked here and the day rules treat them as 1, whereas the
            /// library's setter throws for them.
            /// </summary>
            public int Interval { get; set; } = 1;
        }

        public sealed class DailyPattern : IntervalPattern
        {
            protected override bool OccursOn(DateTime day) => Every(DaysFromStart(day), Interval);
        }

        public sealed class DailyRegenerationPattern : IntervalPattern
        {
            protected override bool OccursOn(DateTime day) => Every(DaysFromStart(day), Interval);
        }

        public sealed class WeeklyPattern : IntervalPattern
        {
            public DayOfTheWeekCollection DaysOfTheWeek { get; set; } = new DayOfTheWeekCollection();

            // Weeks counted from 0001-01-01 (a Monday), each starting on Sunday.
            private static int Week(DateTime day) => ((int)(day.Date.Ticks / TimeSpan.TicksPerDay) + 1) / 7;

            protected override bool OccursOn(DateTime day) => DaysOfTheWeek.Any(d => IsDay(day, d)) && Every(Week(day) - Week(StartDate), Interval);
        }

        public sealed class WeeklyRegenerationPattern : IntervalPattern
        {
            protected override bool OccursOn(DateTime day) => Every(DaysFromStart(day), 7 * Interval);
        }

        public sealed class MonthlyPattern : IntervalPattern
        {
            public int DayOfMonth { get; set; }

            protected override bool OccursOn(DateTime day) => IsDayOfMonth(day, DayOfMonth) && Every(MonthsFromStart(day), Interval);
        }

        public sealed class MonthlyRegenerationPattern : IntervalPattern
        {
            protected override bool OccursOn(DateTime day) => IsDayOfMonth(day, StartDate.Day) && Every(MonthsFromStart(day), Interval);
        }

        public sealed class RelativeMonthlyPattern : IntervalPattern
        {
            public DayOfTheWeek DayOfTheWeek { get; set; }

            public DayOfTheWeekIndex DayOfTheWeekIndex { get; set; }

            protected override bool OccursOn(DateTime day) => IsRelativeDay(day, DayOfTheWeek, DayOfTheWeekIndex) && Every(MonthsFromStart(day), Interval);
        }

        public sealed class YearlyPattern : Recurrence
        {
            public Month Month { get; set; }

            public int DayOfMonth { get; set; }

            protected override bool OccursOn(DateTime day) => day.Month == (int)Month && IsDayOfMonth(day, DayOfMonth);
        }

        public sealed class YearlyRegenerationPattern : IntervalPattern
        {
            protected override bool OccursOn(DateTime day) => day.Month == StartDate.Month && IsDayOfMonth(day, StartDate.Day) && Every(day.Year - StartDate.Year, Interval);
        }

        public sealed class RelativeYearlyPattern : Recurrence
        {
            public Month Month { get; set; }

            public DayOfTheWeek DayOfTheWeek { get; set; }

            public DayOfTheWeekIndex DayOfTheWeekIndex { get; set; }

            protected override bool OccursOn(DateTime day) => day.Month == (int)Month && IsRelativeDay(day, DayOfTheWeek, DayOfTheWeekIndex);
        }
    }
}
