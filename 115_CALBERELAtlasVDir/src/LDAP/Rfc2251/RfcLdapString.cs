using Novell.Directory.Ldap.Asn1;

namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
    /// <summary>
    /// LDAPString: an OCTET STRING holding UTF-8 text.
    /// </summary>
    public class RfcLdapString : Asn1OctetString
    {
        public RfcLdapString(string a_value) : base(a_value)
        {
        }

        public RfcLdapString(sbyte[] a_value) : base(a_value)
        {
        }
    }
}
