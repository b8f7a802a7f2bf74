// --------------------------------------------------------------------------------------------------------------------
// <summary>
//   Represents an item in the appointment list
// </summary>
// --------------------------------------------------------------------------------------------------------------------
namespace CALBEREL.XPhone.Model
{
	using System;
	using CALBEREL.Atlas;
	using CALBEREL.Atlas.Conference;
	using CALBEREL.Atlas.UserPresence.CalendarSync;
	using CALBEREL.Atlas.UserService.Appointment;
	using CALBEREL.Atlas.Model;

	/// <summary>
	/// Appointment list item with the essential data for presentation in the app.
	/// </summary>
	public class XPAppointmentEntry : ATPropertyChangedBase
	{
		/// <summary> Identify group header </summary>
		public DateTime Group { get; }

		/// <summary> Gets the subject. </summary>
		public string Subject { get; }
		
		/// <summary> Gets the title/category. </summary>
		public string Category { get; }

		/// <summary> Gets sort time considering "AllDayEvent" flag. </summary>
		public DateTime SortTime { get; }

		/// <summary> Gets the starting time. </summary>
		public DateTime? StartTime { get; }

		/// <summary> Gets the ending time. </summary>
		public DateTime? EndTime { get; }
		
		/// <summary> Gets the name of the organizer. </summary>
		public string Organizer { get; }
		
		/// <summary> Gets the location. </summary>
		public string Location { get; }

		/// <summary> Reference to the item. </summary>
		public string OriginItemId { get; }

		/// <summary> Reference to the item. </summary>
		public CalendarSyncSource OriginItemSource { get; }

		/// <summary> Gets the conference id if this instance is a shared meeting. </summary>
		public ATGuid? ConferenceDbGuid { get; }
		
		/// <summary> the kind of reminder </summary>
		public XPReminderEntry Reminder { get; }

		/// <summary> the kind of appointment </summary>
		public XPAppointmentType Type { get; }
		/// <summary>
		/// These stay false for entries built from a reminder.
		/// </summary>
		public bool IsPrivate { get; }
		public bool IsAllDayEvent { get;}
		#region [public] {prop} Dynamic: IsActive
		/// <summary> The dynamic part: will be updated every tick from the model </summary>>
		[ATSupportPropertyChanged]
		public bool IsActive
		{
			get { return AutoGet(false); }
			internal set { AutoSet(value); }
		}

		/// <summary> Property info instance for the property "IsActive" </summary>
		public static readonly ATPropertyInfo IsActiveProperty = ATPropertyInfo.Create<XPAppointmentEntry>(a_r => a_r.IsActive, true, false);
		#endregion
		#region [public] .ctor()

		/// <summary>
		/// Creates an instance out of its underlying model entity - is called from the toplevel batch method.
		/// </summary>
		internal XPAppointmentEntry(USMAppointmentEntry a_appointment, DateTime a_group, DateTime a_startTime, DateTime? a_endTime, bool a_allDayEvent)
		{
			if (null == a_appointment) throw new ArgumentNullException("a_appointment");
			// Only the date is kept, so 14:30 on a given day groups under 00:00 of that day.
			Group = a_group.Date;
			// SortTime is always the start. All-day events get no StartTime or EndTime and carry
			// the all-day category instead.
			SortTime = a_startTime;
			if (!a_allDayEvent)
			{
				StartTime = a_startTime;
				EndTime = a_endTime;
			}
			else
			{
				Category = ResX.Ids_AllDayEvent;
			}
			Subject = a_appointment.Subject;
			Organizer = a_appointment.Organizer;
			Location = a_appointment.Location;
			OriginItemId = a_appointment.OriginItemId;
			OriginItemSource = a_appointment.OriginType;
			IsPrivate = a_appointment.IsPrivate;
			IsAllDayEvent = a_allDayEvent;

			// A conference id takes precedence over the origin. Origins not listed leave Type at
			// its default.
			ConferenceDbGuid = a_appointment.ConferenceDbGuid;
			if (ConferenceDbGuid.HasValue)
				Type = XPAppointmentType.Meeting;
			else
			if (a_appointment.OriginType == CalendarSyncSource.Notes)
				Type = XPAppointmentType.Notes;
			else
			if (a_appointment.OriginType == CalendarSyncSource.Outlook)
				Type = XPAppointmentType.Outlook;
			else 
			if (a_appointment.OriginType == CalendarSyncSource.Office365)
				Type = XPAppointmentType.Office365;

		}

		/// <summary>
		/// Creates an instance out of its underlying model entity - is called from the toplevel batch method.
		/// </summary>
		internal XPAppointmentEntry(XPReminderEntry a_reminder)
		{
			if (null == a_reminder) throw new ArgumentNullException("a_reminder");
			// DueDate.Value throws if the reminder has no due date. Group uses the UTC date: a
			// local 00:30 at UTC+2 becomes 22:30 the day before.
			var dueDate = a_reminder.DueDate.Value.ToUniversalTime();
			Group = dueDate.Date;
			SortTime = dueDate;
			// Reminders get no EndTime. Reminder is set only here and stays null for appointment
			// entries.
			StartTime = dueDate;
			
			Subject = a_reminder.Subject;
			Category = a_reminder.Description;
			Type = XPAppointmentType.Reminder;

			Reminder = a_reminder;
		}
		#endregion
		
		#region [public] {method} ToString
		public override string ToString()
		{
			return base.ToString();
		}
		#endregion
	}
}
