using System;
using System.Globalization;

namespace AddInOutlookApp.UM.Extensions
{
    internal static class Extensions4DateTime
    {
        public static void GetUTCValues(this DateTime a_time, Action<String, String> out_date_time)
        {
            DateTime dt = a_time.ToUniversalTime();
            // Both parts are in UTC, for example a UTC time of 3 Feb 2024 14:05:09 gives
            // "20240203" and "140509".
            out_date_time($"{dt:yyyyMMdd}", $"{dt:HHmmss}");
        }

        public static string GetUTCFormated(this DateTime a_time)
        {
            DateTime dt = a_time.ToUniversalTime();
            // Day and hour are written without padding, for example 3 Feb 2024 14:05 UTC gives
            // "0232024 14:05".
            return $"{dt:MMdyyyy H:mm}";
        }

        public static bool Try_ParseFromUTCFormated(this DateTime a_time, String a_utcFormatted, Action<DateTime> out_parsed, Action<String> out_errMsg)
        {
            bool retVal = false;

            if (String.IsNullOrEmpty(a_utcFormatted))
            {
                out_errMsg("a_utcFormatted is null or empty");
                return false;
            }

            try
            {
                // Expects a date part and a time part split by a space; dots are removed from the
                // date part first.
                string[] split = a_utcFormatted!.Replace(".", "").Split(' ');
                // The first two characters are used as the month.
                string utcFormatted_02 = a_utcFormatted.Substring(0, 2);

                Func<string, bool> is_length_8 = x => x.Length == 8 ? true : false;
                // An 8-character date part is read as MMddyyyy with the year at index 4; any other
                // length as MMdyyyy with the year at index 3.
                int startIndex = is_length_8(split[0]) ? 2 + 2 : 2 + 1;

                //4 digit year
                string utcYear = split[0].Substring(startIndex, 4);
                string utcMonth = String.Empty;

                string remainder = split[0].Substring(0, split[0].Length - 4);
                if (is_length_8(split[0]))
                    utcMonth = remainder.Substring(2, 2);
                else
                    utcMonth = remainder.Substring(2, 1);

                // Hours are everything before the colon and minutes are the last two characters,
                // so "9:05" gives "9" and "05".
                string utcHH = split[1].Substring(0, split[1].IndexOf(":"));
                string utcMM = split[1].Substring(split[1].Length - 2, 2);

                DateTime stagedTime = DateTime.Now;
                // The rebuilt "M/d/yyyy H:mm" string goes through DateTime.TryParseExact with the
                // invariant culture, and the result is not marked as UTC.
                retVal = DateTime.TryParseExact(
                    utcFormatted_02 + "/" + utcMonth + "/" + utcYear + " " + utcHH + ":" + utcMM,
                    "M/d/yyyy H:mm",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out stagedTime
                );

                if (retVal == false)
                {
                    out_errMsg("Parse '" + a_utcFormatted + "' failed");
                }
                else
                {
                    out_parsed(stagedTime);
                }
            }
            catch (Exception ex)
            {
                // A short or badly formed input throws while it is cut up; that is reported
                // through out_errMsg and false is returned.
                out_errMsg($"Exception: {ex}");
            }

            return retVal;
        }
    }
}
