/*
 * Turns a raw recurrence blob from a calendar message into the sync layer's
 * RecurrencePatternBlob_t in two steps. Parse decodes the bytes with MAPICalParser, and
 * CreateRecurrencePattern hands the decoded pattern to loadRecurrencePattern. That method reads
 * each field of the MAPI pattern, maps the enum values through small switch helpers, fills a
 * CalendarRecurrencePattern and passes it to RecurrencePatternBuilder. Every public step logs
 * failures and returns null instead of throwing, so a caller tests each result for null before
 * moving on.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;
using UMSMAPICalWrapper;

namespace XpClientSyncOutlook.Redemption
{
    /// <summary>
    /// Loads recurrence data from MAPI messages.
    /// </summary>
    public class MailCalendarRecLoader
    {
        /// <summary>
        /// Raw end-type codes matched by getRecurrenceEndType; any other value means the series has
        /// no end.
        /// </summary>
        private const int RecEndTypeDate = 0x2021;
        private const int RecEndTypeAfterXOccurrences = 0x2022;

        /// <summary>
        /// Parses recurrence pattern from byte array.
        /// </summary>
        public static CalAppointmentRecurrencePattern Parse(byte[] a_recPatternBytes)
        {
            // Any decoding error is logged as a warning and the method returns null, so a
            // malformed blob never aborts the conversion of the whole message.
            try
            {
                return MAPICalParser.Parse(a_recPatternBytes);
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
            return null;
        }

        /// <summary>
        /// Creates recurrence pattern blob from MAPI pattern.
        /// </summary>
        public static RecurrencePatternBlob_t? CreateRecurrencePattern(CalAppointmentRecurrencePattern a_sourcePattern)
        {
            // A null input is answered with null before the try block, so no warning is logged for
            // it.
            if (a_sourcePattern == null)
                return null;

            try
            {
                return loadRecurrencePattern(a_sourcePattern);
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }

            return null;
        }

        private static RecurrencePatternBlob_t? loadRecurrencePattern(CalAppointmentRecurrencePattern a_sourcePattern)
        {
            if (a_sourcePattern == null)
                return null;

            // The decoded appointment may carry no recurrence data at all; that case yields null
            // rather than an empty pattern.
            CalRecurrencePattern mapiRecPat = a_sourcePattern.RecurrencePattern;
            if (mapiRecPat == null)
                return null;

            try
            {
                DateTime endDate = mapiRecPat.EndDate;
                int occurrenceCount = mapiRecPat.OccurrenceCount;
                int period = mapiRecPat.Period;
                int calendarType = mapiRecPat.CalendarType;

                // The enum mappings below each fall back to a default (NoEndDate, Sunday,
                // Undefined, Day) for values they don't know, so an odd value gives a usable
                // pattern instead of a failure.
                CalendarRecurrenceEndType endType = getRecurrenceEndType(mapiRecPat.EndType);
                CalendarFirstDayOfWeek firstDayOfWeek = getFirstDOW(mapiRecPat);
                CalendarRecurrenceFrequency frequency = getFrequency(mapiRecPat);
                CalendarRecurrencePatternType patternType = getPatternType(mapiRecPat);
                DateTime startDate = mapiRecPat.StartDate;
                DateTime firstDateTime = mapiRecPat.FirstDateTime;

                // Item1 is the week or month bit pattern and Item2 is the nth-occurrence value;
                // both are 0 for patterns that have neither.
                Tuple<int, int> patternSpecific = getPatternTypeSpecific(mapiRecPat);

                CalendarRecurrencePattern rp = new CalendarRecurrencePattern();
                // SpecifyKind changes only the Kind flag, not the ticks, so every date keeps its
                // value as read but loses any UTC or local marking before it reaches the builder.
                rp.EndDate = DateTime.SpecifyKind(endDate, DateTimeKind.Unspecified);
                rp.OccurrenceCount = occurrenceCount;
                rp.Period = period;
                rp.FirstDayOfWeek = firstDayOfWeek;
                rp.FirstDateTime = DateTime.SpecifyKind(firstDateTime, DateTimeKind.Unspecified);
                rp.StartDate = DateTime.SpecifyKind(startDate, DateTimeKind.Unspecified);
                rp.RecurrenceFrequency = frequency;
                rp.RecurrencePatternType = patternType;
                rp.PatternSpecificPattern = patternSpecific.Item1;
                rp.PatternSpecificNth = patternSpecific.Item2;
                rp.RecurrenceEndType = endType;
                rp.RecurrenceCalendarType = getCalendarType(calendarType);

                // Exceptions from the builder or from getPatternTypeSpecific, which has no catch
                // of its own, are logged here and turn into a null result.
                return RecurrencePatternBuilder.Build(null, rp);
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }

            return null;
        }

        private static CalendarRecurrenceFrequency getFrequency(CalRecurrencePattern a_pattern)
        {
            // A failing property read is swallowed and ends in Undefined, the same as an unmapped
            // frequency.
            try
            {
                switch (a_pattern.RecurFrequency)
                {
                    case CalRecurFrequency.calFrequencyDaily:
                        return CalendarRecurrenceFrequency.Daily;
                    case CalRecurFrequency.calFrequencyWeekly:
                        return CalendarRecurrenceFrequency.Weekly;
                    case CalRecurFrequency.calFrequencyMonthly:
                        return CalendarRecurrenceFrequency.Monthly;
                    case CalRecurFrequency.calFrequencyYearly:
                        return CalendarRecurrenceFrequency.Yearly;
                }
            }
            catch { }

            return CalendarRecurrenceFrequency.Undefined;
        }

        private static CalendarRecurrencePatternType getPatternType(CalRecurrencePattern a_pattern)
        {
            try
            {
                // A pattern type missing from this switch becomes Day, while
                // getPatternTypeSpecific gives (0, 0) for the same input, so such a pattern is
                // built as a plain daily one.
                switch (a_pattern.PatternType)
                {
                    case CalPatternType.calDay:
                        return CalendarRecurrencePatternType.Day;
                    case CalPatternType.calWeek:
                        return CalendarRecurrencePatternType.Week;
                    case CalPatternType.calMonth:
                        return CalendarRecurrencePatternType.Month;
                    case CalPatternType.calMonthEnd:
                        return CalendarRecurrencePatternType.MonthEnd;
                    case CalPatternType.calMonthNth:
                        return CalendarRecurrencePatternType.MonthNth;
                    case CalPatternType.calHjMonth:
                        return CalendarRecurrencePatternType.HjMonth;
                    case CalPatternType.calHjMonthEnd:
                        return CalendarRecurrencePatternType.HjMonthEnd;
                    case CalPatternType.calHjMonthNth:
                        return CalendarRecurrencePatternType.HjMonthNth;
                }
            }
            catch { }

            return CalendarRecurrencePatternType.Day;
        }

        /// <summary>
        /// Chooses which pattern-specific field applies from the pattern type. Example: calWeek
        /// gives (WeekRecurrencePattern, 0), calMonthNth gives (MonthRecurrencePattern, N), and
        /// calDay falls to the default and gives (0, 0).
        /// </summary>
        private static Tuple<int, int> getPatternTypeSpecific(CalRecurrencePattern a_pattern)
        {
            if (a_pattern == null)
                return new Tuple<int, int>(0, 0);

            CalPatternTypeSpecific patternTypeSpecific = a_pattern.PatternTypeSpecific;
            CalPatternType patternType = a_pattern.PatternType;

            switch (patternType)
            {
                case CalPatternType.calWeek:
                    return new Tuple<int, int>(patternTypeSpecific.WeekRecurrencePattern, 0);

                // Month and month-end types, Hj variants included, use only the month pattern,
                // with no nth value.
                case CalPatternType.calMonth:
                case CalPatternType.calMonthEnd:
                case CalPatternType.calHjMonth:
                case CalPatternType.calHjMonthEnd:
                    return new Tuple<int, int>(patternTypeSpecific.MonthRecurrencePattern, 0);

                case CalPatternType.calMonthNth:
                case CalPatternType.calHjMonthNth:
                    return new Tuple<int, int>(patternTypeSpecific.MonthRecurrencePattern, patternTypeSpecific.N);

                default:
                    return new Tuple<int, int>(0, 0);
            }
        }

        private static CalendarFirstDayOfWeek getFirstDOW(CalRecurrencePattern a_pattern)
        {
            // An unknown or unreadable first day of the week falls back to Sunday.
            try
            {
                switch (a_pattern.FirstDOW)
                {
                    case CalFirstDOW.calSunday:
                        return CalendarFirstDayOfWeek.Sunday;
                    case CalFirstDOW.calMonday:
                        return CalendarFirstDayOfWeek.Monday;
                    case CalFirstDOW.calTuesday:
                        return CalendarFirstDayOfWeek.Tuesday;
                    case CalFirstDOW.calWednesday:
                        return CalendarFirstDayOfWeek.Wednesday;
                    case CalFirstDOW.calThursday:
                        return CalendarFirstDayOfWeek.Thursday;
                    case CalFirstDOW.calFriday:
                        return CalendarFirstDayOfWeek.Friday;
                    case CalFirstDOW.calSaturday:
                        return CalendarFirstDayOfWeek.Saturday;
                }
            }
            catch { }

            return CalendarFirstDayOfWeek.Sunday;
        }

        private static CalendarRecurrenceEndType getRecurrenceEndType(int a_endType)
        {
            switch (a_endType)
            {
                case RecEndTypeDate:
                    return CalendarRecurrenceEndType.EndAfterDate;
                case RecEndTypeAfterXOccurrences:
                    return CalendarRecurrenceEndType.EndAfterOccurrences;
                default:
                    return CalendarRecurrenceEndType.NoEndDate;
            }
        }

        /// <summary>
        /// Casts the raw calendar type only when CalendarType defines that exact value; an
        /// undefined number, or an ArgumentException from Enum.IsDefined when the enum's underlying
        /// type is not int, gives CalendarType.Default.
        /// </summary>
        private static CalendarType getCalendarType(int nCalendarType)
        {
            try
            {
                if (Enum.IsDefined(typeof(CalendarType), nCalendarType))
                {
                    return (CalendarType)nCalendarType;
                }
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }

            return CalendarType.Default;
        }

        /// <summary>
        /// Drops seconds and fractions but keeps Kind. Example: 10:15:42.500 becomes 10:15:00.
        /// </summary>
        private static DateTime getNormalized(DateTime a_src)
        {
            return new DateTime(a_src.Year, a_src.Month, a_src.Day, a_src.Hour, a_src.Minute, 0, a_src.Kind);
        }

        /// <summary>
        /// Every access returns ATLog.Write, so warnings from all helpers in this class go to the
        /// shared Atlas log.
        /// </summary>
        protected static IATLog Logger => ATLog.Write;
    }
}
