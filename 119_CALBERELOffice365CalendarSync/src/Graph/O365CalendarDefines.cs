/*
 * Holds named property tags and static helpers that move DateTime values between UTC, the
 * machine's local zone and a named Windows time zone. The name-based overloads turn the name into
 * a TimeZoneInfo and hand it to the TimeZoneInfo overloads. Those fall back to the overloads that
 * use only DateTime.Kind when no zone is given. Each converter logs an exception as a warning
 * through a verified logger and returns null, so callers must handle a null result.
 */
using System;
using CALBEREL.Atlas.Log;
using Atlas = CALBEREL.Atlas;

namespace CALBEREL.Office365.CalendarSync.Graph
{
    public class O365CalendarDefines : CALBEREL.XPGraphAPILibrary.Graph.GraphTaskDefines
    {
        public const string MeAccount = "Me";
        public const int PidLidAppointmentRecur = 0x00008216;
        public const int PidLidAppointmentTimeZoneRecur = 0x00008260;
        public const int PidLidAppointmentTimeZoneDefinitionStartDisplay = 0x0000825E;
        public const int PidLidAppointmentTimeZoneDefinitionEndDisplay = 0x0000825F;     
        public const int PidLidAppointmentStartWhole = 0x0000820D;
        public const int PidLidAppointmentEndWhole = 0x0000820E;
        public const int PropertyRecipientFlags = 0x00005FFD;
        public const int PropertyMessageFlags = 0x00000E07;

        /// <summary>
        /// Takes the calendar day from a_date and the time of day from a_time; for example,
        /// midnight of some day combined with a value at 14:30 gives that day at 14:30, keeping
        /// a_date's Kind. If the addition throws, a_date is returned unchanged.
        /// </summary>
        public static DateTime CombineDateAndTime(DateTime a_date, DateTime a_time)
        {
            try
            {
                return a_date.Date.Add(a_time.TimeOfDay);
            }
            catch { }
            return a_date;
        }
        /// <summary>
        /// A null or empty name converts by Kind alone. An unknown name makes
        /// FindSystemTimeZoneById throw, which is caught here, logged as a warning and turned into
        /// null.
        /// </summary>
        public static DateTime? ConvertUTC(DateTime a_dateTime, String tzName, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                if (String.IsNullOrEmpty(tzName))
                    return ConvertUtc(a_dateTime, logger);

                TimeZoneInfo tzInfo = TimeZoneInfo.FindSystemTimeZoneById(tzName);
                if (tzInfo == null)
                    return ConvertUtc(a_dateTime, logger);

                return ConvertUtc(a_dateTime, tzInfo, logger);
            }
            catch (Exception e)
            {
                logger.WARNING(e);
            }

            return null;
        }

        public static DateTime? ConvertUTC(DateTime a_dateTime, String tzName)
        {
            return ConvertUTC(a_dateTime, tzName, null);
        }

        /// <summary>
        /// Reads an Unspecified value as wall-clock time in tzInfo; for a zone at UTC+2, 09:00
        /// Unspecified becomes 07:00 UTC. A Utc value is returned as is, and a Local value is
        /// converted through the machine's zone, so tzInfo has no effect on it.
        /// </summary>
        public static DateTime? ConvertUtc(DateTime a_dateTime, TimeZoneInfo tzInfo, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                var dateKind = a_dateTime.Kind;
                if (null == tzInfo)
                    return ConvertUtc(a_dateTime, logger);

                // A time skipped by a daylight-saving jump in the zone has no UTC equivalent, so
                // null is returned without logging a warning.
                if (tzInfo.IsInvalidTime(a_dateTime))
                    return null;

                if (DateTimeKind.Unspecified == dateKind)
                {
                    return TimeZoneInfo.ConvertTimeToUtc(a_dateTime, tzInfo);
                }
                else if (DateTimeKind.Utc == dateKind)
                {
                    return a_dateTime;
                }
                else
                {
                    return a_dateTime.ToUniversalTime();
                }
            }
            catch (Exception e)
            {
                logger.WARNING(e);
            }

