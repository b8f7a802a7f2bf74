/*
 * Wraps one Graph event that must be reloaded, and produces from it a CalendarSourceAppointment
 * with corrected start and end times. The constructor stores the event and its Id.
 * ResolveSingleInstance then loads the all-day instance by that Id on demand, or SetResolved
 * adopts the given event directly. GetComplexAppointment returns null until one of the two has
 * supplied an instance. Once resolved, GetComplexAppointment converts the instance. When that
 * instance is a series master, it adds conference GUIDs read from the original event. It then
 * replaces start and end with the instance's whole-time system properties or, where those are
 * missing, with the stored times shifted from local time to UTC.
 */
using System;
using System.Threading;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Office365.CalendarSync.Logging;

using Microsoft.Graph;

namespace CALBEREL.Office365.CalendarSync.Graph
{
    public class GraphCalendarSingleInstance : O365CalendarDefines
    {
        public class Loader : GraphCalendarLoaderFunctions
        { }

        private readonly IATLog m_logger;
        /// <summary>
        /// Copied from the event at construction and null when no event is given;
        /// LoadAllDaySingleInstance uses it as the lookup key.
        /// </summary>
        private readonly string m_singleInstanceId;
        private readonly Event m_instance2Reload;
        /// <summary>
        /// Null until ResolveSingleInstance loads an event or SetResolved copies one in;
        /// GetComplexAppointment checks this field.
        /// </summary>
        private Event m_singleInstance;
        protected readonly object m_lock = new object();

        public GraphCalendarSingleInstance(Event instance2Reload, IATLog a_log = null)
        {
            m_logger = a_log.Verify();
            m_instance2Reload = instance2Reload;
            if (m_instance2Reload is { } instance)
            {
                m_singleInstanceId = instance.Id;
            }
        }

        public Event Instance2Reload
        {
            get { return m_instance2Reload; }
        }

        public string SingleInstanceId
        {
            get { return m_singleInstanceId; }
        }

        public Event SingleInstance
        {
            get { return m_singleInstance; }
            protected set { m_singleInstance = value; }
        }

        protected IATLog Logger
        {
            get { return m_logger; }
        }

        public CalendarSourceAppointment GetComplexAppointment(IO365GraphDataConverter dataConverter)
        {
            // The original event supplies occurrence data, and the resolved instance supplies the
            // appointment itself.
            Event instance = Instance2Reload;
            Event singleInstance = SingleInstance;
            if (singleInstance is { })
            {
                var target = ConvertEx(singleInstance, instance, Logger);
                // The correction result is ignored, so the target is returned even if correcting
                // the times failed partway.
                CorrectTimestamps(dataConverter, target, singleInstance);
                return target;
            }

            return null;
        }

        /// <summary>
        /// Resolve 'all day event' instance on demand
        /// </summary>
        public bool ResolveSingleInstance(GraphServiceClient service, CancellationToken a_cancelToken, string a_email)
        {
            // A resolved instance is cached, so repeated calls do not query the service again.
            Event singleInstance = SingleInstance;
            if (singleInstance is { })
            {
                //instance already avail
                return true;
            }

            // A null load leaves the instance unresolved, so a later call tries again.
            SingleInstance = LoadAllDaySingleInstance(service, a_cancelToken, a_email);
            return (SingleInstance is { });
        }

        /// <summary>
        /// Treats the event given to the constructor as already resolved, so GetComplexAppointment
        /// converts it without any service call.
        /// </summary>
        public void SetResolved()
        {
            m_singleInstance = m_instance2Reload;
        }

        protected Event LoadAllDaySingleInstance(GraphServiceClient exchangeService, CancellationToken a_token, string a_email)
        {
            return GraphCalendarLoaderFunctions.GetAllDayEventEx(exchangeService, a_token, a_email, SingleInstanceId, Logger);
        }

