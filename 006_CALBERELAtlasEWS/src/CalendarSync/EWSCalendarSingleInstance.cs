/*
 * Wraps one appointment returned by an Exchange calendar query and turns it into a
 * CalendarSourceAppointment. The base class keeps the queried appointment and its ICalUid.
 * ResolveSingleInstance loads a fuller copy by entry id, or SetResolved reuses the queried
 * appointment. GetComplexAppointment in the two subclasses converts that resolved copy and returns
 * null until one of those calls has run. For a recurring master, conversion also copies two
 * extended GUID properties from the queried appointment, and the all-day variant then rewrites
 * start and end as UTC.
 */
using System;
using Microsoft.Exchange.WebServices.Data;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.Atlas.EWS.CalendarSync
{
    public abstract class EWSCalendarSingleInstanceBase: EWSCalendarDefines
    {
        private readonly IATLog _logger;
        private readonly string _singleInstanceId;
        /// <summary>
        /// Appointment as delivered by the calendar query; it is read-only after construction and
        /// is the source for both the id and the fallback instance.
        /// </summary>
        private readonly Appointment m_instanceFromQuery;
        /// <summary>
        /// Resolved appointment used for conversion; null until ResolveSingleInstance succeeds or
        /// SetResolved runs.
        /// </summary>
        private Appointment m_singleInstanceExtProps;

        /// <summary>
        /// Fixed per subclass; the all-day subclass is the only one that adds timestamp correction
        /// after conversion.
        /// </summary>
        public abstract bool IsAllDay { get; }
        public abstract CalendarSourceAppointment GetComplexAppointment(IEWSUMSMapiCalConverter dataConverter);
        protected readonly object     m_lock = new object();
        public EWSCalendarSingleInstanceBase(Appointment instanceFromQuery, IATLog a_log = null)
        {
            _logger = ATLogVerifier.Verify(a_log);
            m_instanceFromQuery  = instanceFromQuery;
            // A null appointment is accepted, but SingleInstanceId then stays null and
            // ResolveSingleInstance returns false.
            if(m_instanceFromQuery != null)
            {
                _singleInstanceId    = m_instanceFromQuery.ICalUid;
            }
        }

        public Appointment InstanceFromQuery
        {
            get
            {
                return m_instanceFromQuery;
            }
        }

        public string SingleInstanceId
        {
            get
            {
                return _singleInstanceId;
            }
        }

        public Appointment SingleInstance
        {
            get
            {
                return m_singleInstanceExtProps;
            }
            protected set
            {
               m_singleInstanceExtProps = value;
            }
        }

        /// <summary>
        /// Falls back to the queried appointment without a server call, and never replaces an
        /// instance that is already resolved.
        /// </summary>
        public void SetResolved()
        {
            if(m_singleInstanceExtProps == null)
            {
                m_singleInstanceExtProps = m_instanceFromQuery;
            }
        }

        /// <summary>
        /// Returns false without touching SingleInstance when there is no queried appointment or
        /// its entry id is blank. Otherwise SingleInstance is overwritten by the load result, so a
        /// load that yields null clears an earlier value and returns false.
        /// </summary>
        public bool ResolveSingleInstance(ExchangeService service)
        {
            var instance = InstanceFromQuery;
            if(instance == null)
            {
                return false;
            }

            var entryId = EWSCalendarExtensionFunctions.GetEntryIdSafe(instance);
            if(string.IsNullOrWhiteSpace(entryId))
            {
                return false;
            }

            SingleInstance           = LoadSingleInstanceExtProps(service, entryId, Logger);

            return (SingleInstance != null);
        }

        protected static Appointment LoadSingleInstanceExtProps(ExchangeService exchangeService, string itemId, IATLog a_log)
        {
            var logger = ATLogVerifier.Verify(a_log);
            return EWSLoaderFunctions.GetSingleInstance(exchangeService, itemId, logger);
        }

        protected static CalendarSourceAppointment Convert(Appointment appointment, IATLog a_log = null)
        {
            if(appointment == null)
            {
                return null;
            }
            var logger = ATLogVerifier.Verify(a_log);

            return EWSAppointmentConverter.ConvertAppointment(appointment, logger);
        }

        /// <summary>
        /// Adds occurrence data only when the converted appointment is a recurring master; single
        /// or exception appointments come back exactly as ConvertAppointment produced them.
        /// </summary>
        protected static CalendarSourceAppointment ConvertEx(Appointment appointment, Appointment occurrence, IATLog a_log = null)
        {
            if(appointment == null)
            {
                return null;
            }
            var logger = ATLogVerifier.Verify(a_log);

            var calendarAppointment = EWSAppointmentConverter.ConvertAppointment(appointment, logger);
            if(calendarAppointment == null)
            {
                return null;
            }

            var type           = appointment.AppointmentType;
            var isRecurring    = (AppointmentType.RecurringMaster == type);
            if(!isRecurring)
            {
                return calendarAppointment;
            }

            // The bool result is ignored, so a failed GUID read still returns the converted
            // appointment, just without those GUIDs.
            LoadOccurrenceData(calendarAppointment, occurrence, logger);
            return calendarAppointment;
        }

        /// <summary>
        /// Reads the conference GUID and owner GUID extended properties from msAppointment into the
        /// target. Returns false on a null argument or an exception, which is logged as a warning.
        /// If the second read throws, ConferenceGuid is already set.
        /// </summary>
        protected static bool LoadOccurrenceData(CalendarSourceAppointment calendarAppointment, Appointment msAppointment, IATLog a_log = null)
        {
            var logger = ATLogVerifier.Verify(a_log);

            if(calendarAppointment == null)
            {
                return false;
            }

            if(msAppointment == null)
            {
                return false;
            }

            try
            {
                // ConferenceGuid
                calendarAppointment.ConferenceGuid      = EWSCalendarExtensionFunctions.GetExtendedGuidPropertySafe(msAppointment, "x-c4bconferenceguid");
                calendarAppointment.ConferenceOwnerGuid = EWSCalendarExtensionFunctions.GetExtendedGuidPropertySafe(msAppointment, "x-c4bconferenceownerguid");

                return true;
            }
            catch(Exception e)
            {
                logger.WARNING(e);
            }

            return false;
        }
        
        protected bool CorrectTimestamps(IEWSUMSMapiCalConverter dataConverter, CalendarSourceAppointment a_target, Appointment singleInstance)
        {
            return CorrectTimestampsBySysTimes(dataConverter, a_target, singleInstance, Logger);
        }

        /// <summary>
        /// Prefers the PidLidAppointmentStartWhole/EndWhole extended values and only relabels them
        /// as Utc without shifting, so an extended 08:00 stays 08:00 Utc. Start and end are decided
        /// independently, so one can come from the extended property and the other from the
        /// fallback.
        /// </summary>
        protected static bool CorrectTimestampsBySysTimes(IEWSUMSMapiCalConverter dataConverter, CalendarSourceAppointment a_target, Appointment singleInstance, IATLog a_logger)
        {
            if(a_target == null)
            {
                return false;
            }

            if(singleInstance == null)
            {
                return false;
            }

            var logger = ATLogVerifier.Verify(a_logger);
            try
            {
                var startTime   = a_target.StartTime;
                var endTime     = a_target.EndTime;

                DateTime utcStartTime;
                DateTime utcEndTime;

                var tmpStartIsSet = false;
                var tmpEndIsSet   = false;

                var localizedStartTime = EWSCalendarExtensionFunctions.GetExtendedDateTimePropertySafe(singleInstance, PidLidAppointmentStartWhole, logger);
                if(localizedStartTime.HasValue)
                {
                    utcStartTime = localizedStartTime.Value;

                    // SpecifyKind changes only the kind, never the clock value.
                    a_target.StartTime = DateTime.SpecifyKind(utcStartTime, DateTimeKind.Utc);
                    tmpStartIsSet = true;
                }

                // If this read throws, StartTime has already been overwritten above while EndTime
                // keeps the converter value, and false is returned.
                var localizedEndTime = EWSCalendarExtensionFunctions.GetExtendedDateTimePropertySafe(singleInstance, PidLidAppointmentEndWhole, logger);
                if(localizedEndTime.HasValue)
                {
                    utcEndTime = localizedEndTime.Value;

                    a_target.EndTime = DateTime.SpecifyKind(utcEndTime, DateTimeKind.Utc);
                    tmpEndIsSet = true;
                }

                // Without the extended value, the converted time is shifted to UTC by its own kind:
                // the converter already gives UTC, a local time (09:00 at UTC+2) becomes 07:00 UTC.
                if(!tmpStartIsSet)
                {
                    utcStartTime = startTime.ToUniversalTime();
                    a_target.StartTime = utcStartTime;
                }

                if(!tmpEndIsSet)
                {
                    utcEndTime = endTime.ToUniversalTime();
                    a_target.EndTime = utcEndTime;
                }

                return true;
            }
            catch(Exception ex)
            {
                logger.WARNING(ex);
            }

            return false;
        }

        /// <summary>
        /// First treats the converter's times as machine-local and converts them to UTC. If the
        /// converter yields a time-zone id from the start-display property, each endpoint is
        /// instead converted from that zone, keeping the local-based result wherever ConvertUTCSafe
        /// gives no value. Example: 09:00 with the machine at UTC+2 and no zone id becomes 07:00
        /// UTC. With a null dataConverter, only the local path runs.
        /// </summary>
        protected static bool CorrectTimestampsByTimeZoneId(IEWSUMSMapiCalConverter dataConverter, CalendarSourceAppointment a_target, Appointment singleInstance, IATLog a_logger)
        {
            if(a_target == null)
            {
                return false;
            }

            if(singleInstance == null)
            {
                return false;
            }

            var logger = ATLogVerifier.Verify(a_logger);
            try
            {
                var startTime   = a_target.StartTime;
                var endTime     = a_target.EndTime;

                DateTime utcStartTime;
                DateTime utcEndTime;

                var timeZoneId = (string)null;
                if(dataConverter != null)
                {
                    timeZoneId          = dataConverter.GetTimeZoneId(singleInstance, EWSCalendarDefines.PidLidAppointmentTimeZoneDefinitionStartDisplay);
                    if(string.IsNullOrEmpty(timeZoneId))
                    {
                        logger.INFO("SingleInstance lacks property PidLidAppointmentTimeZoneDefinitionStartDisplay_Dec.");
                    }
                }

                // Forcing Local makes ToUniversalTime apply the machine offset even when the value
                // was labelled Utc, which ToUniversalTime would otherwise leave unchanged.
                var localStartTime = DateTime.SpecifyKind(startTime, DateTimeKind.Local);
                var localEndTime   = DateTime.SpecifyKind(endTime, DateTimeKind.Local);

                utcStartTime = localStartTime.ToUniversalTime();
                utcEndTime   = localEndTime.ToUniversalTime();

                // The zone id is read only from the start-display property, and the same zone is
                // applied to both start and end.
                if(!string.IsNullOrEmpty(timeZoneId))
                {
                    var unspecStartTime     = DateTime.SpecifyKind(startTime, DateTimeKind.Unspecified);
                    var unspecendTime       = DateTime.SpecifyKind(endTime, DateTimeKind.Unspecified);

                    var converedStart       = EWSExtensionFunctions.ConvertUTCSafe(unspecStartTime, timeZoneId, logger);
                    if(converedStart.HasValue)
                    {
                        utcStartTime = converedStart.Value;
                    }

                    var converedEnd         = EWSExtensionFunctions.ConvertUTCSafe(unspecendTime, timeZoneId, logger);
                    if(converedEnd.HasValue)
                    {
                        utcEndTime = converedEnd.Value;
                    }
                }

                // Both values are written only here, so an exception earlier leaves a_target
                // unchanged.
                a_target.StartTime = utcStartTime;
                a_target.EndTime   = utcEndTime;

                return true;
            }
            catch(Exception ex)
            {
                logger.WARNING(ex);
            }

            return false;
        }

        protected IATLog Logger
        {
            get
            {
                return _logger;
            }
        }
    }

    /// <summary>
    /// Timed appointment: the result keeps the times exactly as the converter produced them, with
    /// no timestamp correction.
    /// </summary>
    internal class EWSCalendarSingleInstance : EWSCalendarSingleInstanceBase
    {
        public EWSCalendarSingleInstance(Appointment msAppointment, IATLog a_logger): base(msAppointment, a_logger)
        {
        }
        public override bool IsAllDay
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when the instance is unresolved; the queried appointment is passed only as
        /// the source of the occurrence GUIDs.
        /// </summary>
        public override CalendarSourceAppointment GetComplexAppointment(IEWSUMSMapiCalConverter dataConverter)
        {
            var instanceFromQuery = InstanceFromQuery;
            var singleInstance    = SingleInstance;

            if(singleInstance != null)
            {
                return ConvertEx(singleInstance, instanceFromQuery, Logger);
            }

            return null;
        }
    }

    /// <summary>
    /// All-day appointment: after conversion, start and end are normalised to UTC through
    /// CorrectTimestampsBySysTimes.
    /// </summary>
    internal class EWSCalendarSingleInstanceAllDay : EWSCalendarSingleInstanceBase
    {
        public EWSCalendarSingleInstanceAllDay(Appointment msAppointment, IATLog a_logger): base(msAppointment, a_logger)
        {
        }
        public override bool IsAllDay
        {
            get
            {
                return true;
            }
        }

        public override CalendarSourceAppointment GetComplexAppointment(IEWSUMSMapiCalConverter dataConverter)
        {
            var instanceFromQuery = InstanceFromQuery;
            var singleInstance    = SingleInstance;

            if(singleInstance != null)
            {
                var calendarAppointment = ConvertEx(singleInstance, instanceFromQuery, Logger);
                // The result is ignored; a null conversion result makes this return false, so null
                // still flows back to the caller. A failed correction keeps whatever times were
                // already written.
                CorrectTimestamps(dataConverter, calendarAppointment, singleInstance);

                return calendarAppointment;
            }

            return null;
        }
    }
}
