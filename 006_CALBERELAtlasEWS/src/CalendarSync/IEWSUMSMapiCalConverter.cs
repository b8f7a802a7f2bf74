using Microsoft.Exchange.WebServices.Data;

namespace CALBEREL.Atlas.EWS.CalendarSync
{
    /// <summary>
    /// Converts the MAPI recurrence and time-zone data of Exchange appointments (PidLidAppointmentRecur, ...).
    /// </summary>
    public interface IEWSUMSMapiCalConverter
    {
        EWSCalendarRecurrencePattern ConvertPattern(byte[] recPatternData);

        /// <summary>
        /// Applies the series master's recurrence to objCalendarAppointment (a CalendarSourceAppointment).
        /// </summary>
        bool ConvertPattern(EWSCalendarRecConverterType recConverterType, object objCalendarAppointment, Appointment seriesMaster, object additionalArg);

        /// <summary>
        /// Time zone key name from the binary time-zone definition with the given PidLid id, or null.
        /// </summary>
        string GetTimeZoneId(Appointment singleInstance, int decimalPidLidIdentifier);
    }
}