        protected bool CorrectTimestamps(IO365GraphDataConverter dataConverter, CalendarSourceAppointment a_target, Event singleInstance)
        {
            // Delegates to the system-time strategy.
            return CorrectTimestampsBySysTimes(dataConverter, a_target, singleInstance);
        }

        protected bool CorrectTimestampsBySysTimes(IO365GraphDataConverter dataConverter, CalendarSourceAppointment a_target, Event singleInstance)
        {
            if (a_target is not { })
            {
                return false;
            }
            if (singleInstance is not { })
            {
                return false;
            }
            try
            {
                // Both times are captured before any change, so the fallback below converts the
                // values the converter produced.
                var start = a_target.StartTime;
                var end = a_target.EndTime;

                var startCorrectionActive = false;
                // A missing or empty PidLidAppointmentStartWhole string sends the start to the
                // local-time fallback.
                string sStart = GraphCalendarExtensionFunctions.GetSingleValueSysTimePropertySafe(singleInstance, PidLidAppointmentStartWhole, Logger);
                if (!string.IsNullOrEmpty(sStart))
                {
                    // When ConvertSysTime yields no value, startCorrectionActive stays false and
                    // the fallback applies.
                    var sysStart = GraphConverterFunctions.ConvertSysTime(sStart);
                    if (sysStart.HasValue && sysStart is { })
                    {
                        //NOTE: we need to store and mark start/end time as UTC time (SpecifyKind)
                        start = sysStart.Value;
                        a_target.StartTime = DateTime.SpecifyKind(start, DateTimeKind.Utc);

                        startCorrectionActive = true;
                    }
                }

                bool endCorrectionActive = false;
                // The end is handled independently of the start, so one side can come from the
                // property while the other uses the fallback.
                string sEnd = GraphCalendarExtensionFunctions.GetSingleValueSysTimePropertySafe(singleInstance, PidLidAppointmentEndWhole, Logger);
                if (!string.IsNullOrEmpty(sEnd))
                {
                    var sysEnd = GraphConverterFunctions.ConvertSysTime(sEnd);
                    if (sysEnd.HasValue && sysEnd is { })
                    {
                        //NOTE: we need to store and mark start/end time as UTC time (SpecifyKind)
                        end = sysEnd.Value;
                        a_target.EndTime = DateTime.SpecifyKind(end, DateTimeKind.Utc);

                        endCorrectionActive = true;
                    }
                }

                // The fallback assumes the converted time is in the machine's local zone. For
                // example, a start of 10:00 on a machine at UTC+2 becomes 08:00 UTC.
                if (!startCorrectionActive)
                {
                    //use original start time with the correct flag
                    var origStart = DateTime.SpecifyKind(start, DateTimeKind.Local).ToUniversalTime();
                    a_target.StartTime = origStart;
                }

                if (!endCorrectionActive)
                {
                    //use original end time with the correct flag
                    var origEnd = DateTime.SpecifyKind(end, DateTimeKind.Local).ToUniversalTime();
                    a_target.EndTime = origEnd;
                }
                // True means both times were set, whether from the properties or from the
                // fallback.
                return true;
            }
            catch (Exception e)
            {
                // After an exception, the start may already be rewritten while the end is not; the
                // method then returns false.
                Logger.WARNING(e);
            }
            return false;
        }

