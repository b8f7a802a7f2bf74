using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.Adapter.MAPI;

// The resource table "VDirClientAdapterMAPICommon": VDirClientAdapterMAPICommon.resx, embedded as
// CALBEREL.Atlas.VDir.Adapter.MAPI.VDirClientAdapterMAPICommon.resources.
[assembly: ATResource(CLTMAPICommonDefines.ResourceIdentifier, CLTMAPICommonDefines.SatelliteAssemblyBaseName, CLTMAPICommonDefines.ResourceBaseName)]
