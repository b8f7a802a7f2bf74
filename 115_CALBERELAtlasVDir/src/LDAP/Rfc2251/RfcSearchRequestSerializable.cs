/*
 * Snapshots a search request into plain fields for [Serializable] transfer and builds a new
 * request each time it is read. The DN and the filter travel as strings, so reading creates fresh
 * RfcLdapDN and RfcFilter objects. The other fields, including the principal and the attribute
 * array, are held as references taken from the source request.
 */
using System;
using CALBEREL.Atlas.VDir.Security;

namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
    /// <summary>
    /// A search request as it travels to an external adapter process: DN and filter in their string form.
    /// </summary>
    [Serializable]
    public class RfcSearchRequestSerializable
    {
        private string m_baseObject;
        private int m_scope;
        private int m_derefAliases;
        private int m_sizeLimit;
        private int m_timeLimit;
        private bool m_typesOnly;
        private string m_filter;
        private string[] m_attributes;
        private VDPrincipal m_principal;
        private ATGuid m_dialParamGuid;
        private bool m_addToCache;
        private int m_messageId;

        public RfcSearchRequestSerializable(RfcSearchRequest a_request)
        {
            // baseObject must not be null, because it is dereferenced here.
            m_baseObject = a_request.baseObject.stringValue();
            m_scope = a_request.scope;
            m_derefAliases = a_request.derefAliases;
            m_sizeLimit = a_request.sizeLimit;
            m_timeLimit = a_request.timeLimit;
            m_typesOnly = a_request.typesOnly;
            // A null filter stays null in both directions instead of becoming a filter string.
            m_filter = a_request.filter == null ? null : a_request.filter.filterToString();
            m_attributes = a_request.attributesArray;
            m_principal = a_request.Principal;
            m_dialParamGuid = a_request.DialParamGuid;
            m_addToCache = a_request.AddToCache;
            m_messageId = a_request.MessageId;
        }

        public RfcSearchRequest RfcSearchRequest
        {
            get
            {
                // Each read builds a separate request, so changes to one copy reach another only
                // through the shared attribute array and principal.
                return new RfcSearchRequest(m_baseObject, m_scope, m_derefAliases, m_sizeLimit, m_timeLimit, m_typesOnly,
                                            m_filter == null ? null : new RfcFilter(m_filter), m_attributes, m_principal, m_dialParamGuid)
                {
                    AddToCache = m_addToCache,
                    MessageId = m_messageId
                };
            }
        }
    }
}
