/*
 * Fills a synced appointment's recurrence data in UTC, using only the zone definition's key name
 * rather than a resolved TimeZoneInfo. Convert computes the UTC range, compares it with the
 * appointment, then collects deleted and default exception data and attaches it. Unlike the local
 * converter, it never rewrites the appointment's own times. Both exception overrides set only the
 * original date, converted to UTC, and leave the exception untouched when the conversion yields no
 * value.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Office365.CalendarSync.Graph;
using UMSMAPICalWrapper;

namespace CALBEREL.Office365.ClientSync.Calendar
{
    public class O365CalendarRecUtcConverter : O365CalendarRecLoader, IO365CalendarRecConverter
    {
        private readonly IATLog _logger;

        protected readonly CalAppointmentRecurrencePattern _recurrencePattern;
        /// <summary>
        /// Only its KeyName is used, for the deleted-date and exception conversions; a null
        /// definition passes a null name.
        /// </summary>
        protected readonly CalTimeZoneDefinition _timeZoneDefinition;

        public O365CalendarRecUtcConverter(CalAppointmentRecurrencePattern recPattern,
                                                    CalTimeZoneDefinition calTimeZone,
                                                    IATLog logger)
        {
            _logger = logger.Verify();

            _recurrencePattern = recPattern;
            _timeZoneDefinition = calTimeZone;
        }

        /// <summary>
        /// Returns true unless a step throws; null ranges or exception maps still pass through and
        /// return true.
        /// </summary>
        public bool Convert(CalendarSourceAppointment calendarAppointment)
        {
            try
            {
                (var startDateTime, var endDateTime) = CalculateRecurrencePatternTimestampsUTC(_recurrencePattern, _timeZoneDefinition, Logger);

                CheckAndCompareTimestamps(calendarAppointment, startDateTime, endDateTime, Logger);

                var deletedExceptions = GetDeletedExceptionsUTC(_recurrencePattern, _timeZoneDefinition, Logger);
                var defaultExceptionInfos = GetDefaultExceptionInfos(_recurrencePattern, Logger);

                AddExceptionData(calendarAppointment, deletedExceptions, defaultExceptionInfos, Logger);

                return true;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return false;
        }

        /// <summary>
        /// Same all-or-nothing shape as the local variant: both ends are converted to UTC, or the
        /// result is (null, null) on any missing value, empty conversion or logged exception.
        /// </summary>
        static public (DateTime? startDate, DateTime? endDate) CalculateRecurrencePatternTimestampsUTC(
            CalAppointmentRecurrencePattern recurrencePattern, CalTimeZoneDefinition calTZ, IATLog a_logger)
        {
            var logger = a_logger.Verify();

            var (recurrenceStartDate, recurrenceEndDate, tzName) = CalculateRecurrencePatternTimestamps(recurrencePattern, calTZ, a_logger);

            if (!recurrenceStartDate.HasValue)
            {
                return (null, null);
            }

            if (!recurrenceEndDate.HasValue)
            {
                return (null, null);
            }

            try
            {
                // Uses the zone name returned by the pattern calculation, not _timeZoneDefinition.
                var recurrenceStartDateTime = recurrenceStartDate.Value.ConvertUTCSafe(tzName, logger);
                if (!recurrenceStartDateTime.HasValue)
                {
                    return (null, null);
                }
                var recurrenceEndDateTime = recurrenceEndDate.Value.ConvertUTCSafe(tzName, logger);
                if (!recurrenceEndDateTime.HasValue)
                {
                    return (null, null);
                }

                return (recurrenceStartDateTime, recurrenceEndDateTime);
            }
            catch (Exception e)
            {
                logger.WARNING(e);
            }

            return (null, null);
        }

        /// <summary>
        /// Returns null for a null pattern, when no deleted dates are found, or on an exception;
        /// otherwise each deleted date is keyed after conversion to UTC with the definition's key
        /// name.
        /// </summary>
        static public Dictionary<DateTime, RecurrenceException>? GetDeletedExceptionsUTC(CalAppointmentRecurrencePattern appoinmentPattern,
            CalTimeZoneDefinition calTZ, IATLog a_logger)
        {
            if (appoinmentPattern == null)
            {
                return null;
            }

            var logger = a_logger.Verify();

            try
            {
                var deletedExceptionDates = GetDeletedExceptionDates(appoinmentPattern, logger);
                if (deletedExceptionDates == null)
                {
                    return null;
                }

                // Read once outside the lambda so every deleted date converts with the same name.
                string? tzName = null;
                if (calTZ != null) tzName = calTZ.KeyName;

                return GetDeletedExceptions((calInstanceDate) =>
                {
                    // A null instance date gives null for that entry.
                    return calInstanceDate?.Value.ConvertUTCSafe(tzName, logger);
                },
                    deletedExceptionDates, logger);
            }
            catch (Exception e)
            {
                logger.WARNING(e);
            }

            return null;
        }

        /// <summary>
        /// Writes only OriginalDate; unlike the local converter, the deleted occurrence is not
        /// marked cancelled here.
        /// </summary>
        protected override bool AdjustDeletedExceptionData(RecurrenceException exc, CalExceptionInfo? calInfo)
        {
            if (exc == null)
            {
                return false;
            }
            if (calInfo == null)
            {
                return false;
            }
            try
            {
                // The pattern's zone name is passed here, as for the range conversion.
                var origStartTime = calInfo.OriginalStartDate.ConvertUTCSafe(_timeZoneDefinition?.KeyName, Logger);
                // No value means false, and the exception is left unchanged.
                if (!origStartTime.HasValue)
                {
                    return false;
                }

                if (origStartTime.HasValue)
                {
                    exc.OriginalDate = origStartTime.Value;
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return false;
        }

        /// <summary>
        /// Same steps as the deleted case: a moved occurrence gets only its UTC original date, and
        /// changed date, start time and duration are not set here.
        /// </summary>
        protected override bool AdjustModifiedExceptionData(RecurrenceException exc, CalExceptionInfo? calInfo)
        {
            if (exc == null)
            {
                return false;
            }
            if (calInfo == null)
            {
                return false;
            }
            try
            {
                var origStartTime = calInfo.OriginalStartDate.ConvertUTCSafe(_timeZoneDefinition?.KeyName, Logger);
                if (!origStartTime.HasValue)
                {
                    return false;
                }

                if (origStartTime.HasValue)
                {
                    exc.OriginalDate = origStartTime.Value;
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return false;
        }

        protected IATLog Logger { get => _logger; }
    }
}
