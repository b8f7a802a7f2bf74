namespace CALBEREL.Office365.CalendarSync
{
    /// <summary>
    /// Package defines for custom resource file and tracing.
    /// </summary>
    public class XPOffice365CalendarSyncDefines
    {
        /// <summary>
        /// Must equal the identifier used in every ResX lookup.
        /// </summary>
        public const string ResourceIdentifier = "XPOffice365CalendarSync";
        public const string SatelliteAssemblyBaseName = "XPOffice365CalendarSync";
        public const string ResourceBaseName = "CALBEREL.XPOffice365CalendarSync";
    }
}
