using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Resource;

// The resource table "ClientConfigCltExport": ClientConfigCltExport.resx, embedded as CALBEREL.Atlas.ClientConfig.ClientConfigCltExport.resources.
[assembly: ATResource(ATCCCltDefines.SystemResourceIdentifier, ATCCCltDefines.SystemSatelliteAssemblyBaseName, ATCCCltDefines.SystemResourceBaseName)]
