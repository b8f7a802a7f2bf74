/*
 * Holds the resource names under which XP4TeamsModel's localized strings and satellite assembly
 * are found.
 */
namespace CALBEREL.Atlas.MsTeams
{
    public class XP4TeamsModelDefines
    {
        public static class ResourceInfo
        {
            public const string SystemResourceIdentifier = "XP4TeamsModel";
            public const string SystemSatelliteAssemblyBaseName = "xp4teams.model";
            public const string SystemResourceBaseName = "CALBEREL.Atlas.MsTeams.Properties.xp4teamsmodel";
        }
    }
}
