/*
 * Checks that CalendarSourceAppointmentSplitter expands a recurring appointment into single
 * occurrences inside the From–To window. Each test builds a pattern with RecurrencePatternBuilder,
 * wraps it in a series from Series, may add recurrence exceptions, and compares the start (and
 * sometimes end) times of the split result. The expected times are UTC unless a_changeToUtc is
 * false, so they check both the pattern rules and the time-zone conversion.
 */
using System;
using System.Linq;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Xunit;

namespace Sdk.Tests
{
    public class RecurrenceTests
    {
        /// <summary>
        /// Every series lasts 30 minutes at 09:00 in the Central European zone, which is UTC+1 in
        /// winter and UTC+2 from 31 March 2024; those offsets give the expected UTC hours below.
        /// </summary>
        static CalendarSourceAppointment Series(DateTime a_start, RecurrencePatternBlob_t a_pattern) =>
            new CalendarSourceAppointment { StartTime = a_start, Duration = 30, TimeZoneId = "W. Europe Standard Time", Subject = "s", RecurrencePattern = a_pattern };

        /// <summary>
        /// The window runs from 1 January to 1 June 2024 in UTC, and occurrences after it are not
        /// returned.
        /// </summary>
        static readonly DateTime From = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc), To = new DateTime(2024, 6, 1, 0, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void WeeklySeriesFollowsSummerTimeAndExceptionZone()
        {
            // Mondays and Wednesdays 09:00 Berlin time from 25 March 2024; summer time starts on 31 March.
            var blob = RecurrencePatternBuilder.Init(CalendarType_t.GREGORIAN, DayOfWeek.Sunday, new DateTime(2024, 3, 25))
                .withFrequency(CalendarRecurrenceFrequency.Weekly, 1)
                .withWeekPattern((int)(DayOfWeekMask.Monday | DayOfWeekMask.Wednesday))
                .withEndAfterOccurrences(6).Build();
            // The pattern passes through ToBytes and FromBytes before use, so the expectations
            // also cover its serialized form. 09:00 on 25 and 27 March is 08:00 UTC at +1, and
            // from 1 April the same 09:00 is 07:00 UTC at +2.
            var series = Series(new DateTime(2024, 3, 25, 9, 0, 0), RecurrencePatternBlob_t.FromBytes(blob.ToBytes()));
            // The occurrence of 3 April is held in London time.
            series.AddRecurrenceException(new RecurrenceException { OriginalDate = new DateTime(2024, 4, 3), ChangedTimezoneName = "GMT Standard Time" });

            // The exception's 09:00 in London summer time (+1) gives 08:00 UTC on 3 April, one
            // hour later than its neighbours. Six occurrences end the series on 10 April.
            var starts = CalendarSourceAppointmentSplitter.Split(series, From, To).Select(a => a.StartTime).ToList();

            Assert.Equal(new[]
            {
                new DateTime(2024, 3, 25, 8, 0, 0), new DateTime(2024, 3, 27, 8, 0, 0),
                new DateTime(2024, 4, 1, 7, 0, 0), new DateTime(2024, 4, 3, 8, 0, 0),
                new DateTime(2024, 4, 8, 7, 0, 0), new DateTime(2024, 4, 10, 7, 0, 0),
            }, starts);
        }

        [Fact]
        public void MonthlySeriesOnDay31ClampsToMonthEnd()
        {
            var blob = RecurrencePatternBuilder.Init(CalendarType_t.GREGORIAN, DayOfWeek.Monday, new DateTime(2024, 1, 31))
                .withFrequency(CalendarRecurrenceFrequency.Monthly, 1)
                .withMonthPattern(31)
                .withEndAfterOccurrences(4).Build();
            // Day 31 falls back to the last day of shorter months: 29 February in the leap year
            // 2024, and 30 April. 31 March is already summer time, so 09:00 becomes 07:00 UTC.
            var starts = CalendarSourceAppointmentSplitter.Split(Series(new DateTime(2024, 1, 31, 9, 0, 0), blob), From, To).Select(a => a.StartTime).ToList();

            Assert.Equal(new[]
            {
                new DateTime(2024, 1, 31, 8, 0, 0), new DateTime(2024, 2, 29, 8, 0, 0),
                new DateTime(2024, 3, 31, 7, 0, 0), new DateTime(2024, 4, 30, 7, 0, 0),
            }, starts);
        }

        [Fact]
        public void AnOccurrenceMovedPastTheWindowKeepsTheLaterOnesAndAChangedDurationSetsTheEnd()
        {
            var blob = RecurrencePatternBuilder.Init(CalendarType_t.GREGORIAN, DayOfWeek.Monday, new DateTime(2024, 5, 6))
                .withFrequency(CalendarRecurrenceFrequency.Daily, 1).withDailyPattern()
                .withEndAfterOccurrences(4).Build();
            var series = Series(new DateTime(2024, 5, 6, 9, 0, 0), blob);
            // Moved to 10 June, outside the window, this occurrence is not returned. It still
            // counts toward the four occurrences, so the series stops at 9 May and has no
            // occurrence on 10 May.
            series.AddRecurrenceException(new RecurrenceException { OriginalDate = new DateTime(2024, 5, 7), ChangedDate = new DateTime(2024, 6, 10) });
            // Only the duration changes: the 8 May start stays at 09:00 and the end becomes 10:00
            // instead of 09:30.
            series.AddRecurrenceException(new RecurrenceException { OriginalDate = new DateTime(2024, 5, 8), ChangedDuration = TimeSpan.FromHours(1) });

            // In the series' own time zone.
            var times = CalendarSourceAppointmentSplitter.Split(series, From, To, a_changeToUtc: false).Select(a => (a.StartTime, a.EndTime)).ToList();

            Assert.Equal(new[]
            {
                (new DateTime(2024, 5, 6, 9, 0, 0), new DateTime(2024, 5, 6, 9, 30, 0)),
                (new DateTime(2024, 5, 8, 9, 0, 0), new DateTime(2024, 5, 8, 10, 0, 0)),
                (new DateTime(2024, 5, 9, 9, 0, 0), new DateTime(2024, 5, 9, 9, 30, 0)),
            }, times);
        }
    }
}
