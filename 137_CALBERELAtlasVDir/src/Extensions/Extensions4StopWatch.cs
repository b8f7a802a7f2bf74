using System.Diagnostics;

namespace CALBEREL.Atlas.VDir.Extensions
{
    /// <summary>
    /// Datei: Extensions4StopWatch.cs
    /// Beschreibung: Sammlung von Extension-Methods für StopWatch.
    /// </summary>
    public static class Extensions4StopWatch
    {
        /// <summary>
        /// Hole die vergangene Zeit.
        /// </summary>
        /// <returns>String</returns>
        public static string GetElapsedTime(this Stopwatch watch)
        {
            // Hole somit die Summe aller vergangenen Zeiten die bisher in der Instanz von Stopwatch gelaufen sind.
            var _elapsed = watch.Elapsed;
            // Only the minute component is shown, so a 75-minute run prints "15 Min"; hours and
            // days are dropped.
            return string.Format("{0:00} Min: {1:00} Sec: {2:00} Msec", _elapsed.Minutes, _elapsed.Seconds, _elapsed.Milliseconds);
        }
    }
}
