[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("M365Sync.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("DynamicProxyGenAssembly2")]

// The resource table "XP4TeamsModel": xp4teamsmodel.resx, embedded as CALBEREL.Atlas.MsTeams.Properties.xp4teamsmodel.resources.
[assembly: CALBEREL.Atlas.Resource.ATResource(CALBEREL.Atlas.MsTeams.XP4TeamsModelDefines.ResourceInfo.SystemResourceIdentifier, CALBEREL.Atlas.MsTeams.XP4TeamsModelDefines.ResourceInfo.SystemSatelliteAssemblyBaseName, CALBEREL.Atlas.MsTeams.XP4TeamsModelDefines.ResourceInfo.SystemResourceBaseName)]
