/*
 * Sink that receives a loaded calendar appointment list and returns a bool result.
 */
namespace CALBEREL.XpSyncOutlookOM
{
    public interface IAppointmentDataOutput
    {
        bool SendAppointments(CALBEREL.Atlas.UserPresence.CalendarSync.CalendarAppointmentListData calendarAppointmentListData);
    }
}
