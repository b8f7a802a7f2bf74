/*
 * Converts the MAPI recurrence data of a recurring appointment (a raw pattern blob and a time zone
 * blob) into the sync layer's recurrence pattern, its start and end timestamps, and its list of
 * recurrence exceptions. Static helpers parse the bytes, then map the parsed pattern field by
 * field into a CalendarRecurrencePattern and build a blob from it. Exceptions are matched through
 * dictionaries keyed by calendar date: deleted instance dates that also have an exception info are
 * dropped, the rest become cancelled exceptions, and AddExceptionData merges these with the
 * appointment's existing modified exceptions. Derived classes supply the two abstract hooks that
 * adjust single exceptions. Nearly every method catches exceptions, logs a warning and returns
 * null or false instead of throwing.
 */
using CALBEREL.Atlas.EWS;
using CALBEREL.Atlas.EWS.CalendarSync;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;
using System.Collections.Generic;
using UMSMAPICalWrapper;
using CALBEREL.XpSyncOutlookEWS.CalendarSync;
using System.Linq;

namespace CALBEREL.XpSyncOutlookEWS.CalendarSync
{
    /// <summary>
    /// Base for appointment recurrence loaders; the static members only parse and convert, while
    /// the instance members merge exceptions into an appointment and call the two abstract hooks
    /// below.
    /// </summary>
    public abstract class EWSCalendarRecLoader : EWSCalendarDefines
    {
        /// <summary>
        /// Hook run for a cancelled exception only when a CalExceptionInfo was found for its
        /// ChangedDate's date, so calInfo is never null here; callers ignore the returned bool.
        /// </summary>
        protected abstract bool AdjustDeletedExceptionData(RecurrenceException exc, CalExceptionInfo calInfo);
        /// <summary>
        /// Hook run for every non-null modified exception already on the appointment, even when no
        /// info matched, so calInfo may be null; callers ignore the returned bool.
        /// </summary>
        protected abstract bool AdjustModifiedExceptionData(RecurrenceException exc, CalExceptionInfo calInfo);
        /// <summary>
        /// Turns a MAPI recurrence blob into a pattern object; any parser exception is logged as a
        /// warning and null is returned, so callers must read null as "could not be parsed".
        /// </summary>
        public static CalAppointmentRecurrencePattern Parse(byte[] a_recPatternBytes, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                return MAPICalParser.Parse(a_recPatternBytes);
            }
            catch (Exception excp)
            {
                logger.WARNING(excp);
            }
            return null;
        }
        /// <summary>
        /// Null input returns null without logging; otherwise delegates to loadRecurrencePattern,
        /// and any exception that escapes it is logged and gives null.
        /// </summary>
        public static RecurrencePatternBlob_t? CreateRecurrencePattern(CalAppointmentRecurrencePattern a_sourcePattern, IATLog a_logger)
        {
            if (a_sourcePattern == null)
            {
                return null;
            }
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                return loadRecurrencePattern(a_sourcePattern, logger);
            }
            catch (Exception excp)
            {
                logger.WARNING(excp);
            }
            return null;
        }
        /// <summary>
        /// Same shape as Parse but for the time zone blob; CalculateRecurrencePatternTimestamps
        /// reads only KeyName from its result.
        /// </summary>
        public static CalTimeZoneDefinition ParseTZ(byte[] a_recPatternTZBytes, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                return MAPITZParser.Parse(a_recPatternTZBytes);
            }
            catch (Exception excp)
            {
                logger.WARNING(excp);
            }
            return null;
        }
        /// <summary>
        /// Reads every value from the inner pattern, maps the enumerations through helpers that
        /// fall back to defaults, copies the results onto a fresh CalendarRecurrencePattern and
        /// passes it to RecurrencePatternBuilder.
        /// </summary>
        private static RecurrencePatternBlob_t? loadRecurrencePattern(CalAppointmentRecurrencePattern a_sourcePattern, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            CalAppointmentRecurrencePattern calAppointmentPattern = a_sourcePattern;
            if (calAppointmentPattern == null)
            {
                return null;
            }
            // The parsed outer object can exist without an inner pattern; that case gives null
            // rather than an empty blob.
            CalRecurrencePattern calRecPattern = calAppointmentPattern.RecurrencePattern;
            if (calRecPattern == null)
            {
                return null;
            }

            try
            {
                DateTime endDate = calRecPattern.EndDate;
                int occCount = calRecPattern.OccurrenceCount;
                int period = calRecPattern.Period;
                int calType = calRecPattern.CalendarType;
                // The enum helpers return a fallback instead of throwing, so an unknown value
                // yields Undefined frequency, Day pattern type, Sunday or NoEndDate and the build
                // still goes on.
                CalendarRecurrenceEndType endType = getRecurrenceEndType(calRecPattern.EndType);
                CalendarFirstDayOfWeek firstDOW = getFirstDOW(calRecPattern);
                CalendarRecurrenceFrequency frequency = getFrequency(calRecPattern);
                CalendarRecurrencePatternType patternType = getPatternType(calRecPattern);
                DateTime startDate = calRecPattern.StartDate;
                DateTime firstDateTime = calRecPattern.FirstDateTime;
                // getPatternTypeSpecific has no try/catch of its own; if it throws, the catch
                // below logs it and the whole pattern becomes null.
                Tuple<int, int> patternTypeSpecifics = getPatternTypeSpecific(calRecPattern);






                CalendarRecurrencePattern recPattern = new CalendarRecurrencePattern();
                // SpecifyKind only relabels the value as Unspecified and keeps its ticks, so a
                // 09:00 reading stays 09:00 whatever Kind the parser gave it.
                recPattern.EndDate = DateTime.SpecifyKind(endDate, DateTimeKind.Unspecified);
                recPattern.OccurrenceCount = occCount;
                recPattern.Period = period;
                recPattern.FirstDayOfWeek = firstDOW;
                recPattern.FirstDateTime = DateTime.SpecifyKind(firstDateTime, DateTimeKind.Unspecified);
                recPattern.StartDate = DateTime.SpecifyKind(startDate, DateTimeKind.Unspecified);
                recPattern.RecurrenceFrequency = frequency;
                recPattern.RecurrencePatternType = patternType;
                // Item1 holds the weekday mask or month pattern value and Item2 the Nth value;
                // both are 0 for pattern types that use neither.
                recPattern.PatternSpecificPattern = patternTypeSpecifics.Item1;
                recPattern.PatternSpecificNth = patternTypeSpecifics.Item2;
                recPattern.RecurrenceEndType = endType;
                // The raw calendar type integer is checked against the target enum; values it does
                // not define become Default.
                recPattern.RecurrenceCalendarType = getCalendarType(calType, logger);
                // The builder gets null as its first argument and only the prepared pattern; its
                // result is the nullable blob handed back to the caller.
                return RecurrencePatternBuilder.Build(null, recPattern);
            }
            catch (Exception excp)
            {
                logger.WARNING(excp);
            }
            return null;
        }

        /// <summary>
        /// The four known frequencies map one to one; any other value, or an exception while
        /// reading the property, gives Undefined.
        /// </summary>
        private static CalendarRecurrenceFrequency getFrequency(CalRecurrencePattern a_pattern)
        {
            try
            {
                switch (a_pattern.RecurFrequency)
                {
                    case CalRecurFrequency.calRecurFrequency_daily: return CalendarRecurrenceFrequency.Daily;
                    case CalRecurFrequency.calRecurFrequency_weekly: return CalendarRecurrenceFrequency.Weekly;
                    case CalRecurFrequency.calRecurFrequency_monthly: return CalendarRecurrenceFrequency.Monthly;
                    case CalRecurFrequency.calRecurFrequency_yearly: return CalendarRecurrenceFrequency.Yearly;
                }
            }
            catch { }
            return CalendarRecurrenceFrequency.Undefined;
        }
        /// <summary>
        /// Maps pattern types one to one except calPatternType_yearly, which is mapped to Month, so
        /// yearly patterns reach the builder with the Month pattern type.
        /// </summary>
        private static CalendarRecurrencePatternType getPatternType(CalRecurrencePattern a_pattern)
        {
            try
            {
                switch (a_pattern.PatternType)
                {
                    case CalPatternType.calPatternType_day: return CalendarRecurrencePatternType.Day;
                    case CalPatternType.calPatternType_week: return CalendarRecurrencePatternType.Week;
                    case CalPatternType.calPatternType_month: return CalendarRecurrencePatternType.Month;
                    case CalPatternType.calPatternType_monthNth: return CalendarRecurrencePatternType.MonthNth;
                    case CalPatternType.calPatternType_monthEnd: return CalendarRecurrencePatternType.MonthEnd;
                    case CalPatternType.calPatternType_HjMonth: return CalendarRecurrencePatternType.HjMonth;
                    case CalPatternType.calPatternType_HjMonthNth: return CalendarRecurrencePatternType.HjMonthNth;
                    case CalPatternType.calPatternType_yearly: return CalendarRecurrencePatternType.Month;
                }
            }
            catch { }
            // Unknown pattern types and read failures fall back to Day.
            return CalendarRecurrencePatternType.Day;
        }
        /// <summary>
        /// Returns (pattern value, N): week gives (WeekRecurrencePattern, 0); month, Hijri month,
        /// month end and yearly give (MonthRecurrencePattern, 0); the two Nth variants give
        /// (MonthRecurrencePattern, N); day and anything else give (0, 0).
        /// </summary>
        private static Tuple<int, int> getPatternTypeSpecific(CalRecurrencePattern a_pattern)
        {
            if (a_pattern == null)
            {
                return new Tuple<int, int>(0, 0);
            }
            CalPatternTypeSpecific patternSpecific = a_pattern.PatternTypeSpecific;
            switch (a_pattern.PatternType)
            {
                case CalPatternType.calPatternType_week: return new Tuple<int, int>(patternSpecific.WeekRecurrencePattern, 0);

                case CalPatternType.calPatternType_month:
                case CalPatternType.calPatternType_HjMonth:
                case CalPatternType.calPatternType_monthEnd:
                case CalPatternType.calPatternType_yearly: return new Tuple<int, int>(patternSpecific.MonthRecurrencePattern, 0);

                case CalPatternType.calPatternType_monthNth:
                case CalPatternType.calPatternType_HjMonthNth: return new Tuple<int, int>(patternSpecific.MonthRecurrencePattern, patternSpecific.N);

                default: return new Tuple<int, int>(0, 0);
            }
        }
        /// <summary>
        /// Maps the MAPI first day of week to the sync enum; an unknown value or a failing read
        /// falls back to Sunday.
        /// </summary>
        private static CalendarFirstDayOfWeek getFirstDOW(CalRecurrencePattern a_pattern)
        {
            try
            {

                switch (a_pattern.FirstDOW)
                {
                    case CalFirstDOW.DOW_SUNDAY: return CALBEREL.Atlas.UserPresence.CalendarSync.CalendarFirstDayOfWeek.Sunday;
                    case CalFirstDOW.DOW_MONDAY: return CALBEREL.Atlas.UserPresence.CalendarSync.CalendarFirstDayOfWeek.Monday;
                    case CalFirstDOW.DOW_TUESDAY: return CALBEREL.Atlas.UserPresence.CalendarSync.CalendarFirstDayOfWeek.Tuesday;
                    case CalFirstDOW.DOW_WEDNESDAY: return CALBEREL.Atlas.UserPresence.CalendarSync.CalendarFirstDayOfWeek.Wednesday;
                    case CalFirstDOW.DOW_THURSDAY: return CALBEREL.Atlas.UserPresence.CalendarSync.CalendarFirstDayOfWeek.Thursday;
                    case CalFirstDOW.DOW_FRIDAY: return CALBEREL.Atlas.UserPresence.CalendarSync.CalendarFirstDayOfWeek.Friday;
                    case CalFirstDOW.DOW_SATURDAY: return CALBEREL.Atlas.UserPresence.CalendarSync.CalendarFirstDayOfWeek.Saturday;
                }
            }
            catch { }
            return CalendarFirstDayOfWeek.Sunday;
        }
        /// <summary>
        /// Takes the raw integer and compares it against the CalEndType members cast to int, e.g.
        /// the count value gives EndAfterOccurrences and the end date value EndAfterDate.
        /// </summary>
        private static CalendarRecurrenceEndType getRecurrenceEndType(Int32 a_endType)
        {
            switch (a_endType)
            {
                case (Int32)CalEndType.endtype_count: return CalendarRecurrenceEndType.EndAfterOccurrences;
                case (Int32)CalEndType.endtype_enddate: return CalendarRecurrenceEndType.EndAfterDate;
            }
            return CalendarRecurrenceEndType.NoEndDate;//any other
        }
        /// <summary>
        /// Enum.IsDefined accepts the integer only if it equals a declared member, so the cast
        /// never produces an undeclared value; an integer without a member gives Default, as does
        /// any exception, which is logged.
        /// </summary>
        private static CALBEREL.Atlas.UserPresence.CalendarSync.CalendarType getCalendarType(Int32 nCalendarType, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                if (Enum.IsDefined(typeof(CALBEREL.Atlas.UserPresence.CalendarSync.CalendarType), nCalendarType))
                {
                    return (CALBEREL.Atlas.UserPresence.CalendarSync.CalendarType)nCalendarType;
                }
            }
            catch (Exception excp)
            {
                logger.WARNING(excp);
            }
            return CALBEREL.Atlas.UserPresence.CalendarSync.CalendarType.Default;
        }
        /// <summary>
        /// Drops seconds and the sub-second part and keeps Kind, e.g. 10:30:45.5 becomes 10:30:00.
        /// </summary>
        private static DateTime getNormalized(DateTime a_src)
        {
            return new DateTime(a_src.Year, a_src.Month, a_src.Day, a_src.Hour, a_src.Minute, 0, a_src.Kind);
        }
        /// <summary>
        /// Returns (start, end, time zone key name); start joins the pattern's StartDate with
        /// StartTimeOffset and end joins EndDate with EndTimeOffset, both through
        /// CombineDateAndTime.
        /// </summary>
        public static (DateTime?, DateTime?, string) CalculateRecurrencePatternTimestamps(CalAppointmentRecurrencePattern recurrencePattern,
                                                                                        CalTimeZoneDefinition calTZ,
                                                                                        IATLog a_logger)
        {
            if (recurrencePattern == null)
            {
                // A missing outer or inner pattern and any exception all give three nulls, so
                // callers cannot tell these cases apart from the result.
                return (null, null, null);
            }
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                CalRecurrencePattern calRecPattern = recurrencePattern.RecurrencePattern;
                if (calRecPattern == null)
                {
                    return (null, null, null);
                }
                DateTime startDate = calRecPattern.StartDate;
                DateTime endDate = calRecPattern.EndDate;
                DateTime startTimeOffset = recurrencePattern.StartTimeOffset;
                DateTime endTimeOffset = recurrencePattern.EndTimeOffset;

                DateTime startDateVal = EWSConverterFunctions.CombineDateAndTime(startDate, startTimeOffset);
                DateTime endDateVal = EWSConverterFunctions.CombineDateAndTime(endDate, endTimeOffset);
                // A null time zone still returns both dates, with a null key name.
                string tZKeyName = null;
                if (calTZ != null)
                {
                    tZKeyName = calTZ.KeyName;
                }
                return (startDateVal, endDateVal, tZKeyName);


            }
            catch (Exception excp)
            {
                logger.WARNING(excp);
            }
            return (null, null, null);
        }

        /// <summary>
        /// Maps the deleted instance dates by date, then removes every date that also appears as
        /// the OriginalStartDate date of an exception info, so occurrences with an info are not
        /// reported as deletions; e.g. deleted {3rd, 10th} with an info originally on the 10th
        /// gives {3rd}.
        /// </summary>
        public static Dictionary<DateTime, CalInstanceDate> GetDeletedExceptionDates(CalAppointmentRecurrencePattern calAppointmentPattern, IATLog a_logger)
        {
            if (calAppointmentPattern == null)
            {
                return null;
            }
            CalRecurrencePattern calRecPattern = calAppointmentPattern.RecurrencePattern;
            if (calRecPattern == null)
            {
                return null;
            }
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                // CreateExceptionDatesMap returns null for a null or empty list, so both checks
                // below lead to null.
                Dictionary<DateTime, CalInstanceDate> calInstanceDates = CreateExceptionDatesMap(calRecPattern.DeletedInstanceDates, logger);
                if (calInstanceDates == null)
                {
                    return null;
                }
                if (calInstanceDates.Count < 1)
                {
                    return null;
                }
                // Keyed here by the date of OriginalStartDate, unlike the public overload, which
                // keys by the date of StartDateTime.
                Dictionary<DateTime, CalExceptionInfo> calInfos = CreateExceptionInfosMap
                    (   
                        calAppointmentPattern.ExceptionInfoList,
                        exceptionInfo => exceptionInfo.OriginalStartDate.Date, 
                        logger
                    );
                if (calInfos == null)
                {
                    // Without any exception info there is nothing to filter, so the unfiltered map
                    // is returned.
                    return calInstanceDates;
                }
                if (calInfos.Count < 1)
                {
                    return calInstanceDates;
                }
                // A new map is built rather than editing calInstanceDates; it can end up empty,
                // not null, when every deleted date has an info.
                Dictionary<DateTime, CalInstanceDate> retVal = new Dictionary<DateTime, CalInstanceDate>();
                foreach (KeyValuePair<DateTime, CalInstanceDate> keyValue in calInstanceDates)
                {
                    DateTime key = keyValue.Key;
                    if (!calInfos.ContainsKey(key))
                    {
                        retVal[key] = keyValue.Value;
                    }
                }
                return retVal;
            }
            catch (Exception excp)
            {
                logger.WARNING(excp);
            }
            return null;
        }
        /// <summary>
        /// Turns deleted instance dates into cancelled RecurrenceException objects, keeping each
        /// input key; fnCreateStartDate supplies the start time of each occurrence, and entries for
        /// which it gives null are skipped.
        /// </summary>
        public static Dictionary<DateTime, RecurrenceException> GetDeletedExceptions(Func<CalInstanceDate, DateTime?> fnCreateStartDate,
                                                                                    Dictionary<DateTime, CalInstanceDate> deletedInstanceDates,
                                                                                    IATLog a_logger)
        {
            if(deletedInstanceDates == null)
            {
                return null;
            }
            // An empty map gives null, so callers see null both for "no deletions" and for
            // failure.
            if (deletedInstanceDates.Count < 1)
            {
                return null;
            }
            IATLog logger = ATLogVerifier.Verify(a_logger);
            if (fnCreateStartDate == null)
            {
                // The warning names startDateConversionFunc, which is fnCreateStartDate here.
                logger.WARNING("InvalidParameter: startDateConversionFunc == null.");
                return null;
            }
            try
            {
                Dictionary<DateTime, RecurrenceException> retVal = new Dictionary<DateTime, RecurrenceException>();
                foreach (KeyValuePair<DateTime, CalInstanceDate> keyValuePair in deletedInstanceDates)
                {
                    DateTime key = keyValuePair.Key;
                    CalInstanceDate value = keyValuePair.Value;
                    if (value == null)
                    {
                        continue;
                    }

                    // An exception thrown by the caller's function stops the whole loop, and the
                    // catch below turns the result into null.
                    DateTime? startDateVal = fnCreateStartDate(value);
                    if(startDateVal == null)
                    {
                        continue;
                    }
                    if(startDateVal.HasValue == false)
                    {
                        continue;
                    }

                    RecurrenceException exception = new RecurrenceException();
                    exception.Cancelled = true;
                    exception.OriginalDate = startDateVal.Value;
                    // ChangedDate is set equal to OriginalDate so that GetCorrespondingInfo, which
                    // looks up by ChangedDate's date, can find an info for this cancelled
                    // exception.
                    exception.ChangedDate = startDateVal.Value;
                    retVal[key] = exception;

                }
                return retVal;

            }
            catch (Exception excp)
            {
                logger.WARNING(excp);
            }
            return null;
        }
        /// <summary>
        /// Keys each instance date by the date part of its Value, dropping the time; two entries on
        /// the same day share one key and the later one wins, e.g. 09:00 and 14:00 on one day leave
        /// only the 14:00 entry.
        /// </summary>
        public static Dictionary<DateTime, CalInstanceDate> CreateExceptionDatesMap(List<CalInstanceDate> dates,
                                                                                    IATLog a_logger)
        {
            if (dates == null)
            {
                return null;
            }
            if (dates.Count < 1)
            {
                return null;
            }
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                Dictionary<DateTime, CalInstanceDate> retVal = new Dictionary<DateTime, CalInstanceDate>();

                foreach (CalInstanceDate exception in dates)
                {
                    // Null entries are skipped; if every entry is null, an empty map is returned,
                    // while a null or empty list gives null.
                    if (exception == null)
                    {
                        continue;
                    }
                    DateTime key = exception.Value.Date;
                    retVal[key] = exception;
                }
                return retVal;

            }
            catch (Exception excp)
            {
                logger.WARNING(excp);
            }
            return null;
        }
        /// <summary>
        /// Public overload that keys each info by the date part of StartDateTime.
        /// </summary>
        public static Dictionary<DateTime, CalExceptionInfo> CreateExceptionInfosMap(List<CalExceptionInfo> calInfos,
                                                                            IATLog a_logger)
        {
            return CreateExceptionInfosMap(calInfos,
                                           exceptionInfo => exceptionInfo.StartDateTime.Date,
                                           a_logger);
        }
        /// <summary>
        /// Builds a date-keyed info map with a caller-chosen key; a null or empty list or a null
        /// key function gives null, null items are skipped, and same-day entries overwrite each
        /// other with the last one kept.
        /// </summary>
        protected static Dictionary<DateTime, CalExceptionInfo> CreateExceptionInfosMap(List<CalExceptionInfo> calInfos,
                                                                                        Func<CalExceptionInfo,DateTime> fnGetKey,
                                                                                        IATLog a_logger)
        {

            if (calInfos == null)
            {
                return null;
            }
            if (calInfos.Count < 1)
            {
                return null;
            }
            if(fnGetKey == null)
            {
                return null;
            }
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {

                Dictionary<DateTime, CalExceptionInfo> retVal = new Dictionary<DateTime, CalExceptionInfo>();

                foreach (CalExceptionInfo exc in calInfos)
                {
                    if (exc == null)
                    {
                        continue;
                    }
                    // An exception thrown by fnGetKey aborts the map and gives null through the
                    // catch below.
                    DateTime key = fnGetKey(exc);
                    retVal[key] = exc;
                }

                return retVal;

            }
            catch (Exception excp)
            {
                logger.WARNING(excp);
            }
            return null;
        }

        /// <summary>
        /// Builds the default info map, keyed by StartDateTime's date, which lets
        /// GetCorrespondingInfo match an exception whose ChangedDate falls on an info's start date.
        /// </summary>
        public static Dictionary<DateTime, CalExceptionInfo> GetDefaultExceptionInfos(CalAppointmentRecurrencePattern recPattern,
                                                                                            IATLog a_logger)
        {
            if(recPattern == null)
            {
                return null;
            }
            return CreateExceptionInfosMap(recPattern.ExceptionInfoList,
                                           a_logger);
        }

        /// <summary>
        /// Compares the computed start and end against the appointment and logs mismatches at INFO;
        /// a mismatch still returns true, and false comes only from a null appointment, a missing
        /// value or an exception.
        /// </summary>
        protected static bool CheckAndCompareTimestamps(CalendarSourceAppointment calendarAppointment,
                                                        DateTime? startDateUtcVal,
                                                        DateTime? endDateLocalVal,
                                                        IATLog a_logger)
        {
            if (calendarAppointment == null)
            {
                return false;
            }
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                // Subject serves only as a log marker, with "n.a." for appointments without one.
                string appointmentMarker = calendarAppointment.Subject ?? "n.a.";
                if (startDateUtcVal == null)
                {
                    logger.INFO("Appointment " + appointmentMarker + " no startDateVal retrieved. Comparison impossible.");
                    return false;
                }
                if (endDateLocalVal == null)
                {
                    logger.INFO("Appointment " + appointmentMarker + " no endDateVal retrieved. Comparison impossible.");
                    return false;
                }

                DateTime startDateVal = startDateUtcVal.Value;
                DateTime endDateVal = endDateLocalVal.Value;
                // DateTime.Compare compares ticks only and ignores Kind, so a Utc and a Local
                // value with the same clock reading count as equal.
                int intVal = DateTime.Compare(startDateVal,
                                              calendarAppointment.StartTime);
                if (intVal != 0)
                {
                    logger.INFO(string.Format("Appointment {0}. startDates rec({1}) : app({2}) do not match.",
                                                appointmentMarker,
                                                startDateVal,
                                                calendarAppointment.StartTime));
                }
                RecurrencePatternBlob_t? recPattern = calendarAppointment.RecurrencePattern;
                if (recPattern == null)
                {
                    return true;
                }

                RecurrenceEndKind_t endKind = recPattern.Value.RecurrenceEndKind;
                // The end time is checked only for recurrences that end by date; every other end
                // kind returns true here.
                if(RecurrenceEndKind_t.EndByDate != endKind)
                {
                    return true;
                }

                // Only the time of day is compared, since endDateVal carries the pattern's end
                // date, not the end of the first occurrence.
                TimeSpan endTime = endDateVal.TimeOfDay;

                DateTime localEndTime = calendarAppointment.EndTime;

                // The appointment's end time is converted with its own TimeZoneId before
                // comparing; if that fails, the mismatch message is logged with the unconverted
                // value and true is still returned.
                DateTime? endTimeLocal = EWSConverterFunctions.ConvertLocalTime(localEndTime, calendarAppointment.TimeZoneId, logger);
                if (endTimeLocal == null)
                {
                    logger.INFO(string.Format("Appointment {0}. endDateTimes rec({1}) : app({2}) do not match.",
                                                                                                appointmentMarker,
                                                                                                endTime,
                                                                                                localEndTime));
                    return true;
                }
                TimeSpan localEndTimeOtypical = endTimeLocal.Value.TimeOfDay;
                // E.g. a pattern end of 10:30 and a converted appointment end of 10:30 compare as
                // 0 and nothing is logged.
                intVal = TimeSpan.Compare(endTime, localEndTimeOtypical);
                if (intVal != 0)
                {
                    logger.INFO(string.Format("Appointment {0}. endDateTimes rec({1}) : app({2}) do not match.",
                                                                                                 appointmentMarker,
                                                                                                 endTime,
                                                                                                 localEndTimeOtypical));
                }
                return true;
            }
            catch(Exception Excp)
            {
                logger.WARNING(Excp);
            }
            return false;
        }

        /// <summary>
        /// Chooses the merge path: with no deleted exceptions only the existing modified exceptions
        /// are adjusted; otherwise deletions and modifications are merged into one list. The chosen
        /// path's result is returned.
        /// </summary>
        protected bool AddExceptionData(CalendarSourceAppointment calendarAppointment,
                                        Dictionary<DateTime, RecurrenceException> deletedExceptions,
                                        Dictionary<DateTime, CalExceptionInfo> calInfos,
                                        IATLog a_logger)
        {
            if (calendarAppointment == null)
            {
                return false;
            }

            IATLog logger = ATLogVerifier.Verify(a_logger);

            if (deletedExceptions == null) //case 1: there are no deleted exceptions
            {
                return AddModifiedExceptionInfos(calendarAppointment,
                                                 calInfos,
                                                 logger);
            }
            if (deletedExceptions.Count < 1)
            {
                return AddModifiedExceptionInfos(calendarAppointment,
                                                 calInfos,
                                                 logger);
            }
            // a_logger is passed on as given; AddDeletedExceptionsAndInfos verifies it again.
            return AddDeletedExceptionsAndInfos(calendarAppointment,
                                                deletedExceptions,
                                                calInfos,
                                                a_logger);
        }
        /// <summary>
        /// Adjusts the appointment's existing exceptions in place through the modified hook and
        /// never replaces the list; returns false when there are no infos, and true when the
        /// appointment has no exceptions.
        /// </summary>
        protected bool AddModifiedExceptionInfos(CalendarSourceAppointment calendarAppointment,
                                        Dictionary<DateTime, CalExceptionInfo> calInfos,
                                        IATLog a_logger)
        {
            if (calendarAppointment == null)
            {
                return false;
            }

            if (calInfos == null)
            {
                return false;
            }
            if (calInfos.Count < 1)
            {
                return false;
            }

            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                //get modified !!
                List<RecurrenceException> appRecExceptions = calendarAppointment.RecurrenceExceptions;
                if (appRecExceptions == null)
                {
                    return true;
                }
                if (appRecExceptions.Count < 1)
                {
                    return true;
                }
                foreach (RecurrenceException exc in appRecExceptions)
                {
                    if (exc == null)
                    {
                        continue;
                    }

                    // calInfo is null when no info shares the exception's ChangedDate date, and
                    // the hook is still called with it.
                    CalExceptionInfo calInfo = GetCorrespondingInfo(exc, calInfos, logger);

                    AdjustModifiedExceptionData(exc, calInfo);
                }
                return true;
            }
            catch (Exception excp)
            {
                logger.WARNING(excp);
            }
            return false;
        }
        /// <summary>
        /// Merges the cancelled exceptions into the appointment's exception list; entries whose
        /// date also has a modified exception are removed from the caller's deletedExceptions
        /// dictionary, so that dictionary is changed by this call.
        /// </summary>
        protected bool AddDeletedExceptionsAndInfos(CalendarSourceAppointment calendarAppointment,
                                                    Dictionary<DateTime, RecurrenceException> deletedExceptions,
                                                    Dictionary<DateTime, CalExceptionInfo> calInfos,
                                                    IATLog a_logger)
        {
            if (calendarAppointment == null)
            {
                return false;
            }

            if (deletedExceptions == null)
            {
                return false;
            }
            if (deletedExceptions.Count < 1)
            {
                return false;
            }


            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                //get modified !!
                List<RecurrenceException> appRecExceptions = calendarAppointment.RecurrenceExceptions;

                // With no existing exceptions the list is replaced by the cancelled exceptions
                // alone, in the dictionary's enumeration order, after each is passed to the
                // deleted hook where an info matches.
                if (appRecExceptions == null)//no modified exceptions => fill only deleted in list
                {
                    List<RecurrenceException> retVal = deletedExceptions.Values.ToList();
                    AdjustDeletedExceptionData(retVal, calInfos, logger);
                    calendarAppointment.RecurrenceExceptions = retVal;
                    return true;
                }
                if (appRecExceptions.Count < 1)
                {
                    List<RecurrenceException> retVal = deletedExceptions.Values.ToList();
                    AdjustDeletedExceptionData(retVal, calInfos, logger);
                    calendarAppointment.RecurrenceExceptions = retVal;
                    return true;
                }
                List<RecurrenceException> exceptionDataList = new List<RecurrenceException>();

                foreach (RecurrenceException exc in appRecExceptions)
                {
                    if (exc == null)
                    {
                        continue;
                    }

                    // Matching is by the date part of OriginalDate, the same day-level key that
                    // GetDeletedExceptions kept from the deleted instance dates.
                    DateTime originalDate = exc.OriginalDate.Date;
                    RecurrenceException deletedExc;
                    if (deletedExceptions.TryGetValue(originalDate, out deletedExc))
                    {
                        try
                        {
                            // The loop walks appRecExceptions, not deletedExceptions, so removing
                            // from the dictionary here does not disturb the enumeration.
                            deletedExceptions.Remove(originalDate);
                        }
                        catch(Exception excp)
                        {
                            logger.WARNING(excp);
                        }
                        // A modified occurrence whose original date was also deleted is kept
                        // below in place of the deletion, which was removed just above.
                    }
                    CalExceptionInfo calInfo = GetCorrespondingInfo(exc, calInfos, logger);

                    AdjustModifiedExceptionData(exc, calInfo);

                    // Each existing modified exception is kept in its original order, whether or
                    // not it replaced a deletion.
                    exceptionDataList.Add(exc);
                }
                // When every deletion was matched by a modified exception, the list holds only the
                // modified exceptions.
                if (deletedExceptions.Count < 1)
                {
                    calendarAppointment.RecurrenceExceptions = exceptionDataList;
                    return true;
                }
                // Leftover deletions are appended after the modified ones, e.g. modified on the
                // 5th and 12th with deletions on the 12th and 19th gives [5th, 12th, 19th
                // cancelled].
                foreach (KeyValuePair<DateTime, RecurrenceException> keyValuePair in deletedExceptions)
                {
                    RecurrenceException exception = keyValuePair.Value;
                    if (exception == null)
                    {
                        continue;
                    }
                    exceptionDataList.Add(exception);
                }

                calendarAppointment.RecurrenceExceptions = exceptionDataList;
                return true;
            }
            catch (Exception excp)
            {
                logger.WARNING(excp);
            }
            return false;
        }
        /// <summary>
        /// Calls the deleted hook for each exception that has a matching info and skips the rest;
        /// returns false for a null or empty list or map, and true once the loop completes.
        /// </summary>
        protected bool AdjustDeletedExceptionData(List<RecurrenceException> excList,
                                                  Dictionary<DateTime, CalExceptionInfo> calInfos,
                                                  IATLog a_logger)
        {
            if (excList == null)
            {
                return false;
            }
            if (excList.Count < 1)
            {
                return false;
            }


            if (calInfos == null)
            {
                return false;
            }
            if (calInfos.Count < 1)
            {
                return false;
            }

            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                foreach (RecurrenceException exc in excList)
                {
                    // A null entry gets a null info from GetCorrespondingInfo and is skipped, so
                    // the hook never sees null.
                    CalExceptionInfo calInfo = GetCorrespondingInfo(exc, calInfos, logger);
                    if (calInfo != null)
                    {
                        AdjustDeletedExceptionData(exc, calInfo);
                    }
                }
                return true;
            }
            catch (Exception excp)
            {
                logger.WARNING(excp);
            }

            return false;
        }
        /// <summary>
        /// Finds the info whose key equals the date part of the exception's ChangedDate, e.g. a
        /// change at 14:00 on a given day looks up that day at midnight; null when there is no date
        /// or no match.
        /// </summary>
        protected static CalExceptionInfo GetCorrespondingInfo(RecurrenceException exc, Dictionary<DateTime, CalExceptionInfo> calInfos, IATLog a_logger)
        {
            if (exc == null)
            {
                return null;
            }
            if (calInfos == null)
            {
                return null;
            }
            if (calInfos.Count < 1)
            {
                return null;
            }

            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                DateTime? excChangeDateClient = exc.ChangedDate;
                if (excChangeDateClient == null)
                {
                    return null;
                }

                if (!excChangeDateClient.HasValue)
                {
                    return null;
                }


                CalExceptionInfo calInfo;
                // TryGetValue leaves calInfo null when the key is absent, and that null is
                // returned unchanged.
                calInfos.TryGetValue(excChangeDateClient.Value.Date, out calInfo);
                return calInfo;
            }
            catch (Exception excp)
            {
                logger.WARNING(excp);
            }
            return null;
        }

        /// <summary>
        /// Default c'tor
        /// </summary>
        protected EWSCalendarRecLoader()
        {

        }



    }
}
