namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// Contains all engine definitions used by both the engine and admin GUI.
	/// </summary>
    public static class VDirEngineCommonDefines
    {
        /// <summary>
        /// The identifier of the server's resource dll. See <see cref="ResourceBaseNameSrv"/> as well.
        /// </summary>
        public const string ResourceIdentifierSrv = "VDirEngineCommon";

        /// <summary>
        /// The identifier (language, resource type, version) of server's satellite resource assembly.
        /// </summary>
        public const string SatelliteAssemblyBaseNameSrv = "VDirEngineCommon";

        /// <summary>
        /// The name of the server's resource dll.
        /// </summary>
        public const string ResourceBaseNameSrv = "CALBEREL.Atlas.VDir." + ResourceIdentifierSrv;
    }
}
