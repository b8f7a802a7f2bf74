using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.UserPresence;

// The resource table "UserPresence": UserPresenceCltExport.resx, embedded as CALBEREL.Atlas.UserPresence.UserPresenceCltExport.resources.
[assembly: ATResource(AUPCltDefines.SystemResourceIdentifierAUP, AUPCltDefines.SystemSatelliteAssemblyBaseNameAUP, AUPCltDefines.SystemRecourceBaseNameAUP)]
