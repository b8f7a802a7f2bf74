using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Adapter.MAPI;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Security;
using Novell.Directory.Ldap;
using VDirClientAdapterMAPIProcess;
using Xunit;

namespace MapiAdapters.Tests
{
    [Collection("Registry")]
    public class MapiAdapterTests
    {
        private static Dictionary<int, string> Contact(string a_entryId, string a_sn, string a_givenName, string a_phone)
        {
            return new Dictionary<int, string> { { MAPIMailboxStandIn.EntryIdTag, a_entryId }, { 0x3A11001E, a_sn }, { 0x3A06001E, a_givenName },
                                                 { 0x3001001E, a_givenName + " " + a_sn }, { 0x3A08001E, a_phone }, { 0x3A16001E, "ACME" } };
        }

        /// <summary>
        /// The CLTMAPICONTACTS adapter, created and configured as the client engine does, indexes the contacts of the
        /// mailbox through the MAPI server and finds one by its name and one by its number, under the attribute names
        /// of the default contact mapping.
        /// </summary>
        private static Dictionary<int, string> Mail(string a_entryId, string a_senderName, string a_senderAddress)
        {
            // PR_DISPLAY_NAME and the address property of the default mapping's "mail" (PidLidEmail1EmailAddress)
            return new Dictionary<int, string> { { MAPIMailboxStandIn.EntryIdTag, a_entryId }, { 0x3001001E, a_senderName }, { 0x8083, a_senderAddress } };
        }

        /// <summary>
        /// The CLTMAPICONTACTS adapter, created and configured as the client engine does, indexes the contacts of the
        /// mailbox through the MAPI server and finds one by its name and one by its number, under the attribute names
        /// of the default contact mapping.
        /// </summary>
        [Fact]
        public void IndexesTheMailboxContactsAndFindsThemByNameAndNumber()
        {
            IndexAndSearch("CLTMAPICONTACTS", new List<Dictionary<int, string>> { Contact("0001AB", "Meier", "Hans", "+49 89 1234567"), Contact("0002AB", "Schulz", "Erika", "+49 30 7654321") }, adapter =>
            {
                // The index answers with the entries' DNs (entryID=<PR_ENTRYID>,adapter=...); it found them under the
                // attributes (sn, telephoneNumber) that the default contact mapping gave the MAPI properties.
                Assert.Equal("0001AB", EntryId(Assert.Single(Search(adapter, "(sn=Meier)"))));
                Assert.Equal("0002AB", EntryId(Assert.Single(Search(adapter, "(telephoneNumber:1.3.6.1.4.1.453.33.333:=030 7654321)"))));
                Assert.Empty(Search(adapter, "(sn=Wagner)"));
            });
        }

        /// <summary>
        /// A contacts folder added in the address-book settings (a new configuration, default container Contacts,
        /// with the chosen folder's store and folder id) indexes that folder and not the default one; a configuration
        /// without ids, as the default Outlook contacts adapter has, still indexes the default folder.
        /// </summary>
        [Fact]
        public void AnAddedContactsFolderIsIndexedAndNotTheDefaultFolder()
        {
            const string addedFolder = "000000001A447390AA6611CD9BC800AA002FC45B";
            var defaultContacts = new List<Dictionary<int, string>> { Contact("0003AB", "Wagner", "Paul", "+49 40 5555555") };
            IndexAndSearch("CLTMAPICONTACTS", defaultContacts, adapter =>
            {
                Assert.Equal("0001AB", EntryId(Assert.Single(Search(adapter, "(sn=Meier)"))));
                Assert.Empty(Search(adapter, "(sn=Wagner)"));
            }, a_serial =>
            {
                MAPIMailboxStandIn.Mailbox[addedFolder] = new List<Dictionary<int, string>> { Contact("0001AB", "Meier", "Hans", "+49 89 1234567"), Contact("0002AB", "Schulz", "Erika", "+49 30 7654321") };
                var config = VDAdapterConfiguration<CLTMAPIContactsConfigurationSerial>.Deserialize(a_serial);
                config.FolderId = addedFolder;
                return config.Serialize();
            });
            IndexAndSearch("CLTMAPICONTACTS", defaultContacts, adapter => Assert.Single(Search(adapter, "(sn=Wagner)")), a_serial =>
            {
                var config = VDAdapterConfiguration<CLTMAPIContactsConfigurationSerial>.Deserialize(a_serial);
                config.FolderId = config.StoreId = "";
                return config.Serialize();
            });
        }

        /// <summary>The CLTMAPI adapter indexes a mail folder and finds a sender by name and by address.</summary>
        [Fact]
        public void MailboxAdapterFindsASenderOfAMailFolder()
        {
            IndexAndSearch("CLTMAPI", new List<Dictionary<int, string>> { Mail("00A1", "Hans Meier", "hans.meier@acme.example"), Mail("00A2", "Erika Schulz", "erika@beta.example") }, adapter =>
            {
                Assert.Equal("00A2", EntryId(Assert.Single(Search(adapter, "(mail=erika@beta.example)"))));
                Assert.Equal("00A1", EntryId(Assert.Single(Search(adapter, "(displayName=Hans Meier)"))));
            }, a_serial =>
            {
                // the configured mail folder, not the default contacts container
                var mailFolder = VDAdapterConfiguration<CLTMAPIConfigurationSerial>.Deserialize(a_serial);
                mailFolder.DefaultContainer = "0";
                return mailFolder.Serialize();
            });
        }

