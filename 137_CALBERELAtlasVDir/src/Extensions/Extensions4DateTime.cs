/*
 * Formats a time as the prefix, then hour, minute, second and millisecond joined by colons, with
 * no zero padding; 9:05:03.042 with prefix "A" gives "A - 9:5:3:42".
 */
using System;

namespace CALBEREL.Atlas.VDir.Extensions
{
    /// <summary>
    /// Datei Extensions4DateTime.cs
    /// Sammlung von Extension-Methods für den Typ DateTime
    /// </summary>
    public static class Extensions4DateTime
    {
        public static string ToDebugString(this DateTime a_time, string a_prefix)
        {
            return string.Format("{0} - {1}:{2}:{3}:{4}",
                                 a_prefix,
                                 a_time.Hour,
                                 a_time.Minute,
                                 a_time.Second,
                                 a_time.Millisecond);
        }
    }
}
