/*
 * Turns search URIs and full-text values into LDAP filters for VDir searches. Each URI kind
 * becomes an extensible match with its own matching-rule OID, applied to the backend attributes
 * mapped from the request's search fields, or to no named attribute when there are none. Several
 * URIs are joined under one OR group, or one AND group when the request asks for and-combination.
 * Phone numbers are normalized before matching, user GUIDs become an escaped entryID equality, and
 * VDir URIs match any object. Unless the low match-mode bits say to ignore data source priority,
 * the result is ANDed with a best-priority modifier match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.ExternalProcess;
using static CALBEREL.Atlas.Security.ATAuthenticationServices;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.Filter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.VDSearchService
{
    public class RfcFilterBuilder
    {
        /// <summary>
        /// Only the low four bits of MatchMode are compared with IgnoreDataSourcePriority, so flags
        /// outside these bits don't change whether the best-match filter is skipped.
        /// </summary>
        private const int BestMatchModeMask = 0x0F;

        public RfcFilter CreateFilterForUris(ATUri[] a_uris, VDEndpointBase a_endpoint, VDCRequest a_request)
        {
            // The and-condition selects the AndRule for the outer nested filter; the or-condition, or
            // no condition (VDCRequest's default), selects the OrRule.
            var useOrCondition = (a_request.MatchMode & VDCMatchMode.AndUriCombination) != VDCMatchMode.AndUriCombination;
            // A single URI gets no wrapping group and its filter stands alone; two or more are
            // nested under the OR or AND chosen above.
            var multiValueSearch = a_uris.Length > 1;
            var filter = new RfcFilter();
            if (multiValueSearch)
            {
                filter.startNestedFilter(useOrCondition ? Rfc2251AssertionType.LDAP_FILTER_OR : Rfc2251AssertionType.LDAP_FILTER_AND);
            }

            // Stays false when only VDir URIs, or kinds without a case below, are given, and then
            // no best-match modifier is added.
            var ruleFound = false;

            foreach (var uri in a_uris)
            {
                switch (uri.Kind)
                {
                    // All phone kinds share the same number normalization and matching rule, and
                    // they use uri.Number rather than the raw value.
                    case ATUri.UriKind.Tel:
                    case ATUri.UriKind.Tel_E164:
                    case ATUri.UriKind.Tel_Hash:
                    case ATUri.UriKind.Tel_Internal:
                        filter.AppendRfcFilter(CreateFilterByPhoneNumber(a_endpoint, a_request, uri.Number));
                        ruleFound = true;
                        break;

                    case ATUri.UriKind.XMPP:
                        // With the IMAddress flag set, XMPP, mailto and SIP addresses all use one
                        // shared matching rule instead of their kind-specific one.
                        filter.AppendRfcFilter((a_request.MatchMode & VDCMatchMode.IMAddress) == VDCMatchMode.IMAddress
                                                   ? CreateFilterByImSearch(a_endpoint, a_request, BuildSearchableUri(uri))
                                                   : CreateFilterByXmpp(a_endpoint, a_request, BuildSearchableUri(uri)));
                        ruleFound = true;
                        break;

                    case ATUri.UriKind.Mailto:
                        filter.AppendRfcFilter((a_request.MatchMode & VDCMatchMode.IMAddress) == VDCMatchMode.IMAddress
                                                   ? CreateFilterByImSearch(a_endpoint, a_request, BuildSearchableUri(uri))
                                                   : CreateFilterByEmail(a_endpoint, a_request, BuildSearchableUri(uri)));
                        ruleFound = true;
                        break;

                    case ATUri.UriKind.Sip:
                    case ATUri.UriKind.Sip_Secure:
                        filter.AppendRfcFilter((a_request.MatchMode & VDCMatchMode.IMAddress) == VDCMatchMode.IMAddress
                                                   ? CreateFilterByImSearch(a_endpoint, a_request, BuildSearchableUri(uri))
                                                   : CreateFilterBySip(a_endpoint, a_request, BuildSearchableUri(uri)));
                        ruleFound = true;
                        break;

                    case ATUri.UriKind.UserGuid:
                        // The user GUID value is compared with entryID directly, and search fields
                        // play no part.
                        filter.AppendRfcFilter(CreateFilterByEntryId(a_request, uri.Value));
                        ruleFound = true;
                        break;

                    case ATUri.UriKind.VDir:
                        // Matches every entry; the base DN and base scope derived from the VDir
                        // URI do the actual selecting.
                        filter.AppendRfcFilter(CreateFilterByDistinguishedName());
                        break;
                }
            }

            if (multiValueSearch)
            {
                filter.endNestedFilter(useOrCondition ? Rfc2251AssertionType.LDAP_FILTER_OR : Rfc2251AssertionType.LDAP_FILTER_AND);
            }

            if (ruleFound)
            {
                filter = AddBestMatch(a_request, filter);
            }

            return filter;
        }

        private string BuildSearchableUri(ATUri a_uri)
        {
            return a_uri.UserInfo + "@" + a_uri.Host;
        }

        /// <summary>
        /// Resolves VDC field names to backend attribute IDs through the commander mapping,
        /// skipping unmapped names and keeping each ID once, in first-seen order.
        /// </summary>
        private List<String> GetMappedVDirAttributesByVdcAttributes(
            VDEndpointBase a_endpoint,
            IEnumerable<string> a_vdcSearchFields)
        {
            List<string> vdirAttributes = new List<string>();
            foreach (var vdcAttr in a_vdcSearchFields)
            {
                VDMappingEntry mappingColumns;
                if (a_endpoint.Mapping[VDirModeServices.GetEndpointServices().CommanderMappingKey].TryGetMappingEntry(vdcAttr, out mappingColumns))
                {
                    mappingColumns.Source.ToList().ForEach(
                        src =>
                        {
                            if (!vdirAttributes.Contains(src.ID.ToString()))
                            {
                                vdirAttributes.Add(src.ID.ToString());
                            }
                        });
                }
            }

            return vdirAttributes;
        }

        private RfcFilter CreateFilterByPhoneNumber(VDEndpointBase a_endpoint, VDCRequest a_request, String a_searchValue)
        {
            string searchValue = GetPreparedPhoneNumber(a_endpoint, a_searchValue);

            RfcFilter filter = new RfcFilter();
            AddMatchToFilter(filter, a_endpoint, a_request, "1.3.6.1.4.1.453.33.333", searchValue);

            return filter;
        }

        /// <summary>
        /// Prefers the canonical form from the call-number service. If no valid service exists or
        /// formatting throws, the exception is dropped and the number from GetCallNumber is used,
        /// converted further only under the condition below.
        /// </summary>
        private String GetPreparedPhoneNumber(VDEndpointBase a_endpoint, String a_searchValue)
        {
            var cno = new ATTCallNumber(a_searchValue);

            string compactForm = null;
            if (cno.HasValidCnoService)
            {
                try
                {
                    compactForm = cno.GetCallNumber(enumCallNumberFormat.CNFMT_CANONICAL);
                }
                catch (Exception)
                {
                }
            }

            if (compactForm == null)
            {
                var international = cno.GetCallNumber();
                if (ATProcessInfo.IsClientProcess || !a_endpoint.DialParamGuid.IsEmptyGuid)
                {
                    // If VDC or non-local endpoint (DialParamGuid set), the number is converted with the dial parameters of that endpoint
                    international = VDTelephonyServices.Cno2International(a_endpoint.DialParamGuid, international);
                }
                return international;
            }

            return compactForm;
        }

        /// <summary>
        /// Search fields decide the shape of the match: with them, an OR group holding one match
        /// per mapped attribute; without them, a single match with no attribute name.
        /// </summary>
        private void AddMatchToFilter(
            RfcFilter a_filter,
            VDEndpointBase a_endpoint,
            VDCRequest a_request,
            string a_matchingRuleId,
            string a_searchValue)
        {
            if (a_request.AreSearchFieldsDefined())
            {
                AddMatchToFilterToSearchInSearchFields(a_filter,
                                                        a_endpoint,
                                                        a_request,
                                                        a_matchingRuleId,
                                                        a_searchValue);
            }
            else
            {
                AddMatchToFilterToSearchInAllFields(a_filter,
                                                    a_matchingRuleId,
                                                    a_searchValue);
            }
        }

        private void AddMatchToFilterToSearchInSearchFields(
            RfcFilter a_filter,
            VDEndpointBase a_endpoint,
            VDCRequest a_request,
            string a_matchingRuleId,
            string a_searchValue)
        {
            // The request holds VDC names, so they must first be mapped to backend attributes. For
            // example, fields mapped to attributes a and b give an OR of the matching rule on a
            // and on b, each with the same value.
            var fields = GetMappedVDirAttributesByVdcAttributes(a_endpoint, a_request.SearchFields);
            a_filter.startNestedFilter(Rfc2251AssertionType.LDAP_FILTER_OR);
            // Search for every attribute specified in the request
            foreach (var field in fields)
            {
                a_filter.addExtensibleMatch(a_matchingRuleId, field, a_searchValue, false);
            }
            a_filter.endNestedFilter(Rfc2251AssertionType.LDAP_FILTER_OR);
        }

        private void AddMatchToFilterToSearchInAllFields(
            RfcFilter a_filter,
            string a_matchingRuleId,
            string a_searchValue)
        {
            // Search in all fields
            a_filter.addExtensibleMatch(a_matchingRuleId, null, a_searchValue, false);
        }

        private RfcFilter CreateFilterByXmpp(VDEndpointBase a_endpoint, VDCRequest a_request, String a_xmppAddress)
        {
            RfcFilter filter = new RfcFilter();
            AddMatchToFilter(filter, a_endpoint, a_request, "1.3.6.1.4.1.453.33.337", a_xmppAddress);
            return filter;
        }

        private RfcFilter CreateFilterByEmail(VDEndpointBase a_endpoint, VDCRequest a_request, String a_emailAddress)
        {
            RfcFilter filter = new RfcFilter();
            AddMatchToFilter(filter, a_endpoint, a_request, "1.3.6.1.4.1.453.33.339", a_emailAddress);
            return filter;
        }

        private RfcFilter CreateFilterByImSearch(VDEndpointBase a_endpoint, VDCRequest a_request, String a_imAddress)
        {
            RfcFilter filter = new RfcFilter();
            AddMatchToFilter(filter, a_endpoint, a_request, "1.3.6.1.4.1.453.33.340", a_imAddress);
            return filter;
        }

        private RfcFilter CreateFilterBySip(VDEndpointBase a_endpoint, VDCRequest a_request, String a_sipAddress)
        {
            RfcFilter filter = new RfcFilter();
            AddMatchToFilter(filter, a_endpoint, a_request, "1.3.6.1.4.1.453.33.338", a_sipAddress);
            return filter;
        }

        private RfcFilter CreateFilterByEntryId(VDCRequest a_request, String a_intUserGuid)
        {
            return new RfcFilter(CreateFilterStringToCompareEntryId(a_intUserGuid));
        }

        private String CreateFilterStringToCompareEntryId(String a_intUserGuid)
        {
            return "(entryID=" + EscapeFilterValue(a_intUserGuid) + ")";
        }

        /// <summary>
        /// Hex-escapes the characters that are special in LDAP filter strings, so a*b(c) becomes
        /// a\2ab\28c\29 and the GUID value cannot add wildcards or close the entryID term early. A
        /// null value is returned unchanged.
        /// </summary>
        private static string EscapeFilterValue(string a_value)
        {
            if (a_value == null)
            {
                return a_value;
            }

            var escaped = new System.Text.StringBuilder(a_value.Length);
            foreach (char c in a_value)
            {
                switch (c)
                {
                    case '\\': escaped.Append(@"\5c"); break;
                    case '*': escaped.Append(@"\2a"); break;
                    case '(': escaped.Append(@"\28"); break;
                    case ')': escaped.Append(@"\29"); break;
                    case '\0': escaped.Append(@"\00"); break;
                    default: escaped.Append(c); break;
                }
            }
            return escaped.ToString();
        }

        private RfcFilter CreateFilterByDistinguishedName()
        {
            return new RfcFilter("(objectClass=*)");
        }

        /// <summary>
        /// Full-text search applies one matching rule to the given value and always goes through
        /// the best-match check. URI filters, by contrast, go through that check only when a
        /// recognized kind was found.
        /// </summary>
        public RfcFilter CreateFilterForFulltextSearch(
            string a_searchValue,
            VDEndpointBase a_endpoint,
            VDCRequest a_request)
        {
            RfcFilter filter = new RfcFilter();
            AddMatchToFilter(filter, a_endpoint, a_request, "1.3.6.1.4.1.453.33.334", a_searchValue);
            filter = AddBestMatch(a_request, filter);

            return filter;
        }

        /// <summary>
        /// Builds a new filter of the form (&amp;(given filter)(best-priority modifier)) around the
        /// given one. When data source priority is to be ignored, the given filter is returned
        /// unchanged.
        /// </summary>
        private RfcFilter AddBestMatch(VDCRequest a_request, RfcFilter a_filterToExtend)
        {
            if (((int)a_request.MatchMode & BestMatchModeMask) == (int)VDCMatchMode.IgnoreDataSourcePriority)
            {
                return a_filterToExtend;
            }

            var filter = new RfcFilter();
            filter.startNestedFilter(Rfc2251AssertionType.LDAP_FILTER_AND);
            filter.AppendRfcFilter(a_filterToExtend);
            filter.addExtensibleMatch("1.3.6.1.4.1.453.33.335", null, VDSearchModifierFilterHelper.BestPrioModifier, false);
            filter.endNestedFilter(Rfc2251AssertionType.LDAP_FILTER_AND);
            return filter;
        }
    }
}
