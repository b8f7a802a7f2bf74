using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Resource;

// The resource table "InstantMessaging": IMCltExport.resx, embedded as CALBEREL.Atlas.IM.IMCltExport.resources.
[assembly: ATResource(IMCltDefines.ResourceInfo.SystemResourceIdentifier, IMCltDefines.ResourceInfo.SystemSatelliteAssemblyBaseName, IMCltDefines.ResourceInfo.SystemResourceBaseName)]
