/*
 * Turns an Exchange Web Services Recurrence into a nullable RecurrencePatternBlob_t for the
 * calendar database. Convert hands the recurrence to LoadRecurrencePattern, which tests its
 * runtime type against each supported EWS pattern class and calls the matching Load overload. Each
 * overload starts from the blob made by CreatePatternBlob and fills in the recurrence type, period
 * and type-specific parameters. Convert then passes that blob by ref to LoadRecurrenceRange, which
 * sets how the series ends. A null input, an unsupported pattern class or any exception during
 * conversion all give null, and exceptions are logged.
 */
using System;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using Microsoft.Exchange.WebServices.Data;

namespace CALBEREL.Atlas.EWS.CalendarSync
{
    public class EWSRecurrenceConverter : EWSCalendarConverterFunctions
    {
        /// <summary>
        /// Returns null for a null recurrence, for a pattern class that LoadRecurrencePattern does
        /// not recognise, and when any step throws, so callers cannot tell these cases apart from
        /// the result alone.
        /// </summary>
        public static RecurrencePatternBlob_t? Convert(Recurrence a_recurrence, IATLog a_log = null)
        {
            IATLog log = ATLogVerifier.Verify<IATLog>(a_log);

            if (a_recurrence == null)
            {
                return null;
            }

            try
            {
                RecurrencePatternBlob_t? pattern = new RecurrencePatternBlob_t();

                pattern = LoadRecurrencePattern(a_recurrence);
                if (pattern == null) return null;
                // Reading Value gives a copy of the struct held in the nullable. That copy is put
                // in a local so LoadRecurrenceRange can change it through ref, and the changed
                // copy is what gets returned.
                var result = pattern.Value;
                LoadRecurrenceRange(ref result, a_recurrence);
                return result;
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so one bad recurrence yields null
                // instead of breaking the caller's sync.
                log.ERROR(ex);
                return null;
            }
        }

        #region Helper
        protected static void LoadRecurrenceRange(
                      ref RecurrencePatternBlob_t result
                    , Recurrence a_range
                    ) 
        {
            if (a_range == null)
            {
                return;
            }

            // The end kind defaults to NoEndDate and changes only when the EWS range reports
            // HasEnd.
            result.RecurrenceEndKind = RecurrenceEndKind_t.NoEndDate;

            if (a_range.HasEnd)
            {
                DateTime? endDate = a_range.EndDate;
                // An end date takes precedence: when both a date and a count could apply, the date
                // is used. Without a date, the series is treated as ending after a number of
                // occurrences.
                if (endDate.HasValue)
                {
                    var tmpDate = endDate.Value;

                    result.RecurrenceEndKind = RecurrenceEndKind_t.EndByDate;
                    result.EndAfterDate = ConvertDate(tmpDate);
                }
                else
                {
                    result.RecurrenceEndKind = RecurrenceEndKind_t.EndAfterOccurrences;
                    // A missing occurrence count becomes 0 through GetValueOrDefault. For example,
                    // HasEnd true, EndDate null and NumberOfOccurrences null give
                    // EndAfterOccurrences with 0.
                    result.EndAfterNumberOfOccurrences = a_range.NumberOfOccurrences.GetValueOrDefault();
                }
            }
        }

        protected static RecurrencePatternBlob_t? LoadRecurrencePattern(
             Recurrence a_pattern
            )
        {

            if (a_pattern == null)
            {
                return null;
            }

            // The first type test that matches wins, and the cast picks the overload for that
            // class. A null argument or any other Recurrence subclass falls through to the final
            // null.
            if (a_pattern is Recurrence.DailyPattern)
            {
                return LoadDailyPattern((Recurrence.DailyPattern)a_pattern);
            }

            if (a_pattern is Recurrence.DailyRegenerationPattern)
            {
                return LoadDailyPattern((Recurrence.DailyRegenerationPattern)a_pattern);
            }

            if (a_pattern is Recurrence.WeeklyPattern)
            {
                return LoadWeeklyPattern((Recurrence.WeeklyPattern)a_pattern);
            }

            if (a_pattern is Recurrence.WeeklyRegenerationPattern)
            {
                return LoadWeeklyPattern((Recurrence.WeeklyRegenerationPattern)a_pattern);
            }

            if (a_pattern is Recurrence.MonthlyPattern)
            {
                return LoadMonthlyPattern((Recurrence.MonthlyPattern)a_pattern);
            }

            if (a_pattern is Recurrence.MonthlyRegenerationPattern)
            {
                return LoadMonthlyPattern((Recurrence.MonthlyRegenerationPattern)a_pattern);
            }

            if (a_pattern is Recurrence.RelativeMonthlyPattern)
            {
                return LoadMonthlyPattern((Recurrence.RelativeMonthlyPattern)a_pattern);
            }

            if (a_pattern is Recurrence.YearlyPattern)
            {
                return LoadYearlyPattern((Recurrence.YearlyPattern)a_pattern);
            }

            if (a_pattern is Recurrence.YearlyRegenerationPattern)
            {
                return LoadYearlyPattern((Recurrence.YearlyRegenerationPattern)a_pattern);
            }

            if (a_pattern is Recurrence.RelativeYearlyPattern)
            {
                return LoadYearlyPattern((Recurrence.RelativeYearlyPattern)a_pattern);
            }

            return null;
        }

