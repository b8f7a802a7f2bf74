/*
 * Holds string constants for this component's resource identifier, satellite assembly base name,
 * and the resource base name built from it.
 */
namespace CALBEREL.XPhone.DesktopSharing
{
    public class XPhoneDesktopSharingDefines
    {
        public const string ResourceIdentifierClt = "XPhoneDesktopSharing";
        public const string SatelliteAssemblyBaseNameClt = "CALBEREL.XPhone.DesktopSharing";
        public const string ResourceBaseNameClt = SatelliteAssemblyBaseNameClt + ".XPhoneDesktopSharing";
    }
}
