/*
 * Collects recurrence settings through chained with* calls and turns them into a
 * RecurrencePatternBlob_t in Build. Init fixes the calendar type, first day of week and start
 * date. withFrequency, one pattern method and one end method then fill private fields, each
 * returning the same builder. Build chooses the recurrence type from the pattern type for daily
 * and weekly patterns, but from the frequency for monthly and yearly ones, and rescales the period
 * on the way. The static Build runs this whole chain for a CalendarRecurrencePattern and turns any
 * exception into null.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;
using System.Linq;

namespace CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern
{
    public class RecurrencePatternBuilder
    {
        private CalendarType_t m_CalendarType;
        private DayOfWeek m_FirstDayOfWeek;
        /// <summary>
        /// Only Build's yearly branch reads this, to take the month in which the yearly pattern
        /// repeats.
        /// </summary>
        private DateTime m_FirstDateTime; //Recurrence starts from this date

        // pattern
        private CalendarRecurrenceFrequency m_RecurFrequency;
        /// <summary>
        /// Raw period from the caller. Build divides it by 1440 for daily values of at least 1440,
        /// and by 12 for yearly values that are multiples of 12.
        /// </summary>
        private int m_Period;
        private CalendarRecurrencePatternType m_PatternType;

        private int m_WeekPattern_DayOfWeekMask;

        /// <summary>
        /// Holds int.MaxValue after withMonthEndPattern. The day-of-month calculators in this
        /// namespace clamp the day with Math.Min against the month's length, so that value lands on
        /// the last day.
        /// </summary>
        private int m_MonthPattern_DayOfMonth;

        /// <summary>
        /// N is the occurrence within the month and DayOfWeek is the weekday value. Build copies
        /// them to the blob's first and second parameters.
        /// </summary>
        private int m_MonthNthPattern_N;
        private int m_MonthNthPattern_DayOfWeek;

        // end conditions
        private RecurrenceEndKind_t m_RecurrenceEndKind;
        private DateTime m_RecurrenceEnd_Date;
        private int m_RecurrenceEnd_Number;

        // Factory methods
        private RecurrencePatternBuilder(CalendarType_t a_CalendarType, DayOfWeek a_FirstDayOfWeek, DateTime a_FirstDateTime)
        {
            m_CalendarType = a_CalendarType;
            m_FirstDayOfWeek = a_FirstDayOfWeek;
            m_FirstDateTime = a_FirstDateTime;
        }
        public static RecurrencePatternBuilder Init(CalendarType_t a_CalendarType, DayOfWeek a_FirstDayOfWeek, DateTime a_FirstDateTime)
        {
            return new RecurrencePatternBuilder(a_CalendarType, a_FirstDayOfWeek, a_FirstDateTime);
        }
        public static RecurrencePatternBuilder Init(CalendarType_t a_CalendarType, DayOfWeekMask a_FirstDayOfWeek, DateTime a_FirstDateTime)
        {
            return new RecurrencePatternBuilder(a_CalendarType, CalendarDatatypesExtensions.ToSystemDayOfWeek(a_FirstDayOfWeek), a_FirstDateTime);
        }
        public static RecurrencePatternBuilder Init(CalendarType_t a_CalendarType, CalendarFirstDayOfWeek a_FirstDayOfWeek, DateTime a_FirstDateTime)
        {
            // Cast by numeric value, so CalendarFirstDayOfWeek must number its days the same way
            // System.DayOfWeek does.
            return new RecurrencePatternBuilder(a_CalendarType, (DayOfWeek)a_FirstDayOfWeek, a_FirstDateTime);
        }

        // Recurrence frequency
        public RecurrencePatternBuilder withFrequency(CalendarRecurrenceFrequency a_RecurFrequency, int a_Period)
        {
            // Any period of zero or less throws here. In the static Build this exception is caught
            // and logged, and the result becomes null.
            if (a_Period < 1) throw new ArgumentException("Recurrence Period must be greater than 1.", "m_Period");
            m_RecurFrequency = a_RecurFrequency;
            m_Period = a_Period;
            return this;
        }

        // Pattern variations
        public RecurrencePatternBuilder withDailyPattern()
        {
            m_PatternType = CalendarRecurrencePatternType.Day;
            return this;
        }

        public RecurrencePatternBuilder withWeekPattern(int a_WeekRecurrencePattern)
        {
            m_PatternType = CalendarRecurrencePatternType.Week;
            m_WeekPattern_DayOfWeekMask = a_WeekRecurrencePattern;
            return this;
        }

        public RecurrencePatternBuilder withMonthPattern(int a_DayOfMonth)
        {
            m_PatternType = CalendarRecurrencePatternType.Month;
            m_MonthPattern_DayOfMonth = a_DayOfMonth;
            return this;
        }

        public RecurrencePatternBuilder withMonthNthPattern(int a_N, int a_DayOfWeek)
        {
            m_PatternType = CalendarRecurrencePatternType.MonthNth;
            m_MonthNthPattern_N = a_N;
            m_MonthNthPattern_DayOfWeek = a_DayOfWeek;
            return this;
        }

        public RecurrencePatternBuilder withMonthEndPattern()
        {
            m_PatternType = CalendarRecurrencePatternType.Month;
            // Records month end as a plain monthly pattern whose day is the largest int, leaving
            // the clamping to the calculators. m_PatternType never becomes MonthEnd here.
            m_MonthPattern_DayOfMonth = int.MaxValue;
            return this;
        }

        // Recurrence ending conditions
        public RecurrencePatternBuilder withEndAfterOccurrences(int a_NumberOfOccurrences)
        {
            m_RecurrenceEndKind = RecurrenceEndKind_t.EndAfterOccurrences;
            m_RecurrenceEnd_Number = a_NumberOfOccurrences;
            return this;
        }

        public RecurrencePatternBuilder withEndAfterDate(DateTime a_lastDate)
        {
            m_RecurrenceEndKind = RecurrenceEndKind_t.EndByDate;
            m_RecurrenceEnd_Date = a_lastDate;
            return this;
        }

        public RecurrencePatternBuilder withNoEnd()
        {
            m_RecurrenceEndKind = RecurrenceEndKind_t.NoEndDate;
            return this;
        }

        /// <summary>
        /// Hijri variants map to the same Gregorian-named pattern types and switch an unknown
        /// calendar type to Hijri. An unknown pattern type
        /// returns null and leaves the builder state unchanged.
        /// </summary>
        public RecurrencePatternBuilder withPattern(CalendarRecurrencePatternType a_patternType, int a_patternSpecific, int a_patternSpecific_Nth)
        {
            if (m_CalendarType == CalendarType_t.UNKNOWN
                && (a_patternType == CalendarRecurrencePatternType.HjMonth
                    || a_patternType == CalendarRecurrencePatternType.HjMonthNth
                    || a_patternType == CalendarRecurrencePatternType.HjMonthEnd))
            {
                m_CalendarType = CalendarType_t.HIJRI;
            }
            // Note the MonthNth argument order: a_patternSpecific_Nth becomes N, and
            // a_patternSpecific becomes the weekday.
            switch (a_patternType)
            {
                case CalendarRecurrencePatternType.Day:
                    return withDailyPattern();
                case CalendarRecurrencePatternType.Week:
                    return withWeekPattern(a_patternSpecific);
                case CalendarRecurrencePatternType.Month:
                case CalendarRecurrencePatternType.HjMonth:
                    return withMonthPattern(a_patternSpecific);
                case CalendarRecurrencePatternType.MonthEnd:
                case CalendarRecurrencePatternType.HjMonthEnd:
                    return withMonthEndPattern();
                case CalendarRecurrencePatternType.MonthNth:
                case CalendarRecurrencePatternType.HjMonthNth:
                    return withMonthNthPattern(a_patternSpecific_Nth, a_patternSpecific);
            }
            // The static Build ignores this return value. There, an unknown type leaves the
            // pattern type at its default, and Build goes on.
            return null;
        }

        public RecurrencePatternBuilder withEnd(CalendarRecurrenceEndType recurrenceEndType, int a_numberOfOccurrences, DateTime a_lastDate)
        {
            switch (recurrenceEndType)
            {
                case CalendarRecurrenceEndType.EndAfterOccurrences:
                    return withEndAfterOccurrences(a_numberOfOccurrences);
                case CalendarRecurrenceEndType.EndAfterDate:
                    return withEndAfterDate(a_lastDate);
                // Any end type other than the two named ones, including undefined values, becomes
                // no end.
                default:
                    return withNoEnd();
            }
        }

        public RecurrencePatternBlob_t Build()
        {
            if (m_CalendarType == CalendarType_t.UNKNOWN)
            {
                if (m_PatternType == CalendarRecurrencePatternType.HjMonth
                    || m_PatternType == CalendarRecurrencePatternType.HjMonthNth
                    || m_PatternType == CalendarRecurrencePatternType.HjMonthEnd)
                {
                    m_CalendarType = CalendarType_t.HIJRI;
                }
            }

            // Forcing the kind to Unspecified makes ToBinary keep the wall-clock ticks as they
            // are. A Local value would instead be converted against the reading machine's time
            // zone by FromBinary.
            RecurrencePatternBlob_t thisPattern = new RecurrencePatternBlob_t()
            {
                CalendarType = m_CalendarType,
                FirstDayOfWeek = m_FirstDayOfWeek,
                RecurrenceEndKind = m_RecurrenceEndKind,
                EndAfterDate = DateTime.SpecifyKind(m_RecurrenceEnd_Date, DateTimeKind.Unspecified),
                EndAfterNumberOfOccurrences = m_RecurrenceEnd_Number,
            };
            // Day and Week patterns are decided by pattern type, whatever the frequency. The other
            // branches go by frequency, so a Month pattern with a daily frequency sets no
            // recurrence type or parameters.
            if (m_PatternType == CalendarRecurrencePatternType.Day)
            {
                //Normalize to whole days.
                if (m_Period >= 1440)
                {
                    // Values of 1440 and above are divided with truncation, so 2880 gives 2 and
                    // 2000 gives 1. Values below 1440, such as 3, are kept.
                    thisPattern.RecurrencePeriod = m_Period / 1440;
                }
                else
                {
                    thisPattern.RecurrencePeriod = m_Period;
                }
                thisPattern.RecurrenceType = RecurrenceType_t.Repeat_every_nth_day;
            }
            else if (m_PatternType == CalendarRecurrencePatternType.Week)
            {
                thisPattern.RecurrencePeriod = m_Period;
                thisPattern.RecurrenceType = RecurrenceType_t.Repeat_on_DaysOfWeek_of_every_nth_week;
                // The weekday mask is stored as given, without checking its bits.
                thisPattern.RecurrenceTypeSpecificParameter1 = m_WeekPattern_DayOfWeekMask;
            }
            else if (m_RecurFrequency == CalendarRecurrenceFrequency.Monthly)
            {
                thisPattern.RecurrencePeriod = m_Period;
                if (m_PatternType == CalendarRecurrencePatternType.MonthNth)
                {
                    thisPattern.RecurrenceType = RecurrenceType_t.Repeat_on_mth_DayOfWeek_of_every_nth_month;
                    thisPattern.RecurrenceTypeSpecificParameter1 = m_MonthNthPattern_N;
                    thisPattern.RecurrenceTypeSpecificParameter2 = m_MonthNthPattern_DayOfWeek;
                }
                else if (m_PatternType == CalendarRecurrencePatternType.Month
                    || m_PatternType == CalendarRecurrencePatternType.MonthEnd)
                {
                    thisPattern.RecurrenceType = RecurrenceType_t.Repeat_on_DayOfMonth_of_every_nth_month;
                    // For the month-end form, this writes int.MaxValue.
                    thisPattern.RecurrenceTypeSpecificParameter1 = m_MonthPattern_DayOfMonth;
                }
            }
            else if (m_RecurFrequency == CalendarRecurrenceFrequency.Yearly)
            {
                // Yearly periods that are multiples of 12 become years, so 24 gives 2. Any other
                // value, such as 5, is stored unchanged.
                if ((m_Period % 12) == 0)
                {
                    thisPattern.RecurrencePeriod = m_Period / 12;
                }
                else
                {
                    thisPattern.RecurrencePeriod = m_Period;
                }
                // The repeat month is taken from the first occurrence. For a known non-Gregorian
                // calendar it is read from that calendar, falling back to the Gregorian month if
                // creating the calendar or reading the month throws.
                int month = m_FirstDateTime.Month;
                if ((m_CalendarType != CalendarType_t.UNKNOWN) && (m_CalendarType != CalendarType_t.GREGORIAN))
                {
                    try
                    {
                        month = m_CalendarType.CreateCalendar().GetMonth(m_FirstDateTime);
                    }
                    catch (Exception)
                    {
                        month = m_FirstDateTime.Month;
                    }
                }
                if (m_PatternType == CalendarRecurrencePatternType.MonthNth)
                {
                    // The month goes to the third parameter here, but to the second for the
                    // day-of-month form below, matching the blob layout comment.
                    thisPattern.RecurrenceType = RecurrenceType_t.Repeat_on_mth_DayOfWeek_in_Month_every_nth_year;
                    thisPattern.RecurrenceTypeSpecificParameter1 = m_MonthNthPattern_N;
                    thisPattern.RecurrenceTypeSpecificParameter2 = m_MonthNthPattern_DayOfWeek;
                    thisPattern.RecurrenceTypeSpecificParameter3 = month;
                }
                else if (m_PatternType == CalendarRecurrencePatternType.Month
                    || m_PatternType == CalendarRecurrencePatternType.MonthEnd)
                {
                    thisPattern.RecurrenceType = RecurrenceType_t.Repeat_on_DayOfMonth_of_Month_every_nth_year;
                    thisPattern.RecurrenceTypeSpecificParameter1 = m_MonthPattern_DayOfMonth;
                    thisPattern.RecurrenceTypeSpecificParameter2 = month;
                }
            }

            return thisPattern;
        }

        public static RecurrencePatternBlob_t? Build(IATLoggingEx a_logger, CalendarRecurrencePattern a_sourcePattern)
        {
            CalendarRecurrencePattern p = a_sourcePattern;
            if (p == null) return null;

            try
            {
                // The source's calendar type is cast by number to CalendarType_t. The chain's
                // return values are not used, since each with* call mutates this one builder.
                RecurrencePatternBuilder builder = RecurrencePatternBuilder.Init(
                    (CalendarType_t)p.RecurrenceCalendarType,
                    p.FirstDayOfWeek, p.FirstDateTime);
                builder.withFrequency(p.RecurrenceFrequency, p.Period);
                builder.withPattern(p.RecurrencePatternType, p.PatternSpecificPattern, p.PatternSpecificNth);
                builder.withEnd(p.RecurrenceEndType, p.OccurrenceCount, p.EndDate);
                return builder.Build();
            }
            catch (Exception exc)
            {
                // Logging happens only when a logger is given. Without one the failure is silent,
                // and only the null result shows it.
                if (a_logger != null) a_logger.LOG_WARNING("RecurrencePatternBuilder.Build", exc);
            }
            return null;
        }
        public static RecurrencePatternBlob_t? Build(CalendarRecurrencePattern a_sourcePattern)
        {
            // Same conversion, without logging.
            return Build(null, a_sourcePattern);
        }
    }
}
