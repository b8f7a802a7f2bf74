using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace XpClientSyncOutlook
{
    /// <summary>
    /// Sends appointment data to xphone server.
    /// </summary>
    public class AppointmentDataSender : AppointmentDataOutputBase
    {
        /// <summary>
        /// Send appointment data to server (<see cref="AppointmentDataOutputBase.SendAppointmentListData"/>).
        /// </summary>
        /// <param name="calendarAppointmentListData">Data to send.</param>
        /// <returns>true on success.</returns>
        public override bool SendAppointments(CalendarAppointmentListData calendarAppointmentListData)
        {
            // Null checks, logging and error handling all live in the base method, so failures
            // come back as false.
            return SendAppointmentListData(calendarAppointmentListData);
        }
    }
}
