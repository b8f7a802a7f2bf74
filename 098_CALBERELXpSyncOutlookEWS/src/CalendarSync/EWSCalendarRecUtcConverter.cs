/*
 * Applies a recurrence pattern to an appointment in UTC. Convert computes the series start and end
 * as UTC values and checks them against the appointment. It then builds deleted occurrences keyed
 * by each stored date converted to UTC with the zone definition's key name, and adds them with the
 * default exception infos. The appointment's time zone is not changed afterwards. Both exception
 * hooks set only OriginalDate, from the original start converted the same way.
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
    /// This class is used to apply a UMSMAPICalWrapper.CalAppointmentRecurrencePattern to a CalendarSourceAppointment object (UTC).
    /// </summary>
    public class EWSCalendarRecUtcConverter : EWSCalendarRecLoader, IEWSCalendarRecConverter
    {
        #region Class Data

        protected readonly CalAppointmentRecurrencePattern _recurrencePattern;
        /// <summary>
        /// Only its KeyName is read, for the series timestamps and for converting exception dates;
        /// it may be null.
        /// </summary>
        protected readonly CalTimeZoneDefinition _timeZoneDefinition;
        private readonly IATLog _logger;

        #endregion

        #region Class Construction

        public EWSCalendarRecUtcConverter(CalAppointmentRecurrencePattern recPattern, CalTimeZoneDefinition calTimeZone, IATLog logger)
        {
            _logger = logger.Verify();
            _recurrencePattern = recPattern;
            _timeZoneDefinition = calTimeZone;
        }

        #endregion

        #region Class Public Functions

        public bool Convert(CalendarSourceAppointment calendarAppointment)
        {
            try
            {
                (DateTime? startDateTime, DateTime? endDateTime) = CalculateRecurrencePatternTimestampsUTC(_recurrencePattern, _timeZoneDefinition, Logger);

                // Start and end may both be null; they reach CheckAndCompareTimestamps as
                // computed.
                CheckAndCompareTimestamps(calendarAppointment, startDateTime, endDateTime, Logger);
                var deletedExceptions = GetDeletedExceptionsUTC(_recurrencePattern, _timeZoneDefinition, Logger);
                var defExcInfos = GetDefaultExceptionInfos(_recurrencePattern, Logger);

                AddExceptionData(calendarAppointment, deletedExceptions, defExcInfos, Logger);

                return true;

            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as false, without undoing earlier steps.
                Logger.WARNING(ex);
            }
            return false;
        }

        public static (DateTime? startDateTime, DateTime? endDateTime) CalculateRecurrencePatternTimestampsUTC(CalAppointmentRecurrencePattern recurrencePattern, CalTimeZoneDefinition calTZ, IATLog a_logger)
        {
            IATLog l_logger = a_logger.Verify();

            // Full date and time are converted here, not only the date as in the all-day case.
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
                DateTime? startTime = EWSConverterFunctions.ConvertUTC(recDateTime.Value, tzName);
                // A null from either ConvertUTC call collapses the result to (null, null).
                if (!startTime.HasValue)
                {
                    return (null, null);
                }

                DateTime? endTime = EWSConverterFunctions.ConvertUTC(recRecEndDate.Value, tzName);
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

        public static Dictionary<DateTime, RecurrenceException> GetDeletedExceptionsUTC(CalAppointmentRecurrencePattern appoinmentPattern, CalTimeZoneDefinition calTZ, IATLog a_logger)
        {
            if (appoinmentPattern == null) return null;

            var logger = a_logger.Verify();
            try
            {
                var excDates = GetDeletedExceptionDates(appoinmentPattern, logger);
                if (excDates == null) return null;

                // Without a definition the zone name stays null and is passed on as null.
                string tzName = null;
                if (calTZ != null)
                {
                    tzName = calTZ.KeyName;
                }

                // A null stored date maps to null; other dates are converted with ConvertUTCSafe
                // and the same zone name.
                var dels = GetDeletedExceptions(
                    cd => cd?.Value.ConvertUTCSafe(tzName, logger),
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
        /// Deleted-occurrence hook. Only OriginalDate is written; Cancelled and ChangedDate are not
        /// set by this converter.
        /// </summary>
        protected override bool AdjustDeletedExceptionData(RecurrenceException exc, CalExceptionInfo calInfo)
        {
            if (exc == null) return false;
            if (calInfo == null) return false;

            try
            {
                // The original start is converted with the pattern's zone name, as for the
                // deleted-occurrence keys.
                var startTimeUTC = calInfo.OriginalStartDate.ConvertUTCSafe(_timeZoneDefinition?.KeyName, Logger);
                // A failed conversion returns false and leaves exc unchanged.
                if (startTimeUTC == null) return false;

                if (startTimeUTC != null) exc.OriginalDate = startTimeUTC.Value;
                return true;
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
            return false;
        }

        /// <summary>
        /// Modified-occurrence hook, identical to the deleted one, so this converter writes no new
        /// start, date or duration.
        /// </summary>
        protected override bool AdjustModifiedExceptionData(RecurrenceException exc, CalExceptionInfo calInfo)
        {
            if (exc == null) return false;
            if (calInfo == null) return false;

            try
            {
                var startTimeUTC = calInfo.OriginalStartDate.ConvertUTCSafe(_timeZoneDefinition?.KeyName, Logger);
                if (startTimeUTC == null) return false;

                if (startTimeUTC != null) exc.OriginalDate = startTimeUTC.Value;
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
