/*
 * Shared names for resource lookup and logging, plus two server marker strings.
 */
namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    public static class MAPICltExportDefines
    {
        public const string ResourceIdentifier = "VDirAdapterMAPICltExport";
        public const string SatelliteAssemblyBaseName = "VDirAdapterMAPICltExport";
        public const string ResourceBaseName = "CALBEREL.Atlas.VDir.Adapter.MAPI.VDirAdapterMAPICltExport";

        public const string LogCategory = "MAPI";

        /// <summary>
        /// Unlike the consts above, these two are mutable static fields that any code can change at
        /// run time.
        /// </summary>
        public static string Server2013Id = "*";
        public static string Server2016Id = "#";

    }
}
