namespace CALBEREL.XPhone.Model
{
	/// <summary>
	///   Enumeration of advanced presence states of XP.
	/// </summary>
	public enum XPContactAdvancedPresenceState
	{
		/// <summary>
		/// The numbers are fixed explicitly, so reordering members does not change their values.
		/// Presence states use 0–4 and telephony states start at 20, which leaves 5–19 unassigned.
		/// </summary>
		Offline = 0,
		Online = 1,
		DoNotDisturb = 2,
		Busy = 3,
		Away = 4,
		RingingInternal = 20,
		RingingExternal = 21,
		SpeakingInternal = 22,
		SpeakingExternal = 23,
		/// <summary>
		/// In a conference call (named by other client versions; the next telephony state).
		/// </summary>
		CAPS_IN_A_CONFERENCE_CALL = 24
	}
}
