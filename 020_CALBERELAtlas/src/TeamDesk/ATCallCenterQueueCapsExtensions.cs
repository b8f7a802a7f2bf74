/*
 * Answers whether a queue's capability flags permit a given distribution strategy by mapping each
 * strategy to its matching capability bit and testing that bit with a bitwise AND against the
 * flags value.
 */
#region Using Directives

using System;

#endregion

namespace CALBEREL.Atlas.TeamDesk
{
    /* *************************************************************************
     * ATCallCenterQueueCapsExtensions
     * ************************************************************************* */
    public static class ATCallCenterQueueCapsExtensions
    {
        /* ..... Public Functions ..... */
        #region Public Functions

        public static bool CanSetStrategy(this ATCallCenterQueueCaps a_queueCaps, ATCallCenterQueueStrategy a_strategy)
        {
            // Each of the nine strategy cases checks one flag, so a single caps value may allow
            // several strategies at once.
            switch (a_strategy)
            {
                case ATCallCenterQueueStrategy.AgentWithFewestCalls:
                    // Example: with caps CanRandom | CanRingAll this AND yields 0 and returns
                    // false, while Random or RingAll would return true.
                    return (a_queueCaps & ATCallCenterQueueCaps.CanAgentWithFewestCalls) != 0;
                case ATCallCenterQueueStrategy.AgentWithLeastTalkTime:
                    return (a_queueCaps & ATCallCenterQueueCaps.CanAgentWithLeastTalkTime) != 0;
                case ATCallCenterQueueStrategy.LongestIdleAgent:
                    return (a_queueCaps & ATCallCenterQueueCaps.CanLongestIdleAgent) != 0;
                case ATCallCenterQueueStrategy.Random:
                    return (a_queueCaps & ATCallCenterQueueCaps.CanRandom) != 0;
                case ATCallCenterQueueStrategy.RingAll:
                    return (a_queueCaps & ATCallCenterQueueCaps.CanRingAll) != 0;
                case ATCallCenterQueueStrategy.RingProgressively:
                    return (a_queueCaps & ATCallCenterQueueCaps.CanRingProgressively) != 0;
                case ATCallCenterQueueStrategy.RoundRobin:
                    return (a_queueCaps & ATCallCenterQueueCaps.CanRoundRobin) != 0;
                case ATCallCenterQueueStrategy.SequentiallyByAgentOrder:
                    return (a_queueCaps & ATCallCenterQueueCaps.CanSequentiallyByAgentOrder) != 0;
                case ATCallCenterQueueStrategy.TopDown:
                    return (a_queueCaps & ATCallCenterQueueCaps.CanTopDown) != 0;
            }

            // Any strategy value not named above, including an undefined number cast to the enum,
            // is reported as not settable.
            return false;
        }

        #endregion
    }    
}
