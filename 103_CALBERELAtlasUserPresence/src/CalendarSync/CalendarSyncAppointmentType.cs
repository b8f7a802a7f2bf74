/************************************************************************************************/
/// <summary>
///     CalendarSyncAppointmentType.
/// </summary>
/// <created>   13/04/2023 16:53:36 </created>
/************************************************************************************************/
namespace CALBEREL.Atlas.UserPresence.CalendarSync
{
	using System.Runtime.Serialization;

	/// <summary>
	/// The known types of AppointmentType for Exchange/Outlook
	/// </summary>
	[DataContract]
	public enum CalendarSyncAppointmentType
	{
		/// <summary>
		/// a default AppointmentType has not been set
		/// (e.g. an end-user device should not consider this an error)
		/// [0] Normal
		/// </summary>
		[EnumMember] 
		NotSet = 0,

		/// <summary>
		/// a normal appointment that occupies 1 instance in time
		/// normally has uid == id
		/// [0] Normal
		/// </summary>
		[EnumMember] 
		SingleInstance = 1,

		/// <summary>
		/// This appointment is the look-up for the rest of the recurrence pattern,
		/// and is not stored explicitly in the exchange database. It is there only as representation 
		/// (e.g. 'every monday at 9', etc). The 'actual' first occurrence is found seperately. 
		/// If two appointments have the same type, and the same appointment_uid, 
		/// they can be considered the same appointment and only 1 should be shown to user to avoid duplicate events on calendar ([1] Recurring Parent)
		/// [1] Recurring Parent
		/// </summary>
		[EnumMember] 
		SeriesMaster = 2,

		/// <summary>
		/// e.g. 2nd thursday of month. where there is no deviation from series master. 
		/// This is what the recurring 'actual' first appointment is stored as in the database
		/// (like any other occurence - contains data)
		/// [1] Recurring/Recurring Instance
		/// </summary>
		[EnumMember] 
		Occurence = 3,

		/// <summary>
		/// e.g. 1st thursday of month where the subject of the appointment is changed later in the series. 
		/// This mean the appointment takes the place of an occurance
		/// [1] Recurring/Recurring Instance (Modified Occurance)
		/// </summary>
		[EnumMember] 
		Exception = 4
	}
}
