/*
 * Holds two shared logs, Common and Connection, each taken from ATLogFactory under the Atlas name
 * with its own category strings when the class initializes.
 */
using System.Web;

using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas
{
    public sealed class AtlasCltLog
    {
        public static readonly IATLog Common = ATLogFactory.GetOrCreateSharedLog("Atlas", "Atlas.LogCategory.Common", "Atlas.LogCategory.Common", ATLogLevelCategory.Common);
        public static readonly IATLog Connection = ATLogFactory.GetOrCreateSharedLog("Atlas", "Atlas.LogCategory.Connection", "Atlas.LogCategory.Connection", ATLogLevelCategory.Common);
    }    
}
