/*
 * Builds a recurring appointment from its series master for the non-all-day case, on top of
 * EWSCalendarRecurrenceBase. Both entry points fetch the master, either from what the base already
 * holds or by binding it through the ExchangeService. They then attach the converted exceptions
 * and let the converter fill in the pattern, passing this object as the extra argument. A missing
 * master gives null, while a failed pattern conversion is only logged and the appointment is still
 * returned.
 */
using System;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Microsoft.Exchange.WebServices.Data;

namespace CALBEREL.Atlas.EWS.CalendarSync
{
	public class EWSCalendarRecurrence : EWSCalendarRecurrenceBase
	{
		#region Construction

		public EWSCalendarRecurrence(string calId, IATLog a_log = null) : base(calId, a_log)
				{ }

		#endregion Construction

		#region Calendar

		public override Boolean IsAllDay
					{ get { return false; } }

		public override CalendarSourceAppointment GetComplexAppointment(IEWSUMSMapiCalConverter dataConverter)
		{
			CalendarSourceAppointment calendarAppointment = this.GetRecurringMaster();

			if (calendarAppointment == null)
					{
						Logger.WARNING("RecurringMaster not available for CalId(" + MasterId + ").");

						return null;
					}

			var ex = ConvertExceptions(Exceptions, RecurringMaster, Logger);

			calendarAppointment.RecurrenceExceptions = ex;

			// A null dataConverter also yields false here rather than throwing, since the
			// extension checks its receiver; in both cases the appointment is still returned
			// without a converted pattern.
			if (!dataConverter.ConvertPatternSafe(EWSCalendarRecConverterType.Pattern, calendarAppointment, RecurringMaster, this))
				{ Logger.INFO("IEWSUMSMapiCalConverter.ConvertPatternSave failed."); }

			return calendarAppointment;
		}

		public override CalendarSourceAppointment CreateComplexAppointment(ExchangeService exchangeService, IEWSUMSMapiCalConverter dataConverter)
		{
			// The master is bound by this item id, which is also the id quoted in the warning
			// below.
			String itemId = this.GetItemIdForBindToRecurringMaster();

            CalendarSourceAppointment calendarAppointment = this.GetRecurringMaster(exchangeService, itemId);

            if (calendarAppointment == null)
				{
					Logger.WARNING("RecurringMaster not available for CalId(" + itemId + ").");

					return null;
				}

            var ex = ConvertExceptions(Exceptions, RecurringMaster, Logger);

            calendarAppointment.RecurrenceExceptions = ex;

			if (!dataConverter.ConvertPatternSafe(EWSCalendarRecConverterType.Pattern, calendarAppointment, RecurringMaster, (Object)this))
				{ Logger.INFO("IEWSUMSMapiCalConverter.ConvertPatternSave failed."); }

			return calendarAppointment;
		}

		#endregion Calendar-Appointment
	}
}
