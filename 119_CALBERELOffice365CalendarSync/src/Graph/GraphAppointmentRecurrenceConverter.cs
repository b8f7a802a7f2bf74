/*
 * Translates a Graph PatternedRecurrence into a RecurrencePatternBlob_t for the calendar database.
 * Convert creates an empty blob and passes it by ref to two helpers. LoadRecurrencePattern sets
 * the first day of the week, the recurrence type, its type-specific parameters and the period.
 * LoadRecurrenceRange then sets how the series ends. The two helpers write disjoint fields of the
 * same result, and Graph values that are absent fall back to fixed defaults: interval 1, day of
 * month 1, month 1, the first week and Sunday. Any exception is logged and turns into a null
 * result.
 */
using System;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using Microsoft.Graph;
using DayOfWeek = System.DayOfWeek;

namespace CALBEREL.Office365.CalendarSync.Graph
{    
    public class GraphAppointmentRecurrenceConverter : GraphConverterFunctions
    {
        /// <summary>
        /// Null input and a failed conversion both return null, so a null result does not tell the
        /// two apart.
        /// </summary>
        public static RecurrencePatternBlob_t? Convert(PatternedRecurrence a_patternedRecurrence, IATLog a_log = null)
        {
            var logger = a_log.Verify();
            if (a_patternedRecurrence is not { })
            {
                return null;
            }

            try
            {
                var result = new RecurrencePatternBlob_t();
                // A missing Pattern or Range makes the member access inside the helper throw, and
                // the catch below turns that into null.
                LoadRecurrencePattern(ref result, a_patternedRecurrence.Pattern);
                LoadRecurrenceRange(ref result, a_patternedRecurrence.Range);
                return result;
            }
            catch (Exception e)
            {
                logger.ERROR(e);
                return null;
            }
        }

        private static void LoadRecurrencePattern(ref RecurrencePatternBlob_t result, Microsoft.Graph.RecurrencePattern a_pattern)
        {
            // The first day of the week is filled even when the pattern has no type, and defaults
            // to Sunday.
            result.FirstDayOfWeek = ConvertToSystemDayOfWeek(a_pattern.FirstDayOfWeek, DayOfWeek.Sunday);
            // Without a type, only FirstDayOfWeek is set and every other field keeps the blob's
            // initial value.
            if (!a_pattern.Type.HasValue)
            {
                return;
            }
            switch (a_pattern.Type.Value)
            {
                case RecurrencePatternType.Daily: //daily
                    result.RecurrenceType = RecurrenceType_t.Repeat_every_nth_day;
                    // A missing interval means every day; for example, Interval 3 repeats every
                    // third day.
                    result.RecurrencePeriod = a_pattern.Interval ?? 1;
                    break;
                case RecurrencePatternType.Weekly: //weekly
                    result.RecurrenceType = RecurrenceType_t.Repeat_on_DaysOfWeek_of_every_nth_week;
                    // The Graph list of weekdays is folded into one mask, which is stored as an
                    // int in Parameter1.
                    result.RecurrenceTypeSpecificParameter1 = (int) ConvertToDayOfWeekMask(a_pattern.DaysOfWeek);
                    result.RecurrencePeriod = a_pattern.Interval ?? 1;
                    break;
                case RecurrencePatternType.AbsoluteMonthly: //absolute monthly
                    result.RecurrenceType = RecurrenceType_t.Repeat_on_DayOfMonth_of_every_nth_month;
                    // For example, DayOfMonth 15 with Interval 2 gives the 15th of every second
                    // month.
                    result.RecurrenceTypeSpecificParameter1 = a_pattern.DayOfMonth ?? 1;
                    result.RecurrencePeriod = a_pattern.Interval ?? 1;
                    break;
                case RecurrencePatternType.RelativeMonthly: //relative monthly
                    result.RecurrenceType = RecurrenceType_t.Repeat_on_mth_DayOfWeek_of_every_nth_month;
                    // Parameter1 holds which week of the month (first by default), and Parameter2
                    // holds the weekday mask; for example, Index second with Tuesday and Interval
                    // 1 means the second Tuesday of every month.
                    result.RecurrenceTypeSpecificParameter1 = (int) ConvertWeekIndex(a_pattern.Index, DayOfWeekInMonthOccurrence_t.First);
                    result.RecurrenceTypeSpecificParameter2 = (int) ConvertToDayOfWeekMask(a_pattern.DaysOfWeek);
                    result.RecurrencePeriod = a_pattern.Interval ?? 1;
                    break;
                case RecurrencePatternType.AbsoluteYearly: //absolute yearly
                    result.RecurrenceType = RecurrenceType_t.Repeat_on_DayOfMonth_of_Month_every_nth_year;
                    // Parameter1 is the day and Parameter2 the month; for example, DayOfMonth 5,
                    // Month 3 and Interval 1 repeat on day 5 of month 3 every year.
                    result.RecurrenceTypeSpecificParameter1 = a_pattern.DayOfMonth ?? 1;
                    result.RecurrenceTypeSpecificParameter2 = a_pattern.Month ?? 1;
                    result.RecurrencePeriod = a_pattern.Interval ?? 1;
                    break;
                case RecurrencePatternType.RelativeYearly: //relative yearly
                    result.RecurrenceType = RecurrenceType_t.Repeat_on_mth_DayOfWeek_in_Month_every_nth_year;
                    // Unlike the absolute yearly case, the month goes into Parameter3 here,
                    // because Parameter1 and Parameter2 hold the week index and the weekday mask.
                    result.RecurrenceTypeSpecificParameter1 = (int) ConvertWeekIndex(a_pattern.Index, DayOfWeekInMonthOccurrence_t.First);
                    result.RecurrenceTypeSpecificParameter2 = (int) ConvertToDayOfWeekMask(a_pattern.DaysOfWeek);
                    result.RecurrenceTypeSpecificParameter3 = a_pattern.Month ?? 1;
                    result.RecurrencePeriod = a_pattern.Interval ?? 1;
                    break;
                // Other pattern types leave RecurrenceType and the parameters at their initial
                // values.
                default:
                    break;
            }
        }

        private static void LoadRecurrenceRange(ref RecurrencePatternBlob_t result, RecurrenceRange a_range)
        {
            // Without a range type, the end kind and the end fields stay unset.
            if (!a_range.Type.HasValue)
            {
                return;
            }
            switch (a_range.Type.Value)
            {
                case RecurrenceRangeType.EndDate:
                    result.RecurrenceEndKind = RecurrenceEndKind_t.EndByDate;
                    // A missing EndDate is handed to ConvertDate together with default(DateTime)
                    // as the fallback.
                    result.EndAfterDate = ConvertDate(a_range.EndDate, default(DateTime));
                    break;
                case RecurrenceRangeType.Numbered:
                    result.RecurrenceEndKind = RecurrenceEndKind_t.EndAfterOccurrences;
                    // A missing occurrence count is stored as 0.
                    result.EndAfterNumberOfOccurrences = a_range.NumberOfOccurrences ?? 0;
                    break;
                // Other range types, such as NoEnd, leave all end fields untouched.
                default:
                    break;
            }
        }
    }
}
