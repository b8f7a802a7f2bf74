using CALBEREL.Atlas.CallCenter;
using CALBEREL.Atlas.Resource;

// The resource table "CallCenterCltExport": CallCenterCltExport.resx, embedded as CALBEREL.Atlas.CallCenter.CallCenterCltExport.resources.
[assembly: ATResource(CallCenterCltDefines.ResourceInfo.SystemResourceIdentifierCallCenter, CallCenterCltDefines.ResourceInfo.SystemSatelliteAssemblyBaseNameCallCenter, CallCenterCltDefines.ResourceInfo.SystemResourceBaseNameCallCenter)]
