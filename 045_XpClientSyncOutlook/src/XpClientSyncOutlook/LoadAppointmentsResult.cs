/*
 * Pairs a mailbox address with the appointments loaded for it. Both are fixed at construction,
 * though the list itself is kept by reference and stays mutable.
 */
using System.Collections.Generic;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace XpClientSyncOutlook
{
    internal struct LoadAppointmentsResult
    {
        public string Mailbox { get; }

        public List<CalendarSourceAppointment> Appointments { get; }

        public LoadAppointmentsResult(string a_mailbox, List<CalendarSourceAppointment> a_appointments)
        {
            Mailbox = a_mailbox;
            Appointments = a_appointments;
        }
    }
}
