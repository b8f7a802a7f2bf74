/*
 * Decides whether an identity may read or write a virtual directory ACL, and holds bit flags for
 * access path searches. Every CheckAcl here uses the same order: an ACL-wide everyone-write grant
 * allows any request, an everyone-read grant allows read requests, and then each explicit entry
 * the identity matches allows a read request, or any request when the entry's right is FullAccess.
 * The classes differ only in how an entry is matched. The anonymous and everyone identities match
 * only their own fixed Id. The authenticated and auto-attendant identities also accept everyone
 * and anonymous entries. The M365 identities match a stored UPN or a list of group ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Security.Principal;
using System.Xml.Serialization;

using CALBEREL.Atlas.Log;
namespace CALBEREL.Atlas.VDir.Security
{
    /// <summary>
    /// Range is a bitmask. Endpoint, Atlas, AD and Wellknown are bits 16 to 19 (65536 =
    /// 1&lt;&lt;16), while User, Group, Domain and M365Group are bits 0 to 3, so one value from
    /// each group can be combined without overlap.
    /// </summary>
    [Serializable]
    public class AccessPathSearch {


        public const int Endpoint       = 65536;

        public const int Atlas          = 131072;

        public const int AD             = 262144;

        public const int Wellknown      = 524288;


        public const int User           = 0x1;
        public const int Group          = 0x2;
        public const int Domain         = 0x4;
        public const int M365Group      = 0x8;



        public int Range;
        public string Prefix;


        /// <summary>
        /// Returns true when any bit is shared. Example: Range = Atlas|User = 131073 gives true for
        /// User, false for AD|Group, and false for 0.
        /// </summary>
        public bool IncludesRange(int a_range) {
            if ((Range & a_range) != 0)
                return true;
            return false;
        }
    }


    [Serializable]
    public class VDWellknownAnonymous : IVDIdentity {
        #region _________ Constants ___________

        public const string IdentityType = "VDWellknownAnonymous";

        public const string Id = "wn_anon";

        public const string Name = "Anonymous";

        #endregion _________ Constants ___________

        #region ________ Interface IVDIdentity ________
        string IVDIdentity.IdentityType { get { return IdentityType; } }

        string IVDIdentity.Name { get { return Name; } }

        string IVDIdentity.Id { get { return Id; } }

        public bool CheckAcl(VDAccessControlList a_acl, VDAccessRight a_right) {
            // Any requested right other than ReadOnly is treated as a write request, which only an
            // everyone-write grant or a matching FullAccess entry satisfies. Example: a FullAccess
            // request against a matching ReadOnly entry returns false.
            bool bReadCheck = a_right == VDAccessRight.ReadOnly;

            // Check global ACE's

            // EveryoneWrite
            if (a_acl.AllowsEveryoneWrite)
                return true;

            // EveryoneRead
            if (bReadCheck && a_acl.AllowsEveryoneRead)
                return true;


            // check explicit ACE's
            foreach (VDAccessControlEntry ace in a_acl) {
                // Only entries for this anonymous Id count; an explicit Everyone or Authenticated
                // entry does not grant access here.
                if (MatchAce(ace)) {
                    // accept for read request or write right assingnment
                    if (bReadCheck || ace.Right == VDAccessRight.FullAccess) {
                        return true;
                    }
                }
            }

            return false;
        }

        bool IVDIdentity.MatchAce(VDAccessControlEntry a_ace) { return MatchAce(a_ace); }

        #endregion ________ Interface IVDIdentity ________


        #region ________ Public Methods ________
        public static bool MatchAce(VDAccessControlEntry a_ace) {
            // Id is compared with ordinal, case-sensitive string equality, so an entry id that
            // differs only in case does not match.
            return a_ace.ACEType == VDACEType.WellKnown && a_ace.IdentityId == Id;
        }

        #endregion ________ Public Methods ________
    }


    [Serializable]
    public class VDWellknownEveryone : IVDIdentity {
        #region _________ Constants ___________

        public const string IdentityType = "VDWellknownEveryone";

        public const string Id = "wn_ever";

        public const string Name = "Everyone";

        #endregion _________ Constants ___________

        #region ________ Interface IVDIdentity ________

        string IVDIdentity.IdentityType { get { return IdentityType; } }

        string IVDIdentity.Name { get { return Name; } }

        string IVDIdentity.Id { get { return Id; } }

        public bool CheckAcl(VDAccessControlList a_acl, VDAccessRight a_right) {
            bool bReadCheck = a_right == VDAccessRight.ReadOnly;

            // Check global ACE's

            // EveryoneWrite
            if (a_acl.AllowsEveryoneWrite)
                return true;

            // EveryoneRead
            if (bReadCheck && a_acl.AllowsEveryoneRead)
                return true;


            // check explicit ACE's
            foreach (VDAccessControlEntry ace in a_acl) {
                // The everyone identity matches only its own entry, not anonymous or authenticated
                // entries.
                if (MatchAce(ace)) {
                    // accept for read request or write right assingnment
                    if (bReadCheck || ace.Right == VDAccessRight.FullAccess) {
                        return true;
                    }
                }
            }

            return false;
        }

        bool IVDIdentity.MatchAce(VDAccessControlEntry a_ace) { return MatchAce(a_ace); }

        #endregion ________ Interface IVDIdentity ________


        #region ________ Public Methods ________
        public static bool MatchAce(VDAccessControlEntry a_ace) {
            return a_ace.ACEType == VDACEType.WellKnown && a_ace.IdentityId == Id;
        }

        #endregion ________ Public Methods ________
    }


    [Serializable]
    public class VDWellknownAuthenticated : IVDIdentity {
        #region _________ Constants ___________

        public const string IdentityType = "VDWellknownAuthenticated";

        public const string Id = "wn_auth";

        public const string Name = "Authenticated";

        #endregion _________ Constants ___________

        #region ________ Interface IVDIdentity ________

        string IVDIdentity.IdentityType { get { return IdentityType; } }

        string IVDIdentity.Name { get { return Name; } }

        string IVDIdentity.Id { get { return Id; } }

        public bool CheckAcl(VDAccessControlList a_acl, VDAccessRight a_right) {
            bool bReadCheck = a_right == VDAccessRight.ReadOnly;

            // Check global ACE's

            // EveryoneWrite
            if (a_acl.AllowsEveryoneWrite)
                return true;

            // EveryoneRead
            if (bReadCheck && a_acl.AllowsEveryoneRead)
                return true;


            // check explicit ACE's
            foreach (VDAccessControlEntry ace in a_acl) {
                // An explicit Everyone or Anonymous entry also grants access to the authenticated
                // identity. For example, a ReadOnly entry for the anonymous Id allows reads here
                // too.
                if (MatchAce(ace) || VDWellknownEveryone.MatchAce(ace) || VDWellknownAnonymous.MatchAce(ace)) {
                    // accept for read request or write right assingnment
                    if (bReadCheck || ace.Right == VDAccessRight.FullAccess) {
                        return true;
                    }
                }
            }


            return false;
        }

        bool IVDIdentity.MatchAce(VDAccessControlEntry a_ace) { return MatchAce(a_ace); }

        #endregion ________ Interface IVDIdentity ________


        #region ________ Public Methods ________

        public static bool MatchAce(VDAccessControlEntry a_ace) {
            return a_ace.ACEType == VDACEType.WellKnown && a_ace.IdentityId == Id;
        }

        #endregion ________ Public Methods ________
    }


    public class VDWellknownAutoAttendants : IVDIdentity {
        #region _________ Constants ___________

        public const string IdentityType = "VDWellknownAutoAttendants";

        public const string Id = "wn_aa";

        public const string Name = "Auto Attendants";

        #endregion _________ Constants ___________

        #region ________ Interface IVDIdentity ________

        string IVDIdentity.IdentityType { get { return IdentityType; } }

        string IVDIdentity.Name { get { return Name; } }

        string IVDIdentity.Id { get { return Id; } }

        public bool CheckAcl(VDAccessControlList a_acl, VDAccessRight a_right) {
            bool bReadCheck = a_right == VDAccessRight.ReadOnly;

            // Check global ACE's

            // EveryoneWrite
            if (a_acl.AllowsEveryoneWrite)
                return true;

            // EveryoneRead
            if (bReadCheck && a_acl.AllowsEveryoneRead)
                return true;


            // check explicit ACE's
            foreach (VDAccessControlEntry ace in a_acl) {
                // Matching is the same as for the authenticated identity: an entry for this Id,
                // for Everyone, or for Anonymous grants access.
                if (MatchAce(ace) || VDWellknownEveryone.MatchAce(ace) || VDWellknownAnonymous.MatchAce(ace)) {
                    // accept for read request or write right assingnment
                    if (bReadCheck || ace.Right == VDAccessRight.FullAccess) {
                        return true;
                    }
                }
            }


            return false;
        }

        bool IVDIdentity.MatchAce(VDAccessControlEntry a_ace) { return MatchAce(a_ace); }

        #endregion ________ Interface IVDIdentity ________


        #region ________ Public Methods ________

        public static bool MatchAce(VDAccessControlEntry a_ace) {
            return a_ace.ACEType == VDACEType.WellKnown && a_ace.IdentityId == Id;
        }

        #endregion ________ Public Methods ________
    }
    /// <summary>
    /// Represents the M365 UPN identity
    /// </summary>
    [Serializable]
    public class VDM365UpnIdentity : IVDIdentity {
        #region _________ Constants ___________

        /// <summary>
        /// Identity type
        /// </summary>
        public const string IdentityType = "VDM365UpnIdentity";

        /// <summary>
        /// The identifier
        /// </summary>
        public const string Id = "m365_upn";

        /// <summary>
        /// The identity name
        /// </summary>
        public const string Name = "M365Upn";

        #endregion _________ Constants ___________

        #region _________ Properties ___________

        /// <summary>
        /// Gets the UPN
        /// </summary>
        public string Upn { get; }

        #endregion _________ Properties ___________

        #region ________ Construction ________

        /// <summary>
        /// Initializes a new instance of <see cref="VDM365UpnIdentity"/>
        /// </summary>
        /// <param name="a_upn">The UPN</param>
        public VDM365UpnIdentity(string a_upn) {
            // The UPN is stored as given. Matching compares it with exact, case-sensitive equality
            // against entries of type M365Upn.
            this.Upn = a_upn;
        }

        #endregion ________ Construction ________

        #region ________ Interface IVDIdentity ________

        string IVDIdentity.IdentityType { get { return IdentityType; } }

        string IVDIdentity.Name { get { return Name; } }

        string IVDIdentity.Id { get { return Id; } }

        public bool CheckAcl(VDAccessControlList a_acl, VDAccessRight a_right) {
            bool bReadCheck = a_right == VDAccessRight.ReadOnly;

            // Check global ACE's

            // EveryoneWrite
            if (a_acl.AllowsEveryoneWrite)
                return true;

            // EveryoneRead
            if (bReadCheck && a_acl.AllowsEveryoneRead)
                return true;

            // check explicit ACE's
            foreach (VDAccessControlEntry ace in a_acl) {
                if (MatchAce(ace)) {

                    // accept for read request or write right assingnment
                    if (bReadCheck || ace.Right == VDAccessRight.FullAccess) {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool MatchAce(VDAccessControlEntry a_ace) {
            // Unlike the well-known identities, the compared id comes from this instance, not from
            // the constant Id.
            return a_ace.ACEType == VDACEType.M365Upn && a_ace.IdentityId == this.Upn;
        }

        #endregion ________ Interface IVDIdentity ________
    }
    /// <summary>
    /// Represents an M365 user identity
    /// </summary>
    [Serializable]
    public class VDM365UserIdentity : IVDIdentity {
        #region _________ Constants ___________

        /// <summary>
        /// Identity type
        /// </summary>
        public const string IdentityType = "VDM365UserIdentity";

        /// <summary>
        /// The identifier
        /// </summary>
        public const string Id = "m365_user";

        /// <summary>
        /// The identity name
        /// </summary>
        public const string Name = "M365User";

        #endregion _________ Constants ___________

        /// <summary>
        /// The group ids are searched once for each M365Group entry. A lazy sequence is enumerated
        /// again on each check, and a null list makes Contains throw ArgumentNullException when
        /// such an entry is reached.
        /// </summary>
        private readonly IEnumerable<string> m_m365UserGroups;
        
        #region ________ Construction ________
        public VDM365UserIdentity (IEnumerable<string> m365UserGroups) {
            this.m_m365UserGroups = m365UserGroups;
        }
        #endregion ________ Construction ________

        #region ________ Interface IVDIdentity ________

        string IVDIdentity.IdentityType { get { return IdentityType; } }

        string IVDIdentity.Name { get { return Name; } }

        string IVDIdentity.Id { get { return Id; } }

        public bool CheckAcl(VDAccessControlList a_acl, VDAccessRight a_right) {
            bool bReadCheck = a_right == VDAccessRight.ReadOnly;

            // Check global ACE's

            // EveryoneWrite
            if (a_acl.AllowsEveryoneWrite)
                return true;

            // EveryoneRead
            if (bReadCheck && a_acl.AllowsEveryoneRead)
                return true;

            // check explicit ACE's
            foreach (VDAccessControlEntry ace in a_acl) {
                if (MatchAce(ace)) {

                    // accept for read request or write right assingnment
                    if (bReadCheck || ace.Right == VDAccessRight.FullAccess) {
                        return true;
                    }
                }
            }

            return false;
        }

        bool IVDIdentity.MatchAce(VDAccessControlEntry a_ace) { return MatchAce(a_ace); }

        #endregion ________ Interface IVDIdentity ________

        #region ________ Public Methods ________

        private bool MatchAce(VDAccessControlEntry a_ace) {
            // The ACE type is checked first, so the group list is only searched for M365Group
            // entries. Example: with groups {"g1","g2"}, an M365Group entry "g2" matches, and a
            // WellKnown entry "g2" does not.
            return a_ace.ACEType == VDACEType.M365Group && this.m_m365UserGroups.Contains(a_ace.IdentityId);
        }

        #endregion ________ Public Methods ________
    }
}
