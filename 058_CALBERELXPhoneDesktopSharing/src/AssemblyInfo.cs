using CALBEREL.Atlas.Resource;
using CALBEREL.XPhone.DesktopSharing;

// The resource table "XPhoneDesktopSharing": XPhoneDesktopSharing.resx, embedded as CALBEREL.XPhone.DesktopSharing.XPhoneDesktopSharing.resources.
[assembly: ATResource(XPhoneDesktopSharingDefines.ResourceIdentifierClt, XPhoneDesktopSharingDefines.SatelliteAssemblyBaseNameClt, XPhoneDesktopSharingDefines.ResourceBaseNameClt)]
