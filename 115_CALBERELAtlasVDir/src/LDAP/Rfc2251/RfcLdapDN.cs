using System.Collections.Generic;
using Novell.Directory.Ldap.Utilclass;

namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
    /// <summary>
    /// LDAPDN: a distinguished name in its string form. Two DNs are equal when their relative names are,
    /// ignoring case.
    /// </summary>
    public class RfcLdapDN : RfcLdapString
    {
        public RfcLdapDN(string a_dn) : base(a_dn)
        {
        }

        /// <summary>
        /// A DN of the single relative name a_type=a_value; a_escapeValue escapes the value's special
        /// characters, otherwise it is taken as already escaped.
        /// </summary>
        public RfcLdapDN(string a_type, string a_value, bool a_escapeValue)
            : base(a_type + "=" + (a_escapeValue ? Novell.Directory.Ldap.Utilclass.DN.EscapeValue(a_value) : a_value))
        {
        }

        /// <summary>
        /// The DN of the entry a_type=a_value below a_parent.
        /// </summary>
        public RfcLdapDN(RfcLdapDN a_parent, string a_type, string a_value, bool a_escapeValue)
            : base(new RfcLdapDN(a_type, a_value, a_escapeValue).stringValue()
                   + (a_parent == null || a_parent.stringValue().Length == 0 ? string.Empty : "," + a_parent.stringValue()))
        {
        }

        public DN DN
        {
            get { return new DN(stringValue()); }
        }

        public List<RDN> GetRDNList()
        {
            return DN.RDNs;
        }

        /// <summary>
        /// True when the string is a distinguished name.
        /// </summary>
        public bool IsValid
        {
            get
            {
                try
                {
                    return DN != null;
                }
                catch (System.ArgumentException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True for the root (no relative names).
        /// </summary>
        public bool IsEmpty
        {
            get { return DN.RDNs.Count == 0; }
        }

        /// <summary>
        /// True when this DN lies below a_ancestor.
        /// </summary>
        public bool IsDescant(RfcLdapDN a_ancestor)
        {
            return DN.isDescendantOf(a_ancestor.DN);
        }

        /// <summary>
        /// The relative names of this DN below a_baseDN, leftmost first: empty when this DN is a_baseDN or
        /// lies above it, null when it lies neither above nor below.
        /// </summary>
        public List<RDN> GetRelativeRDNList(RfcLdapDN a_baseDN)
        {
            DN dn = DN;
            DN baseDn = a_baseDN.DN;
            if (dn.equals(baseDn) || baseDn.isDescendantOf(dn))
            {
                return new List<RDN>();
            }
            if (!dn.isDescendantOf(baseDn))
            {
                return null;
            }
            List<RDN> rdns = dn.RDNs;
            return rdns.GetRange(0, rdns.Count - baseDn.RDNs.Count);
        }

        public override bool Equals(object a_other)
        {
            RfcLdapDN other = a_other as RfcLdapDN;
            return other != null && DN.equals(other.DN);
        }

        public override int GetHashCode()
        {
            return DN.ToString().ToLowerInvariant().GetHashCode();
        }

        public static bool operator ==(RfcLdapDN a_left, RfcLdapDN a_right)
        {
            return ReferenceEquals(a_left, a_right) || (!ReferenceEquals(a_left, null) && a_left.Equals(a_right));
        }

        public static bool operator !=(RfcLdapDN a_left, RfcLdapDN a_right)
        {
            return !(a_left == a_right);
        }
    }
}
