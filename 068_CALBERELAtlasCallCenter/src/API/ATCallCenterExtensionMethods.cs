/*
 * Extension helpers for call center users, agents, queues and enum states. The user and agent
 * checks share one pattern: a null user, or by default any user other than the local one, gives
 * false or Unknown before any other check. Further helpers look up commands and the local agent or
 * user through containers and extension registries. Others map queue and agent states to resource
 * strings, report which queue strategies use agent order or level, and convert between XMPP
 * address strings and ATUri arrays.
 */
using System;
using System.Linq;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.TeamDesk;

namespace CALBEREL.Atlas.CallCenter.API;

public static class ATCallCenterExtensionMethods
{
    /// <summary>
    /// True when the agent is online and holds at least one of the requested capability flags.
    /// </summary>
    public static bool HasAnyAgentCapsOnline(this ATCallCenterUser a_user, ATCallCenterAgentCaps a_caps, bool a_onlySelf = true)
    {
        if (a_user == null || (a_onlySelf && !a_user.IsSelf))
        {
            return false;
        }

        ATCallCenterAgent l_agent = a_user.Agent;

        if (l_agent == null)
        {
            return false;
        }

        return l_agent.ObjectState == ATCallCenterObjectState.Online && ((l_agent.Caps & a_caps) != ATCallCenterAgentCaps.Unknown);
    }

    public static bool HasAllAgentCapsOnline(this ATCallCenterUser a_user, ATCallCenterAgentCaps a_caps, bool a_onlySelf = true)
    {
        // A request for Unknown is rejected up front, so the result never depends on masking with
        // it. Otherwise every requested flag must be set on the online agent.
        if (a_user == null || (a_onlySelf && !a_user.IsSelf) || a_caps == ATCallCenterAgentCaps.Unknown)
        {
            return false;
        }

        ATCallCenterAgent l_agent = a_user.Agent;

        if (l_agent == null)
        {
            return false;
        }

        return l_agent.ObjectState == ATCallCenterObjectState.Online && a_caps == (l_agent.Caps & a_caps);
    }

    /// <summary>
    /// Same overlap test as the online variant, but against MaxCaps and without checking whether
    /// the agent is online.
    /// </summary>
    public static bool HasAnyAgentMaxCaps(this ATCallCenterUser a_user, ATCallCenterAgentCaps a_caps, bool a_onlySelf = true)
    {
        if (a_user == null || (a_onlySelf && !a_user.IsSelf))
        {
            return false;
        }

        ATCallCenterAgent l_agent = a_user.Agent;

        if (l_agent == null)
        {
            return false;
        }

        return (l_agent.MaxCaps & a_caps) != ATCallCenterAgentCaps.Unknown;
    }

    /// <summary>
    /// Requires every requested flag in MaxCaps. Online state is not checked.
    /// </summary>
    public static bool HasAllAgentMaxCaps(this ATCallCenterUser a_user, ATCallCenterAgentCaps a_caps, bool a_onlySelf = true)
    {
        if (a_user == null || (a_onlySelf && !a_user.IsSelf) || a_caps == ATCallCenterAgentCaps.Unknown)
        {
            return false;
        }

        ATCallCenterAgent l_agent = a_user.Agent;

        if (l_agent == null)
        {
            return false;
        }

        return a_caps == (l_agent.MaxCaps & a_caps);
    }

    /// <summary>
    /// This checks the user's own ObjectState, not the agent object's, and it also requires the
    /// agent role and an agent object.
    /// </summary>
    public static bool IsAgentOnline(this ATCallCenterUser a_user, bool a_onlySelf = true)
    {
        if (a_user == null || (a_onlySelf && !a_user.IsSelf))
        {
            return false;
        }

        return a_user.ObjectState == ATCallCenterObjectState.Online && a_user.IsAgent && a_user.Agent != null;
    }

    /// <summary>
    /// Like IsAgentOnline but ignores online state, so it only confirms the agent role and an agent
    /// object.
    /// </summary>
    public static bool IsAgentValid(this ATCallCenterUser a_user, bool a_onlySelf = true)
    {
        if (a_user == null || (a_onlySelf && !a_user.IsSelf))
        {
            return false;
        }

        return a_user.IsAgent && a_user.Agent != null;
    }

