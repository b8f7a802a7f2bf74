/*
 * A fake call-center server is registered in a Unity container as the contract wrapper, and
 * ATCallCenterClientService is built on that container. On Connect the fake answers OnInitialized
 * with one container holding one queue and a single logged-out agent, the own user. Agent commands
 * reach AgentChange, which records the requested state, then calls back with the state change and
 * a successful job result. Queue events are pushed straight into the service's callback interface.
 * The static Last field is overwritten by every new fake, so tests read it right after Connect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.CallCenter;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Model;
using Unity;
using Xunit;

namespace Meeting.Tests
{
    /// <summary>Plays the call-center server through the client's own contract: Connect answers OnInitialized,
    /// an agent state request answers with the state change and the job result.</summary>
    public class FakeCallCenterServer : ATContractWrapper<ICCServiceContract, ICCServiceCallbackContract>, ICCServiceContract
    {
        /// <summary>
        /// The own user's address, used for the agent, the user DTO and every callback.
        /// </summary>
        public static readonly ATUri Self = new ATUri("xmpp:anna@example.test");
        /// <summary>
        /// Static, so these ids stay the same for all fakes within one test run.
        /// </summary>
        public static readonly Guid ContainerId = Guid.NewGuid(), QueueId = Guid.NewGuid();
        /// <summary>
        /// Set by each constructor; it gives tests the instance the service created.
        /// </summary>
        public static FakeCallCenterServer Last;
        public readonly ICCServiceCallbackContract Callback;
        /// <summary>
        /// Agent states in the order the client requested them.
        /// </summary>
        public readonly List<ATCallCenterAgentSimpleState> Requested = new List<ATCallCenterAgentSimpleState>();
        /// <summary>
        /// Read on every Connect; changing it before Reconnect changes the prospective agents the
        /// next OnInitialized reports.
        /// </summary>
        public List<ATUri> Prospects = new List<ATUri> { Self };

        public FakeCallCenterServer(ICCServiceCallbackContract a_callback) { Callback = a_callback; Last = this; }
        public override ICCServiceContract Interface => this;
        public override ATClientUserInfo UserInfo => new ATClientUserInfo(ATGuid.NewGuid(), "anna", "Anna", UserLanguage, false, "xmpp:anna@example.test");
        protected override void Release() { }

        public void Connect()
        {
            // The agent starts logged out with the same capability mask as maximum and current,
            // and 572 reports that mask again.
            var agent = new ATCallCenterAgentDTO { XmppAddress = Self, State = ATCallCenterAgentSimpleState.LoggedOut, MaxCapabilities = (ATCallCenterAgentCaps)0x1f, Capabilities = (ATCallCenterAgentCaps)0x1f };
            var queue = new ATCallCenterQueueDTO { ID = QueueId, XmppAddress = new ATUri("hotline@example.test", ATUri.UriKind.XMPP), DisplayName = "Hotline", ScheduledWeekReadonly = new CALBEREL.Atlas.ScheduleCollection.Public.DTOs.ATScheduledWeekReadonlyDto { Days = new List<CALBEREL.Atlas.ScheduleCollection.Public.ATScheduledDaysDto>(), Exclusions = new List<CALBEREL.Atlas.ScheduleCollection.Public.DTOs.ATScheduledExclusionDto>() }, Agents = new List<ATCallCenterAgentDTO> { agent } };
            // Prospects is turned into DTOs at call time, so each Connect reflects the list as it
            // is then.
            var container = new ATCallCenterContainerDTO { ID = ContainerId, Name = "Support", ProspectiveAgents = Prospects.Select(a => new ATCallCenterBaseUserDTO { XmppAddress = a }).ToList(), Queues = new List<ATCallCenterQueueDTO> { queue } };
            Callback.OnInitialized(new ATCallCenterInitializedEventArgs(Self, new ATCallCenterUserDTO { XmppAddress = Self, HasLicense = true, Container = new List<ATCallCenterContainerDTO> { container } }));
        }

        public void AgentChange(ATCallCenterAgentActionDetail a_detail)
        {
            // Only state-change actions are handled; any other detail type fails this cast with
            // InvalidCastException.
            var change = (ATCallCenterAgentActionChangeState)a_detail;
            Requested.Add(change.State);
            // The state change is sent before the job result, so the agent's state is already
            // updated when the job completes.
            Callback.OnAgentChanged(new ATCallCenterAgentStateChangedEventArgs(Self, a_detail.ContainerID, change.State, (ATCallCenterAgentCaps)0x1f));
            Callback.OnChangeResult(new ATCallCenterResultEventArgs(a_detail.JobId, true));
        }

        /// <summary>
        /// Queue actions are accepted and ignored.
        /// </summary>
        public void QueueChange(ATCallCenterQueueActionDetail a_detail) { }

        /// <summary>
        /// Raises a disconnect and then a connect, which the third test expects to reload the
        /// server's current prospect list.
        /// </summary>
        public void Reconnect() { RaiseDisconnected("lost"); RaiseConnected(false); }
    }

    public class CallCenterTests
    {
        /// <summary>
        /// Each call creates a new container and service, so each test gets its own fake.
        /// </summary>
        static ATCallCenterClientService Connect()
        {
            var unity = new UnityContainer();
            unity.RegisterType<ATContractWrapper<ICCServiceContract, ICCServiceCallbackContract>, FakeCallCenterServer>();
            var service = new ATCallCenterClientService(unity);
            service.Connect();
            return service;
        }

        [Fact]
        public void AgentStateFollowsLoginReadyAfterCallWorkAndLogoff()
        {
            var service = Connect();
            Assert.True(service.HasLicense);
            var self = service.Container.Single().SelfUser;
            var agent = service.FindSelfAgent();
            Assert.Same(self.Agent, agent);
            // Adds the user commands; FindCommand below relies on them being present.
            self.Extensions.GetOrAddExtension(() => new ATCallCenterUserCommands(self));
            ATCommand login = self.FindCommand(ATCommandId.AgentLogin), ready = self.FindCommand(ATCommandId.AgentReady),
                afterCall = self.FindCommand(ATCommandId.AgentWorkingAfterCall), logoff = self.FindCommand(ATCommandId.AgentLogoff);

            // logged out: login offered, ready not (needs a logged in agent), logoff checked
            Assert.True(login.IsVisible(null, null));
            // Ready is hidden while the agent is logged out.
            Assert.False(ready.IsVisible(null, null));
            Assert.True(logoff.IsChecked(null, null));

            // Login requests Available, and the fake confirms it at once, so the state is updated
            // synchronously.
            login.Execute(null, null);
            Assert.Equal(ATCallCenterAgentSimpleState.Available, agent.State);
            Assert.False(login.IsVisible(null, null));
            Assert.True(ready.IsChecked(null, null));

            afterCall.Execute(null, null);
            // Wrap-up is read through GetAgentStateOnline rather than agent.State.
            Assert.Equal(ATCallCenterAgentSimpleState.WrapUp, self.GetAgentStateOnline());
            Assert.True(afterCall.IsChecked(null, null));
            Assert.False(ready.IsChecked(null, null));

            ready.Execute(null, null);
            Assert.Equal(ATCallCenterAgentSimpleState.Available, agent.State);

            logoff.Execute(null, null);
            Assert.Equal(ATCallCenterAgentSimpleState.LoggedOut, agent.State);
            Assert.True(logoff.IsChecked(null, null));
            // Four commands were executed, giving four requests in execution order: Available,
            // WrapUp, Available, LoggedOut.
            Assert.Equal(new[] { ATCallCenterAgentSimpleState.Available, ATCallCenterAgentSimpleState.WrapUp, ATCallCenterAgentSimpleState.Available, ATCallCenterAgentSimpleState.LoggedOut }, FakeCallCenterServer.Last.Requested.ToArray());
        }

        [Fact]
        public void QueueCallEventsUpdateTheQueue()
        {
            var service = Connect();
            var queue = service.Container.Single().Queues.Single();
            ICCServiceCallbackContract callback = service;
            var cid = FakeCallCenterServer.ContainerId;

            // Start, update and end events carry the same call id "c1", which ties them to one
            // call: it is added, renamed, then removed.
            callback.OnQueueChanged(new ATCallCenterQueueMemberStartEventArgs(queue.ID, cid, "Bob", "+49301234", "c1", DateTime.UtcNow));
            var call = Assert.Single(queue.Calls);
            Assert.Equal("+49301234", call.Number);
            Assert.Equal(1, queue.CallCount);

            callback.OnQueueChanged(new ATCallCenterQueueMemberUpdateEventArgs(queue.ID, cid, "Bob B.", "+49301234", "c1"));
            Assert.Equal("Bob B.", Assert.Single(queue.Calls).Name);

            callback.OnQueueChanged(new ATCallCenterQueueMemberEndEventArgs(queue.ID, cid, "Bob B.", "+49301234", "c1", DateTime.UtcNow, DateTime.UtcNow));
            Assert.Empty(queue.Calls);
        }

        [Fact]
        public void AReconnectTakesTheProspectiveAgentsTheServerNowLists()
        {
            ATUri bob = new ATUri("xmpp:bob@example.test"), carol = new ATUri("xmpp:carol@example.test");
            var unity = new UnityContainer();
            unity.RegisterType<ATContractWrapper<ICCServiceContract, ICCServiceCallbackContract>, FakeCallCenterServer>();
            var service = new ATCallCenterClientService(unity);
            service.Connect();
            // Read right after Connect, so Last is this service's fake.
            var server = FakeCallCenterServer.Last;
            server.Prospects.Add(bob);
            server.Reconnect();
            var container = service.Container.Single();
            // After the first reconnect Bob is listed alongside the own user.
            Assert.Contains(bob.Value, container.ProspectiveAgents.Select(u => u.XmppAddress.Value));

            // The list is replaced, dropping Bob; after reconnecting, only Self and Carol should
            // remain.
            server.Prospects = new List<ATUri> { FakeCallCenterServer.Self, carol };
            server.Reconnect();
            var expected = new[] { FakeCallCenterServer.Self.Value, carol.Value };
            // Both sequences are sorted because the order is not part of the rule; the container's
            // users must match the prospects too.
            Assert.Equal(expected, container.ProspectiveAgents.Select(u => u.XmppAddress.Value).OrderBy(a => a));
            Assert.Equal(expected, container.User.Select(u => u.XmppAddress.Value).OrderBy(a => a));
        }
    }
}
