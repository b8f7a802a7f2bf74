using System;
using Unity;
using System.Xml.Serialization;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.EWS
{
    /// <summary>
    /// Static helpers for combining dates and times, converting between time zones, local time and
    /// UTC, and parsing xs:dateTime strings. Failures are logged and returned as null or a fallback
    /// value, never thrown.
    /// </summary>
    public class EWSConverterFunctions
    {
        protected EWSConverterFunctions()
        {

        }

        /// <summary>
        /// Takes the day from a_date and the time of day from a_time, e.g. 2024-03-05 08:00 and
        /// 1900-01-01 14:30 give 2024-03-05 14:30. The result keeps the Kind of a_date.
        /// </summary>
        public static DateTime CombineDateAndTime(DateTime a_date, DateTime a_time)
        {
            try
            {
                DateTime l_date = a_date.Date;
                TimeSpan l_time = a_time.TimeOfDay;
                return l_date.Add(l_time);
            }
            catch
            {

            }
            // Reached only if adding the time of day throws, for example past DateTime.MaxValue;
            // a_date is then returned unchanged, with its own time.
            return a_date;
        }

        /// <summary>
        /// Converts a_dateTime from the time zone named by tzName to UTC time.
        /// Date times of kind Utc are returned unchanged, date times of kind Local are converted to UTC.
        /// Date times of kind Unspecified are considered as time in the given time zone, or as UTC if no time zone is given.
        /// </summary>
        /// <param name="a_dateTime"><see cref="DateTime"/> to convert</param>
        /// <param name="tzName"><see cref="TimeZoneInfo.Id"/> used to calculate conversion, return value will be in UTC time.</param>
        /// <returns>
        ///    A <see cref="DateTime"/> struct. The Kind property of this returned <see cref="DateTime"/> is Utc.
        ///    Null if the time zone is not found or the conversion fails.
        /// </returns>
        public static DateTime? ConvertUTC(DateTime a_dateTime, string tzName, IATLog a_logger)
        {
            var l_logger = ATLogVerifier.Verify(a_logger);
            try
            {
                // With no zone name the value cannot be placed in a zone, so it is converted by
                // its Kind alone and Unspecified is taken as UTC.
                if (String.IsNullOrEmpty(tzName))
                {
                    return ConvertUtc(a_dateTime, l_logger);
                }
                // FindSystemTimeZoneById throws for an unknown id rather than returning null, so
                // an unknown name ends in the catch and yields null, not a UTC fallback.
                TimeZoneInfo l_tzInfo = TimeZoneInfo.FindSystemTimeZoneById(tzName);
                if (l_tzInfo == null)
                {
                    return ConvertUtc(a_dateTime, l_logger);
                }
                return ConvertUtc(a_dateTime, l_tzInfo, l_logger);
            }
            catch (Exception ex)
            {
                l_logger.WARNING(ex, null, ATLogLevel.Warning, "ConvertUTC", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasEWSLibrary\\EWSConverterFunctions.cs", 54);
            }
            return null;
        }


        /// <summary>
        /// Converts a_dateTime to UTC, reading Unspecified values as wall-clock time in tzInfo. A
        /// null tzInfo falls back to reading the value by its Kind alone.
        /// </summary>
        public static DateTime? ConvertUtc(DateTime a_dateTime, TimeZoneInfo tzInfo, IATLog a_logger)
        {
            var l_logger = ATLogVerifier.Verify(a_logger);
            try
            {
                DateTimeKind l_kind = a_dateTime.Kind;
                if (tzInfo == null)
                {
                    return ConvertUtc(a_dateTime, l_logger);
                }
                // A wall-clock time skipped by a daylight saving change, e.g. 02:30 on a
                // spring-forward night, has no UTC equivalent, so null is returned instead of
                // letting ConvertTimeToUtc throw.
                if (tzInfo.IsInvalidTime(a_dateTime))
                {
                    return null;
                }
                if (l_kind == DateTimeKind.Unspecified)
                {
                    return TimeZoneInfo.ConvertTimeToUtc(a_dateTime, tzInfo);
                }
                // Utc and Local values already have a defined instant, so tzInfo is ignored for
                // them.
                if (DateTimeKind.Utc == l_kind)
                {
                    return a_dateTime;
                }
                else
                {
                    return a_dateTime.ToUniversalTime();
                }
            }
            catch (Exception ex)
            {
                l_logger.WARNING(ex, null, ATLogLevel.Warning, "ConvertUtc", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasEWSLibrary\\EWSConverterFunctions.cs", 88);
            }
            return null;
        }


        /// <summary>
        /// Converts by Kind only: Utc is returned as is, Local goes through the machine's zone, and
        /// Unspecified is relabelled as UTC with the clock value unchanged.
        /// </summary>
        public static DateTime? ConvertUtc(DateTime a_dateTime, IATLog a_logger)
        {
            var l_logger = ATLogVerifier.Verify(a_logger);
            try
            {
                DateTimeKind l_kind = a_dateTime.Kind;
                if (DateTimeKind.Utc == l_kind)
                {
                    return a_dateTime;
                }
                else if (DateTimeKind.Local == l_kind)
                {
                    return a_dateTime.ToUniversalTime();
                }
                else
                {
                    return DateTime.SpecifyKind(a_dateTime, DateTimeKind.Utc);
                }
            }
            catch (Exception ex)
            {
                l_logger.WARNING(ex, null, ATLogLevel.Warning, "ConvertUtc", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasEWSLibrary\\EWSConverterFunctions.cs", 112);
            }
            return null;
        }

        /// <summary>
        /// Converts a_dateTime from the time zone named by tzName to UTC time.
        /// </summary>
        /// <param name="a_dateTime"><see cref="DateTime"/> to convert</param>
        /// <param name="tzName"><see cref="TimeZoneInfo.Id"/> used to calculate conversion, return value will be in UTC time.</param>
        /// <returns>
        ///    A <see cref="DateTime"/> struct. The Kind property of this returned <see cref="DateTime"/> is Utc.
        ///    Null if the time zone is not found or the conversion fails.
        /// </returns>
        public static DateTime? ConvertUTC(DateTime a_dateTime, string tzName)
        {
            return ConvertUTC(a_dateTime, tzName, null);
        }

        /// <summary>
        /// If converting the input <paramref name="a_dateTime"/> into the new <see cref="TimeZoneInfo"/> <paramref name="tzInfo"/> fails, then the function returns the input <paramref name="a_dateTime"/> of kind Local instead
        /// </summary>
        /// <param name="a_dateTime"></param>
        /// <param name="tzInfo"></param>
        /// <param name="a_logger"></param>
        /// <returns></returns>
        public static DateTime ConvertToDateTimeLocal(DateTime a_dateTime, TimeZoneInfo tzInfo, IATLog a_logger)
        {
            DateTime? local = ConvertLocalTime(a_dateTime, tzInfo, a_logger);
            if (!local.HasValue)
            {
                return DateTime.SpecifyKind(a_dateTime, DateTimeKind.Local);
            }
            return local.Value;
        }

        public static DateTime? ConvertLocalTime(DateTime a_dateTime, string tzName, IATLog a_logger)
        {
            var l_logger = ATLogVerifier.Verify(a_logger);
            try
            {
                DateTimeKind l_kind = a_dateTime.Kind;
                // With no zone name the conversion falls back to the machine's local time zone.
                if (String.IsNullOrEmpty(tzName))
                {
                    return ConvertLocalTime(a_dateTime, l_logger);
                }
                // An unknown id throws here and ends in the catch, so the result is null rather
                // than the local-time fallback.
                TimeZoneInfo l_tzInfo = TimeZoneInfo.FindSystemTimeZoneById(tzName);
                if (l_tzInfo == null)
                {
                    return ConvertLocalTime(a_dateTime, l_logger);
                }
                return ConvertLocalTime(a_dateTime, l_tzInfo, l_logger);
            }
            catch (Exception ex)
            {
                l_logger.WARNING(ex, null, ATLogLevel.Warning, "ConvertLocalTime", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasEWSLibrary\\EWSConverterFunctions.cs", 156);
            }
            return null;
        }


        /// <summary>
        /// Converts a_dateTime into wall-clock time in tzInfo. A null tzInfo falls back to the
        /// machine's local time zone.
        /// </summary>
        public static DateTime? ConvertLocalTime(DateTime a_dateTime, TimeZoneInfo tzInfo, IATLog a_logger)
        {
            var l_logger = ATLogVerifier.Verify(a_logger);
            try
            {
                DateTimeKind l_kind = a_dateTime.Kind;
                if (tzInfo == null)
                {
                    return ConvertLocalTime(a_dateTime, l_logger);
                }
                // The invalid-time check runs on the input whatever its Kind, so a time skipped by
                // daylight saving in tzInfo yields null even when the value is Utc.
                if (tzInfo.IsInvalidTime(a_dateTime))
                {
                    return null;
                }
                if (l_kind == DateTimeKind.Unspecified)
                {
                    // ConvertTime treats an Unspecified value as machine local time, not as UTC,
                    // before moving it into tzInfo.
                    return TimeZoneInfo.ConvertTime(a_dateTime, tzInfo);
                }
                if (DateTimeKind.Local == l_kind)
                {
                    // A Local value is made UTC first, so the conversion does not depend on the
                    // Kind rules of ConvertTimeFromUtc.
                    return TimeZoneInfo.ConvertTimeFromUtc(a_dateTime.ToUniversalTime(), tzInfo);
                }
                else
                {
                    return TimeZoneInfo.ConvertTimeFromUtc(a_dateTime, tzInfo);
                }
            }
            catch (Exception ex)
            {
                l_logger.WARNING(ex, null, ATLogLevel.Warning, "ConvertLocalTime", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasEWSLibrary\\EWSConverterFunctions.cs", 194);
            }
            return null;
        }


        /// <summary>
        /// Converts by Kind only: Utc is shifted into the machine's zone, Local is returned as is,
        /// and Unspecified is relabelled Local with the clock value unchanged.
        /// </summary>
        public static DateTime? ConvertLocalTime(DateTime a_dateTime, IATLog a_logger)
        {
            var l_logger = ATLogVerifier.Verify(a_logger);
            try
            {
                DateTimeKind l_kind = a_dateTime.Kind;
                if (DateTimeKind.Utc == l_kind)
                {
                    return a_dateTime.ToLocalTime();
                }
                else if (DateTimeKind.Local == l_kind)
                {
                    return a_dateTime;
                }
                else
                {
                    return DateTime.SpecifyKind(a_dateTime, DateTimeKind.Local);
                }
            }
            catch (Exception ex)
            {
                l_logger.WARNING(ex, null, ATLogLevel.Warning, "ConvertLocalTime", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasEWSLibrary\\EWSConverterFunctions.cs", 218);
            }
            return null;
        }

        /// <summary>
        /// Converts a_dateTime into the time of the time zone named by tzName.
        /// Date times of kind Local are converted to UTC first.
        /// </summary>
        /// <param name="a_dateTime"><see cref="DateTime"/> to convert</param>
        /// <param name="tzName"><see cref="TimeZoneInfo.Id"/> used to calculate conversion, return value will be in local time.</param>
        /// <returns>
        ///    A <see cref="DateTime"/> struct in the time of the given time zone.
        ///    Null if the time zone is not found or the conversion fails.
        /// </returns>
        public static DateTime? ConvertLocalTime(DateTime a_dateTime, string tzName)
        {
            return ConvertLocalTime(a_dateTime, tzName, null);
        }


        /// <summary>
        /// Converts a_dateTime into the time of the time zone tzInfo.
        /// Date times of kind Local are converted to UTC first.
        /// </summary>
        /// <param name="a_dateTime"><see cref="DateTime"/> to convert</param>
        /// <param name="tzInfo"><see cref="TimeZoneInfo"/> used to calculate conversion, return value will be in local time.</param>
        /// <returns>
        ///    A <see cref="DateTime"/> struct in the time of the given time zone.
        ///    Null if the conversion fails.
        /// </returns>
        public static DateTime? ConvertLocalTime(DateTime a_dateTime, TimeZoneInfo tzInfo)
        {
            return ConvertLocalTime(a_dateTime, tzInfo, null);
        }

        /// <summary>
        /// To retrieve the <see cref="TimeZoneInfo"/> from the given timezone name via <paramref name="tzName"/>
        /// </summary>
        /// <param name="tzName">Timezone name should not be null or empty</param>
        /// <returns><see cref="TimeZoneInfo"/></returns>
        public static TimeZoneInfo GetTimeZoneInfo(string tzName, IATLog a_logger)
        {
            // Returns null before the logger is set up, so an empty name is not logged.
            if (String.IsNullOrEmpty(tzName))
            {
                return null;
            }
            var l_logger = ATLogVerifier.Verify(a_logger);
            try
            {
                // An unknown or corrupt id throws rather than returning null; the catch logs it
                // and returns null.
                TimeZoneInfo l_tzInfo = TimeZoneInfo.FindSystemTimeZoneById(tzName);
                if (l_tzInfo == null)
                {
                    return null;
                }
                else
                {
                    return l_tzInfo;
                }
            }
            catch (Exception ex)
            {
                l_logger.WARNING(ex, null, ATLogLevel.Warning, "GetTimeZoneInfo", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasEWSLibrary\\EWSConverterFunctions.cs", 251);
            }
            return null;
        }

        /// <summary>
        /// This function is to convert the given datetime <paramref name="a_dateTime"/> to UTC based on the "Date discriminator" and the user defined TimeZone <paramref name="timeZoneId"/>.
        /// If the from <paramref name="a_dateTime"/> is already in Utc format, then no long any conversion is required to be performed.
        /// If no timezone is found for <paramref name="timeZoneId"/> (i.e user has not defined any timezone) then the time is treated as UTC
        /// </summary>
        /// <param name="a_dateTime">The DateTime to be converted to based on the attribute Kind Property</param>
        /// <param name="timeZoneId">The id of the timezone definition</param>
        /// <param name="a_logger"></param>
        /// <returns>Output UTC time based on the Provided timezone <paramref name="timeZoneId"/></returns>
        public static DateTime ConvertToDateTimeUTC(DateTime a_dateTime, string timeZoneId, IATLog a_logger = null)
        {
            TimeZoneInfo l_timeZone = EWSConverterFunctions.GetTimeZoneInfo(timeZoneId, a_logger);
            return EWSConverterFunctions.ConvertToDateTimeUTC(a_dateTime, l_timeZone);
        }

        /// <summary>
        /// This function is to convert the given datetime <paramref name="a_dateTime"/> to UTC based on the "Date discriminator" and the user defined TimeZone <paramref name="timeZone"/>.
        /// If the from <paramref name="a_dateTime"/> is already in Utc format, then no long any conversion is required to be performed.
        /// If the input <paramref name="timeZone"/> is null (i.e user has not defined any timezone) then the time is treated as UTC
        /// </summary>
        /// <param name="a_dateTime">The DateTime to be converted to based on the attribute Kind Property</param>
        /// <param name="timeZone">The TimeZone attribute specifes the timezone definition</param>
        /// <param name="a_logger"></param>
        /// <returns>Output UTC time based on the Provided timezone <paramref name="timeZone"/></returns>
        public static DateTime ConvertToDateTimeUTC(DateTime a_dateTime, TimeZoneInfo timeZone, IATLog a_logger = null)
        {
            var l_logger = ATLogVerifier.Verify(a_logger);
            try
            {
                DateTime l_date = a_dateTime;
                DateTimeKind l_kind = l_date.Kind;
                if (l_kind == DateTimeKind.Utc)
                {
                    return l_date;
                }
                if (l_kind == DateTimeKind.Local)
                {
                    return l_date.ToUniversalTime();
                }
                if (timeZone == null)
                {
                    return DateTime.SpecifyKind(l_date, DateTimeKind.Utc);
                }
                String l_timeZoneId = timeZone.Id;
                if (String.IsNullOrWhiteSpace(l_timeZoneId))
                {
                    return DateTime.SpecifyKind(l_date, DateTimeKind.Utc);
                }
                // A zone whose id is "UTC" (ignoring case) needs no conversion, so the value is
                // only relabelled.
                if (String.Compare(l_timeZoneId, "UTC", true) == 0)
                {
                    return DateTime.SpecifyKind(l_date, DateTimeKind.Utc);
                }
                // A time that is invalid in the zone, i.e. skipped by daylight saving, throws
                // here, and the catch then returns default(DateTime).
                return TimeZoneInfo.ConvertTimeToUtc(l_date, timeZone);
            }
            catch (Exception ex)
            {
                l_logger.WARNING(ex, null, ATLogLevel.Warning, "ConvertToDateTimeUTC", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasEWSLibrary\\EWSConverterFunctions.cs", 296);
            }
            // On failure the result is DateTime.MinValue with Kind Unspecified, not null; callers
            // must tell it apart from a real time.
            return default(DateTime);
        }

        /// <summary>
        /// Converts a string value stored as xs:DateTime into a DateTime object.
        /// A trailing "z" marks the value as Utc DateTime
        /// </summary>
        /// <param name="sysTime">xs:DateTime value as string</param>
        /// <returns>Converted DateTime, null if the value is empty or cannot be parsed</returns>
        public static DateTime? ConvertSysTime(string sysTime, IATLog a_logger)
        {
            var l_ogger = ATLogVerifier.Verify(a_logger);
            try
            {
                if (String.IsNullOrWhiteSpace(sysTime))
                {
                    return null;
                }
                int strLength = sysTime.Length;
                // Strings shorter than five characters are rejected before parsing.
                if (strLength < 5)
                {
                    return null;
                }

                // The last character decides how the value is read: a digit means no zone marker,
                // and anything else is taken as a one-character suffix.
                string offsetFlag = sysTime.Substring(strLength - 1);

                int offsetFlagToInt;
                if (Int32.TryParse(offsetFlag, out offsetFlagToInt))
                {
                    // With no suffix the whole string goes to DateTime.Parse, so a numeric offset
                    // such as +02:00 is handled by the parser.
                    return DateTime.Parse(sysTime);
                }
                // The suffix is removed before parsing, so "2024-03-05T08:00:00Z" is parsed as
                // "2024-03-05T08:00:00" and then marked Utc below.
                DateTime date = DateTime.Parse(sysTime.Substring(0, strLength - 1));

                if (String.Compare(offsetFlag, "z", true) == 0)
                {
                    return DateTime.SpecifyKind(date, DateTimeKind.Utc);
                }
                else
                {
                    // Any suffix other than z is dropped, and the value keeps the Kind
                    // DateTime.Parse gave it.
                    return date;
                }

            }
            catch (Exception ex)
            {
                l_ogger.WARNING(ex, null, ATLogLevel.Warning, "ConvertSysTime", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasEWSLibrary\\EWSConverterFunctions.cs", 327);
            }
            return null;
        }

        /// <summary>
        /// Converts a string value stored as xs:DateTime into a DateTime object.
        /// A trailing "z" marks the value as Utc DateTime
        /// </summary>
        /// <param name="sysTime">xs:DateTime value as string</param>
        /// <returns>Converted DateTime, null if the value is empty or cannot be parsed</returns>
        public static DateTime? ConvertSysTime(string sysTime)
        {
            return ConvertSysTime(sysTime, null);
        }

        /// <summary>
        /// Return the IsCancelled enumeration index 
        /// </summary>
        /// <param name="refIsCancelled">IsCancelled</param>
        /// <returns></returns>
        public static int GetIsCancelled(bool? refIsCancelled)
        {
            // A missing flag counts as not cancelled.
            if (!refIsCancelled.HasValue)
            {
                return 0;
            }
            if (refIsCancelled.Value)
            {
                return (int)Atlas.UserPresence.CalendarSync.eAppointmentStateFlags.asfCancelled;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Return the IsCancelled enumeration index 
        /// </summary>
        /// <param name="isCancelled">IsCancelled</param>
        /// <returns></returns>
        public static int GetIsCancelled(bool isCancelled)
        {
            if (isCancelled)
            {
                return (int)Atlas.UserPresence.CalendarSync.eAppointmentStateFlags.asfCancelled;
            }
            else
            {
                return 0;
            }
        }
    }
}
