using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;
using System.Collections.Generic;

namespace CALBEREL.Office365.ClientSync.Calendar
{
	/// <summary>
	/// Helper for conversion of all day appointments safely.
	/// </summary>
	/// <remarks>AllDayEvents normaly have TimeZoneId == null.
	/// In MAPI and in Graph Kind UTC is used for date time objects.
	/// A C# Date time object is always converted into UTC.
	/// Conversion could be difficult.
	/// 
	/// Purpose: Convert each DateTime with kind UTC to kind unspecified and set TimeZoneId.
	/// Normaly conversion should keep on date part. So using date would be enough.
	/// But in addition we keep the time part to keep this time part of each DateTime as well.
	/// </remarks>
	public class O365CalendarAllDayConverterHelper
	{
		/// <summary>
		/// Protected constructor; only the static helpers and derived classes use this type.
		/// </summary>
		protected O365CalendarAllDayConverterHelper() { }

		/// <summary>
		/// Modify appointment.
		/// All time related elements with kind DateTimeKind.Utc are changed to kind DateTimeKind.Unspecified.
		/// </summary>
		/// <remarks>Alle Zeiten, die ein Kind utc besitzen, werden in ein kind unspiecified umgewandet.
		/// Das zusätzlich spezifizierte Parameter a_timeZoneId wird in den Appointment gesetz.</remarks>
		public static bool ChangeUtcToUnspecified(CalendarSourceAppointment appointment, string a_timeZoneId, IATLog a_logger)
		{
			IATLog logger = ATLogVerifier.Verify<IATLog>(a_logger);
			if (appointment == null) { return false; }
			// Without a time zone id the appointment stays unchanged, because unspecified times
			// would otherwise carry no zone.
			if (string.IsNullOrWhiteSpace(a_timeZoneId)) { return false; }

			try
			{
				// Both start and end are cut to midnight even when they are not UTC, so any
				// time-of-day part is lost.
				appointment.StartTime = ChangeUtcToUnspecified(appointment.StartTime);
				appointment.EndTime = ChangeUtcToUnspecified(appointment.EndTime);
				// The zone is only set when the converted start really is unspecified; a Local
				// start keeps its old TimeZoneId.
				if (HasKindUnspecified(appointment.StartTime))
				{
					appointment.TimeZoneId = a_timeZoneId;
				}

				// The return value is ignored, so a null or empty exception list still counts as
				// success.
				ChangeUtcToUnspecified(appointment.RecurrenceExceptions, logger);

				return true;
			}
			catch (Exception ex)
			{
				logger.WARNING(ex);
			}
			return false;
		}

		/// <summary>
		/// Modify appointment.
		/// All time related elements with kind DateTimeKind.Utc are changed to kind DateTimeKind.Local.
		/// </summary>
		/// <remarks>Date = alle Zeiten, die ein Kind utc besitzen, werden in ein kind DateTimeKind.Local umgewandet.</remarks>
		public static bool ChangeUtcToLocal(CalendarSourceAppointment appointment, IATLog a_logger)
		{
			IATLog logger = ATLogVerifier.Verify<IATLog>(a_logger);
			if (appointment == null) { return false; }

			try
			{
				appointment.StartTime = ChangeUtcToLocal(appointment.StartTime);
				appointment.EndTime = ChangeUtcToLocal(appointment.EndTime);
				// A start with Local kind has its zone id cleared, because Local already implies
				// the machine's zone.
				if (HasKindLocal(appointment.StartTime))
				{
					appointment.TimeZoneId = null;
				}

				ChangeUtcToLocal(appointment.RecurrenceExceptions, logger);

				return true;
			}
			catch (Exception ex)
			{
				logger.WARNING(ex);
			}
			return false;
		}

		//----- DateTime - Helper ------------
		protected static bool HasKindLocal(DateTime date)
		{
			if (DateTimeKind.Local == date.Kind) { return true; }
			return false;
		}

