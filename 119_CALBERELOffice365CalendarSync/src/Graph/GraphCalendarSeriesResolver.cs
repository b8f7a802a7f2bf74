/*
 * Sorts a batch of Microsoft Graph calendar events into single-instance events, all-day single
 * events and recurring series, and turns them into CalendarSourceAppointment objects. The static
 * CreateCalendarEvents entry point builds a resolver and calls its steps in a fixed order:
 * SplitEvents fills the single and serial containers, ResolveSerialMasterEvents lets each series
 * fetch its master through the service client, SplitAllDayEvents moves all-day events out of the
 * single list, and the two Add steps convert everything into one output list. The instance fields
 * are the state these steps share, so each step relies on the ones before it having run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Graph;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.XPGraphAPILibrary.Graph;

namespace CALBEREL.Office365.CalendarSync.Graph
{
    /// <summary>
    /// Holds the working containers for one split-and-convert pass. The fields stay null until
    /// SplitEvents runs, so the Add and Resolve methods expect it to have run first.
    /// </summary>
    public class GraphCalendarSeriesResolver : GraphCalendarDefines
    {
        /// <summary>
        /// Checked once in the constructor through ATLogVerifier, so instance methods log through
        /// Logger without their own null checks.
        /// </summary>
        readonly IATLog                         m_logger;
        // Single Events::
        protected List<Microsoft.Graph.Event>                   m_singleInstanceEvents;
        /// <summary>
        /// Only assigned by ResolveAllDayEvents or SplitAllDayEvents, and only when at least one
        /// all-day event was found; otherwise it stays null.
        /// </summary>
        protected List<GraphCalendarSingleInstance>             m_singleInstanceAllDayEvents;
        // Serial Events::
        protected Dictionary<string, GraphCalendarSeries>       m_serialEvents;

        protected readonly object               m_lock = new object();

        /// <summary>
        /// Protected, so outside code reaches this class through a subclass or through the static
        /// CreateCalendarEvents, which builds one internally.
        /// </summary>
        protected GraphCalendarSeriesResolver(IATLog a_log)
        {
            m_logger = ATLogVerifier.Verify(a_log);
        }

        public List<Microsoft.Graph.Event> SingleInstanceEvents
        {
            get
            {
                return m_singleInstanceEvents;
            }
        }

        public Dictionary<string, GraphCalendarSeries> SerialEvents
        {
            get
            {
                return m_serialEvents;
            }
        }

        /// <summary>
        /// Rebuilds the single and serial containers from scratch, so results of an earlier call
        /// are discarded; the all-day list is not reset here. Null or empty input leaves both
        /// containers empty and still counts as success. Null entries are skipped and appear in
        /// neither counter: with 5 events of which one is null and one fails to dispatch, the trace
        /// reports 5 received, Success(3) and Failed(1). The result is false only when an exception
        /// escapes the loop.
        /// </summary>
        public bool SplitEvents(List<Event> events)
        {
            // Init...
            m_singleInstanceEvents = new List<Event>();
            m_serialEvents = new Dictionary<string, GraphCalendarSeries>();
            if (events == null)
            {
                return true;
            }
            if (events.Count < 1)
            {
                return true;
            }
            try
            {
                int nSuccess = 0;
                int nFailed = 0;
                foreach (var appointment in events)
                {
                    if (appointment == null) continue;
                    var bRet = Dispatch(appointment);
                    if (bRet) nSuccess++;
                    else nFailed++;
                }
                Logger.TRACE($"{events.Count} Events received. Dispatch(Success({nSuccess}) Failed({nFailed}))." );
                return true;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return false;
        }

        /// <summary>
        /// Converts the remaining single events and then the all-day events into the output list.
        /// Both Add calls always run, so the result is true only if both succeed. If no all-day
        /// split produced a list, m_singleInstanceAllDayEvents is still null and the second Add
        /// returns false, even though the single events were already appended.
        /// </summary>
        public bool AddSingleInstanceEvents( IO365GraphDataConverter dataConverter, List<CalendarSourceAppointment> calendarAppointments )
        {
            var bRet = Add(calendarAppointments, m_singleInstanceEvents, Logger);
            bRet &= Add(dataConverter, calendarAppointments, m_singleInstanceAllDayEvents, Logger);
            return bRet;
        }

        /// <summary>
        /// Appends one complex appointment per series in m_serialEvents; an empty or null
        /// dictionary adds nothing and returns true.
        /// </summary>
        public bool AddSerialEvents(IO365GraphDataConverter dataConverter, List<CalendarSourceAppointment> calendarAppointments)
        {
            return Add(dataConverter, calendarAppointments, m_serialEvents, Logger);
        }

        /// <summary>
        /// Delegates to the static helper, which returns false when there are no series at all, not
        /// only on errors.
        /// </summary>
        public bool ResolveSerialMasterEvents( GraphServiceClient a_serviceClient, CancellationToken a_cancelToken, string a_email )
        {
            return ResolveSeriesMasterEvents( a_serviceClient, a_cancelToken, m_serialEvents, a_email, Logger );
        }

        /// <summary>
        /// Only swaps the fields when the helper found at least one all-day event whose resolution
        /// succeeded. Otherwise the helper returns null lists, the fields stay as they were and the
        /// method returns false.
        /// </summary>
        public bool ResolveAllDayEvents(GraphServiceClient a_serviceClient, CancellationToken a_cancelToken, string a_email)
        {
            var ( resolvedAllDayEvents, nonAllDayEvents ) = ResolveAllDayEvents( a_serviceClient, a_cancelToken, m_singleInstanceEvents, a_email, Logger );

            if ( resolvedAllDayEvents != null )
            {
                m_singleInstanceEvents     = nonAllDayEvents;
                m_singleInstanceAllDayEvents = resolvedAllDayEvents;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same swap as ResolveAllDayEvents but with no Graph calls: every all-day event is marked
        /// resolved locally. Returns false, with the fields unchanged, when the single list is
        /// null, empty or holds no all-day event.
        /// </summary>
        public bool SplitAllDayEvents()
        {
            var ( resolvedAllDayEvents, nonAllDayEvents ) = SplitAllDayEvents( m_singleInstanceEvents, Logger );

            if ( resolvedAllDayEvents != null )
            {
                m_singleInstanceEvents     = nonAllDayEvents;
                m_singleInstanceAllDayEvents = resolvedAllDayEvents;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Convenience overload that passes the inherited MeAccount value as the mailbox address.
        /// </summary>
        public static List<CalendarSourceAppointment> CreateCalendarEvents( GraphServiceClient a_serviceClient, IGraphDataConverter graphDataConverter,  
                                                                            CancellationToken a_cancelToken, List<Event> events, IATLog a_log )
        {
            return CreateCalendarEvents( a_serviceClient, graphDataConverter, a_cancelToken, events, MeAccount, a_log );
        }

        /// <summary>
        /// Returns null when the service client is null or an exception escapes, and an empty list
        /// when there are no events, so callers can tell "nothing to do" from failure. The order of
        /// the calls below matters: series must be filled by SplitEvents before their masters are
        /// resolved, and the all-day split must run before AddSingleInstanceEvents so that all-day
        /// events are not also converted as plain singles.
        /// </summary>
        public static List<CalendarSourceAppointment> CreateCalendarEvents( GraphServiceClient a_serviceClient, IGraphDataConverter graphDataConverter,
                                                                            CancellationToken a_cancelToken, List<Event> events, string a_email, IATLog a_log )
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            // Test::
            if ( a_serviceClient == null )
            {
                logger.WARNING( $"InvalidParameter: GraphServiceClient == null." );
                return null;
            }

            // Prepare result...
            List<CalendarSourceAppointment> appointments = new List<CalendarSourceAppointment>();

            // Test::
            if ( events == null )
            {
                logger.INFO( $"Nothing to do. List<events> == null." );
                return appointments;
            }
            if (events.Count < 1)
            {
                logger.INFO($"Nothing to do. List<events> == empty.");
                return appointments;
            }
            try
            {
                // Split all events into series and single appointment events::
                GraphCalendarSeriesResolver calendarSeriesResolver = new GraphCalendarSeriesResolver(logger);
                var bRet = calendarSeriesResolver.SplitEvents(events);
                
                // Resolve master series event::
                bRet = calendarSeriesResolver.ResolveSerialMasterEvents( a_serviceClient, a_cancelToken, a_email );

                bRet = calendarSeriesResolver.SplitAllDayEvents();
                
                // If the converter is not an IO365GraphDataConverter, this cast yields null, and
                // that null is what the series and all-day objects receive.
                var dataConverter = graphDataConverter as IO365GraphDataConverter;
                // Single events are appended before series, so the output keeps that grouping
                // order.
                bRet = calendarSeriesResolver.AddSingleInstanceEvents(dataConverter, appointments);
                bRet = calendarSeriesResolver.AddSerialEvents(dataConverter, appointments);
                return appointments;
            }
            catch (Exception e)
            {
                logger.WARNING(e);
            }
            return null;
        }

        /// <summary>
        /// Routes one event by its Graph type: series masters, occurrences and exceptions go to the
        /// serial dictionary, and every other type, including one GetEventTypeSafe cannot classify,
        /// goes to the single list. The caller counts a false return as a failed dispatch.
        /// </summary>
        protected bool Dispatch( Event e )
        {
            if (e == null) return false;
            try
            {
                // serialMaster::
                EventType eventType = GraphCalendarExtensionFunctions.GetEventTypeSafe(e);
                switch (eventType)
                {
                    case EventType.SeriesMaster:
                    case EventType.Occurrence:
                        {
                            return AddSerialEvent( m_serialEvents, e, Logger );
                        }
                    case EventType.Exception:
                        {
                            return AddSerialEvent(m_serialEvents, e, Logger);
                        }
                    default:
                        {
                            m_singleInstanceEvents.Add( e );
                            return true;
                        }
                }
            }
            catch (Exception x)
            {
                Logger.WARNING(x);
            }
            return false;
        }

        /// <summary>
        /// Groups recurring events by series-master id so that a master and its occurrences or
        /// exceptions share one GraphCalendarSeries, in whatever order they arrive. Occurrences and
        /// exceptions are keyed by their master id, a master by its own id: a master with id "A"
        /// and an occurrence whose master id is "A" both end up in the series stored under key "A".
        /// Events with a blank key, or of any other type, are rejected with false.
        /// </summary>
        protected static bool AddSerialEvent(Dictionary<string, GraphCalendarSeries> serialEvents, Event serialEvent, IATLog a_log )
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            if (serialEvent == null)
            {
                logger.WARNING( $"InvalidParameter: serialEvent == null.");
                return false;
            }
            try
            {
                string       seriesMasterId = null;
                string       eventSubecjt   = serialEvent.Subject;
                EventType   eventType      = GraphCalendarExtensionFunctions.GetEventTypeSafe(serialEvent);
                switch (eventType)
                {
                    case EventType.Occurrence:
                    case EventType.Exception:
                        {
                            seriesMasterId = GraphCalendarExtensionFunctions.GetMasterIdSafe(serialEvent);
                            if (string.IsNullOrWhiteSpace(seriesMasterId))
                            {
                                logger.WARNING($"Unable to add occ/exc event({eventSubecjt}). SerialMasterId == null.");
                                return false;
                            }
                            break;
                        }
                    case EventType.SeriesMaster:
                        {
                            seriesMasterId = GraphCalendarExtensionFunctions.GetIdSafe(serialEvent);

                            if (string.IsNullOrWhiteSpace(seriesMasterId))
                            {
                                logger.WARNING($"Unable to add master series event({eventSubecjt}). eventId == null.");
                                return false;
                            }
                            break;
                        }
                    default:
                        {
                            logger.TRACE($"Not added info: Event subject({eventSubecjt}) has singleInstance type.");
                            return false;
                        }
                }
                // The first event seen for a key creates the series and later ones are added to
                // it, so each key holds exactly one series object.
                GraphCalendarSeries graphCalendareSeries = null;
                if (serialEvents.TryGetValue(seriesMasterId, out graphCalendareSeries))
                {
                    graphCalendareSeries.Add(serialEvent, true );
                    return true;
                }

                graphCalendareSeries = new GraphCalendarSeries(seriesMasterId, logger );
                graphCalendareSeries.Add(serialEvent, true);
                serialEvents.Add(seriesMasterId, graphCalendareSeries);
                return true;
            }
            catch (Exception e)
            {
                logger.WARNING(e);
            }
            return false;
        }

        /// <summary>
        /// Asks every series to fetch or complete its master through the service client. Null
        /// series entries are skipped. The result is true once the loop finishes, whatever the
        /// individual ResolveSeriesMaster calls return; false means no series or an exception.
        /// </summary>
        protected static bool ResolveSeriesMasterEvents(GraphServiceClient a_serviceClient, CancellationToken a_cancelToken, Dictionary<string, GraphCalendarSeries> serialEvents, string a_email, IATLog a_log)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            if (serialEvents == null)
            {
                logger.WARNING($"Nothing to do. serialEvents == null.");
                return false;
            }
            if (serialEvents.Count < 1)
            {
                logger.WARNING($"Nothing to do: serialEvents == empty.");
                return false;
            }
            try
            {
                foreach (var serialEvent in serialEvents)
                {
                    var graphCalendarSeries = serialEvent.Value;
                    graphCalendarSeries?.ResolveSeriesMaster(a_serviceClient, a_cancelToken, a_email);
                }
                return true;
            }
            catch (Exception e)
            {
                logger.WARNING(e);
            }
            return false;
        }

        /// <summary>
        /// Partitions the single events: an all-day event goes to the first list only if its
        /// ResolveSingleInstance call succeeds, otherwise it falls back into the non-all-day list,
        /// as does every other event. Null entries are dropped from both. When no event lands in
        /// the all-day list, both results are null, so callers treat "none found" the same as
        /// failure and keep their old lists.
        /// </summary>
        protected static (List<GraphCalendarSingleInstance> allDayEvents, List<Event> nonAllDayEvents) ResolveAllDayEvents(GraphServiceClient a_serviceClient, CancellationToken a_cancelToken, 
                                                                                                                        List<Event> singleInstanceEvents, string a_email, IATLog a_log)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            if (singleInstanceEvents == null)
            {
                logger.WARNING($"Nothing to do. singleInstanceEvents == null.");
                return (null, null);
            }
            if (singleInstanceEvents.Count < 1)
            {
                logger.WARNING($"Nothing to do: singleInstanceEvents == empty.");
                return (null, null);
            }
            try
            {
                List<GraphCalendarSingleInstance> allDayEvents   = new List<GraphCalendarSingleInstance>();
                List<Event>                       nonAllDayEvents = new List<Event>();
                foreach ( var singleInstanceEvent in singleInstanceEvents )
                {
                    if (singleInstanceEvent == null) continue;
                    // GetValueSafe turns the nullable IsAllDay into a plain bool for this test.
                    if (GraphCalendarExtensionFunctions.GetValueSafe(singleInstanceEvent.IsAllDay)) // Allday event
                    {
                        var allDayEvent = new GraphCalendarSingleInstance(singleInstanceEvent, logger);
                        if (allDayEvent != null)
                        {
                            if (allDayEvent.ResolveSingleInstance(a_serviceClient, a_cancelToken, a_email))
                            {
                                allDayEvents.Add(allDayEvent);
                                continue;
                            }
                        }
                    }
                    nonAllDayEvents.Add(singleInstanceEvent);
                }
                if (allDayEvents.Count < 1)
                {
                    return (null, null);
                }
                return (allDayEvents, nonAllDayEvents);
            }
            catch( Exception e )
            {
                logger.WARNING(e);
            }
            return (null, null);
        }

        /// <summary>
        /// Same partition as ResolveAllDayEvents but with no service calls: each all-day event is
        /// wrapped and marked resolved with SetResolved, so none fall back to the non-all-day list.
        /// Null entries are dropped and the result is (null, null) when no all-day event exists.
        /// </summary>
        protected static (List<GraphCalendarSingleInstance> allDayEvents, List<Event> nonAllDayEvents) SplitAllDayEvents(List<Event> singleInstanceEvents, IATLog a_log)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            if (singleInstanceEvents == null)
            {
                logger.WARNING($"Nothing to do. singleInstanceEvents == null.");
                return (null, null);
            }
            if (singleInstanceEvents.Count < 1)
            {
                logger.WARNING($"Nothing to do: singleInstanceEvents == empty.");
                return (null, null);
            }
            try
            {
                List<GraphCalendarSingleInstance> allDayEvents = new List<GraphCalendarSingleInstance>();
                List<Event> nonAllDayEvents = new List<Event>();
                foreach (var singleInstanceEvent in singleInstanceEvents)
                {
                    if (singleInstanceEvent == null) continue;
                    if (GraphCalendarExtensionFunctions.GetValueSafe( singleInstanceEvent.IsAllDay))
                    {
                        var allDayEvent = new GraphCalendarSingleInstance(singleInstanceEvent, logger);
                        if (allDayEvent != null)
                        {
                            allDayEvent.SetResolved();
                            allDayEvents.Add(allDayEvent);
                            continue;
                        }
                    }
                    nonAllDayEvents.Add(singleInstanceEvent);
                }
                if (allDayEvents.Count < 1)
                {
                    return (null, null);
                }
                return (allDayEvents, nonAllDayEvents);
            }
            catch (Exception e)
            {
                logger.WARNING(e);
            }
            return (null, null);
        }

        /// <summary>
        /// Series overload: converts each series with its data converter into one complex
        /// appointment and appends it. Series that are null or yield a null appointment are skipped
        /// silently. A null output list is an error, while a null or empty dictionary counts as
        /// success.
        /// </summary>
        protected static bool Add(IO365GraphDataConverter dataConverter, List<CalendarSourceAppointment> calendarAppointments, Dictionary<string, GraphCalendarSeries> appointments, IATLog a_log = null)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            if (calendarAppointments == null)
            {
                logger.WARNING($"InvalidParameter: calendarAppointments == null.");
                return false;
            }
            if (appointments == null)
            {
                logger.TRACE($"Parameter: GraphCalendarSeries container == null.");
                return true;
            }
            if (appointments.Count < 1)
            {
                return true;
            }
            try
            {
                foreach (var appointmentKvp in appointments)
                {
                    var calendarAppointment = appointmentKvp.Value?.GetComplexAppointment(dataConverter);
                    if (calendarAppointment != null)
                    {
                        calendarAppointments.Add(calendarAppointment);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                logger.WARNING(e);
            }
            return false;
        }

        /// <summary>
        /// All-day overload: unlike the series overload, a null input list returns false here. That
        /// is the case when no all-day split has assigned the list yet.
        /// </summary>
        protected static bool Add(IO365GraphDataConverter dataConverter, List<CalendarSourceAppointment> calendarAppointments, List<GraphCalendarSingleInstance> appointments, IATLog a_log = null)
        {
            if (calendarAppointments == null)
            {
                return false;
            }
            if (appointments == null)
            {
                return false;
            }
            if (appointments.Count < 1)
            {
                return true;
            }
            // The logger is only verified once there is work to do, since the early returns do not
            // log.
            IATLog logger = ATLogVerifier.Verify( a_log );
            try
            {
                foreach (var appointment in appointments)
                {
                    if (appointment == null) continue;
                    var calendarAppointment = appointment.GetComplexAppointment(dataConverter);
                    if (calendarAppointment != null)
                    {
                        calendarAppointments.Add(calendarAppointment);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                logger.WARNING(e);
            }
            return false;
        }

        /// <summary>
        /// Plain-event overload: each Graph event goes through Convert, and events that convert to
        /// null are left out without failing the whole call. As in the all-day overload, a null
        /// input list gives false and an empty one true.
        /// </summary>
        protected static bool Add(List<CalendarSourceAppointment> calendarAppointments, List<Event> appointments, IATLog a_log = null)
        {
            if (calendarAppointments == null)
            {
                return false;
            }
            if (appointments == null)
            {
                return false;
            }
            if (appointments.Count < 1)
            {
                return true;
            }
            IATLog logger = ATLogVerifier.Verify(a_log);
            try
            {
                foreach (var appointment in appointments)
                {
                    var calendarAppointment = Convert(appointment, logger);
                    if (calendarAppointment != null)
                    {
                        calendarAppointments.Add(calendarAppointment);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                logger.WARNING(e);
            }
            return false;
        }

        /// <summary>
        /// Null input gives null without logging; any other event goes straight to
        /// GraphAppointmentConverter.ConvertAppointment with a verified logger.
        /// </summary>
        protected static CalendarSourceAppointment Convert(Event appointment, IATLog a_log = null)
        {
            if ( appointment == null)
            {
                return null;
            }
            IATLog logger = ATLogVerifier.Verify(a_log);
            return GraphAppointmentConverter.ConvertAppointment(appointment, logger);
        }

        /// <summary>
        /// Exposes the logger checked in the constructor, which the instance methods pass on to the
        /// static helpers.
        /// </summary>
        protected IATLog Logger
        {
            get
            {
                return m_logger;
            }
        }
    }
}