        protected static RecurrencePatternBlob_t? LoadDailyPattern(Recurrence.DailyPattern a_pattern)
        {

            // The blob is created before the null check, so a direct call with null gets a blob
            // with only FirstDayOfWeek set, not null. Calls from LoadRecurrencePattern never pass
            // null, because its type tests fail on null.
            var pattern = CreatePatternBlob(a_pattern);

            if (a_pattern == null)
            {
                return pattern;
            }

            pattern.RecurrenceType = RecurrenceType_t.Repeat_every_nth_day;
            // Non-positive intervals are clamped to 1. For example, Interval 3 gives a period of
            // 3, and Interval 0 gives 1, meaning every day.
            pattern.RecurrencePeriod = (a_pattern.Interval > 0) ? a_pattern.Interval : 1;
            return pattern;

        }

        protected static RecurrencePatternBlob_t? LoadDailyPattern(Recurrence.DailyRegenerationPattern a_pattern)
        {
            var pattern = CreatePatternBlob(a_pattern);

            if (a_pattern == null)
            {
                return pattern;
            }

            pattern.RecurrenceType = RecurrenceType_t.Repeat_every_nth_day;
            pattern.RecurrencePeriod = (a_pattern.Interval > 0) ? a_pattern.Interval : 1;

            return pattern;
        }

        protected static RecurrencePatternBlob_t? LoadWeeklyPattern(
            Recurrence.WeeklyPattern a_pattern
            )
        {
            var pattern = CreatePatternBlob(a_pattern);

            if (a_pattern == null)
            {
                return pattern;
            }


            pattern.RecurrenceType = RecurrenceType_t.Repeat_on_DaysOfWeek_of_every_nth_week;
            // The EWS set of weekdays becomes a day-of-week mask through the base-class helper,
            // cast to int for the blob's parameter slot.
            pattern.RecurrenceTypeSpecificParameter1 = (int)ConvertToDayOfWeekMask(a_pattern.DaysOfTheWeek);
            pattern.RecurrencePeriod = (a_pattern.Interval > 0) ? a_pattern.Interval : 1;
            return pattern;
        }

        protected static RecurrencePatternBlob_t? LoadWeeklyPattern(Recurrence.WeeklyRegenerationPattern a_pattern)
        {
            var pattern = CreatePatternBlob(a_pattern);

            if (a_pattern == null)
            {
                return pattern;
            }


            pattern.RecurrenceType = RecurrenceType_t.Repeat_on_DaysOfWeek_of_every_nth_week;
            // A weekly regeneration pattern carries no weekday set, so parameter 1 is stored as 0
            // and only the clamped interval is kept.
            pattern.RecurrenceTypeSpecificParameter1 = 0;
            pattern.RecurrencePeriod = (a_pattern.Interval > 0) ? a_pattern.Interval : 1;

            return pattern;
        }

        protected static RecurrencePatternBlob_t? LoadMonthlyPattern(Recurrence.MonthlyPattern a_pattern)
        {
            var pattern = CreatePatternBlob(a_pattern);

            if (a_pattern == null)
            {
                return pattern;
            }


            pattern.RecurrenceType = RecurrenceType_t.Repeat_on_DayOfMonth_of_every_nth_month;
            // Parameter 1 holds the day of the month. A value of 0 or below becomes 1, so for
            // example DayOfMonth 0 is stored as the 1st.
            pattern.RecurrenceTypeSpecificParameter1 = (a_pattern.DayOfMonth > 0) ? a_pattern.DayOfMonth : 1;
            pattern.RecurrencePeriod = (a_pattern.Interval > 0) ? a_pattern.Interval : 1;
            return pattern;
        }

