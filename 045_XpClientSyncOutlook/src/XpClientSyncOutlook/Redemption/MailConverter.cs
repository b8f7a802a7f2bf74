/*
 * Turns a mail item reached through Redemption into a CalendarSourceAppointment for calendar sync.
 * Convert is the public entry point: it calls ConvertImpl and turns any exception into a logged
 * warning and a null result. ConvertImpl first makes sure the named property ids for the folder
 * are resolved, then loads the item's properties into the shared _props field. The value helpers
 * it calls then read from that field. After that it fills in conference data, the organizer,
 * recipients and, for recurring items, the time zone, pattern and deleted instances.
 */
using System;
using System.Collections.Generic;
using CALBEREL;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using RedemptionCALBEREL;
using UMSMAPICalWrapper;

namespace XpClientSyncOutlook.Redemption
{
    class MailConverter : MailAppointmentConverter
    {
        /// <summary>
        /// Null means either that the object was not a mail item or that conversion threw, so
        /// callers cannot tell these cases apart.
        /// </summary>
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
            // The "as" cast makes a non-mail object give null instead of throwing.
            IRDOMail _objMail = a_objMail as IRDOMail;

            if (_objMail == null)
            {
                // Clearing _props here stops properties from an earlier call staying in the field
                // after an early return.
                _props = null;
                return null;
            }

            // Without resolved name ids the item's named properties cannot be read, so conversion
            // stops.
            if (!GetNameIdsIfNecessary(calendarFolder))
            {
                _props = null;
                return null;
            }

            _props = LoadProps(_objMail);

            System.Guid _gConfGuid;
            System.Guid _gOwnerGuid;
            string _strOriginalEntryId;
            int _nConfFlags;
            string _strOwnerCriticalChangeValue;

            // The out values fill the conference fields below, and the original entry id is
            // compared again further down.
            RecurrencePatternConverter.IsXPhoneConference(_objMail, out _gConfGuid, out _gOwnerGuid, out _strOriginalEntryId, out _nConfFlags, out _strOwnerCriticalChangeValue);
            // TimeZoneId starts as null and is set only for a recurring item whose time-zone blob
            // parses. A sensitivity of 2 or more is treated as private.
            CalendarSourceAppointment _Appointment = new CalendarSourceAppointment()
            {
                EntryId = _objMail.EntryID,
                LastModificationTime = _objMail.LastModificationTime,
                Subject = _objMail.Subject,
                Location = LocationValue(_props),
                TimeZoneId = null,
                StartTime = StartTimeValue(_props),
                EndTime = EndTimeValue(_props),
                AllDayEvent = AppointmentSubTypeValue(_props),
                Duration = DurationValue(_props),
                Category = _objMail.Categories ?? String.Empty,
                Private = _objMail.Sensitivity >= 2,
                BusyState = BusyStatusValue(_props),
                ResponseState = ResponseStatusValue(_props),
                AppointmentStateFlags = AppointmentStateFlagsValue(_props),

                ConferenceGuid = new CALBEREL.Atlas.ATGuid(_gConfGuid),
                ConferenceFlags = _nConfFlags,
                ConferenceOwnerGuid = new CALBEREL.Atlas.ATGuid(_gOwnerGuid),
                ConferenceOriginalEntryId = _strOriginalEntryId,
            };
            // A delegate sender (SentOnBehalfOf) takes priority over Sender. The entry is released
            // once its name and SMTP address have been copied.
            RDOAddressEntry _objOrganizer = _objMail.SentOnBehalfOf ?? _objMail.Sender;

            if (_objOrganizer != null)
            {
                _Appointment.OrganizerName = _objOrganizer.Name;
                _Appointment.OrganizerEmail = _objOrganizer.SMTPAddress;
                _objOrganizer.ReleaseComObjectSafe();
            }
            else
            {
                // With no address entry, the organizer name comes from the loaded properties and
                // the email from the raw sender address.
                _Appointment.OrganizerName = MailNameIDLoader.OrganizerNameValue(_props);
                _Appointment.OrganizerEmail = _objMail.SenderEmailAddress;
            }
            string strRequiredAttendeeValue = MailNameIDLoader.RequiredAttendeesValue(_props);
            string strOptonalAttendeeValue = MailNameIDLoader.OptionalAttendeesValue(_props);

            // The member list is fetched only for real attendees. For example, if the required
            // attendees equal the organizer name and there are no optional attendees,
            // MessageRecipients stays unset.
            if ((!String.IsNullOrEmpty(strRequiredAttendeeValue) && (strRequiredAttendeeValue != MailNameIDLoader.OrganizerNameValue(_props))) ||  !String.IsNullOrEmpty(strOptonalAttendeeValue))
            {
                _Appointment.MessageRecipients = _objMail.GetMembersList();
            }
            // An item whose stored original entry id is its own entry id gets flags 2, which
            // overwrites the value read above.
            if (String.Equals(_strOriginalEntryId, _objMail.EntryID))
            {
                _Appointment.ConferenceFlags = 2;

            }
            if (IsRecurringValue(_props))
            {
                byte[] arrTimeZoneData = GetRecurrenceTimeZoneValue(_props);

                if (arrTimeZoneData != null)
                {
                    CalTimeZoneDefinition _objTimeZone = MAPITZParser.Parse(arrTimeZoneData);

                    if (_objTimeZone != null)
                    {
                        _Appointment.TimeZoneId = _objTimeZone.KeyName;
                    }
                }
                byte[] arrRecurrencePatternData = GetRecurrencePatternValue(_props);

                if (arrRecurrencePatternData != null)
                {
                    CalAppointmentRecurrencePattern _objRecurrencePattern = MailCalendarRecLoader.Parse(arrRecurrencePatternData);

                    if (_objRecurrencePattern != null)
                    {
                        _Appointment.RecurrencePattern = MailCalendarRecLoader.CreateRecurrencePattern(_objRecurrencePattern);

                        Dictionary<System.DateTime, CalendarExceptionalInstanceDate> _ExceptionalInstanceDates = MailRecurrenceExceptionLoader.CreateExceptionalInstanceDates(_objRecurrencePattern);

                        if (_ExceptionalInstanceDates != null)
                        {
                            // Only deleted-instance exceptions are kept from the exceptional
                            // dates.
                            _Appointment.RecurrenceExceptions = CalendarExceptionalInstanceDate.GetDeletedInstanceExceptions(_ExceptionalInstanceDates);
                        }
                    }
                }
            }
            else
            {
                // SpecifyKind only labels the stored value as UTC and does not shift it. Recurring
                // items keep the kind returned by the helpers.
                _Appointment.StartTime = DateTime.SpecifyKind(StartTimeValue(_props), DateTimeKind.Utc);
                _Appointment.EndTime = DateTime.SpecifyKind(EndTimeValue(_props), DateTimeKind.Utc);
            }

            return _Appointment;
        }
        /// <summary>
        /// Holds the properties of the item being converted and is overwritten on every call, so
        /// one instance should not convert two items at once.
        /// </summary>
        protected Dictionary<int, object> _props;
        public class PatternConverter : RecurrencePatternConverter
        {

        }
    }
}
