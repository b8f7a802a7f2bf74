/*
 * Contract for sending a list of calendar appointments, returning a bool result.
 */
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace XpClientSyncOutlook
{
    public interface IAppointmentDataOutput
    {
        bool SendAppointments(CalendarAppointmentListData calendarAppointmentListData);
    }
}
