/*
 * Drives USMReminderClient against a ContractFake of the reminder contract. The fake's Handlers
 * answer by method name, and its Calls record each request with its arguments. The first test
 * walks add, complete and delete through a chain of timestamps in which each answer names the
 * timestamp the client already holds, so each change is applied to the local Cache without a
 * reload. A callback that breaks the chain triggers a full reload. The second test checks that
 * empty answers, and a server without a known version, leave the cache empty and raise
 * USMException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserService;
using CALBEREL.Atlas.UserService.Reminder;
using Unity;
using Xunit;

namespace Sdk.Tests
{
    public class ReminderTests
    {
        /// <summary>
        /// DueDate is set in local time here; the client is expected to send it to the server as
        /// UTC.
        /// </summary>
        static USMReminderEntry Reminder(string a_subject, Guid? a_id = null) => new USMReminderEntry(a_id ?? Guid.NewGuid()) { Subject = a_subject, Created = DateTime.UtcNow, DueDate = DateTime.Now.AddHours(1) };

        static USMReminderListSyncData Changed(string a_previous, string a_current, params USMReminderEntry[] a_reminders)
            => TestConnectionState.Wire(new USMReminderListSyncData { PreviousTimestamp = a_previous, CurrentTimestamp = a_current, Reminders = a_reminders.ToList() });

        [Fact]
        public async Task RemindersAreAddedCompletedAndDeletedInTheLocalState()
        {
            var existing = Reminder("call back");
            // The list handler reads this variable on every call, so changing it later changes
            // what a reload returns.
            string timestamp = "T1";
            var server = new ContractFake<IUSMReminderContract>();
            server.Handlers["GetReminderListAsync"] = a =>
            {
                var all = new USMReminderFullSyncData { Timestamp = timestamp };
                all.ReminderCollection.TryAdd(existing.Id, existing);
                return Task.FromResult(TestConnectionState.Wire(all));
            };
            // Echoes the sent entry back as a change from T1 to T2.
            server.Handlers["AddOrUpdateReminderAsync"] = a => Task.FromResult(Changed("T1", "T2", (USMReminderEntry)a[0]));
            server.Handlers["CompleteReminderAsync"] = a =>
            {
                // Builds a new entry that only shares the completed id, so added.Completed can
                // become set only if the client copies this state into its cached object.
                var done = Reminder("send offer", ((List<Guid>)a[0]).Single());
                done.Completed = DateTime.UtcNow;
                return Task.FromResult(Changed("T2", "T3", done));
            };
            // Deleted ids come back paired with an empty string, and the timestamp moves from T3
            // to T4.
            server.Handlers["DeleteReminderAsync"] = a => Task.FromResult(TestConnectionState.Wire(new USMReminderIdsListSyncData
            {
                PreviousTimestamp = "T3", CurrentTimestamp = "T4", Reminders = ((List<Guid>)a[0]).Select(x => (x, "")).ToList(),
            }));
            var unity = TestConnectionState.Container<IUSMReminderContract, IUSMReminderCallbackContract>(server);

            using (var client = new USMReminderClient(ATLogFactory.GetOrCreateClientLog("Reminder")))
            {
                await client.InitAsync(unity, new CCUserSettings(), USMReminderClient.InitFlag.Web);
                Assert.Equal(existing.Id, client.Cache.ReminderCollection.Keys.Single());

                var added = (await client.AddOrUpdateReminderAsync(Reminder("send offer"))).Single();
                Assert.Same(added, client.Cache.ReminderCollection[added.Id]);
                // The last call is the add, and its first argument is the entry the client sent;
                // its local DueDate must have been converted to UTC.
                Assert.Equal(DateTimeKind.Utc, ((USMReminderEntry)server.Calls.Last().Item2[0]).DueDate.Value.Kind);
                Assert.Equal("T2", client.Cache.Timestamp);

                // Completing updates the cached instance in place.
                await client.SetDoneReminderAsync(new List<Guid> { added.Id });
                Assert.NotNull(added.Completed);
                Assert.Equal("T3", client.Cache.Timestamp);

                await client.DeleteReminderAsync(new List<Guid> { added.Id });
                Assert.Equal(new[] { existing.Id }, client.Cache.ReminderCollection.Keys);
                Assert.Equal("T4", client.Cache.Timestamp);
                // All three changes were applied from the change answers, so the list was loaded
                // only once, during InitAsync.
                Assert.Equal(1, server.Calls.Count(c => c.Item1 == "GetReminderListAsync"));

                // A notice that does not follow the client's timestamp reloads the whole list.
                timestamp = "T9";
                IUSMReminderCallbackContract callback = client;
                // This notice starts at T7, not at the client's T4, so the client reloads instead
                // of applying it. The reload returns T9 and only the existing reminder, so the
                // other client's entry never reaches the cache.
                callback.UpdateReminders(Changed("T7", "T8", Reminder("other client")));
                // The reload finishes after UpdateReminders returns, so the test polls until the
                // new timestamp appears.
                TestConnectionState.WaitFor(() => client.Cache.Timestamp == "T9");
                Assert.Equal(new[] { existing.Id }, client.Cache.ReminderCollection.Keys);
                Assert.Equal(2, server.Calls.Count(c => c.Item1 == "GetReminderListAsync"));
            }
        }

        [Fact]
        public async Task AnOldServerOrAnEmptyAnswerSavesNothing()
        {
            var server = new ContractFake<IUSMReminderContract>();
            // These are bare answers without timestamps or entries, and they are not passed
            // through TestConnectionState.Wire.
            server.Handlers["GetReminderListAsync"] = a => Task.FromResult(new USMReminderFullSyncData());
            server.Handlers["AddOrUpdateReminderAsync"] = a => Task.FromResult(new USMReminderListSyncData());
            var unity = TestConnectionState.Container<IUSMReminderContract, IUSMReminderCallbackContract>(server);

            using (var client = new USMReminderClient(null))
            {
                await client.InitAsync(unity, new CCUserSettings(), USMReminderClient.InitFlag.Web);
                // The empty change answer makes the add fail with this message, and nothing is
                // cached.
                Assert.Equal("Could not save reminder data in XPP.", (await Assert.ThrowsAsync<USMException>(() => client.AddOrUpdateReminderAsync(Reminder("lost")))).Message);
                Assert.Empty(client.Cache.ReminderCollection);
            }

            // This container is built by hand with ConnectedWrapper instead of
            // TestConnectionState.Container. The same fake server is reused, so its Calls still
            // hold the first client's list request.
            var old = new UnityContainer();
            old.RegisterInstance<CALBEREL.Atlas.Connection.IATClientConnectionStateInfo>(new TestConnectionState("JDoe", "Srv01"));
            old.RegisterInstance(server.Contract);
            old.RegisterType<CALBEREL.Atlas.Connection.ATContractWrapper<IUSMReminderContract, IUSMReminderCallbackContract>, ConnectedWrapper<IUSMReminderContract, IUSMReminderCallbackContract>>();
            using (var client = new USMReminderClient(null))
            {
                // A server without a known version gets no list request and refuses changes.
                await client.InitAsync(old, new CCUserSettings(), USMReminderClient.InitFlag.Web);
                // The single list request is still the one from the first client, so this client
                // sent none.
                Assert.Equal(1, server.Calls.Count(c => c.Item1 == "GetReminderListAsync"));
                Assert.Equal("Verbindung nicht möglich. Der Server ist zu alt..", (await Assert.ThrowsAsync<USMException>(() => client.AddOrUpdateReminderAsync(Reminder("refused")))).Message);
            }
        }
    }
}
