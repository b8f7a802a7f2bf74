using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;

namespace CALBEREL.Office365.ClientSync.Calendar
{
	/// <summary>
	/// Helper for conversion of data safely.
	/// </summary>
	/// <remarks>Date of a recurring single appointment does not match a CALBEREL pattern instance date.
	/// Conversion between them is difficult. To get on a save side we convert date of a recurring single
	/// appointment to UTC.</remarks>
	public class O365CalendarRecConverter
	{
		/// <summary>
		/// Protected constructor; the class is used through its static Convert method.
		/// </summary>
		protected O365CalendarRecConverter() { }

		public static bool Convert(CalendarSourceAppointment calendarAppointment,
			UMSMAPICalWrapper.CalAppointmentRecurrencePattern recPattern,
			UMSMAPICalWrapper.CalTimeZoneDefinition tzDef,
			object additionalArg,
			IATLog a_logger)
		{
			if (calendarAppointment == null)
				return false;

			IATLog logger = ATLogVerifier.Verify<IATLog>(a_logger);
			try
			{
				IO365CalendarRecConverter converter = null;
				// All-day appointments need the converter that also receives additionalArg; all
				// other appointments use the local-time converter.
				if (calendarAppointment.AllDayEvent)
				{
					converter = new O365CalendarRecAllDayConverter(recPattern, tzDef, additionalArg, logger);
				}
				else
				{
					converter = new O365CalendarRecLocalConverter(recPattern, tzDef, logger);
				}
				return converter.Convert(calendarAppointment);
			}
			catch (Exception ex)
			{
				// Converter exceptions are logged as warnings and reported as a false return.
				logger.WARNING(ex);
			}

			return false;
		}
	}
}
