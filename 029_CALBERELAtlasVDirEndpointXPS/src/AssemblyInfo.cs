using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.Endpoint.XPS;

// The resource table "VDirEndpointXPSCltExport": VDirEndpointXPSCltExport.resx, embedded as CALBEREL.Atlas.VDir.Endpoint.XPS.VDirEndpointXPSCltExport.resources.
[assembly: ATResource(XPSEPDefines.ResourceIdentifier, XPSEPDefines.SatelliteAssemblyBaseName, XPSEPDefines.ResourceBaseName)]
