/*
 * Collects the EWS appointments of one calendar series and converts them to
 * CalendarSourceAppointment objects for subclasses to assemble. Add sorts each appointment by type
 * into the master slot, the exception list or the occurrence list. The master is then either taken
 * as added or loaded from the Exchange service, using an entry id found on a collected occurrence
 * or exception, and it is kept for later calls. All conversions go through static helpers that
 * pass each verified logger on to the EWS converters. No member of this class takes the lock
 * object.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Linq;


namespace CALBEREL.Atlas.EWS.CalendarSync
{
	/// <summary>
	/// Tells the converter which conversion to run; the all-day subclass passes AllDay.
	/// </summary>
	public enum EWSCalendarRecConverterType
	{
		Pattern,
		AllDay,
		Occurence
	}


	public abstract class EWSCalendarRecurrenceBase
	{
		public abstract bool IsAllDay { get; }

		public abstract CalendarSourceAppointment GetComplexAppointment(IEWSUMSMapiCalConverter dataConverter);

		public abstract CalendarSourceAppointment CreateComplexAppointment(ExchangeService exchangeService, 
			IEWSUMSMapiCalConverter dataConverter);

		private readonly IATLog m_logger;
		protected string m_calUid;
		protected string m_masterId;

		/// <summary>
		/// Both lists stay null until Occurrences or Exceptions is first read. Members that read
		/// these fields directly check for null.
		/// </summary>
		protected List<Appointment> m_ocurrences;
		protected List<Appointment> m_exceptions;
		protected Appointment m_recurringMaster;

		protected readonly object m_lock = new object();

		protected EWSCalendarRecurrenceBase(string calId, IATLog a_log = null)
		{
			m_logger = ATLogVerifier.Verify(a_log);
			m_calUid = calId;
		}

		public string CalUid {
			get { return m_calUid; }
			protected set { m_calUid = value; }
		}

		public string MasterId {
			get { return m_masterId; }
			protected set { m_masterId = value; }
		}

		public Appointment RecurringMaster {
			get { return m_recurringMaster; }
			protected set { m_recurringMaster = value; }
		}

		public List<Appointment>  Occurrences {
			get {
				if (m_ocurrences == null) { m_ocurrences = new List<Appointment>(); }
				return m_ocurrences;
			}
			protected set { m_ocurrences = value; }
		}

		public List<Appointment> Exceptions {
			get {
				if (m_exceptions == null) { m_exceptions = new List<Appointment>(); }
				return m_exceptions;
			}
			protected set { m_exceptions = value; }
		}

		/// <summary>
		/// Returns true only when the appointment was stored. It returns false for null, a blank
		/// calendar uid, a failed IsCalUidValid check against CalUid when doIdCheck is set, or a
		/// Single appointment. A second master replaces the first, and instances are appended with
		/// no duplicate check.
		/// </summary>
		public bool Add(Appointment appointment, bool doIdCheck = true)
		{

			if (appointment == null) {
				Logger.WARNING("InvalidParameter: appointment == null.");
				return false;
			}

			if (string.IsNullOrWhiteSpace(appointment.GetCalUidSafe())) {
				Logger.WARNING("InvalidParameter: appointment.ICalUid == null.");
				return false;
			}

			// Any exception from the uid check or from reading the type is logged, and Add returns
			// false.
			try
			{
				if (doIdCheck && !appointment.IsCalUidValid(CalUid)) {
					return false;
				}

				switch (appointment.AppointmentType)
				{
					case AppointmentType.Single:
						Logger.INFO("Invalid appointment type(single). Appoinment(" + appointment.Subject + ") not added.");
						return false;

					case AppointmentType.RecurringMaster:
						RecurringMaster = appointment;
						break;

					case AppointmentType.Exception:
						Exceptions.Add(appointment);
						break;

					case AppointmentType.Occurrence:
						Occurrences.Add(appointment);
						break;
				}

				return true;
			}
			catch (Exception e)
			{
				Logger.WARNING(e);
			}

			return false;
		}

		/// <summary>
		/// When a master is held, it is converted directly. Otherwise the master is loaded by
		/// itemId and stored for later calls. If that load yields null, RecurringMaster stays null
		/// and null is returned.
		/// </summary>
		public CalendarSourceAppointment GetRecurringMaster(ExchangeService service, string itemId)
		{
			Appointment recurringMaster = RecurringMaster;
			if (recurringMaster != null) {
				return Convert(recurringMaster, Logger);
			}

			RecurringMaster = LoadRecurringMaster(service, itemId, Logger);
			return Convert(RecurringMaster, Logger);
		}

		public CalendarSourceAppointment GetRecurringMaster()
		{
			var recurringMaster = RecurringMaster;
			return recurringMaster == null ? null : Convert(recurringMaster, Logger);
		}

		/// <summary>
		/// Makes sure a master is held without converting it, and reports whether one is held
		/// afterwards.
		/// </summary>
		public bool ResolveRecurringMaster(ExchangeService service)
		{
			Appointment recurringMaster = RecurringMaster;
			if (recurringMaster != null) {
				return true;
			}

			string itemId = GetItemIdForBindToRecurringMaster();
			RecurringMaster = LoadRecurringMaster(service, itemId, Logger);
			return RecurringMaster != null;
		}


		public List<CalendarSourceAppointment> GetOccurences()
		{
			return Convert(Occurrences, Logger);
		}

		public List<CalendarSourceAppointment> GetExceptions()
		{
			return Convert(Exceptions, Logger);
		}

		/// <summary>
		/// Reads the fields rather than the properties, so no empty lists are created. Occurrences
		/// are searched before exceptions.
		/// </summary>
		protected string GetItemIdForBindToRecurringMaster()
		{
			string itemId = GetItemIdForBindToRecurringMaster(m_ocurrences);
			if (itemId != null) {
				return itemId;
			}

			return GetItemIdForBindToRecurringMaster(m_exceptions);
		}

		/// <summary>
		/// Returns the first non-empty entry id in list order and skips null entries. For example,
		/// with [null, an instance with an empty id, an instance with id X], it returns X.
		/// </summary>
		protected static string GetItemIdForBindToRecurringMaster(List<Appointment> instanceList)
		{
			if (instanceList == null) return null;
			if (instanceList.Count < 1) return null;

			foreach (var instance in instanceList)
			{
				if (instance == null) { continue; }

				string entryId = instance.GetEntryIdSafe();
				if (!string.IsNullOrEmpty(entryId))
				{
					return entryId;
				}
			}

			return null;
		}

		protected static Appointment LoadRecurringMaster(ExchangeService exchangeService, string itemId, IATLog a_log)
		{
			var logger = ATLogVerifier.Verify(a_log);
			return exchangeService.GetRecurringMaster(itemId, logger);
		}

		protected static List<RecurrenceException> ConvertExceptions(
			List<Appointment> appExeptions,
			Appointment appMaster,
			IATLog a_log = null)
		{
			IATLog logger = ATLogVerifier.Verify(a_log);
			return EWSRecurrenceExceptionConverter.ConvertExceptions(appExeptions, appMaster, logger);
		}

		protected static RecurrenceException ConvertException(
			Appointment appEx,
			Appointment appMaster,
			string organizerEmail,
			IATLog a_log)
		{
			IATLog logger = ATLogVerifier.Verify(a_log);
			return EWSRecurrenceExceptionConverter.ConvertException(appEx, appMaster, organizerEmail, logger);
		}

		protected static CalendarSourceAppointment Convert(Appointment appointment, IATLog a_log = null)
		{
			if (appointment == null)
			{
				return null;
			}

			IATLog logger = ATLogVerifier.Verify(a_log);
			return EWSAppointmentConverter.ConvertAppointment(appointment, logger);
		}

		/// <summary>
		/// Returns null for a null or empty list and when a conversion throws. Items that convert
		/// to null are left out, so the result can be shorter than the input, or empty.
		/// </summary>
		protected static List<CalendarSourceAppointment> Convert(List<Appointment> appointments, IATLog a_log = null)
		{
			if (appointments == null) { return null; }
			if (appointments.Count < 1) { return null; }

			IATLog logger = ATLogVerifier.Verify(a_log);
			try
			{
				var calendarAppointments = new List<CalendarSourceAppointment>();
				foreach (Appointment appointment in appointments)
				{
					CalendarSourceAppointment appResult = Convert(appointment, logger);
					if (appResult != null)
					{
						calendarAppointments.Add(appResult);
					}
				}

				return calendarAppointments;
			}
			catch (Exception e)
			{
				logger.WARNING(e);
			}

			return null;
		}

		/// <summary>
		/// Returns null for a negative index, a missing or empty list, or an index past the end.
		/// With 3 occurrences, indices 0 to 2 return items and 3 returns null.
		/// </summary>
		protected Appointment GetOccurrence(int nOccurrence)
		{
			if (nOccurrence < 0) return null;
			var occurrences = m_ocurrences;
			if (occurrences == null) return null;
			int count = occurrences.Count;
			if (count < 1) return null;
			if (nOccurrence >= count) return null;

			return occurrences[nOccurrence];
		}

		/// <summary>
		/// Replaces the target's start and end with the source's times after ConvertUTCSafe.
		/// Returns false for a null argument or when any step throws; if the end assignment throws,
		/// the new start is already set.
		/// </summary>
		protected static bool CorrectTimestamps(CalendarSourceAppointment a_target, Appointment a_source)
		{
			if (a_target == null) { return false; }
			if (a_source == null) { return false; }
			try
			{
				DateTime start = a_source.Start.ConvertUTCSafe();
				DateTime end = a_source.End.ConvertUTCSafe();

				_ = a_target.StartTime;
				_ = a_target.EndTime;
				a_target.StartTime = start;
				a_target.EndTime = end;

				return true;
			}
			catch { }

			return false;
		}

		protected IATLog Logger { get { return m_logger; } }
	}
}
