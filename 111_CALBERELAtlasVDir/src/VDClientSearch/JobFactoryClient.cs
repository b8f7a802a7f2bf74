/*
 * Builds client-side directory search jobs for a free-text search or for a lookup by URIs. Both
 * paths assemble an RfcSearchRequest from the parameters: base DN, scope, alias dereferencing,
 * effective size limit, time limit in seconds, filter, requested attributes, principal and
 * dial-parameter GUID. Each then returns a failed result if the cancellation token already fired,
 * and otherwise wraps the request in a SearchJobContactClient that shares the detail loader given
 * to the constructor. Rejected URIs, a missing filter, early cancellation and job-construction
 * exceptions are all returned as failed CreateSearchJobResult values instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.DirectorySearchClient;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.VDSearchService;
using Novell.Directory.Ldap;

namespace CALBEREL.Atlas.VDir.VDClientSearch
{
    internal class JobFactoryClient : JobFactoryBase
    {
        private readonly IVDContactDetailLoader _detailLoader;

        public JobFactoryClient(IVDContactDetailLoader a_detailLoader)
        {
            _detailLoader = a_detailLoader;
        }

        public CreateSearchJobResult<SearchJobContactClient> CreateSearchFulltext(SearchParametersFullText a_searchParameters)
        {
            var requestedVDirAttributes = GetRequestedVDirAttributes(a_searchParameters.Request, a_searchParameters.Endpoint);

            // A timeout of TimeSpan.MaxValue becomes 0, which LDAP treats as no time limit. Other
            // timeouts are truncated to whole seconds, so 1.9 s becomes 1. The false argument asks
            // for attribute values, not just attribute types.
            var ldapSearchRequest = new RfcSearchRequest(

                CreateRfcLdapDN(a_searchParameters.VDir.DN.stringValue(), a_searchParameters.Category, a_searchParameters.AdaptersToSearch),
                LdapConnection.SCOPE_SUB,
                LdapSearchConstraints.DEREF_ALWAYS,
                GetSizeLimit(a_searchParameters.Request.SizeLimit, a_searchParameters.Endpoint),
                a_searchParameters.Request.TimeOut == TimeSpan.MaxValue ? 0 : (int)a_searchParameters.Request.TimeOut.TotalSeconds,
                false,
                _rfcFilterBuilder.CreateFilterForFulltextSearch(a_searchParameters.Text, a_searchParameters.Endpoint, a_searchParameters.Request),
                requestedVDirAttributes.ToArray(),
                CreatePrincipal(a_searchParameters.Endpoint),
                a_searchParameters.Endpoint.DialParamGuid);

            // Checked only after the request is built. A token cancelled by now yields a failed
            // result, and no job is constructed.
            if (IsSearchAlreadyCanceled(a_searchParameters))
            {
                return CreateSearchJobResult<SearchJobContactClient>.CreateFailed(VDirCltResX.Ids_VDJobAlreadyCanceled);
            }
            try
            {
                // A free-text search has no URI, so the job gets UriKind.Unknown.
                return CreateSearchJobResult<SearchJobContactClient>.CreateSucceeded(
                    new SearchJobContactClient(
                        _detailLoader,
                        a_searchParameters.VDir,
                        ldapSearchRequest,
                        a_searchParameters.Endpoint,
                        ATUri.UriKind.Unknown,
                        a_searchParameters.Request.MatchMode,
                        a_searchParameters.CancellationToken,
                        a_searchParameters.Progress));
            }
            catch (Exception exception)
            {
                // Exceptions from the job constructor are reported as a failed result with the
                // exception in the message.
                return CreateSearchJobResult<SearchJobContactClient>.CreateFailed(VDirCltResX.Ids_VDJobCtorError(exception));
            }
        }

        /// <summary>
        /// Chooses the search base. A category wins outright. Otherwise, if exactly one adapter is
        /// given, the value of the first RDN of its DN is used: for example "adapter=crm,..." gives
        /// a base of "adapter=crm," followed by the virtual directory DN. No adapters, or several,
        /// fall back to the All category.
        /// </summary>
        protected override RfcLdapDN CreateRfcLdapDN(string a_vdirDn, VDCCategory? a_category, IReadOnlyList<IVDCAdapter> a_adaptersToSearch)
        {
            if (a_category != null)
            {
                return new RfcLdapDN(GetBaseDn(a_vdirDn, (VDCCategory)a_category));
            }

            if (a_adaptersToSearch != null && a_adaptersToSearch.Count == 1)
            {
                var adapterName = new RfcLdapDN(a_adaptersToSearch[0].AdapterDN).GetRDNList()[0].Value;
                return new RfcLdapDN(string.Format("adapter={0},{1}", adapterName, a_vdirDn));
            }

            return new RfcLdapDN(GetBaseDn(a_vdirDn, VDCCategory.All));
        }

        /// <summary>
        /// A null token means the search cannot be cancelled, so it is never reported as already
        /// cancelled.
        /// </summary>
        private bool IsSearchAlreadyCanceled(SearchParametersBase a_searchParameters)
        {
            if (a_searchParameters.CancellationToken == null)
            {
                return false;
            }
            return ((CancellationToken)a_searchParameters.CancellationToken).IsCancellationRequested;
        }

        public CreateSearchJobResult<SearchJobContactClient> CreateSearchContact(SearchParametersContact a_searchParameters)
        {
            List<ATUri> invalidUris;
            // URIs are validated before any filter is built, and all rejected URIs go into one
            // error message.
            if (ExistsInvalidUris(a_searchParameters.Uri, out invalidUris))
            {
                return CreateSearchJobResult<SearchJobContactClient>.CreateFailed(GetErrorMessageFromInvalidUris(invalidUris));
            }

            var filter = _rfcFilterBuilder.CreateFilterForUris(a_searchParameters.Uri, a_searchParameters.Endpoint, a_searchParameters.Request);
            // A null filter fails the creation, and the message uses the kind of the first URI.
            // This path and the request below index Uri[0], so at least one URI is required.
            if (filter == null)
            {
                return CreateSearchJobResult<SearchJobContactClient>.CreateFailed(VDirCltResX.Ids_VDCreateJobFailed(a_searchParameters.Uri[0].Kind));
            }

            var requestedVDirAttributes = GetRequestedVDirAttributes(a_searchParameters.Request, a_searchParameters.Endpoint);

            // The base DN and scope come from the first URI only, even when several URIs
            // contribute to the filter.
            var ldapSearchRequest = new RfcSearchRequest(
                CreateRfcLdapDN(a_searchParameters.Uri[0], a_searchParameters.VDir.DN.stringValue(), a_searchParameters.Category, a_searchParameters.AdaptersToSearch),
                GetScope(a_searchParameters.Uri[0]),
                LdapSearchConstraints.DEREF_ALWAYS,
                GetSizeLimit(a_searchParameters.Request.SizeLimit, a_searchParameters.Endpoint),
                a_searchParameters.Request.TimeOut == TimeSpan.MaxValue ? 0 : (int)a_searchParameters.Request.TimeOut.TotalSeconds,
                false,
                filter,
                requestedVDirAttributes.ToArray(),
                CreatePrincipal(a_searchParameters.Endpoint),
                a_searchParameters.Endpoint.DialParamGuid);

            if (IsSearchAlreadyCanceled(a_searchParameters))
            {
                return CreateSearchJobResult<SearchJobContactClient>.CreateFailed(VDirCltResX.Ids_VDJobAlreadyCanceled);
            }
            try
            {
                return CreateSearchJobResult<SearchJobContactClient>.CreateSucceeded(
                    new SearchJobContactClient(
                        _detailLoader,
                        a_searchParameters.VDir,
                        ldapSearchRequest,
                        a_searchParameters.Endpoint,
                        a_searchParameters.Uri[0].Kind,
                        a_searchParameters.Request.MatchMode,
                        a_searchParameters.CancellationToken,
                        a_searchParameters.Progress));
            }
            catch (Exception exception)
            {
                return CreateSearchJobResult<SearchJobContactClient>.CreateFailed(VDirCltResX.Ids_VDJobCtorError(exception));
            }
        }

        /// <summary>
        /// Combines the two size limits, where 0 means unlimited. Endpoint 0 with request 50 gives
        /// 50. Endpoint 100 with request 0 gives 100. Endpoint 100 with request 50 gives 50. Both 0
        /// gives 0.
        /// </summary>
        internal static int GetSizeLimit(int a_requestSizeLimit, VDEndpointBase a_endPoint)
        {
            if (a_endPoint.SizeLimit == 0)
            {
                return a_requestSizeLimit;
            }
            if (a_requestSizeLimit == 0)
            {
                return a_endPoint.SizeLimit;
            }
            return Math.Min(a_requestSizeLimit, a_endPoint.SizeLimit);
        }
    }
}