		protected static DateTime ChangeUtcToLocal(DateTime date)
		{
			if (DateTimeKind.Utc == date.Kind)
				return DateTime.SpecifyKind(date, DateTimeKind.Local).Date;
			else
				return date.Date;
		}

		protected static Nullable<DateTime> ChangeUtcToLocal(Nullable<DateTime> dateVal)
		{
			if (false == dateVal.HasValue) { return null; }

			if (dateVal.HasValue)
				return ChangeUtcToLocal(dateVal.Value);

			return null;
		}

		// ----- recurrence exception - help functions ------
		protected static bool ChangeUtcToLocal(RecurrenceException recurrenceException, IATLog a_logger)
		{
			IATLog logger = ATLogVerifier.Verify<IATLog>(a_logger);
			if (recurrenceException == null) { return false; }
			try
			{
				recurrenceException.OriginalDate = ChangeUtcToLocal(recurrenceException.OriginalDate);
			}
			catch { }
			try
			{
				recurrenceException.ChangedDate = ChangeUtcToLocal(recurrenceException.ChangedDate);
				return true;
			}
			catch (Exception ex)
			{
				logger.WARNING(ex);
			}
			return false;
		}

		protected static bool ChangeUtcToLocal(System.Collections.Generic.List<RecurrenceException> recurrenceExceptionList, IATLog a_logger)
		{
			if (recurrenceExceptionList == null) { return false; }
			// An empty list returns false even though there is nothing to convert; callers ignore
			// the result.
			if (recurrenceExceptionList.Count < 1) { return false; }

			IATLog logger = ATLogVerifier.Verify<IATLog>(a_logger);
			foreach (RecurrenceException recurrenceException in recurrenceExceptionList)
			{
				ChangeUtcToLocal(recurrenceException, logger);
			}
			return true;
		}

		// -------------- Conversions ---------------
		//----- Conversion - Helper ------------
		protected static bool HasKindUnspecified(DateTime date)
		{
			if(DateTimeKind.Unspecified == date.Kind) { return true; }
			return false;
		}

		protected static DateTime ChangeUtcToUnspecified(DateTime date)
		{
			if(DateTimeKind.Utc == date.Kind)
				return DateTime.SpecifyKind(date, DateTimeKind.Unspecified).Date;
			else
				return date.Date;
		}

		protected static Nullable<DateTime> ChangeUtcToUnspecified(Nullable<DateTime> dateVal)
		{
			if (false == dateVal.HasValue) { return null; }

			if (dateVal.HasValue)
				return ChangeUtcToUnspecified(dateVal.Value);

			return null;
		}

		// ----- recurrence exception - help functions ------
		protected static bool ChangeUtcToUnspecified(RecurrenceException recurrenceException, IATLog a_logger)
		{
			IATLog logger = ATLogVerifier.Verify<IATLog>(a_logger);
			if (recurrenceException == null) { return false; }
			try
			{
				recurrenceException.OriginalDate = ChangeUtcToUnspecified(recurrenceException.OriginalDate);
			}
			catch { }
			try
			{
				recurrenceException.ChangedDate = ChangeUtcToUnspecified(recurrenceException.ChangedDate);
				return true;
			}
			catch (Exception ex)
			{
				logger.WARNING(ex);
			}
			return false;
		}

		protected static bool ChangeUtcToUnspecified(System.Collections.Generic.List<RecurrenceException> recurrenceExceptionList, IATLog a_logger)
		{
			if (recurrenceExceptionList == null) { return false; }
			if (recurrenceExceptionList.Count < 1) { return false; }

			IATLog logger = ATLogVerifier.Verify<IATLog>(a_logger);
			foreach (RecurrenceException recurrenceException in recurrenceExceptionList)
			{
				ChangeUtcToUnspecified(recurrenceException, logger);
			}
			return true;
		}
	}
}
