using CALBEREL.Atlas.Resource;

// The resource table "AtlasLoader": AtlasLoader.resx, embedded as CALBEREL.Atlas.Loader.AtlasLoader.resources in this assembly.
[assembly: ATResource("AtlasLoader", "CALBEREL.Atlas.Loader", "CALBEREL.Atlas.Loader.AtlasLoader")]
