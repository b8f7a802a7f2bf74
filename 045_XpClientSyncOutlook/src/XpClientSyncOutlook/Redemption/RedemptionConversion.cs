/*
 * Maps Redemption appointment and mail items into CalendarSourceAppointment records.
 * ConvertAppointment reads every field straight from an appointment item, including organizer,
 * attendees, conference markers and recurrence data. The two AddMissingMailData overloads instead
 * complete an appointment already held in a MailAppointmentData. They fill recipients when
 * IsMailLoadRequired says so, and recurrence data when the item is recurring. GetSyncDateTimes
 * supplies the UTC window that the appointment overload uses to drop recurring series lying
 * outside it.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using RedemptionCALBEREL;
using System;
using System.Runtime.InteropServices;

namespace XpClientSyncOutlook.Redemption
{
    public class RedemptionConversion : RecurrencePatternConverter
    {
        public static CalendarSourceAppointment ConvertAppointment(IRDOAppointmentItem a_olAppointment)
        {
            // Conference ids are read first so they can be copied into the new record and compared
            // with EntryID further down.
            IsXPhoneConference(a_olAppointment, out Guid conferenceGuid, out Guid conferenceOwnerGuid, out string conferenceOriginalEntryId, out int conferenceFlags, out string bodyTag);

            // A null Categories becomes an empty string; Private is true for sensitivity values of
            // 2 and above; busy and response states are stored as their integer values.
            var appointment = new CalendarSourceAppointment
            {
                EntryId = a_olAppointment.EntryID,
                LastModificationTime = a_olAppointment.LastModificationTime,
                Subject = a_olAppointment.Subject,
                Location = a_olAppointment.Location,
                TimeZoneId = a_olAppointment.GetStartTimeZoneId(),
                StartTime = a_olAppointment.StartInStartTimeZone,
                EndTime = a_olAppointment.EndInEndTimeZone,
                AllDayEvent = a_olAppointment.AllDayEvent,
                Duration = a_olAppointment.Duration,
                Category = a_olAppointment.Categories ?? string.Empty,
                Private = (a_olAppointment.Sensitivity >= 2),
                BusyState = (int)a_olAppointment.BusyStatus,
                ResponseState = (int)a_olAppointment.ResponseStatus,
                ConferenceGuid = new ATGuid(conferenceGuid),
                ConferenceFlags = conferenceFlags,
                ConferenceOwnerGuid = new ATGuid(conferenceOwnerGuid),
                ConferenceOriginalEntryId = conferenceOriginalEntryId
            };
            // SentOnBehalfOf is preferred and Sender is the fallback; only when both are null do
            // the plain Organizer and SenderEmailAddress strings fill the organizer fields.
            var sentOnBehalfOf = a_olAppointment.SentOnBehalfOf ?? a_olAppointment.Sender;
            if (sentOnBehalfOf != null)
            {
                appointment.OrganizerName = sentOnBehalfOf.Name;
                appointment.OrganizerEmail = sentOnBehalfOf.SMTPAddress;
                Marshal.ReleaseComObject(sentOnBehalfOf);
            }
            else
            {
                appointment.OrganizerName = a_olAppointment.Organizer;
                appointment.OrganizerEmail = a_olAppointment.SenderEmailAddress;
            }

            // Recipients are loaded when there are optional attendees, or required attendees other
            // than the organizer alone; a meeting whose required-attendee text equals Organizer
            // and that has no optional attendees leaves MessageRecipients unset.
            if ((!string.IsNullOrEmpty(a_olAppointment.RequiredAttendees) && a_olAppointment.RequiredAttendees != a_olAppointment.Organizer)
                || !string.IsNullOrEmpty(a_olAppointment.OptionalAttendees))
            {
                appointment.MessageRecipients = a_olAppointment.GetMembersList(null);
            }

            // When this item is itself the original conference entry, ConferenceFlags is forced to
            // 2, replacing the value from IsXPhoneConference.
            if (string.Equals(conferenceOriginalEntryId, a_olAppointment.EntryID))
            {
                appointment.ConferenceFlags = 2;
            }

            // The pattern blob and the exceptions come from one pattern object, which is released
            // afterwards; GetRecurrenceExceptions receives the partly built appointment.
            if (a_olAppointment.IsRecurring)
            {
                RDORecurrencePattern a_rdoRecurrencePattern = a_olAppointment.GetRecurrencePattern();
                appointment.RecurrencePattern = GetRecurrencePatternBlob(a_rdoRecurrencePattern);
                appointment.RecurrenceExceptions = GetRecurrenceExceptions(a_rdoRecurrencePattern, appointment);
                Marshal.ReleaseComObject(a_rdoRecurrencePattern);
            }

            return appointment;
        }

        /// <summary>
        /// Returns null when the data or its appointment is missing, and returns the appointment
        /// untouched when no item is given. A recurring series whose clipped range misses the sync
        /// window also yields null.
        /// </summary>
        public static CalendarSourceAppointment AddMissingMailData(int a_syncDays, MailAppointmentData appData, IRDOAppointmentItem a_olAppointment)
        {
            if (appData == null)
                return null;
            var appointment = appData.Appointment;
            if (appointment == null)
                return null;
            if (a_olAppointment == null)
                return appointment;

            var isRecurring = appData.IsRecurring;
            var oldRecurring = appData.IsMailLoadRequired();
            var recurrencePattern = appData.BlobRecurrencePattern;

            if (oldRecurring)
            {
                appointment.MessageRecipients = a_olAppointment.GetMembersList(null);
            }

            if (isRecurring)
            {
                var (utcStartSyncDate, utcEndSyncDate) = GetSyncDateTimes(a_syncDays);
                var (itemClipStart, itemClipEnd) = CalculateClipUtc(a_olAppointment, null, null);
                // This is an overlap test. With seven sync days, a series clipped to end three
                // days ago fails itemClipEnd >= utcStartSyncDate and is dropped.
                if (itemClipStart <= utcEndSyncDate && itemClipEnd >= utcStartSyncDate)
                {
                    var rdoRecurrencePattern = a_olAppointment.GetRecurrencePattern();
                    // The pattern comes from the stored blob rather than from the item; only the
                    // exceptions are read from the item's pattern object.
                    appointment.RecurrencePattern = recurrencePattern;
                    appointment.RecurrenceExceptions = GetRecurrenceExceptions(rdoRecurrencePattern, appointment);
                    rdoRecurrencePattern.ReleaseComObjectSafe();
                    return appointment;
                }
                else
                {
                    return null;
                }
            }

            return appointment;
        }

        /// <summary>
        /// Unlike the appointment overload, this one applies no sync-window check. Exceptions are
        /// built only from the deleted instance dates derived from CalRecurrencePattern; when none
        /// are derived, RecurrenceExceptions is left as it was.
        /// </summary>
        public static CalendarSourceAppointment AddMissingMailData(MailAppointmentData appData, RDOMail a_olMail)
        {
            if (appData == null)
                return null;
            var appointment = appData.Appointment;
            if (appointment == null)
                return null;
            if (a_olMail == null)
                return appointment;

            var isRecurring = appData.IsRecurring;
            var oldRecurring = appData.IsMailLoadRequired();
            var recurrencePattern = appData.BlobRecurrencePattern;
            var calRecurrencePattern = appData.CalRecurrencePattern;

            if (oldRecurring)
            {
                appointment.MessageRecipients = a_olMail.GetMembersList(null);
            }

            if (isRecurring)
            {
                appointment.RecurrencePattern = recurrencePattern;
                var deletedExceptionalInstanceDates = MailRecurrenceExceptionLoader.CreateExceptionalInstanceDates(calRecurrencePattern);
                if (deletedExceptionalInstanceDates != null)
                {
                    appointment.RecurrenceExceptions = CalendarExceptionalInstanceDate.GetDeletedInstanceExceptions(deletedExceptionalInstanceDates, null, null);
                }
                return appointment;
            }

            return appointment;
        }

        /// <summary>
        /// The window starts at UtcNow. It ends a_syncDays later for values from 0 to int.MaxValue
        /// minus 1, so 30 gives now plus 30 days. A negative value or int.MaxValue leaves the end
        /// at ExchangeMaxDate.
        /// </summary>
        protected static (DateTime utcStartSyncDate, DateTime utcEndSyncDate) GetSyncDateTimes(int a_syncDays)
        {
            var utcStartSyncDate = DateTime.UtcNow;
            var utcEndSyncDate = ExchangeConversion.ExchangeMaxDate;
            if (a_syncDays != int.MaxValue && a_syncDays >= 0)
            {
                utcEndSyncDate = utcStartSyncDate + TimeSpan.FromDays(a_syncDays);
            }
            return (utcStartSyncDate, utcEndSyncDate);
        }
    }
}
