/************************************************************************************************/
/// <summary>
///     MeetingResponseStatus_t.
/// </summary>
/// <created>   12/04/2023 11:33:02 </created>
/************************************************************************************************/
namespace CALBEREL.Atlas.UserPresence.CalendarDatabase
{
	using CALBEREL.Atlas.UserPresence.CalendarSync;
	using System.Xml.Schema;
	using System.Xml.Serialization;

	/************************************************************************************************/
	/// <summary>
	///     Status of a meeting.
	/// </summary>
	/// <created>   12/04/2023 11:33:02 </created>
	/************************************************************************************************/
	public enum MeetingResponseStatus_t : byte
	{
		/// <summary>
		///     Status is not known yet
		/// </summary>
		None = 0,

		/// <summary>
		///     Appointment was organized by us
		/// </summary>
		Organized = 1,

		/// <summary>
		///     The appointment was accepted tentatively
		/// </summary>
		Tentative = 2,

		/// <summary>
		///     The appointment was accepted
		/// </summary>
		Accepted = 3,

		/// <summary>
		///     The appointment was declined
		/// </summary>
		Declined = 4,

		/// <summary>
		///     response not yet requested
		/// </summary>
		NotResponded = 5
	}
	/// <summary>
	///     RecurrenceEndKind_t.
	/// </summary>
	/// <created>26.04.2010</created>
	public enum RecurrenceEndKind_t : byte
	{
		/// <summary>
		///     the recurrent appointment has no end date
		///     self defined end date/ occurences are not yet known
		/// </summary>
		NoEndDate = 0,

		/// <summary>
		///     the recurrent appointment ends after the occurences, see occurences
		/// </summary>
		EndAfterOccurrences = 1,

		/// <summary>
		///     the recurrent appointment ends at the end date, see enddate
		/// </summary>
		EndByDate = 2
	}


	/// <summary>
	///     RecurrenceType_t.
	/// </summary>
	/// <created>26.04.2010</created>
	public enum RecurrenceType_t : byte
	{
		/// <summary>
		///     There is no recurrence set for the appointment.
		/// </summary>
		No_Recurrence = 0,

		/// <summary>
		///     Every x.th day.
		/// </summary>
		Repeat_every_nth_day = 1,

		/// <summary>
		///     Every workday.
		/// </summary>
		Repeat_every_workingday = 2,

		/// <summary>
		///     Each selected Day of an x.th week.
		/// </summary>
		Repeat_on_DaysOfWeek_of_every_nth_week = 3,

		/// <summary>
		///     Repeat on Xth Day Of Week of every nth month.
		/// </summary>
		Repeat_on_mth_DayOfWeek_of_every_nth_month = 4,

		/// <summary>
		///     Repeat on Dayofmonth of every nth month.
		/// </summary>
		Repeat_on_DayOfMonth_of_every_nth_month = 5,

		/// <summary>
		///     Repeat on Xth Day Of Week in 'month' every nth year.
		/// </summary>
		Repeat_on_mth_DayOfWeek_in_Month_every_nth_year = 6,

		/// <summary>
		///     Repeat on Dayofmonth of 'month' every nth year.
		/// </summary>
		Repeat_on_DayOfMonth_of_Month_every_nth_year = 7
	}
}
