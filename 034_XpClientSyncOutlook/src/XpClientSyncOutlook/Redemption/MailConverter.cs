/*
 * Builds a CalendarSourceAppointment from a Redemption mail item in a calendar folder. Convert
 * wraps ConvertImpl, logs any exception and returns null. ConvertImpl first makes sure the
 * folder's named-property IDs are loaded, then reads the message's properties into the _props
 * field, which the inherited value getters use for the rest of the call. It then adds conference
 * data, organizer, attendees and, for recurring items, time zone, pattern and deleted-instance
 * exceptions, the last two through MailCalendarRecLoader and MailRecurrenceExceptionLoader.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;
using System.Collections.Generic;
using Redemption64CALBEREL;
using UMSMAPICalWrapper;
using CALBEREL;

namespace XpClientSyncOutlook.Redemption
{
    /// <summary>
    /// Converts MAPI messages to CalendarSourceAppointment.
    /// </summary>
    internal class MailConverter : MailAppointmentConverter
    {
        /// <summary>
        /// Property bag of the message being converted; it is replaced on every ConvertImpl call
        /// and set to null on each early exit, so no values from an earlier message remain.
        /// </summary>
        protected Dictionary<int, object> _props;

        public CalendarSourceAppointment Convert(RDOFolder2 calendarFolder, object a_objMail)
        {
            try
            {
                return ConvertImpl(calendarFolder, a_objMail);
            }
            catch (Exception ex)
            {
                MailNameIDLoader.Logger.WARNING(ex);
            }

            return null;
        }

        protected CalendarSourceAppointment ConvertImpl(RDOFolder2 calendarFolder, object a_objMail)
        {
            // Only IRDOMail items can be converted; any other object yields null.
            IRDOMail message = a_objMail as IRDOMail;  
            if (message == null)
            {
                _props = null;
                return null;
            }

            // Named-property IDs must be known before LoadProps runs; if they can't be resolved
            // for this folder, the message is skipped.
            if (!GetNameIdsIfNecessary(calendarFolder))
            {
                _props = null;
                return null;
            }

            _props = LoadProps(message);

            // Check for XP CONFERENCE
            Guid confGuid, confOwnerGuid;
            string origEntryId;
            int confFlags;
            string additionalInfo;
            // The out values are read whether or not the message is a conference, and they fill
            // the conference fields below.
            RecurrencePatternConverter.IsXPhoneConference(message, 
            out confGuid, out confOwnerGuid, out origEntryId, out confFlags, out additionalInfo);

            // Sensitivity values of 2 or higher mark the appointment as private.
            CalendarSourceAppointment appt = new CalendarSourceAppointment
            {
                EntryId= message.EntryID,
                LastModificationTime= message.LastModificationTime,
                Subject= message.Subject,
                Location= LocationValue(_props),
                TimeZoneId= null,
                StartTime= StartTimeValue(_props),
                EndTime= EndTimeValue(_props),
                AllDayEvent= AppointmentSubTypeValue(_props),
                Duration= DurationValue(_props),
                Category= message.Categories ?? string.Empty,
                Private = message.Sensitivity >= 2,
                BusyState= BusyStatusValue(_props),
                ResponseState= ResponseStatusValue(_props),
                AppointmentStateFlags = AppointmentStateFlagsValue(_props),
                // Conference fields
                ConferenceGuid = new ATGuid(confGuid),
                ConferenceFlags = confFlags,
                ConferenceOwnerGuid = new ATGuid(confOwnerGuid),
                ConferenceOriginalEntryId = origEntryId
            };

            // Organizer
            RDOAddressEntry sender = message.SentOnBehalfOf ?? message.Sender;
            // The resolved address entry is a COM object and is released once its name and SMTP
            // address are copied; the fallback branch reads the organizer from the property bag
            // and the sender address instead.
            if (sender != null)
            {
                appt.OrganizerName = sender.Name;
                appt.OrganizerEmail = sender.SMTPAddress;
                SyncExtensions.ReleaseComObjectSafe(sender);
            }
            else
            {
                appt.OrganizerName = MailNameIDLoader.OrganizerNameValue(_props);
                appt.OrganizerEmail = message.SenderEmailAddress;
            }

            // Attendees
            string reqAtt = MailNameIDLoader.RequiredAttendeesValue(_props);
            string optAtt = MailNameIDLoader.OptionalAttendeesValue(_props);
            // Recipients are loaded only when there are optional attendees, or required attendees
            // other than the organizer name alone. Example: required "Organizer" equal to the
            // organizer name with no optional attendees leaves MessageRecipients unset.
            if ((!string.IsNullOrEmpty(reqAtt) && reqAtt != MailNameIDLoader.OrganizerNameValue(_props)) 
            || !string.IsNullOrEmpty(optAtt))
            {
                appt.MessageRecipients = SyncExtensions.GetMembersList(message, null);
            }

            // If entry id == original entry id, set flag
            if(string.Equals(origEntryId, message.EntryID))
            {
                // This overrides the flags from the conference check whenever the message is the
                // original entry itself.
                appt.ConferenceFlags = 2;
            }

            // Recurrence
            if (IsRecurringValue(_props))
            {
                // Time zone
                byte[] tzBytes = GetRecurrenceTimeZoneValue(_props);
                // The time zone ID is set only when the blob is present and parses; otherwise it
                // stays null as set above.
                if (tzBytes != null)
                {
                    CalTimeZoneDefinition mapiTzDef = MAPITZParser.Parse(tzBytes);
                    if (mapiTzDef != null)
                    {
                        appt.TimeZoneId = mapiTzDef.KeyName;
                    }
                }

                // Recurrence pattern
                byte[] recPatternBytes = GetRecurrencePatternValue(_props);
                if (recPatternBytes != null)
                {
                    // Each step can return null: no parsed pattern means no pattern and no
                    // exceptions, and a null blob is stored as is while exceptions are still read.
                    var mapiRecPattern = MailCalendarRecLoader.Parse(recPatternBytes);
                    if (mapiRecPattern != null)
                    {
                        RecurrencePatternBlob_t? blob = MailCalendarRecLoader.CreateRecurrencePattern(mapiRecPattern);
                        appt.RecurrencePattern = blob;

                        var exceptions = MailRecurrenceExceptionLoader.CreateExceptionalInstanceDates(mapiRecPattern);
                        if (exceptions != null)
                        {
                            // Only deleted instances are turned into exceptions here.
                            appt.RecurrenceExceptions = CalendarExceptionalInstanceDate.GetDeletedInstanceExceptions(exceptions, null, null);
                        }
                    }
                }
                
            }
            else
            {
                // Non-recurring times are re-read and marked UTC without changing their ticks;
                // recurring items keep the Kind from the initializer.
                appt.StartTime= DateTime.SpecifyKind(StartTimeValue(_props), DateTimeKind.Utc);
		        appt.EndTime=DateTime.SpecifyKind(EndTimeValue(_props), DateTimeKind.Utc);
            }

            return appt;
        }

        /// <summary>
        /// Adds no members; it makes RecurrencePatternConverter's behaviour available as a nested
        /// type of MailConverter.
        /// </summary>
        public class PatternConverter : RecurrencePatternConverter
        {
            // Inherits all functionality from RecurrencePatternConverter
        }
    }
}
