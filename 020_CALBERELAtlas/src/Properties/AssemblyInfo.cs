using CALBEREL.Atlas.Resource;

// The client resource table "AtlasClt": AtlasClt.resx, embedded as CALBEREL.Atlas.AtlasClt.resources in this
// assembly, whose satellite assemblies are named after it.
[assembly: ATResource(ATResourceServices.SystemResourceIdentifierClt, ATResourceServices.SystemSatelliteAssemblyBaseNameClt, ATResourceServices.SystemRecourceBaseNameClt)]
