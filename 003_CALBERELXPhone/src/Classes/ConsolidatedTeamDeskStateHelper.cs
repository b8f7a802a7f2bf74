/*
 * Maps each ConsolidatedTeamDeskState handled in the switch to its localized Resource text for
 * display. Any value without a case, including members added later, yields an empty string. The
 * return type is object, although every branch returns a string.
 */
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.Classes
{
	public static class ConsolidatedTeamDeskStateHelper
	{
		public static object ProcessTeamDeskState(ConsolidatedTeamDeskState a_teamDeskState)
		{
			switch (a_teamDeskState)
			{
				case ConsolidatedTeamDeskState.Reachable:
					return Resource.TeamDeskMemberReachable;
				case ConsolidatedTeamDeskState.NotReachableHotlineOffline:
					return Resource.TeamDeskMemberNotReachableHotlineOffline;
				case ConsolidatedTeamDeskState.NotReachableAgentInAQueueCall:
					return Resource.TeamDeskMemberNotReachableInAQueueCall;
				// The LoggedOut state uses the LoggedOff resource.
				case ConsolidatedTeamDeskState.NotReachableAgentLoggedOut:
					return Resource.TeamDeskMemberNotReachableLoggedOff;
				case ConsolidatedTeamDeskState.NotReachableAgentOnBreak:
					return Resource.TeamDeskMemberNotReachableOnBreak;
				case ConsolidatedTeamDeskState.NotReachableAgentOnWrapUp:
					return Resource.TeamDeskMemberNotReachableOnWrapUp;
				case ConsolidatedTeamDeskState.NotReachableAgentReceiving:
					return Resource.TeamDeskMemberNotReachableReceiving;
				case ConsolidatedTeamDeskState.NotReachableHotlineUnavailable:
					return Resource.TeamDeskMemberNotReachableHotlineUnavailable;
				// NotAssigned uses the Unassigned resource.
				case ConsolidatedTeamDeskState.NotReachableTeamMemberNotAssigned:
					return Resource.TeamDeskMemberNotReachableUnassigned;
				case ConsolidatedTeamDeskState.NotReachableSupervisorOnly:
					return Resource.TeamDeskMemberNotReachableSupervisorOnly;
				case ConsolidatedTeamDeskState.NotReachableHotlineNumberNotConfigured:
					return Resource.TeamDeskMemberNotReachableHotlineNumberNotConfigured;
				// This supervisor variant takes its text from a TeamDeskSupervisor resource
				// instead of a TeamDeskMember one.
				case ConsolidatedTeamDeskState.NotReachableHotlineNumberNotConfiguredSupervisor:
					return Resource.TeamDeskSupervisorNotReachableHotlineNumberNotConfigured;
			}

			return string.Empty;
		}
	}
}
