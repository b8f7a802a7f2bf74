/*
 * Builds the parts that VDir search jobs are assembled from: a SearchJobAdapter over a virtual
 * directory, the principal a request runs under, the LDAP attributes to fetch, the search base DN
 * and scope, and checks on the URIs to search for. Attribute selection maps the request's VDC
 * field names to backend attribute IDs through the endpoint's commander mapping, chosen by request
 * mode, and then appends the internal attributes the engine always needs. For VDir URIs the base
 * DN is the URI itself; otherwise it comes from a category class RDN or from the first adapter's
 * RDN under the vdir DN. One RfcFilterBuilder is created per factory for subclasses to build
 * filters with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static CALBEREL.Atlas.Security.ATAuthenticationServices;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Security;

namespace CALBEREL.Atlas.VDir.VDSearchService
{
    /// <summary>
    /// Holds no per-request state: the only field is the readonly filter builder, and every other
    /// member works from its arguments alone.
    /// </summary>
    public abstract class JobFactoryBase
    {
        protected readonly RfcFilterBuilder _rfcFilterBuilder;


        protected JobFactoryBase()
        {
            _rfcFilterBuilder = new RfcFilterBuilder();
        }




        /// <summary>
        /// Factory method for the creation of VDSearchService jobs for modee VDAplus.
        /// </summary>
        /// <param name="a_endpoint">The VDir endpoint from where the adapter came from</param>
        /// <param name="a_vdir">The search base</param>
        /// <param name="a_provider">VDSearch Provider</param>
        /// <returns>Returns an instance of SearchJobAdapter. Results can got by a SearchJobAdapter.Results list</returns>
        /// <seealso cref="SearchJobAdapter"/>
        public SearchJobAdapter CreateSearchAdapter(VDEndpointBase a_endpoint, IVDVirtualDirectory a_vdir, VDCProvider a_provider)
        {
            // Lists the entries one level under the vdir DN (scope 1 in RFC 2251 numbering) with a
            // match-all filter. The attribute list "1.1", which in LDAP asks for no attributes,
            // means only entry names come back. The size limit and dial parameters come from the
            // endpoint, and the principal names both the endpoint and the current user.
            RfcSearchRequest searchRequest = new RfcSearchRequest(
                                                                a_vdir.DN,                  // DN
                                                                1,                          // Search Scope
                                                                3,                          // Deref Policy
                                                                a_endpoint.SizeLimit,       // SearchSize
                                                                30,                         // TimeLimit
                                                                false,                      // TypeOnly
                                                                new RfcFilter("(objectClass=*)"),   // SearchFilter
                                                                new string[] { "1.1" },      // Attributes to Return
                                                                CreatePrincipal(a_endpoint),
                                                                a_endpoint.DialParamGuid);

            // The adapter collects results only once the job runs, so callers wait on its
            // FinishedNotification before reading Results.
            return new SearchJobAdapter(a_vdir, searchRequest, a_provider);
        }

        /// <summary>
        /// Puts two identities into one principal, the endpoint and the current client's user GUID,
        /// so the request carries both who asks and through which endpoint.
        /// </summary>
        protected VDPrincipal CreatePrincipal(VDEndpointBase a_endpoint)
        {
            var principal = new VDPrincipal();
            principal.AddIdentity(new VDEndpointIdentity(a_endpoint));
            principal.AddIdentity(new VDAtlasUserIdentity(ClientIdentity.UserGuid));
            return principal;
        }

        /// <summary>
        /// Returns all backend attributes to be requested via LDAP. To avoid unnecessary queries only attributes are
        /// requested which are directly used when filling the returned adapter or indirectly via an aggregator or
        /// converter. Attributes which are not used at all in any mapping but still contained in the result entries
        /// would not lead to an error but increase the response time.
        /// </summary>
        /// <returns>A list of LDAP attribute names which should actually be requested via LDAP.</returns>
        protected List<string> GetRequestedVDirAttributes(VDCRequest a_request, VDEndpointBase a_endPoint)
        {
            // Every branch falls through to add the internally required attributes.
            List<string> vdirAttributes;

            // Full takes every source attribute of every mapping entry, whatever the request asks
            // for. Optimized and Specific take only attributes mapped from the request's
            // SpecificFields, and Optimized also leaves out jpegPhoto. Any other mode is handled
            // like Specific.
            switch (a_request.RequestMode)
            {
                case VDCRequestMode.Full:
                    vdirAttributes = GetVDirAttributesAllMapped(a_endPoint);
                    break;

                case VDCRequestMode.Optimized:
                    vdirAttributes = GetVDirAttributesMappedWithoutPicture(a_request, a_endPoint);
                    break;

                case VDCRequestMode.Specific:
                    vdirAttributes = GetVDirAttributesRequested(a_request, a_endPoint);
                    break;

                default:
                    vdirAttributes = GetVDirAttributesRequested(a_request, a_endPoint);
                    break;
            }

            // Only internal attributes not already chosen are appended. For example, a list that
            // already holds entryID gains adapter, editInfo, recordInfo, distinguishedName and
            // vdir, but no second entryID.
            IEnumerable<string> fieldsToAdd = GetVDirAttributesAlwaysRequired(vdirAttributes);
            vdirAttributes.AddRange(fieldsToAdd);
            return vdirAttributes;
        }

        /// <summary>
        /// Walks the endpoint's whole commander mapping. An attribute used by several mapping
        /// entries is added once, in first-seen order.
        /// </summary>
        private List<string> GetVDirAttributesAllMapped(VDEndpointBase a_endPoint)
        {
            List<string> vdirAttributes = new List<string>();
            
            // The mapping key comes from the mode services, so all attribute helpers here read the
            // same mapping that RfcFilterBuilder uses for search fields.
            var mapping = a_endPoint.Mapping[VDirModeServices.GetEndpointServices().CommanderMappingKey];
            foreach (var mappingEntry in mapping)
            {
                foreach (var vdirAttr in mappingEntry.Source)
                {
                    if (!vdirAttributes.Contains(vdirAttr.ID.ToString()))
                    {
                        vdirAttributes.Add(vdirAttr.ID.ToString());
                    }
                }
            }
            return vdirAttributes;
        }

        /// <summary>
        /// Same as the Specific selection but drops jpegPhoto, so optimized mode never fetches the
        /// picture, even when a requested field maps to it.
        /// </summary>
        private List<string> GetVDirAttributesMappedWithoutPicture(VDCRequest a_request, VDEndpointBase a_endPoint)
        {
            return GetVDirAttributes(a_request, a_endPoint, (vdirAttribute) =>
                                                                                        {
                                                                                            return vdirAttribute != "jpegPhoto";
                                                                                        });
        }

        /// <summary>
        /// Accepts every mapped attribute; the predicate lets this mode share GetVDirAttributes
        /// with the optimized one.
        /// </summary>
        private List<string> GetVDirAttributesRequested(VDCRequest a_request, VDEndpointBase a_endPoint)
        {
            return GetVDirAttributes(a_request, a_endPoint, (s) =>
                                                                                        {
                                                                                            return true;
                                                                                        });
        }

        /// <summary>
        /// Maps each requested VDC field name to its source attribute IDs. Field names with no
        /// mapping entry are skipped, and null sources, null or empty IDs, IDs already collected
        /// from earlier fields and IDs the predicate rejects are dropped. With SpecificFields null
        /// the result is empty, so only the always-required attributes are requested afterwards.
        /// </summary>
        private List<string> GetVDirAttributes(
            VDCRequest a_request, 
            VDEndpointBase a_endPoint, 
            Func<string, bool> a_addToReturnList)
        {
            var attributes = new List<string>();
            if (a_request.SpecificFields != null)
            {
                a_request.SpecificFields.ForEach(qryAtt =>
                    {
                        VDMappingEntry mappingColumns;
                        if (a_endPoint.Mapping[VDirModeServices.GetEndpointServices().CommanderMappingKey].TryGetMappingEntry(qryAtt, out mappingColumns))
                        {
                            mappingColumns.Source
                                .Where(src => src != null
                                                && src.ID != null
                                                && !string.IsNullOrEmpty(src.ID.ToString())
                                                && !attributes.Contains(src.ID.ToString())
                                                && a_addToReturnList(src.ID.ToString()))
                                .Select(x => x.ID.ToString()).ToList().ForEach(attributes.Add);
                        }
                    });
            }
            return attributes;
        }

        /// <summary>
        /// Returns all backend attributes which should always be requested due to internal reasons. VDEngine need
        /// always all these attributes to have all internals available even if the calling client does not need them.
        /// </summary>
        /// <returns>A list of LDAP attribute names required for internal reasons.</returns>
        private IEnumerable<string> GetVDirAttributesAlwaysRequired(IEnumerable<string> a_fields)
        {
            // Each name is checked against the chosen fields, so none of these six internal
            // attributes appears twice in the final list.
            List<string> vdirAttributes = new List<string>();

            if (!a_fields.Contains("adapter"))
            {
                vdirAttributes.Add("adapter");
            }

            if (!a_fields.Contains("editInfo"))
            {
                vdirAttributes.Add("editInfo");
            }

            if (!a_fields.Contains("entryID"))
            {
                vdirAttributes.Add("entryID");
            }

            if (!a_fields.Contains("recordInfo"))
            {
                vdirAttributes.Add("recordInfo");
            }

            if (!a_fields.Contains("distinguishedName"))
            {
                vdirAttributes.Add("distinguishedName");
            }

            if (!a_fields.Contains("vdir"))
            {
                vdirAttributes.Add("vdir");
            }
            return vdirAttributes;
        }

        /// <summary>
        /// A VDir URI already names the entry, so its value is used as the DN as it stands. Every
        /// other kind falls back to the base derived from category or adapters.
        /// </summary>
        protected RfcLdapDN CreateRfcLdapDN(ATUri a_searchValue, string a_vdirDn, VDCCategory? a_category, IReadOnlyList<IVDCAdapter> a_adaptersToSearch)
        {
            if (a_searchValue.Kind == ATUri.UriKind.VDir)
            {
                return new RfcLdapDN(a_searchValue.Value);
            }

            return CreateRfcLdapDN(a_vdirDn, a_category, a_adaptersToSearch);
        }

        /// <summary>
        /// Category wins over adapters; with neither, the vdir DN itself is the base. The method is
        /// virtual, so subclasses can change how the base is derived.
        /// </summary>
        protected virtual RfcLdapDN CreateRfcLdapDN(string a_vdirDn, VDCCategory? a_category, IReadOnlyList<IVDCAdapter> a_adaptersToSearch)
        {
            if (a_category != null)
            {
                return new RfcLdapDN(GetBaseDn(a_vdirDn, (VDCCategory)a_category));
            }

            if (a_adaptersToSearch != null && a_adaptersToSearch.Count > 0)
            {
                // Only the first adapter narrows the base, through the value of the first RDN of
                // its DN. For example, a first RDN value ldap1 with vdir DN o=dir gives
                // adapter=ldap1,o=dir; later adapters in the list don't affect the base.
                string adapterName = new RfcLdapDN(a_adaptersToSearch[0].AdapterDN).GetRDNList()[0].Value;
                return new RfcLdapDN(string.Format("adapter={0},{1}", adapterName, a_vdirDn));
            }

            // As default the vdir DN will be returned:
            return new RfcLdapDN(a_vdirDn);
        }

        /// <summary>
        /// Unknown leaves the base at the vdir DN. Otherwise Common|Public with vdir DN o=dir gives
        /// class=common\,public,o=dir, with the comma between categories escaped so they stay in
        /// one RDN value.
        /// </summary>
        public static string GetBaseDn(string a_vdirDn, VDCCategory a_category)
        {
            if (IsUnknown(a_category))
            {
                return a_vdirDn;
            }

            string categories = ConcatenateCategories(a_category);
            return String.Format("class={0},{1}", categories, a_vdirDn);
        }

        private static bool IsUnknown(VDCCategory a_category)
        {
            return a_category == VDCCategory.Unknown;
        }

        private static string ConcatenateCategories(VDCCategory a_category)
        {
            var categories = String.Empty;

            // Each flag is tested on its own, so a combined category always lists its parts in the
            // fixed order common, private, public.
            if ((a_category & VDCCategory.Common) == VDCCategory.Common)
            {
                categories = "common";
            }

            if ((a_category & VDCCategory.Private) == VDCCategory.Private)
            {
                categories = AddCategory(categories, "private");
            }

            if ((a_category & VDCCategory.Public) == VDCCategory.Public)
            {
                categories = AddCategory(categories, "public");
            }
            return categories;
        }

        private static string AddCategory(string categories, string a_adapterClassification)
        {
            if (categories.Length > 0)
            {
                // The backslash keeps this separator from being read as the comma between RDNs
                // once the string is placed in the DN.
                categories += @"\,";
            }
            categories += a_adapterClassification;
            return categories;
        }

        /// <summary>
        /// Returns true in two cases. In the first, some URI has an empty value or Unknown kind,
        /// and those URIs are reported in a_invalid. In the second, all URIs are valid but some
        /// kind other than Mailto occurs more than once, and a_invalid is left empty. For example,
        /// two Tel URIs give true with no invalid entries, while two Mailto URIs give false.
        /// </summary>
        protected bool ExistsInvalidUris(ATUri[] a_uris, out List<ATUri> a_invalid)
        {
            a_invalid = a_uris.Where(x => string.IsNullOrEmpty(x.Value) || x.Kind == ATUri.UriKind.Unknown).ToList();
            if (a_invalid.Count > 0)
            {
                return true;
            }

            Dictionary<ATUri.UriKind, int> countUrisByKind = new Dictionary<ATUri.UriKind, int>();

            foreach (var uri in a_uris)
            {
                if (countUrisByKind.ContainsKey(uri.Kind))
                {
                    countUrisByKind[uri.Kind]++;
                }
                else
                {
                    countUrisByKind.Add(uri.Kind, 1);
                }
            }

            // Mailto is the only kind allowed several times; Tel and Tel_E164 count as different
            // kinds, so one of each passes.
            return countUrisByKind
                .Any(kvp => kvp.Key != ATUri.UriKind.Mailto && kvp.Value > 1);
        }

        /// <summary>
        /// Builds one line per invalid URI from the resource text, filled with its kind, original
        /// string and value; an empty list gives an empty string.
        /// </summary>
        protected string GetErrorMessageFromInvalidUris(List<ATUri> a_invalids)
        {
            var msg = new System.Text.StringBuilder();
            a_invalids.ForEach(x =>
                {
                    msg.Append(VDirCltResX.Ids_VDSearchInvalidAtUriArgument(
                        x.Kind,
                        x.OriginalString,
                        x.Value));
                    msg.AppendLine();
                });
            return msg.ToString();
        }

        /// <summary>
        /// A VDir URI is the DN of the entry itself, matching CreateRfcLdapDN, so only that base
        /// entry is read. Every other kind searches the whole subtree under the derived base.
        /// </summary>
        protected int GetScope(ATUri a_uri)
        {
            if (a_uri.Kind == ATUri.UriKind.VDir)
            {
                return Novell.Directory.Ldap.LdapConnection.SCOPE_BASE;
            }

            return Novell.Directory.Ldap.LdapConnection.SCOPE_SUB;
        }
    }
}
