using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.UserService;

// The resource table "UserServiceModule": UserServiceCltExport.resx, embedded as CALBEREL.Atlas.UserService.UserServiceCltExport.resources.
[assembly: ATResource(USMCltDefines.ResourceInfo.ResourceIdentifier, USMCltDefines.ResourceInfo.SatelliteAssemblyBaseName, USMCltDefines.ResourceInfo.ResourceBaseName)]
