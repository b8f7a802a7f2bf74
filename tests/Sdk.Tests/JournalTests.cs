/*
 * Tests the journal client against a ContractFake, in the container built by
 * TestConnectionState.Container. A list is loaded from the latest entries and then kept current
 * through the client's events, which the test raises by calling the callback contract as the
 * server would. The test checks the filter helpers of JournalEnumConverter and that marking as
 * read and removing send only entries that have an id to the server. It also checks that the
 * matching callbacks update the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.Journal;
using Xunit;

namespace Sdk.Tests
{
    public class JournalTests
    {
        /// <summary>
        /// Each entry gets a new Guid, with its state's name as the display name.
        /// </summary>
        static JournalEntry Entry(ATComStateEnum a_state) => new JournalEntry { Guid = Guid.NewGuid(), ComState = a_state, DisplayName = a_state.ToString() };

        [Fact]
        public async Task EntriesFromTheCallbackAreFilteredMarkedReadAndRemovedInTheClientList()
        {
            var missed = Entry(ATComStateEnum.Incall_NoConnect);
            var outgoing = Entry(ATComStateEnum.Outcall_Connect);
            var server = new ContractFake<IJournalClientContract>();
            // Only the outgoing entry comes from the server, and as the very same object; the
            // missed entry arrives later through the callback.
            server.Handlers["GetLatestJournalEntriesAsync"] = a => Task.FromResult(new JournalEntriesResult { JournalEntries = { outgoing } });
            var unity = TestConnectionState.Container<IJournalClientContract, IJournalClientCallbackContract>(server);

            using (var client = new JournalClient(unity, null))
            {
                // The client's list: filled from the latest entries, then kept up to date by the events.
                var list = (await client.GetLatestJournalEntriesAsync()).JournalEntries;
                // Item1 is the new entry; for EntriesRead, Item1 holds the ids and Item2 the read
                // flag, and EntriesRemoved carries the ids alone.
                client.NewJournalEntryReceived += (s, e) => list.Add(e.Item1);
                client.EntriesRead += (s, e) => list.Where(x => e.Item1.Contains(x.Guid)).ToList().ForEach(x => x.IsRead = e.Item2);
                client.EntriesRemoved += (s, e) => list.RemoveAll(x => e.Contains(x.Guid));

                IJournalClientCallbackContract callback = client;
                // Passed through Wire as the server would send it, so the list receives a copy,
                // not the missed object itself; the checks therefore compare by Guid.
                callback.NewJournalEntry(TestConnectionState.Wire(Tuple.Create(missed, (JournalContact)null)));
                Assert.Equal(new[] { outgoing.Guid, missed.Guid }, list.Select(x => x.Guid));

                // Only the missed incoming state passes the VoiceMissed filter; None gives null
                // rather than all states.
                var missedStates = JournalEnumConverter.GetComStatesByFilter(JournalFilterType.VoiceMissed);
                var filtered = list.Where(x => missedStates.Contains(x.ComState)).ToList();
                Assert.Equal(missed.Guid, filtered.Single().Guid);
                Assert.Null(JournalEnumConverter.GetComStatesByFilter(JournalFilterType.None));
                Assert.True(JournalEnumConverter.IsUnreadFilterRelevant(JournalFilterType.VoiceUnread));

                // Only entries with an id go to the server.
                await client.SetJournalEntriesToRead(filtered.Concat(new[] { null, new JournalEntry() }).ToList(), true);
                var read = server.Calls.Single(c => c.Item1 == "SetJournalEntriesRead");
                Assert.Equal(missed.Guid, ((List<BasicJournalEntry>)read.Item2[0]).Single().Guid);
                Assert.Equal(ATComStateEnum.Incall_NoConnect, ((List<BasicJournalEntry>)read.Item2[0]).Single().ComState);
                Assert.True((bool)read.Item2[1]);
                callback.JournalEntriesRead(new List<Guid> { missed.Guid }, true);
                // Looked up in the list, because the list holds the copy that came through the
                // callback, not the missed object.
                Assert.True(list.Single(x => x.Guid == missed.Guid).IsRead);
                // outgoing is the very object in the list, so this shows that the read flag stayed
                // off for the ids not named.
                Assert.False(outgoing.IsRead);

                await client.RemoveAsync(outgoing);
                // Removing sends the single entry's id to RemoveJournalEntriesAsync; the list
                // changes only when the callback below arrives.
                Assert.Equal(outgoing.Guid, ((List<BasicJournalEntry>)server.Calls.Single(c => c.Item1 == "RemoveJournalEntriesAsync").Item2[0]).Single().Guid);
                callback.JournalEntriesRemoved(new List<Guid> { outgoing.Guid });
                Assert.Equal(new[] { missed.Guid }, list.Select(x => x.Guid));
            }
        }
    }
}
