/*
 * Null-tolerant extension methods over EWS appointments, items, attendees and recurrence data,
 * used by the calendar sync instead of reading those objects directly. The methods check their
 * receiver first and return a fixed fallback rather than throwing: null, false,
 * AppointmentType.Single or an empty ATGuid. They then hand the real work to the EWS converter
 * classes. Where a converter can throw, the exception is caught and either logged through the
 * logger from ATLogVerifier.Verify or dropped silently, so callers see a failure only as the
 * fallback value. The short overloads of the extended-property and pattern methods pass null as
 * the log.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Microsoft.Exchange.WebServices.Data;

namespace CALBEREL.Atlas.EWS.CalendarSync
{
	public static class EWSCalendarExtensionFunctions
	{
		/// <summary>
		/// Returns the EWS UniqueId string, or null when there is no id, so ids can be chained from
		/// appointments without extra checks.
		/// </summary>
		public static String GetEntryIdSafe(this ItemId itemId)
		{
			if (itemId == null)
				{ return null; }

			return itemId.UniqueId;
		}

		/// <summary>
		/// A null Id on the appointment is passed on to the ItemId overload, which returns null for
		/// it.
		/// </summary>
		public static String GetEntryIdSafe(this Appointment appointment)
		{
			if (appointment == null)
				{ return null; }

			return appointment.Id.GetEntryIdSafe();
		}

		/// <summary>
		/// True only when the appointment has a non-blank ICalUid and, if a_compareId is given,
		/// that uid equals it exactly (ordinal, case-sensitive). Any exception raised while reading
		/// ICalUid, for example when the property was not loaded, is swallowed and yields false.
		/// </summary>
		public static Boolean IsCalUidValid(this Appointment appointment, String a_compareId)
		{
			if (appointment == null)
				{ return false; }

			try
				{
					String calUid = appointment.ICalUid;

					if (String.IsNullOrWhiteSpace(calUid))
						{ return false; }

					// A null compare id means only validity is checked, so any non-blank uid
					// passes.
					if (a_compareId == null)
						{ return true; }

					return calUid.Equals(a_compareId);
                }
			catch
                { }

			return false;
        }

        /// <summary>
        /// Calling this on a null appointment is allowed, since the two-argument overload returns
        /// false for it.
        /// </summary>
        public static Boolean IsCalUidValid(this Appointment appointment)
			{ return appointment.IsCalUidValid(null); }

		/// <summary>
		/// Unlike ConvertRecurrenceSafe, this does not consult IsRecurring; any non-null Recurrence
		/// goes to the converter.
		/// </summary>
		public static RecurrencePatternBlob_t? ConvertSafe(this Recurrence recurrence)
		{
			if (recurrence == null)
				{ return null; }

			return EWSRecurrenceConverter.Convert(recurrence);
		}

		/// <summary>
		/// Only recurring appointments yield a pattern; a single appointment returns null even if
		/// its Recurrence property is set.
		/// </summary>
		public static RecurrencePatternBlob_t? ConvertRecurrenceSafe(this Appointment appointment)
		{
			if (appointment == null)
				{ return null; }

			if (appointment.IsRecurring)
				{
					Recurrence recurrence = appointment.Recurrence;

					if (recurrence == null)
						{ return null; }

					return EWSRecurrenceConverter.Convert(recurrence);
                }

			return null;
        }

		public static CalendarSourceAppointment ConvertSafe(this Appointment appointment)
		{
			if (appointment == null)
				{ return null; }

			return EWSAppointmentConverter.ConvertAppointment(appointment);
		}

		/// <summary>
		/// Merges two recipient lists while tolerating either being null. When both exist,
		/// listToAdd is appended into targetList itself, so the caller's first list is changed and
		/// returned: target [a, b] plus [c] gives the same list object holding [a, b, c]. Both null
		/// returns null.
		/// </summary>
		public static List<CalendarMessageRecipient> AddSafe(this List <CalendarMessageRecipient> targetList, List<CalendarMessageRecipient> listToAdd)
		{
			if (targetList == null)
				{ return listToAdd; }

			if (listToAdd == null)
				{ return targetList; }

			targetList.AddRange(listToAdd);

			return targetList;
		}

		public static String GetLocationSafe(this Appointment appointment)
		{
			if (appointment == null)
				{ return null; }

			return appointment.Location;
        }

		public static String GetSubjectSafe(this Appointment appointment)
		{
			if (appointment == null)
				{ return null; }

			return appointment.Subject;
        }

		public static Boolean GetIsCancelledSafe(this Appointment appointment)
		{
			if (appointment == null)
				{ return false; }

			return appointment.IsCancelled;
		}

		/// <summary>
		/// A null appointment is reported as Single, so callers treat it as non-recurring instead
		/// of failing.
		/// </summary>
		public static AppointmentType GetAppointmentTypeSafe(this Appointment app)
        {
			if (app == null)
				{ return AppointmentType.Single; }

			return app.AppointmentType;
        }

		public static String GetCalUidSafe(this Appointment app)
		{
			if (app == null)
				{ return null; }

			return app.ICalUid;
		}

		public static CalendarMessageRecipient ConvertSafe(this Attendee attendee, String organizerEmail, RecipientType rt, IATLog a_log = null)
		{
			if (attendee == null)
				{ return null; }

			return EWSAttendeeConverter.Convert(attendee, organizerEmail, rt, a_log);
		}

		public static List<CalendarMessageRecipient> ConvertSafe(this IEnumerable<Attendee> attendees, String organizerEmail, RecipientType rt, IATLog a_log = null)
		{
			if (attendees == null)
				{ return null; }

			return EWSAttendeeConverter.Convert(attendees, organizerEmail, rt, a_log);
		}

		/// <summary>
		/// Required attendees become To recipients and optional attendees become Cc, merged with
		/// AddSafe so the To entries come first. If either conversion throws, the exception is
		/// logged as a warning and null is returned, losing both lists.
		/// </summary>
		public static List<CalendarMessageRecipient> ConvertAttendeesSafe(this Appointment app, String organizerEmail, IATLog a_log = null)
		{
			if (app == null)
				{ return null; }

			IATLog logger = ATLogVerifier.Verify<IATLog>(a_log);

			try
					{ return AddSafe(EWSAttendeeConverter.Convert(app.RequiredAttendees, organizerEmail, RecipientType.To, logger), EWSAttendeeConverter.Convert(app.OptionalAttendees, organizerEmail, RecipientType.Cc, logger)); }
			catch(Exception e)
					{ logger.WARNING(e); }

			return null;
        }

		public static IEnumerable<Attendee> GetRequiredAttendeesSafe(this Appointment appointment)
		{
			if (appointment == null)
				{ return null; }

			return appointment.RequiredAttendees;
		}

		public static IEnumerable<Attendee> GetOptionalAttendeesSafe(this Appointment appointment)
		{
			if (appointment == null)
				{ return null; }

			return appointment.OptionalAttendees;
		}

		/// <summary>
		/// Returns the empty ATGuid both for a null appointment and when the converter throws. The
		/// exception is not logged, so a missing property and a failed read look the same to the
		/// caller.
		/// </summary>
		public static ATGuid GetExtendedGuidPropertySafe(this Appointment msAppointment, String a_id)
		{
			if (msAppointment == null)
				{ return ATGuid.EmptyGuid(); }

			try
				{ return EWSExtendedPropertyConverter.GetExtendedGuidProperty(msAppointment, a_id); }
			catch (Exception)
				{ }
			return ATGuid.EmptyGuid();
        }

        public static Byte[] GetExtendedBinaryPropertySafe(this Item ewsItem, Int32 a_id)
                    { return ewsItem.GetExtendedBinaryPropertySafe(a_id, null); }

        /// <summary>
        /// Converter exceptions are logged as errors and turned into null. The two-argument
        /// overload reaches this with a null a_log, which goes through ATLogVerifier.Verify before
        /// use.
        /// </summary>
        public static Byte[] GetExtendedBinaryPropertySafe(this Item ewsItem, Int32 a_id, IATLog a_log)
		{
			if (ewsItem == null)
				{ return null; }

			IATLog logger = ATLogVerifier.Verify<IATLog>(a_log);

			try
                    { return EWSExtendedPropertyConverter.GetExtendedBinaryProperty(ewsItem, a_id, logger); }
			catch(Exception e)
                    { logger.ERROR(e); }

			return null;
        }

		public static String GetExtendedStringPropertySafe(this Item ewsItem, Int32 a_id)
                    { return ewsItem.GetExtendedStringPropertySafe(a_id, null); }

        public static String GetExtendedStringPropertySafe(this Item ewsItem, Int32 a_id, IATLog a_log)
		{
			if (ewsItem == null)
				{ return null; }

			IATLog logger = ATLogVerifier.Verify<IATLog>(a_log);

			try
                    { return EWSExtendedPropertyConverter.GetExtendedStringProperty(ewsItem, a_id, logger); }
			catch(Exception e)
                    { logger.ERROR(e); }

			return null;
        }

		public static DateTime? GetExtendedDateTimePropertySafe(this Item ewsItem, Int32 a_id)
                    { return ewsItem.GetExtendedDateTimePropertySafe(a_id, null); }

        /// <summary>
        /// Same contract as the binary and string readers: a null receiver or a converter failure
        /// yields null, and the failure is logged as an error.
        /// </summary>
        public static DateTime? GetExtendedDateTimePropertySafe(this Item ewsItem, Int32 a_id, IATLog a_log)
		{
			if (ewsItem == null)
                    { return null; }

			IATLog logger = ATLogVerifier.Verify<IATLog>(a_log);

			try
                    { return EWSExtendedPropertyConverter.GetExtendedDateTimeRefProperty(ewsItem, a_id, logger); }
			catch(Exception e)
                    { logger.ERROR(e); }

			return null;
        }

		/// <summary>
		/// Turns a raw recurrence pattern blob into an EWSCalendarRecurrencePattern through the
		/// converter. A null converter or null data returns null without logging; a converter
		/// exception is logged as an error and also returns null.
		/// </summary>
		public static EWSCalendarRecurrencePattern ConvertPatternSafe(this IEWSUMSMapiCalConverter ewsDataConverter, Byte[] patternData, IATLog a_logger)
		{
			if (ewsDataConverter == null)
				{ return null; }

			if (patternData == null)
				{ return null; }

			IATLog logger = ATLogVerifier.Verify<IATLog>(a_logger);

			IEWSUMSMapiCalConverter converter = ewsDataConverter;

			if (converter == null)
					{
						logger.WARNING("InvalidParameter: EWSDataConverter == null.");

						return null;
					}

			try
					{ return converter.ConvertPattern(patternData); }
			catch (Exception e)
					{ logger.ERROR(e); }
			return null;
        }

		public static EWSCalendarRecurrencePattern ConvertPatternSafe(this IEWSUMSMapiCalConverter graphDataConverter, Byte[] patternData)
					{ return graphDataConverter.ConvertPatternSafe(patternData, null); }

		/// <summary>
		/// Lets the converter fill objCalendarAppointment from seriesMaster for the given
		/// conversion type, with additionalArg passed through untouched; seriesMaster is not
		/// checked here. False covers a null converter, a null target object, a logged exception,
		/// or the converter's own false result.
		/// </summary>
		public static Boolean ConvertPatternSafe(this IEWSUMSMapiCalConverter ewsDataConverter, EWSCalendarRecConverterType recConverterType, Object objCalendarAppointment, Appointment seriesMaster, Object additionalArg, IATLog a_logger)
		{
			if (ewsDataConverter == null)
				{ return false; }

			if (objCalendarAppointment == null)
				{ return false; }

			IATLog logger = ATLogVerifier.Verify<IATLog>(a_logger);

			try
					{ return ewsDataConverter.ConvertPattern(recConverterType, objCalendarAppointment, seriesMaster, additionalArg); }
			catch (Exception e)
					{ logger.ERROR(e); }
			return false;
        }

		public static Boolean ConvertPatternSafe(this IEWSUMSMapiCalConverter ewsDataConverter, EWSCalendarRecConverterType recConverterType, Object objCalendarAppointment, Appointment seriesMaster, Object additionalArg)
					{ return ewsDataConverter.ConvertPatternSafe(recConverterType, objCalendarAppointment, seriesMaster, additionalArg, null); }

		/// <summary>
		/// Indexes recurrence exceptions by the calendar day of their OriginalDate, ignoring time.
		/// A null or empty list returns null, not an empty map, and null entries are skipped.
		/// </summary>
		public static Dictionary<DateTime, RecurrenceException> ToDateMap(this List<RecurrenceException> recurrenceExceptions)
		{
			if (recurrenceExceptions == null)
				{ return null; }

			if (recurrenceExceptions.Count < 1)
				{ return null; }

			try
					{
						Dictionary<DateTime, RecurrenceException> dateMap = new Dictionary<DateTime, RecurrenceException>();

						foreach (RecurrenceException recEx in recurrenceExceptions)
								{
									if (recEx == null)
										{ continue; }

									// Dropping the time makes lookups work by day. Exceptions at
									// 09:00 and 14:00 on one day share a key, and the indexer
									// assignment lets the later one in the list replace the
									// earlier one.
									DateTime dt = recEx.OriginalDate.Date;

									dateMap[dt] = recEx;
								}
						return dateMap;
					}
			catch
					{ }

			return null;
        }
	}
}
