using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.ClientConfig
{
    public static class ATCCCltDefines
    {
        /// <summary>
		///		Old satellite assembly name for instance loading.
		/// </summary>
        public const string SystemSatelliteAssemblyBaseName = "ClientConfigCltExport";

        /// <summary>
        /// Modern instance and resource loading. Without extension (.dll).
        /// </summary>
        public const string SystemResourceIdentifier = "ClientConfigCltExport";

        /// <summary>
        /// This is the full base name of the resource, formed from the namespace plus the resource
        /// identifier.
        /// </summary>
        public const string SystemResourceBaseName = "CALBEREL.Atlas.ClientConfig.ClientConfigCltExport";

        public const string LogModule = ModuleInfo.ModuleId;

        public static class LogCategory
        {
            /// <summary>
            /// This gives "ClientConfig.LogCategory.Client", since the module id is used as the
            /// prefix.
            /// </summary>
            public const string Client = LogModule + ".LogCategory.Client";
        }

        public static class ModuleInfo
        {
            public const string ModuleId = "ClientConfig";
        }
    }
}
