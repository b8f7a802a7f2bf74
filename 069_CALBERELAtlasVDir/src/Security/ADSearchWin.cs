/*
 * Resolves an account name to a directory principal and turns it into an access path: users get
 * ACE type ADUSER with both the user and group view flags, and groups get ADGROUP with only the
 * group flag. Only principals backed by a DirectoryEntry are filled, through ADSearchBase.fill,
 * and null is returned when resolution, the backing type check or the fill fails.
 */
using CALBEREL.Atlas.VDir.Extensions;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;

namespace CALBEREL.Atlas.VDir.Security
{
    public class ADSearchWin
    {
        public static VDAccessADPath Lookup(string a_account)
        {
            var principal = a_account.LookupPrincipal();
            // Disposal runs in reverse order, so the principal is disposed before its context;
            // using accepts a null principal.
            using (principal?.Context)
            using (principal)
            {
                if (principal == null)
                {
                    return null;
                }

                VDAccessADPath rslt = new VDAccessADPath();

                if (principal.StructuralObjectClass == "user")
                {
                    rslt.ObjectType = (int)(VDSecurityView.ViewType.USERS | VDSecurityView.ViewType.GROUPS);
                    rslt.ACEType = VDACEType.ADUSER;
                }

                if (principal.StructuralObjectClass == "group")
                {
                    rslt.ObjectType = (int)VDSecurityView.ViewType.GROUPS;
                    rslt.ACEType = VDACEType.ADGROUP;
                }

                if (principal.GetUnderlyingObjectType() != typeof(DirectoryEntry))
                {
                    return null;
                }

                using (var directoryEntry = (DirectoryEntry)principal.GetUnderlyingObject())
                {
                    if (ADSearchBase.fill(rslt, directoryEntry))
                    {
                        return rslt;
                    }
                }

            }

            return null;
        }
    }
}
