using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.Adapter.MAPI;

// The resource table "VDirClientAdapterMAPIContactsEngine": VDirClientAdapterMAPIContactsEngine.resx, embedded as
// CALBEREL.Atlas.VDir.Adapter.MAPI.VDirClientAdapterMAPIContactsEngine.resources.
[assembly: ATResource(MAPIContactsEngineDefines.ResourceIdentifier, MAPIContactsEngineDefines.SatelliteAssemblyBaseName, MAPIContactsEngineDefines.ResourceBaseName)]

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MapiAdapters.Tests")]
