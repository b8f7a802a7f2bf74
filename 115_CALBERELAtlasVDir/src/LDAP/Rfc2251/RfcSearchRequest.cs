/*
 * Carries one search to the adapters as a plain holder with settable properties and no validation.
 * The string constructor only wraps the base DN in an RfcLdapDN and defers to the other
 * constructor, so both end in the same assignments.
 */
using CALBEREL.Atlas.VDir.Security;

namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
    /// <summary>
    /// SearchRequest (RFC 2251, 4.5.1) with the engine's additions: the principal whose rights apply, the
    /// dial parameters for phone numbers and whether results go to the cache.
    /// </summary>
    public class RfcSearchRequest
    {
        public RfcSearchRequest(string a_baseObject, int a_scope, int a_derefAliases, int a_sizeLimit, int a_timeLimit, bool a_typesOnly,
                                RfcFilter a_filter, string[] a_attributes, VDPrincipal a_principal, ATGuid a_dialParamGuid)
            : this(new RfcLdapDN(a_baseObject), a_scope, a_derefAliases, a_sizeLimit, a_timeLimit, a_typesOnly, a_filter, a_attributes, a_principal, a_dialParamGuid)
        {
        }

        public RfcSearchRequest(RfcLdapDN a_baseObject, int a_scope, int a_derefAliases, int a_sizeLimit, int a_timeLimit, bool a_typesOnly,
                                RfcFilter a_filter, string[] a_attributes, VDPrincipal a_principal, ATGuid a_dialParamGuid)
        {
            baseObject = a_baseObject;
            scope = a_scope;
            derefAliases = a_derefAliases;
            sizeLimit = a_sizeLimit;
            timeLimit = a_timeLimit;
            typesOnly = a_typesOnly;
            filter = a_filter;
            // A null attribute list becomes an empty array, so readers can loop over it without a
            // null check.
            attributesArray = a_attributes ?? new string[0];
            Principal = a_principal;
            DialParamGuid = a_dialParamGuid;
        }

        /// <summary>
        /// This may hold an RfcLdapDN whose text is not a valid DN. Nothing here checks it, and the
        /// check happens only when its DN is parsed.
        /// </summary>
        public RfcLdapDN baseObject { get; set; }

        /// <summary>LdapConnection.SCOPE_BASE, SCOPE_ONE or SCOPE_SUB.</summary>
        public int scope { get; set; }

        public int derefAliases { get; set; }

        public int sizeLimit { get; set; }

        /// <summary>Seconds; 0 means no limit.</summary>
        public int timeLimit { get; set; }

        public bool typesOnly { get; set; }

        public RfcFilter filter { get; set; }

        public string[] attributesArray { get; set; }

        public VDPrincipal Principal { get; set; }

        public ATGuid DialParamGuid { get; set; }

        /// <summary>
        /// Neither constructor sets this, so it stays false unless a caller sets it afterwards.
        /// </summary>
        public bool AddToCache { get; set; }

        /// <summary>
        /// This is also outside the constructors and stays 0 until it is set.
        /// </summary>
        public int MessageId { get; set; }

        /// <summary>
        /// Returns the same object as baseObject, not a copy.
        /// </summary>
        public RfcLdapDN getRequestDN()
        {
            return baseObject;
        }
    }
}
