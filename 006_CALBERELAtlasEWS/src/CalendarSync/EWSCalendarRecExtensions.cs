/*
 * Small extension helpers that normalise dates on calendar sync objects. One stores a recurrence
 * exception's original date as a bare day; the other two rewrite an appointment's start and end
 * through ConvertLocalTimeSafe or ConvertUtcSafe. The time helpers leave a time unchanged when its
 * conversion returns null and report true for any non-null appointment, so the result does not say
 * whether conversion succeeded.
 */
using System;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.Atlas.EWS.CalendarSync
{
	public static class EWSCalendarRecExtensions
	{
		/// <summary>
		/// Keeps only the date part, so 14:30 on a given day is stored as midnight of that day. A
		/// null exception or a null value changes nothing and returns false.
		/// </summary>
		public static Boolean SetOriginalDate(this RecurrenceException recEx, DateTime? dtVal)
		{
			if (recEx == null)
				{ return false; }

			if (!dtVal.HasValue)
				{ return false; }

			if (dtVal.HasValue)
					{
						recEx.OriginalDate = dtVal.Value.Date;

						return true;
					}

			return false;
		}

		public static Boolean SetLocalTimeSafe(this CalendarSourceAppointment calendarAppointment, TimeZoneInfo tzInfo, IATLog a_logger )
		{
			if (calendarAppointment == null)
				{ return false; }

			IATLog logger = ATLogVerifier.Verify<IATLog>(a_logger);

			DateTime? st = calendarAppointment.StartTime.ConvertLocalTimeSafe(tzInfo, a_logger);

			if (st != null)
				{ if (st.HasValue) calendarAppointment.StartTime = st.Value; }

			DateTime? et = calendarAppointment.EndTime.ConvertLocalTimeSafe(tzInfo, a_logger);

			if (et != null)
				{ if (et.HasValue) calendarAppointment.EndTime = et.Value; }

			// An existing TimeZoneId is kept; the zone id is filled in only when none is set and a
			// zone was given.
			if (tzInfo != null)
					{
						if (String.IsNullOrEmpty(calendarAppointment.TimeZoneId))
							{ calendarAppointment.TimeZoneId = tzInfo.Id; }
					}

			return true;
		}

		public static Boolean SetUtcSafe(this CalendarSourceAppointment calendarAppointment, TimeZoneInfo tzInfo, IATLog a_logger)
		{
			if (calendarAppointment == null)
				{ return false; }

			IATLog logger = ATLogVerifier.Verify<IATLog>(a_logger);

			DateTime? st = calendarAppointment.StartTime.ConvertUtcSafe(tzInfo, a_logger);

			if (st != null)
				{ if (st.HasValue) calendarAppointment.StartTime = st.Value; }

			DateTime? et = calendarAppointment.EndTime.ConvertUtcSafe(tzInfo, a_logger);

			if (et != null)
				{ if (et.HasValue) calendarAppointment.EndTime = et.Value; }

			// Cleared unconditionally, even when either conversion returned null and the time was
			// left as it was.
			calendarAppointment.TimeZoneId = null;

			return true;
		}
	}
}
