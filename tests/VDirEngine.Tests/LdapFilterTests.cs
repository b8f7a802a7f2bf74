/*
 * Tests the LDAP layer under the search engine: filters parsed from and written back to their
 * string form, filters built for URI searches, relative names below a DN, results cut by a search
 * modifier, and BER encoding and decoding of a sort control and a result entry. Each test builds
 * its own inputs and shares no state with the others.
 */
using System.Collections.Generic;
using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Filter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.VDSearchService;
using Novell.Directory.Ldap.Asn1;
using Xunit;

namespace VDirEngine.Tests
{
    public class LdapFilterTests
    {
        /// <summary>
        /// A filter string with escapes, substrings, NOT and an extensible match, extended by the search modifier
        /// as the job factory does it, keeps its string form (the form it travels in) and the modifier is found
        /// again.
        /// </summary>
        [Fact]
        public void FilterStringKeepsItsFormWithSearchModifier()
        {
            // The input covers an escaped asterisk (\2a), an approximate match, a presence test
            // under NOT and an extensible match with a matching-rule OID.
            var parsed = new RfcFilter(@"(&(|(sn=M\2a*er)(cn~=Meyer))(!(mail=*))(telephoneNumber:1.3.6.1.4.1.453.33.333:=+49 89 1234))");
            var filter = new RfcFilter();
            // startNestedFilter and endNestedFilter are called as a pair with the same type, so
            // both appended filters land inside one AND group.
            filter.startNestedFilter(Rfc2251AssertionType.LDAP_FILTER_AND);
            filter.AppendRfcFilter(parsed);
            filter.AppendRfcFilter(VDSearchModifierFilterHelper.CreateSearchModifierFilter(VDSearchModifierFilterHelper.CreateBestPrioModifier(5)));
            filter.endNestedFilter(Rfc2251AssertionType.LDAP_FILTER_AND);

            // Parsing the written string again stands for the filter arriving on the other side.
            // The expected text shows the outer AND holding the parsed AND and the modifier,
            // written as an extensible match with no attribute.
            var received = new RfcFilter(filter.filterToString());

            Assert.Equal(@"(&(&(|(sn=M\2a*er)(cn~=Meyer))(!(mail=*))(telephoneNumber:1.3.6.1.4.1.453.33.333:=+49 89 1234))(:1.3.6.1.4.1.453.33.335:=BestPrio5))",
                         received.filterToString());
            // The modifier is found by its matching-rule OID, and its value is the text that
            // CreateBestPrioModifier(5) produced.
            Assert.Equal("BestPrio5", received.GetExtensibleMatch("1.3.6.1.4.1.453.33.335")[0].AssertionValue);
            // An empty string gives an empty filter, while an unclosed parenthesis throws
            // FormatException.
            Assert.True(new RfcFilter("").IsFilterEmpty());
            Assert.Throws<System.FormatException>(() => new RfcFilter("(&(cn=a)"));
        }

        /// <summary>
        /// Several URIs searched with the or-condition give an OR group of their filters.
        /// </summary>
        [Fact]
        public void UrisSearchedWithTheOrConditionGiveAnOrGroup()
        {
            ATGuid first = ATGuid.NewGuid(), second = ATGuid.NewGuid();
            // OrUriCombination joins the URIs with OR, and each user GUID becomes an entryID
            // equality.
            var request = new SearchRequest { MatchMode = VDCMatchMode.OrUriCombination | VDCMatchMode.IgnoreDataSourcePriority };

            RfcFilter filter = new RfcFilterBuilder().CreateFilterForUris(new[] { ATUri.FromUserGuid(first), ATUri.FromUserGuid(second) }, null, request);

            Assert.Equal("(|(entryID=" + first + ")(entryID=" + second + "))", filter.filterToString());
        }

        [Fact]
        public void RelativeNamesOfAnEntryBelowTheAdapter()
        {
            // The adapter value "A,B" holds a comma. The string DN written below escapes it as
            // A\,B and writes the type in upper case, yet it still counts as an ancestor.
            var adapterDn = new RfcLdapDN(new RfcLdapDN("vdir", "default", true), "adapter", "A,B", true);
            var entryDn = new RfcLdapDN(adapterDn, "entryID", "0x1F", true);

            List<Novell.Directory.Ldap.Utilclass.RDN> below = entryDn.GetRelativeRDNList(new RfcLdapDN(@"ADAPTER=A\,B,vdir=default"));

            Assert.Equal("entryID", below[0].Type);
            Assert.Equal("0x1F", below[0].Value);
            // Asked of one of the DN's own ancestors, the result is an empty list; asked of an
            // unrelated DN, it is null.
            Assert.Empty(new RfcLdapDN("vdir=default").GetRelativeRDNList(adapterDn));
            Assert.Null(new RfcLdapDN("vdir=other").GetRelativeRDNList(adapterDn));
        }

        /// <summary>
        /// The best-priority modifier keeps the entries with the lowest priority value.
        /// </summary>
        [Fact]
        public void BestPrioKeepsTheBestEntries()
        {
            var entries = new List<RfcSearchResultEntry>();
            // Priorities are compared as numbers: BestPrio2 keeps 3 and 50. Compared as strings,
            // "100" and "3" would come first.
            foreach (string priority in new[] { "100", "3", "50" })
            {
                var attributes = new RfcPartialAttributeList(1);
                attributes.add(new RfcPartialAttribute("priority", priority));
                entries.Add(new RfcSearchResultEntry(new RfcLdapDN("entryID=" + priority), attributes));
            }

            List<RfcSearchResultEntry> best = VDSearchModifierFilterHelper.ModifyResults("BestPrio2", entries);

            Assert.Equal(new[] { "entryID=3", "entryID=50" }, best.ConvertAll(e => e.objectName.stringValue()));
        }

        /// <summary>
        /// A sort response encoded as BER is decoded again; a search result entry from an external process
        /// decodes into its attributes.
        /// </summary>
        [Fact]
        public void BerEncodingRoundTrips()
        {
            var response = new RfcSortResponse(RfcSortResponse.UnwillingToPerform);
            // The control value holds the response as BER bytes, and building from the OID and
            // those bytes gives the result code back.
            var decoded = new RfcSortResponse(RfcSortResponse.ResponseOID, false, response.ControlValue.byteValue());
            Assert.Equal(RfcSortResponse.UnwillingToPerform, decoded.ResultCode);

            var values = new Asn1SetOf();
            values.add(new Asn1OctetString("Meyer"));
            var attribute = new Asn1Sequence();
            attribute.add(new Asn1OctetString("sn"));
            attribute.add(values);
            var attributes = new Asn1SequenceOf();
            attributes.add(attribute);
            var entry = new Asn1Sequence();
            entry.add(new Asn1OctetString("entryID=7,adapter=AD,vdir=default"));
            entry.add(attributes);
            // Application tag 4, constructed, wraps the entry: a sequence of the DN and a sequence
            // of (type, set of values) pairs.
            var tagged = new Asn1Tagged(new Asn1Identifier(Asn1Identifier.APPLICATION, true, 4), entry, false);

            RfcSearchResultEntry result = new RfcSearchResultEntryDecoder().Decode(SupportClass.ToByteArray(tagged.getEncoding(new LBEREncoder())));

            Assert.Equal("entryID=7,adapter=AD,vdir=default", result.objectName.stringValue());
            CALBEREL.Atlas.VDir.Mapping.IVDValue sn;
            // The lookup uses "SN" although the entry was encoded with "sn".
            Assert.True(result.TryGetValue("SN", out sn));
            Assert.Equal("Meyer", sn.GetStringValue(0));
        }
    }
}
