/*
 * Combinable bit flags marking an appointment as meeting, received or cancelled.
 */
namespace CALBEREL.Office365.CalendarSync.Graph
{
    public enum eAppointmentStateFlags : int
    {
        asfMeeting = 0x00000001,
        asfReceived = 0x00000002,
        asfCancelled = 0x00000004,
    }
}
