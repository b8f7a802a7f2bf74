/*
 * Converts compact date, time and duration strings into display text. Each method catches its own
 * exceptions, hands them to the caller's callback and returns empty text. Dates are read as
 * yyyyMMdd and times as HHmmss by fixed character positions, and parsed dates and times are
 * treated as UTC and shifted to the machine's local zone. Every method returns empty for null or
 * empty input without reporting anything.
 */
using System;
using System.Linq;
using System.Globalization;

namespace CALBEREL.ControlCTI.XPhone
{
    internal static class ProcessDateTime
    {
        /// <summary>
        /// Expects at least eight characters in yyyyMMdd form after trimming. For example,
        /// "20240315" is rebuilt as "15/03/2024" and parsed as day/month/year. Shorter input
        /// throws inside the try block and is reported. A failed TryParse returns empty without a
        /// report.
        /// </summary>
        public static string Format_LocalShortDate(string a_val,
            Action<Exception> out_Exception)
        {
            var ret = string.Empty;
            try {
                if (string.IsNullOrEmpty(a_val)) {
                    return string.Empty;
                }
                var fmtUTCval = a_val.Trim();
                var year = fmtUTCval.Substring(0, 4);
                var month = fmtUTCval.Substring(4, 2);
                var day = fmtUTCval.Substring(6, 2);

                if (DateTime.TryParseExact($"{day}/{month}/{year}", "d/M/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime utc2Local)) {
                    // The parsed value has Unspecified kind, which ToLocalTime treats as UTC. The
                    // result is midnight UTC moved into local time and printed in the current
                    // culture's short date pattern.
                    ret = utc2Local.ToLocalTime().ToShortDateString();
                }
            }
            catch(Exception ex) {
                out_Exception.Invoke(ex);
            }
            return ret;
        }

        /// <summary>
        /// Reads the first six characters as HHmmss, attaches today's local date, treats the result
        /// as UTC and returns it as local time. For example, "143000" on a machine at UTC+1 gives
        /// "15:30:00". Input shorter than six characters throws in Substring and is reported.
        /// </summary>
        public static string Format_LocalTime(string a_val, Action<Exception> out_Exception)
        {
            string ret = string.Empty;
            try {
                if (string.IsNullOrEmpty(a_val)) {
                    return string.Empty;
                }
                var hour = a_val.Substring(0, 2);
                var minute = a_val.Substring(2, 2);
                var seconds = a_val.Substring(4, 2);
                var utc2Local = DateTime.ParseExact($"{DateTime.Now.Day}/{DateTime.Now.Month}/{DateTime.Now.Year} {hour}:{minute}:{seconds}", "d/M/yyyy H:m:s", CultureInfo.InvariantCulture);
                ret = utc2Local.ToLocalTime().ToString("HH:mm:ss");
            }
            catch (Exception ex) {
                out_Exception.Invoke(ex);
            }
            return ret;
        }

        public static string DifferenceLocalToUTC(string a_utcDate, string a_utcTime,
            Action<Exception> out_Exception)
        {
            var ret = string.Empty;
            try {
                if (string.IsNullOrEmpty(a_utcTime)) {
                    return ret;
                }
                // The time is split before the date is checked, so a short time string is reported
                // even when the date is empty.
                var hour = a_utcTime.Substring(0, 2);
                var minute = a_utcTime.Substring(2, 2);
                var seconds = a_utcTime.Substring(4, 2);
                if (string.IsNullOrEmpty(a_utcDate)) {
                    return ret;
                }
                var fmtUTCval = a_utcDate.Trim();
                var year = fmtUTCval.Substring(0, 4);
                var month = fmtUTCval.Substring(4, 2);
                var day = fmtUTCval.Substring(6, 2);
                var utcDateTime = DateTime.ParseExact($"{day}/{month}/{year} {hour}:{minute}:{seconds}", "d/M/yyyy H:m:s", CultureInfo.InvariantCulture);
                var utc2Local = utcDateTime.ToLocalTime();
                // Subtracting DateTime values ignores their kind, so this is the local offset at
                // that instant, including daylight saving. At UTC+2 it is 02:00 and yields "(UTC
                // +02:00)". At UTC-5 it is -05:00, whose text holds a minus sign; the hh\:mm
                // format drops the sign, so the prefix is written explicitly.
                var dateTimeDifference = utc2Local - utcDateTime;
                if (dateTimeDifference.ToString().Contains("-")) {
                    ret = $"(UTC -{dateTimeDifference.ToString("hh\\:mm")})";
                }
                else {
                    ret = $"(UTC +{dateTimeDifference.ToString("hh\\:mm")})";
                }
            }
            catch (Exception ex) {
                out_Exception.Invoke(ex);
            }
            return ret;
        }

        /// <summary>
        /// Turns a whole number of minutes into hours and minutes, each padded to two digits. For
        /// example, "135" gives "02:15" and "6000" gives "100:00". Text that is not an integer
        /// returns empty without a report.
        /// </summary>
        public static string Format_Period(string a_val,
            Action<Exception> out_Exception)
        {
            var ret = string.Empty;
            try {
                if (string.IsNullOrEmpty(a_val)) {
                    return string.Empty;
                }
                var total_Minutes = 0;
                if (!int.TryParse(a_val, out total_Minutes)) {
                    return string.Empty;
                }
                ret = string.Format("{0:00}:{1:00}", total_Minutes / 60, total_Minutes % 60);
            }
            catch(Exception ex) {
                out_Exception.Invoke(ex);
            }
            return ret;
        }


    }
}
