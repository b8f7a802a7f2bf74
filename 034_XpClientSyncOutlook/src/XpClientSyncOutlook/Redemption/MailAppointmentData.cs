using System;
using Unity;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Redemption64CALBEREL;
using UMSMAPICalWrapper;

namespace XpClientSyncOutlook.Redemption
{
	/// <summary>
	/// Data object keeping all mail appointment information
	/// </summary>
	public class MailAppointmentData
	{
		public MailAppointmentData()
		{
			// Defaults to non-recurring until the converter sets the value from the row.
			IsRecurring = false;
		}

		/// <summary>
		/// The basic appointment properties
		/// </summary>
		public CalendarSourceAppointment Appointment
		{
			get; set;
		}

		/// <summary>
		/// Specifies if this is a recurring appointment
		/// </summary>
		public Boolean IsRecurring
		{
			get; set;
		}

		/// <summary>
		/// The time zone name, e.g. "(GMT+01:00) Amsterdam..."
		/// </summary>
		public string TimeZone
		{
			get; set;
		}
		
		/// <summary>
		/// The RecurrencePattern struct from CalendarDatabase/UMSMAPICalWrapper.dll
		/// </summary>
		public RecurrencePatternBlob_t? BlobRecurrencePattern
		{
			get; set;
		}
		
		/// <summary>
		/// The RecurrencePattern struct from CalendarDatabase/UMSMAPICalWrapper.dll
		/// </summary>
		public CalAppointmentRecurrencePattern CalRecurrencePattern
		{
			get; set;
		}

		public string RequiredAttendees
		{
			get; set;
		}
		
		public string OptionalAttendees
		{
			get; set;
		}

		/// <summary>
		/// Multiple attendees are required ?!
		/// </summary>
		/// <returns></returns>
		public Boolean IsMailMemberListRequired()
		{
			CalendarSourceAppointment appointment = Appointment;
			if (appointment == null)
			{ return false;
			}
			if (!string.IsNullOrEmpty(OptionalAttendees))
			{ return true;
			}
			// A required list equal to the organizer name counts as a meeting with no other
			// members.
			if (!string.IsNullOrEmpty(RequiredAttendees) && RequiredAttendees != appointment.OrganizerName)
			{ return true;
			}
			return false;
		}

		/// <summary>
		/// Is there additional information available ?!
		/// </summary>
		/// <returns></returns>
		public Boolean IsMailLoadRequired()
		{
			if (Appointment == null)
			{ return false;
			}
			if (IsRecurring)
			{ return true;
			}
			return IsMailMemberListRequired();
		}
	}
}