    /// <summary>
    /// This mirrors the agent checks for the supervisor role, using the user's ObjectState.
    /// </summary>
    public static bool IsSuperVisorOnline(this ATCallCenterUser a_user, bool a_onlySelf = true)
    {
        if (a_user == null || (a_onlySelf && !a_user.IsSelf))
        {
            return false;
        }

        return a_user.ObjectState == ATCallCenterObjectState.Online && a_user.IsSuperVisor && a_user.SuperVisor != null;
    }

    public static bool IsSuperVisorValid(this ATCallCenterUser a_user, bool a_onlySelf = true)
    {
        if (a_user == null || (a_onlySelf && !a_user.IsSelf))
        {
            return false;
        }

        return a_user.IsSuperVisor && a_user.SuperVisor != null;
    }

    /// <summary>
    /// Returns Unknown unless the user's agent exists and its own ObjectState is Online.
    /// </summary>
    public static ATCallCenterAgentSimpleState GetAgentStateOnline(this ATCallCenterUser a_user, bool a_onlySelf = true)
    {
        if (a_user == null || (a_onlySelf && !a_user.IsSelf))
        {
            return ATCallCenterAgentSimpleState.Unknown;
        }

        ATCallCenterAgent l_agent = a_user.Agent;

        if (l_agent == null || l_agent.ObjectState != ATCallCenterObjectState.Online)
        {
            return ATCallCenterAgentSimpleState.Unknown;
        }

        return l_agent.State;
    }

    /// <summary>
    /// Same rule starting from an agent. The self check goes through the agent's User.
    /// </summary>
    public static ATCallCenterAgentSimpleState GetAgentStateOnline(this ATCallCenterAgent a_agent, bool a_onlySelf = true)
    {
        if (a_agent == null || (a_onlySelf && !a_agent.User.IsSelf) || a_agent.ObjectState != ATCallCenterObjectState.Online)
        {
            return ATCallCenterAgentSimpleState.Unknown;
        }

        return a_agent.State;
    }

    /// <summary>
    /// Looks up the command registry among the user's extensions and returns the first command with
    /// a matching id, or null.
    /// </summary>
    public static ATCommand FindCommand(this ATCallCenterUser a_this, ATCommandId a_id)
    {
        //No Extensions no Commands :)
        if (a_this == null || !a_this.HasExtensions)
        {
            return null;
        }

        //If there is no Registry for commands = > no commands
        var l_ac = a_this.Extensions.Find<ATCallCenterUserCommands>();
        if (l_ac == null)
        {
            return null;
        }

        //Returns the right command
        return l_ac.Commands.FirstOrDefault(c => c.CommandId == a_id);
    }

    /// <summary>
    /// Returns the agent if self is an agent otherwise null
    /// </summary>
    /// <param name="a_callCenter"></param>
    /// <returns></returns>
    public static ATCallCenterAgent FindSelfAgent(this ATCallCenterClientService a_callCenter)
    {
        if (a_callCenter == null)
        {
            return null;
        }

        // A container whose SelfUser is null counts as Idle and is skipped. The first container
        // whose self user is not idle and has an agent wins.
        ATCallCenterContainer l_container = a_callCenter.Container.FirstOrDefault(x => (x.SelfUser?.ObjectState ?? ATCallCenterObjectState.Idle) != ATCallCenterObjectState.Idle && x.SelfUser?.Agent != null);

        return l_container?.SelfUser?.Agent;
    }

    /// <summary>
    /// Finds the self user
    /// </summary>
    /// <param name="a_callCenterQueue"></param>
    /// <returns>The self user if found otherwise null</returns>
    public static ATCallCenterUser FindSelfUser(this ATCallCenterQueue a_callCenterQueue)
    {
        if (a_callCenterQueue == null)
        {
            return null;
        }

        ATCallCenterContainer l_callCenterContainer = a_callCenterQueue.Container;

        if (l_callCenterContainer == null)
        {
            return null;
        }

        var l_users = l_callCenterContainer.User;

        if (l_users == null)
        {
            return null;
        }

        return l_users.FirstOrDefault(a_x => a_x.IsSelf);
    }

    #region State

