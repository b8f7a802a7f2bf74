using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.Resource;

// The resource table "ConferenceCltExport": ConferenceCltExport.resx, embedded as CALBEREL.Atlas.Conference.ConferenceCltExport.resources
// (read by ResX and by the generated ConferenceCltExport class).
[assembly: ATResource(ConferenceCltDefines.ResourceInfo.SystemResourceIdentifierConference, ConferenceCltDefines.ResourceInfo.SystemSatelliteAssemblyBaseNameConference, ConferenceCltDefines.ResourceInfo.SystemResourceBaseNameConference)]
