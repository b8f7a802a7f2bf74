using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Resource;

// The resource table "ConfigCltExport": ConfigCltExport.resx, embedded as CALBEREL.Atlas.Config.ConfigCltExport.resources.
[assembly: ATResource(CFGDefines.SystemResourceIdentifier, CFGDefines.SystemSatelliteAssemblyBaseName, CFGDefines.SystemResourceBaseName)]