    /// <summary>
    /// Queue states not listed here have no description and give null.
    /// </summary>
    public static ATResourceString Description(this ATCallCenterQueueState a_state)
    {
        switch (a_state)
        {
            case ATCallCenterQueueState.Available:
                return ResX.Ids_QueueState_AvailableObj;
            case ATCallCenterQueueState.Unavailable:
                return ResX.Ids_QueueState_UnavailableObj;
            case ATCallCenterQueueState.Busy:
                return ResX.Ids_QueueState_BusyObj;
            case ATCallCenterQueueState.NoAgentsAvailable:
                return ResX.Ids_QueueState_NoAgentsAvailableObj;
            case ATCallCenterQueueState.NoNumberConfigured:
                return ResX.Ids_QueueState_NoNumberConfiguredObj;

            default:
                return null;
        }
    }

    /// <summary>
    /// Several agent states share one label: Available, AvailableWithWrapUp and Receiving show as
    /// ready, LoggedOut and OnBreak as not ready. Unlisted states give null.
    /// </summary>
    public static ATResourceString Description(this ATCallCenterAgentSimpleState a_state)
    {
        switch (a_state)
        {
            case ATCallCenterAgentSimpleState.Available:
            case ATCallCenterAgentSimpleState.AvailableWithWrapUp:
            case ATCallCenterAgentSimpleState.Receiving:
                return ResX.Ids_AgentStateReadyObj;
            case ATCallCenterAgentSimpleState.LoggedOut:
            case ATCallCenterAgentSimpleState.OnBreak:
                return ResX.Ids_AgentStateNotReadyObj;
            case ATCallCenterAgentSimpleState.WrapUp:
                return ResX.Ids_AgentStateWorkingObj;
            case ATCallCenterAgentSimpleState.InAQueueCall:
                return ResX.Ids_AgentStateBusyObj;

            default:
                return null;
        }
    }

    public static bool IsAvailable(this ATCallCenterAgentSimpleState a_state)
    {
        return a_state == ATCallCenterAgentSimpleState.Available || a_state == ATCallCenterAgentSimpleState.AvailableWithWrapUp;
    }

    /// <summary>
    /// Any known state other than LoggedOut counts as logged in, including OnBreak and WrapUp.
    /// </summary>
    public static bool IsLoggedIn(this ATCallCenterAgentSimpleState a_state)
    {
        return a_state != ATCallCenterAgentSimpleState.Unknown && a_state != ATCallCenterAgentSimpleState.LoggedOut;
    }

    #endregion

    #region Agent Order

    /// <summary>
    /// A null queue reports false instead of throwing.
    /// </summary>
    public static bool IsAgentOrderUsed(this ATCallCenterQueue a_queue)
    {
        return a_queue != null && a_queue.Strategy.IsAgentOrderUsed();
    }

    /// <summary>
    /// Only SequentiallyByAgentOrder and RingAll depend on agent order. AgentPositions uses this
    /// check to decide whether a reorder request applies.
    /// </summary>
    public static bool IsAgentOrderUsed(this ATCallCenterQueueStrategy a_strategy)
    {
        switch (a_strategy)
        {
            case ATCallCenterQueueStrategy.SequentiallyByAgentOrder:
            case ATCallCenterQueueStrategy.RingAll:
                return true;
        }

        return false;
    }

    #endregion

    public static bool IsAgentLevelUsed(this ATCallCenterQueue a_queue)
    {
        return a_queue != null && a_queue.Strategy.IsAgentLevelUsed();
    }

    /// <summary>
    /// Every strategy falls to the default branch, so this currently returns false for all of them.
    /// </summary>
    public static bool IsAgentLevelUsed(this ATCallCenterQueueStrategy a_strategy)
    {
        switch (a_strategy)
        {
            default:
                return false;
        }
    }

    #region Internal Conversion

    /// <summary>
    /// Wraps each string as an XMPP ATUri. Null maps to null rather than to an empty array.
    /// </summary>
    internal static ATUri[] DeserializeXmpp(this string[] a_xmpp)
    {
        if (a_xmpp == null)
        {
            return null;
        }

        return a_xmpp.Select(x => new ATUri(x, ATUri.UriKind.XMPP)).ToArray();
    }

    /// <summary>
    /// Reverses DeserializeXmpp by taking each ATUri's Value. Null stays null.
    /// </summary>
    internal static string[] SerializeXmpp(this ATUri[] a_xmpp)
    {
        if (a_xmpp == null)
        {
            return null;
        }

        return a_xmpp.Select(x => x.Value).ToArray();
    }

    #endregion
}
