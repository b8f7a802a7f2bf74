using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.CallCenter.API
{
    /// <summary>User comparer for queue agent ordering</summary>
    public class ATCallCenterUserComparer : IComparer<ATCallCenterUser>
    {
        /// <summary>Queue</summary>
        private readonly ATCallCenterQueue m_queue;

        /// <summary>C'tor</summary>
        /// <param name="a_queue">Queue</param>
        public ATCallCenterUserComparer(ATCallCenterQueue a_queue)
        {
            m_queue = a_queue ?? throw new ArgumentNullException(nameof(a_queue));
        }

        /// <summary>Compares user positions in queues</summary>
        /// <param name="x">User 1</param>
        /// <param name="y">User 2</param>
        /// <returns>lt 0 if user x is before user y in queue,
        /// 0 if user x and user y are identical,
        /// gt 0 if user x is later than user y in queue</returns>
        public int Compare(ATCallCenterUser x, ATCallCenterUser y)
        {
            // Reference equality first, so two nulls compare equal; a lone null sorts before any
            // user.
            if (x == y) { return 0; }
            if (x == null) { return -1; }
            if (y == null) { return 1; }

            // A missing position becomes 0, and a stored position of 0 is treated the same way, so
            // both map to int.MaxValue below and sort after every positioned agent.
            int l_posx = m_queue.AgentPosition(x.XmppAddress).GetValueOrDefault();
            int l_posy = m_queue.AgentPosition(y.XmppAddress).GetValueOrDefault();
            if (l_posx == 0) { l_posx = int.MaxValue; }
            if (l_posy == 0) { l_posy = int.MaxValue; }

            int l_compare = l_posx.CompareTo(l_posy);
            // Equal positions, including two unpositioned agents, fall back to address order so
            // the result is deterministic.
            if (l_compare == 0) { l_compare = x.XmppAddress.CompareTo(y.XmppAddress); }
            return l_compare;
        }
        static private readonly ATUri[] m_empty = new ATUri[0];
    }
}
