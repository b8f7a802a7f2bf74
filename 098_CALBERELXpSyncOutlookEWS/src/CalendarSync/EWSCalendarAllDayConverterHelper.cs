/*
 * Normalises calendar appointment times for all-day events: each Local or UTC DateTime becomes a
 * date at midnight, with kind Unspecified, as seen in the given time zone. The public entry point
 * rewrites an appointment's start and end, stamps its time zone id and then walks its recurrence
 * exceptions. Each of these steps hands off to narrower overloads for nullable values, single
 * exceptions and exception lists. Values that are already Unspecified pass through unchanged, so a
 * second run leaves converted dates alone. Failures are logged as warnings and reported as false
 * rather than thrown.
 */
namespace CALBEREL.XpSyncOutlookEWS.CalendarSync
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using CALBEREL.Atlas.EWS;
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.UserPresence.CalendarDatabase;
    using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
    using CALBEREL.Atlas.UserPresence.CalendarSync;
    using Microsoft.Exchange.WebServices.Data;

    #region EWSCalendarAllDayConverterHelper

    /// <summary>
    /// Holds only static helpers; the protected constructor blocks direct construction but still
    /// lets derived classes reach the protected overloads.
    /// </summary>
    public class EWSCalendarAllDayConverterHelper
    {
        protected EWSCalendarAllDayConverterHelper()
        {
        }

        #region ChangeUtcToUnspecified

        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Reviewed")]
        public static bool ChangeUtcToUnspecified(CalendarSourceAppointment appointment, TimeZoneInfo tzInfo, IATLog a_logger)
        {
            // The logger returned by the verifier is the one handed down to every overload below.
            IATLog Logger = ATLogVerifier.Verify(a_logger);

            if (null == appointment)
            {
                return false;
            }
            try
            {
                // The appointment is changed in place, one field at a time; if a later step
                // throws, the fields already converted keep their new values while the method
                // returns false.
                appointment.StartTime = ChangeUtcToUnspecified(
                                                    appointment.StartTime,
                                                    tzInfo,
                                                    Logger);

                appointment.EndTime = ChangeUtcToUnspecified(
                                                    appointment.EndTime,
                                                    tzInfo,
                                                    Logger);

                // With no time zone, the existing TimeZoneId is left as it is.
                if (null != tzInfo)
                {
                    appointment.TimeZoneId = tzInfo.Id;
                }

                // The result is ignored, so an appointment whose exception list is null or empty
                // still counts as converted.
                ChangeUtcToUnspecified(
                    appointment.RecurrenceExceptions,
                    tzInfo,
                    Logger);

                return true;
            }
            catch (Exception e)
            {
                Logger.WARNING(
                    e,
                    null, ATLogLevel.Warning,
                    "ChangeUtcToUnspecified");
            }

            return false;
        }

        #endregion ChangeUtcToUnspecified

        #region HasKind

        /// <summary>
        /// Determines whether system date has kind Local
        /// </summary>
        protected static bool HasKindLocal(DateTime date)
        {
            return (DateTimeKind.Local == date.Kind);
        }

        /// <summary>
        /// Determines whether system date has kind Universal/UTC
        /// </summary>
        protected static bool HasKindUtc(DateTime date)
        {
            return (DateTimeKind.Utc == date.Kind);
        }

        /// <summary>
        /// Determines whether system date has kind Unspecified
        /// </summary>
        protected static bool HasKindUnspecified(DateTime date)
        {
            return (DateTimeKind.Unspecified == date.Kind);
        }
        #endregion HasKind

        #region ChangeUtcToUnspecified

        protected static DateTime ChangeUtcToUnspecified(DateTime date, TimeZoneInfo tzInfo, IATLog a_logger)
        {
            // Unspecified is treated as already converted, which keeps a date from being shifted
            // twice when the conversion is repeated.
            if (HasKindUnspecified(date))
            {
                return date;
            }

            // For UTC the date is taken in UTC and the time of day is dropped. Example:
            // 2024-03-05 14:00 UTC gives 2024-03-05 00:00 with kind Unspecified.
            if (tzInfo.IsUTCSafe())
            {
                DateTime utcU = date.ToUniversalTime().Date;
                return DateTime.SpecifyKind(utcU, DateTimeKind.Unspecified);
            }

            // Whatever ConvertLocalSafe yields for tzInfo is relabelled Unspecified and cut to
            // midnight; for example, a result of 2024-03-06 01:30 becomes 2024-03-06 00:00.
            DateTime ret = DateTime.SpecifyKind(date.ConvertLocalSafe(tzInfo, a_logger),
                                                DateTimeKind.Unspecified).Date;
            return ret;
        }

        /// <summary>
        /// Lifts the DateTime conversion to nullable values; a missing value stays null.
        /// </summary>
        protected static DateTime? ChangeUtcToUnspecified(DateTime? dateVal, TimeZoneInfo tzInfo, IATLog a_logger)
        {
            if (false == dateVal.HasValue)
            {
                return null;
            }
            if (true == dateVal.HasValue)
            {
                return ChangeUtcToUnspecified(dateVal.Value, tzInfo, a_logger);
            }
            return null;
        }

        /// <summary>
        /// Converts both dates of one exception in place and returns true once ChangedDate has been
        /// converted.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Reviewed")]
        protected static bool ChangeUtcToUnspecified(
            RecurrenceException recurrenceException,
            TimeZoneInfo tzInfo,
            IATLog a_logger)
        {

            IATLog Logger = ATLogVerifier.Verify(a_logger);

            if (null == recurrenceException)
            {
                return false;
            }

            // OriginalDate is converted in its own try block, so a failure there is swallowed
            // without a log entry and ChangedDate is still attempted.
            try
            {
                recurrenceException.OriginalDate = ChangeUtcToUnspecified(
                                                                recurrenceException.OriginalDate,
                                                                tzInfo,
                                                                Logger);
            }
            catch
            {
                ;
            }

            // Only a failure on ChangedDate is logged and turns the result into false.
            try
            {
                recurrenceException.ChangedDate = ChangeUtcToUnspecified(
                                                                recurrenceException.ChangedDate,
                                                                tzInfo,
                                                                Logger);
                return true;
            }
            catch (Exception e)
            {
                Logger.WARNING(
                    e,
                    null, ATLogLevel.Warning,
                    "ChangeUtcToUnspecified");
            }

            return false;
        }

        /// <summary>
        /// Returns false for a null or empty list and true otherwise, whatever happens to single
        /// entries. Null entries and failures on single entries are passed over, so one bad
        /// exception does not stop the rest.
        /// </summary>
        protected static bool ChangeUtcToUnspecified(
            List<RecurrenceException> recurrenceExceptionList,
            TimeZoneInfo tzInfo,
            IATLog a_logger)
        {
            if (null == recurrenceExceptionList)
            {
                return false;
            }

            if (recurrenceExceptionList.Count < 1)
            {
                return false;
            }

            IATLog Logger = ATLogVerifier.Verify(a_logger);

            foreach (RecurrenceException recurrenceException in recurrenceExceptionList)
            {
                ChangeUtcToUnspecified(
                    recurrenceException,
                    tzInfo,
                    Logger);
            }
            return true;
        }
        #endregion ChangeUtcToUnspecified
    }
    #endregion EWSCalendarAllDayConverterHelper
}
