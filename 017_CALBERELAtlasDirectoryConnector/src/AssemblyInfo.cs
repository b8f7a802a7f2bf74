using System.Reflection;

// Allgemeine Informationen über eine Assembly werden über die folgenden
// Attribute gesteuert. Ändern Sie diese Attributwerte, um die Informationen zu ändern,
// die einer Assembly zugeordnet sind.

// Überprüfen Sie die Werte der Assemblyattribute.

[assembly: AssemblyTitle("DirectoryConnectorCltExport")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyProduct("")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: System.Runtime.InteropServices.ComVisible(false)]

// The resource table "DirectoryConnectorCltExport": DCCltExport.resx, embedded as CALBEREL.Atlas.DirectoryConnector.DCCltExport.resources.
[assembly: CALBEREL.Atlas.Resource.ATResource(CALBEREL.Atlas.DirectoryConnector.DCCltDefines.SystemResourceIdentifierDC, CALBEREL.Atlas.DirectoryConnector.DCCltDefines.SystemSatelliteAssemblyBaseNameDC, CALBEREL.Atlas.DirectoryConnector.DCCltDefines.SystemRecourceBaseNameDC)]
