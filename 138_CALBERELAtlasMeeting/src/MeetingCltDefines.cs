/*
 * Holds constant names for the Meeting client's resources; the identifier matches the literal that
 * ResX passes to every resource lookup.
 */
namespace CALBEREL.Atlas.Meeting
{
    public class MeetingCltDefines
    {
        public static class ResourceInfo
        {
            public const string SystemResourceIdentifier = "MeetingCltExport";

            public const string SystemSatelliteAssemblyBaseName = "MeetingCltExport";

            public const string SystemResourceBaseName = "CALBEREL.Atlas.Meeting.MeetingCltExport";
        }
    }
}
