using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.DirectorySearch;
using CALBEREL.Atlas.VDir.DirectorySearchClient;
using Unity;
using VDirClientAdapterMAPIProcess;
using Xunit;

namespace MapiAdapters.Tests
{
    [Collection("Registry")]
    public class ContactSearchTests
    {
        /// <summary>
        /// The client model (113) starts the contact search with its VDirClient configuration that connects to the
        /// default Outlook contacts folder: the client engine creates the default Outlook contacts adapter (004's
        /// factory), which finds the default folder through the MAPI server and indexes its contacts. The contact
        /// search finds one by name (full text) and one by number; a name no contact has finds none. A hit whose
        /// item has left the folder since indexing is dropped, and the next search still runs at once.
        /// </summary>
        [Fact]
        public void ContactSearchFindsTheDefaultOutlookContactsByNameAndNumber()
        {
            MapiHost.Enable();
            try
            {
                const string contactsFolder = "000000001A447390AA6611CD9BC800AA002FC45A";
                var contacts = new List<Dictionary<int, string>> { Contact("0001AB", "Meier", "Hans", "+49 89 1234567"), Contact("0002AB", "Schulz", "Erika", "+49 30 7654321"),
                                                                   Contact("0003AB", "Wagner", "Paul", "+49 40 5555555") };
                MAPIMailboxStandIn.StoreId = "0000000038A1BB1005E5101AA1BB08002B2A56C2";
                MAPIMailboxStandIn.ContactsFolderId = contactsFolder;
                MAPIMailboxStandIn.Mailbox = new Dictionary<string, List<Dictionary<int, string>>> { { contactsFolder, contacts } };
                var config = new VDClientConfig(VDCProvider.VDirClient, VDCConfig.VDirLocalDefaultId, "Res:Lokale Kontakte", MapiHost.HashCode,
                                                n => Tuple.Create(n, n, n), (n, f) => n, (n, b) => n, () => "49", true);
                using (var search = new ContactSearch())
                {
                    Assert.True(search.Init(new List<VDCConfig> { config }, new UnityContainer(), new IVDCFactory[] { new VDSearchFactory() }),
                                string.Join("; ", search.InitErrors.Select(e => e.Value.ToString())));
                    // the adapter indexes the folder in the background; its state is what the address-book settings show
                    var admin = (IVDClientProcessConfig)config.VDirAdminConfig;
                    ATGuid vdir = admin.GetVDirGuids()[0], adapter = Assert.Single(admin.GetAdapterGuids(vdir).Cast<ATGuid>());
                    for (int i = 0; i < 100 && admin.GetAdapterStateInfo(vdir, adapter).LastIndexUpdate == null; i++) Thread.Sleep(100);
                    var full = new SearchRequest { RequestMode = VDCRequestMode.Full };

                    VDCContact erika = Assert.Single(search.SearchFulltextAsync("Schulz", full).Result.Contacts);
                    Assert.Equal("Erika", erika.GetData("givenName").GetValueOrDefault((string)null, VDCStringDisplay.Native));

                    contacts.RemoveAt(2);
                    Assert.Empty(search.SearchFulltextAsync("Wagner", full).Result.Contacts);

                    var watch = System.Diagnostics.Stopwatch.StartNew();
                    VDCContact hans = Assert.Single(search.SearchAsync(new ATUri("089 1234567", ATUri.UriKind.Tel), full).Result.Contacts);
                    Assert.Equal("Meier", hans.GetData("sn").GetValueOrDefault((string)null, VDCStringDisplay.Native));
                    Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), watch.Elapsed.ToString());
                    Assert.Empty(search.SearchFulltextAsync("Schneider", full).Result.Contacts);
                    Assert.Equal(VDAdapterState.Active, admin.GetAdapterStateInfo(vdir, adapter).State);
                }
            }
            finally
            {
                MapiHost.Disable();
            }
        }

        private static Dictionary<int, string> Contact(string a_entryId, string a_sn, string a_givenName, string a_phone)
        {
            return new Dictionary<int, string> { { MAPIMailboxStandIn.EntryIdTag, a_entryId }, { 0x3A11001E, a_sn }, { 0x3A06001E, a_givenName },
                                                 { 0x3001001E, a_givenName + " " + a_sn }, { 0x3A08001E, a_phone } };
        }
    }
}
