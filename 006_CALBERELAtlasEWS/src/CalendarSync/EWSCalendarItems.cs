/*
 * Searches the mailbox's default calendar for appointments lying wholly inside a window that
 * starts now (UTC) and runs a given number of days ahead, converting each hit to a
 * CalendarSourceAppointment. The main overload validates its inputs, corrects the day count,
 * queries through a CalendarView and optionally hands each converted appointment to a trace
 * callback. The shorter overloads supply the property set from GetExtendedTagsForOpenEntry and, in
 * the debug variant, a callback that prints to the console. A null result means invalid input or a
 * failed query, while an empty list means nothing matched.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Microsoft.Exchange.WebServices.Data;

namespace CALBEREL.Atlas.EWS.CalendarSync
{
	public class EWSCalendarItems : EWSLoaderFunctions
	{
		public static List<CalendarSourceAppointment> SearchAppointments(ExchangeService a_service, Int32 a_syncDays, PropertySet a_propertySet, Action<CalendarSourceAppointment> a_fnTrace, IATLog a_log = null)
		{
			IATLog logger = ATLogVerifier.Verify<IATLog>(a_log);

			ExchangeService service = a_service;
			if (service == null)
				{
					logger.WARNING("InvalidParameter: ExchangeService == null.");

					return null;
				}

			PropertySet propertySet = a_propertySet;
			if (propertySet == null)
				{
					logger.WARNING("InvalidParameter: PropertySet == null.");

					return null;
				}

			// Out-of-range day counts fall back to 30 instead of being clamped to a bound. Both 0
			// and -5 become 30, and a value above MaxSyncDays also becomes 30, not MaxSyncDays.
			Int32 days = a_syncDays;
			if (days < 1) days = 30;

			if (days > MaxSyncDays) days = 30;

			Action<CalendarSourceAppointment> fnTrace = a_fnTrace;

			try
					{
						DateTime startTime = DateTime.UtcNow;
						DateTime endTime = startTime.AddDays(days);

						List<CalendarSourceAppointment> calendarAppointments = new List<CalendarSourceAppointment>();

						#pragma warning disable IDE0017 // Vereinfachen der Objektinitialisierung
						SearchFilter.IsGreaterThanOrEqualTo searchStart = new SearchFilter.IsGreaterThanOrEqualTo(AppointmentSchema.Start, startTime);
						#pragma warning restore IDE0017 // Vereinfachen der Objektinitialisierung

						#pragma warning disable IDE0017 // Vereinfachen der Objektinitialisierung
						SearchFilter.IsLessThanOrEqualTo searchEnd = new SearchFilter.IsLessThanOrEqualTo(AppointmentSchema.End, endTime);
						#pragma warning restore IDE0017 // Vereinfachen der Objektinitialisierung

						#pragma warning disable IDE0028 // Objektsammlungsinitialisierung vereinfachen
						SearchFilter.SearchFilterCollection searchFilter = new SearchFilter.SearchFilterCollection(LogicalOperator.And, searchStart, searchEnd);
						#pragma warning restore IDE0028 // Objektsammlungsinitialisierung vereinfachen

						// NUM_APPTS caps how many items the view returns, and EWS CalendarView
						// expands recurring series into their single occurrences within the
						// window.
						CalendarView itemView = new CalendarView(startTime, endTime, NUM_APPTS) { PropertySet = propertySet };

						foreach (Appointment appointment in service.FindAppointments(WellKnownFolderName.Calendar, itemView))
							{
								if (appointment == null)
									{ continue; }

								// The view also returns appointments that merely overlap the
								// window, so this keeps only those fully inside it. A meeting that
								// began ten minutes ago and is still running is dropped.
								if (appointment.Start.ToUniversalTime() < startTime || appointment.End.ToUniversalTime() > endTime)
									{ continue; }

								CalendarSourceAppointment calendarAppointment = EWSAppointmentConverter.ConvertAppointment(appointment, logger);

								if (calendarAppointment == null)
										{ continue; }

								calendarAppointments.Add(calendarAppointment);

								// A throwing trace callback is ignored so it cannot stop the
								// collection; the appointment is already in the result list by
								// then.
								try
									{
										if (fnTrace != null)
											{ fnTrace(calendarAppointment); }
									}
								catch
									{ }
							}

						TimeSpan ts = DateTime.UtcNow - startTime;
						logger.INFO("It took " + ts.TotalSeconds.ToString() + " seconds to run...");

						return calendarAppointments;
					}
			catch (Exception e)
					{ logger.ERROR(e); }
			return null;
        }

		/// <summary>
		/// If GetExtendedTagsForOpenEntry yields null, the main overload logs a warning and returns
		/// null.
		/// </summary>
		public static List<CalendarSourceAppointment> SearchAppointments(ExchangeService a_service, Int32 a_syncDays, Action<CalendarSourceAppointment> a_fnTrace, IATLog a_log = null)
		{
			IATLog logger = ATLogVerifier.Verify<IATLog>(a_log);

			PropertySet propertySet = GetExtendedTagsForOpenEntry(logger);

			return SearchAppointments(a_service, a_syncDays, propertySet, a_fnTrace, logger);
		}

		/// <summary>
		/// The null binds to the callback parameter, so this uses the extended-tag property set
		/// with no trace.
		/// </summary>
		public static List<CalendarSourceAppointment> SearchAppointments(ExchangeService a_service, Int32 a_syncDays, IATLog a_log=null)
                    { return SearchAppointments(a_service, a_syncDays, null, a_log); }

		public static List<CalendarSourceAppointment> DebugSearchAppointments(ExchangeService a_service, Int32 a_syncDays, IATLog a_log = null)
		{
			return SearchAppointments(a_service, a_syncDays, (calendarAppointment) =>
                    {
                        if (calendarAppointment == null)
                            { return; }
                        Console.Write("Subject: " + calendarAppointment.Subject + " ");
                        Console.Write(string.Format("Start: {0} ", calendarAppointment.StartTime));
                        Console.Write(string.Format("End: {0}.", calendarAppointment.EndTime));
                        Console.WriteLine();
                        return;
                    }, a_log);
        }
    }
}
