using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir;

// The resource table "VDirSrv": VDirModuleCommon.resx, embedded as CALBEREL.Atlas.VDir.VDirModuleCommon.resources.
[assembly: ATResource(VDirModuleDefines.SystemResourceIdentifierSrv, VDirModuleDefines.SystemSatelliteAssemblyBaseNameSrv, VDirModuleDefines.SystemResourceBaseNameSrv)]
