/*
 * Provides one static log field, set once when this class is first used.
 */
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.VDir.DirectorySearch
{
    internal static class DirectorySearchLog
    {
        internal static readonly IATLog CltLog = ATLogFactory.GetOrCreateSharedLog("", "", "VDirDirectorySearch");
    }
}
