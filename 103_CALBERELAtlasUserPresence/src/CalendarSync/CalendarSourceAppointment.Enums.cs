/************************************************************************************************/
/// <summary>
///     XAppointment.
/// </summary>
/// <created>   14/04/2023 11:48:33 </created>
/************************************************************************************************/
namespace CALBEREL.Atlas.UserPresence.CalendarSync
{
	#region .  using directives  .
	using System;
	using System.Globalization;
	using System.Xml.Schema;
	using System.Xml.Serialization;
	#endregion using directives

	/************************************************************************************************/
	/// <summary>
	///     State flags of an appointment.
	/// </summary>
	/// <created>   14/04/2023 11:48:34 </created>
	/************************************************************************************************/
	public enum eAppointmentStateFlags
	{
		/// <summary>
		/// This item is a meeting; otherwise it is just an appointment
		/// </summary>
		asfMeeting = 1,

		/// <summary>
		/// This item was received rather than created by the Calendar owner
		/// </summary>
		asfReceived = 2,

		/// <summary>
		/// This item was a meeting that was canceled
		/// </summary>
		asfCancelled = 4
	};

	/// <summary>
	/// eAppointmentFlags.
	/// </summary>
	[Flags]
	public enum eAppointmentFlags
	{
		/// <summary>
		/// None.
		/// </summary>
		None = 0,

		/// <summary>
		/// Invited.
		/// </summary>
		Invited = 1,

		/// <summary>
		/// The f exceptional attendees.
		/// </summary>
		FExceptionalAttendees = 2,

		/// <summary>
		/// The f exceptional body.
		/// </summary>
		FExceptionalBody = 4,
	}

	/// <summary>
	/// eCalendarAuxiliaryFlags.
	/// </summary>
  [Flags]
  public enum eCalendarAuxiliaryFlags
  {
		/// <summary>
		/// None.
		/// </summary>
		None = 0,
    /// <summary>
    /// Only bit so far; further members must use new powers of two because the enum is marked
    /// Flags.
    /// </summary>
    Copied = 1,
  }

  /// <summary>
  /// eCalendarBusyState.
  /// </summary>
  public enum eCalendarBusyState
  {
		/// <summary>
		/// The f busy status free.
		/// </summary>
		Free = 0,

		/// <summary>
		/// The f busy status tentative.
		/// </summary>
		Tentative = 1,

		/// <summary>
		/// The f busy status busy.
		/// </summary>
		Busy = 2,

		/// <summary>
		/// The f busy status out of office.
		/// </summary>
		OutOfOffice = 3,
    
    /// <summary>
    /// Values are plain states, not flags; one appointment has exactly one of them.
    /// </summary>
    WorkingElsewhere = 4, 
  }

  /// <summary>
  /// eCalendarResponseState.
  /// </summary>
  public enum eCalendarResponseState
  {
		/// <summary>
		/// The response none.
		/// </summary>
		None = 0,

		/// <summary>
		/// The response organized.
		/// </summary>
		Organized = 1,

		/// <summary>
		/// The response tentative.
		/// </summary>
		Tentative = 2,

		/// <summary>
		/// The response accepted.
		/// </summary>
		Accepted = 3,

		/// <summary>
		/// The response declined.
		/// </summary>
		Declined = 4,

		/// <summary>
		/// The response not responded.
		/// </summary>
		NotResponded = 5
	}

	/// <summary>
	/// eConferenceFlags.
	/// </summary>
	[Flags]
  public enum eConferenceFlags
  {
		/// <summary>
		/// None.
		/// </summary>
		None = 0,

		/// <summary>
		/// The entry ids match.
		/// </summary>
		EntryIdsMatch = 0x1,
    /// <summary>
    /// Set alongside or instead of EntryIdsMatch, because the enum is marked Flags.
    /// </summary>
    EntryIdsStringMatch = 0x2,
  }
}
