using CALBEREL.Atlas.Log;
using System;

namespace CALBEREL.XpSync.Logging
{
    /// <summary>
    /// Measures elapsed wall-clock time in UTC. StartUtc and StopUtc record two instants, and the
    /// getters format those instants or the span between them as log text. Call StartUtc before
    /// StopUtc: until each is called, its field holds DateTime's default minimum value, so a
    /// duration read earlier is measured from that default.
    /// </summary>
    public class XpSyncLogTimestamp
    {




        public XpSyncLogTimestamp()
        {
        }




        protected DateTime _start;
        protected DateTime _end;






        /// <summary>
        /// Starts stopper.
        /// </summary>
        public bool StartUtc()
        {
            try
            {
                _start = DateTime.UtcNow;
                return true;

            }
            catch
            {


            }
            return false;
        }

        /// <summary>
        /// Stops stopper.
        /// </summary>
        public bool StopUtc()
        {
            try
            {
                _end = DateTime.UtcNow;
                return true;

            }
            catch
            {

            }

            return false;
        }

        /// <summary>
        /// Time after start.
        /// </summary>
        public string GetStartUtcLog()
        {
            // Reports the recorded start instant, not the current time.
            return ToDisplayString(_start);
        }

        /// <summary>
        /// Time after stop.
        /// </summary>
        public string GetStopUtcLog()
        {
            return ToDisplayString(_end);
        }

        /// <summary>
        /// Time between stop and start.
        /// </summary>
        public string GetDurationLog()
        {
            try
            {
                var duration = _end - _start;

                //format 36.23:59:59.999
                string format = @"dd\.hh\:mm\:ss\.fff";
                // Example: a span of 1 day, 2 h, 3 min and 4.5 s formats as 01.02:03:04.500.
                return duration.ToString(format);

            }
            catch
            {

            }
            return "";

        }

        public TimeSpan GetDuration()
        {
            try
            {
                return _end - _start;
            }
            catch
            {
            }

            return TimeSpan.Zero;
        }



        public static string ToDisplayString(DateTime date)
        {

            try
            {
                // Milliseconds are not zero-padded, so 7 ms gives a .ms7 suffix and 70 ms gives
                // .ms70.
                return $"ts{date.ToString("yyyy-MM-dd-HH-mm-ss")}.ms{date.Millisecond}";
            }
            catch
            {
            }

            return "";

        }




    }
}