        /// <summary>
        /// Without Outlook on the machine the mail folder adapter reports Outlook as missing; its default mapping
        /// marks the picture entries (hasPhoto kept in the cache only, jpegPhoto synchronised).
        /// </summary>
        [Fact]
        public void MailboxAdapterWithoutOutlookReportsItMissing()
        {
            // the client's number services, but no Outlook registered
            MapiHost.Enable();
            MapiHost.Disable();
            var vdir = new VirtualDirectory(new VDDirectorySerial("LOCAL"));
            var factory = new VDAdapterFactory();
            VDAdapterSerial serial = factory.CreateAdapterConfig("CLTMAPI", vdir).GetConfiguration();
            VDMapping mapping = serial.Mapping.Values.Single();
            Assert.True(mapping.TryGetMappingEntry("hasPhoto", out VDMappingEntry hasPhoto));
            Assert.True(mapping.TryGetMappingEntry("jpegPhoto", out VDMappingEntry jpegPhoto));
            Assert.Equal(VDMappingEntryFlags.IsCacheOnly, hasPhoto.Flags);
            Assert.Equal(VDMappingEntryFlags.IsSync, jpegPhoto.Flags);

            var adapter = factory.CreateAdapter("CLTMAPI", vdir);
            adapter.SetConfiguration(serial);
            Assert.Equal(VDHealthState.ErrorOutlookMissing, ((IVDClientProcessAdapter)adapter).CheckOperability().Kind);
        }

        /// <summary>An index query whose transfer was stopped (the thread's cancel) hands no later entry to the index.</summary>
        [Fact]
        public void StoppedIndexQueryAddsNoMoreEntries()
        {
            VDAdapterSerial serial = null;
            IndexAndSearch("CLTMAPICONTACTS", new List<Dictionary<int, string>> { Contact("0001AB", "Meier", "Hans", "+49 89 1234567") }, adapter =>
            {
                var query = new CLTMAPIQueryIndex((CLTMAPIAdapterBase)adapter, new MAPIFieldMapping(serial.Mapping.Values.Single()));
                query.AddRequest(MAPIQueryRequest.UserCancel, null);
                Assert.Equal(2, query.AddResult(new RfcSearchResultEntry(new RfcLdapDN("entryID=0002AB")), VDSearchWorker_State.Working));
                Assert.Equal(0, query.m_count);
            }, a_serial => serial = a_serial);
        }

        /// <summary>A new mail folder adapter configuration names the user's default Outlook profile on its first call.</summary>
        [Fact]
        public void NewAdapterConfigNamesTheDefaultProfile()
        {
            MapiHost.Enable();
            try
            {
                var config = new VDAdapterFactory().CreateAdapterConfig("CLTMAPI", new VirtualDirectory(new VDDirectorySerial("LOCAL")));
                Assert.Equal("Outlook", ((IVDAdapterAdminConfigCLTMAPI)config).GetDefaultProfile());
            }
            finally
            {
                MapiHost.Disable();
            }
        }

        private static void IndexAndSearch(string a_adapterType, List<Dictionary<int, string>> a_folderItems, Action<VDAdapterBase> a_searches, Func<VDAdapterSerial, VDAdapterSerial> a_configure = null)
        {
            MapiHost.Enable();
            try
            {
                MAPIMailboxStandIn.Mailbox = new Dictionary<string, List<Dictionary<int, string>>> { { "000000001A447390AA6611CD9BC800AA002FC45A", a_folderItems } };
                MAPIMailboxStandIn.StoreId = "0000000038A1BB1005E5101AA1BB08002B2A56C2";
                MAPIMailboxStandIn.ContactsFolderId = "000000001A447390AA6611CD9BC800AA002FC45A";
                var vdir = new VirtualDirectory(new VDDirectorySerial("LOCAL"));
                var factory = new VDAdapterFactory();
                var adapter = factory.CreateAdapter(a_adapterType, vdir);
                var config = factory.CreateAdapterConfig(a_adapterType, vdir);
                ((IVDAdapterAdminConfigCLTMAPI)config).StoreId = "0000000038A1BB1005E5101AA1BB08002B2A56C2";
                ((IVDAdapterAdminConfigCLTMAPI)config).FolderId = "000000001A447390AA6611CD9BC800AA002FC45A";
                VDAdapterSerial serial = config.GetConfiguration();
                serial.Name = "Outlook";
                serial = a_configure?.Invoke(serial) ?? serial;
                adapter.SetConfiguration(serial);
                adapter.BeginInitialize();
                Assert.Equal(VDAdapterState.Deactivated, adapter.State);
                var index = (VDIndexStrategyCS)adapter.IndexStrategy;
                index.Activate();

                var watch = Stopwatch.StartNew();
                while (index.LastIndexUpdate == null && watch.Elapsed < TimeSpan.FromSeconds(30)) Thread.Sleep(100);
                Assert.NotNull(index.LastIndexUpdate);

                a_searches(adapter);

                index.Deactivate();
                adapter.BeginDeinitialize();
            }
            finally
            {
                MapiHost.Disable();
            }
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
            var watch = Stopwatch.StartNew();
            while (worker.State == VDSearchWorker_State.Working && watch.Elapsed < TimeSpan.FromSeconds(20)) Thread.Sleep(20);
            return results;
        }

        internal static string EntryId(RfcSearchResultEntry a_entry) => a_entry.objectName.GetRDNList()[0].Value;
    }
}
