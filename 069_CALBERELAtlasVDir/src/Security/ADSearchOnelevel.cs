/*
 * Exposes domain enumeration, delegated to the subtree searcher, and the current domain's key,
 * taken from the inherited getCurrentDomain lookup and returned as null when that lookup finds
 * nothing.
 */
using System.Collections;
using System.DirectoryServices;
using CALBEREL.Atlas.Loader;
using CALBEREL.Atlas.Query;

namespace CALBEREL.Atlas.VDir.Security
{
    public class ADSearchOnelevel : ADSearchBase
    {
        public static ArrayList EnumerateDomains()
        {
            return ADSearchSubtree.EnumerateDomains();
        }

        public static string GetCurrentDomain()
        {
            VDAccessADPath path = getCurrentDomain();

            if (null == path)
            {
                return null;
            }

            return (path.Key);
        }
    }
}
