/*
 * Builds a fixed set of six agent commands (login, logoff, ready, working after call, busy, not
 * ready) whose lambdas read and drive the agent held in Owner. The constructor only records the
 * agent; line and agent change events are subscribed when the WCF extension Attach is called with
 * that same agent. After that, each change event makes every command raise a features-changed
 * notification for all features so a bound UI can re-query them. Detach clears Owner, unsubscribes
 * both events and refreshes the commands on a thread-pool task; lambdas that test Owner for null
 * then see no agent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Telephony.Model
{
    using CALBEREL.Atlas.Model;
    //
    // <para>
    // This class exposes Telephony commands
    // </para>
    // <para>
    // It refers to an underlying telephone agent model (<see cref="IATTAgent"/>); that is passed to the constructor
    // </para>
    // <para>
    // The object exposes a collection of <see cref="ATCommand"/> (<see cref="Commands"/>) that should be bound to an UI to visualize the
    // available commands
    // </para>
    // <para>
    // When the underlying agent or its line changes status, each command raises a features changed notification
    // so the UI can refresh/rebind and present an updated situation
    // </para>
    //
    public class ATTAgentCommands : System.ServiceModel.IExtension<IATTAgent>
    {
        #region Constructors
        /// <summary>
        /// Builds an instance with a <see cref="IATTAgent"/> reference
        /// </summary>
        /// <param name="a_agent">The underlying telephone agent model <see cref="IATTAgent"/></param>
        /// <remarks>Cannot be null</remarks>
        public ATTAgentCommands(IATTAgent a_agent)
        {
            // A null agent is rejected before any command is built.
            if (a_agent == null)
            {
                throw new ArgumentNullException("a_agent");
            }
            #region Build Agent Commands
            // The argument is a tuple whose Item1 and Item2 are passed to LoginAsync in that
            // order; a null tuple throws ArgumentNullException named "LoginAsync".
            this.CmdLogin = new ATCommand<Tuple<string, string>>(ATCommandId.AgentLogin
                , (c, cd) => { if (c == null) { throw new ArgumentNullException("LoginAsync"); } return this.Owner.LoginAsync(c.Item1, c.Item2); }
                , (c, cd) => { return this.Owner.CanLogin; }
                , (c, cd) => { return Owner != null && this.Owner.IsEnabled && this.Owner.CanLogoff == false; }
                , null
                , (c, cd) => ResX.Ids_Cmd_AgentLoginObj
                , (c, cd) => ResX.Ids_Cmd_AgentLoginTTObj
                , (c, cd) => this.GetOrder(this.CmdLogin)
                , ATCommand.Feature.CanExecute | ATCommand.Feature.IsVisible
                , ATCommand.Feature.All
                );
            this.CmdLogoff = new ATCommand(ATCommandId.AgentLogoff
                , cd => { return this.Owner.LogoffAsync(); }
                , cd => { return this.Owner.CanLogoff; }
                , cd => { return Owner != null && this.Owner.IsEnabled && this.Owner.CanLogin == false; }
                , null
                , cd => ResX.Ids_Cmd_AgentLogoffObj
                , cd => ResX.Ids_Cmd_AgentLogoffTTObj
                , cd => this.GetOrder(this.CmdLogoff)
                , ATCommand.Feature.CanExecute | ATCommand.Feature.IsVisible
                , ATCommand.Feature.All
                );
            // State commands share SetStateAsync and CanSetState; their fourth lambda also
            // requires the state bit in ValidStates, and the fifth reports whether the agent is
            // already in that state.
            this.CmdSetReady = new ATCommand(ATCommandId.AgentReady
                , (cd) => this.SetStateAsync(enumAgentStates.AGENTSTATE_READY)
                , (cd) => CanSetState(enumAgentStates.AGENTSTATE_READY)
                , (cd) => { return Owner != null && this.Owner.IsEnabled && this.Owner.CanLogin == false && (this.Owner.ValidStates & enumAgentStates.AGENTSTATE_READY) != 0; }
                , (cd) => { return AgentState == enumAgentStates.AGENTSTATE_READY; }
                , (cd) => ResX.Ids_Cmd_AgentReadyObj
                , (cd) => ResX.Ids_Cmd_AgentReadyTTObj
                , (cd) => this.GetOrder(this.CmdSetReady)
                , ATCommand.Feature.CanExecute | ATCommand.Feature.IsVisible
                , ATCommand.Feature.All
                );
            this.CmdSetWorkingAftgerCall = new ATCommand(ATCommandId.AgentWorkingAfterCall
                , cd => SetStateAsync(enumAgentStates.AGENTSTATE_WORKINGAFTERCALL)
                , cd => CanSetState(enumAgentStates.AGENTSTATE_WORKINGAFTERCALL)
                , cd => { return Owner != null && this.Owner.IsEnabled && this.Owner.CanLogin == false && (this.Owner.ValidStates & enumAgentStates.AGENTSTATE_WORKINGAFTERCALL) != 0; }
                , cd => { return AgentState == enumAgentStates.AGENTSTATE_WORKINGAFTERCALL; }
                , cd => ResX.Ids_Cmd_AgentWorkingObj
                , cd => ResX.Ids_Cmd_AgentWorkingTTObj
                , cd => this.GetOrder(this.CmdSetWorkingAftgerCall)
                , ATCommand.Feature.CanExecute | ATCommand.Feature.IsVisible
                , ATCommand.Feature.All
                );
            this.CmdSetBusy = new ATCommand(ATCommandId.AgentBusy
                , cd => SetStateAsync(enumAgentStates.AGENTSTATE_BUSY)
                , cd => CanSetState(enumAgentStates.AGENTSTATE_BUSY)
                , cd => { return Owner != null && this.Owner.IsEnabled && this.Owner.CanLogin == false && (this.Owner.ValidStates & enumAgentStates.AGENTSTATE_BUSY) != 0 && AgentState == enumAgentStates.AGENTSTATE_BUSY; }
                , cd => { return AgentState == enumAgentStates.AGENTSTATE_BUSY; }
                , cd => ResX.Ids_Cmd_AgentBusyObj
                , cd => ResX.Ids_Cmd_AgentBusyTTObj
                , cd => this.GetOrder(this.CmdSetBusy)
                , ATCommand.Feature.CanExecute | ATCommand.Feature.IsVisible
                , ATCommand.Feature.All
                );
            this.CmdSetNotReady = new ATCommand(ATCommandId.AgentNotReady
                , cd => SetStateAsync(enumAgentStates.AGENTSTATE_NOTREADY)
                , cd => CanSetState(enumAgentStates.AGENTSTATE_NOTREADY)
                , cd => { return Owner != null && this.Owner.IsEnabled && this.Owner.CanLogin == false && (this.Owner.ValidStates & enumAgentStates.AGENTSTATE_NOTREADY) != 0; }
                , cd => { return AgentState == enumAgentStates.AGENTSTATE_NOTREADY; }
                , cd => ResX.Ids_Cmd_AgentNotReadyObj
                , cd => ResX.Ids_Cmd_AgentNotReadyTTObj
                , cd => this.GetOrder(this.CmdSetNotReady)
                , ATCommand.Feature.CanExecute | ATCommand.Feature.IsVisible
                , ATCommand.Feature.All
                );
            // The list order is the order Commands exposes; the display ranking comes separately
            // from GetOrder.
            this.m_commands = new List<ATCommand>
                {
                      this.CmdLogin
                    , this.CmdLogoff
                    , this.CmdSetReady
                    , this.CmdSetWorkingAftgerCall
                    , this.CmdSetBusy
                    , this.CmdSetNotReady
                };
            #endregion Build Agent Commands
            // With the default init flag this only stores the agent; no events are subscribed
            // until Attach is called.
            this.AttachOnce(a_agent);
        }
        #endregion Constructors

        /// <summary>
        /// The available agent commands
        /// </summary>
        public IReadOnlyList<ATCommand> Commands
        {
            get
            {
                // Returns the same list instance, typed as read-only for callers.
                return this.m_commands;
            }
        }
        #region Private members
        // the agent commands
        private readonly List<ATCommand> m_commands;
        // the underlying agent
        private IATTAgent Owner { get; set; }
        // Agent Login command
        private ATCommand CmdLogin { get; set; }
        // Agent Ready command
        private ATCommand CmdSetReady { get; set; }
        // Agent Working after call command
        private ATCommand CmdSetWorkingAftgerCall { get; set; }
        // Agent Busy command
        private ATCommand CmdSetBusy { get; set; }
        // Agent NotReady command 
        private ATCommand CmdSetNotReady { get; set; }
        // Agent Logoff command
        private ATCommand CmdLogoff { get; set; }

        /// <summary>
        /// Asking for the current state returns an already completed task with false and never
        /// calls the agent.
        /// </summary>
        private Task SetStateAsync(enumAgentStates a_state)
        {
            if (a_state == this.AgentState)
            {
                return Task.FromResult<bool>(false);
            }
            // With no agent (after Detach) this throws InvalidOperationException synchronously
            // instead of returning a faulted task.
            return (this.Owner ?? throw new InvalidOperationException()).SetStateAsync(a_state);
        }
        /// <summary>
        /// The current state always counts as settable; for example, Ready while already Ready
        /// gives true. Otherwise the agent must exist, allow state changes, and have the state's
        /// bit set in ValidNewStates.
        /// </summary>
        private bool CanSetState(enumAgentStates a_state)
        {
            var owner = this.Owner;
            if (a_state == this.AgentState) { return true; }
            return owner != null && owner.CanSetState == true && (owner.ValidNewStates & a_state) != 0;
        }

        private enumAgentStates AgentState
        {
            // Only the low 8 bits of the agent state are kept, so a state of 0x104 reads as 0x04;
            // with no agent the value is 0.
            get { return this.Owner == null ? (enumAgentStates)0 : (this.Owner.State & (enumAgentStates)255); }
        }
        /// <summary>
        /// A null command or an id missing from the order table both give 0.
        /// </summary>
        private int GetOrder(ATCommand a_cmd)
        {
            if (a_cmd == null)
            {
                return 0;
            }
            int i;
            if (m_agentCommandOrder.TryGetValue(a_cmd.CommandId, out i))
            {
                return i;
            }
            return 0;
        }
        /// <summary>
        /// Change arguments are ignored; any line change refreshes all commands.
        /// </summary>
        void OnLineChange(IATTLine a_line, enumLineStates a_nNewState, enumLineStates a_nOldState, enumLineChange a_nLineChange, enumFeatures a_nChangedFeatures)
        {
            this.Update();
        }
        /// <summary>
        /// Any agent change refreshes all commands the same way.
        /// </summary>
        void OnAgentChange(IATTAgent a_agent, enumAgentStates a_nNewState, enumAgentStates a_nOldState, enumAgentChange a_nAgentChange)
        {
            this.Update();
        }

        /// <summary>
        /// In both branches every command raises FeaturesChanged for all features, whether or not
        /// an agent is held.
        /// </summary>
        private void Update()
        {
            if (this.Owner == null)
            {
                this.m_commands.ForEach(c => c.RaiseFeaturesChanged(ATCommand.Feature.All));
                return;
            }
            this.m_commands.ForEach(c => c.RaiseFeaturesChanged(ATCommand.Feature.All));
        }
        /// <summary>
        /// 0 until the first successful subscribing attach, then 1; it is never reset, so a second
        /// attach never subscribes again.
        /// </summary>
        private int m_attacheOnce;
        /// <summary>
        /// With a_init true this only records the owner; with false it performs the one-time event
        /// subscription.
        /// </summary>
        private void AttachOnce(IATTAgent a_owner, bool a_init = true)
        {
            if (a_init)
            {
                // The owner is stored only when none is held and no attach has happened yet.
                if (this.Owner == null && this.m_attacheOnce == 0)
                {
                    this.Owner = a_owner;
                }
                return;
            }
            // Does nothing when no agent is given or the extension is detached.
            if (a_owner == null || this.Owner == null)
            {
                return;
            }
            // Attaching an agent other than the one given to the constructor throws
            // ArgumentOutOfRangeException.
            if (a_owner != this.Owner)
            {
                throw new ArgumentOutOfRangeException(nameof(a_owner));
            }
            // CompareExchange lets exactly one caller pass, even when Attach runs concurrently, so
            // handlers are never added twice.
            if (Interlocked.CompareExchange(ref this.m_attacheOnce, 1, 0) != 0)
            {
                return;
            }
            // Subscribes to the agent's line as well, so the agent's Line must be non-null here.
            a_owner.Line.OnLineChange += OnLineChange;
            a_owner.OnAgentChange += OnAgentChange;
            // Refreshes right away so the UI reflects the state at attach time rather than waiting
            // for the first event.
            this.Update();
        }

        #endregion Private members
        /// <summary>
        /// See <see cref="System.ServiceModel.IExtension{T}.Attach(T)"/>
        /// </summary>
        /// <param name="a_owner"></param>
        public void Attach(IATTAgent a_owner)
        {
            // Uses the subscribing path; the agent must be the one passed to the constructor.
            this.AttachOnce(a_owner, false);
        }
        /// <summary>
        /// See <see cref="System.ServiceModel.IExtension{T}.Detach(T)"/>
        /// </summary>
        /// <param name="a_owner"></param>
        public void Detach(IATTAgent a_owner)
        {
            // Only the agent currently held is detached; any other agent or null is ignored.
            if (a_owner != null && this.Owner == a_owner)
            {
                // Owner is cleared before unsubscribing, so predicates evaluated afterwards see no
                // agent.
                this.Owner = null;
                a_owner.Line.OnLineChange -= OnLineChange;
                a_owner.OnAgentChange -= OnAgentChange;
                // The refresh runs on the thread pool and is not awaited, so Detach returns before
                // the commands notify and listeners are called on a pool thread.
                Task.Run(() => { this.Update(); });
            }
        }
        /// <summary>
        /// Display ranking by command id: Busy 1, Ready 2, Working after call 3, Not ready 4, Login
        /// 5, Logoff 6.
        /// </summary>
        static IReadOnlyDictionary<ATCommandId, int> m_agentCommandOrder = new Dictionary<ATCommandId, int>
        {
              { ATCommandId.AgentLogin, 5 }
            , { ATCommandId.AgentLogoff, 6 }
            , { ATCommandId.AgentReady, 2 }
            , { ATCommandId.AgentWorkingAfterCall, 3 }
            , { ATCommandId.AgentBusy, 1 }
            , { ATCommandId.AgentNotReady, 4 }
        };
    }
}
