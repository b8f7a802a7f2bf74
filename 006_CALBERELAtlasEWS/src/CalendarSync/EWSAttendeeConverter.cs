/*
 * Maps EWS attendees to CalendarMessageRecipient records. The list overload walks the collection,
 * skips null attendees and hands each one to the single-attendee overload. That overload drops
 * attendees without an address and copies the address and name. It maps the response through the
 * base-class ConvertResponseStatus and sets the organizer flag when the address matches the given
 * organizer email.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;

using CALBEREL.Atlas.EWS.CalendarSync;

using Microsoft.Exchange.WebServices.Data;

using System.Collections.Generic;

namespace CALBEREL.Atlas.EWS.CalendarSync
{
    public class EWSAttendeeConverter:EWSCalendarConverterFunctions
    {
        /// <summary>
        /// This shortcut treats the attendee as a To recipient.
        /// </summary>
        public static CalendarMessageRecipient Convert(Attendee a_attendee, string organizerEmail, IATLog a_log = null)
        {
            return Convert(a_attendee, organizerEmail, RecipientType.To, a_log);
        }
        public static List<CalendarMessageRecipient> Convert(IEnumerable<Attendee> a_attendees, string organizerEmail, RecipientType rt, IATLog a_log = null)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);

            // A null collection yields null rather than an empty list. An exception while
            // enumerating also yields null and discards any recipients gathered so far.
            if (a_attendees == null)
                return null;
            try
            { 
                List<CalendarMessageRecipient> recs = new List<CalendarMessageRecipient>();
                foreach (Attendee attendee in a_attendees)
                {
                    if (attendee != null)
                    {
                        CalendarMessageRecipient rec = Convert(attendee, organizerEmail, rt, logger);
                        if (rec != null)
                            recs.Add(rec);
                    }
                }
                return recs;
            }
            catch (System.Exception ex)
            {
                logger.ERROR(ex);
            }
            return null;
        }

        public static CalendarMessageRecipient Convert(Attendee a_attendee, string organizerEmail, RecipientType rt, IATLog a_log = null)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            if (a_attendee == null)
                return null;
            try
            {
                eCalendarResponseState respStatus = eCalendarResponseState.None;

                respStatus = ConvertResponseStatus(a_attendee.ResponseType);

                string emailAddress = a_attendee.Address;
                // An attendee without an address is dropped, but an empty string still passes.
                if(emailAddress == null)
                    return null;

                string displayName = a_attendee.Name;
                // The name falls back to the address, so DisplayName is never null here.
                if (displayName == null)
                    displayName = emailAddress;

                int flags = 0;
                // string.Compare with ignoreCase true matches case-insensitively under the current
                // culture. A blank organizerEmail never matches, so in that case no attendee gets
                // the organizer flag.
                if((string.IsNullOrWhiteSpace(organizerEmail) == false) &&
                    string.Compare(emailAddress, organizerEmail, true) == 0)
                    flags = (int)CalendarMessageRecipientFlags.Organizer;

                // SmtpAddress repeats EmailAddress, and EmailAddressType is fixed at 1 for every
                // recipient built here.
                return new CalendarMessageRecipient
                {
                    EmailAddressType = 1,
                    EmailAddress = emailAddress,
                    SmtpAddress = emailAddress,
                    DisplayName = displayName,
                    RecipientType = (int)rt,
                    RecipientFlags = flags,
                    ResponseStatus = (int)respStatus
                };
            }
            catch (System.Exception ex)
            {
                logger.ERROR(ex);
            }
            return null;
        }
    }
}
