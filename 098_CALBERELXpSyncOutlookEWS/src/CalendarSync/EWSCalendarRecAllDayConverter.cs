/*
 * Applies a recurrence pattern to an all-day appointment, reducing times to calendar dates.
 * Convert takes the series start and end from the base-class timestamp calculation and checks them
 * against the appointment. It then builds the deleted-occurrence table, keyed by each date's
 * midnight converted to UTC in the pattern's zone, and adds it to the appointment together with
 * the default exception infos. Finally it either turns the appointment's UTC times into
 * unspecified times of the resolved zone or clears its time-zone id. The exception hooks write
 * only the original date, marked as UTC kind, onto each exception.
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
    /// This class is used to apply a UMSMAPICalWrapper.CalAppointmentRecurrencePattern to a CalendarSourceAppointment object (all-day appointments).
    /// </summary>
    public class EWSCalendarRecAllDayConverter : EWSCalendarRecLoader, IEWSCalendarRecConverter
    {
        #region Class Data

        protected readonly CalAppointmentRecurrencePattern _recurrencePattern;
        protected readonly CalTimeZoneDefinition _timeZoneDefinition;
        private readonly IATLog _logger;
        protected object _additionalArg;

        #endregion

        #region Class Construction

        public EWSCalendarRecAllDayConverter(CalAppointmentRecurrencePattern recPattern, CalTimeZoneDefinition calTimeZone, object additionalArg, IATLog logger)
        {
            // The logger goes through Verify; the pattern, the zone definition and the extra
            // argument are stored as given, so a null pattern or zone is handled later by the
            // individual steps.
            _logger = logger.Verify();
            _recurrencePattern = recPattern;
            _timeZoneDefinition = calTimeZone;
            _additionalArg = additionalArg;
        }

        #endregion

        #region Class Public Functions

        /// <summary>
        /// Applies the CalAppointmentRecurrencePattern to the given CalendarSourceAppointment.
        /// </summary>
        /// <param name="calendarAppointment"></param>
        /// <returns>True on success, false if something went wrong.</returns>
        public bool Convert(CalendarSourceAppointment calendarAppointment)
        {
            // Any exception from the steps below is logged as a warning and becomes a false
            // result; changes already made to the appointment are not undone.
            try
            {
                (DateTime? startDateTime, DateTime? endDateTime) = CalculateRecurrencePatternTimestampsAllDay(_recurrencePattern, _timeZoneDefinition, Logger);

                // The pair is passed on even when both values are null, which happens when the
                // pattern lacks a start or end or a conversion failed.
                CheckAndCompareTimestamps(calendarAppointment, startDateTime, endDateTime, Logger);

                string tzName = null;
                TimeZoneInfo tzInfoIdName = null;
                if (_timeZoneDefinition != null)
                {
                    // tzName stays null without a zone definition. IsTimeZoneIdentifier turns the
                    // key name into a TimeZoneInfo or null, and that result chooses which final
                    // step runs below.
                    tzName = _timeZoneDefinition.KeyName;
                    tzInfoIdName = tzName.IsTimeZoneIdentifier(null);
                }

                // Deleted occurrences are keyed using tzName, which is null when no definition was
                // supplied.
                var deletedExceptions = GetDeletedExceptionsAllDay(_recurrencePattern, tzName, Logger);
                var defExcInfos = GetDefaultExceptionInfos(_recurrencePattern, Logger);

                AddExceptionData(calendarAppointment, deletedExceptions, defExcInfos, Logger);

                // With a resolved zone, the appointment's UTC times become unspecified times of
                // that zone and the time-zone id is kept.
                if (tzInfoIdName != null)
                {
                    EWSCalendarAllDayConverterHelper.ChangeUtcToUnspecified(calendarAppointment, tzInfoIdName, Logger);

                    return true;
                }

                // Without a resolved zone (no definition, or a key name that did not resolve), the
                // id is cleared and the times are left as they are.
                if (calendarAppointment != null)
                {
                    calendarAppointment.TimeZoneId = null;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
            return false;
        }

        public static (DateTime? startDateTime, DateTime? endDateTime) CalculateRecurrencePatternTimestampsAllDay(CalAppointmentRecurrencePattern recurrencePattern, CalTimeZoneDefinition calTZ, IATLog a_logger)
        {
            IATLog l_logger = a_logger.Verify();

            // The base calculation returns start, end and zone name; a missing start or end yields
            // (null, null).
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
                // Only date parts are used, so a start at 09:30 becomes midnight of that day
                // before the UTC conversion. The end date's midnight goes through ConvertLocalTime
                // instead of the UTC conversion.
                DateTime startTime = EWSConverterFunctions.ConvertToDateTimeUTC(recDateTime.Value.Date, tzName, l_logger);
                DateTime? endTime = EWSConverterFunctions.ConvertLocalTime(recRecEndDate.Value.Date, tzName, l_logger);

                return (startTime, endTime);
            }
            catch (Exception ex)
            {
                // Conversion failures are logged and produce (null, null) instead of throwing.
                l_logger.WARNING(ex);
            }
            return (null, null);
        }

        public static Dictionary<DateTime, RecurrenceException> GetDeletedExceptionsAllDay(CalAppointmentRecurrencePattern appoinmentPattern, string tzName, IATLog a_logger)
        {
            // A null pattern, a null deleted-date list or an exception each yield null, not an
            // empty dictionary.
            if (appoinmentPattern == null) return null;

            var logger = a_logger.Verify();
            try
            {
                var excDates = GetDeletedExceptionDates(appoinmentPattern, logger);
                if (excDates == null) return null;

                // Each deleted date is reduced to its midnight and converted to UTC with tzName,
                // the same conversion used for the series start; a null date gives a null result.
                var dels = GetDeletedExceptions(
                    calInstanceDate =>
                    {
                        if (calInstanceDate == null) return null;
                        var startTime = calInstanceDate.Value;
                        return EWSConverterFunctions.ConvertToDateTimeUTC(startTime.Date, tzName, logger);
                    }, excDates, logger);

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
        /// Base-class hook for a deleted occurrence. OriginalDate becomes the original start's date
        /// with the time dropped and the kind set to UTC without shifting the clock, so 23:15
        /// becomes 00:00 of the same day marked UTC. Null input or an exception returns false.
        /// </summary>
        protected override bool AdjustDeletedExceptionData(RecurrenceException exc, CalExceptionInfo calInfo)
        {
            if (exc == null) return false;
            if (calInfo == null) return false;

            try
            {
                var origDT = calInfo.OriginalStartDate;
                exc.OriginalDate = DateTime.SpecifyKind(origDT.Date, DateTimeKind.Utc);

                return true;
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
            return false;
        }

        /// <summary>
        /// Same as the deleted hook: only OriginalDate is set, so the changed times of a modified
        /// occurrence are not copied here.
        /// </summary>
        protected override bool AdjustModifiedExceptionData(RecurrenceException exc, CalExceptionInfo calInfo)
        {
            if (exc == null) return false;
            if (calInfo == null) return false;

            try
            {
                var origDT = calInfo.OriginalStartDate;
                exc.OriginalDate = DateTime.SpecifyKind(origDT.Date, DateTimeKind.Utc);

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
    }
}
