namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
    /// <summary>
    /// WebClient EP dll defines.
    /// </summary>
    internal static class XPSEPDefines
    {
        #region Resource

        /// <summary>
        /// Resource identifier for XPS endpoint.
        /// </summary>
        public const string ResourceIdentifier = "VDirEndpointXPSCltExport";

        /// <summary>
        /// Basename of internal ATResource
        /// </summary>
        public const string SatelliteAssemblyBaseName = "VDirEndpointXPSCltExport";

        /// <summary>
        /// Base name for internal ATResource
        /// </summary>
        public const string ResourceBaseName = "CALBEREL.Atlas.VDir.Endpoint.XPS.VDirEndpointXPSCltExport";

        #endregion Resource
    }
}
