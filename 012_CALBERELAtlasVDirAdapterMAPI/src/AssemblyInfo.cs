using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.Adapter.MAPI;

// The resource table "VDirClientAdapterMAPIEngine": VDirClientAdapterMAPIEngine.resx, embedded as CALBEREL.Atlas.VDir.Adapter.MAPI.VDirClientAdapterMAPIEngine.resources.
[assembly: ATResource(MAPIEngineDefines.ResourceIdentifier, MAPIEngineDefines.SatelliteAssemblyBaseName, MAPIEngineDefines.ResourceBaseName)]
