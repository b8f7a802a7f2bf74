/*
 * Declares access control entry types and access rights, both marked serializable.
 */
using CALBEREL.Atlas.VDir.Contacts;
using System;
using System.Linq.Expressions;
using System.Net.NetworkInformation;
using System.Security.Principal;

namespace CALBEREL.Atlas.VDir.Security
{
    [Serializable]
    public enum VDACEType
    {
        /// <summary>
        /// AtlasUser starts at 1 and the rest count up from it, so M365Upn is 8 and the value 0
        /// names no member.
        /// </summary>
        AtlasUser = 1,
        AtlasGroup,
        WindowsUser,
        WindowsGroup,
        Endpoint,
        WellKnown,
        M365Group,
        M365Upn
    }

    [Serializable]
    public enum VDAccessRight
    {
        /// <summary>
        /// FullAccess (0x3) contains the ReadOnly bit, so 0x3 &amp; 0x1 gives 0x1.
        /// </summary>
        ReadOnly    = 0x1,
        FullAccess  = 0x3
    }
}
