using CALBEREL.Atlas.Resource;

// The client resource table "AtlasClt": AtlasClt.resx, embedded as CALBEREL.Atlas.AtlasClt.resources in this
// assembly, whose satellite assemblies are named after it.
[assembly: ATResource(ATResourceServices.SystemResourceIdentifierClt, ATResourceServices.SystemSatelliteAssemblyBaseNameClt, ATResourceServices.SystemRecourceBaseNameClt)]

// The UCSingleSignOn tray program (055) holds the single sign-on service side and shares the connector's
// configuration manager and single sign-on types with the clients.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("UcSingleSignOn")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Core.Tests")]
