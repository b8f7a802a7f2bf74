/*
 * Measures the time between a StartUtc call and a StopUtc call, and formats both moments and the
 * difference as log text. Both fields start as DateTime.MinValue, so a duration read before both
 * calls is measured against that value. Exceptions are caught and replaced by false, an empty
 * string or TimeSpan.Zero.
 */
using System;

namespace CALBEREL.Office365.CalendarSync.Logging
{
    /// <summary>
    /// A speedtest class which implements start/stop functionality and some helper methods to display the results.
    /// </summary>
    public class O365LogTimestamp
    {
        protected DateTime _start;
        protected DateTime _end;

        public O365LogTimestamp()
        { }

        public bool StartUtc()
        {
            try
            {
                _start = DateTime.UtcNow;
                return true;
            }
            catch { };
            return false;
        }

        public bool StopUtc()
        {
            try
            {
                _end = DateTime.UtcNow;
                return true;
            }
            catch { };
            return false;
        }

        public string GetStartUtcLog()
        {
            return ToDisplayString(_start);
        }

        public string GetStopUtcLog()
        {
            return ToDisplayString(_end);
        }

        public string GetDurationLog()
        {
            try
            {
                var sp = _end - _start;
                // The format is days.hours:minutes:seconds.milliseconds; for example, 90.5 seconds
                // gives "00.00:01:30.500".
                return sp.ToString("dd\\.hh\\:mm\\:ss\\.fff");
            }
            catch { };
            return "";
        }

        public TimeSpan GetDuration()
        {
            try
            {
                return _end - _start;
            }
            catch { };
            return TimeSpan.Zero;
        }

        public static string ToDisplayString(DateTime date)
        {
            try
            {
                // Milliseconds are not padded, so 7 ms ends the text with "ms7", while 70 ms ends
                // it with "ms70".
                return string.Format("ts{0}.ms{1}", date.ToString("yyyy-MM-dd-HH-mm-ss"), date.Millisecond);
            }
            catch { };
            return "";
        }
    }
}
