/*
 * Turns Redemption appointment and mail items into CalendarSourceAppointment records for calendar
 * sync. ConvertAppointment builds a full record from a live appointment: organizer, recipients,
 * conference data and, for a series, the recurrence blob and exceptions. The AddMissingMailData
 * overloads instead start from an already prepared MailAppointmentData and only fill in recipients
 * and recurrence data. The appointment overload also drops a series that has no occurrence inside
 * the window from GetSyncDateTimes. The COM objects fetched for the organizer and recurrence
 * pattern are released before returning.
 */
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Redemption64CALBEREL;
using System;
using UMSMAPICalWrapper;


namespace XpClientSyncOutlook.Redemption
{

    public class RedemptionConversion : RecurrencePatternConverter
    {

        public static CalendarSourceAppointment ConvertAppointment(IRDOAppointmentItem a_olAppointment)
        {
            Guid conferenceGuid, conferenceOwnerGuid;
            string? conferenceOriginalEntryId;
            int conferenceFlags;
            string? requestConferenceUrl;
            // The out values feed the Conference* properties below, and conferenceOriginalEntryId
            // is also compared with EntryID further down.
            IsXPhoneConference(a_olAppointment, out conferenceGuid, out conferenceOwnerGuid, out conferenceOriginalEntryId, out conferenceFlags, out requestConferenceUrl);

            var calendarAppointment = new CalendarSourceAppointment()
            {
                EntryId = a_olAppointment.EntryID,
                LastModificationTime = a_olAppointment.LastModificationTime,
                Subject = a_olAppointment.Subject,
                Location = a_olAppointment.Location,
                TimeZoneId = a_olAppointment.GetStartTimeZoneId(),
                StartTime = a_olAppointment.StartInStartTimeZone, // Specified as Kind == Local!
                EndTime = a_olAppointment.EndInEndTimeZone,
                AllDayEvent = a_olAppointment.AllDayEvent,
                Duration = a_olAppointment.Duration,
                Category = a_olAppointment.Categories ?? string.Empty,
                Private = a_olAppointment.Sensitivity >= (int)rdoSensitivity.olPrivate,
                BusyState = (int)a_olAppointment.BusyStatus,
                ResponseState = (int)a_olAppointment.ResponseStatus,
                ConferenceGuid = new(conferenceGuid),
                ConferenceFlags = conferenceFlags,
                ConferenceOwnerGuid = new(conferenceOwnerGuid),
                ConferenceOriginalEntryId = conferenceOriginalEntryId,
            };

            // SentOnBehalfOf takes priority over Sender. The entry is released once its name and
            // SMTP address are copied, and without any entry the plain Organizer text and sender
            // address are used.
            RDOAddressEntry? organizerAddressEntry = a_olAppointment.SentOnBehalfOf ?? a_olAppointment.Sender;
            if (organizerAddressEntry != null)
            {
                calendarAppointment.OrganizerName = organizerAddressEntry.Name;
                calendarAppointment.OrganizerEmail = organizerAddressEntry.SMTPAddress;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(organizerAddressEntry);
            }
            else
            {
                // Error case ------------------------------------------------- 
                calendarAppointment.OrganizerName = a_olAppointment.Organizer;
                calendarAppointment.OrganizerEmail = a_olAppointment.SenderEmailAddress;
            }

            // && binds tighter than ||, so recipients load when the required list is non-empty and
            // is not just the organizer's name, or when any optional attendee exists; e.g.
            // RequiredAttendees equal to Organizer with no optional attendees leaves
            // MessageRecipients unset.
            if (!string.IsNullOrEmpty(a_olAppointment.RequiredAttendees) && a_olAppointment.RequiredAttendees != a_olAppointment.Organizer ||
                !string.IsNullOrEmpty(a_olAppointment.OptionalAttendees))
            {
                calendarAppointment.MessageRecipients = a_olAppointment.GetMembersList();
            }

            // When this item is itself the conference's original entry, the flags from
            // IsXPhoneConference are overridden with 2.
            if (string.Equals(conferenceOriginalEntryId, a_olAppointment.EntryID))
            {
                calendarAppointment.ConferenceFlags = 2;
            }

            if (a_olAppointment.IsRecurring)
            {
                RDORecurrencePattern olRecurrencePattern = a_olAppointment.GetRecurrencePattern();

                calendarAppointment.RecurrencePattern = GetRecurrencePatternBlob(olRecurrencePattern);
                // calendarAppointment is passed in with every other field already set. The pattern
                // object is released only after both the blob and the exceptions have been read
                // from it.
                calendarAppointment.RecurrenceExceptions = GetRecurrenceExceptions(olRecurrencePattern, calendarAppointment);

                System.Runtime.InteropServices.Marshal.ReleaseComObject(olRecurrencePattern);
            }

            return calendarAppointment;
        }



