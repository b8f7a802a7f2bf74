using System;
using System.Collections.Generic;
using CALBEREL.Atlas.TimeZones;

namespace CALBEREL.Atlas.UserPresence.CalendarDatabase
{
    internal class TimeZoneInitializer : TimeZoneInitializerBase
    {
        /// <summary>
        /// Protected constructor: only the static Initialize is meant to be used directly.
        /// </summary>
        protected TimeZoneInitializer() :
            base()
        { }

        /// <summary>
        /// Initializes the time zone support.
        /// Returns false if the passed dictionary is null or the initialization failed.
        /// </summary>
        /// <param name="ianaTimeZones">Custom Dictionary of IANA time zones to
        /// time zones.</param>
        public static bool Initialize(Dictionary<string, string> ianaTimeZones)
        {
            // A null dictionary is reported as failure without touching the base initializer.
            if (ianaTimeZones == null)
            {
                return false;
            }

            try
            {
                InitializeTimeZonesSafe(ianaTimeZones);

                return true;
            }
            catch (Exception)
            { }

            return false;
        }
    }
}
