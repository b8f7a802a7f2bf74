using System;
using System.Collections.Generic;
using System.Linq;
using TimeZoneConverter;

namespace CALBEREL.Atlas.TimeZones
{
    /// <summary>
    /// Base of the time zone initializers: maps the time zone ids that this system does not know
    /// (IANA ids on Windows, Windows ids elsewhere) to the id of the same zone that it knows.
    /// </summary>
    public abstract class TimeZoneInitializerBase
    {
        protected TimeZoneInitializerBase()
        { }

        /// <summary>
        /// Adds an entry "foreign id -> system id" to a_timeZones for each zone that can be mapped.
        /// Ids that cannot be mapped are left out.
        /// </summary>
        protected static void InitializeTimeZonesSafe(IDictionary<string, string> a_timeZones)
        {
            HashSet<string> systemIds = new HashSet<string>(TimeZoneInfo.GetSystemTimeZones().Select(tz => tz.Id), StringComparer.OrdinalIgnoreCase);

            foreach (string iana in TZConvert.KnownIanaTimeZoneNames)
            {
                if (!systemIds.Contains(iana) && TZConvert.TryIanaToWindows(iana, out string windowsId) && systemIds.Contains(windowsId))
                    a_timeZones[iana] = windowsId;
            }
            foreach (string windowsId in TZConvert.KnownWindowsTimeZoneIds)
            {
                if (!systemIds.Contains(windowsId) && TZConvert.TryWindowsToIana(windowsId, out string iana) && systemIds.Contains(iana))
                    a_timeZones[windowsId] = iana;
            }
        }
    }
}
