/*
 * Formats a DateTime's time of day as hour:minute:second:millisecond, without zero padding, for
 * debug output.
 */
using System;

namespace CALBEREL.Atlas.ExtensionMethods
{
    public static class ExtensionDateTime
    {
        public static string ToDebugString(this DateTime a_time)
        {
            return $"{a_time.Hour}:{a_time.Minute}:{a_time.Second}:{a_time.Millisecond}";
        }

    }
}
