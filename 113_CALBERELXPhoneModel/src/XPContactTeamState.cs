namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Represents XP contact team states.
	/// </summary>
	/// <remarks>The wrapper will map the team states from VoipSP.TeamState to this values.</remarks>
	public enum XPContactTeamState
	{
		/// <summary>
		/// No team state of the operator.
		/// </summary>
		None,

		/// <summary>
		/// Team state of an operator who has only one call. 
		/// Interpretation: The operator who is phone busy and not rejecting calls.
		/// </summary>
		Ringing,

		/// <summary>
		/// Currently, the operator has only one call coming from external callers and another caller can be added to the call (intercom).
		/// Interpretation: The operator who is phone busy and not rejecting calls from another team member.
		/// Attention: If the operator is busy but rejecting calls from others: “busy external“.
		/// </summary>
		RingingExternal,

		/// <summary>
		/// The operator has at least two calls and NO calls are from external others.
		/// Interpretation: The operator who is phone busy and rejecting calls from another team member.
		/// Attention: If the operator is busy without rejecting calls from others: “busy“!!!
		/// </summary>
		Busy,

		/// <summary>
		/// The operator has at least two calls and at least one call is external.
		/// </summary>
		BusyExternal,

		/// <summary>
		/// The operator has directed all calls to a designated destination.
		/// </summary>
		Forward,

		/// <summary>
		/// The operator does not answer internal calls actively. Incoming internal calls ring without any tone on their phones.
		/// Calls from other agents can be accepted.
		/// External callers get a busy tone unless the operator has forwarded all calls to another station.
		/// </summary>
		DoNotDisturb,

		/// <summary>
		/// The operator is at active break in the Aspect Web Client/CT/... GUI.
		/// </summary>
		ACDBusy,

		/// <summary>
		/// The operator is at inactive break in the Aspect Web Client/CT/... GUI.
		/// </summary>
		ACDNotReady,

		/// <summary>
		/// The operator is at inactive break after call in the Aspect Web Client/CT/... GUI.
		/// </summary>
		ACDWorkingAfterCall,

		/// <summary>
		/// The operator is (still) in the queue of the Aspect Web Client/CT/..
		/// </summary>
		ACDReady,

		/// <summary>
		/// The team state of the operator allows a pick up by another member of a team.
		/// In this case, an incoming call does not ring on the phone of the called operator first.
		/// <remarks>Only allowed if the team supports pick ups for ringing operators.</remarks>
		/// </summary>
		PickUpIsPossible,

		/// <summary>
		/// The operator has set a follow me number and all his calls are switched to this number independent of his interval monitoring state (follow me).
		/// </summary>
		ForwardFollowMe,

		/// <summary>
		/// The operator is offline (named by other client versions).
		/// </summary>
		Offline
	}
}
