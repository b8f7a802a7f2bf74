/*
 * Tests ConferenceViewClient against a fake server that Unity builds in place of the real contract
 * wrapper, so every client call lands in FakeConferenceViewServer. The fake pages its list: the
 * client sends the last modified time it got back, and a null time ends the paging. The static
 * Version field decides the client version the fake reports and must be set before the client is
 * built, and the static Last field hands the test the instance the container created. The first
 * test follows paging and a pushed update, and the second shows that a too-old server is never
 * asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Telephony.Conference;
using Unity;
using Xunit;

namespace Meeting.Tests
{
    /// <summary>Conference view server: hands the list out in pages keyed by the last modified time.</summary>
    public class FakeConferenceViewServer : ATContractWrapper<IConferenceViewContract, IConferenceViewCallbackContract>, IConferenceViewContract
    {
        /// <summary>
        /// Set by the constructor, so after the client is created it holds the server instance that
        /// client talks to.
        /// </summary>
        public static FakeConferenceViewServer Last;
        /// <summary>
        /// Read through ClientVersion; Create assigns it before building the client so each test
        /// picks the version the client sees.
        /// </summary>
        public static ATClientVersionInfo Version = ATClientVersionInfo.Version_Current;
        public readonly IConferenceViewCallbackContract Callback;
        /// <summary>
        /// Records the lastModifiedTime argument of each list request in call order, null included,
        /// so the test can check the paging sequence.
        /// </summary>
        public readonly List<DateTime?> Requests = new List<DateTime?>();
        /// <summary>
        /// Paging marker returned with the first page; the client is expected to send it back to
        /// ask for the next page.
        /// </summary>
        static readonly DateTime Page2 = new DateTime(2026, 3, 1);

        /// <summary>
        /// The container calls this with the client's callback, which the tests later use to push
        /// updates as if from the server.
        /// </summary>
        public FakeConferenceViewServer(IConferenceViewCallbackContract a_callback) { Callback = a_callback; Last = this; }
        public override IConferenceViewContract Interface => this;
        public override ATClientVersionInfo ClientVersion => Version;
        protected override void Release() { }
        public void Connect() { }
        public Task<ATTSetupConference> GetConferenceAsync(ATGuid a_dbGuid) => Task.FromResult<ATTSetupConference>(null);

        public Task<Tuple<DateTime?, List<ATTSetupConference>>> GetConferencesForUserAsync(ATGuid a_userGuid, DateTime? a_lastModifiedTime)
        {
            Requests.Add(a_lastModifiedTime);
            // A null time gets the first page of two entries plus Page2 as the next marker; any
            // other time gets a final page of one entry with a null marker. A full walk is
            // therefore null -> 2 entries, Page2 -> 1 entry, 3 in total.
            var page = a_lastModifiedTime == null
                ? Tuple.Create<DateTime?, List<ATTSetupConference>>(Page2, new List<ATTSetupConference> { new ATTSetupConference(), new ATTSetupConference() })
                : Tuple.Create<DateTime?, List<ATTSetupConference>>(null, new List<ATTSetupConference> { new ATTSetupConference() });
            return Task.FromResult(page);
        }
    }

    public class ConferenceViewTests
    {
        static ConferenceViewClient Create(ATClientVersionInfo a_version)
        {
            FakeConferenceViewServer.Version = a_version;
            var unity = new UnityContainer();
            // Maps the wrapper base type to the fake, so the client's container lookup yields a
            // FakeConferenceViewServer.
            unity.RegisterType<ATContractWrapper<IConferenceViewContract, IConferenceViewCallbackContract>, FakeConferenceViewServer>();
            return new ConferenceViewClient(unity, null);
        }

        [Fact]
        public async Task GetAllPagesThroughTheListAndUpdatesReachTheClient()
        {
            var client = Create(ATClientVersionInfo.Version_Current);
            var all = await client.GetAllAsync();
            // 2 entries from the first page plus 1 from the second.
            Assert.Equal(3, all.ConferenceEntries.Count);
            Assert.Equal(ConferenceEntriesResultActions.GetAll, all.Action);
            // Two requests: the first with null, the second with the marker from the first reply;
            // a third request would mean the null marker did not stop the loop.
            Assert.Equal(new DateTime?[] { null, new DateTime(2026, 3, 1) }, FakeConferenceViewServer.Last.Requests);

            ConferenceEntriesResult seen = null;
            client.Update += (s, e) => seen = e;
            var update = new ConferenceEntriesResult { Action = ConferenceEntriesResultActions.Change };
            // Calling the stored callback plays a server push; the test expects the same result
            // object to reach the client's Update event.
            FakeConferenceViewServer.Last.Callback.OnUpdate(update);
            Assert.Same(update, seen);
        }

        [Fact]
        public async Task ServerBelowVersion39GetsNoRequest()
        {
            // Version_38 is below the version the feature needs, so the client is expected to
            // return an empty result without calling the server.
            var client = Create(ATClientVersionInfo.Version_38);
            var all = await client.GetAllAsync();
            Assert.Empty(all.ConferenceEntries);
            Assert.Empty(FakeConferenceViewServer.Last.Requests);
        }
    }
}