        protected static RecurrencePatternBlob_t? LoadMonthlyPattern(Recurrence.MonthlyRegenerationPattern a_pattern)
        {
            var pattern = CreatePatternBlob(a_pattern);

            if (a_pattern == null)
            {
                return pattern;
            }


            pattern.RecurrenceType = RecurrenceType_t.Repeat_on_DayOfMonth_of_every_nth_month;
            // A monthly regeneration pattern has no fixed day of the month, so parameter 1 is 0.
            pattern.RecurrenceTypeSpecificParameter1 = 0;
            pattern.RecurrencePeriod = (a_pattern.Interval > 0) ? a_pattern.Interval : 1;

            return pattern;
        }
        protected static RecurrencePatternBlob_t? LoadMonthlyPattern(Recurrence.RelativeMonthlyPattern a_pattern)
        {
            var pattern = CreatePatternBlob(a_pattern);

            if (a_pattern == null)
            {
                return pattern;
            }

            pattern.RecurrenceType = RecurrenceType_t.Repeat_on_mth_DayOfWeek_of_every_nth_month;
            // For relative monthly patterns, parameter 1 holds the converted week index and
            // parameter 2 holds the weekday mask. An example is the second Tuesday of every nth
            // month.
            pattern.RecurrenceTypeSpecificParameter1 = (int)ConvertWeekIndex(a_pattern.DayOfTheWeekIndex);
            pattern.RecurrenceTypeSpecificParameter2 = (int)ConvertToDayOfWeekMask(a_pattern.DayOfTheWeek);
            pattern.RecurrencePeriod = (a_pattern.Interval > 0) ? a_pattern.Interval : 1;

            return pattern;
        }

        protected static RecurrencePatternBlob_t? LoadYearlyPattern(Recurrence.YearlyPattern a_pattern)
        {
            var pattern = CreatePatternBlob(a_pattern);

            if (a_pattern == null)
            {
                return pattern;
            }

            // Parameter 1 holds the day of the month, clamped to at least 1, and parameter 2 holds
            // the EWS Month enum as an int. The period is fixed at 1, meaning every year.
            pattern.RecurrenceType = RecurrenceType_t.Repeat_on_DayOfMonth_of_Month_every_nth_year;
            pattern.RecurrenceTypeSpecificParameter1 = (a_pattern.DayOfMonth > 0) ? a_pattern.DayOfMonth : 1;
            pattern.RecurrenceTypeSpecificParameter2 = (int)a_pattern.Month;
            pattern.RecurrencePeriod = 1;

            return pattern;
        }

        protected static RecurrencePatternBlob_t? LoadYearlyPattern(Recurrence.YearlyRegenerationPattern a_pattern)
        {
            var pattern = CreatePatternBlob(a_pattern);
            if (a_pattern == null)
            {
                return pattern;
            }

            // Parameter 1 is 0 because a regeneration pattern has no fixed day. The period takes
            // the interval clamped to at least 1, so Interval 2 gives a period of 2.
            pattern.RecurrenceType = RecurrenceType_t.Repeat_on_DayOfMonth_of_Month_every_nth_year;
            pattern.RecurrenceTypeSpecificParameter1 = 0;
            pattern.RecurrenceTypeSpecificParameter2 = (a_pattern.Interval > 0) ? a_pattern.Interval : 1;
            pattern.RecurrencePeriod = (a_pattern.Interval > 0) ? a_pattern.Interval : 1;

            return pattern;

        }

        protected static RecurrencePatternBlob_t? LoadYearlyPattern(Recurrence.RelativeYearlyPattern a_pattern)
        {
            var pattern = CreatePatternBlob(a_pattern);

            if (a_pattern == null)
            {
                return pattern;
            }

            pattern.RecurrenceType = RecurrenceType_t.Repeat_on_mth_DayOfWeek_in_Month_every_nth_year;
            // Week index, weekday mask and month go into parameters 1, 2 and 3 respectively. The
            // period is fixed at 1, meaning every year.
            pattern.RecurrenceTypeSpecificParameter1 = (int)ConvertWeekIndex(a_pattern.DayOfTheWeekIndex);
            pattern.RecurrenceTypeSpecificParameter2 = (int)ConvertToDayOfWeekMask(a_pattern.DayOfTheWeek);
            pattern.RecurrenceTypeSpecificParameter3 = (int)a_pattern.Month;
            pattern.RecurrencePeriod = 1;

            return pattern;
        }


        /// <summary>
        /// Every Load overload builds on this blob. FirstDayOfWeek is always the converted Sunday
        /// value, and all other fields keep their defaults until the overload assigns them.
        /// </summary>
        protected static RecurrencePatternBlob_t CreatePatternBlob(Recurrence recurrence)
        {
            var result = new RecurrencePatternBlob_t()
            {
                FirstDayOfWeek = ConvertToSystemDayOfWeek(DayOfTheWeek.Sunday)
            };

            return result;
        }

        #endregion
    }
}
