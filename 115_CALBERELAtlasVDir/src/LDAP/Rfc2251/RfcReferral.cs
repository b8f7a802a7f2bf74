using Novell.Directory.Ldap.Asn1;

namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
    /// <summary>
    /// Referral: a SEQUENCE OF LDAP URLs.
    /// </summary>
    public class RfcReferral : Asn1SequenceOf
    {
    }
}
