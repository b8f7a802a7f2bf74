/*
 * Declares three appointment filter kinds: appointment, reminder and meeting.
 */
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.ViewModel.Classes
{
	public enum AppointmentFilterType
	{
		Appointment,
		Reminder,
		Meeting
	}
}
