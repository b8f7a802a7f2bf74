/*
 * Fills caller-supplied calendar objects from a Graph Event and gets time-zone ids from an
 * instance.
 */
using Microsoft.Graph;


namespace CALBEREL.XPGraphAPILibrary.Graph
{
    public interface IGraphDataConverter
    {
        bool ConvertAppointment(object objCalendarAppointment, Event seriesMaster, object additionalArg);
        bool ConvertPattern(object objCalendarAppointment, Event seriesMaster, object additionalArg);
        string GetTimeZoneId(Event singleInstance, int decimalPidLidIdentifier);
    }
}
