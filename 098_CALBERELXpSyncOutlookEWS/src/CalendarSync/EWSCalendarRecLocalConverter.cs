/*
 * Applies a recurrence pattern to an appointment in the pattern's local time. The constructor
 * resolves the zone definition's key name to a TimeZoneInfo once, and Convert reuses it. Convert
 * computes the series start and end in local time and sets the appointment's local time. It then
 * checks timestamps and adds deleted occurrences, keyed by their stored dates, together with the
 * default exception infos. It switches the appointment to UTC only when IsUTCSafe reports the zone
 * as UTC. The exception hooks convert each original start into the zone; for modified occurrences
 * they also record the new date, start time, duration and zone name.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.EWS;
using CALBEREL.Atlas.EWS.CalendarSync;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;
using System.Collections.Generic;
using UMSMAPICalWrapper;


namespace CALBEREL.XpSyncOutlookEWS.CalendarSync
{
    /// <summary>
    /// This class is used to apply a UMSMAPICalWrapper.CalAppointmentRecurrencePattern to a CalendarSourceAppointment object (local time).
    /// </summary>
    public class EWSCalendarRecLocalConverter : EWSCalendarRecLoader, IEWSCalendarRecConverter
    {
        #region Class Data

        protected readonly CalAppointmentRecurrencePattern _recurrencePattern;
        protected readonly CalTimeZoneDefinition _timeZoneDefinition;
        /// <summary>
        /// Null when no definition was given or its key name did not resolve; TimeZoneName and the
        /// modified-exception hook both depend on this.
        /// </summary>
        protected readonly TimeZoneInfo _timeZoneInfo;
        private readonly IATLog _logger;

        #endregion

        #region Class Properties

        /// <summary>
        /// Yields the resolved zone's Id, or null when no zone was resolved.
        /// </summary>
        protected string TimeZoneName { get { return _timeZoneInfo != null ? _timeZoneInfo.Id : null; } }

        #endregion

        #region Class Construction

        public EWSCalendarRecLocalConverter(CalAppointmentRecurrencePattern recPattern, CalTimeZoneDefinition calTimeZone, IATLog logger)
        {
            _logger = logger.Verify();
            _recurrencePattern = recPattern;
            _timeZoneDefinition = calTimeZone;
            // Resolved once here, so every Convert call on this instance uses the same zone.
            _timeZoneInfo = GetTimeZoneInfo(_timeZoneDefinition, _logger);
        }

        #endregion

        #region Class Public Functions

        public bool Convert(CalendarSourceAppointment calendarAppointment)
        {
            try
            {
                (DateTime? startDateTime, DateTime? endDateTime) = CalculateRecurrencePatternTimestampsLocalTime(_recurrencePattern, _timeZoneDefinition, Logger);

                // Local time is set before the timestamp check and before exception data are
                // added, using the zone resolved in the constructor.
                calendarAppointment.SetLocalTimeSafe(_timeZoneInfo, Logger);

                CheckAndCompareTimestamps(calendarAppointment, startDateTime, endDateTime, Logger);

                var deletedExceptions = GetDeletedExceptionsLocalTime(_recurrencePattern, _timeZoneDefinition, Logger);
                var defExcInfos = GetDefaultExceptionInfos(_recurrencePattern, Logger);

                AddExceptionData(calendarAppointment, deletedExceptions, defExcInfos, Logger);

                // The appointment is moved back to UTC only when IsUTCSafe accepts the zone;
                // otherwise it stays in local time.
                if (_timeZoneInfo.IsUTCSafe())
                {
                    calendarAppointment.SetUtcSafe(_timeZoneInfo, Logger);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and give false; earlier changes to the appointment remain.
                Logger.WARNING(ex);
            }
            return false;
        }


        public static (DateTime? startDateTime, DateTime? endDateTime) CalculateRecurrencePatternTimestampsLocalTime(CalAppointmentRecurrencePattern recurrencePattern, CalTimeZoneDefinition calTZ, IATLog a_logger)
        {
            IATLog l_logger = a_logger.Verify();

            // Unlike the all-day variant, full date and time are kept here, so a 09:30 start stays
            // 09:30 in the pattern's zone.
            var recTimestamps = CalculateRecurrencePatternTimestamps(recurrencePattern, calTZ, a_logger);
            var recDateTime = recTimestamps.Item1;
            var recRecEndDate = recTimestamps.Item2;
            var tzName = recTimestamps.Item3;
            if (!recDateTime.HasValue)
            {
                return (null, null);
            }

            if (!recRecEndDate.HasValue)
            {
                return (null, null);
            }

            try
            {
                DateTime? startTime = EWSConverterFunctions.ConvertLocalTime(recDateTime.Value, tzName);
                // A null from either conversion turns the whole result into (null, null), so
                // callers never get one end without the other.
                if (!startTime.HasValue)
                {
                    return (null, null);
                }

                DateTime? endTime = EWSConverterFunctions.ConvertLocalTime(recRecEndDate.Value, tzName);
                if (!endTime.HasValue)
                {
                    return (null, null);
                }

                return (startTime, endTime);
            }
            catch (Exception ex)
            {
                l_logger.WARNING(ex);
            }
            return (null, null);
        }

        public static Dictionary<DateTime, RecurrenceException> GetDeletedExceptionsLocalTime(CalAppointmentRecurrencePattern appoinmentPattern, CalTimeZoneDefinition calTZ, IATLog a_logger)
        {
            // A null pattern or a null deleted-date list gives null; any error is logged and also
            // gives null.
            if (appoinmentPattern == null) return null;

            var logger = a_logger.Verify();
            try
            {
                var excDates = GetDeletedExceptionDates(appoinmentPattern, logger);
                if (excDates == null) return null;

                // The blob holds each deleted occurrence as its local midnight in the pattern's
                // zone, so the date is taken as it stands (no machine-local reading); a null date
                // maps to a null key result.
                var dels = GetDeletedExceptions(
                    cd => cd?.Value,
                    excDates, logger);

                return dels;
            }
            catch (Exception ex)
            {
                logger?.WARNING(ex);
            }
            return null;
        }
        #endregion

        #region Class Non-Public Functions

        /// <summary>
        /// Deleted-occurrence hook. The original start is converted into the resolved zone, and
        /// ChangedDate is set to that same value with Cancelled set to true, marking the slot as
        /// removed rather than moved.
        /// </summary>
        protected override bool AdjustDeletedExceptionData(RecurrenceException exc, CalExceptionInfo calInfo)
        {
            if (exc == null) return false;
            if (calInfo == null) return false;

            try
            {
                var startTimeLocalTime = calInfo.OriginalStartDate.ConvertLocalTimeSafe(_timeZoneInfo, Logger);

                exc.SetOriginalDate(startTimeLocalTime);
                exc.ChangedDate = exc.OriginalDate;
                exc.Cancelled = true;

                return true;
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
            return false;
        }

        protected override bool AdjustModifiedExceptionData(RecurrenceException exc, CalExceptionInfo calInfo)
        {
            if (exc == null) return false;
            if (calInfo == null) return false;

            try
            {
                // The original start is converted into the resolved zone in the same way as for
                // deleted occurrences.
                var startTimeLocalTime = calInfo.OriginalStartDate.ConvertLocalTimeSafe(_timeZoneInfo, Logger);

                exc.SetOriginalDate(startTimeLocalTime);

                var startTime = calInfo.StartDateTime;
                // The changed date and zone name are written only when a zone was resolved. The
                // date keeps its day with kind Unspecified, so a start at 14:30 gives that day at
                // 00:00, Unspecified.
                if (_timeZoneInfo != null)
                {
                    exc.ChangedDate = DateTime.SpecifyKind(startTime.Date, DateTimeKind.Unspecified);
                    exc.ChangedTimezoneName = TimeZoneName;
                }
                // The time of day is recorded even without a zone. With a start of 14:30 and an
                // end of 16:00, the duration below works out to 1:30.
                exc.ChangedStartTime_TZ = startTime.TimeOfDay;
                // The moved occurrence keeps its own length.
                exc.ChangedDuration = calInfo.EndDateTime - startTime;

                return true;
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
            return false;
        }
        protected IATLog Logger { get { return _logger; } }
        #endregion

        #region Class Private Functions

        /// <summary>
        /// A null definition gives null; otherwise the lookup by key name is delegated to
        /// EWSConverterFunctions.
        /// </summary>
        protected static TimeZoneInfo GetTimeZoneInfo(CalTimeZoneDefinition calTimeZoneDefinition, IATLog a_logger)
        {
            if (calTimeZoneDefinition == null) return null;

            return EWSConverterFunctions.GetTimeZoneInfo(calTimeZoneDefinition.KeyName, a_logger);
        }

        #endregion
    }
}
