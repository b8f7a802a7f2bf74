using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Office365.CalendarSync.Graph;
using Microsoft.Graph;
using System;
using UMSMAPICalWrapper;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;

namespace CALBEREL.Office365.ClientSync.Calendar
{
	/// <summary>
	/// Converter for Graph but designed for client sync calendar stuff.
	/// </summary>
	class O365CalendarDataConverter : O365CalendarDefines, IO365GraphDataConverter, CALBEREL.XPGraphAPILibrary.Graph.IGraphDataConverter
	{
		private readonly IATLog m_logger = null;

		public O365CalendarDataConverter(IATLog a_logger)
		{
			m_logger = ATLogVerifier.Verify<IATLog>(a_logger);
		}

		/// <summary>
		/// Always null; patterns are read from the series master through the other ConvertPattern
		/// overload.
		/// </summary>
		public O365CalendarRecurrencePattern ConvertPattern(byte[] recPatternData)
		{
			// not required
			return null;
		}

		/// <summary>
		/// Converts a bare impression of Graph event into CALBEREL appointment.
		/// </summary>
		/// <param name="objCalendarAppointment">CalendarSourceAppointment to be filled</param>
		/// <param name="seriesMaster">this input parameter is an object of a graph series master event</param>
		/// <param name="additionalArg">object which holds optional information - ignored here</param>
		/// <returns></returns>
		public bool ConvertAppointment(object objCalendarAppointment, Microsoft.Graph.Event seriesMaster, object additionalArg)
		{
			// values used in recurrent series not available here !

			if (objCalendarAppointment == null)
			{
				Logger.WARNING("InvalidParameter: objCalendarAppointment == null.");
				return false;
			}

			CalendarSourceAppointment calendarAppointment = objCalendarAppointment as CalendarSourceAppointment;
			if (calendarAppointment == null)
			{
				Logger.WARNING("InvalidParameter: objCalendarAppointment has invalid type.");
				return false;
			}

			// A null series master is reported as failure (false), not as a no-op success.
			if (seriesMaster == null)
			{
				Logger.INFO("SeriesMaster not provided. Nothing to do.");
				return false;
			}

			try
			{
				// No fields are copied here; after the checks this always returns true.
				return true;
			}
			catch (Exception ex)
			{
				Logger.ERROR(ex);
				return false;
			}
		}

		public bool ConvertPattern(object objCalendarAppointment, Microsoft.Graph.Event seriesMaster, object additionalArg)
		{
			// values used in recurrent series can be handled from event from a series master

			if (objCalendarAppointment == null)
			{
				Logger.WARNING("InvalidParameter: objCalendarAppointment == null.");
				return false;
			}

			CalendarSourceAppointment calendarAppointment = objCalendarAppointment as CalendarSourceAppointment;
			if (calendarAppointment == null)
			{
				Logger.WARNING("InvalidParameter: objCalendarAppointment has invalid type.");
				return false;
			}

			if (seriesMaster == null)
			{
				Logger.INFO("SeriesMaster not provided. Nothing to do.");
				return false;
			}

			try
			{
				// PidLidAppointmentRecur
				byte[] bytesCalAppointmentPattern = seriesMaster.GetSingleValueBinaryPropertySafe(33302, Logger);
				if (null == bytesCalAppointmentPattern)
				{
					// Series without recurring pattern blob ?
					Logger.INFO("SeriesMaster lacks property PidLidAppointmentRecur.");
					// A master without a pattern blob counts as success and leaves
					// RecurrencePattern untouched.
					return true;
				}

				// Convert byte representation into useful representation
				CalAppointmentRecurrencePattern calAppointmentPattern = O365CalendarRecLoader.Parse(bytesCalAppointmentPattern, Logger);
				if (null == calAppointmentPattern)
				{
					Logger.WARNING("O365CalendarRecLoader() Parse of pattern bytes failed.");
					return false;
				}

				// tzDef stays null when the zone property is missing or cannot be parsed, and it
				// is passed on as null.
				CalTimeZoneDefinition tzDef = null;
				// PidLidAppointmentTimeZoneDefinitionRecur
				byte[] bytesCalTimezone = seriesMaster.GetSingleValueBinaryPropertySafe(33376, Logger);
				if (bytesCalTimezone != null)
				{
					tzDef = O365CalendarRecLoader.ParseTZ(bytesCalTimezone, Logger);
				}

				// Conversion into calendarAppointment compatible type
				Nullable<RecurrencePatternBlob_t> p = O365CalendarRecLoader.CreateRecurrencePattern(calAppointmentPattern, Logger);
				if (p.HasValue == false)
				{
					Logger.WARNING($"Unable to create pattern blob from calAppointmentPattern for Appoinment({calendarAppointment}).");
					return false;
				}
				// The pattern blob is set before Convert, so it stays on the appointment even if
				// Convert later returns false.
				calendarAppointment.RecurrencePattern = p.Value;

				// Complete pattern information of calendarAppointment
				return O365CalendarRecConverter.Convert(calendarAppointment, calAppointmentPattern, tzDef, additionalArg, Logger);
			}
			catch (Exception ex)
			{
				Logger.ERROR(ex);
			}
			return false;
		}

		/// <summary>
		/// Returns the KeyName of the time zone stored under the given property id, or null when
		/// the property is missing, fails to parse or the read throws.
		/// </summary>
		public string GetTimeZoneId(Microsoft.Graph.Event singleInstance, int decimalPidLidIdentifier)
		{
			if (singleInstance == null)
			{
				Logger.INFO("SingleInstance not provided. Nothing to do.");
				return null;
			}

			try
			{
					UMSMAPICalWrapper.CalTimeZoneDefinition tzDef = null;
					byte[] bytesCalTimezone = singleInstance.GetSingleValueBinaryPropertySafe(decimalPidLidIdentifier, Logger);
					if (bytesCalTimezone != null)
					{
						tzDef = O365CalendarRecLoader.ParseTZ(bytesCalTimezone, Logger);
						if (tzDef != null)
						{
							return tzDef.KeyName;
						}
					}
					return null;
			}
			catch (Exception ex)
			{
				Logger.ERROR(ex);
			}
			return null;
		}
		protected IATLog Logger => m_logger;
	}
}