            return null;
        }

        /// <summary>
        /// Only a Local value changes its clock value. An Unspecified value is relabeled as Utc, so
        /// 09:00 Unspecified becomes 09:00 UTC.
        /// </summary>
        public static DateTime? ConvertUtc(DateTime a_dateTime, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                var dateKind = a_dateTime.Kind;
                if (DateTimeKind.Utc == dateKind)
                {
                    return a_dateTime;
                }
                else if (DateTimeKind.Local == dateKind)
                {
                    return a_dateTime.ToUniversalTime();
                }
                else
                {
                    return DateTime.SpecifyKind(a_dateTime, DateTimeKind.Utc);
                }
            }
            catch (Exception e)
            {
                logger.WARNING(e);
            }

            return null;
        }

        /// <summary>
        /// Resolves the name the same way as ConvertUTC, so an unknown name also produces a logged
        /// warning and null.
        /// </summary>
        public static DateTime? ConvertLocalTime(DateTime a_dateTime, String tzName, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                var dateKind = a_dateTime.Kind;
                if (String.IsNullOrEmpty(tzName))
                    return ConvertLocalTime(a_dateTime, logger);

                TimeZoneInfo tzInfo = TimeZoneInfo.FindSystemTimeZoneById(tzName);
                if (tzInfo == null)
                    return ConvertLocalTime(a_dateTime, logger);

                return ConvertLocalTime(a_dateTime, tzInfo, logger);
            }
            catch (Exception e)
            {
                logger.WARNING(e);
            }

            return null;
        }

        /// <summary>
        /// Produces wall-clock time in tzInfo: 07:00 UTC with a zone at UTC+2 gives 09:00. Local
        /// values are first converted to UTC, and the two-argument ConvertTime treats an
        /// Unspecified value as machine-local time.
        /// </summary>
        public static DateTime? ConvertLocalTime(DateTime a_dateTime, TimeZoneInfo tzInfo, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                var dateKind = a_dateTime.Kind;
                if (null == tzInfo)
                    return ConvertLocalTime(a_dateTime, logger);

                // The check runs before the Kind branch, so a time the zone skips returns null
                // whatever its Kind.
                if (tzInfo.IsInvalidTime(a_dateTime))
                    return null;

                if (DateTimeKind.Unspecified == dateKind)
                {
                    return TimeZoneInfo.ConvertTime(a_dateTime, tzInfo);
                }
                else if (DateTimeKind.Local == dateKind)
                {
                    return TimeZoneInfo.ConvertTimeFromUtc(a_dateTime.ToUniversalTime(), tzInfo);
                }
                else
                {
                    return TimeZoneInfo.ConvertTimeFromUtc(a_dateTime, tzInfo);
                }

            }
            catch (Exception e)
            {
                logger.WARNING(e);
            }

            return null;
        }

        /// <summary>
        /// Uses the machine's own zone. Utc values are shifted and Unspecified values are only
        /// relabeled as Local, so their clock value stays the same.
        /// </summary>
        public static DateTime? ConvertLocalTime(DateTime a_dateTime, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                var dateKind = a_dateTime.Kind;
                if (DateTimeKind.Utc == dateKind)
                {
                    return a_dateTime.ToLocalTime();
                }
                else if (DateTimeKind.Local == dateKind)
                {
                    return a_dateTime;
                }
                else
                {
                    return DateTime.SpecifyKind(a_dateTime, DateTimeKind.Local);
                }

            }
            catch (Exception e)
            {
                logger.WARNING(e);
            }

            return null;
        }

        public static DateTime? ConvertLocalTime(DateTime a_dateTime, String tzName)
        {
            return ConvertLocalTime(a_dateTime, tzName, null);
        }

        public static DateTime? ConvertLocalTime(DateTime a_dateTime, TimeZoneInfo tzInfo)
        {
            return ConvertLocalTime(a_dateTime, tzInfo, null);
        }

        /// <summary>
        /// Returns null for a null or empty name without logging anything. An unknown name throws
        /// inside the try, is logged as a warning and also yields null.
        /// </summary>
        public static TimeZoneInfo GetTimeZoneInfo(String tzName, IATLog a_logger)
        {
            if (String.IsNullOrEmpty(tzName))
                return null;

            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                TimeZoneInfo tzInfo = TimeZoneInfo.FindSystemTimeZoneById(tzName);
                if (tzInfo == null)
                    return null;

                return tzInfo;
            }
            catch (Exception e)
            {
                logger.WARNING(e);
            }

            return null;
        }
    }
}
