/*
 * Maps a telephony agent state flag set onto one user service agent state, taking the first flag
 * that matches in a fixed priority order.
 */
using CALBEREL.Atlas.Telephony;

namespace CALBEREL.Atlas.UserService
{
    /// <summary>
    /// Usm telephone agent state converter.
    /// </summary>
	public class USMTelephoneAgentStateConverter
    {

        public static USMTelephoneAgentState Convert(enumAgentStates a_agentStates)
        {
            // The checks run in priority order, so a value with both the logged-off and ready
            // flags set yields LoggedOff. Reordering these lines changes such results.
            if (a_agentStates.HasFlag(enumAgentStates.AGENTSTATE_LOGGEDOFF)) { return USMTelephoneAgentState.LoggedOff; }
            if (a_agentStates.HasFlag(enumAgentStates.AGENTSTATE_READY)) { return USMTelephoneAgentState.Ready; }
            if (a_agentStates.HasFlag(enumAgentStates.AGENTSTATE_WORKINGAFTERCALL)) { return USMTelephoneAgentState.WorkingAfterCall; }
            if (a_agentStates.HasFlag(enumAgentStates.AGENTSTATE_BUSY)) { return USMTelephoneAgentState.Busy; }
            if (a_agentStates.HasFlag(enumAgentStates.AGENTSTATE_NOTREADY)) { return USMTelephoneAgentState.NotReady; }

            return USMTelephoneAgentState.Unknown;
        }

    
    }

 
}
