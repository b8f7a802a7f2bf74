/*
 * Carries one converted appointment together with the recurrence and attendee data read from the
 * same row, and decides whether the full item must be opened for more data.
 */
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using UMSMAPICalWrapper;

namespace XpClientSyncOutlook.Redemption
{
	public class MailAppointmentData
	{
		public MailAppointmentData()
		{
			IsRecurring = false;
		}
		public CalendarSourceAppointment Appointment { get; set; }
		public bool IsRecurring { get; set; }
		public string TimeZone { get; set; }
		public RecurrencePatternBlob_t? BlobRecurrencePattern { get; set; }
		public CalAppointmentRecurrencePattern CalRecurrencePattern { get; set; }
		public string RequiredAttendees { get; set; }
		public string OptionalAttendees { get; set; }

		/// <summary>
		/// Returns true when there are optional attendees, or when the required attendees are
		/// non-empty and differ from the organizer name; an appointment whose only required
		/// attendee is its organizer gives false.
		/// </summary>
		public bool IsMailMemberListRequired()
		{
			CalendarSourceAppointment pApp = Appointment;
			if (pApp == null)
				return false;

			if (!string.IsNullOrEmpty(OptionalAttendees))
				return true;

			if (!string.IsNullOrEmpty(RequiredAttendees))
				if (RequiredAttendees != pApp.OrganizerName)
					return true;

			return false;
		}

		/// <summary>
		/// A null appointment never needs loading; otherwise the result falls back to the attendee
		/// check when the appointment is not recurring.
		/// </summary>
		public bool IsMailLoadRequired()
		{
			if (Appointment == null)
				return false;

			if (IsRecurring == true)
				return true; // need to load recurrencePatternBlob

			return IsMailMemberListRequired();
		}
	}
}
