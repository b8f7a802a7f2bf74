namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Provide common definitions for the module vdir to it's environment.
    /// 
    /// </summary>
    /// <remarks>
    /// Take care changing data. This module is used in the Client and Server process. There exists a third version in the
    /// XPOutlook/Definitions.h library for the Outlook.
    /// </remarks>
    public static class VDirModuleDefines
    {
        /// <summary>
        /// Setup leve first available in setup
        /// </summary>
        public const int SetupIdFirst = 3;

        /// <summary>
        /// current setup level 
        /// </summary>
        public const int SetupIdCurrent = 3;

        /// <summary>
        /// Primary unique identifier used to find versions related to the server instance
        /// </summary>
        public const string SystemResourceIdentifierSrv = "VDirSrv";

        /// <summary>
        /// Secondary identifier to find version of the components used in the server module
        /// </summary>
        public const string SystemSatelliteAssemblyBaseNameSrv = "VDirModuleCommon";

        /// <summary>
        /// Tertiary retry if mixin  "Sat + basename" does not fit. This is a solution current available in portal,setup and image. 
        /// </summary>
        public const string SystemResourceBaseNameSrv = "CALBEREL.Atlas.VDir.VDirModuleCommon";
    }
}
