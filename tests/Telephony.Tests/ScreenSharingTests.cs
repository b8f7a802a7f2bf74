/*
 * Checks that a session state reported right after its session was created is kept. Both callbacks
 * arrive while the service's event queue is still busy with an earlier event. The stub service
 * reports no connection. The test reads the private m_eventQueue by reflection, blocks it with an
 * action that waits on an event, sends the two callbacks, releases the block, then waits until the
 * queue has drained.
 */
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Telephony.ScreenSharing;
using Unity;
using Xunit;

namespace Telephony.Tests
{
    public class ScreenSharingTests
    {
        /// <summary>The screen sharing service of a server not reached yet.</summary>
        class Service : ATContractWrapper<ITelephonyScreenSharingService, ITelephonyScreenSharingServiceCallback>
        {
            /// <summary>
            /// No calls reach a server, and IsConnected reports false.
            /// </summary>
            public override ITelephonyScreenSharingService Interface => null;
            public override bool IsConnected => false;
            protected override void Release() { }
        }

        [Fact]
        public async Task AStateReportedRightAfterANewSessionIsKept()
        {
            var unity = new UnityContainer();
            unity.RegisterInstance<ATContractWrapper<ITelephonyScreenSharingService, ITelephonyScreenSharingServiceCallback>>(new Service());
            var service = ATTScreenSharingService.Construct(unity);
            var queue = (ATTaskQueueEx)typeof(ATTScreenSharingService).GetField("m_eventQueue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(service);
            ITelephonyScreenSharingServiceCallback server = service;
            var sessionId = ATGuid.NewGuid();

            // The server reports a new session and its state while an earlier event is still handled.
            var earlierEvent = new ManualResetEventSlim();
            // The task is discarded because the action only blocks the queue until Set is called.
            _ = queue.EnqueueAction(earlierEvent.Wait);
            server.OnSessionCreated(service.ServiceId, sessionId, null, ATTScreenSharingSessionFlags.Empty, ATTScreenSharingSessionState.Idle, null);
            server.OnSessionState(sessionId, ATTScreenSharingSessionState.Connected);
            earlierEvent.Set();
            // The test relies on the queue running its actions in order, so awaiting an empty
            // action means both callbacks have been handled.
            await queue.EnqueueAction(() => { });

            Assert.True(service.TryGetSession(sessionId, out var session));
            // Connected, not the Idle state given at creation.
            Assert.Equal(ATTScreenSharingSessionState.Connected, session.State);
        }
    }
}
