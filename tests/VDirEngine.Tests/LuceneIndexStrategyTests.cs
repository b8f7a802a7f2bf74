using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Security;
using Novell.Directory.Ldap;
using Xunit;

namespace VDirEngine.Tests
{
    [Collection("VDirEngine")]
    public class LuceneIndexStrategyTests
    {
        internal static List<Dictionary<string, string>> SampleContacts()
        {
            return new List<Dictionary<string, string>>
            {
                new Dictionary<string, string> { { "Id", "1" }, { "LastName", "Meier" }, { "FirstName", "Hans" }, { "Company", "ACME" }, { "Phone", "+49 89 1234567" }, { "Mail", "hans.meier@acme.example" } },
                new Dictionary<string, string> { { "Id", "2" }, { "LastName", "Schulz" }, { "FirstName", "Erika" }, { "Company", "Beta GmbH" }, { "Phone", "+49 30 7654321" }, { "Mobile", "+49 171 5550001" } },
                new Dictionary<string, string> { { "Id", "3" }, { "LastName", "Wagner" }, { "FirstName", "Peter" }, { "Company", "Gamma AG" }, { "Phone", "+49 40 1112223" } },
            };
        }

        /// <summary>
        /// The cyclic-scan strategy (CS) of a local adapter indexes the given contacts into its
        /// Lucene index in a temp folder; its search worker finds them by a misspelt name (~=, a
        /// fuzzy query) and by a phone number in another notation (the number search rule).
        /// </summary>
        [Fact]
        public void IndexesContactsAndFindsThemByFuzzyNameAndNumber()
        {
            string localData = TestEnvironment.UseTempLocalData();
            VDTelephonyServices.Init(TestEnvironment.CreateClientConfig());
            TestContacts.Data = SampleContacts();

            var vdir = new VirtualDirectory(new VDDirectorySerial("LOCAL"));
            var adapter = new TestLocalAdapter(vdir);
            var serial = new TestLocalAdapterConfig(vdir).GetConfiguration();
            serial.Name = "Local";
            adapter.SetConfiguration(serial);
            adapter.BeginInitialize();
            adapter.Strategy.Activate();   // an empty index forces the first scan

            var watch = Stopwatch.StartNew();
            while (adapter.Strategy.LastIndexUpdate == null && watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                Thread.Sleep(100);
            }
            Assert.NotNull(adapter.Strategy.LastIndexUpdate);
            string adapterIndex = Assert.Single(Directory.GetDirectories(Path.Combine(localData, "CALBEREL", "LuceneIndex")));
            Assert.True(Directory.Exists(Path.Combine(adapterIndex, "Index")));

            Assert.Equal(3, Search(adapter, "(sn=*)").Count);

            var fuzzy = Search(adapter, "(sn~=Maier)");
            Assert.Equal(new[] { "1" }, fuzzy.Select(EntryId).ToArray());

            var byNumber = Search(adapter, "(telephoneNumber:1.3.6.1.4.1.453.33.333:=030 7654321)");
            Assert.Equal(new[] { "2" }, byNumber.Select(EntryId).ToArray());

            Assert.Empty(Search(adapter, "(sn~=Zimmermann)"));
            // An empty chat address beside a name in an OR leaves the name part in force.
            Assert.Equal(new[] { "1" }, Search(adapter, "(|(sn=Meier)(:1.3.6.1.4.1.453.33.337:=))").Select(EntryId).ToArray());

            adapter.Strategy.Deactivate();
            adapter.BeginDeinitialize();
        }

        /// <summary>
        /// An adapter started through its own start task, with no activating handler subscribed,
        /// becomes active together with its index strategy, whose first scan fills the index.
        /// </summary>
        [Fact]
        public void AdapterStartedWithoutActivatingHandlerIndexesItsContacts()
        {
            TestEnvironment.UseTempLocalData();
            VDTelephonyServices.Init(TestEnvironment.CreateClientConfig());
            TestContacts.Data = SampleContacts();

            var vdir = new VirtualDirectory(new VDDirectorySerial("LOCAL"));
            var adapter = new TestLocalAdapter(vdir);
            var serial = new TestLocalAdapterConfig(vdir).GetConfiguration();
            serial.Name = "Local";
            serial.Autostart = true;
            adapter.SetConfiguration(serial);
            adapter.ActiveTask = VDTask.StartUp;

            var watch = Stopwatch.StartNew();
            while (adapter.Strategy.LastIndexUpdate == null && watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(100);
            }
            Assert.Equal(VDAdapterState.Active, adapter.State);
            Assert.NotNull(adapter.Strategy.LastIndexUpdate);
            Assert.Equal(3, Search(adapter, "(sn=*)").Count);

            adapter.Strategy.Deactivate();
        }

