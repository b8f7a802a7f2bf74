using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Telephony;

// The resource tables "TelephonyCltExport" (ResX) and "TelephonyCltExportServer" (ResXServer): TelephonyCltExport.resx and
// TelephonyCltExportServer.resx, embedded as CALBEREL.Atlas.Telephony.TelephonyCltExport(Server).resources in this assembly.
[assembly: ATResource(ATTCltDefines.SystemResourceIdentifier, ATTCltDefines.SystemSatelliteAssemblyBaseName, ATTCltDefines.SystemResourceBaseName)]
[assembly: ATResource(ATTCltDefines.SystemResourceIdentifierServer, ATTCltDefines.SystemSatelliteAssemblyBaseName, ATTCltDefines.SystemResourceBaseNameServer)]

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Telephony.Tests")]
