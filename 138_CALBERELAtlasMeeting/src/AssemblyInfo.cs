using CALBEREL.Atlas.Meeting;
using CALBEREL.Atlas.Resource;

// The resource table "MeetingCltExport": MeetingCltExport.resx, embedded as CALBEREL.Atlas.Meeting.MeetingCltExport.resources
// (read by ResX and by the generated MeetingCltExport class).
[assembly: ATResource(MeetingCltDefines.ResourceInfo.SystemResourceIdentifier, MeetingCltDefines.ResourceInfo.SystemSatelliteAssemblyBaseName, MeetingCltDefines.ResourceInfo.SystemResourceBaseName)]