        /// <summary>
        /// Oultook appointment does not have recipients loaded. Add them from mailAppointmentData for the final new appointment.
        /// </summary>
        public static CalendarSourceAppointment? AddMissingMailData(int a_syncDays, MailAppointmentData appData, IRDOAppointmentItem a_olAppointment)
        {
            // Null data or a null prepared appointment yields null; a missing Outlook item returns
            // the prepared appointment as it is, without recipient or recurrence updates.
            if (appData == null) return null;
            var appointment = appData.Appointment;
            if (appointment == null) return null;
            if (a_olAppointment == null) return appointment; // this must not happen but ensure to not cause an exception

            var appIsRecurring = appData.IsRecurring;
            var isMailLoadRequired = appData.IsMailLoadRequired();
            var recurrencePattern = appData.BlobRecurrencePattern;

            // Recipients are read from the live item only when MailAppointmentData reports that
            // its mail data still needs loading.
            if (isMailLoadRequired)
                appointment.MessageRecipients = a_olAppointment.GetMembersList();

            if (appIsRecurring)
            {
                // Sync only needed at the future appointments
                var (syncStart, syncEnd) = GetSyncDateTimes(a_syncDays);

                // Decide if we need to sync. Check recurrence pattern and only sync if occurrences are found within the delta time
                var (occurrenceStartUTC, occurrenceEndUTC) = CalculateClipUtc(a_olAppointment);

                // Check recurring appointments as complex appointment. Note that calculations with ToLocalTime could lead to errors regarding pattern dates relative to local start / end time
                var isSyncRequired = ((occurrenceStartUTC <= syncEnd) && (occurrenceEndUTC >= syncStart));
                // A series is dropped (null) when its UTC clip range misses the window; e.g. with
                // 30 sync days starting now, a series whose clip range ends before now fails
                // occurrenceEndUTC >= syncStart. Non-recurring appointments are returned without
                // this check.
                if (!isSyncRequired) return null;

                var recurrencePatternExt = a_olAppointment.GetRecurrencePattern();
                // The blob comes from the prepared data, while exceptions are read from the live
                // pattern, which is released afterwards.
                appointment.RecurrencePattern = recurrencePattern;
                appointment.RecurrenceExceptions = GetRecurrenceExceptions(recurrencePatternExt, appointment);
                SyncExtensions.ReleaseComObjectSafe(recurrencePatternExt);
                return appointment;
            } 

            return appointment;
        }



        /// <summary>
        /// Oultook appointment does not have recipients loaded. Add them from mailAppointmentData for the final new appointment.
        /// </summary>
        public static CalendarSourceAppointment? AddMissingMailData(MailAppointmentData appData, RDOMail a_olMail)
        {
            // Same guards as the appointment overload: null data or appointment gives null, and a
            // null mail item returns the prepared appointment untouched.
            if (appData == null) return null;
            var appointment = appData.Appointment;
            if (appointment == null) return null;
            if (a_olMail == null) return appointment; // this must not happen but ensure to not cause an exception

            var appIsRecurring = appData.IsRecurring;
            var isMailLoadRequired = appData.IsMailLoadRequired();
            var recurrencePattern = appData.BlobRecurrencePattern;
            var calRecurrencePattern = appData.CalRecurrencePattern;

            if (isMailLoadRequired)
                appointment.MessageRecipients = a_olMail.GetMembersList();

            if (appIsRecurring)
            {
                appointment.RecurrencePattern = recurrencePattern;

                var exceptionalInstanceDateByDate = MailRecurrenceExceptionLoader.CreateExceptionalInstanceDates(calRecurrencePattern);
                // Only deleted instances from the calendar pattern become exceptions; when the
                // loader returns null, any existing RecurrenceExceptions stay as they were.
                if (exceptionalInstanceDateByDate != null)                
                    appointment.RecurrenceExceptions = CalendarExceptionalInstanceDate.GetDeletedInstanceExceptions(exceptionalInstanceDateByDate, null, null);

                return appointment;
            }
                                                                                    
            return appointment;
        }



        /// <summary>synchronization date/time range</summary>
        protected static (DateTime, DateTime) GetSyncDateTimes(int a_syncDays)
        {
            var start = DateTime.UtcNow;
            var end = ExchangeConversion.ExchangeMaxDate;

            // The window starts at the current UTC time and ends a_syncDays later; e.g. 14 gives
            // now to now plus 14 days, while a negative value or int.MaxValue leaves the end at
            // ExchangeMaxDate, 4501-01-01.
            if (a_syncDays != int.MaxValue && a_syncDays >= 0) end = start + TimeSpan.FromDays(a_syncDays);
            return (start, end);
        }
    }
}
