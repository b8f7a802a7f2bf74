using System;

namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
    /// <summary>
    /// A DN as it travels to an external adapter process, in its string form.
    /// </summary>
    [Serializable]
    public class RfcLdapDNSerializable
    {
        private string m_dn;

        public RfcLdapDNSerializable(RfcLdapDN a_dn)
        {
            m_dn = a_dn == null ? null : a_dn.stringValue();
        }

        public RfcLdapDN RfcLdapDN
        {
            get { return m_dn == null ? null : new RfcLdapDN(m_dn); }
        }
    }
}
