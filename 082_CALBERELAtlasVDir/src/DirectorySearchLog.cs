/*
 * Holds a single shared application-category log, named "VDirDirectorySearch", that the VDir
 * client uses to record swallowed errors.
 */
namespace CALBEREL.Atlas.VDir
{
    internal static class DirectorySearchLog
    {
        internal static readonly CALBEREL.Atlas.Log.IATLog Log = CALBEREL.Atlas.Log.ATLogFactory.GetOrCreateSharedLog(
            string.Empty,
            string.Empty,
            "VDirDirectorySearch",
            CALBEREL.Atlas.Log.ATLogLevelCategory.Application);
    }
}
