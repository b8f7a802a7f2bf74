/*
 * Formats a TimeSpan as h:m:s.ms without padding; whole days are dropped.
 */
using System;

namespace CALBEREL.Atlas.ExtensionMethods
{
    public static class ExtensionsTimespan
    {
        public static string GetAsLogTime(this TimeSpan a_span)
        {
            return $"{a_span.Hours}:{a_span.Minutes}:{a_span.Seconds}.{a_span.Milliseconds}";
        }
    }
}
