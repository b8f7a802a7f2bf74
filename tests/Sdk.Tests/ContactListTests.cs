/*
 * Tests the client contact list against a fake server held in a Unity container built by
 * TestConnectionState. SyncServer answers the chunked synchronisation with two groups and Anna,
 * then Bert in a second chunk, and Synced runs an online InitAsync against it. The tests then
 * drive the list through its callback contract, the interface the server pushes changes on, and
 * read back group names, positions, contacts and the calls the fake recorded. UserConfigFolder is
 * a class fixture that points the XDG folders at a fresh temporary folder, so the offline cache
 * lands there and Dispose deletes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.ContactList.Wcf;
using CALBEREL.Atlas.VDir.Contacts;
using Unity;
using Xunit;

namespace Sdk.Tests
{
    /// <summary>Mono keeps user.config under XDG_DATA_HOME/XDG_CONFIG_HOME: the offline cache goes to a folder of its own.</summary>
    public sealed class UserConfigFolder : IDisposable
    {
        /// <summary>
        /// A new GUID in "N" form (32 hex digits without dashes) gives every fixture instance a
        /// folder of its own.
        /// </summary>
        readonly string m_folder = Path.Combine(Path.GetTempPath(), "sdk-tests-" + Guid.NewGuid().ToString("N"));

        public UserConfigFolder()
        {
            // The variables are set for the whole process; Dispose deletes the folder but leaves
            // them set.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_folder);
        }

        public void Dispose()
        {
            // Nothing may have written to the folder; the Exists check makes Dispose do nothing
            // then, and true deletes the contents recursively.
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }
    }

    public class ContactListTests : IClassFixture<UserConfigFolder>
    {
        /// <summary>
        /// Static, so every test of the class shares these IDs; the contacts below use them as
        /// their groups.
        /// </summary>
        static readonly Guid Team = Guid.NewGuid(), Friends = Guid.NewGuid(), Shared = Guid.NewGuid();
        /// <summary>
        /// Anna has an original DN, so Contact gives her a second fresh GUID; Bert has none and
        /// gets Guid.Empty, so only Anna can be found through GetGroupsOfContact by DN.
        /// </summary>
        static readonly CLSContact Anna = Contact(Team, "Anna Alt", "anna@example.com", "cn=anna,o=vdir");
        static readonly CLSContact Bert = Contact(Friends, "Bert Berg", "bert@example.com", null);

        /// <summary>
        /// Each contact gets a new ID, two false flags and its name and mail as the "displayName"
        /// and "mail" attributes; FindFirst with a mailto URI looks contacts up by that mail.
        /// </summary>
        static CLSContact Contact(Guid a_group, string a_name, string a_mail, string a_originalDN)
            => new CLSContact(Guid.NewGuid(), false, false, a_originalDN, a_originalDN == null ? Guid.Empty : Guid.NewGuid(), a_group, new Dictionary<string, object> { { "displayName", a_name }, { "mail", a_mail } });

        static CLSFullSyncData Server(string a_timestamp, params CLSGroup[] a_groups)
        {
            // Group order and team group order both follow a_groups, so Names returns the groups
            // in the order they were passed.
            var data = new CLSFullSyncData { Timestamp = a_timestamp, GroupOrder = a_groups.Select(g => g.Id).ToList(), TeamGroupOrder = a_groups.Select(g => g.Id).ToList() };
            foreach (var group in a_groups)
                data.Groups[group.Id] = group;
            // Every full sync carries Anna; Bert only arrives through Synchronize2More, so a full
            // reload through GetAll2Start leaves him out.
            data.Contacts[Anna.Id] = Anna;
            return TestConnectionState.Wire(data);
        }

        /// <summary>Server whose synchronisation sends the groups and Anna, then Bert in a second chunk.</summary>
        static ContractFake<ICLContactListManagerContract> SyncServer()
        {
            var server = new ContractFake<ICLContactListManagerContract>();
            // The true in the answer makes the client ask for more; Synchronize2More answers with
            // Bert and false, which ends the synchronisation.
            server.Handlers["Synchronize2Start"] = a => Task.FromResult(Tuple.Create(Server("T1", new CLSGroup(Team, "Team"), new CLSGroup(Friends, "Friends")), true));
            server.Handlers["Synchronize2More"] = a => Task.FromResult(Tuple.Create(new List<KeyValuePair<Guid, CLSContact>> { new KeyValuePair<Guid, CLSContact>(Bert.Id, TestConnectionState.Wire(Bert)) }, false));
            return server;
        }

        static async Task<CLSContactList> Synced(IUnityContainer a_unity, CCUserSettings a_settings)
        {
            var list = new CLSContactList();
            // Online makes InitAsync synchronise with the server; the selector supplies each
            // contact's display name.
            await list.InitAsync(a_unity, a_settings, null, c => c.DisplayName.GetValueOrDefault(), CLSContactList.InitFlag.Online);
            return list;
        }

        static string[] Names(CLSContactList a_list) => a_list.Groups.ToList().Select(g => g.Name).ToArray();

        [Fact]
        public async Task IncrementalChangesAreAppliedToTheSynchronizedList()
        {
            var server = SyncServer();
            // Returns "T3" as new and "T2" as previous timestamp and echoes the first argument,
            // which the test later checks is the Shared group's ID as a string.
            server.Handlers["SetKnownServerGroupsChanged"] = a => Task.FromResult(new CLSKnownServerGroupsChangedResult("T3", "T2", (string)a[0]));
            // The reload answer differs from the first sync (Friends first, Team renamed, Shared
            // and Bert missing), so the test can tell when a full reload has happened.
            server.Handlers["GetAll2Start"] = a => Task.FromResult(Tuple.Create(Server("T9", new CLSGroup(Friends, "Friends"), new CLSGroup(Team, "Team (server)")), false));
            var unity = TestConnectionState.Container<ICLContactListManagerContract, ICLContactListManagerCallbackContract>(server);

            using (var list = await Synced(unity, new CCUserSettings()))
            {
                // The first synchronisation sends an empty timestamp.
                Assert.Equal("", server.Calls.Single(c => c.Item1 == "Synchronize2Start").Item2[0]);
                Assert.Equal(new[] { "Team", "Friends" }, Names(list));
                Assert.Equal(Anna.Id, list.FindFirst(new ATUri("mailto:anna@example.com")).Id);
                Assert.Equal(Bert.Id, list.FindFirst(new ATUri("mailto:bert@example.com")).Id);
                Assert.Equal(new[] { Team }, list.GetGroupsOfContact("cn=anna,o=vdir"));

                CLSKnownServerGroupsChangedEventArgs known = null;
                list.KnownServerGroupsChanged += (s, e) => known = e;
                ICLContactListManagerCallbackContract callback = list;

                // Group added: a shared server group, which the list reports as newly known.
                callback.OnAddGroup2(TestConnectionState.Wire(new CLSAddGroupResult("T2", "T1", new CLSGroup(Shared, "Shared", CLSGroup.Feature.IsSharedServerGroup), new List<Guid> { Shared, Team, Friends }, new List<Guid> { Team, Friends, Shared })));
                // The callback is handled asynchronously; WaitFor polls until the event has fired.
                TestConnectionState.WaitFor(() => known != null);
                Assert.Equal(new[] { "Shared", "Team", "Friends" }, Names(list));
                Assert.Equal(Shared, known.AddedGroups.Single().Id);
                // The list reports the newly known group back to the server by its ID.
                Assert.Equal(Shared.ToString(), server.Calls.Single(c => c.Item1 == "SetKnownServerGroupsChanged").Item2[0]);

                // Renamed.
                list.GetGroupFromCache(Team).IsExpanded = true;
                // The previous timestamp "T3" is the one SetKnownServerGroupsChanged returned, so
                // reporting the known group has moved the list's timestamp on.
                callback.OnUpdateGroup(TestConnectionState.Wire(Tuple.Create("T4", "T3", new CLSGroup(Team, "Team renamed"))));
                TestConnectionState.WaitFor(() => list.GetGroupFromCache(Team).Name == "Team renamed");

                // Reordered.
                callback.OnMoveGroup(Tuple.Create("T5", "T4", new List<Guid> { Friends, Shared, Team }));
                TestConnectionState.WaitFor(() => Names(list).SequenceEqual(new[] { "Friends", "Shared", "Team renamed" }));
                // Positions are renumbered from 0 in the new order.
                Assert.Equal(new[] { 0, 1, 2 }, list.Groups.ToList().Select(g => g.Position));
                // So far every change followed the list's timestamp, so no reload took place.
                Assert.DoesNotContain(server.Calls, c => c.Item1 == "GetAll2Start");

                // A change that does not follow the client's timestamp reloads the whole list; the expansion stays.
                callback.OnMoveGroup(Tuple.Create("T8", "T7", new List<Guid> { Team, Friends, Shared }));
                // "T7" is not the list's timestamp "T5", so the list ignores the move and takes
                // the server's full answer instead: Friends, then "Team (server)", with Shared
                // gone.
                TestConnectionState.WaitFor(() => Names(list).SequenceEqual(new[] { "Friends", "Team (server)" }));
                Assert.True(list.GetGroupFromCache(Team).IsExpanded);
                // The reload is requested with false as its first argument.
                Assert.False((bool)server.Calls.Single(c => c.Item1 == "GetAll2Start").Item2[0]);
                // Bert came only from the second chunk of the first sync, which the reload answer
                // does not contain.
                Assert.Null(list.FindFirst(new ATUri("mailto:bert@example.com")));

                // The server asks for a reload without sending data.
                callback.OnGetAll(null);
                // The fake adds calls under a lock while the client still runs: read them under it.
                TestConnectionState.WaitFor(() => { lock (server.Calls) return server.Calls.Count(c => c.Item1 == "GetAll2Start") == 2; });
            }
        }

        [Fact]
        public async Task AGroupRepeatedInTheOrderIsListedOnce()
        {
            var server = SyncServer();
            var data = Server("T1", new CLSGroup(Team, "Team"), new CLSGroup(Friends, "Friends"));
            // Team now appears twice in the group order; the list still shows it once, at its
            // first place.
            data.GroupOrder.Add(Team);
            server.Handlers["Synchronize2Start"] = a => Task.FromResult(Tuple.Create(data, true));
            using (var list = await Synced(TestConnectionState.Container<ICLContactListManagerContract, ICLContactListManagerCallbackContract>(server), new CCUserSettings()))
            {
                Assert.Equal(new[] { "Team", "Friends" }, Names(list));
                ICLContactListManagerCallbackContract callback = list;
                // Friends is repeated in the new order; only its first place counts, giving
                // Friends, Team.
                callback.OnMoveGroup(Tuple.Create("T2", "T1", new List<Guid> { Friends, Team, Friends }));
                Assert.Equal(new[] { "Friends", "Team" }, Names(list));
                // Shared is repeated in the new order as well, giving Shared, Friends, Team.
                callback.OnAddGroup2(TestConnectionState.Wire(new CLSAddGroupResult("T3", "T2", new CLSGroup(Shared, "Shared"), new List<Guid> { Shared, Friends, Shared, Team }, new List<Guid> { Team, Friends, Shared })));
                Assert.Equal(new[] { "Shared", "Friends", "Team" }, Names(list));
            }
        }

        class RosterConfig : VDCConfig
        {
            /// <summary>
            /// A Roster provider configuration with a new ID, which CreateSearch needs.
            /// </summary>
            public RosterConfig() : base(VDCProvider.Roster, ATGuid.NewGuid(), "Roster") { }
        }

        [Fact]
        public async Task ASearchForAGroupReturnsOnlyItsMembers()
        {
            var unity = TestConnectionState.Container<ICLContactListManagerContract, ICLContactListManagerCallbackContract>(SyncServer());
            using (var list = await Synced(unity, new CCUserSettings()))
            {
                // The filter maps a provider and a null adapter to the Team group object taken
                // from the list's cache, which restricts the search to that group.
                var request = new VDCRequest { SearchFilter = new Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> { { Tuple.Create(VDCProvider.ATOS, (IVDCAdapter)null), list.GetGroupFromCache(Team) } } };
                var response = await list.CreateSearch(new RosterConfig(), unity).SearchAsync(ATUri.Empty, request, VDCCategory.Private);
                // Only Anna is in Team; Bert, in Friends, must not come back.
                Assert.Equal(new[] { Anna.Id }, response.Contacts.Cast<CLSContact>().Select(c => c.Id));
            }
        }

        /// <summary>Connected wrapper of a server of XPhone 3.2.</summary>
        public class Server32 : CurrentWrapper<ICLContactListManagerContract, ICLContactListManagerCallbackContract>
        {
            public Server32(ICLContactListManagerCallbackContract a_callback, ICLContactListManagerContract a_contract) : base(a_callback, a_contract) { }
            /// <summary>
            /// Reporting Version_32 makes the list treat the server as an old one once this wrapper
            /// is registered below.
            /// </summary>
            public override ATClientVersionInfo ClientVersion => ATClientVersionInfo.Version_32;
        }

        [Fact]
        public async Task AnOldServerIsSynchronizedInOneCallAndNotAskedWhatItCannotAnswer()
        {
            var server = new ContractFake<ICLContactListManagerContract>();
            // Only the single-call "Synchronize" is answered; it delivers the full data in one
            // answer, with no continuation.
            server.Handlers["Synchronize"] = a => Task.FromResult(Server("T1", new CLSGroup(Team, "Team")));
            var unity = TestConnectionState.Container<ICLContactListManagerContract, ICLContactListManagerCallbackContract>(server);
            unity.RegisterType<ATContractWrapper<ICLContactListManagerContract, ICLContactListManagerCallbackContract>, Server32>();

            using (var list = await Synced(unity, new CCUserSettings()))
            {
                Assert.Equal(new[] { "Team" }, Names(list));
                // The diagnostic fails with an ATConnectionException or one derived from it, and
                // the checks below show the request never reached the fake: the client refuses it
                // for this server version.
                await Assert.ThrowsAnyAsync<ATConnectionException>(() => list.RelationshipDiagnostic(new ATUri("xmpp:anna@example.com"), new ATUri("xmpp:bert@example.com")));
                var calls = server.Calls.Select(c => c.Item1).ToList();
                Assert.Contains("Synchronize", calls);
                Assert.DoesNotContain("Synchronize2Start", calls);
                Assert.DoesNotContain("RelationshipDiagnostic", calls);
            }
        }

        [Fact]
        public async Task TheOfflineCacheIsWrittenAndReadBack()
        {
            var unity = TestConnectionState.Container<ICLContactListManagerContract, ICLContactListManagerCallbackContract>(SyncServer());
            var settings = new CCUserSettings();
            // Initialised offline so the settings keep the contact list cache in the user
            // configuration, which lies under the fixture's folder.
            settings.Init(unity, CCUserSettings.InitFlag.Offline);

            using (var list = await Synced(unity, settings))
            {
                list.GetGroupFromCache(Friends).IsExpanded = true;
                // Saves the list, with the expanded Friends group, into the settings' local
                // section under this user and server ID.
                list.SaveToConfigFile(settings.ContactListAppDataLocal, settings.UserId, settings.ServerId);
                // Saving completes asynchronously; the test waits until the cache string is no
                // longer empty.
                TestConnectionState.WaitFor(() => settings.ContactListAppDataLocal.OfflineCache != "");
            }

            // Another start without a server reads the list from the stored section.
            var again = new CCUserSettings();
            // A new settings object reads the section that the first one wrote.
            again.Init(unity, CCUserSettings.InitFlag.Offline);
            using (var offline = new CLSContactList())
            {
                await offline.InitAsync(unity, again, null, c => c.DisplayName.GetValueOrDefault(), CLSContactList.InitFlag.Offline);
                Assert.Equal(new[] { "Team", "Friends" }, Names(offline));
                // The expansion of a group survives the cache.
                Assert.True(offline.GetGroupFromCache(Friends).IsExpanded);
                // Bert, from the second sync chunk, was stored along with the rest.
                Assert.Equal("Bert Berg", offline.FindFirst(new ATUri("mailto:bert@example.com")).DisplayName.GetValueOrDefault());
                Assert.Equal(new[] { Team }, offline.GetGroupsOfContact("cn=anna,o=vdir"));
                var error = await Assert.ThrowsAsync<CLSException>(() => offline.InitAsync(unity, again, null, null, CLSContactList.InitFlag.Offline | CLSContactList.InitFlag.SaveOnlyOnServer));
                // The message is the resource key followed by a space.
                Assert.Equal("ids_ContactlistReadError ", error.Message);
            }
        }
    }
}
