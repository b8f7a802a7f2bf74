/*
 * Builds ConferenceMeetingData objects for the conference add-in from three sources: an Outlook
 * appointment, a create-meeting service reply, and planned-meeting plus options-dialog replies.
 * The appointment-based builders read Start, End, Subject, IsRecurring and EntryID, turn the times
 * into Unix milliseconds, and gather attendee addresses through GetRecipients. GetRecipients walks
 * the appointment's recipients, expands distribution lists through GetDistList, drops resources
 * without a phone number and the current user's own address, and removes duplicates. COM objects
 * read along the way are released in finally blocks through ATMarshalHelper, so callers get
 * strings and values back. GetDistList is the exception: it hands a member collection to
 * GetRecipients, which releases it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AddinExpress.OL;
using System.Windows;
using AddinExpress.MSO;
using AddinOutlookApp;
using Microsoft.Office;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using Unity;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using static CALBEREL.ClientSDK.Model.MeetingPlanningService;
using static CALBEREL.ClientSDK.Model.MeetingServiceShared;

namespace AddInOutlookApp.Conference
{
    internal static class ConferenceMeetingDataHelper
    {
        /// <summary>
        /// Prefix for the log lines written by the catch blocks below; nameof keeps it equal to the
        /// class name.
        /// </summary>
        private const string LogPrefix = nameof(ConferenceMeetingDataHelper);

        /// <summary>
        /// Reads a ConferenceMeetingData from an appointment's custom properties, fields and
        /// recipients. A null appointment throws ArgumentNullException. Any later failure is only
        /// logged and the partly filled object is still returned. For example, if reading Start
        /// throws, the result has the GUIDs, EntryId and IsException but no FormSettings or
        /// EmailAddresses.
        /// </summary>
        public static ConferenceMeetingData ExtractFromAppointmentItem(AppointmentItem a_appointmentItem)
        {
            var conferenceMeetingData = new ConferenceMeetingData();

            if (a_appointmentItem == null)
            {
                throw new ArgumentNullException(nameof(a_appointmentItem));
            }

            try
            {
                // The meeting and owner GUIDs are not fields of the appointment; they are read as
                // custom user properties through ConferenceHelper.
                conferenceMeetingData.MeetingGuid = ConferenceHelper.GetUserPropertyValue(a_appointmentItem, "x-c4bconferenceguid");
                conferenceMeetingData.OwnerGuid = ConferenceHelper.GetUserPropertyValue(a_appointmentItem, "x-c4bconferenceownerguid");
                conferenceMeetingData.EntryId = a_appointmentItem.EntryID;
                // IsException and OriginalStartTime both come from ConferenceHelper.
                // OriginalStartTime here is the exception's original date, while the other
                // builders copy Start into it.
                conferenceMeetingData.IsException = ConferenceHelper.HasExceptionOriginalDate(a_appointmentItem);

                var originalDateAsLong = ConferenceHelper.GetOriginalDateAsLongFromException(a_appointmentItem);

                var start = a_appointmentItem.Start;
                var end = a_appointmentItem.End;
                // Subject is normalized to an empty string so Title is never null on this path;
                // the other builders pass Subject through unchanged.
                var subject = a_appointmentItem.Subject ?? string.Empty;

                // The DateTime to DateTimeOffset cast applies the local offset unless the value's
                // Kind is Utc, so the millisecond values are absolute instants. A 10:00 start on a
                // UTC+2 machine becomes the epoch milliseconds of 08:00 UTC.
                conferenceMeetingData.FormSettings = new PlannedMeetingFormSettings
                {
                    IsRecurring = a_appointmentItem.IsRecurring,
                    OriginalStartTime = originalDateAsLong,
                    PlannedStartTime = ((DateTimeOffset)start).ToUnixTimeMilliseconds(),
                    PlannedEndTime = ((DateTimeOffset)end).ToUnixTimeMilliseconds(),
                    Title = subject
                };

                var emailAddresses = new List<string>();

                // GetRecipients already resolves, filters and de-duplicates the addresses; this
                // loop only turns its untyped entries back into strings.
                foreach (var recipient in GetRecipients(a_appointmentItem))
                {
                    emailAddresses.Add(recipient.ToString());
                }

                conferenceMeetingData.EmailAddresses = emailAddresses;
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, so after the null check this method does not
                // throw.
                AddinModule.CurrentInstance.DI.GetLogger().ERROR(string.Format("{0}.ExtractFromAppointmentItem {1}", LogPrefix, ex));
            }

            return conferenceMeetingData;
        }

        /// <summary>
        /// Builds data for a newly created conference. Meeting GUID, id, URL, dial-in numbers,
        /// language and lead time come from the create reply; title, recurrence and EntryID come
        /// from the appointment. The appointment's own Start and End are not read: times come from
        /// the calendar view selection, or from a default window. Attendees are only the keys of
        /// a_predefinedRecipients; the bool values are ignored, and a null dictionary gives an
        /// empty list. IsException is left at its default.
        /// </summary>
        public static ConferenceMeetingData CreateNew(AppointmentItem a_appointmentItem, CreatePlannedMeetingReply a_createPlannedMeetingReply, string a_ownerGuid, Dictionary<string, bool> a_predefinedRecipients)
        {
            var selectedTime = GetCalendarViewSelectedTime();

            // This is the default window used when no calendar selection is usable: six to seven
            // hours from now, converted to UTC. At 09:00 local time it plans 15:00 to 16:00 local,
            // stored as UTC.
            var plannedStartTime = DateTime.Now.AddHours(6).ToUniversalTime();
            var plannedEndTime = DateTime.Now.AddHours(7).ToUniversalTime();

            var predefinedAttendees = new List<string>();

            // A non-null tuple from GetCalendarViewSelectedTime already holds UTC times and
            // replaces both defaults together, never only one of them.
            if (selectedTime != null)
            {
                plannedStartTime = selectedTime.Item1;
                plannedEndTime = selectedTime.Item2;
            }

            if (a_predefinedRecipients != null)
            {
                foreach (var recipient in a_predefinedRecipients)
                {
                    predefinedAttendees.Add(recipient.Key);
                }
            }

            // OriginalStartTime repeats PlannedStartTime, so both hold the same milliseconds for a
            // new meeting.
            var conferenceMeetingData = new ConferenceMeetingData
            {
                FormSettings = new PlannedMeetingFormSettings
                {
                    PlannedStartTime = ((DateTimeOffset)plannedStartTime).ToUnixTimeMilliseconds(),
                    PlannedEndTime = ((DateTimeOffset)plannedEndTime).ToUnixTimeMilliseconds(),
                    IsRecurring = a_appointmentItem.IsRecurring,
                    OriginalStartTime = ((DateTimeOffset)plannedStartTime).ToUnixTimeMilliseconds(),
                    Title = a_appointmentItem.Subject
                },
                EntryId = a_appointmentItem.EntryID,
                XphoneSettings = null,
                OwnerGuid = a_ownerGuid,
                Language = a_createPlannedMeetingReply.Language,
                DialInNumbers = a_createPlannedMeetingReply.DialInNumbers,
                MeetingGuid = a_createPlannedMeetingReply.MeetingGuid,
                MeetingId = a_createPlannedMeetingReply.MeetingId,
                MeetingUrl = a_createPlannedMeetingReply.MeetingUrl,
                NumberMinutesBeforeStartTime = a_createPlannedMeetingReply.NumberMinutesBeforeStartTime,
                EmailAddresses = predefinedAttendees
            };

            return conferenceMeetingData;
        }


        /// <summary>
        /// Returns the time range selected in the active Explorer's calendar view, converted to
        /// UTC. It returns null in several cases: there is no explorer, the current view is not a
        /// calendar view, either bound equals correctTime, or reading the view throws. Exceptions
        /// are logged at INFO level only. The view and the explorer are released in finally on
        /// every exit path, including the early returns.
        /// </summary>
        private static Tuple<DateTime, DateTime> GetCalendarViewSelectedTime()
        {
            Explorer explorer = null;
            View view = null;
            try
            {
                // Both selection bounds are compared against this value, and the selection is used
                // only when neither of them equals it.
                var correctTime = new DateTime(4501, 1, 1, 0, 0, 0);

                explorer = AddinModule.CurrentInstance.OutlookApp.ActiveExplorer();
                if (explorer == null)
                {
                    return null;
                }

                // CurrentView comes back as object. The as-cast gives null for anything that is
                // not a View, and the method then falls through to return null.
                view = explorer.CurrentView as View;
                if (view != null)
                {
                    if (view.ViewType == OlViewType.olCalendarView)
                    {
                        var calendarView = view as CalendarView;
                        if (calendarView == null)
                        {
                            return null;
                        }

                        var start = calendarView.SelectedStartTime;
                        var end = calendarView.SelectedEndTime;
                        if (start != correctTime && end != correctTime)
                        {
                            start = start.ToUniversalTime();
                            end = end.ToUniversalTime();
                            var diff = end.Subtract(start);
                            // A selection spanning from 24 hours up to just under 48 hours
                            // (diff.Days == 1) becomes a 30-minute slot. Its start moves forward
                            // one day and, if the UTC hour is above 12, is pulled back to hour 12
                            // with the minutes kept. Example: start 22:00 UTC and end 22:00 UTC
                            // the next day give diff.Days 1. Start becomes 22:00 on the following
                            // day, minus 10 hours is 12:00, and end is 12:30. Shorter or longer
                            // selections are returned unchanged.
                            if (diff.Days == 1)
                            {
                                start = start.AddDays(1);
                                if (start.Hour > 12)
                                {
                                    start = start.AddHours(-(start.Hour - 12));
                                }
                                end = start.AddMinutes(30);
                            }
                            return Tuple.Create(start, end);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().INFO(string.Format("{0}.GetCalendarViewSelectedTime {1}", LogPrefix, ex));
            }
            finally
            {
                // Both references are passed here whether or not they were assigned, including
                // after the early returns above.
                ATMarshalHelper.ReleaseComObjectSafe(view, explorer);
            }
            return null;
        }


        /// <summary>
        /// Merges an existing snapshot with the planned-meeting reply and the options-dialog reply.
        /// FormSettings, EntryId, MeetingGuid, IsException and EmailAddresses are carried over from
        /// a_conferenceMeetingData. Read-only flag, organizer, language, dial-in numbers, meeting
        /// id, URL and lead time come from a_plannedMeetingReply. Xphone settings, audio PINs,
        /// permission templates and resolved members come from a_xphoneSettingsReply.
        /// </summary>
        public static ConferenceMeetingData CreateFromMeeting(GetPlannedMeetingReply a_plannedMeetingReply, GetXphoneOptionsDialogSettingsReply a_xphoneSettingsReply, ConferenceMeetingData a_conferenceMeetingData)
        {
            var moderatorEmailAddresses = new List<string>();

            // Moderators are the resolved members whose Roles include MemberRole.Moderator. With
            // no resolved members, ModeratorEmailAddresses is an empty list rather than null.
            if (a_xphoneSettingsReply.ResolvedXphoneUserMembers != null)
            {
                foreach (var userMember in a_xphoneSettingsReply.ResolvedXphoneUserMembers)
                {
                    if (userMember.Roles.Contains(MemberRole.Moderator))
                    {
                        moderatorEmailAddresses.Add(userMember.EmailAddress);
                    }
                }
            }

            // The three Xphone fields are copied into a new settings object.
            // a_xphoneSettingsReply.XphoneSettings is dereferenced with no check, so it must be
            // non-null.
            var conferenceMeetingData = new ConferenceMeetingData
            {
                FormSettings = a_conferenceMeetingData.FormSettings,
                EntryId = a_conferenceMeetingData.EntryId,
                MeetingGuid = a_conferenceMeetingData.MeetingGuid,
                XphoneSettings = new PlannedMeetingXphoneSettings
                {
                    AllowedMedia = a_xphoneSettingsReply.XphoneSettings.AllowedMedia,
                    Language = a_xphoneSettingsReply.XphoneSettings.Language,
                    PermissionTemplate = a_xphoneSettingsReply.XphoneSettings.PermissionTemplate
                },
                IsException = a_conferenceMeetingData.IsException,
                EmailAddresses = a_conferenceMeetingData.EmailAddresses,
                ModeratorGlobalAudioPin = a_xphoneSettingsReply.ModeratorGlobalAudioPin,
                OrganizerPersonalAudioPin = a_xphoneSettingsReply.OrganizerPersonalAudioPin,
                AvailablePermissionTemplates = a_xphoneSettingsReply.AvailablePermissionTemplates,
                IsReadOnly = a_plannedMeetingReply.IsReadOnly,
                OwnerGuid = a_plannedMeetingReply.OrganizerUserGuid,
                Language = a_plannedMeetingReply.Language,
                DialInNumbers = a_plannedMeetingReply.DialInNumbers,
                MeetingId = a_plannedMeetingReply.MeetingId,
                MeetingUrl = a_plannedMeetingReply.MeetingUrl,
                NumberMinutesBeforeStartTime = a_plannedMeetingReply.NumberMinutesBeforeStartTime,
                ModeratorEmailAddresses = moderatorEmailAddresses,
                MembersResolved = a_xphoneSettingsReply.ResolvedXphoneUserMembers
            };

            return conferenceMeetingData;
        }

        /// <summary>
        /// Create conferenceMeetingData from data from the service response GetPlannedMeetingReply and GetXphoneOptionsDialogSettingsReply
        /// </summary>
        public static ConferenceMeetingData CreateFromMeeting(GetPlannedMeetingReply a_plannedMeetingReply,
                                                              GetXphoneOptionsDialogSettingsReply a_xphoneSettingsReply,
                                                              PlannedMeetingFormSettings a_formSettings,
                                                              string a_entryId,
                                                              string a_meetingGuid,
                                                              bool a_isException)
        {
            // Same mapping as the overload above, except that FormSettings, EntryId, MeetingGuid
            // and IsException arrive as separate arguments. EmailAddresses is not set here, so it
            // keeps whatever default ConferenceMeetingData gives it.
            var moderatorEmailAddresses = new List<string>();

            // Moderator addresses are collected in the order of ResolvedXphoneUserMembers, and
            // duplicates are not removed.
            if (a_xphoneSettingsReply.ResolvedXphoneUserMembers != null)
            {
                foreach (var userMember in a_xphoneSettingsReply.ResolvedXphoneUserMembers)
                {
                    if (userMember.Roles.Contains(MemberRole.Moderator))
                    {
                        moderatorEmailAddresses.Add(userMember.EmailAddress);
                    }
                }
            }

            // As in the other overload, a_xphoneSettingsReply.XphoneSettings is dereferenced
            // without a check and must be non-null.
            var conferenceMeetingData = new ConferenceMeetingData
            {
                FormSettings = a_formSettings,
                EntryId = a_entryId,
                MeetingGuid = a_meetingGuid,
                XphoneSettings = new PlannedMeetingXphoneSettings
                {
                    AllowedMedia = a_xphoneSettingsReply.XphoneSettings.AllowedMedia,
                    Language = a_xphoneSettingsReply.XphoneSettings.Language,
                    PermissionTemplate = a_xphoneSettingsReply.XphoneSettings.PermissionTemplate
                },
                IsException = a_isException,
                ModeratorGlobalAudioPin = a_xphoneSettingsReply.ModeratorGlobalAudioPin,
                OrganizerPersonalAudioPin = a_xphoneSettingsReply.OrganizerPersonalAudioPin,
                AvailablePermissionTemplates = a_xphoneSettingsReply.AvailablePermissionTemplates,
                IsReadOnly = a_plannedMeetingReply.IsReadOnly,
                OwnerGuid = a_plannedMeetingReply.OrganizerUserGuid,
                Language = a_plannedMeetingReply.Language,
                DialInNumbers = a_plannedMeetingReply.DialInNumbers,
                MeetingId = a_plannedMeetingReply.MeetingId,
                MeetingUrl = a_plannedMeetingReply.MeetingUrl,
                NumberMinutesBeforeStartTime = a_plannedMeetingReply.NumberMinutesBeforeStartTime,
                ModeratorEmailAddresses = moderatorEmailAddresses,
                MembersResolved = a_xphoneSettingsReply.ResolvedXphoneUserMembers
            };

            return conferenceMeetingData;
        }


        /// <summary>
        /// Builds data for a conference just created for an appointment that already exists. Unlike
        /// CreateNew, start, end and attendees come from the appointment itself, and IsException is
        /// read through ConferenceHelper. OriginalStartTime is set to Start. Errors reading Start,
        /// End or Subject are not caught here and reach the caller.
        /// </summary>
        public static ConferenceMeetingData CreateFromExistingAppointment(AppointmentItem a_appointmentItem, CreatePlannedMeetingReply a_createPlannedMeetingReply, string a_ownerGuid)
        {
            var start = a_appointmentItem.Start;
            var end = a_appointmentItem.End;

            var emailAddresses = new List<string>();
            // GetRecipients returns a non-null list, which is empty when there are no recipients,
            // so this Count check only skips an empty loop.
            var attendees = GetRecipients(a_appointmentItem);
            if (attendees.Count > 0)
            {
                foreach (var attendee in attendees)
                {
                    emailAddresses.Add(attendee.ToString());
                }
            }

            var conferenceMeetingData = new ConferenceMeetingData
            {
                FormSettings = new PlannedMeetingFormSettings
                {
                    PlannedStartTime = ((DateTimeOffset)start).ToUnixTimeMilliseconds(),
                    PlannedEndTime = ((DateTimeOffset)end).ToUnixTimeMilliseconds(),
                    IsRecurring = a_appointmentItem.IsRecurring,
                    OriginalStartTime = ((DateTimeOffset)start).ToUnixTimeMilliseconds(),
                    Title = a_appointmentItem.Subject
                },
                IsException = ConferenceHelper.HasExceptionOriginalDate(a_appointmentItem),
                EntryId = a_appointmentItem.EntryID,
                XphoneSettings = null,
                OwnerGuid = a_ownerGuid,
                Language = a_createPlannedMeetingReply.Language,
                DialInNumbers = a_createPlannedMeetingReply.DialInNumbers,
                MeetingGuid = a_createPlannedMeetingReply.MeetingGuid,
                MeetingId = a_createPlannedMeetingReply.MeetingId,
                MeetingUrl = a_createPlannedMeetingReply.MeetingUrl,
                NumberMinutesBeforeStartTime = a_createPlannedMeetingReply.NumberMinutesBeforeStartTime,
                EmailAddresses = emailAddresses
            };

            return conferenceMeetingData;
        }

        /// <summary>
        /// Collects the distinct e-mail addresses of an appointment's attendees as an ATArrayList
        /// of strings. Each recipient is handled in its own try block, so a failing recipient is
        /// logged and skipped while the rest are still processed. Distribution lists are expanded
        /// to their Exchange members, and Exchange users contribute their PrimarySmtpAddress. Other
        /// entries fall back to an SMTP property value or to recipient.Address. A null Recipients
        /// collection makes the Count check throw to the caller.
        /// </summary>
        internal static ATArrayList GetRecipients(AppointmentItem a_olAppointment)
        {
            var recipients = a_olAppointment.Recipients;
            try
            {
                // With zero recipients, control leaves the try, the finally releases recipients,
                // and a new empty list is returned below.
                if (recipients.Count > 0)
                {
                    var tempAddresses = new ATArrayList();
                    foreach (Recipient recipient in recipients)
                    {
                        AddressEntry addressEntry = null;
                        try
                        {
                            if (recipient == null)
                            {
                                AddinModule.CurrentInstance.DI.GetLogger().WARNING($"{nameof(ConferenceMeetingDataHelper)}.{nameof(GetRecipients)}() recipient is null!");
                                // continue still runs the finally at the end of this iteration, so
                                // recipient and addressEntry are released on every skip path.
                                continue;
                            }

                            addressEntry = recipient.AddressEntry;
                            if (addressEntry == null)
                            {
                                AddinModule.CurrentInstance.DI.GetLogger().WARNING($"{nameof(ConferenceMeetingDataHelper)}.{nameof(GetRecipients)}() recipient.AddressEntry is null!");
                                continue;
                            }

                            // Resource recipients are only taken into account when they resolve to an Exchange user with a phone number.
                            var isResource = false;
                            var hasPhoneNumber = false;
                            // Type 3 marks the recipient as a resource. The recipient is kept only
                            // if Resolve succeeds and the re-read entry is an Exchange user with a
                            // business or mobile number. When Resolve returns false,
                            // hasPhoneNumber stays false and the check below skips the recipient.
                            if (recipient.Type == 3)
                            {
                                isResource = true;
                                if (recipient.Resolve())
                                {
                                    // The entry read before resolving is released and read again,
                                    // so the finally releases the entry obtained after resolving.
                                    ATMarshalHelper.ReleaseComObjectSafe(addressEntry);
                                    addressEntry = recipient.AddressEntry;
                                    var exchangeUser = addressEntry?.GetExchangeUser();
                                    if (exchangeUser != null)
                                    {
                                        if (!string.IsNullOrEmpty(exchangeUser.BusinessTelephoneNumber) || !string.IsNullOrEmpty(exchangeUser.MobileTelephoneNumber))
                                        {
                                            hasPhoneNumber = true;
                                        }
                                        ATMarshalHelper.ReleaseComObjectSafe(exchangeUser);
                                    }
                                }
                            }
                            if (isResource && !hasPhoneNumber)
                            {
                                continue;
                            }

                            // name and address are read only for the INFO log line.
                            var name = recipient.Name;
                            var address = recipient.Address;
                            AddinModule.CurrentInstance.DI.GetLogger().INFO($"{nameof(ConferenceMeetingDataHelper)}.{nameof(GetRecipients)}() proceeding recipient {name} with address {address}");

                            // Every address list in the session is searched by the recipient's
                            // display name, and the members from each list holding a match are
                            // merged. A member is added only if it is an Exchange user whose
                            // PrimarySmtpAddress is non-empty, not the user's own, and not already
                            // collected. A list found in several address lists therefore adds each
                            // member once. Other members are logged and skipped.
                            if (addressEntry.DisplayType == OlDisplayType.olDistList)
                            {
                                // AddressEntry is an Exchange distribution list; its members are retrieved via GetExchangeDistributionListMembers.
                                var session = AddinModule.CurrentInstance.OutlookApp.Session;
                                var addressLists = session.AddressLists;
                                try
                                {
                                    // For each address list, obtain the members of the distribution list
                                    foreach (AddressList addressList in addressLists)
                                    {
                                        AddressEntries addressEntries = null;
                                        try
                                        {
                                            // GetDistList returns null when this address list has
                                            // no matching non-empty distribution list. A returned
                                            // collection belongs to this loop and is released in
                                            // the finally below, together with the address list.
                                            addressEntries = GetDistList(addressList, recipient.Name);
                                            if (addressEntries != null)
                                            {
                                                foreach (AddressEntry addEntry in addressEntries)
                                                {
                                                    ExchangeUser exUser = null;
                                                    try
                                                    {
                                                        // Because of the && short-circuit, GetExchangeUser
                                                        // is called only for entries of type EX. For other
                                                        // entries exUser stays null and is still passed to
                                                        // the release call.
                                                        if (string.Equals(addEntry.Type, "EX", StringComparison.OrdinalIgnoreCase) && // Exchange address
                                                            (exUser = addEntry.GetExchangeUser()) != null)
                                                        {
                                                            if (!string.IsNullOrEmpty(exUser.PrimarySmtpAddress) &&
                                                                !string.Equals(exUser.PrimarySmtpAddress, AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.EMail, StringComparison.OrdinalIgnoreCase) &&
                                                                !tempAddresses.Contains(exUser.PrimarySmtpAddress))
                                                            {
                                                                tempAddresses.Add(exUser.PrimarySmtpAddress);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            AddinModule.CurrentInstance.DI.GetLogger().WARNING($"{nameof(ConferenceMeetingDataHelper)}.{nameof(GetRecipients)}() DistributionList => addressEntry.GetExchangeUser() is null for recipient ({recipient.Name})");
                                                        }
                                                    }
                                                    finally
                                                    {
                                                        // Each member entry and its Exchange user are
                                                        // released at the end of their own iteration, before
                                                        // the next member is read.
                                                        ATMarshalHelper.ReleaseComObjectSafe(exUser, addEntry);
                                                    }
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            ATMarshalHelper.ReleaseComObjectSafe(addressEntries, addressList);
                                        }
                                    }
                                }
                                finally
                                {
                                    ATMarshalHelper.ReleaseComObjectSafe(addressLists, session);
                                }
                            }
                            else
                            {
                                ExchangeUser exUser = null;
                                try
                                {
                                    // AddressEntry is an Exchange mailbox which is not a member of an Exchange distribution list
                                    if (string.Equals(addressEntry.Type, "EX", StringComparison.OrdinalIgnoreCase) && // Exchange address
                                        (exUser = addressEntry.GetExchangeUser()) != null)
                                    {
                                        AddinModule.CurrentInstance.DI.GetLogger().INFO($"{nameof(ConferenceMeetingDataHelper)}.{nameof(GetRecipients)}() recipient is exchange user ");

                                        // An Exchange entry with an empty PrimarySmtpAddress is
                                        // logged and adds nothing; it does not fall through to the
                                        // property-based path.
                                        if (!string.IsNullOrEmpty(exUser.PrimarySmtpAddress))
                                        {
                                            // The address is compared with the e-mail in
                                            // UserUMSettings.PersonalSettings, ignoring case, so
                                            // the current user's own address is not returned as an
                                            // attendee.
                                            if (!string.Equals(exUser.PrimarySmtpAddress, AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.EMail, StringComparison.OrdinalIgnoreCase))
                                            {
                                                var emailAddress = exUser.PrimarySmtpAddress;
                                                // Contains stops the same address from being added
                                                // twice when it arrives through several recipients,
                                                // for example once directly and once through an
                                                // expanded distribution list.
                                                if (!tempAddresses.Contains(emailAddress))
                                                {
                                                    tempAddresses.Add(emailAddress);
                                                    AddinModule.CurrentInstance.DI.GetLogger().INFO($"{nameof(ConferenceMeetingDataHelper)}.{nameof(GetRecipients)}() Adding Exchange AddressEntry PrimarySmtpAddress {emailAddress}");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            AddinModule.CurrentInstance.DI.GetLogger().WARNING($"{nameof(ConferenceMeetingDataHelper)}.{nameof(GetRecipients)}() Failed Exchange AddressEntry PrimarySmtpAddress for recipient {recipient.Name}");
                                        }
                                    }
                                    else
                                    {
                                        // AddressEntry is an Outlook contact or no Exchange user is available
                                        var propertyAccessor = recipient.PropertyAccessor;
                                        object propertyValue = null;
                                        try
                                        {
                                            // The value read through the MAPI property-tag schema
                                            // is treated as the SMTP address; its ToString result
                                            // is checked for empty and for the user's own address.
                                            // If GetProperty throws, the per-recipient catch logs
                                            // the error and this recipient contributes nothing.
                                            propertyValue = propertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E");
                                            var smtpAddress = propertyValue.ToString();
                                            if (!string.IsNullOrEmpty(smtpAddress))
                                            {
                                                if (!string.Equals(smtpAddress, AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.EMail, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    if (!tempAddresses.Contains(smtpAddress))
                                                    {
                                                        tempAddresses.Add(smtpAddress);
                                                        AddinModule.CurrentInstance.DI.GetLogger().INFO($"{nameof(ConferenceMeetingDataHelper)}.{nameof(GetRecipients)}() Adding Mapi Property smtp Address {smtpAddress}");
                                                    }
                                                }
                                            }
                                            else if (!string.IsNullOrEmpty(recipient.Address))
                                            {
                                                // When the property yields an empty string,
                                                // recipient.Address is used instead if it is
                                                // non-empty.
                                                tempAddresses.Add(recipient.Address);
                                                AddinModule.CurrentInstance.DI.GetLogger().INFO($"{nameof(ConferenceMeetingDataHelper)}.{nameof(GetRecipients)}() Adding recipient.Address {recipient.Address}");
                                            }
                                        }
                                        finally
                                        {
                                            // The property value and the accessor are released
                                            // even when GetProperty or ToString throws.
                                            ATMarshalHelper.ReleaseComObjectSafe(propertyValue, propertyAccessor);
                                        }
                                    }
                                }
                                finally
                                {
                                    ATMarshalHelper.ReleaseComObjectSafe(exUser);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure for one recipient is logged here, including COM errors,
                            // and the loop moves on to the next recipient.
                            AddinModule.CurrentInstance.DI.GetLogger().ERROR(string.Format("{0}.GetRecipients {1}", LogPrefix, ex));
                        }
                        finally
                        {
                            // This releases the entry read last, which for resolved resources is
                            // the re-read one, and then the recipient itself. Both may still be
                            // null when the iteration was skipped early.
                            ATMarshalHelper.ReleaseComObjectSafe(addressEntry, recipient);
                        }
                    }
                    // tempAddresses holds only strings, which callers turn back into strings with
                    // ToString.
                    return tempAddresses;
                }
            }
            finally
            {
                // This runs before either return, releasing the Recipients collection after the
                // loop or on the empty path.
                ATMarshalHelper.ReleaseComObjectSafe(recipients);
            }
            return new ATArrayList();
        }

        /// <summary>
        /// Scans one address list for an Exchange distribution list whose Name equals
        /// a_distListName, ignoring case. It returns the member collection of the first such list
        /// that has at least one member. It returns null when nothing matches or when enumeration
        /// throws, and the error is logged. The caller owns the returned AddressEntries; everything
        /// else read here is released in finally blocks.
        /// </summary>
        private static AddressEntries GetDistList(AddressList a_addressList, string a_distListName)
        {
            var addressEntries = a_addressList.AddressEntries;
            try
            {
                foreach (AddressEntry addEntry in addressEntries)
                {
                    try
                    {
                        if (addEntry.AddressEntryUserType == OlAddressEntryUserType.olExchangeDistributionListAddressEntry &&
                           string.Equals(addEntry.Name, a_distListName, StringComparison.OrdinalIgnoreCase))
                        {
                            var exDistList = addEntry.GetExchangeDistributionList();
                            AddressEntries members = null;
                            try
                            {
                                members = exDistList.GetExchangeDistributionListMembers();
                                if (members.Count > 0)
                                {
                                    // Returning here still runs the inner and outer finally
                                    // blocks. They release exDistList, addEntry and
                                    // addressEntries, but not members.
                                    return members;
                                }
                                // A matching list with no members has its empty member collection
                                // released, and the scan goes on to later entries with the same
                                // name.
                                ATMarshalHelper.ReleaseComObjectSafe(members);
                            }
                            finally
                            {
                                ATMarshalHelper.ReleaseComObjectSafe(exDistList);
                            }
                        }
                    }
                    finally
                    {
                        ATMarshalHelper.ReleaseComObjectSafe(addEntry);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The error is logged and swallowed; after the finally, control reaches return
                // null.
                AddinModule.CurrentInstance.DI.GetLogger().ERROR(string.Format("{0}.GetDistList {1}", LogPrefix, ex));
            }
            finally
            {
                ATMarshalHelper.ReleaseComObjectSafe(addressEntries);
            }

            return null;
        }

        /// <summary>
        /// Builds data for an appointment when only a meeting id and owner are known and no service
        /// reply is at hand. Times, title, recurrence, EntryID, IsException and attendees come from
        /// the appointment, and MeetingId and OwnerGuid come from the arguments. MeetingGuid, URL,
        /// dial-in numbers and XphoneSettings are null, Language is empty and the lead time is
        /// zero. As in CreateFromExistingAppointment, OriginalStartTime is set to Start.
        /// </summary>
        public static ConferenceMeetingData GetFromExistingAppointment(AppointmentItem a_appointmentItem, string a_meetingId, string a_ownerGuid)
        {
            var start = a_appointmentItem.Start;
            var end = a_appointmentItem.End;

            var emailAddresses = new List<string>();
            // This uses the same recipient collection as CreateFromExistingAppointment; an
            // appointment without recipients gives an empty EmailAddresses list.
            var attendees = GetRecipients(a_appointmentItem);
            if (attendees.Count > 0)
            {
                foreach (var attendee in attendees)
                {
                    emailAddresses.Add(attendee.ToString());
                }
            }

            var conferenceMeetingData = new ConferenceMeetingData
            {
                FormSettings = new PlannedMeetingFormSettings
                {
                    PlannedStartTime = ((DateTimeOffset)start).ToUnixTimeMilliseconds(),
                    PlannedEndTime = ((DateTimeOffset)end).ToUnixTimeMilliseconds(),
                    IsRecurring = a_appointmentItem.IsRecurring,
                    OriginalStartTime = ((DateTimeOffset)start).ToUnixTimeMilliseconds(),
                    Title = a_appointmentItem.Subject
                },
                IsException = ConferenceHelper.HasExceptionOriginalDate(a_appointmentItem),
                EntryId = a_appointmentItem.EntryID,
                XphoneSettings = null,
                OwnerGuid = a_ownerGuid,
                Language = "",
                DialInNumbers = null,
                MeetingGuid = null,
                MeetingId = a_meetingId,
                MeetingUrl = null,
                NumberMinutesBeforeStartTime = 0,
                EmailAddresses = emailAddresses
            };
            return conferenceMeetingData;
        }
    }
}
