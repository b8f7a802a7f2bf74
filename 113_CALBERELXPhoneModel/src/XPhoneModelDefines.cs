namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// XPhoneModelDefines
    /// </summary>
    public class XPhoneModelDefines
    {
        /// <summary>
        /// ResourceIdentifierClt
        /// </summary>
        public const string ResourceIdentifierClt = "XPhoneModel";

        /// <summary>
        /// Name of satellite assembly for embedded resources.
        /// </summary>
        public const string SatelliteAssemblyBaseNameClt = "CALBEREL.XPhone.Model";

        /// <summary>
        /// ResourceBaseName in our satellite assembly - the name of this assembly and BaseName of the ResX files.
        /// </summary>
        public const string ResourceBaseNameClt = SatelliteAssemblyBaseNameClt + ".XPhoneModel";
    }
}
