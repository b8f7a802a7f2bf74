/*
 * Extension helpers for calendar sync on Redemption objects: reading time zone IDs, building a
 * deduplicated recipient list, and releasing COM objects and sessions without throwing. There are
 * also null-tolerant accessors for store lookups and MailAppointmentData. Null input or a caught
 * exception generally yields null, 0, false or an empty string rather than an exception.
 * GetMembersList wraps GetMembersListImpl, which walks the recipient collection and expands
 * distribution lists in place. It then merges their members with the direct recipients by email
 * address.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Redemption64CALBEREL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace XpClientSyncOutlook.Redemption
{

    public static class SyncExtensions
    {
        /// <summary>Returns the TimeZone ID for the start time zone appointment</summary>
        public static string? GetStartTimeZoneId(this IRDOAppointmentItem a_Appointment)
        {
            try
            {
                RDOTimeZone? startTz = a_Appointment.StartTimeZone;
                if (startTz != null)
                {
                    // The UTC zone is reported as null, the same result as an appointment without
                    // a start zone; the zone object is released on both return paths.
                    if (startTz.ID.Equals("tzone://Microsoft/Utc"))
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(startTz);
                        return null;
                    }

                    var id = startTz.ID;
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(startTz);
                    return id;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception exc)
            {
                // Any failure reading the zone is logged with the subject and treated as no zone.
                Log.WriteErrorLine($"Exception on GetStartTimeZoneId from appointment {a_Appointment.Subject}: " + exc);
                return null;
            }
        }


        /// <summary>Returns the TimeZone ID for the end time zone appointment</summary>
        public static string? GetEndTimeZoneId(this IRDOAppointmentItem a_Appointment)
        {
            // Unlike GetStartTimeZoneId, a UTC zone ID is returned as it is and exceptions are not
            // caught here.
            RDOTimeZone? endTz = a_Appointment.EndTimeZone;
            if (endTz != null)
            {
                var id = endTz.ID;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(endTz);
                return id;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Gets the list of CalendarMessageRecipient objects for a_Appointment.
        /// </summary>
        public static List<CalendarMessageRecipient>? GetMembersList(this IRDOMail a_Appointment, IATLog? a_logger = null)
        {
            // Null comes back for a null item, for an item without a recipient collection, or for
            // any failure (logged at Debug level). Null therefore does not mean zero recipients.
            if (a_Appointment == null) return null;
            var logger = ATLogVerifier.Verify(a_logger);
            try
            {
                return GetMembersListImpl(a_Appointment, logger);
            }
            catch (Exception exc)
            {
                logger.WARNING(exc, a_level: ATLogLevel.Debug);
            }
            return null;
        }














        /// <summary>
        /// Returns null only when the item has no Recipients collection, and GetMembersList passes
        /// that null on; otherwise returns direct and expanded recipients merged by address.
        /// </summary>
        private static List<CalendarMessageRecipient> GetMembersListImpl(IRDOMail a_Appointment, IATLog a_logger)
        {
            var logger = ATLogVerifier.Verify(a_logger);

            var recipients = new List<CalendarMessageRecipient>();
            var removedRecipients = new List<string>();
            var nestedRecipients = new List<CalendarMessageRecipient>();

            RDORecipients? outlookRecipientsX = a_Appointment.Recipients;
            if (outlookRecipientsX == null) return null;
            var outlookRecipientsCount = outlookRecipientsX.Count;
            // nestedIndexMin marks where appended list members start. The code relies on an
            // expansion removing the list entry and appending its members after the remaining
            // entries, so the first members start at the original count.
            var nestedIndexMin = outlookRecipientsCount;
            // The collection is indexed from 1 to its count.
            for (int i = 1; i <= outlookRecipientsCount; i++)
            {
                RDORecipient recipient = outlookRecipientsX[i];
                if (recipient != null)
                {
                    var recipientType = (rdoMailRecipientType)recipient.Type;
                    var responseStatus = (rdoResponseStatus)recipient.MeetingResponseStatus;
                    var isRemoved = false;
                    int recipientFlagsI4 = 0;
                    // PR_RECIPIENT_FLAGS is used only when it comes back as an int; otherwise
                    // flags stay 0 and the recipient is not marked removed.
                    object recipientFlags = recipient[MAPITags.PR_RECIPIENT_FLAGS];
                    if (recipientFlags is int)
                    {
                        recipientFlagsI4 = (int)recipientFlags;
                        if ((recipientFlagsI4 & (int)CalendarMessageRecipientFlags.ExceptionalDeleted) != 0)
                        {
                            isRemoved = true;
                        }
                    }

                    // Example: 3 entries with a list at index 2 holding 2 members. Count becomes 4
                    // and the loop bound drops to 2. The members sit at 3 and 4 and are read by j
                    // = 3..4, and nestedIndexMin becomes 4. i-- makes the next pass read index 2
                    // again, which now holds the former third entry.
                    if (recipient.ExpandDL())
                    {
                        outlookRecipientsCount--;
                        for (int j = nestedIndexMin; j <= outlookRecipientsX.Count; j++)
                        {
                            // Each member inherits the list entry's recipient type, flags and
                            // response status captured before expansion, and is released after
                            // copying.
                            recipient = outlookRecipientsX[j];
                            try
                            {
                                // DoAddRecipient returns true for any input, so removed and
                                // declined recipients are collected too.
                                if (DoAddRecipient(isRemoved, responseStatus))
                                {
                                    var nestedMember = new CalendarMessageRecipient
                                    {
                                        DisplayName = recipient.Name,
                                        EntryId = recipient.EntryID,
                                        EmailAddress = recipient.SMTPAddress,
                                        SmtpAddress = recipient.SMTPAddress,
                                        RecipientType = (int)recipientType,
                                        RecipientFlags = recipientFlagsI4,
                                        ResponseStatus = (int)responseStatus
                                    };

                                    nestedRecipients.Add(nestedMember);
                                }
                            }
                            catch (Exception exc)
                            {
                                // A member that fails to read is logged at Debug level and
                                // skipped; it is still released below.
                                logger.WARNING(exc, a_level: ATLogLevel.Debug);
                            }
                            ReleaseComObjectSafe(recipient);
                        }
                        // The next expansion removes one more entry, so its members start at the
                        // current Count.
                        nestedIndexMin = outlookRecipientsX.Count;
                        i--; // last DL did not have members, check current for list
                    }
                    else
                    {
                        try
                        {
                            if (DoAddRecipient(isRemoved, responseStatus))
                            {
                                var member = new CalendarMessageRecipient
                                {
                                    DisplayName = recipient.Name,
                                    EntryId = recipient.EntryID,
                                    EmailAddress = recipient.SMTPAddress,
                                    SmtpAddress = recipient.SMTPAddress,
                                    RecipientType = (int)recipientType,
                                    RecipientFlags = recipientFlagsI4,
                                    ResponseStatus = (int)responseStatus
                                };

                                recipients.Add(member);
                            }

                            if (responseStatus == rdoResponseStatus.olResponseDeclined)
                            {
                                removedRecipients.Add(recipient.EntryID);
                            }
                        }
                        catch (Exception exc)
                        {
                            logger.WARNING(exc, a_level: ATLogLevel.Debug);
                        }
                        ReleaseComObjectSafe(recipient);
                    }
                }
            }
            ReleaseComObjectSafe(outlookRecipientsX);


            // Unify duplicates with distinct by EmailAddress
            var nested = new HashSet<CalendarMessageRecipient>(recipients.Count + nestedRecipients.Count, new CompareByEmailAddress());
            foreach (var rec in recipients) nested.Add(rec);
            foreach (var rec in nestedRecipients) nested.Add(rec);
            return nested.ToList();
        }




        /// <summary>
        /// Compares recipients only by EmailAddress, ordinal and case-sensitive. All null addresses
        /// are equal and hash to 0, so two recipients without an SMTP address collapse into the
        /// first.
        /// </summary>
        private class CompareByEmailAddress : IEqualityComparer<CalendarMessageRecipient>
        {
            public bool Equals(CalendarMessageRecipient? a_recipient1, CalendarMessageRecipient? a_recipient2)
            {
                return string.Equals(a_recipient1?.EmailAddress, a_recipient2?.EmailAddress);
            }

            public int GetHashCode(CalendarMessageRecipient a_recipient) =>
                a_recipient.EmailAddress?.GetHashCode() ?? 0;
        }



        private static bool DoAddRecipient(bool isRemoved, rdoResponseStatus responseStatus)
        {
            // Show also removed recipients / declined members for which we do need to remove the appointment in the client database
            // Add all even removed and declined.Needed to remove Calendar contact
            return true;
        }




        /// <summary>
        /// Returns the remaining reference count from Marshal.ReleaseComObject, or 0 for null or
        /// when the release throws, e.g. for an object that is not a COM object.
        /// </summary>
        public static int ReleaseComObjectSafe(this object obj)
        {
            if (obj == null)
                return 0;

            try
            {
                return System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
            }
            catch
            {
                // ignored
                // The object unexpectedly aborted
            }

            return 0;
        }



        /// <summary>
        /// Alias of ReleaseComObjectSafe with the same return value.
        /// </summary>
        public static int ReleaseSafe(this object obj)
        {
            return ReleaseComObjectSafe(obj);
        }



        /// <summary>
        /// Logoff errors are swallowed so the session's COM reference is released regardless;
        /// returns the release count, or 0 for null.
        /// </summary>
        public static int CloseSafe(this RDOSession obj)
        {
            if (obj == null)
                return 0;

            try
            {
                obj.Logoff();
            }
            catch
            {
                // ignored
                // The object unexpectedly aborted
            }

            return ReleaseComObjectSafe(obj);
        }



        /// <summary>
        /// Returns null for a null store, an empty entry ID or any lookup failure, so callers
        /// cannot tell a missing message from an error.
        /// </summary>
        public static RDOMail? GetMailItemSafe(this RDOStore pStore, string entryId)
        {
            if (pStore == null) return null;
            if (string.IsNullOrEmpty(entryId)) return null;
            try
            {
                RDOMail ret = pStore.GetMessageFromID(entryId);
                return ret;
            }
            catch
            {
                // ignored
            }

            return null;
        }



        /// <summary>
        /// A null EntryId on the appointment reaches the empty-ID check above and gives null.
        /// </summary>
        public static RDOMail? GetMailItemSafe(this RDOStore pStore, CalendarSourceAppointment calApp)
        {
            if (calApp == null) return null;
            return pStore.GetMailItemSafe(calApp.EntryId!);
        }



        /// <summary>
        /// True only when both the data and its Appointment are non-null.
        /// </summary>
        public static bool IsValid(this MailAppointmentData mailAppointmentData)
        {
            if (mailAppointmentData == null) return false;
            if (mailAppointmentData.Appointment == null) return false;
            return true;
        }



        /// <summary>
        /// Returns "" when there is no data or appointment, but the placeholder "subject not set"
        /// when the appointment exists with an empty or null subject.
        /// </summary>
        public static string GetSubjectSafe(this MailAppointmentData mailAppointmentData)
        {
            if (mailAppointmentData == null) return "";
            var app = mailAppointmentData.Appointment;
            if (app == null) return "";
            var subject = app.Subject;
            if (string.IsNullOrEmpty(subject)) return "subject not set";
            return subject;
        }



        /// <summary>
        /// Adds the complex and plain appointment counts, treating a null data object or a null
        /// list as 0.
        /// </summary>
        public static int GetCountSafe(this CalendarAppointmentListData mailAppointmentListData)
        {
            if (mailAppointmentListData == null) return 0;
            var countC = 0;
            if (mailAppointmentListData.ComplexAppointments != null) countC = mailAppointmentListData.ComplexAppointments.Count;
            var countS = 0;
            if (mailAppointmentListData.Appointments != null) countS = mailAppointmentListData.Appointments.Count;
            return countC + countS;
        }
    }
}