        /// <summary>
        /// An alternative correction that reads a time zone id through the data converter instead
        /// of the whole-time properties.
        /// </summary>
        protected bool CorrectTimestampsByTimeZoneId(IO365GraphDataConverter dataConverter, CalendarSourceAppointment a_target, Event singleInstance)
        {
            if (a_target is not { })
            {
                return false;
            }

            if (singleInstance is not { })
            {
                return false;
            }
            try
            {
                var start = a_target.StartTime;
                var end = a_target.EndTime;

                string singleInstanceId = null;
                // Without a converter no zone id is found, and both times use the local-to-UTC
                // result.
                if (dataConverter is { })
                {
                    singleInstanceId = dataConverter.GetTimeZoneId(
                        singleInstance,
                        PidLidAppointmentTimeZoneDefinitionStartDisplay
                    );
                    if (string.IsNullOrEmpty(singleInstanceId))
                    {
                        Logger.INFO("SingleInstance lacks property PidLidAppointmentTimeZoneDefinitionStartDisplay_Dec.");
                    }
                }

                // The local-to-UTC results are the defaults, and each is replaced only when the
                // zone conversion for that side yields a value.
                var localStart = DateTime.SpecifyKind(start, DateTimeKind.Local);
                var localEnd = DateTime.SpecifyKind(end, DateTimeKind.Local);
                var utcStart = localStart.ToUniversalTime();
                var utcEnd = localEnd.ToUniversalTime();
                if (!string.IsNullOrEmpty(singleInstanceId))
                {
                    // The Kind is reset to Unspecified before the times are handed to
                    // ConvertUTCSafe together with the zone id.
                    var utStart = DateTime.SpecifyKind(start, DateTimeKind.Unspecified);
                    var utEnd = DateTime.SpecifyKind(end, DateTimeKind.Unspecified);
                    var utcStartOpt = utStart.ConvertUTCSafe(singleInstanceId, Logger);
                    if (utcStartOpt.HasValue)
                    {
                        utcStart = utcStartOpt.Value;
                    }
                    var utcEndOpt = utEnd.ConvertUTCSafe(singleInstanceId, Logger);
                    if (utcEndOpt.HasValue)
                    {
                        utcEnd = utcEndOpt.Value;
                    }
                }
                a_target.StartTime = utcStart;
                a_target.EndTime = utcEnd;
                return true;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return false;
        }

        protected static CalendarSourceAppointment Convert(Event appointment, IATLog a_log = null)
        {
            if (appointment is not { })
            {
                return null;
            }
            var logger = a_log.Verify();

            return GraphAppointmentConverter.ConvertAppointment(appointment, logger);    
        }

        /// <summary>
        /// Converts the appointment and, only for series masters, copies conference data from the
        /// separate occurrence event.
        /// </summary>
        protected static CalendarSourceAppointment ConvertEx(Event appointment, Event occurrence, IATLog a_log = null)
        {
            if (appointment is not { })
            {
                return null;
            }
            var logger = a_log.Verify();

            var result = GraphAppointmentConverter.ConvertAppointment(appointment, logger);
            if (result is not { })
            {
                return null;
            }

            var apptType = appointment.GetEventTypeSafe();
            // Single instances, occurrences and exceptions are returned exactly as converted.
            if (EventType.SeriesMaster != apptType)
            {
                return result;
            }

            LoadOccurrenceData(result, occurrence, logger);
            return result;
        }

        protected static bool LoadOccurrenceData(CalendarSourceAppointment calendarAppointment, Event msAppointment, IATLog a_log = null)
        {
            var logger = a_log.Verify();
            if (calendarAppointment is not { })
            {
                return false;
            }

            if (msAppointment is not { })
            {
                return false;
            }

            try
            {
                // Each GUID is looked up under the converter's property name, with the quoted
                // string passed as the fallback name.
                calendarAppointment.ConferenceGuid = msAppointment.GetSingleValueGuidPropertySafeWithWebAddinFallback(
                    GraphCalendarSingleValuePropertyConverter.PropertyNameConferenceId, 
                    "x-c4bconferenceguid"
                );
                calendarAppointment.ConferenceOwnerGuid = msAppointment.GetSingleValueGuidPropertySafeWithWebAddinFallback(
                    GraphCalendarSingleValuePropertyConverter.PropertyNameConferenceOwnerGuid,
                    "x-c4bconferenceownerguid"
                );
        
                return true;
            }
            catch (Exception e)
            {
                // A failure here is only logged; ConvertEx ignores the false result and still
                // returns the appointment.
                logger.WARNING(e);
            }
            return false;
        }
    }    
}
