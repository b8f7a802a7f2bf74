using System.Collections.Generic;

namespace XpClientSyncOutlook
{
    // Struktur um die Listen der abgeglichenen Appointments zwischen den
    // verschiedenen Pro Activity Ordnern zu transportieren
    internal struct LoadAppointmentsResult
    {
        /// <summary>
        /// Mailbox the appointments were read from, paired with its list so both travel together.
        /// </summary>
        public string Mailbox { get; }
        public List<CALBEREL.Atlas.UserPresence.CalendarSync.CalendarSourceAppointment> Appointments { get; }

        public LoadAppointmentsResult(string a_mailbox, List<CALBEREL.Atlas.UserPresence.CalendarSync.CalendarSourceAppointment> a_appointments)
        {
            Mailbox = a_mailbox;
            Appointments = a_appointments;
        }
    }
}
