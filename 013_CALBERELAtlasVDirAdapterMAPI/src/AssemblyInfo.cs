using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.Adapter.MAPI;

// The resource table "VDirAdapterMAPICltExport": VDirAdapterMAPICltExport.resx, embedded as CALBEREL.Atlas.VDir.Adapter.MAPI.VDirAdapterMAPICltExport.resources.
[assembly: ATResource(MAPICltExportDefines.ResourceIdentifier, MAPICltExportDefines.SatelliteAssemblyBaseName, MAPICltExportDefines.ResourceBaseName)]
