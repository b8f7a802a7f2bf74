using CALBEREL.Atlas.RdpProxy;
using CALBEREL.Atlas.Resource;

// The resource table "RdpProxy": RdpProxyCltExport.resx, embedded as CALBEREL.Atlas.RdpProxy.RdpProxyCltExport.resources.
[assembly: ATResource(RdpProxyCltDefines.ResourceInfo.SystemResourceIdentifier, RdpProxyCltDefines.ResourceInfo.SystemSatelliteAssemblyBaseName, RdpProxyCltDefines.ResourceInfo.SystemResourceBaseName)]
