/*
 * Turns a timezone id into a TimeZoneInfo. A few special ids are answered directly, and every
 * other id goes through a normalization table before the system lookup.
 */
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.UserPresence.CalendarDatabase
{
    internal static class TimezoneResolver
    {
        private const string TimezoneIdGmtStandard = "GMT Standard Time";
        private const string TimezoneIdRomanceStandard = "Romance Standard Time";
        private const string TimezoneIdWEuropeStandard = "W. Europe Standard Time";

        private static readonly IDictionary<string, string> _normalizedTimezoneIds;

        static TimezoneResolver()
        {
            var normalizedTimezoneIds = new Dictionary<string, string>();
            // The static table holds whatever Initialize leaves in the passed dictionary; its
            // result flag is not checked, and ids without an entry pass through unchanged.
            TimeZoneInitializer.Initialize(normalizedTimezoneIds);
            _normalizedTimezoneIds = normalizedTimezoneIds;
        }

        public static TimeZoneInfo GetTimeZone(string a_timezoneId)
        {
            if (!TryGetWellKnownTimezone(a_timezoneId, out var timeZoneInfo))
            {
                // FindSystemTimeZoneById throws for an unknown id, and that exception reaches the
                // caller.
                return TimeZoneInfo.FindSystemTimeZoneById(
                    NormalizeTimezoneId(a_timezoneId));
            }

            return timeZoneInfo;
        }

        private static bool TryGetWellKnownTimezone(string a_timezoneId, out TimeZoneInfo a_timeZoneInfo)
        {
            switch (a_timezoneId)
            {
                case "Customized Time Zone":
                    // A customized zone is read as the machine's local zone.
                    a_timeZoneInfo = TimeZoneInfo.Local;
                    return true;
                case null:
                case "":
                    // A missing or empty id is treated as UTC, which also keeps null away from the
                    // dictionary lookup, where TryGetValue would throw.
                    a_timeZoneInfo = TimeZoneInfo.Utc;
                    return true;
                default:
                    a_timeZoneInfo = null;
                    return false;
            }
        }

        private static string NormalizeTimezoneId(string a_timezoneId)
        {
            return _normalizedTimezoneIds.TryGetValue(a_timezoneId, out var normalizedTimezoneId) ? normalizedTimezoneId : a_timezoneId;
        }
    }
}
