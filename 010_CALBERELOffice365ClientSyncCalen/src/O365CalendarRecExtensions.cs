/*
 * Extension helpers for recurrence exceptions and source appointments. One sets an exception's
 * original date from a nullable value. The other two move an appointment's start and end into
 * local time or into UTC with a given time zone and adjust its TimeZoneId to match. Each
 * conversion is applied to start and end separately, and a failed one leaves that value unchanged.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Office365.CalendarSync.Graph;
using System;

namespace CALBEREL.Office365.ClientSync.Calendar
{
    public static class O365CalendarRecExtensions
    {
        /// <summary>
        /// Keeps only the date part, so the time becomes 00:00; Date keeps the input's Kind.
        /// Returns false for a null exception or a null value.
        /// </summary>
        public static bool SetOriginalDate(this RecurrenceException recEx,
                                           DateTime? dtVal)
        {
            if (recEx == null) return false;
            if (dtVal == null) return false;
            if (dtVal != null)
            {
                recEx.OriginalDate = dtVal.Value.Date;
                return true;
            }
            return false;
        }

        public static bool SetLocalTimeSafe(this CalendarSourceAppointment calendarAppointment,
                                            System.TimeZoneInfo tzInfo,
                                            IATLog a_logger)
        {
            if (calendarAppointment == null) return false;
            var logger = ATLogVerifier.Verify(a_logger);

            // A null result leaves StartTime as it was; the same holds for EndTime below, so one
            // side can change while the other does not.
            var convStart = calendarAppointment.StartTime.ConvertLocalTimeSafe(tzInfo, a_logger);
            if (convStart != null)
            {
                calendarAppointment.StartTime = convStart.Value;
            }
            var convEnd = calendarAppointment.EndTime.ConvertLocalTimeSafe(tzInfo, a_logger);
            if (convEnd != null)
            {
                calendarAppointment.EndTime = convEnd.Value;
            }
            // An existing TimeZoneId is never overwritten; the zone's Id is filled in only when
            // the field is null or empty.
            if (tzInfo != null &&
                String.IsNullOrEmpty(calendarAppointment.TimeZoneId))
            {
                calendarAppointment.TimeZoneId = tzInfo.Id;
            }
            // Returns true for any non-null appointment, even when neither conversion succeeded.
            return true;
        }

        public static bool SetUtcSafe(this CalendarSourceAppointment calendarAppointment,
                                      System.TimeZoneInfo tzInfo,
                                      IATLog a_logger)
        {
            if (calendarAppointment == null) return false;
            var logger = ATLogVerifier.Verify(a_logger);

            var convStart = calendarAppointment.StartTime.ConvertUtcSafe(tzInfo, a_logger);
            if (convStart != null)
            {
                calendarAppointment.StartTime = convStart.Value;
            }
            var convEnd = calendarAppointment.EndTime.ConvertUtcSafe(tzInfo, a_logger);
            if (convEnd != null)
            {
                calendarAppointment.EndTime = convEnd.Value;
            }
            // Cleared unconditionally, because the times are now meant to be UTC and no longer
            // tied to a zone, even when a conversion returned null.
            calendarAppointment.TimeZoneId = null;
            return true;
        }
    }
}
