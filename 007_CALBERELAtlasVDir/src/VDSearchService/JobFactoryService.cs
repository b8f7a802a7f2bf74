/*
 * Builds LDAP-style search jobs for the virtual directory, either from free text or from a list of
 * contact URIs. Each method collects the attributes to fetch, adds the two XPS user attributes the
 * request needs, works out a size and time limit, and packs an `RfcSearchRequest` into a
 * `SearchJobContact` that shares the injected job container. URI searches are checked first, and
 * any problem comes back as a failed `CreateSearchJobResult` rather than an exception. A
 * stress-test prefix in the input can change the search value and the size limit.
 */
using Novell.Directory.Ldap.Asn1;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir.VDSearchService
{
    using CALBEREL.Atlas.VDir.Filter;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;


    class JobFactoryService : JobFactoryBase
    {
        private readonly IJobContainer _jobContainer;

        public JobFactoryService(IJobContainer a_jobContainer)
        {
            _jobContainer = a_jobContainer;
        }

        /// <summary>
        /// This path never returns a failure. Stress-test data is parsed from the raw text, but the
        /// job's log label keeps the original unparsed text.
        /// </summary>
        public CreateSearchJobResult<SearchJobContact> CreateSearchFulltext(string a_searchText,
            VDCRequest a_request, ATGuid a_requestId, VDCCategory? a_category,
            IReadOnlyList<CALBEREL.Atlas.VDir.Contacts.IVDCAdapter> a_adaptersToSearch,
            VDEndpointBase a_endpoint, IVDVirtualDirectory a_vdir, List<string> a_xpsUserAdapterNames)
        {
            var attributesToRetrieve = GetRequestedVDirAttributes(a_request, a_endpoint);
            var requestedAttributes = CreateCopyAndAddMissingXpsUserAttributes(attributesToRetrieve);

            var stressTestData = StressTestData.Parse(a_searchText);
            var searchText = stressTestData.IsStressTest ? stressTestData.SearchValue : a_searchText;

            // A `TimeSpan.MaxValue` timeout becomes 0; any other timeout is cut to whole seconds,
            // so 2.9 s becomes 2.
            var searchRequest = new RfcSearchRequest(
                CreateRfcLdapDN(((Asn1OctetString)a_vdir.DN).stringValue(), a_category, a_adaptersToSearch),
                2, 3,
                GetSizeLimit(a_request.SizeLimit, a_endpoint, stressTestData),
                a_request.TimeOut == TimeSpan.MaxValue ? 0 : (int)a_request.TimeOut.TotalSeconds, false,
                _rfcFilterBuilder.CreateFilterForFulltextSearch(searchText, a_endpoint, a_request),
                requestedAttributes.ToArray(),
                CreatePrincipal(a_endpoint), a_endpoint.DialParamGuid);

            // The job gets the attribute list without the added XPS attributes, while the request
            // sent carries the extended list.
            var job = new SearchJobContact(a_vdir, searchRequest,
                a_endpoint, attributesToRetrieve, a_requestId, a_xpsUserAdapterNames,
                ATUri.UriKind.Unknown, _jobContainer, stressTestData, a_request.MatchMode,
                "Fulltextsearch: " + a_searchText);

            return CreateSearchJobResult<SearchJobContact>.CreateSucceeded(job);
        }

        
        /// <summary>
        /// Checks run in this order: invalid URIs, then IM-search rules, then building the filter.
        /// The first one that fails decides the error message, and no request is built after a
        /// failure.
        /// </summary>
        public CreateSearchJobResult<SearchJobContact> CreateSearchContact(
            ATUri[] a_uris, VDCRequest a_request, ATGuid a_requestId,
            VDCCategory? a_category, IReadOnlyList<IVDCAdapter> a_adaptersToSearch, VDEndpointBase a_endpoint, IVDVirtualDirectory a_vdir, List<string> a_xpsUserAdapterNames,
            List<string> a_simulAdapterNames)
        {
            //Check Uris
            List<ATUri> invalidUris;
            if (ExistsInvalidUris(a_uris, out invalidUris))
            {
                return CreateSearchJobResult<SearchJobContact>.CreateFailed(GetErrorMessageFromInvalidUris(invalidUris));
            }

            //Check Im-Search from here as we can not define a filter with isIMAddress=TRUE from mediation
            if (IsImSearch(a_request) && !IsValidImSearch(a_uris))
            {
                return CreateSearchJobResult<SearchJobContact>.CreateFailed(GetErrorMessageInvalidImSearch(a_uris));
            }

            // A null filter means the URIs could not be expressed as a filter; the message names
            // the kind of the first URI.
            RfcFilter filter = _rfcFilterBuilder.CreateFilterForUris(a_uris, a_endpoint, a_request);
            if (filter == null)
                return CreateSearchJobResult<SearchJobContact>.CreateFailed(VDirCltResX.Ids_VDCreateJobFailed(a_uris[0].Kind));

            var attributesToRetrieve = GetRequestedVDirAttributes(a_request, a_endpoint);
            var requestedAttributes = CreateCopyAndAddMissingXpsUserAttributes(attributesToRetrieve);

            // The base DN and scope come from the first URI alone. The size limit is computed
            // without stress-test data, so a stress-test limit does not apply on this path.
            var searchRequest = new RfcSearchRequest(CreateRfcLdapDN(a_uris[0], ((Asn1OctetString)a_vdir.DN).stringValue(), a_category, a_adaptersToSearch),
                                GetScope(a_uris[0]), // a_scope
                                3,
                                GetSizeLimit(a_request.SizeLimit, a_endpoint, null), // a_limit
                                a_request.TimeOut == TimeSpan.MaxValue ? 0 : (int)a_request.TimeOut.TotalSeconds, // a_timelimit
                                false, // a_filter_only
                                filter, // a_filter
                                requestedAttributes.ToArray(), // a_attributes
                                CreatePrincipal(a_endpoint), a_endpoint.DialParamGuid);

            // Stress-test data is read from the first URI and the simulation adapter names after
            // the request is already built, so it reaches only the job.
            var stressTestData = StressTestData.Parse(a_uris[0], a_simulAdapterNames);
            var originalRequest = GetOriginalRequestForLogging(a_uris);

            var job = new SearchJobContact(a_vdir, searchRequest,
                            a_endpoint, attributesToRetrieve, a_requestId, a_xpsUserAdapterNames,
                            a_uris[0].Kind, _jobContainer, stressTestData, a_request.MatchMode, originalRequest);

            return CreateSearchJobResult<SearchJobContact>.CreateSucceeded(job);
        }

        private bool IsImSearch(VDCRequest a_request)
        {
            return (a_request.MatchMode & VDCMatchMode.IMAddress) == VDCMatchMode.IMAddress;
        }

        /// <summary>
        /// More than one URI is rejected, and a single URI must be of kind XMPP or Sip.
        /// </summary>
        private bool IsValidImSearch(ATUri[] a_uris)
        {
            if (a_uris.Length > 1) return false;
            return a_uris[0].Kind == ATUri.UriKind.XMPP || a_uris[0].Kind == ATUri.UriKind.Sip || a_uris[0].Kind == ATUri.UriKind.XMPP;
        }

        private string GetErrorMessageInvalidImSearch(ATUri[] a_uris)
        {
            var msg = String.Format("IMSearch accepts only one ATUri from Kind {0} or {1}.", ATUri.UriKind.XMPP, ATUri.UriKind.Sip_Secure);
            msg += Environment.NewLine;
            msg += "Method was invoked with following ATUri Kinds:";
            a_uris.ForEach(a_u =>
                           {
                               msg += string.Format("-> {0}", a_u.Kind);
                               msg += Environment.NewLine;
                           });
            return msg;
        }

        /// <summary>
        /// A single URI gives one line. Several are numbered from 1, e.g. two URIs give a header
        /// "List of '2' ATUris requested" and then lines "1.) …" and "2.) …".
        /// </summary>
        private static string GetOriginalRequestForLogging(ATUri[] a_uris)
        {
            if (a_uris.Length == 1)
                return "ATUri.OriginalString: " + a_uris[0].OriginalString + " - Kind: " + a_uris[0].Kind;

            var sb = new StringBuilder();
            sb.AppendFormat("List of '{0}' ATUris requested", a_uris.Length);
            sb.AppendLine();
            var counter = 1;
            a_uris.ForEach(u =>
            {
                sb.AppendFormat("{0}.) ATUri.OriginalString: '{1}' - Kind: '{2}'", counter, u.OriginalString, u.Kind);
                counter++;
                sb.AppendLine();
            });

            return sb.ToString();
        }

        /// <summary>
        /// Returns a new list, so the caller's attribute list is never changed.
        /// </summary>
        private List<string> CreateCopyAndAddMissingXpsUserAttributes(IEnumerable<string> a_requestedAttributes)
        {
            var requestedAttributes = a_requestedAttributes.ToList();
            var missingXpsUserAttributes = GetMissingXpsUserSpecificAttributes(requestedAttributes);
            requestedAttributes.AddRange(missingXpsUserAttributes);
                
            return requestedAttributes;
        }

        /// <summary>
        /// `Contains` compares ordinally, so "XmppAddress" would not count and "xmppAddress" would
        /// be added again. For example, ["cn"] gives ["intuserguid","xmppAddress"].
        /// </summary>
        private static IEnumerable<string> GetMissingXpsUserSpecificAttributes(IReadOnlyList<string> a_alreadyRequestedAttributes)
        {
            var missingXpsUserAttributes = new List<string>();
            if (!a_alreadyRequestedAttributes.Contains("intuserguid"))
                missingXpsUserAttributes.Add("intuserguid");
            if (!a_alreadyRequestedAttributes.Contains("xmppAddress"))
                missingXpsUserAttributes.Add("xmppAddress");

            return missingXpsUserAttributes.ToArray();
        }

        /// <summary>
        /// A limit of 0 on either side counts as no limit there, and a stress-test limit overrides
        /// both. Request 50 with endpoint 20 gives 20, request 0 with endpoint 20 gives 20, and
        /// endpoint 0 gives the request value unchanged.
        /// </summary>
        internal static int GetSizeLimit(int a_requestSizeLimit, VDEndpointBase a_endPoint, StressTestData a_stressTestData = null)
        {
            if (UseSizeLimitFromStressTest(a_stressTestData))
                return a_stressTestData.Limit.Value;

            if (a_endPoint.SizeLimit == 0)
                return a_requestSizeLimit;

            if (a_requestSizeLimit != 0)
                return Math.Min(a_requestSizeLimit, a_endPoint.SizeLimit);

            return a_endPoint.SizeLimit;
        }

        private static bool UseSizeLimitFromStressTest(StressTestData a_stressTestData)
        {
            return a_stressTestData != null && a_stressTestData.IsStressTest && a_stressTestData.Limit.HasValue;
        }
    }
}
