/*
 * Names LDAP result codes, each fixed to its protocol number so that casting to int gives the
 * value sent.
 */
namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
    /// <summary>
    /// LDAPMessage result codes (RFC 2251, 4.1.10).
    /// </summary>
    public class RfcLdapMessage
    {
        public enum ResultCode
        {
            SUCCESS = 0,
            OPERATIONS_ERROR = 1,
            TIME_LIMIT_EXCEEDED = 3,
            SIZE_LIMIT_EXCEEDED = 4,
            ADMIN_LIMIT_EXCEEDED = 11
        }
    }
}
