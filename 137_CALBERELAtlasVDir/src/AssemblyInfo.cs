using CALBEREL.Atlas.Resource;

// The resource table "VDirClt" that VDirCltResX reads: VDirClt.resx, embedded as CALBEREL.Atlas.VDir.VDirClt.resources in this assembly.
[assembly: ATResource("VDirClt", "VDirClt", "CALBEREL.Atlas.VDir.VDirClt")]
