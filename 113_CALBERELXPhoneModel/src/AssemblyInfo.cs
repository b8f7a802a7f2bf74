using CALBEREL.Atlas.Resource;
using CALBEREL.XPhone.Model;

// Registers the resource table "XPhoneModel" that ResX reads (see XPhoneModelDefines).
[assembly: ATResource(XPhoneModelDefines.ResourceIdentifierClt, XPhoneModelDefines.SatelliteAssemblyBaseNameClt, XPhoneModelDefines.ResourceBaseNameClt)]
