/*
 * Computes the dates of a recurring series. FromBlob turns a stored pattern blob into a concrete
 * subclass, and callers then walk the series one date at a time with NextRecurrenceDate. The end
 * of a series is held either as a count of occurrences or as a last date, set from the blob's end
 * kind. GetLastRecurrence and GetNthRecurrence use these to find the final date by stepping the
 * subclass forward.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern
{
    public abstract class RecurrenceCalculator
    {
	    protected RecurrenceCalculator(RecurrenceType_t a_type)
	    {
            this.RecurrenceType = a_type;
	    }

        [SuppressMessage("Sonar", "S100:NamingRuleViolation", Justification = "name corresponds to type of recurrence")]
        public const int DAYS_PER_WEEK = 7;

        /// <summary>
        /// Given one occurrence date, returns the next one, so callers feed each result back in to
        /// walk the series.
        /// </summary>
        public abstract DateTime NextRecurrenceDate(DateTime previousRecurrence, Calendar cal);

        public RecurrenceType_t  RecurrenceType { get; }
        /// <summary>
        /// When set, counts occurrences including the first one; for example, 3 means the start
        /// date plus two more steps.
        /// </summary>
        public int? EndAfterNumberOfRecurrences { get; set; }
        /// <summary>
        /// When set, occurrences whose date is later than this are dropped; FromBlob sets at most
        /// one of the two end fields.
        /// </summary>
        public DateTime? EndAfterDate { get; set; }

        public DateTime GetNthRecurrence(int a_n, DateTime a_startDate, Calendar a_cal)
        {
            DateTime currentDate = a_startDate;
            // The start date counts as occurrence 1, so n=1 returns it unchanged and n=4 takes
            // three steps; an n of 0 or less also returns the start date.
            for (int ndx = 1; ndx < a_n; ndx++)
            {
                currentDate = NextRecurrenceDate(currentDate, a_cal);
            }
            return (currentDate);
        }

        /// Returns the start date for recurrence type 'None' and DateTime.MaxValue if the recurrence never ends.
        public DateTime GetLastRecurrence(DateTime a_startDate, Calendar a_cal)
        {
            // A non-recurring item ends where it starts.
            if (RecurrenceType == RecurrenceType_t.No_Recurrence)
                return (a_startDate);

            // The end date is returned as it is, even when no occurrence falls exactly on it.
            if (EndAfterDate != null)
                return EndAfterDate.Value;

            // Walks the series up to the last counted occurrence, so the cost grows with the
            // count.
            if (EndAfterNumberOfRecurrences != null)
                return GetNthRecurrence(EndAfterNumberOfRecurrences.Value, a_startDate, a_cal);

            // If neither EndAfterDate nor EndAfterNumberOfRecurrences is set,
            // the evnt is valid forever.
            return (DateTime.MaxValue);
        }

        public static RecurrenceCalculator FromBlob(RecurrencePatternBlob_t a_Blob)
        {
            RecurrenceCalculator calc;
            // RecurrencePeriod is copied into n for every type, and the type-specific parameters
            // fill the other fields in a different order for each case.
            switch (a_Blob.RecurrenceType)
            {
                case RecurrenceType_t.Repeat_every_nth_day:
                    calc = new Repeat_every_nth_day()
                    { 
                        n = a_Blob.RecurrencePeriod
                    };
                    break;

                case RecurrenceType_t.Repeat_every_workingday:
                    // Working-day series ignore the blob's day mask and use the fixed Workday
                    // mask, converted with the blob's first day of week.
                    calc = new Repeat_every_workingday() 
                    { 
                        n = a_Blob.RecurrencePeriod,
                        DaysOfWeek = ((DayOfWeekMask)DayOfWeekMask.Workday).ToSystemDayOfWeekArray(a_Blob.FirstDayOfWeek)
                    };
                    break;

                case RecurrenceType_t.Repeat_on_DaysOfWeek_of_every_nth_week:
                    calc = new Repeat_on_DaysOfWeek_of_every_nth_week()
                    { 
                        n = a_Blob.RecurrencePeriod,
                        DaysOfWeek = ((DayOfWeekMask)a_Blob.RecurrenceTypeSpecificParameter1).ToSystemDayOfWeekArray(a_Blob.FirstDayOfWeek)
                    };
                    break;

                case RecurrenceType_t.Repeat_on_mth_DayOfWeek_of_every_nth_month:
                    // Here Parameter1 is read as an occurrence-in-month value and Parameter2 as a
                    // day mask, unlike the weekly case, where Parameter1 is the mask.
                    calc = new Repeat_on_mth_DayOfWeek_of_every_nth_month()
                    { 
                        n = a_Blob.RecurrencePeriod,
                        m = (DayOfWeekInMonthOccurrence_t)a_Blob.RecurrenceTypeSpecificParameter1,
                        DayOfWeekMask = (DayOfWeekMask)a_Blob.RecurrenceTypeSpecificParameter2
                    };
                    break;

                case RecurrenceType_t.Repeat_on_DayOfMonth_of_every_nth_month:
                    calc = new Repeat_on_DayOfMonth_of_every_nth_month()
                    { 
                        n = a_Blob.RecurrencePeriod,
                        DayOfMonth = a_Blob.RecurrenceTypeSpecificParameter1
                    };
                    break;

                case RecurrenceType_t.Repeat_on_mth_DayOfWeek_in_Month_every_nth_year:
                    calc = new Repeat_on_mth_DayOfWeek_in_Month_every_nth_year()
                    { 
                        n = a_Blob.RecurrencePeriod,
                        m = (DayOfWeekInMonthOccurrence_t)a_Blob.RecurrenceTypeSpecificParameter1,
                        DayOfWeekMask = (DayOfWeekMask)a_Blob.RecurrenceTypeSpecificParameter2,
                        Month = a_Blob.RecurrenceTypeSpecificParameter3
                    };
                    break;

                case RecurrenceType_t.Repeat_on_DayOfMonth_of_Month_every_nth_year:
                    calc = new Repeat_on_DayOfMonth_of_Month_every_nth_year()
                    { 
                        n = a_Blob.RecurrencePeriod,
                        DayOfMonth = a_Blob.RecurrenceTypeSpecificParameter1,
                        Month = a_Blob.RecurrenceTypeSpecificParameter2
                    };
                    break;

                default:
                    // Any type not listed, including No_Recurrence, throws; Enumerate passes this
                    // on to its caller, while TrySplit drops that item.
                    throw new NotSupportedException($"RecurrenceType_t {a_Blob.RecurrenceType}");

            }

            // Any other end kind leaves both end fields null, so the series runs until the
            // caller's own bound stops it.
            switch (a_Blob.RecurrenceEndKind)
            {
                case RecurrenceEndKind_t.EndAfterOccurrences:
                    calc.EndAfterNumberOfRecurrences = a_Blob.EndAfterNumberOfOccurrences;
                    break;

                case RecurrenceEndKind_t.EndByDate:
                    calc.EndAfterDate = a_Blob.EndAfterDate;
                    break;
            }

            return calc;
        }
    }
}
