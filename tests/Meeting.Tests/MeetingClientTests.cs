/*
 * Runs the meeting Client against FakeMeetingServer, which Unity builds in place of the real
 * contract wrapper, and watches the result through MainViewModel. The server's callback is the
 * path in: the test calls OnOccurrenceActivated twice with the same Guid and expects one
 * occurrence in ActiveOccurrences carrying the second call's values. The view model is created
 * before Connect, so it is already listening when the callbacks fire.
 */
using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Meeting.Network;
using CALBEREL.Atlas.Meeting.Network.Contracts;
using CALBEREL.Atlas.Meeting.Network.Dtos.CallbackArgs;
using CALBEREL.Atlas.Meeting.Network.Dtos.Data;
using CALBEREL.Atlas.Meeting.ViewModels;
using Unity;
using Xunit;

namespace Meeting.Tests
{
    /// <summary>Plays the meeting server through the client's own contract.</summary>
    public class FakeMeetingServer : ATContractWrapper<IMeetingContract, IMeetingCallbackContract>, IMeetingContract
    {
        public static FakeMeetingServer Last;
        public readonly IMeetingCallbackContract Callback;
        /// <summary>
        /// Counts Connect calls so the test can check that the client connected exactly once.
        /// </summary>
        public int Connects;

        public FakeMeetingServer(IMeetingCallbackContract a_callback) { Callback = a_callback; Last = this; }
        public override IMeetingContract Interface => this;
        protected override void Release() { }
        /// <summary>
        /// Connect on the client is expected to reach this once.
        /// </summary>
        public void Connect() => Connects++;
    }

    public class MeetingClientTests
    {
        [Fact]
        public void ServerActivationsReachTheViewModelMappedAndUpdatedInPlace()
        {
            var unity = new UnityContainer();
            unity.RegisterType<ATContractWrapper<IMeetingContract, IMeetingCallbackContract>, FakeMeetingServer>();
            // The client resolves its server wrapper from this container, which yields the fake.
            var client = new Client(unity);
            var model = new MainViewModel(client);
            client.Connect();
            var server = FakeMeetingServer.Last;
            Assert.Equal(1, server.Connects);

            var id = ATGuid.NewGuid();
            var start = new DateTime(2026, 1, 2, 10, 0, 0);
            // First activation for this Guid, which adds a new occurrence.
            server.Callback.OnOccurrenceActivated(new OccurrenceActivatedArgs { Occurrence = new OccurrenceData { Guid = id, Subject = "Planning", Organizer = "anna", Start = start } });
            // Same Guid with a new subject and a start one hour later, so the existing entry is
            // updated rather than a second one added.
            server.Callback.OnOccurrenceActivated(new OccurrenceActivatedArgs { Occurrence = new OccurrenceData { Guid = id, Subject = "Planning moved", Organizer = "anna", Start = start.AddHours(1) } });

            // Single proves the two activations were merged by Guid.
            var occurrence = Assert.Single(model.ActiveOccurrences);
            Assert.Equal(id, occurrence.Guid);
            Assert.Equal("Planning moved", occurrence.Subject);
            Assert.Equal(start.AddHours(1), occurrence.Start);

            // A null argument is expected to be rejected with ArgumentNullException before any
            // mapping.
            Assert.Throws<ArgumentNullException>(() => server.Callback.OnOccurrenceActivated(null));
        }
    }
}
