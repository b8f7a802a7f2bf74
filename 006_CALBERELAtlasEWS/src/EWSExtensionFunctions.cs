/*
 * Provides null-tolerant extension methods for nullable bools, time zone ids and infos, DateTime,
 * EWS EmailAddress, recipient lists and calendar appointment lists. Most of the date and
 * conversion helpers forward to EWSConverterFunctions or EWSAppointmentFormatConverter, which
 * choose a conversion by DateTimeKind and log failures through the verified logger. Null inputs
 * map to false, null, 0 or the other argument, so callers can chain these calls without checking
 * first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Exchange.WebServices.Data;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.EWS
{
    public static class EWSExtensionFunctions
    {
        /// <summary>
        /// Evaluates the nullable bool for a value, else returns false
        /// </summary>
        /// <param name="boolValue"></param>
        /// <returns></returns>
        public static bool GetValueSafe(this bool? boolValue)
        {
            if (!boolValue.HasValue)
            {
                return false;
            }

            // Reached only when a value exists, so this is simply the stored value.
            return (boolValue.HasValue && boolValue.Value);
        }

        /// <summary>
        /// Checks if string is a timezone
        /// </summary>
        /// <param name="timeZoneId">Timezone to verify</param>
        /// <returns>The <see cref="TimeZoneInfo"/> if it is a time zone, else null</returns>
        public static TimeZoneInfo IsTimeZoneIdentifier(this string timeZoneId, IATLog a_logger = null)
        {
            if (String.IsNullOrWhiteSpace(timeZoneId))
            {
                return null;
            }
            // FindSystemTimeZoneById throws for unknown ids; that exception is logged inside
            // GetTimeZoneInfo and null comes back.
            return EWSConverterFunctions.GetTimeZoneInfo(timeZoneId, a_logger);
        }

        public static DateTime? ConvertUTCSafe(this DateTime dt, string tzName, IATLog logger)
        {
            // Null comes back when the zone lookup or the conversion fails; an empty tzName treats
            // an Unspecified value as UTC.
            return EWSConverterFunctions.ConvertUTC(dt, tzName, logger);
        }
        public static DateTime? ConvertUtcSafe(this DateTime dt, TimeZoneInfo tzInfo, IATLog logger)
        {
            return EWSConverterFunctions.ConvertUtc(dt, tzInfo, logger);
        }
        public static DateTime ConvertUTCSafe(this DateTime dtTZ, TimeZoneInfo tzInfo)
        {
            // Utc values are returned as they are and Local values go through ToUniversalTime.
            // Unspecified values are read as times in tzInfo. On an exception the result is
            // default(DateTime), not null.
            return EWSConverterFunctions.ConvertToDateTimeUTC(dtTZ, tzInfo, null);
        }
        public static DateTime ConvertUTCSafe(this DateTime dtTZ)
        {
            // With no zone, an Unspecified 10:00 is only relabelled as 10:00 Utc; the clock value
            // is not shifted.
            return ConvertUTCSafe(dtTZ, (TimeZoneInfo)null);
        }
        public static DateTime ConvertLocalSafe(this DateTime dtTZ, TimeZoneInfo tzInfo, IATLog a_logger = null)
        {
            // When the conversion fails, for example for a time that falls in a daylight-saving
            // gap of tzInfo, the input is returned unchanged but labelled Local.
            return EWSConverterFunctions.ConvertToDateTimeLocal(dtTZ, tzInfo, a_logger);
        }
        public static DateTime? ConvertLocalTimeSafe(this DateTime dt, string tzName, IATLog logger)
        {
            return EWSConverterFunctions.ConvertLocalTime(dt, tzName, logger);
        }
        public static DateTime? ConvertLocalTimeSafe(this DateTime dt, TimeZoneInfo tzInfo, IATLog logger)
        {
            return EWSConverterFunctions.ConvertLocalTime(dt, tzInfo, logger);
        }

        /// <summary>
        /// Safely get Organizer Name without checking null. 
        /// </summary>
        /// <param name="organizer">User.Name.</param>
        /// <returns><seealso cref="string"/> Name</returns>
        public static string GetNameSafe(this EmailAddress organizer)
        {
            if (organizer == null)
            {
                return null;
            }
            return organizer.Name;
        }

        /// <summary>
        /// Safely get Organizer address without checking null. 
        /// </summary>
        /// <param name="organizer">User.Name.</param>
        /// <returns><seealso cref="string"/> Address</returns>
        public static string GetAddressSafe(this EmailAddress organizer)
        {
            if (organizer == null)
            {
                return null;
            }
            return organizer.Address;
        }


        public static bool IsUTCSafe(this TimeZoneInfo tzInfo)
        {
            // A null zone or a zone with an empty Id counts as UTC, which matches how
            // ConvertToDateTimeUTC treats such zones.
            if (tzInfo == null)
            {
                return true;
            }
            if (string.IsNullOrEmpty(tzInfo.Id))
            {
                return true;
            }
            // The comparison ignores case, so an Id of "utc" also matches.
            return (String.Compare(tzInfo.Id, "UTC", true) == 0);
        }

        public static string GetIdSafe(this TimeZoneInfo tzInfo)
        {
            if (tzInfo == null)
            {
                return null;
            }
            // An empty Id is returned as null, so callers test for null only.
            if (string.IsNullOrEmpty(tzInfo.Id))
            {
                return null;
            }
            return tzInfo.Id;
        }

        public static List<CalendarMessageRecipient> AddSafe(this List<CalendarMessageRecipient> targetList, List<CalendarMessageRecipient> listToAdd)
        {
            if (targetList == null)
            {
                // The caller's listToAdd instance is returned, not a copy, so later additions to
                // the result also change that list. If both lists are null, the result is null.
                return listToAdd;
            }
            if (listToAdd == null)
            {
                return targetList;
            }
            // This mutates targetList in place; duplicates are kept.
            targetList.AddRange(listToAdd);
            return targetList;
        }

        public static int GetCountSafe(this CalendarAppointmentListData appointmentListData)
        {
            if (appointmentListData == null)
            {
                return 0;
            }
            int complexAppointmentsCount = 0;
            if (appointmentListData.ComplexAppointments != null)
            {
                complexAppointmentsCount = appointmentListData.ComplexAppointments.Count;

            }
            int appointmentsCount = 0;
            if (appointmentListData.Appointments != null)
            {
                appointmentsCount = appointmentListData.Appointments.Count;
            }
            // Both lists are counted, with no check for overlap: 2 complex and 5 simple
            // appointments give 7.
            return (complexAppointmentsCount + appointmentsCount);
        }

        public static CalendarAppointmentListData ConvertComplexToSimple(this CalendarAppointmentListData appointmentListData, IATLog a_logger = null)
        {
            if (appointmentListData == null)
            {
                return null;
            }

            // The logger is verified once here and passed on, so the converter and this catch log
            // to the same target.
            var l_logger = ATLogVerifier.Verify(a_logger);
            try
            {
                return EWSAppointmentFormatConverter.ConvertComplexAppointmentsToSimple(appointmentListData, l_logger);
            }
            catch (Exception ex)
            {
                // This covers anything thrown outside the converter's own try block; the caller
                // still receives null.
                l_logger.WARNING(ex, null, ATLogLevel.Warning, "ConvertComplexToSimple", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasEWSLibrary\\EWSExtensionFunctions.cs", 135);
            }
            return null;
        }
    }
}
