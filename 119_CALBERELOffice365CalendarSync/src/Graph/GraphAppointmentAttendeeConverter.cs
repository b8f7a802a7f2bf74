/*
 * Converts Microsoft Graph event attendees into CalendarMessageRecipient records. The list
 * overload walks the attendees and skips null entries. It passes each remaining attendee, with the
 * same organizer address and logger, to the single-attendee overload, and drops any attendee that
 * overload cannot resolve. The single-attendee overload copies response status, address and name,
 * and flags the attendee whose address matches the organizer. Both overloads log exceptions and
 * return null rather than throwing, so callers get null for a failed conversion as well as for
 * null input.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Microsoft.Graph;

namespace CALBEREL.Office365.CalendarSync.Graph
{
    public class GraphAppointmentAttendeeConverter : GraphConverterFunctions
    {
        public static List<CalendarMessageRecipient> Convert(IEnumerable<Attendee> a_attendees, string organizerEmail, IATLog a_log = null)
        {
            var logger = a_log.Verify();
            // A null collection yields null, while an empty collection yields an empty list.
            if (a_attendees == null)
            {
                return null;
            }
            try
            {
                var result = new List<CalendarMessageRecipient>();
                foreach (var msRecipient in a_attendees)
                {
                    if (msRecipient is not { })
                    {
                        continue;
                    }

                    // The logger already resolved above is passed on, so both overloads write to
                    // the same log.
                    var oneRecipient = Convert(msRecipient, organizerEmail, logger);
                    if (oneRecipient is not { })
                    {
                        //skip recipients not resolvable (empty)
                        continue;
                    }

                    result.Add(oneRecipient);
                }

                return result;
            }
            catch (Exception e)
            {
                // An exception discards any recipients collected so far; the method falls through
                // to return null.
                logger.ERROR(e);
            }

            return null;
        }

        public static CalendarMessageRecipient Convert(Attendee a_attendee, string organizerEmail, IATLog a_log = null)
        {
            var logger = a_log.Verify();
            if (a_attendee is not { })
            {
                return null;
            }

            try
            {
                var calResponseStatus = ConvertResponseStatus(a_attendee.Status);

                var msEmail = a_attendee.EmailAddress;
                if (msEmail is not { })
                {
                    return null;
                }

                var emailAddress = msEmail.Address;
                // An attendee without an address gives null, which the list overload skips.
                if (emailAddress is not { })
                {
                    return null;
                }

                var recipientFlags = 0;
                // The comparison ignores letter case, so addresses that differ only in case still
                // match. A blank organizer address means no attendee is flagged, and every
                // non-matching attendee keeps flags 0.
                if (!string.IsNullOrWhiteSpace(organizerEmail) && 0 == string.Compare(emailAddress, organizerEmail, true))
                {
                    recipientFlags = 2; //it is an organizer
                }

                // EmailAddress and SmtpAddress both receive the same Graph address, and
                // ResponseStatus stores the integer value of the converted status enum.
                var result = new CalendarMessageRecipient
                {
                    EmailAddressType = 2,
                    EmailAddress = msEmail.Address,
                    SmtpAddress = msEmail.Address,
                    DisplayName = msEmail.Name,
                    RecipientFlags = recipientFlags,
                    ResponseStatus = (int)calResponseStatus
                };
                return result;
            }
            catch (Exception e)
            {
                logger.ERROR(e);
            }

            return null;
        }
    }
}
