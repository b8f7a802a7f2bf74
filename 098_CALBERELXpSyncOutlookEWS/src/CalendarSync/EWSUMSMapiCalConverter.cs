/*
 * Turns data read from an Exchange series master into the recurrence information of a calendar
 * source appointment. The pattern path reads a binary recurrence property and an optional time
 * zone property from the master and parses both with EWSCalendarRecLoader. It then stores a
 * pattern blob on the appointment and hands the parsed pieces to EWSCalendarRecConverter for the
 * chosen converter type. A separate method parses a time zone blob from a caller-named property of
 * a single instance and returns its key name. The public methods log problems through the logger
 * set in the constructor and answer with false or null instead of throwing.
 */
namespace CALBEREL.XpSyncOutlookEWS.CalendarSync
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using CALBEREL.Atlas.EWS;
    using CALBEREL.Atlas.EWS.CalendarSync;
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.UserPresence.CalendarDatabase;
    using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
    using CALBEREL.Atlas.UserPresence.CalendarSync;
    using Microsoft.Exchange.WebServices.Data;

    /// <summary>
    /// Converts calendar appointment.
    /// </summary>
    internal class EWSUMSMapiCalConverter : EWSCalendarDefines, IEWSUMSMapiCalConverter
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public EWSUMSMapiCalConverter(IATLog a_logger)
        {
            // Every method logs through the logger verified and stored here.
            m_logger = ATLogVerifier.Verify(a_logger);
        }
        #endregion Constructor

        #region Convert helper functions

        public EWSCalendarRecurrencePattern ConvertPattern(byte[] recPatternData)
        {
            return null;
        }
        #endregion Convert helper functions

        #region Convert

        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Reviewed")]
        public bool ConvertAppointment(
            object objCalendarAppointment,
            Appointment seriesMaster,
            object additionalArg)
        {
            if (null == objCalendarAppointment)
            {
                Logger.WARNING(
                    "InvalidParameter: objCalendarAppointment == null.",
                    null, ATLogLevel.Warning,
                    "ConvertAppointment");
                return false;
            }
            CalendarSourceAppointment calAppointment = objCalendarAppointment as CalendarSourceAppointment;
            if (null == calAppointment)
            {
                Logger.WARNING(
                    "InvalidParameter: objCalendarAppointment has invalid type.",
                    null, ATLogLevel.Warning,
                    "ConvertAppointment");
                return false;
            }

            // A missing series master is treated as nothing to do and logged only at debug level,
            // yet the caller still gets false.
            if (null == seriesMaster)
            {
                Logger.INFO(
                    "SeriesMaster not provided. Nothing to do.",
                    null, ATLogLevel.Debug,
                    "ConvertAppointment");
                return false;
            }

            try
            {
                bool allDayEvent = calAppointment.AllDayEvent;

                return true;
            }
            catch (Exception e)
            {
                Logger.ERROR(
                    e,
                    null, ATLogLevel.Error,
                    "ConvertAppointment");
            }
            return false;
        }

        /// <summary>
        /// Steps run in a fixed order: recurrence bytes, parsed pattern, optional time zone,
        /// pattern blob, then the type-specific conversion. Each step needs the result of the one
        /// before it, except the time zone, which may stay null.
        /// </summary>
        public bool ConvertPattern(
            EWSCalendarRecConverterType recConverterType,
            object objCalendarAppointment,
            Appointment seriesMaster,
            object additionalArg)
        {
            if (null == objCalendarAppointment)
            {
                Logger.WARNING(
                    "InvalidParameter: objCalendarAppointment == null.",
                    null, ATLogLevel.Warning,
                    "ConvertPattern");
                return false;
            }
            CalendarSourceAppointment calAppointment = objCalendarAppointment as CalendarSourceAppointment;
            if (null == calAppointment)
            {
                Logger.WARNING(
                    "InvalidParameter: objCalendarAppointment has invalid type.",
                    null, ATLogLevel.Warning,
                    "ConvertPattern");
                return false;
            }

            if (null == seriesMaster)
            {
                Logger.INFO(
                    "SeriesMaster not provided. Nothing to do.",
                    null, ATLogLevel.Debug,
                    "ConvertPattern");
                return false;
            }

            try
            {
                byte[] calAppointmentRecurrencePattern = seriesMaster.GetExtendedBinaryPropertySafe(PidLidAppointmentRecur, Logger); // PidLidAppointmentRecur
                // A master without the recurrence property is not an error: the method reports
                // success and leaves the appointment's pattern untouched.
                if (null == calAppointmentRecurrencePattern)
                {
                    Logger.INFO(
                        "SeriesMaster lacks property PidLidAppointmentRecur.",
                        null, ATLogLevel.Debug,
                        "ConvertPattern");
                    return true;
                }

                UMSMAPICalWrapper.CalAppointmentRecurrencePattern recAppointmentPattern = EWSCalendarRecLoader.Parse(calAppointmentRecurrencePattern, Logger);

                // Pattern bytes that Parse cannot read give null here, which ends the conversion
                // with false.
                if (null == recAppointmentPattern)
                {
                    Logger.WARNING(
                        "O365CalendarRecLoader() Parse of pattern bytes failed.",
                        null, ATLogLevel.Warning,
                        "ConvertPattern");
                    return false;
                }

                // The time zone stays null when the property is absent or ParseTZ returns null;
                // the converter below receives it in either case.
                UMSMAPICalWrapper.CalTimeZoneDefinition tz = null;
                byte[] tzBytes = seriesMaster.GetExtendedBinaryPropertySafe(PidLidAppointmentTimeZoneRecur, Logger); // PidLidAppointmentTimeZoneDefinitionRecur

                if (null != tzBytes)
                {
                    tz = EWSCalendarRecLoader.ParseTZ(tzBytes, Logger);
                }

                RecurrencePatternBlob_t? recurrencePattern = EWSCalendarRecLoader.CreateRecurrencePattern(
                                                                                    recAppointmentPattern,
                                                                                    Logger);
                // Without a blob, nothing is stored on the appointment and false is returned.
                if (null == recurrencePattern)
                {
                    Logger.WARNING(
                        string.Format("Unable to create pattern blob from calAppointmentPattern for Appoinment({0}).",
                                       calAppointment),
                        null, ATLogLevel.Warning,
                        "ConvertPattern");
                    return false;
                }
                // The blob is stored before the final conversion, so the appointment keeps it even
                // if Convert later returns false.
                calAppointment.RecurrencePattern = recurrencePattern;

                // The converter type selects the conversion, and additionalArg is passed through
                // unchanged; the converter's result becomes this method's result.
                return EWSCalendarRecConverter.Convert(
                    recConverterType,
                    calAppointment,
                    recAppointmentPattern,
                    tz,
                    additionalArg,
                    Logger);
            }
            catch (Exception e)
            {
                // Any exception from reading, parsing or converting is logged as an error and
                // reported as false; a blob already stored on the appointment stays in place.
                Logger.ERROR(
                    e,
                    null, ATLogLevel.Error,
                    "ConvertPattern");
            }
            return false;
        }
        #endregion Convert

        /// <summary>
        /// Reads a time zone definition from the named property whose id the caller supplies and
        /// returns its key name. Null stands for every failure: no instance, no property, a blob
        /// that does not parse, or an exception.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Reviewed")]
        public string GetTimeZoneId(
            Appointment singleInstance,
            int decimalPidLidIdentifier)
        {
            if (null == singleInstance)
            {
                Logger.INFO(
                    "SingleInstance not provided. Nothing to do.",
                    null, ATLogLevel.Debug,
                    "GetTimeZoneId");
                return null;
            }

            try
            {
                UMSMAPICalWrapper.CalTimeZoneDefinition tz = null;
                byte[] tzBytes = singleInstance.GetExtendedBinaryPropertySafe(decimalPidLidIdentifier, Logger);

                if (null != tzBytes)
                {
                    tz = EWSCalendarRecLoader.ParseTZ(tzBytes, Logger);
                    if (null != tz)
                    {
                        return tz.KeyName;
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                Logger.ERROR(
                    e,
                    null, ATLogLevel.Error,
                    "GetTimeZoneId");
            }
            return null;
        }
        #region Members

        /// <summary>
        /// Gives the methods read access to the logger stored by the constructor.
        /// </summary>
        protected IATLog Logger
        {
            get { return m_logger; }
        }

        private readonly IATLog m_logger;
        #endregion Members
    }
}
