/*
 * Holds the module's string constants in nested static classes. The resource identifier and the
 * logging module both reuse ModuleId, so changing it renames them together, and each log category
 * appends a suffix to it, e.g. "RdpProxy.General". Log.Common passes LogModule and
 * LogCategoryCommon to the shared log factory.
 */
using System;

namespace CALBEREL.Atlas.RdpProxy
{
    public class RdpProxyCltDefines
    {
        public static class ModuleInfo
        {
            public const string ModuleId = "RdpProxy";
        }

        public static class ResourceInfo
        {
            public const string SystemResourceIdentifier = RdpProxyCltDefines.ModuleInfo.ModuleId;
            public const string SystemSatelliteAssemblyBaseName = "RdpProxyCltExport";
            /// <summary>
            /// Built from constants, so this evaluates to
            /// "CALBEREL.Atlas.RdpProxy.RdpProxyCltExport" at compile time.
            /// </summary>
            public const string SystemResourceBaseName = "CALBEREL.Atlas.RdpProxy" + "." + RdpProxyCltDefines.ResourceInfo.SystemSatelliteAssemblyBaseName;
        }

        public static class Logging
        {
            public const string LogModule = RdpProxyCltDefines.ModuleInfo.ModuleId;
            /// <summary>
            /// Log.Common passes this value twice to the shared log factory.
            /// </summary>
            public const string LogCategoryCommon = LogModule + ".General";
            public const string LogCategoryFreeRDP = LogModule + ".FreeRdp";
        }

        public static class DataTransferTypes
        {
			public const String ScreenSnapshotStream = "RdpProxy.ScreenSnapshot";
        }
    }
}
