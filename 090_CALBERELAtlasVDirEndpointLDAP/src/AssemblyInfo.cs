using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.Endpoint.LDAP;

// The resource table "VDirEndpointLDAPCltExport": VDirEndpointLDAPCltExport.resx, embedded as CALBEREL.Atlas.VDir.Endpoint.LDAP.VDirEndpointLDAPCltExport.resources.
[assembly: ATResource(LDAPCltExportDefines.ResourceIdentifier, LDAPCltExportDefines.SatelliteAssemblyBaseName, LDAPCltExportDefines.ResourceBaseName)]
