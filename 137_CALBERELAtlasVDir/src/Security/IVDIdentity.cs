/*
 * An identity with a type, name and id that checks itself against an access control list for a
 * right, or against a single entry.
 */
using System;
using System.Diagnostics.Contracts;
using System.Security.Principal;

namespace CALBEREL.Atlas.VDir.Security
{
    public interface IVDIdentity
    {
        String IdentityType { get; }
        String Name { get; }
        String Id { get; }
        Boolean CheckAcl (VDAccessControlList a_acl, VDAccessRight a_right);
        Boolean MatchAce (VDAccessControlEntry a_ace);
    }
}
