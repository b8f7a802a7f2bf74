/*
 * Runs supervisor operations on call center queues. Each public method checks its arguments and
 * forwards one request to the container's service, returning that task without awaiting it. The
 * container is always reached through the owning user. AddOrUpdateQueueAgents either syncs a
 * queue's agents to a requested list, or shifts chosen agents one place up or down, and sends the
 * resulting address lists. The lifecycle overrides return early when the object is already in the
 * target state, so repeated calls reach the base transition only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.CallCenter.Info;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TeamDesk;

namespace CALBEREL.Atlas.CallCenter.API
{
  public class ATCallCenterSuperVisor : ATCallCenterObservableBase
  {
    public ATCallCenterUser User { get; private set; }

    /// <summary>
    /// Read through User on every access, so it follows whatever container that user holds; User
    /// must be set for any service call in this class to work.
    /// </summary>
    public ATCallCenterContainer Container => User.Container;

    private ATCallCenterSuperVisor() : base(ATCallCenterObjectState.Unknown)
    {
    }

    internal ATCallCenterSuperVisor(ATCallCenterUser a_user) : base(ATCallCenterObjectState.Unknown)
    {
      User = a_user;
    }

    public Task AddOrUpdateQueueAgents(IEnumerable<ATCallCenterUser> a_agents, ATCallCenterQueue a_queue,ATCallCenterAgentPositions a_positions = null)
    {
      if (a_agents == null)
      {
        throw new ArgumentNullException("a_agents");
      }
      if (a_queue == null)
      {
        throw new ArgumentNullException("a_queue");
      }
      // Explicit positioning is refused for queues that do not use agent order, before any other
      // work is done.
      if (a_positions != null && !a_queue.IsAgentOrderUsed())
      {
        throw new ArgumentOutOfRangeException("a_positions", "Positions are not supported by this type of queue");
      }
      var agents = a_agents.ToList();
      // Loops over a copy so agents can be removed from the list inside the loop. Users who are
      // not prospective agents, or who belong to a container other than the queue's, are logged
      // and dropped.
      foreach (ATCallCenterUser agent in agents.ToList())
        if(!agent.IsProspectiveAgent || agent.Container.ID != a_queue.Container.ID)
        {
          Log.ERROR(() => $"User is not a prospective agent: {agent}");
          agents.Remove(agent);
        }
      if (a_positions == null)
      {
        // Sync mode, matched by XmppAddress: with queue agents A,B and requested B,C, A goes to
        // the remove set, C goes to the add set (paired with 0), and B,C is sent as the full list.
        var agentsActive = a_queue.Agents.Select(x => x.User).ToList();
        var agentsRemove = agentsActive.Where(a1 => agents.All(a2 => a1.XmppAddress != a2.XmppAddress)).ToList();
        var agentsAdd = agents.Where(a1 => agentsActive.All(a2 => a1.XmppAddress != a2.XmppAddress)).ToList();
        return Container.Service.QueueAddOrUpdateAgentsAsync(Container.ID, a_queue.ID, agentsAdd.Select(x => (x.XmppAddress, 0)), agentsRemove.Select(x => x.XmppAddress), agents.Select(x => x.XmppAddress));
      }
      if (a_positions.Positions != null)
      {
        throw new NotSupportedException();
      }
      if (a_positions.MoveUp || a_positions.MoveDown)
      {
        // Reorder mode works on the current queue order. Only agents that are both queued and
        // requested move, and they are taken in queue order.
        var agentsQueue = a_queue.Agents.Select(x => x.User).ToList();
        var agentsToMove = agentsQueue.Where(a1 => agents.Any(a2 => a2.XmppAddress == a1.XmppAddress)).ToList();
        int by = a_positions.MoveUp ? -1 : 1;
        // Moving down starts from the lowest agent so neighbours keep their order. For queue
        // A,B,C,D moving B,C down, C goes to index 3 and then B to index 2, giving A,D,B,C;
        // without reversing, B and C would swap and then swap back.
        if (a_positions.MoveDown)
          agentsToMove.Reverse();
        foreach (var agent in agentsToMove)
        { 
          var idx = agentsQueue.IndexOf(agent);
          // An agent already at the top when moving up, or at the bottom when moving down, stays
          // where it is, so idx+by never leaves the list.
          if (idx >= 0 &&  (!a_positions.MoveUp || idx != 0) && (!a_positions.MoveDown || idx != agentsQueue.Count - 1))
          {
            agentsQueue.RemoveAt(idx);
            agentsQueue.Insert(idx+by,agent);
          }
        }
        var agentsAdd = agentsQueue.Select(a => a.XmppAddress).ToList();
        // Only the full reordered address list is sent; the add and remove arguments are null.
        return Container.Service.QueueAddOrUpdateAgentsAsync(Container.ID, a_queue.ID, null, null, agentsAdd);
      }
      // Reached when positions are given but ask for no move.
      throw new InvalidOperationException();
    }

    /// <summary>
    /// Users without the prospective agent role are logged and skipped; the rest are sent by
    /// address, even when none remain.
    /// </summary>
    public Task AddAgentsToQueue(IEnumerable<ATCallCenterUser> a_prospectiveAgents, ATCallCenterQueue a_queue)
    {
      if (a_prospectiveAgents == null)
      {
        throw new ArgumentNullException("a_prospectiveAgents");
      }
      if (a_queue == null)
      {
        throw new ArgumentNullException("a_queue");
      }
      List<ATUri> agentNames = new List<ATUri>();
      a_prospectiveAgents.ForEach(x =>
      {
        if (!x.IsProspectiveAgent)
        {
          Log.ERROR(() => $"User is not a prospective agent: {x}");
          return;
        }
        agentNames.Add(x.XmppAddress);
      });
      
      return Container.Service.QueueAddAgentsAsync(Container.ID, a_queue.ID, agentNames);
    }

    /// <summary>
    /// Sends every given user's address without checking role or membership.
    /// </summary>
    public Task RemoveAgentsFromQueue(IEnumerable<ATCallCenterUser> a_agents, ATCallCenterQueue a_queue)
    {
      if (a_agents == null)
      {
        throw new ArgumentNullException("a_agents");
      }
      if (a_queue == null)
      {
        throw new ArgumentNullException("a_queue");
      }

      List <ATUri> agentNames = new List<ATUri>();
      a_agents.ForEach(x =>
      {
        agentNames.Add(x.XmppAddress);
      });

      return Container.Service.QueueRemoveAgentsAsync(Container.ID, a_queue.ID, agentNames);
    }

    public Task ChangeDistributionStrategyForQueue(ATCallCenterQueue a_queue, ATCallCenterQueueStrategy a_strategy)
    {
      if(a_queue == null)
        throw new ArgumentNullException("a_queue");
      return Container.Service.QueueChangeStrategy(Container.ID, a_queue.ID, a_strategy);
    }

    public Task ChangeAutomaticAddAgentBehavior(ATCallCenterQueue a_queue,Boolean a_on)
    {
      if(a_queue == null)
        throw new ArgumentNullException("a_queue");
      return Container.Service.ChangeAutomaticAddAgentBehavior(Container.ID, a_queue.ID, a_on);
    }

    internal override void Close()
    {
      if(IsClosed)
        return;
      base.Close();
    }

    internal override void SetOffline()
    {
      if(IsOffline)
        return;
      base.SetOffline();
    }

    internal override void SetOnline()
    {
      if(IsOnline)
        return;
      base.SetOnline();
    }
  }

}
