using CALBEREL.Atlas.Resource;
using CALBEREL.XPGraphAPILibrary;

// The resource table "CALBEREL.XPGraphAPILibrary": XPGraphAPILibrary.resx, embedded as CALBEREL.XPGraphAPILibrary.XPGraphAPILibrary.resources.
[assembly: ATResource(XPGraphAPILibraryDefines.ResourceIdentifier, XPGraphAPILibraryDefines.SatelliteAssemblyBaseName, XPGraphAPILibraryDefines.ResourceBaseName)]
