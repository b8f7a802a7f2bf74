/*
 * Converts a recurring all-day appointment. It reads the series start and end and the occurrence
 * exception dates from a recurrence pattern, cuts each to its calendar date at midnight labelled
 * UTC, and writes them onto a CalendarSourceAppointment. Convert runs the steps in a fixed order:
 * series timestamps, then exception data through the inherited loader, then a last change of the
 * appointment's time kind. The pattern, time zone and logger are set once in the constructor and
 * shared by every step. The static helpers take their inputs as arguments, so they work without an
 * instance.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;
using System.Collections.Generic;
using UMSMAPICalWrapper;

namespace CALBEREL.Office365.ClientSync.Calendar
{
    public class O365CalendarRecAllDayConverter : O365CalendarRecLoader, IO365CalendarRecConverter
    {
        /// <summary>
        /// Holds the verified logger that the Logger property returns to every instance method.
        /// </summary>
        private readonly IATLog _logger;
        protected readonly CalAppointmentRecurrencePattern _recurrencePattern;
        protected readonly CalTimeZoneDefinition _timeZoneDefinition;
        protected Object? _additionalArg;

        public O365CalendarRecAllDayConverter(CalAppointmentRecurrencePattern recPattern,
                                              CalTimeZoneDefinition calTimeZone,
                                              Object? additionalArg,
                                              IATLog logger)
        {
            _logger = ATLogVerifier.Verify(logger);
            _recurrencePattern = recPattern;
            _timeZoneDefinition = calTimeZone;
            _additionalArg = additionalArg;
        }

        public bool Convert(CalendarSourceAppointment calendarAppointment)
        {
            try
            {
                // Either value is null when the pattern gives no usable start or end; both are
                // passed on as they are for the comparison.
                var (d1, d2) = CalculateRecurrencePatternTimestampsAllDay(_recurrencePattern, _timeZoneDefinition, Logger);
                CheckAndCompareTimestamps(calendarAppointment, d1, d2, Logger);

                // Both exception lookups read only the pattern, so their order does not matter,
                // but both must finish before AddExceptionData.
                var deletedExceptions = GetDeletedExceptionsAllDay(_recurrencePattern, Logger);
                var defaultExceptionsInfo = GetDefaultExceptionInfos(_recurrencePattern, Logger);
                this.AddExceptionData(calendarAppointment,
                                      deletedExceptions,
                                      defaultExceptionsInfo,
                                      Logger);

                // The final step relabels the appointment's times, so it runs after the timestamps
                // and exceptions have been written.
                var timeZone = this._timeZoneDefinition;

                if (timeZone != null)
                {
                    var tzInfoName = timeZone.KeyName;

                    // A time zone with a blank KeyName counts as having no time zone and falls
                    // through to the local-time conversion.
                    if (!String.IsNullOrWhiteSpace(tzInfoName))
                    {
                        O365CalendarAllDayConverterHelper.ChangeUtcToUnspecified(calendarAppointment,
                                                                                     tzInfoName,
                                                                                     Logger);
                        return true;
                    }
                }

                // Reached when there is no time zone definition or its KeyName is empty or
                // whitespace.
                O365CalendarAllDayConverterHelper.ChangeUtcToLocal(calendarAppointment,
                                                                       Logger);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure at any step is logged as a warning and turns into false; steps that
                // ran earlier are not undone.
                Logger.WARNING(ex);
            }
            return false;
        }

        /// <summary>
        /// Returns the series start and end as dates at 00:00 marked UTC, or (null, null) if either
        /// is missing or an error occurs.
        /// </summary>
        public static (DateTime?, DateTime?) CalculateRecurrencePatternTimestampsAllDay(CalAppointmentRecurrencePattern recurrencePattern,
                                                                                        CalTimeZoneDefinition calTZ,
                                                                                        IATLog? a_logger)
        {
            var logger = ATLogVerifier.Verify(a_logger);
            // The third tuple element from the loader is discarded.
            var (startTimestamp, endTimestamp, _) = CalculateRecurrencePatternTimestamps(recurrencePattern,
                                                                                         calTZ,
                                                                                         a_logger);
            if (startTimestamp == null)
            {
                return (null, null);
            }

            if (endTimestamp == null)
            {
                return (null, null);
            }

            try
            {
                // SpecifyKind only relabels and does not shift the clock, so 14:30 on some day
                // becomes 00:00 UTC of that same day, whatever the source offset.
                DateTime start = DateTime.SpecifyKind(startTimestamp.Value.Date, DateTimeKind.Utc);
                DateTime end = DateTime.SpecifyKind(endTimestamp.Value.Date, DateTimeKind.Utc);

                return (start, end);
            }
            catch (Exception ex)
            {
                logger.WARNING(ex);
            }
            return (null, null);
        }

        /// <summary>
        /// Returns null for a null pattern, when no deleted dates are found, or on error; otherwise
        /// the dates go through the lambda below to build the keys.
        /// </summary>
        public static Dictionary<DateTime, RecurrenceException>? GetDeletedExceptionsAllDay(
                                        CalAppointmentRecurrencePattern appoinmentPattern,
                                        IATLog? a_logger)
        {
            if (appoinmentPattern == null) return null;

            var logger = ATLogVerifier.Verify(a_logger);

            try
            {
                var dtexList = GetDeletedExceptionDates(appoinmentPattern, logger);
                if (dtexList == null) return null;

                return GetDeletedExceptions((CalInstanceDate? calInstanceDate) =>
                {
                    // A null instance date maps to null instead of throwing.
                    if (calInstanceDate == null) return null;
                    var dt = calInstanceDate.Value;
                    return DateTime.SpecifyKind(dt.Date, DateTimeKind.Utc);
                }, dtexList, logger);
            }
            catch (Exception ex)
            {
                logger.WARNING(ex);
            }

            return null;
        }

        /// <summary>
        /// Overrides the loader hook for deleted occurrences: OriginalDate becomes the date part of
        /// OriginalStartDate, marked UTC, so it lines up with the midnight UTC keys built above.
        /// </summary>
        protected override bool AdjustDeletedExceptionData(RecurrenceException exc,
                                                           CalExceptionInfo calInfo)
        {
            if (exc == null) return false;
            if (calInfo == null) return false;

            try
            {
                var calInsDate = calInfo.OriginalStartDate;
                exc.OriginalDate = DateTime.SpecifyKind(calInsDate.Date, DateTimeKind.Utc);
                return true;
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }

            return false;
        }

        /// <summary>
        /// Same rule as for deleted occurrences, applied to modified ones; false on null input or
        /// an exception.
        /// </summary>
        protected override bool AdjustModifiedExceptionData(RecurrenceException exc,
                                                            CalExceptionInfo calInfo)
        {
            if (exc == null) return false;
            if (calInfo == null) return false;

            try
            {
                var calInsDate = calInfo.OriginalStartDate;
                exc.OriginalDate = DateTime.SpecifyKind(calInsDate.Date, DateTimeKind.Utc);
                return true;
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }

            return false;
        }
        protected IATLog Logger => _logger;
    }
}
