/*
 * Declares the reachability states of team desk members and queues with implicit values counting
 * up from zero, so inserting or moving a member renumbers every later one.
 */
namespace CALBEREL.XPhone.Classes
{
	/// <summary>
	/// Reachability of a team desk member or queue, shown as tooltip through ConsolidatedTeamDeskStateHelper.
	/// </summary>
	public enum ConsolidatedTeamDeskState
	{
		Reachable,
		NotReachableHotlineOffline,
		NotReachableHotlineUnavailable,
		NotReachableHotlineNumberNotConfigured,
		NotReachableHotlineNumberNotConfiguredSupervisor,
		NotReachableAgentInAQueueCall,
		NotReachableAgentLoggedOut,
		NotReachableAgentOnBreak,
		NotReachableAgentOnWrapUp,
		NotReachableAgentReceiving,
		NotReachableTeamMemberNotAssigned,
		NotReachableSupervisorOnly,
		/// <summary>
		/// Present is 12, after the twelve members above it take 0 to 11.
		/// </summary>
		Present,
		AfterCallWork,
		Announcement,
		InCall,
		ExtensionNotReachable,
		Melody,
		QueueDeleted,
		QueueInactive,
		QueueNoAgents,
		QueueNoAgentsAndSuperVisor,
		QueueUnreachableSuperVisor,
		QueueUnreachableNonAgent
	}
}