        /// <summary>
        /// An index update that ends while a search hands out its hits does not cut that search
        /// short: it still reads every hit of the index it started on.
        /// </summary>
        [Fact]
        public void SearchReadsAllHitsWhileAnUpdateRefreshesTheIndex()
        {
            TestEnvironment.UseTempLocalData();
            VDTelephonyServices.Init(TestEnvironment.CreateClientConfig());
            TestContacts.Data = SampleContacts();

            var vdir = new VirtualDirectory(new VDDirectorySerial("LOCAL"));
            var adapter = new TestLocalAdapter(vdir);
            var serial = new TestLocalAdapterConfig(vdir).GetConfiguration();
            serial.Name = "Local";
            adapter.SetConfiguration(serial);
            adapter.BeginInitialize();
            adapter.Strategy.Activate();

            var watch = Stopwatch.StartNew();
            while (adapter.Strategy.LastIndexUpdate == null && watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                Thread.Sleep(100);
            }
            Assert.NotNull(adapter.Strategy.LastIndexUpdate);

            var worker = adapter.IndexStrategy.GetSearchWorker();
            int hits = 0;
            worker.OnNewResult += (w, entry) =>
            {
                if (Interlocked.Increment(ref hits) > 1) return;
                // A new scan of the source ends and refreshes the index before the next hit is read.
                var lastUpdate = adapter.Strategy.LastIndexUpdate;
                adapter.Strategy.UpdateIndex();
                var scan = Stopwatch.StartNew();
                while (adapter.Strategy.LastIndexUpdate == lastUpdate && scan.Elapsed < TimeSpan.FromSeconds(20))
                {
                    Thread.Sleep(20);
                }
            };
            worker.Execute(new List<RfcSearchRequest> { new RfcSearchRequest(adapter.DN, LdapConnection.SCOPE_SUB, LdapSearchConstraints.DEREF_ALWAYS, 0, 30, false,
                                                                             new RfcFilter("(sn=*)"), new[] { "sn" }, VDPrincipal.Anonymous, adapter.DialParamGuid) });
            watch.Restart();
            while (worker.State == VDSearchWorker_State.Working && watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(20);
            }
            Assert.Equal(3, hits);
            Assert.Equal(string.Empty, worker.GetErrorMsg());

            adapter.Strategy.Deactivate();
            adapter.BeginDeinitialize();
        }

        internal static List<RfcSearchResultEntry> Search(VDAdapterBase a_adapter, string a_filter)
        {
            var results = new List<RfcSearchResultEntry>();
            var worker = a_adapter.IndexStrategy.GetSearchWorker();
            worker.OnNewResult += (w, entry) => { lock (results) results.Add(entry); };
            var request = new RfcSearchRequest(a_adapter.DN, LdapConnection.SCOPE_SUB, LdapSearchConstraints.DEREF_ALWAYS, 0, 30, false,
                                               new RfcFilter(a_filter), new[] { "sn", "givenName", "telephoneNumber", "company" },
                                               VDPrincipal.Anonymous, a_adapter.DialParamGuid);
            worker.Execute(new List<RfcSearchRequest> { request });
            // The worker searches on a pool thread and reports the end through its state.
            var watch = Stopwatch.StartNew();
            while (worker.State == VDSearchWorker_State.Working && watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(20);
            }
            return results;
        }

        /// <summary>
        /// The CS index answers with the entries' DNs (entryID=..., below the adapter); the adapter
        /// reads the data of each entry from its source.
        /// </summary>
        internal static string EntryId(RfcSearchResultEntry a_entry) => a_entry.objectName.GetRDNList()[0].Value;

        internal static string Value(RfcSearchResultEntry a_entry, string a_attribute)
        {
            return a_entry.TryGetValue(a_attribute, out CALBEREL.Atlas.VDir.Mapping.IVDValue value) ? value.GetStringValue(0) : null;
        }
    }
}
