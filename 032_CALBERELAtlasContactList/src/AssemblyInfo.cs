using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Resource;

// The resource table "ContactListCltExport": ContactListCltExport.resx, embedded as CALBEREL.Atlas.ContactList.ContactListCltExport.resources.
[assembly: ATResource(ATCLCltDefines.SystemResourceIdentifier, ATCLCltDefines.SystemSatelliteAssemblyBaseName, ATCLCltDefines.SystemResourceBaseName)]
