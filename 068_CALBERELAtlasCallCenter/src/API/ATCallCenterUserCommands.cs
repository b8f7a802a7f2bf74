/*
 * Builds the fixed set of call-center commands for one user and keeps their state current.
 * Agent-state commands (login, logoff, ready, wrap-up, busy, not ready) exist only when the owner
 * is the local self user; the three supervisor queue commands exist for every owner and act
 * through the self user's supervisor. A property observer watches the owner, its agent and the
 * self user, and any watched change calls Update, which makes every command re-raise all its
 * features. The constructor builds the commands, Attach wires the observer sources and the
 * container's queue-config event and refreshes, and Detach clears the owner and self, removes the
 * sources, unhooks the event and refreshes again. The queue commands resolve their users and queue
 * from the tuple context first, then from command data, then from toolbar data, and for users
 * finally from the owner.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.Model;
using System.Linq;

namespace CALBEREL.Atlas.CallCenter.API
{
    /// <summary>
    /// Extension of one ATCallCenterUser; Attach and Detach only take effect for the same user that
    /// was passed to the constructor.
    /// </summary>
    public class ATCallCenterUserCommands : IExtension<ATCallCenterUser>
    {
        //readonly required so there are only defined once
        private readonly IReadOnlyList<ATCommand> m_commands;

        public const string CommandKeyCallCenterAgentPositions = "CallCenterAgentPositions"; //should not be used (For hotline only)
        /// <summary>
        /// Read as a bool from command data by the add and remove text methods; true selects the
        /// hotline-context resource string instead of the plain one.
        /// </summary>
        public const string CommandKeyHotlineContext = "HotlineContext"; //should not be used (For hotline only)
        /// <summary>
        /// Handlers are registered per source type in the constructor, but sources are only added
        /// in Attach and in the agent handler, so no handler fires before Attach.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, null, true, true);

        /// <summary>
        /// Builds all commands up front; a_user.Container must be set because the self user is
        /// taken from it before any command exists.
        /// </summary>
        public ATCallCenterUserCommands(ATCallCenterUser a_user)
        {
            // Checked first because the next steps dereference a_user.Container.
            if (a_user == null)
            {
                throw new ArgumentNullException(nameof(a_user));
            }

            
            Owner = a_user; //the owner of the user commands
            // Self is the container's local user, so the queue commands always run through the
            // local supervisor even when Owner is some other user.
            Self = a_user.Container.SelfUser; // the self user of the commands

            // When the owner's Agent changes, the agent source is swapped so that ObjectState
            // changes of the new agent reach the handler below; a null agent removes the old
            // source.
            m_observer.RegisterHandler<ATCallCenterUser>(ATCallCenterUser.AgentProperty, (s, c) =>
            {
                // Only self owners track their agent; for other owners this handler neither swaps
                // the source nor refreshes.
                if (Owner != Self)
                {
                    return;
                }

                if (s.Agent == null)
                {
                    m_observer.RemoveSource<ATCallCenterAgent>();
                }
                else
                {
                    m_observer.AddOrReplaceSource(s.Agent, ATPropertyObserver.SourceReference.Strong);
                }

                //callcenter user commands we update always
                Update();
            });

            // Fires for the agent added as a source, so any state change of the self agent
            // re-evaluates all commands.
            m_observer.RegisterHandler<ATCallCenterAgent>(ATCallCenterObservableBase.ObjectStateProperty, (s, c) =>
            {
                Update();

            });

            // Fires for a watched ATCallCenterUser; Self is added as a source in Attach, so a
            // supervisor change refreshes the queue command predicates that test
            // Self.IsSuperVisorValid and IsSuperVisorOnline.
            m_observer.RegisterHandler<ATCallCenterUser>(ATCallCenterUser.SuperVisorProperty, (s, c) =>
            {
                
                Update();

            });

            // License changes on Self affect the queue command predicates that test
            // Self.HasLicense.
            m_observer.RegisterHandler<ATCallCenterSelfUser>(ATCallCenterSelfUser.HasLicenseProperty, (s, c) =>
            {

                Update();

            });

            //Commands for call center users
            if (Owner.IsSelf)
            {

                // The current local user is logged on available
                //
                CmdLogin = new ATCommand(
                    ATCommandId.AgentLogin,
                    (cd) => Owner.Agent.ChangeState(ATCallCenterAgentSimpleState.Available),
                    (cd) => Owner.IsAgentOnline(true),
                    (cd) => Owner.HasAnyAgentMaxCaps(ATCallCenterAgentCaps.CanSetStateAvailable, true) && Owner.GetAgentStateOnline(true) == ATCallCenterAgentSimpleState.LoggedOut,
                    null,
                    (cd) => ResX.Ids_Cmd_AgentLoginObj,
                    (cd) => ResX.Ids_Cmd_AgentLoginTTObj,
                    (cd) => GetOrder(CmdLogin));

                // The current local user is logged off
                //
                CmdLogoff = new ATCommand(
                    ATCommandId.AgentLogoff,
                    (cd) => ChangeAgentState(Owner.Agent, ATCallCenterAgentSimpleState.LoggedOut, cd),
                    (cd) => Owner.IsAgentOnline(true),
                    (cd) => Owner.HasAnyAgentMaxCaps(ATCallCenterAgentCaps.CanSetStateLoggedOut, true),
                    (cd) => Owner.GetAgentStateOnline(true) == ATCallCenterAgentSimpleState.LoggedOut,
                    (cd) => ResX.Ids_Cmd_AgentLogoffObj,
                    (cd) => ResX.Ids_Cmd_AgentLogoffTTObj,
                    (cd) => GetOrder(CmdLogoff));

                // The current local agent is on available
                //
                CmdSetReady = new ATCommand(
                    ATCommandId.AgentReady,
                    (cd) => Owner.Agent.ChangeState(ATCallCenterAgentSimpleState.Available),
                    (cd) => Owner.IsAgentOnline(true) && Owner.GetAgentStateOnline(true) != ATCallCenterAgentSimpleState.InAQueueCall,
                    (cd) => Owner.HasAnyAgentMaxCaps(ATCallCenterAgentCaps.CanSetStateAvailable, true) && Owner.GetAgentStateOnline(true).IsLoggedIn(),
                    (cd) => Owner.GetAgentStateOnline(true).IsAvailable(),
                    (cd) => ResX.Ids_Cmd_AgentReadyObj,
                    (cd) => ResX.Ids_Cmd_AgentReadyTTObj,
                    (cd) => GetOrder(CmdSetReady));

                // The current local user set his status to WorkingAfterCall
                //
                CmdSetWorkingAftgerCall = new ATCommand(
                    ATCommandId.AgentWorkingAfterCall,
                    (cd) => ChangeAgentState(Owner.Agent, ATCallCenterAgentSimpleState.WrapUp, cd),
                    (cd) => Owner.IsAgentOnline(true) && Owner.GetAgentStateOnline(true) != ATCallCenterAgentSimpleState.InAQueueCall,
                    (cd) => Owner.HasAnyAgentMaxCaps(ATCallCenterAgentCaps.CanSetStateWrapUp, true),
                    (cd) => Owner.GetAgentStateOnline(true) == ATCallCenterAgentSimpleState.WrapUp,
                    (cd) => ResX.Ids_Cmd_AgentWorkingObj,
                    (cd) => ResX.Ids_Cmd_AgentWorkingTTObj,
                    (cd) => GetOrder(CmdSetWorkingAftgerCall));

                // The current local user set his status to Busy
                //
                CmdSetBusy = new ATCommand(
                    ATCommandId.AgentBusy,
                    (cd) => Task.FromResult(false), // this is done by adding the user to a queue automatically at hotline side
                    (cd) => Owner.IsAgentOnline(true),
                    (cd) => Owner.GetAgentStateOnline(true) == ATCallCenterAgentSimpleState.InAQueueCall,
                    (cd) => Owner.GetAgentStateOnline(true) == ATCallCenterAgentSimpleState.InAQueueCall,
                    (cd) => ResX.Ids_Cmd_AgentBusyObj,
                    (cd) => ResX.Ids_Cmd_AgentBusyTTObj,
                    (cd) => GetOrder(CmdSetBusy));

                // The current local user set his status to NotReady
                //
                CmdSetNotReady = new ATCommand(
                    ATCommandId.AgentNotReady,
                    (cd) => Owner.Agent.ChangeState(ATCallCenterAgentSimpleState.OnBreak),
                    (cd) => Owner.IsAgentOnline(true) && Owner.GetAgentStateOnline(true) != ATCallCenterAgentSimpleState.InAQueueCall,
                    (cd) => Owner.HasAnyAgentMaxCaps(ATCallCenterAgentCaps.CanSetStateOnBreak, true),
                    (cd) => Owner.GetAgentStateOnline(true) == ATCallCenterAgentSimpleState.OnBreak,
                    (cd) => ResX.Ids_Cmd_AgentNotReadyObj,
                    (cd) => ResX.Ids_Cmd_AgentNotReadyTTObj,
                    (cd) => GetOrder(CmdSetNotReady));
            }

            // Adds agents to a queue
            //
            CmdAddAgentToQueue = new ATCommand<Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue>>(
                ATCommandId.CallCenterAddAgentToQueue,
                (c, cd) => Self.SuperVisor.AddAgentsToQueue(FindUsers(c, cd), FindQueue(c, cd)),
                (c, cd) => Self.IsSuperVisorOnline(true) && FindQueue(c, cd)?.IsAutomaticAddAgentBehaviorEnabled == false,
                (c, cd) => Self.IsSuperVisorValid(true) && (IsQueueAgent(c, cd) == false && Self.HasLicense ? IsProspectiveAgent(c, cd) : false),
                null,
                (c, cd) => SetAddAgentFromQueueCommandText(c, cd),
                (c, cd) => ResX.Ids_Cmd_AddAgentToQueueTTObj);

            // Removes agents from a queue (similar to CallCenterAddAgentToQueue)
            //
            CmdRemoveAgentFromQueue = new ATCommand<Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue>>(
                ATCommandId.CallCenterRemoveAgentFromQueue,
                (c, cd) => Self.SuperVisor.RemoveAgentsFromQueue(FindUsers(c, cd), FindQueue(c, cd)),
                (c, cd) => Self.IsSuperVisorOnline(true) && FindQueue(c, cd)?.IsAutomaticAddAgentBehaviorEnabled == false,
                (c, cd) => Self.IsSuperVisorValid(true) && (IsQueueAgent(c, cd) == true) && Self.HasLicense,
                null,
                (c, cd) => SetRemoveAgentFromQueueCommandText(c, cd),
                (c, cd) => ResX.Ids_Cmd_RemoveAgentFromQueueTTObj);

            // Sets a list of agents and their positions in a queue or moves the position of existing queue agents
            //
            CmdCallCenterSetQueueAgents = new ATCommand<Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue>>(
                ATCommandId.CallCenterSetQueueAgents,
                (c, cd) => Self.SuperVisor.AddOrUpdateQueueAgents(FindUsers(c, cd, true), FindQueue(c, cd), ATCallCenterAgentPositions.TryParse(cd)),

                (c, cd) => Self.IsSuperVisorOnline(true) && ATCallCenterAgentPositions.IsEnabled(c.Item1, c.Item2, cd),
                (c, cd) => Self.IsSuperVisorValid(true) && Self.HasLicense && ((IsQueueAgent(c, cd) == true && ATCallCenterAgentPositions.PositionsEnabled(c.Item1, c.Item2, cd) != null) || ATCallCenterAgentPositions.PositionsEnabled(c.Item1, c.Item2, cd) == null),
                null,
                (c, cd) => SetAgentPositionInQueueCommandText(c, cd),
                (c, cd) => ResX.Ids_Cmd_AddAgentToQueueTTObj);

            // The six agent commands are only assigned when Owner.IsSelf, so for other users those
            // entries are null here and are dropped below, leaving just the three queue commands.
            List<ATCommand> l_commands = new List<ATCommand>()
            {
                CmdLogin,
                CmdLogoff,
                CmdSetReady,
                CmdSetWorkingAftgerCall,
                CmdSetBusy,
                CmdSetNotReady,
                CmdAddAgentToQueue,
                CmdRemoveAgentFromQueue,
                CmdCallCenterSetQueueAgents,
            };

            // Remove all commands that are not initialized
            l_commands.RemoveAll(x => x == null);

            // Fixed after construction; Update and Commands both use this list, so commands cannot
            // be added later.
            m_commands = l_commands.AsReadOnly();
        }

        /// <summary>
        /// Tri-state membership test. It returns null when users or queue cannot be resolved or
        /// when the agents disagree, false when no resolved user has an agent, and otherwise true
        /// or false as all agents agree. Example: agents A (in queue) and B (not in queue) give
        /// true after A, then hit the mixed branch on B and return null. The add predicate needs
        /// false, so null or true hides adding; the remove predicate needs true.
        /// </summary>
        private bool? IsQueueAgent(Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue> a_context, IATCommandData a_commandData)
        {
            List<ATCallCenterUser> l_users = FindUsers(a_context, a_commandData);
            ATCallCenterQueue l_queue = FindQueue(a_context, a_commandData);

            if (l_users == null || l_queue == null)
            {
                return null;
            }

            // Users without an agent are ignored; if none has one, the result is false rather than
            // null.
            var l_agents = l_users.Select(x => x.Agent).Where(x => x != null).ToList();

            // attention!!! For agent filtering from hotline and the queue filter "Agent" value the result can always be "true" if the user is not added to
            // the queue directly, but is configured as a second preferred (or third etc.) agent!
            //
            if (l_agents.Count == 0)
            {
                return false;
            }

            // Starts undecided; the first agent fixes the expected answer and any later
            // disagreement returns null.
            bool? l_isQueueAgent = null;

            foreach (var l_agent in l_agents)
            {
                // Uses the queue's own Agents collection.
                if (l_queue.Agents.Contains(l_agent))
                {
                    if (l_isQueueAgent == false)
                    {
                        // If there are mixed results it is not possible to determine the result
                        //
                        return null;
                    }

                    l_isQueueAgent = true;
                }
                else
                {
                    if (l_isQueueAgent == true)
                    {
                        // If there are mixed results it is not possible to determine the result
                        //
                        return null;
                    }

                    l_isQueueAgent = false;
                }
            }

            // Cannot be null here, because the list is non-empty and every agent sets a value.
            return l_isQueueAgent;
        }

        /// <summary>
        /// Checks only the first user flagged IsProspectiveAgent against the queue container's
        /// ProspectiveAgents. Example: users [X not prospective, Y prospective] test only Y, and
        /// users with no prospective entry give false.
        /// </summary>
        private bool IsProspectiveAgent(Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue> a_context, IATCommandData a_commandData)
        {
            List<ATCallCenterUser> l_users = FindUsers(a_context, a_commandData);
            ATCallCenterQueue l_queue = FindQueue(a_context, a_commandData);

            if (l_users == null || l_queue == null)
            {
                return false;
            }

            // For now just consider the first prospective user
            //
            var l_users2 = l_users.Where(x => x.IsProspectiveAgent).ToList();
            if (l_users2.Count == 0)
            {
                return false;
            }

            return l_queue.Container.ProspectiveAgents.Contains(l_users2[0]);
        }

        /// <summary>
        /// Order of lookup: tuple Item1 (copied to a new list), then the "CallCenterUser" command
        /// data, then the same toolbar data, then Owner. A non-null but empty Item1 does not fall
        /// back; it gives null, or an empty list when a_emptyList is true. The set-queue-agents
        /// command passes true so an empty selection reaches AddOrUpdateQueueAgents instead of
        /// becoming null.
        /// </summary>
        private List<ATCallCenterUser> FindUsers(Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue> a_context, IATCommandData a_commandData, bool a_emptyList = false)
        {
            if (a_context?.Item1 != null)
            {
                List<ATCallCenterUser> l_users = new List<ATCallCenterUser>(a_context.Item1);
                if (l_users.Count == 0 && !a_emptyList)
                {
                    return null;
                }

                return l_users;
            }

            ATCallCenterUser l_user = null;
            if (a_commandData != null)
            {
                l_user = a_commandData.GetCommandData<ATCallCenterUser>("CallCenterUser",
                    default(ATCallCenterUser), false) ??
                         a_commandData.GetToolbarData<ATCallCenterUser>("CallCenterUser",
                             default(ATCallCenterUser), false, true);
            }

            // With no user in the context or in the data, the command targets the user this
            // instance belongs to.
            if (l_user == null)
            {
                l_user = Owner;
            }

            // Owner is null after Detach, so this branch applies to commands evaluated on a
            // detached instance.
            if (l_user == null)
            {
                if (!a_emptyList)
                {
                    return null;
                }

                return new List<ATCallCenterUser>();
            }

            return new List<ATCallCenterUser>() { l_user };
        }

        /// <summary>
        /// Tuple Item2 wins; otherwise the "CallCenterQueue" key is tried in command data, then in
        /// toolbar data. It can return null, and the add and remove predicates use ?. so that a
        /// null queue compares unequal to false.
        /// </summary>
        private ATCallCenterQueue FindQueue(Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue> a_context, IATCommandData a_commandData)
        {
            ATCallCenterQueue l_queue = a_context?.Item2;
            if (l_queue == null && a_commandData != null)
            {
                l_queue = a_commandData.GetCommandData<ATCallCenterQueue>(
                    "CallCenterQueue", default(ATCallCenterQueue), false) ??
                          a_commandData.GetToolbarData<ATCallCenterQueue>(
                              "CallCenterQueue", default(ATCallCenterQueue), false, true);
            }

            return l_queue;
        }

        //
        // Commands
        //

        private ATCallCenterUser Owner
        {
            get; set;
        }

        private ATCallCenterSelfUser Self
        {
            get; set;
        }

        private ATCommand CmdLogin
        {
            get; set;
        }

        private ATCommand CmdLogoff
        {
            get; set;
        }

        private ATCommand CmdSetReady
        {
            get; set;
        }

        private ATCommand CmdSetWorkingAftgerCall
        {
            get; set;
        }

        private ATCommand CmdSetBusy
        {
            get; set;
        }

        private ATCommand CmdSetNotReady
        {
            get; set;
        }

        private ATCommand CmdAddAgentToQueue
        {
            get;
            set;
        }

        private ATCommand CmdRemoveAgentFromQueue
        {
            get;
            set;
        }

        private ATCommand CmdCallCenterSetQueueAgents
        {
            get;
            set;
        }

        /// <summary>
        /// Holds only the commands created for this owner: nine for the self user and three for
        /// others.
        /// </summary>
        public IReadOnlyList<ATCommand> Commands
        {
            get
            {
                return m_commands;
            }
        }

        /// <summary>
        /// Raises all features on every command, so each predicate and text lambda is re-evaluated;
        /// it is called by the observer handlers, Attach and Detach.
        /// </summary>
        private void Update()
        {
            m_commands.ForEach(c =>
            {
                c.RaiseFeaturesChanged(ATCommand.Feature.All);
            });
        }

        /// <summary>
        /// Used by logoff and wrap-up only. If command data carries true under
        /// "CancelTeamDeskStateCommandCommandData", the state change is skipped, but the task still
        /// reports true. Login, ready and not-ready call ChangeState directly and do not read this
        /// flag.
        /// </summary>
        private Task<bool> ChangeAgentState(ATCallCenterAgent a_agent, ATCallCenterAgentSimpleState a_state, IATCommandData a_commandData)
        {
            bool l_cancelTeamDeskCommand = false;
            // The out variable stays false when a_commandData is null, so the state change then
            // goes ahead.
            a_commandData?.GetCommandData<bool>("CancelTeamDeskStateCommandCommandData", out l_cancelTeamDeskCommand);
            
            if (!l_cancelTeamDeskCommand)
            {
                a_agent.ChangeState(a_state);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Refreshes only the add and remove commands, whose predicates read queue settings; the
        /// set-queue-agents command is not refreshed by this event.
        /// </summary>
        private void Container_OnAgentQueueConfigChanged(object sender, EventArgs e)
        {
            CmdAddAgentToQueue.RaiseFeaturesChanged(ATCommand.Feature.All);
            CmdRemoveAgentFromQueue.RaiseFeaturesChanged(ATCommand.Feature.All);
        }

        /// <summary>
        /// Looks up the static order table by command id; a null command or an id that is not in
        /// the table gives 0. Example: AgentBusy gives 1 and AgentLogoff gives 6. The lambdas pass
        /// their own property, which is assigned by the time they run.
        /// </summary>
        private int GetOrder(ATCommand a_cmd)
        {
            if (a_cmd == null)
            {
                return 0;
            }

            if (m_agentCommandOrder.TryGetValue(a_cmd.CommandId, out int l_order))
            {
                return l_order;
            }

            return 0;
        }

        /// <summary>
        /// Chooses the remove text from the hotline-context flag in command data; without data or
        /// with the flag false, the plain resource is used.
        /// </summary>
        private object SetRemoveAgentFromQueueCommandText(Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue> a_context, IATCommandData a_commandData)
        {
            if (a_commandData != null)
            {
                // The out bool keeps its default of false if the key is absent.
                a_commandData.GetCommandData(CommandKeyHotlineContext, out bool commandDataHotlineContext);
                if (commandDataHotlineContext)
                {
                    return ResX.Ids_Cmd_RemoveAgentFromQueueHotlineContextObj;
                }
            }

            return ResX.Ids_Cmd_RemoveAgentFromQueueObj;
        }

        /// <summary>
        /// Mirrors the remove text method with the add resources.
        /// </summary>
        private object SetAddAgentFromQueueCommandText(Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue> a_context, IATCommandData a_commandData)
        {
            if (a_commandData != null)
            {
                a_commandData.GetCommandData(CommandKeyHotlineContext, out bool commandDataHotlineContext);
                if (commandDataHotlineContext)
                {
                    return ResX.Ids_Cmd_AddAgentToQueueHotlineContextObj;
                }
            }

            return ResX.Ids_Cmd_AddAgentToQueueObj;
        }

        /// <summary>
        /// Text depends on the parsed positions in the command data. MoveUp is checked before
        /// MoveDown, so it wins when both are set, and with no parse result or neither flag the
        /// general set-agents text is returned. These texts are literal strings, not resources.
        /// </summary>
        private object SetAgentPositionInQueueCommandText(Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue> a_context, IATCommandData a_commandData)
        {
            var cap = ATCallCenterAgentPositions.TryParse(a_commandData);
            if (cap != null)
            {
                if (cap.MoveUp)
                {
                    return ($"Position nach oben/vorne");
                }

                if (cap.MoveDown)
                {
                    return ($"Position nach unten/hinten");
                }
            }

            return ($"Agenten und Positionen setzen");
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for any owner other than the constructor's, and also
        /// after Detach because Owner is then null. Self is added so the supervisor and license
        /// handlers fire, and the current agent is added for self owners; later agent replacements
        /// are handled by the Agent handler. Update then refreshes all commands once.
        /// </summary>
        public void Attach(ATCallCenterUser a_owner)
        {
            if (Owner == null || a_owner != Owner)
            {
                throw new ArgumentOutOfRangeException(nameof(a_owner));
            }

            m_observer.TryAddSource(Self, ATPropertyObserver.SourceReference.Strong);

            if (Owner.IsSelf)
            {
                m_observer.TryAddSource(Owner.Agent, ATPropertyObserver.SourceReference.Strong);
            }

            Owner.Container.OnAgentQueueConfigChanged += Container_OnAgentQueueConfigChanged;

            Update();
        }

        /// <summary>
        /// Ignores null or foreign owners. Owner and Self are cleared first, so the event is
        /// unhooked through a_owner's container rather than Owner's. The final Update re-evaluates
        /// the commands against the cleared state. After this, Attach always throws, because Owner
        /// stays null.
        /// </summary>
        public void Detach(ATCallCenterUser a_owner)
        {
            if (a_owner != null && a_owner == Owner)
            {
                Owner = null;
                Self = null;

                // Drops every source, including the agent added by the Agent handler, so no
                // further handler calls reach this instance.
                m_observer.ClearSource();

                a_owner.Container.OnAgentQueueConfigChanged -= Container_OnAgentQueueConfigChanged;

                Update();
            }
        }

        /// <summary>
        /// Shared by all instances; only the six agent-state commands have entries, read by
        /// GetOrder with values 1 (busy) through 6 (logoff).
        /// </summary>
        private static readonly IReadOnlyDictionary<ATCommandId, int> m_agentCommandOrder = new Dictionary<ATCommandId, int>()
        {
            {  ATCommandId.AgentBusy, 1},
            {  ATCommandId.AgentLogin, 2},
            {  ATCommandId.AgentReady, 3},
            {  ATCommandId.AgentWorkingAfterCall, 4},
            {  ATCommandId.AgentNotReady, 5},
            {  ATCommandId.AgentLogoff, 6},
        };
    }
}
