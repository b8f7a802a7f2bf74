/*
 * Fills a synced appointment's recurrence data in the pattern's local time zone. The constructor
 * resolves the zone definition to a TimeZoneInfo once, and Convert, both exception overrides and
 * TimeZoneName all read that shared value. Convert runs in a fixed order: it computes the local
 * range, sets the appointment's local time, compares the two, collects deleted and default
 * exception data, and attaches it. It falls back to UTC only when the appointment carries no zone
 * id.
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
    public class O365CalendarRecLocalConverter : O365CalendarRecLoader, IO365CalendarRecConverter
    {
        private readonly IATLog _logger;

        protected readonly CalAppointmentRecurrencePattern _recurrencePattern;
        protected readonly CalTimeZoneDefinition _timeZoneDefinition;
        /// <summary>
        /// Null when the constructor got no zone definition; Convert and both exception overrides
        /// pass it on as is.
        /// </summary>
        protected readonly TimeZoneInfo _timeZoneInfo;

        /// <summary>
        /// Null while no TimeZoneInfo is resolved; otherwise it is the zone's Id, which is stored
        /// on moved occurrences.
        /// </summary>
        protected string TimeZoneName => _timeZoneInfo?.Id;

        public O365CalendarRecLocalConverter(CalAppointmentRecurrencePattern recPattern,
                                                    CalTimeZoneDefinition calTimeZone,
                                                    IATLog logger)
        {
            _logger = logger.Verify();

            _recurrencePattern = recPattern;
            _timeZoneDefinition = calTimeZone;
            // Resolved once here so every conversion made by this instance uses the same zone.
            _timeZoneInfo = GetTimeZoneInfo(_timeZoneDefinition, _logger);
        }

        /// <summary>
        /// Returns true whenever no step throws, even if the range or exception lookups came back
        /// null; any exception is logged as a warning and yields false.
        /// </summary>
        public bool Convert(CalendarSourceAppointment calendarAppointment)
        {
            try
            {
                (var startDateTime, var endDateTime) = CalculateRecurrencePatternTimestampsLocalTime(_recurrencePattern, _timeZoneDefinition, Logger);

                // Done before the comparison below, so the comparison sees the appointment after
                // its local-time update.
                calendarAppointment.SetLocalTimeSafe(_timeZoneInfo, Logger);

                CheckAndCompareTimestamps(calendarAppointment, startDateTime, endDateTime, Logger);

                var deletedExceptions = GetDeletedExceptionsLocalTime(_recurrencePattern, _timeZoneDefinition, Logger);
                var defaultExceptionInfos = GetDefaultExceptionInfos(_recurrencePattern, Logger);

                AddExceptionData(calendarAppointment, deletedExceptions, defaultExceptionInfos, Logger);

                // The UTC fallback runs only after the exception data is attached, and only when
                // the appointment has no zone id of its own.
                if (string.IsNullOrEmpty(calendarAppointment.TimeZoneId))
                {
                    calendarAppointment.SetUtcSafe(_timeZoneInfo, Logger);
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
        /// All-or-nothing: both values come back converted, or (null, null). For example, a start
        /// that converts and an end that does not still yield (null, null), as does any exception,
        /// which is logged.
        /// </summary>
        static public (DateTime? startDate, DateTime? endDate) CalculateRecurrencePatternTimestampsLocalTime(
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
                // Both ends are converted with the zone name from the pattern calculation, not
                // with this class's TimeZoneInfo, since the method is static.
                var recurrenceStartDateTime = recurrenceStartDate.Value.ConvertLocalTimeSafe(tzName, logger);
                if (!recurrenceStartDateTime.HasValue)
                {
                    return (null, null);
                }
                var recurrenceEndDateTime = recurrenceEndDate.Value.ConvertLocalTimeSafe(tzName, logger);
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
        /// Returns null for a null pattern, when no deleted dates are found, or when anything
        /// throws; otherwise the map comes from GetDeletedExceptions with each date passed through
        /// unchanged.
        /// </summary>
        static public Dictionary<DateTime, RecurrenceException>? GetDeletedExceptionsLocalTime(CalAppointmentRecurrencePattern appoinmentPattern,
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

                // The blob holds each deleted occurrence as its local midnight in the pattern's
                // zone, so the date is taken as it stands (no machine-local reading).
                return GetDeletedExceptions((calInstanceDate) =>
                {
                    return calInstanceDate?.Value;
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
        /// Marks one deleted occurrence; returns false for a null exception or info, or when a step
        /// throws.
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
                // Converted with the resolved TimeZoneInfo, unlike the static helpers, which use a
                // zone name.
                var origStartTime = calInfo.OriginalStartDate.ConvertLocalTimeSafe(_timeZoneInfo, Logger);
                
                exc.SetOriginalDate(origStartTime);
                // Copied after SetOriginalDate, so the cancelled occurrence keeps the day it was
                // originally on.
                exc.ChangedDate = exc.OriginalDate;
                exc.Cancelled = true;

                return true;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return false;
        }

        /// <summary>
        /// Records a moved occurrence: its original date in local time, plus its new date, start
        /// time and length.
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
                var origStartTime = calInfo.OriginalStartDate.ConvertLocalTimeSafe(_timeZoneInfo, Logger);
                
                exc.SetOriginalDate(origStartTime);

                // Used as it stands, without zone conversion; only its date and time-of-day parts
                // are stored.
                var changedStartTime = calInfo.StartDateTime;

                // Without a resolved zone, ChangedDate and ChangedTimezoneName stay as they were,
                // while start time and duration are still written.
                if (_timeZoneInfo != null)
                {
                    // Kind Unspecified keeps the value a wall-clock date read in the named zone.
                    exc.ChangedDate = DateTime.SpecifyKind(changedStartTime.Date, DateTimeKind.Unspecified);
                    exc.ChangedTimezoneName = TimeZoneName;
                }

                // For example, a start of 09:30 and an end of 10:15 store 09:30 here and 45
                // minutes as the duration.
                exc.ChangedStartTime_TZ = changedStartTime.TimeOfDay;
                // The moved occurrence keeps its own length.
                exc.ChangedDuration = calInfo.EndDateTime - changedStartTime;

                return true;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return false;
        }

        protected IATLog Logger { get => _logger; }

        /// <summary>
        /// A null definition gives null; otherwise the lookup is by the definition's key name.
        /// </summary>
        static protected TimeZoneInfo? GetTimeZoneInfo(CalTimeZoneDefinition? calTimeZoneDefinition, IATLog a_logger)
        {
            if (calTimeZoneDefinition == null)
            {
                return null;
            }
            return O365CalendarDefines.GetTimeZoneInfo(calTimeZoneDefinition.KeyName, a_logger);
        }
    }
}
