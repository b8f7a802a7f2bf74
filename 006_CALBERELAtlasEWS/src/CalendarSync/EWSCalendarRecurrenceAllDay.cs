/*
 * Builds one CalendarSourceAppointment for an all-day recurring series. The recurring master is
 * converted, the collected exception instances are converted against it and attached, and then the
 * converter fills in the recurrence pattern using the AllDay kind. The two entry points differ
 * only in how they get the master: one uses a master already added, and the other binds it from
 * Exchange using the entry id of a collected instance.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Microsoft.Exchange.WebServices.Data;


namespace CALBEREL.Atlas.EWS.CalendarSync
{
	public class EWSCalendarRecurrenceAllDay : EWSCalendarRecurrenceBase
	{
		// ******************************************************************************

		public EWSCalendarRecurrenceAllDay(string calId, IATLog a_log = null) : base(calId, a_log)
		{

		}

		// ******************************************************************************

		public override bool IsAllDay { get { return true; } }

		// ******************************************************************************

		public override CalendarSourceAppointment GetComplexAppointment(
			IEWSUMSMapiCalConverter dataConverter)
		{
			// With no master added there is nothing to build on, so the whole series is returned
			// as null.
			CalendarSourceAppointment appointment = GetRecurringMaster();
			if (appointment == null)
			{
				Logger.WARNING("RecurringMaster not available for CalId(" + MasterId + ").");
				return null;
			}

			var exceptions = ConvertExceptions(Exceptions, RecurringMaster, Logger);
			appointment.RecurrenceExceptions = exceptions;

			// A failed pattern conversion is only logged, and the appointment is still returned
			// with its exceptions attached.
			if (!dataConverter.ConvertPatternSafe(EWSCalendarRecConverterType.AllDay,
							  appointment,
							  RecurringMaster,
							  this))
			{
				Logger.INFO("IEWSUMSMapiCalConverter.ConvertPatternSave failed.");
			}

			return appointment;

		}

		// ******************************************************************************

		public override CalendarSourceAppointment CreateComplexAppointment(
			ExchangeService exchangeService,
			IEWSUMSMapiCalConverter dataConverter)
		{
			// The entry id comes from the first occurrence that has one, or else from the first
			// exception. GetRecurringMaster ignores it when a master is already held.
			string itemId = GetItemIdForBindToRecurringMaster();
			CalendarSourceAppointment appointment = GetRecurringMaster(exchangeService, itemId);
			if (appointment == null)
			{
				Logger.WARNING("RecurringMaster not available for CalId(" + itemId + ").");
				return null;
			}

			var exceptions = ConvertExceptions(Exceptions, RecurringMaster, Logger);
			appointment.RecurrenceExceptions = exceptions;

			if (!dataConverter.ConvertPatternSafe(EWSCalendarRecConverterType.AllDay,
							   appointment,
							   RecurringMaster,
							   this))
			{
				Logger.INFO("IEWSUMSMapiCalConverter.ConvertPatternSave failed.");
			}

			return appointment;
		}

		// ******************************************************************************

	}
}
