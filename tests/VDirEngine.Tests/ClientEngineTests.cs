using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.DirectorySearchClient;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.Endpoint.Commander;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.VDSearchService;
using Unity;
using Xunit;

namespace VDirEngine.Tests
{
    [Collection("VDirEngine")]
    public class ClientEngineTests
    {
        /// <summary>
        /// The client program starts the engine through the contact search (094): its VDirClient
        /// configuration is served by the factory that MEF finds in VDirClientSearch.dll, which
        /// builds the engine (directory LOCAL, the stored local adapter, the COMMANDER endpoint).
        /// A full-text search and a search by phone number return the local adapter's contacts in
        /// the fields of the COMMANDER endpoint's mapping; the adapter's statistic counts them.
        /// </summary>
        [Fact]
        public void ClientEngineFindsLocalContactsThroughTheCommanderEndpoint()
        {
            string localData = TestEnvironment.UseTempLocalData();
            TestEnvironment.UseTestModeClientModule();
            TestContacts.Data = LuceneIndexStrategyTests.SampleContacts();

            // The stored configuration of the local adapter, as the client keeps it.
            var adapterId = ATGuid.NewGuid();
            string configDirectory = Path.Combine(localData, "CALBEREL", "VDirClient");
            Directory.CreateDirectory(configDirectory);
            foreach (var stored in new[] { Tuple.Create(adapterId, "Local", "Lokale Kontakte", "private"), Tuple.Create(ATGuid.NewGuid(), "Other", "Andere", "other") })
            {
                File.WriteAllText(Path.Combine(configDirectory, stored.Item1 + ".xml"),
                    new XElement("Configuration",
                        new XElement("Datasource", new XAttribute("type", TestLocalAdapter.Type),
                            new XElement("Name", stored.Item2),
                            new XElement("Displayname", stored.Item3),
                            new XElement("Autostart", "true"),
                            new XElement("AdapterClassification", stored.Item4))).ToString());
            }

            VDClientConfig config = TestEnvironment.CreateClientConfig();
            using (var search = new ContactSearch())
            {
                Assert.True(search.Init(new List<VDCConfig> { config }, new UnityContainer()),
                            string.Join("; ", search.InitErrors.Select(e => e.Value.ToString())));
                Assert.NotNull(config.VDirAdminConfig);   // what the address-book settings use

                var adapters = search.GetAdaptersAsync().Result;
                Assert.Contains(adapters, a => a.Name == "Lokale Kontakte");
                // An address book outside the three classifications is a group, which searches over all
                // categories leave out.
                Assert.Equal(VDCCategory.Group, adapters.Single(a => a.Name == "Andere").Category);

                var full = new SearchRequest { RequestMode = VDCRequestMode.Full };
                VDCSearchResponse byText = WaitForContacts(() => search.SearchFulltextAsync("Schulz", full).Result);
                VDCContact erika = Assert.Single(byText.Contacts);
                Assert.Equal("Erika", erika.GetData("givenName").GetValueOrDefault((string)null, VDCStringDisplay.Native));
                Assert.Equal("Beta GmbH", erika.GetData("company").GetValueOrDefault((string)null, VDCStringDisplay.Native));

                VDCSearchResponse byNumber = search.SearchAsync(new ATUri("089 1234567", ATUri.UriKind.Tel), full).Result;
                VDCContact hans = Assert.Single(byNumber.Contacts);
                Assert.Equal("Meier", hans.GetData("sn").GetValueOrDefault((string)null, VDCStringDisplay.Native));

                // The adapter's search statistic counts the contacts its searches found.
                ATGuid vdirId = config.VDirAdminConfig.GetVDirGuids().Cast<ATGuid>().First();
                VDSearchStatistic statistic = config.VDirAdminConfig.GetAdapter(vdirId, adapterId).GetSearchStatistic();
                Assert.True(statistic.ResultCount >= 2, "results counted: " + statistic.ResultCount);
            }
        }

        /// <summary>
        /// A search cancelled before the job manager has handed it its queue item is taken out of the queue and
        /// finished as soon as the item arrives, rather than run later and left waiting for its time limit.
        /// </summary>
        [Fact]
        public void SearchCancelledBeforeItsQueueItemIsAssignedLeavesTheQueueAndFinishes()
        {
            var vdir = new VirtualDirectory(new VDDirectorySerial("LOCAL"));
            var job = new SearchJobAdapter(vdir, new RfcSearchRequest(vdir.DN, 1, 3, 0, 30, false, new RfcFilter("(objectClass=*)"), new[] { "1.1" }, null, ATGuid.Empty), VDCProvider.VDir);
            var queueItem = new QueueItem();
            // The job manager hands the item over only after the cancel has found none.
            var cancelPending = typeof(VDJobSearch).GetField("m_cancelPending", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            System.Threading.Tasks.Task.Run(() =>
            {
                while (!(bool)cancelPending.GetValue(job)) System.Threading.Thread.Sleep(1);
                System.Threading.Thread.Sleep(50);
                job.JobManager_QueueItem = queueItem;
            });
            job.Cancel();
            Assert.True(queueItem.Cancelled);
            Assert.True(job.FinishedNotification.WaitOne(0));
        }

        /// <summary>
        /// Cancelling a search the directory refused to queue (here: not started) returns.
        /// </summary>
        [Fact]
        public void SearchRefusedByTheDirectoryCanBeCancelled()
        {
            var vdir = new VirtualDirectory(new VDDirectorySerial("LOCAL"));
            var job = new SearchJobAdapter(vdir, new RfcSearchRequest(vdir.DN, 1, 3, 0, 30, false, new RfcFilter("(objectClass=*)"), new[] { "1.1" }, null, ATGuid.Empty), VDCProvider.VDir);
            Assert.ThrowsAny<Exception>(() => vdir.AddJob(job));
            Assert.True(System.Threading.Tasks.Task.Run(() => job.Cancel()).Wait(5000));
        }

        /// <summary>
        /// A full request also asks for the attributes the engine itself needs, such as editInfo, where
        /// the endpoint's mapping has no entry for them.
        /// </summary>
        [Fact]
        public void FullRequestAsksForTheInternalAttributesTheMappingLacks()
        {
            TestEnvironment.UseTestModeClientModule();
            VDTelephonyServices.Init(TestEnvironment.CreateClientConfig());
            var configuration = new Configuration(VDConfigSchema.DefaultSchema);
            configuration.Mapping.RemoveMappingEntry("editInfo");
            var endpoint = new VDEndpointCommander(new VirtualDirectory(new VDDirectorySerial("LOCAL")));
            endpoint.SetConfiguration(configuration.Serialize());
            Assert.Contains("editInfo", new JobFactory().Attributes(new SearchRequest { RequestMode = VDCRequestMode.Full }, endpoint));
        }

        private sealed class JobFactory : JobFactoryBase
        {
            public List<string> Attributes(VDCRequest a_request, VDEndpointBase a_endpoint) => GetRequestedVDirAttributes(a_request, a_endpoint);
        }

        private sealed class QueueItem : IATWorkRequest
        {
            public bool Cancelled;
            public bool Cancel() => Cancelled = true;
        }

        /// <summary>
        /// The adapter indexes in the background after it is created; searches are repeated until
        /// the index has been filled.
        /// </summary>
        private static VDCSearchResponse WaitForContacts(Func<VDCSearchResponse> a_search)
        {
            VDCSearchResponse response = null;
            for (int i = 0; i < 60; i++)
            {
                response = a_search();
                if (response.Contacts.Count > 0)
                {
                    break;
                }
                System.Threading.Thread.Sleep(250);
            }
            return response;
        }
    }
}
