using CALBEREL.Atlas.UserPresence.CalendarSync;
using System.Collections.Generic;

namespace CALBEREL.XpSyncOutlookOM
{
    /// <summary>
    /// Identifies the results of one appointment loading process.
    /// </summary>
    internal struct LoadAppointmentsResult
    {
        /// <summary>
        /// The mailbox which was associated to the loaded appointments
        /// May be empty string if loaded appointments are default appointments.
        /// </summary>
        public string Mailbox { get; }

        /// <summary>
        /// Internal appointment representations
        /// </summary>
        public List<CalendarSourceAppointment> Appointments { get; }
        

        /// <summary>
        /// Stores the list reference as given, so later changes through the caller's list show here
        /// too.
        /// </summary>
        public LoadAppointmentsResult(string a_mailbox, List<CalendarSourceAppointment> a_appointments)
        {
            Mailbox = a_mailbox;
            Appointments = a_appointments;
        }
    }
}
