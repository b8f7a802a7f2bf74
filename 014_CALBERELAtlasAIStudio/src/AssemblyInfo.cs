using CALBEREL.Atlas.AIStudio;
using CALBEREL.Atlas.Resource;

// The resource table "AIStudioCltExport": AIStudioCltExport.resx, embedded as CALBEREL.Atlas.AIStudio.AIStudioCltExport.resources.
[assembly: ATResource(AIStudioCltDefines.ResourceInfo.SystemResourceIdentifier, AIStudioCltDefines.ResourceInfo.SystemSatelliteAssemblyBaseName, AIStudioCltDefines.ResourceInfo.SystemResourceBaseName)]
