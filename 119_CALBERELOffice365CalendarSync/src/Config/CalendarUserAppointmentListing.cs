/*
 * Holds a user identifier string and a mailbox address read from the trace configuration; both
 * validity checks only test for null or empty values.
 */
namespace CALBEREL.Office365.CalendarSync.Config
{
    public class CalendarUserAppointmentListing
    {
        public string Guid { get; set; }

        public bool IsGuidValid()
        {
            if (string.IsNullOrEmpty(Guid))
            {
                return false;
            }
            return true;
        }

        public string Mailbox { get; set; }

        public bool IsMailboxValid()
        {
            if (string.IsNullOrEmpty(Mailbox))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null or empty Guid maps to ATGuid.Empty instead of being passed to the constructor.
        /// </summary>
        public CALBEREL.Atlas.ATGuid GetATGuid()
        {
            if (string.IsNullOrEmpty(Guid))
            {
                return CALBEREL.Atlas.ATGuid.Empty;
            }
            return new CALBEREL.Atlas.ATGuid(Guid);
        }

        public CalendarUserAppointmentListing Clone()
        {
            return new CalendarUserAppointmentListing() { Guid = Guid, Mailbox = Mailbox };
        }
    }
}
