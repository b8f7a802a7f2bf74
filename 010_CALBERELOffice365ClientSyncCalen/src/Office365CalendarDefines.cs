/*
 * Holds the constant names that identify this calendar sync's resources and locate its satellite
 * assembly.
 */
using System;

namespace CALBEREL.Office365.ClientSync.Calendar
{
    public class Office365CalendarDefines
    {
        public const String ResourceIdentifier          = "XpClientSyncOffice365Calendar";
        public const String SatelliteAssemblyBaseName   = "XpClientSyncOffice365Calendar";
        public const String ResourceBaseName            = "CALBEREL.ClientSync.Office365Calendar";
    }
}
