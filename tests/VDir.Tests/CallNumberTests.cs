/*
 * Checks the call-number lookup of VDServices against an endpoint object registered with the
 * loader under VDir / VDEndpointXPSMediatorProxy. The nested endpoint class records every query it
 * receives and answers from in-memory records. That lets the test read the returned records and
 * also inspect which queries reached the directory. The registration is shared loader state and is
 * cleared again in the finally block.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Loader;
using CALBEREL.Atlas.Query;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Mapping;
using Xunit;

namespace VDir.Tests
{
    public class CallNumberTests
    {
        /// <summary>
        /// The XPS endpoint of the server's VDir for the test: answers phone-number queries from its
        /// records.
        /// </summary>
        private class XpsEndpointStandIn : IVDEndpointXPS
        {
            /// <summary>
            /// Each record maps directory attribute names to string values. A record matches when
            /// one of the queried attributes holds exactly the searched call number.
            /// </summary>
            public readonly List<Dictionary<string, string>> Records = new List<Dictionary<string, string>>();
            /// <summary>
            /// Every query passed to the result-list overload of SyncQuery, in call order, so the
            /// test can count how many lookups reached the directory.
            /// </summary>
            public readonly List<ATQuery> Queries = new List<ATQuery>();

            public int SyncQuery(string a_endpointName, ATQuery a_query, out List<VDRecord> a_results)
            {
                Queries.Add(a_query);
                // The filter is taken either as an OR whose operands are all phone-number elements
                // or as a single phone-number element. Both shapes become one list to test the
                // records against.
                var filters = a_query.Filter is ATQueryElementOr or ? or.Operands.Cast<ATQueryElementPhoneNumber>() : new[] { (ATQueryElementPhoneNumber)a_query.Filter };
                // Matching is a plain string comparison with the number's GetCallNumber() text,
                // without normalising. Searching +4917012345 over telephoneNumber and mobile finds
                // record 1 through mobile, while record 2 has no mobile and a different
                // telephoneNumber.
                a_results = Records.Where(r => filters.Any(f => r.TryGetValue(f.Attribute, out var number) && number == ((ATTCallNumber)f.PhoneNumber).GetCallNumber()))
                    .Select(r =>
                    {
                        var record = new VDRecord();
                        // Every key-value pair is copied as a VDValue, so a result carries entryID
                        // and sn as well as the numbers.
                        r.ToList().ForEach(kv => record.AddValue(new VDValue(kv.Key, kv.Value)));
                        return record;
                    }).ToList();
                return 0;
            }

            public int SyncQuery(string a_endpointName, ATQuery a_query, out DataTable a_table) { a_table = null; return 1; }
            public int QueryForAsynchronousSearch(string a_endpointName, ATGuid a_queryKey, ATQuery a_query, VDServices.VDContactsFoundDelegate a_callbackContactsFound, VDServices.VDSearchFinishedDelegate a_callbackSearchFinished) => 1;
            public ArrayList GetAvailableAdapterNames(string a_endpointName, ATQuery a_query) => new ArrayList();
            public List<IVDCAdapter> GetAvailableAdapters(string a_endpointName, ATQuery a_query) => new List<IVDCAdapter>();
            public IVDCAdapter GetAdapter(string a_endpointName, ATQuery a_query, string a_adapterDN) => null;
            public SortedList<string, System.Tuple<string, string>> GetAvailableAdapterInfos(string a_endpointName, ATQuery a_query) => new SortedList<string, System.Tuple<string, string>>();
            public bool TryIsActive(string a_endpointName, out bool a_isActive) { a_isActive = true; return true; }
        }

        [Fact]
        public void CallNumberLookupFindsTheKnownNumberOnly()
        {
            var endpoint = new XpsEndpointStandIn();
            endpoint.Records.Add(new Dictionary<string, string> { { "entryID", "1" }, { "sn", "Meier" }, { "mobile", "+4917012345" } });
            endpoint.Records.Add(new Dictionary<string, string> { { "entryID", "2" }, { "sn", "Huber" }, { "telephoneNumber", "+4989777" } });
            ATLoaderServices.RegisterObject("VDir", "VDEndpointXPSMediatorProxy", endpoint);
            try
            {
                var fields = new[] { "telephoneNumber", "mobile" };
                var user = ATGuid.NewGuid();

                Assert.Equal(0, VDServices.QueryCallNumber(new VDQueryCallNumber(new ATTCallNumber("+4917012345"), false, user, fields), out var known));
                Assert.Equal("Meier", Assert.Single(known)["sn"].GetStringValue(0));
                // Searched in both fields for the best-priority matches of this user.
                var query = endpoint.Queries.Single();
                Assert.Equal(user, query.UserGuid);
                Assert.Contains("BestPrio1", query.SearchModifiers);

                Assert.Equal(0, VDServices.QueryCallNumber(new VDQueryCallNumber(new ATTCallNumber("+4930999"), true, user, fields), out var unknown));
                Assert.Empty(unknown);

                // A number that is no telephone number never reaches the directory.
                Assert.Equal(0, VDServices.QueryCallNumber(new VDQueryCallNumber(new ATTCallNumber("not a number"), true, user, fields), out var invalid));
                Assert.Empty(invalid);
                // Only the first two lookups reached the endpoint; the text that is no number
                // returned an empty result without a third query.
                Assert.Equal(2, endpoint.Queries.Count);
            }
            finally
            {
                // Registering null removes the endpoint again even when an assert above has
                // failed.
                ATLoaderServices.RegisterObject("VDir", "VDEndpointXPSMediatorProxy", null);
            }
        }
    }
}
