using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System.Collections.Generic;

namespace CALBEREL.XpSyncOutlookOM
{
    /// <summary>
    /// Implement how to handle appointment list data after it has been loaded
    /// </summary>
    public interface IAppointmentDataOutput
    {
        /// <summary>
        /// Add simple and complex appointments to the list of appointments which will be submitted
        /// The simple appointment list will be filled up later in case older serveres can only process simple
        /// appointment lists.
        /// </summary>
        /// <param name="calendarAppointmentListData">List of appointments</param>
        /// <returns></returns>
        bool SendAppointments(CalendarAppointmentListData calendarAppointmentListData);
    }
}
