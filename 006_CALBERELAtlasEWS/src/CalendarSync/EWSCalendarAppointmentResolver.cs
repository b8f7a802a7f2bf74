/*
 * Turns a batch of EWS Appointment objects into CalendarSourceAppointment records in three stages.
 * SplitAppointments sorts each appointment by type into either a list of single-instance wrappers
 * or a dictionary of recurrence wrappers keyed by calendar UID, so a series master and its
 * occurrences and exceptions share one entry. The Resolve methods then call each wrapper's resolve
 * step against the ExchangeService, and the Add methods ask each wrapper for its complex
 * appointment through the converter, appending the results to a list the caller supplies.
 * CreateCalendarAppointments runs these stages in that order on a fresh resolver. Both collections
 * are replaced on every SplitAppointments call, so it has to run first. Exceptions are caught and
 * logged as warnings, and the methods report them as false or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Atlas.Log;


namespace CALBEREL.Atlas.EWS.CalendarSync
{
    /// <summary>
    /// Holds the sorted wrappers for one batch of appointments between the split, resolve and add
    /// stages.
    /// </summary>
    public class EWSCalendarAppointmentResolver : EWSCalendarDefines
    {
        protected readonly object m_lock = new object();
        /// <summary>
        /// Set once in the constructor after ATLogVerifier.Verify and read through the Logger
        /// property.
        /// </summary>
        private readonly IATLog m_logger;
        /// <summary>
        /// Null until SplitAppointments runs; after that it holds one wrapper per non-series
        /// appointment that was added successfully.
        /// </summary>
        protected List<EWSCalendarSingleInstanceBase> m_singleInstanceAppointments;
        /// <summary>
        /// Keyed by the appointment's CalUid. Every master, occurrence or exception with the same
        /// UID is merged into one recurrence wrapper.
        /// </summary>
        protected Dictionary<string, EWSCalendarRecurrenceBase> m_serialAppointments;

        /// <summary>
        /// Protected, so outside callers reach the pipeline through the static
        /// CreateCalendarAppointments.
        /// </summary>
        protected EWSCalendarAppointmentResolver (IATLog a_log)
        {
            m_logger = ATLogVerifier.Verify(a_log);
        }
        
        /// <summary>
        /// Returns the live list, which stays null until SplitAppointments has run.
        /// </summary>
        public List<EWSCalendarSingleInstanceBase> SingleInstanceAppointments 
        { 
            get { return m_singleInstanceAppointments; } 
        }
        /// <summary>
        /// Returns the live dictionary, which stays null until SplitAppointments has run.
        /// </summary>
        public Dictionary<string, EWSCalendarRecurrenceBase> SerialAppointments
        {
            get { return m_serialAppointments; }
        }

        /// <summary>
        /// Returns true for null or empty input and also when individual dispatches fail; it
        /// returns false only if the loop or the trace throws. For example, a list of 5 with one
        /// null entry, 3 successes and 1 failure logs "5 Appointments received. Dispatch(Success(3)
        /// Failed(1))": null entries count in the total but in neither tally.
        /// </summary>
        public bool SplitAppointments(List<Appointment> events)
        {
            // The collections are reset before the null and empty checks. This way later stages
            // see empty collections rather than null or leftovers from an earlier batch.
            m_singleInstanceAppointments = new List<EWSCalendarSingleInstanceBase>();
            m_serialAppointments = new Dictionary<string, EWSCalendarRecurrenceBase>();

            if (events == null) { return true; }
            if (events.Count < 1) { return true; }

            try
            {
                int successCnt = 0;
                int failedCnt = 0;
                foreach (Appointment item in events)
                {
                    if (item == null) { continue; }
                    if (Dispatch(item))
                    {
                        successCnt += 1;
                    }
                    else
                    {
                        failedCnt += 1;
                    }
                }
                Logger.TRACE(string.Format("{0} Appointments received. Dispatch(Success({1}) Failed({2})).", events.Count, successCnt, failedCnt)) ;
                return true;
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }

        return false;
        }
       /// <summary>
       /// Forwards to the list overload of Add. That overload returns false if SplitAppointments
       /// has not yet created the list.
       /// </summary>
       public bool AddSingleInstanceAppointments(IEWSUMSMapiCalConverter dataConverter, List<CalendarSourceAppointment> calendarAppointments) 
       {
            return Add(dataConverter, calendarAppointments, m_singleInstanceAppointments, Logger);
        }
       /// <summary>
       /// Forwards to the dictionary overload of Add. Unlike the list overload, it returns true
       /// when the dictionary is null.
       /// </summary>
       public bool AddSerialAppointments(IEWSUMSMapiCalConverter dataConverter, List<CalendarSourceAppointment> calendarAppointments) 
       { 
            return Add(dataConverter, calendarAppointments, m_serialAppointments, Logger); 
        }

       /// <summary>
       /// A false result can simply mean there were no series appointments, because the static
       /// helper returns false for an empty dictionary.
       /// </summary>
       public bool ResolveSerialMasterAppointments(ExchangeService a_service, IEWSUMSMapiCalConverter dataConverter)
       {
            return ResolveSeriesMasterAppointments(a_service, dataConverter, m_serialAppointments, Logger);
       }
       /// <summary>
       /// As with series masters, false is returned both for an empty list and for an exception.
       /// </summary>
       public bool ResolveSingleInstanceAppointments(ExchangeService a_service, IEWSUMSMapiCalConverter dataConverter)
       {
            return ResolveSingleInstanceAppointments(a_service, dataConverter, m_singleInstanceAppointments, Logger);
       }

        /// <summary>
        /// Returns null when the service is missing or a stage throws, and an empty list when there
        /// are no appointments. The Boolean results of the individual stages are ignored, so a
        /// stage that reports false does not stop the ones after it. Resolving runs before adding
        /// so that GetComplexAppointment works on wrappers that have already been resolved. The
        /// output lists all single instances first, then one entry per series in dictionary order.
        /// </summary>
        public static List<CalendarSourceAppointment> CreateCalendarAppointments(ExchangeService a_serviceClient, IEWSUMSMapiCalConverter dataConverter, List<Appointment> appointments, IATLog a_log)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            if (a_serviceClient == null)
            {
                logger.WARNING("InvalidParameter: ExchangeService == null.");
                return null;
            }

            List<CalendarSourceAppointment> calendarAppointments = new List<CalendarSourceAppointment>();
            if (appointments == null)
            {
                logger.INFO("Nothing to do. List<Appointments> == null.");
                return calendarAppointments;
            }
            if (appointments.Count < 1)
            {
                logger.INFO("Nothing to do. List<Appointments> == empty.");
                return calendarAppointments;
            }

            try
            {
                EWSCalendarAppointmentResolver resolver = new EWSCalendarAppointmentResolver(logger);
                resolver.SplitAppointments(appointments);
                resolver.ResolveSingleInstanceAppointments(a_serviceClient, dataConverter);
                resolver.ResolveSerialMasterAppointments(a_serviceClient, dataConverter);
                resolver.AddSingleInstanceAppointments(dataConverter, calendarAppointments);
                resolver.AddSerialAppointments(dataConverter, calendarAppointments);
                return calendarAppointments;
            }
            catch (Exception ex)
            {
                logger.WARNING(ex);
            }
            return null;
        }


        /// <summary>
        /// Routing depends only on GetAppointmentTypeSafe. RecurringMaster, Occurrence and
        /// Exception go to the series dictionary; every other type value goes to the
        /// single-instance list.
        /// </summary>
        protected bool Dispatch(Appointment app)
        {
            if (app == null) { return false; }
        
            try
            {
                bool success;
                AppointmentType type = app.GetAppointmentTypeSafe();
                switch (type)
                {
                    case AppointmentType.RecurringMaster:
                    case AppointmentType.Occurrence:
                    case AppointmentType.Exception:
                    {
                        success = AddSerialAppointment(m_serialAppointments, app, Logger);
                    }
                    break;

                    default:
                    {
                        success = AddSingleInstanceAppointment(m_singleInstanceAppointments, app, Logger);
                    }
                    break;
                }
                return success;
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
            return false;
        }
        /// <summary>
        /// Chooses the all-day or timed wrapper from IsAllDayEvent and marks it resolved right away
        /// with SetResolved, before the separate resolve stage runs. It fails, logging a warning,
        /// for a null appointment or if the wrapper constructor throws.
        /// </summary>
        protected static bool AddSingleInstanceAppointment(List<EWSCalendarSingleInstanceBase> singleInstanceAppointments, Appointment msAppointment, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            if (msAppointment == null)
            {
                logger.WARNING("InvalidParameter: singleInstanceAppointment == null.");
                return false;
            }
            try
            {
                EWSCalendarSingleInstanceBase ewsSingleInstance = null;
                if (msAppointment.IsAllDayEvent == true)
                {
                    ewsSingleInstance = new EWSCalendarSingleInstanceAllDay(msAppointment, logger);
                }
                else
                {
                    ewsSingleInstance = new EWSCalendarSingleInstance(msAppointment, logger);
                }
                if (ewsSingleInstance == null) { return false; }
                ewsSingleInstance.SetResolved();
                singleInstanceAppointments.Add(ewsSingleInstance);
                return true;
            }
            catch (Exception ex)
            {
                logger.WARNING(ex);
            }
            return false;
        }
        /// <summary>
        /// Accepts only the three series types, and only when they carry a non-blank CalUid;
        /// single-instance types are refused with a trace message rather than a warning. Grouping
        /// itself is left to AddAppointment.
        /// </summary>
        protected static bool AddSerialAppointment(Dictionary<string, EWSCalendarRecurrenceBase> serialAppointments, Appointment serialAppointment, IATLog a_log)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            if (serialAppointment == null)
            {
                logger.WARNING("InvalidParameter: serialAppointment == null.");
                return false;
            }
            try
            {
                string subject = serialAppointment.Subject;
                AppointmentType type = serialAppointment.GetAppointmentTypeSafe();
                
                switch (type)
                {
                    case AppointmentType.Occurrence:
                    case AppointmentType.Exception:
                    {   
                        // IsNullOrWhiteSpace treats an empty or whitespace-only UID the same as a
                        // missing one, since it could not serve as a usable dictionary key.
                        if (string.IsNullOrWhiteSpace(serialAppointment.GetCalUidSafe()))
                        {
                            logger.WARNING("Unable to add occ/exc event(" + subject + "). CalUid == null.");
                            return false;
                        }
                    }
                    break;

                    case AppointmentType.RecurringMaster:
                    {
                        if (string.IsNullOrWhiteSpace(serialAppointment.GetCalUidSafe()))
                        {
                            logger.WARNING("Unable to add master series event(" + subject + "). calUid == null.");
                            return false;
                        }
                    }
                    break;
                    
                    default:
                    {
                        logger.TRACE("Not added info: Event subject(" + subject + ") has singleInstance type.");
                        return false;
                    }
                }
                // AddAppointment repeats the UID check, so it is also safe to call on its own.
                return AddAppointment(serialAppointments, serialAppointment, logger);
            }
            catch (Exception ex)
            {
                logger.WARNING(ex);
            }
            return false;
        }
        /// <summary>
        /// The first appointment seen for a CalUid decides whether the series wrapper is all-day or
        /// timed. Later appointments with that UID join the existing wrapper whatever their own
        /// IsAllDayEvent says. For example, a master and two occurrences sharing UID "A" produce
        /// one dictionary entry that has received three Add calls.
        /// </summary>
        protected static bool AddAppointment(Dictionary<string, EWSCalendarRecurrenceBase> serialAppointments, Appointment serialAppointment, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            if (serialAppointment == null)
            {
                logger.WARNING("InvalidParameter: serialAppointment == null.");
                return false;
            }
            try
            {
                string calUid = serialAppointment.GetCalUidSafe();
                if (string.IsNullOrWhiteSpace(calUid))
                {
                    logger.WARNING("Unable to add master series event. calUid == null.");
                    return false;
                }
                   
                EWSCalendarRecurrenceBase serialEvent;
                // A TryGetValue hit means an earlier master, occurrence or exception of the same
                // series has already created the wrapper.
                if (serialAppointments.TryGetValue(calUid, out serialEvent))
                {
                    serialEvent.Add(serialAppointment, true);
                }
                else
                {
                    if (serialAppointment.IsAllDayEvent == true)
                    {
                        serialEvent = new EWSCalendarRecurrenceAllDay(calUid, logger);
                        serialEvent.Add(serialAppointment, true);
                    }
                    else
                    {
                        serialEvent = new EWSCalendarRecurrence(calUid, logger);
                        serialEvent.Add(serialAppointment, true);
                    }
                    // The key is inserted only on this branch, so Dictionary.Add never sees a
                    // duplicate UID here.
                    serialAppointments.Add(calUid, serialEvent);
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.WARNING(ex);
            }
            return false;
        }
        /// <summary>
        /// Calls ResolveRecurringMaster on each series wrapper with the service. An exception from
        /// one wrapper ends the loop, leaving the remaining entries unresolved, and the method
        /// returns false.
        /// </summary>
        protected static bool ResolveSeriesMasterAppointments(ExchangeService a_serviceClient, IEWSUMSMapiCalConverter dataConverter, Dictionary<string, EWSCalendarRecurrenceBase> serialEvents, IATLog a_log)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            if (serialEvents == null)
            {
                logger.WARNING("Nothing to do. serialAppointments == null.");
                return false;
            }
            if (serialEvents.Count < 1)
            {
                logger.WARNING("Nothing to do: serialAppointments == empty.");
                return false;
            }
            try
            {
                foreach (KeyValuePair<string, EWSCalendarRecurrenceBase> item in serialEvents)
                {
                    EWSCalendarRecurrenceBase serialEvent = item.Value;
                    // Null values are skipped. Entries created by AddAppointment are never null,
                    // but the dictionary is publicly reachable through SerialAppointments.
                    if (serialEvent == null) { continue; }
                    serialEvent.ResolveRecurringMaster(a_serviceClient);
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.WARNING(ex);
            }
            return false;
        }
        /// <summary>
        /// Calls ResolveSingleInstance on each wrapper. As with series, an exception aborts the
        /// remaining items and yields false.
        /// </summary>
        protected static bool ResolveSingleInstanceAppointments(ExchangeService a_serviceClient, IEWSUMSMapiCalConverter dataConverter, List<EWSCalendarSingleInstanceBase> singleInstanceEvents, IATLog a_log)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            if (singleInstanceEvents == null)
            {
                logger.WARNING("Nothing to do. serialAppointments == null.");
                return false;
            }
            if (singleInstanceEvents.Count < 1)
            {
                logger.WARNING("Nothing to do: serialAppointments == empty.");
                return false;
            }
            try
            {
                foreach (EWSCalendarSingleInstanceBase ewsSingleInstance in singleInstanceEvents)
                {
                    if (ewsSingleInstance == null) { continue; }
                    ewsSingleInstance.ResolveSingleInstance(a_serviceClient);
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.WARNING(ex);
            }
            return false;
        }
        
        
        /// <summary>
        /// Yields at most one complex appointment per CalUid, because each series is a single
        /// dictionary entry. A null target list is an error, while a null or empty source counts as
        /// success. Wrappers that return no complex appointment are skipped silently.
        /// </summary>
        protected static bool Add(IEWSUMSMapiCalConverter dataConverter, List<CalendarSourceAppointment> calendarAppointments, Dictionary<string, EWSCalendarRecurrenceBase> appointments, IATLog a_log = null)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            if (calendarAppointments == null)
            {
                logger.WARNING("InvalidParameter: calendarAppointments == null.");
                return false;
            }
            if (appointments == null)
            {
                logger.TRACE("Parameter: EWSCalendarRecurrence container == null.");
                return true;
            }
            // An empty dictionary returns true without logging, unlike the resolve stage, which
            // warns and returns false.
            if (appointments.Count < 1) { return true; }
            try
            {
                foreach (KeyValuePair<string, EWSCalendarRecurrenceBase> item in appointments)
                {
                    EWSCalendarRecurrenceBase appointment = item.Value;
                    if (appointment == null) { continue; }
                    CalendarSourceAppointment complexAppointment = appointment.GetComplexAppointment(dataConverter);
                    if (complexAppointment == null) { continue; }
                    calendarAppointments.Add(complexAppointment);
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.WARNING(ex);
            }
            return false;
        }
        /// <summary>
        /// Differs from the dictionary overload: a null source list returns false, and both null
        /// checks return without logging because they run before the logger is verified.
        /// </summary>
        protected static bool Add(IEWSUMSMapiCalConverter dataConverter, List<CalendarSourceAppointment> calendarAppointments, List<EWSCalendarSingleInstanceBase> appointments, IATLog a_log = null)
        {
            if (calendarAppointments == null) { return false; }
            if (appointments == null) { return false; }
            if (appointments.Count < 1) { return true; }
            IATLog logger = ATLogVerifier.Verify(a_log);
            try
            {
                foreach (EWSCalendarSingleInstanceBase appointment in appointments)
                {
                    if (appointment == null) { continue; }
                    CalendarSourceAppointment complexAppointment = appointment.GetComplexAppointment(dataConverter);
                    if (complexAppointment == null) { continue; }
                    calendarAppointments.Add(complexAppointment);
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.WARNING(ex);
            }
            return false;
        }
        /// <summary>
        /// Returns null for a null appointment; otherwise the result comes entirely from
        /// EWSAppointmentConverter.ConvertAppointment.
        /// </summary>
        protected static CalendarSourceAppointment Convert(Appointment appointment, IATLog a_log = null)
        {
            if (appointment == null) { return null; }
            IATLog logger = ATLogVerifier.Verify(a_log);
            return EWSAppointmentConverter.ConvertAppointment(appointment, logger);
        }


        /// <summary>
        /// The instance methods log through this property, and they pass it on to the static
        /// helpers.
        /// </summary>
        protected IATLog Logger 
        {
            get { return m_logger; }
        }
    }
}
