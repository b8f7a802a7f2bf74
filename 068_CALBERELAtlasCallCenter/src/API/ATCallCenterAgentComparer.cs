/*
 * Orders call center agents by their position in one queue's agent order. Agents with no position
 * are pushed behind every positioned agent, null agents sort first, and ties fall back to
 * comparing XMPP addresses so the order is stable.
 */
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.CallCenter.API;

public class ATCallCenterAgentComparer : IComparer<ATCallCenterAgent>
{
    private static readonly ATUri[]      m_empty = new ATUri[0];

    private readonly        ATCallCenterQueue m_queue;

    /// <summary>
    /// The comparer is bound to one queue, whose agent order supplies every position it compares.
    /// </summary>
    public ATCallCenterAgentComparer(ATCallCenterQueue a_queue)
    {
        m_queue      = a_queue ?? throw new ArgumentNullException(nameof(a_queue));
    }

    public int Compare(ATCallCenterAgent x, ATCallCenterAgent y)
    {
        if (ReferenceEquals(x, y))
        {
            return 0;
        }

        if (x == null)
        {
            return -1;
        }

        if (y == null)
        {
            return 1;
        }

        // A missing position and a position of 0 are treated the same and mapped to int.MaxValue
        // below, so unplaced agents sort last. For example, positions 2 and none become 2 and
        // MaxValue, which gives -1.
        int l_xIndex = m_queue.AgentPosition(x.User.XmppAddress) ?? 0;
        int l_yIndex = m_queue.AgentPosition(y.User.XmppAddress) ?? 0;

        if (l_xIndex == 0)
        {
            l_xIndex = int.MaxValue;
        }

        if (l_yIndex == 0)
        {
            l_yIndex = int.MaxValue;
        }

        int l_result = l_xIndex.CompareTo(l_yIndex);

        // Two unplaced agents, or two agents with the same position, are ordered by XMPP address
        // rather than reported as equal.
        if (l_result == 0)
        {
            l_result = x.User.XmppAddress.CompareTo(y.User.XmppAddress);
        }

        return l_result;
    }
}
