using Novell.Directory.Ldap.Asn1;

namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
    /// <summary>
    /// LDAPOID: the dotted decimal form of an object identifier as an OCTET STRING.
    /// </summary>
    public class RfcLdapOID : Asn1OctetString
    {
        public RfcLdapOID(string a_oid) : base(a_oid)
        {
        }
    }
}
