/*
 * Converts RDO appointment COM objects into the calendar sync model. ConvertAppointment copies the
 * basic fields, resolves the organizer and collects attendees through GetMembersList. For
 * recurring items it also builds a pattern blob and a list of per-occurrence exceptions that
 * record only what differs from the series. Conference metadata is read from named user properties
 * by IsXPhoneConference, both for the series and for each exception item. CalculateClipUtc
 * separately derives the UTC span that an appointment or series covers, widened by moved
 * exceptions. COM objects fetched along the way are released with Marshal.ReleaseComObject after
 * their values are copied, so the returned data holds strings and values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using RedemptionCALBEREL;

namespace CALBEREL.XpSyncOutlookDotNet
{
    /// <summary>
    /// Holds no state: all members are static, and GetMembersList, GetStartTimeZoneId and
    /// GetEndTimeZoneId are extension methods on IRDOAppointmentItem.
    /// </summary>
    public static class RedemptionConversion
    {
        #region Convert Appointment
        /// <summary>
        /// Builds a CalendarSourceAppointment from a live appointment; the caller keeps ownership
        /// of a_olAppointment, which is never released here. The conference properties are read
        /// first because the initializer needs them, and the bool result of IsXPhoneConference is
        /// ignored. So Guids are copied even when the conference flag is false, and absent
        /// properties give empty Guids.
        /// </summary>
        public static CalendarSourceAppointment ConvertAppointment(IRDOAppointmentItem a_olAppointment)
        {
            IsXPhoneConference(a_olAppointment, out var l_ConferenceGuid, out var l_ConferenceOwnerGuid, out var l_OriginalEntryId, out var l_ConferenceFlags, out var l_ConferenceTextLanguage);

            CalendarSourceAppointment l_Appointment;

            // StartTime and EndTime are taken in their own start and end zones, not UTC, so they
            // only make sense together with TimeZoneId, which is null for UTC or when the lookup
            // failed. Sensitivity values of 2 or more count as private, and a null Categories
            // becomes an empty string.
            l_Appointment = new CalendarSourceAppointment
            {
                // Basic Data
                EntryId = a_olAppointment.EntryID,
                LastModificationTime = a_olAppointment.LastModificationTime,
                Subject = a_olAppointment.Subject,
                Location = a_olAppointment.Location,
                TimeZoneId = a_olAppointment.GetStartTimeZoneId(),   // Get the TimeZone that was used to create the appoitment. This is neccessary to render it correctly afterwards. 
                StartTime = a_olAppointment.StartInStartTimeZone,
                EndTime = a_olAppointment.EndInEndTimeZone,
                AllDayEvent = a_olAppointment.AllDayEvent,
                Duration = a_olAppointment.Duration,
                Category = a_olAppointment.Categories ?? string.Empty,
                Private = a_olAppointment.Sensitivity >= 2,

                BusyState = (int)a_olAppointment.BusyStatus,
                ResponseState = (int)a_olAppointment.ResponseStatus,

                ConferenceGuid = new ATGuid(l_ConferenceGuid),
                ConferenceFlags = l_ConferenceFlags,
                ConferenceOwnerGuid = new ATGuid(l_ConferenceOwnerGuid),
                ConferenceOriginalEntryId = l_OriginalEntryId,
            };

            // When both exist, the SentOnBehalfOf entry wins over Sender. If neither address entry
            // exists, the else branch falls back to the plain Organizer and SenderEmailAddress
            // strings of the appointment.
            var l_organizer = a_olAppointment.SentOnBehalfOf ?? a_olAppointment.Sender;
            if (l_organizer != null)
            {
                l_Appointment.OrganizerName = l_organizer.Name;
                l_Appointment.OrganizerEmail = l_organizer.SMTPAddress;

                // Released only after Name and SMTPAddress have been copied, because reading them
                // afterwards would go through a released COM wrapper.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(l_organizer);
            }
            else
            {
                l_Appointment.OrganizerName = a_olAppointment.Organizer;
                l_Appointment.OrganizerEmail = a_olAppointment.SenderEmailAddress;
            }

            // Recipients - see GetMembersList()
            if (!string.IsNullOrEmpty(a_olAppointment.RequiredAttendees) && a_olAppointment.RequiredAttendees != a_olAppointment.Organizer 
                || !string.IsNullOrEmpty(a_olAppointment.OptionalAttendees))
            {
                // && binds tighter than ||, so the list is built when required attendees exist and
                // differ from the organizer string, or when any optional attendees exist. An
                // appointment whose only required attendee is the organizer keeps
                // MessageRecipients null, and GetRecurrenceExceptions later compares against that
                // null.
                l_Appointment.MessageRecipients = GetMembersList(a_olAppointment);
            }

            // XPhone Conference Organizer
            if (string.Equals(l_OriginalEntryId, a_olAppointment.EntryID))
            {
                // The conference flags read earlier are 0, so 2 is set only when the stored
                // original entry id equals this item's own EntryID. An absent stored id is null
                // and does not match a non-null EntryID.
                l_Appointment.ConferenceFlags = 2;
            }

            // Recurrence (GetReccurrenceBlob)
            if (a_olAppointment.IsRecurring)
            {
                // The pattern is fetched once and shared by both helpers. The exceptions helper
                // needs l_Appointment already filled, because it compares each occurrence with the
                // series subject, location, start time, duration, time zone and recipients.
                RDORecurrencePattern l_Pattern = a_olAppointment.GetRecurrencePattern();

                l_Appointment.RecurrencePattern = GetRecurrencePatternBlob(l_Pattern);
                l_Appointment.RecurrenceExceptions = GetRecurrenceExceptions(l_Pattern, l_Appointment);

                // Released only after both helpers finish, since GetRecurrenceExceptions reads its
                // Exceptions collection.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(l_Pattern);
            }

            return l_Appointment;
        }

        #endregion
        #region Convert Recurrence Pattern

        /// <summary>
        /// The recurrence type comes from GetRecurrenceType, the end kind and calendar type are
        /// cast through byte, and FirstDayOfWeek goes through ToDayOfWeek, which throws
        /// ArgumentException unless exactly one day bit is set. The three type-specific parameters
        /// are filled per type and unused ones are zeroed. Example: every 2nd month on the 3rd
        /// Tuesday gives period 2, parameter1 3 and parameter2 the Tuesday mask.
        /// </summary>
        public static RecurrencePatternBlob_t GetRecurrencePatternBlob(RDORecurrencePattern a_Pattern)
        {
            var l_Pattern = new RecurrencePatternBlob_t
            {
                RecurrenceType = GetRecurrenceType(a_Pattern),
                RecurrenceEndKind = (RecurrenceEndKind_t)(byte)a_Pattern.PatternEndKind,
                CalendarType = (CalendarType_t)(byte)a_Pattern.CalendarType,
                FirstDayOfWeek = ToDayOfWeek(a_Pattern.FirstDayOfWeek)
            };

            // The case is chosen from the converted type, not the raw RDO type. A daily pattern
            // with the Monday-to-Friday mask therefore lands in the working-day case.
            switch (l_Pattern.RecurrenceType)
            {
                case RecurrenceType_t.No_Recurrence:
                    // No recurrence uses no period and no parameters.
                    l_Pattern.RecurrencePeriod = 0;
                    l_Pattern.RecurrenceTypeSpecificParameter1 = 0;
                    l_Pattern.RecurrenceTypeSpecificParameter2 = 0;
                    l_Pattern.RecurrenceTypeSpecificParameter3 = 0;
                    break;

                case RecurrenceType_t.Repeat_every_nth_day:
                    l_Pattern.RecurrencePeriod = a_Pattern.Interval;
                    l_Pattern.RecurrenceTypeSpecificParameter1 = 0;
                    l_Pattern.RecurrenceTypeSpecificParameter2 = 0;
                    l_Pattern.RecurrenceTypeSpecificParameter3 = 0;
                    break;

                // Reached only for daily patterns whose mask is exactly 62, so parameter1 always
                // carries that mask here.
                case RecurrenceType_t.Repeat_every_workingday:
                    l_Pattern.RecurrencePeriod = a_Pattern.Interval;
                    l_Pattern.RecurrenceTypeSpecificParameter1 = (int)a_Pattern.DayOfWeekMask;
                    l_Pattern.RecurrenceTypeSpecificParameter2 = 0;
                    l_Pattern.RecurrenceTypeSpecificParameter3 = 0;
                    break;

                // Reached both for weekly patterns and for daily patterns whose mask is neither 0
                // nor 62. Either way the interval becomes the period and the day mask becomes
                // parameter1.
                case RecurrenceType_t.Repeat_on_DaysOfWeek_of_every_nth_week:
                    l_Pattern.RecurrencePeriod = a_Pattern.Interval;
                    l_Pattern.RecurrenceTypeSpecificParameter1 = (int)a_Pattern.DayOfWeekMask;
                    l_Pattern.RecurrenceTypeSpecificParameter2 = 0;
                    l_Pattern.RecurrenceTypeSpecificParameter3 = 0;
                    break;

                case RecurrenceType_t.Repeat_on_mth_DayOfWeek_of_every_nth_month:
                    l_Pattern.RecurrencePeriod = a_Pattern.Interval;
                    // Instance is the ordinal of the weekday within the month, for example 3 for
                    // the third Tuesday.
                    l_Pattern.RecurrenceTypeSpecificParameter1 = a_Pattern.Instance;
                    l_Pattern.RecurrenceTypeSpecificParameter2 = (int)a_Pattern.DayOfWeekMask;
                    l_Pattern.RecurrenceTypeSpecificParameter3 = 0;
                    break;

                case RecurrenceType_t.Repeat_on_DayOfMonth_of_every_nth_month:
                    l_Pattern.RecurrencePeriod = a_Pattern.Interval;
                    l_Pattern.RecurrenceTypeSpecificParameter1 = a_Pattern.DayOfMonth;
                    l_Pattern.RecurrenceTypeSpecificParameter2 = 0;
                    l_Pattern.RecurrenceTypeSpecificParameter3 = 0;
                    break;

                case RecurrenceType_t.Repeat_on_mth_DayOfWeek_in_Month_every_nth_year:
                    l_Pattern.RecurrencePeriod = a_Pattern.Interval;
                    l_Pattern.RecurrenceTypeSpecificParameter1 = a_Pattern.Instance;
                    l_Pattern.RecurrenceTypeSpecificParameter2 = (int)a_Pattern.DayOfWeekMask;
                    // The yearly nth-weekday case is the only one that fills all three parameters:
                    // instance, day mask and month of year.
                    l_Pattern.RecurrenceTypeSpecificParameter3 = a_Pattern.MonthOfYear;
                    break;

                case RecurrenceType_t.Repeat_on_DayOfMonth_of_Month_every_nth_year:
                    l_Pattern.RecurrencePeriod = a_Pattern.Interval;
                    l_Pattern.RecurrenceTypeSpecificParameter1 = a_Pattern.DayOfMonth;
                    // Here the month goes to parameter2, unlike the yearly nth-weekday case, where
                    // it sits in parameter3.
                    l_Pattern.RecurrenceTypeSpecificParameter2 = a_Pattern.MonthOfYear;
                    l_Pattern.RecurrenceTypeSpecificParameter3 = 0;
                    break;

                default:
                    // Taken for any type value without a case above; GetRecurrenceType already
                    // throws for unsupported RDO types before this point.
                    throw new NotSupportedException();
            }

            // Only the two bounded end kinds carry an end value, and at most one of the two fields
            // is set. For other kinds, EndAfterNumberOfOccurrences and EndAfterDate keep their
            // defaults.
            switch (a_Pattern.PatternEndKind)
            {
                case rdoRecurrenceEndKind.rekEndAfterOccurrences:
                    l_Pattern.EndAfterNumberOfOccurrences = a_Pattern.Occurrences;
                    break;

                case rdoRecurrenceEndKind.rekEndByDate:
                    // PatternEndDate is copied as it is, including any time part;
                    // CalculateClipUtc, by contrast, keeps only its date.
                    l_Pattern.EndAfterDate = a_Pattern.PatternEndDate;
                    break;
            }

            return l_Pattern;
        }

        /// <summary>
        /// Turns each RDO exception into a RecurrenceException that holds only the fields differing
        /// from a_referenceAppointment, which must already hold the converted series values.
        /// Returns null when the pattern has no Exceptions collection and an empty list when the
        /// collection has no entries. Values come from the exception's own appointment item when
        /// there is one, otherwise from the exception's start and end times.
        /// </summary>
        public static List<RecurrenceException> GetRecurrenceExceptions(RDORecurrencePattern exchangePattern, CalendarSourceAppointment a_referenceAppointment)
        {
            RDOExceptions l_exceptions = exchangePattern.Exceptions;

            if (l_exceptions != null)
            {
                List<RecurrenceException> exceptions = new List<RecurrenceException>();
                foreach (RDOException l_exception in l_exceptions)
                {
                    // Only the date part is kept, so the occurrence is keyed by day and not by
                    // time.
                    var l_recurrenceException = new RecurrenceException()
                    {
                        OriginalDate = l_exception.OriginalDate.Date
                    };

                    if (l_exception.Deleted)
                    {
                        // Setting Cancelled does not end the loop body, so a deleted exception can
                        // still pick up subject, location or time changes below.
                        l_recurrenceException.Cancelled = true;
                    }

                    if (l_exception.OverrideSubject)
                    {
                        // These override values can be replaced further down by the exception
                        // item's own subject and location when those differ from the series.
                        l_recurrenceException.ChangedSubject = l_exception.ModifiedSubject;
                    }

                    if (l_exception.OverrideLocation)
                    {
                        l_recurrenceException.ChangedLocation = l_exception.ModifiedLocation;
                    }

                    // Exception Item
                    IRDOAppointmentItem l_exceptionItem = (object)l_exception.Item as IRDOAppointmentItem;

                    // Item is cast through object with as, so a missing item or an item of another
                    // type gives null. In that case the code falls back to the exception's own
                    // start and end times.
                    if (l_exceptionItem != null)
                    {
                        // check subject
                        if (l_exceptionItem.Subject != a_referenceAppointment.Subject)
                        {
                            l_recurrenceException.ChangedSubject = l_exceptionItem.Subject;
                        }

                        // check location
                        if (l_exceptionItem.Location != a_referenceAppointment.Location)
                        {
                            l_recurrenceException.ChangedLocation = l_exceptionItem.Location;
                        }
                        
                        // check AllDayEvent
                        if (l_exceptionItem.AllDayEvent != a_referenceAppointment.AllDayEvent)
                        {
                            l_recurrenceException.ChangedAllDayEvent = l_exceptionItem.AllDayEvent;
                        }

                        // check start time
                        if (l_exceptionItem.StartInStartTimeZone.Date != l_exception.OriginalDate.Date)
                        {
                            // The new date is compared with the original occurrence date, not with
                            // the series start, so an occurrence shifted to another day records
                            // its new day here.
                            l_recurrenceException.ChangedDate = l_exceptionItem.StartInStartTimeZone.Date;
                        }

                        // Time of day is compared with the series start time, both in their start
                        // zones. Example: a series at 09:00 and an occurrence at 10:30 records
                        // 10:30 even when the date is unchanged.
                        if (l_exceptionItem.StartInStartTimeZone.TimeOfDay != a_referenceAppointment.StartTime.TimeOfDay)
                        {
                            l_recurrenceException.ChangedStartTime_TZ = l_exceptionItem.StartInStartTimeZone.TimeOfDay;
                        }

                        // check timezone
                        var l_exceptionItemTimeZone = l_exceptionItem.GetStartTimeZoneId();
                        if (l_exceptionItemTimeZone != a_referenceAppointment.TimeZoneId)
                        {
                            // Both sides come from GetStartTimeZoneId, so a UTC zone and a failed
                            // lookup both compare as null.
                            l_recurrenceException.ChangedTimezoneName = l_exceptionItemTimeZone;
                        }

                        // check duration
                        if (l_exceptionItem.Duration != a_referenceAppointment.Duration)
                        {
                            // Duration is in minutes on both sides. Example: 45 against a
                            // 60-minute series stores a TimeSpan of 45 minutes.
                            l_recurrenceException.ChangedDuration = TimeSpan.FromMinutes(l_exceptionItem.Duration);
                        }

                        // check members
                        var l_messageRecipients = l_exceptionItem.GetMembersList();

                        // CompareMemberLists is order-sensitive and ignores EntryId and
                        // RecipientType. A null series list against a non-null list from the item
                        // counts as changed, so a series without recipients records members for
                        // every exception whose item returns a list.
                        if (!CompareMemberLists(l_messageRecipients, a_referenceAppointment.MessageRecipients))
                        {
                            l_recurrenceException.ChangedMembers = l_messageRecipients;
                        }

                        // check phone conference status
                        if (IsXPhoneConference(l_exceptionItem, out Guid l_ConferenceGuid, out Guid l_ConferenceOwnerGuid, out string l_OriginalEntryId, out int l_ConferenceFlags, out string l_ConferenceTextLanguage))
                        {
                            // Set only when the occurrence is itself a conference (flag true and a
                            // non-empty Guid) and the series has either no Guid or a different
                            // one. An occurrence that drops its conference status records nothing
                            // here.
                            if (a_referenceAppointment.ConferenceGuid.IsEmptyGuid || l_ConferenceGuid != a_referenceAppointment.ConferenceGuid.Guid)
                            {
                                l_recurrenceException.ChangedXPhoneMeeting = new ATGuid(l_ConferenceGuid);
                            }
                        }

                        // ResponseState is copied for every exception that has an item, even when
                        // it matches the series.
                        l_recurrenceException.ResponseState = (int)l_exceptionItem.ResponseStatus;

                        // The item is released only after every comparison above has read from it.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(l_exceptionItem);

                    }
                    else if (l_exception.StartDateTime != ExchangeConversion.ExchangeMaxDate) // no item
                    {
                        // Start time

                        if (l_exception.StartDateTime.Date != l_exception.OriginalDate.Date)
                        {
                            // This branch runs only when there is no item and StartDateTime is not
                            // ExchangeConversion.ExchangeMaxDate. Otherwise the exception records
                            // only its original date, its cancellation and any overridden text.
                            l_recurrenceException.ChangedDate = l_exception.StartDateTime.Date;
                        }

                        if (l_exception.StartDateTime.TimeOfDay != a_referenceAppointment.StartTime.TimeOfDay)
                        {
                            l_recurrenceException.ChangedStartTime_TZ = l_exception.StartDateTime.TimeOfDay;
                        }
                        
                        // Duration

                        if (l_exception.EndDateTime != ExchangeConversion.ExchangeMaxDate)
                        {
                            // The duration is derived from the exception's own end minus its
                            // start. Example: 14:00 to 14:30 against a 60-minute series stores 30
                            // minutes.
                            TimeSpan l_duration = l_exception.EndDateTime - l_exception.StartDateTime;

                            if (l_duration != TimeSpan.FromMinutes(a_referenceAppointment.Duration))
                            {
                                l_recurrenceException.ChangedDuration = l_duration;
                            }
                        }
                    }
                    // Released whether or not an item was found, and only after all reads from it
                    // are done.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(l_exception);

                    exceptions.Add(l_recurrenceException);
                }

                // The collection is released once, after the loop; the null path releases nothing
                // because no collection was obtained.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(l_exceptions);
                return exceptions;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Maps the RDO recurrence type onto the calendar model. Daily patterns are split by day
        /// mask: 0 means every nth day, and any mask other than 0 or 62 is treated as weekly. Every
        /// other listed RDO type maps one to one, and unknown types throw NotSupportedException
        /// carrying the pattern description.
        /// </summary>
        public static RecurrenceType_t GetRecurrenceType(RDORecurrencePattern pattern)
        {
            switch (pattern.RecurrenceType)
            {
                case rdoRecurrenceType.olRecursDaily:
                    if (pattern.DayOfWeekMask == 62) // Monday to Friday
                    {
                        return RecurrenceType_t.Repeat_every_workingday;
                    }
                    else if (pattern.DayOfWeekMask == 0) // No day of week selected => daily every
                    {
                        return RecurrenceType_t.Repeat_every_nth_day;
                    }
                    else if (pattern.DayOfWeekMask != 0) // Days of week selected => weekly
                    {
                        return RecurrenceType_t.Repeat_on_DaysOfWeek_of_every_nth_week;
                    }
                    break;

                case rdoRecurrenceType.olRecursWeekly:
                    return RecurrenceType_t.Repeat_on_DaysOfWeek_of_every_nth_week;

                case rdoRecurrenceType.olRecursMonthly:
                    return RecurrenceType_t.Repeat_on_DayOfMonth_of_every_nth_month;

                case rdoRecurrenceType.olRecursMonthNth:
                    return RecurrenceType_t.Repeat_on_mth_DayOfWeek_of_every_nth_month;

                case rdoRecurrenceType.olRecursYearly:
                    return RecurrenceType_t.Repeat_on_DayOfMonth_of_Month_every_nth_year;

                case rdoRecurrenceType.olRecursYearNth:
                    return RecurrenceType_t.Repeat_on_mth_DayOfWeek_in_Month_every_nth_year;
            }

            // Reached only for RDO types not listed above; the daily case never gets here, because
            // its three branches cover every mask.
            throw new NotSupportedException(
                $"Recurrence pattern '{pattern.Description}' not supported"
            );
        }

        /// <summary>
        /// Returns true only when the mask equals one of the seven single-bit values 1, 2, 4 up to
        /// 64. Example: 4 matches at i = 2 and returns true, while 6 (two bits) and 0 match nothing
        /// and return false.
        /// </summary>
        public static bool IsExactlyOneDaySelected(RedemptionCALBEREL.rdoDaysOfWeek a_DOWmask)
        {
            for(int i = 0; i < 7; i++)
            {
                if(a_DOWmask == (RedemptionCALBEREL.rdoDaysOfWeek)(1 << i))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion


        #region Convert Message Recipient


        /// <summary>
        /// Collects an appointment's recipients as CalendarMessageRecipient entries, expanding
        /// distribution lists in place. Recipients whose flags carry bit 32, and recipients who
        /// declined, are left out. Direct recipients go to the first list and expanded members to
        /// the optional list; both are merged by email address, with first-list entries winning.
        /// Entries sharing an EntryId with a declining direct recipient are removed. Returns null
        /// only when there is no Recipients collection.
        /// </summary>
        public static List<CalendarMessageRecipient> GetMembersList(this IRDOAppointmentItem a_Appointment)
        {
            List<CalendarMessageRecipient> l_requiredRecipients = new List<CalendarMessageRecipient>();
            List<string> declinedRecipients = new List<string>();
            List<CalendarMessageRecipient> l_optionalRecipients = new List<CalendarMessageRecipient>();

            RDORecipients l_allRecipients = a_Appointment.Recipients;
            if (l_allRecipients == null)
            {
                return null;
            }
            // iAllCount is the number of entries still to visit and shrinks on each expansion.
            // iEnd is the index from which the inner loop reads after an expansion; it starts at
            // the original Count and is reset to the new Count after each expansion.
            int iAllCount = l_allRecipients.Count;

            int iEnd = l_allRecipients.Count;

            // RDO collection indexes start at 1, hence the 1-based loop bounds.
            for (int i = 1; i <= iAllCount; i++)
            {
                var l_recipient = l_allRecipients[i];

                rdoMailRecipientType recipientType = (rdoMailRecipientType)l_recipient.Type;
                RedemptionCALBEREL.rdoResponseStatus recipientStatus = (RedemptionCALBEREL.rdoResponseStatus)l_recipient.MeetingResponseStatus;
                bool bNewTapi = false;
                
                // The flags are read as a raw MAPI property. Only an int value is inspected; a
                // missing value or one of another type leaves bNewTapi false.
                object l_RECIPIENT_TYPE = l_recipient[RedemptionCALBEREL.MAPITags.PR_RECIPIENT_FLAGS];
                if (l_RECIPIENT_TYPE is int)
                {
                    int l_type = (int)l_RECIPIENT_TYPE;
                    // Any recipient with this bit set is left out of both lists below.
                    if ((l_type & 32) != 0)
                    {
                        bNewTapi = true;
                    }
                }

                // When ExpandDL returns true, iAllCount drops by one and the entries from iEnd to
                // the current Count go to the optional list. Then i is decremented so the same
                // index is read again on the next pass. Those entries take their type, flags test
                // and response status from the list entry itself, not from their own values.
                if (((IRDORecipient)l_recipient).ExpandDL(true, Type.Missing))
                {
                    iAllCount--;
                    for (int j = iEnd; j<=l_allRecipients.Count; j++)
                    {
                        l_recipient = l_allRecipients[j];
                        if (!bNewTapi && recipientStatus != RedemptionCALBEREL.rdoResponseStatus.olResponseDeclined)
                        {
                            l_optionalRecipients.Add(new CalendarMessageRecipient()
                            {
                                DisplayName = l_recipient.Name,
                                EntryId = l_recipient.EntryID,
                                EmailAddress = l_recipient.SMTPAddress,
                                SmtpAddress = l_recipient.SMTPAddress,
                                RecipientType = (int)recipientType
                            });
                        }
                        // Each entry is released right after its fields are copied, because
                        // l_recipient is reused for the next entry.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(l_recipient);
                    }
                    iEnd = l_allRecipients.Count;
                    i--;
                }
                else
                {
                    if (!bNewTapi && recipientStatus != RedemptionCALBEREL.rdoResponseStatus.olResponseDeclined)
                        l_requiredRecipients.Add(new CalendarMessageRecipient()
                    {
                        DisplayName = l_recipient.Name,
                        EntryId = l_recipient.EntryID,
                        EmailAddress = l_recipient.SMTPAddress,
                        SmtpAddress = l_recipient.SMTPAddress,
                        RecipientType = (int)recipientType
                    });

                    if (recipientStatus == RedemptionCALBEREL.rdoResponseStatus.olResponseDeclined)
                    {
                        // Only direct recipients are tracked as declined, and they never reach a
                        // list; their EntryId is kept so that expanded members sharing it can be
                        // removed after merging.
                        declinedRecipients.Add(l_recipient.EntryID);
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(l_recipient);
                }
            }
            System.Runtime.InteropServices.Marshal.ReleaseComObject(l_allRecipients);

            // The HashSet uses CompareByEmailAddress, so Add keeps the first recipient for each
            // address. First-list entries are added first and therefore win over optional ones
            // with the same address.
            HashSet<CalendarMessageRecipient> recipientsAll = new HashSet<CalendarMessageRecipient>(l_requiredRecipients.Count + l_optionalRecipients.Count, new CompareByEmailAddress());

            foreach (var item in l_requiredRecipients)
            {
                recipientsAll.Add(item);
            }

            foreach (var item in l_optionalRecipients)
            {
                recipientsAll.Add(item);
            }

            // Removal goes by EntryId, not by address, so only entries whose EntryId equals that
            // of a declining direct recipient are dropped.
            recipientsAll.RemoveWhere(r => declinedRecipients.Contains(r.EntryId));
            
            // The list follows HashSet enumeration order, not recipient order, and
            // CompareMemberLists compares by position.
            return recipientsAll.ToList();
        }

        /// <summary>
        /// Equality uses EmailAddress only, with ordinal, case-sensitive string.Equals. Two null
        /// addresses are equal and hash to 0, so recipients without an address collapse into one
        /// entry.
        /// </summary>
        private class CompareByEmailAddress : IEqualityComparer<CalendarMessageRecipient>
        {
            public bool Equals(CalendarMessageRecipient a_recipient1, CalendarMessageRecipient a_recipient2)
            {
                return string.Equals(a_recipient1?.EmailAddress, a_recipient2?.EmailAddress);
            }

            public int GetHashCode(CalendarMessageRecipient a_recipient)
            {
                return a_recipient.EmailAddress?.GetHashCode() ?? 0;
            }
        }

        /// <summary>
        /// Returns true only when both lists are null, or both have the same count and every
        /// position matches in DisplayName, EmailAddress and SmtpAddress by ordinal equality.
        /// EntryId and RecipientType are not compared. Two empty lists are equal, but null against
        /// an empty list is not.
        /// </summary>
        public static bool CompareMemberLists(IList<CalendarMessageRecipient> a_list1, IList<CalendarMessageRecipient> a_list2)
        {
            if (a_list1 == null && a_list2 == null)
            {
                return true;
            }
            else if (a_list1 == null || a_list2 == null)
            {
                return false;
            }

            if (a_list1.Count != a_list2.Count)
            {
                return false;
            }

            for (int i = 0; i < a_list1.Count; i++)
            {
                var r1 = a_list1[i];
                var r2 = a_list2[i];

                if (!String.Equals(r1.DisplayName, r2.DisplayName))
                {
                    return false;
                }

                if (!String.Equals(r1.EmailAddress, r2.EmailAddress))
                {
                    return false;
                }

                if (!String.Equals(r1.SmtpAddress, r2.SmtpAddress))
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Reads conference metadata from user properties by exact name, taking a value only when
        /// its property type matches: yes/no for the flag, text for the rest. All outputs are reset
        /// first, so absent properties leave empty Guids and nulls, and no property sets
        /// ConferenceFlags. Returns true only when the flag is true and a non-empty Guid was
        /// parsed; a null appointment gives false. Guid.Parse throws FormatException on malformed
        /// text, and that exception reaches the caller.
        /// </summary>
        public static bool IsXPhoneConference(IRDOAppointmentItem a_Appointment, 
            out Guid ConferenceGuid, 
            out Guid ConferenceOwnerGuid, 
            out string OriginalEntryId, 
            out int ConferenceFlags,
            out string ConferenceTextLanguage)
        {
            bool result = false;
            ConferenceGuid = Guid.Empty;
            ConferenceOwnerGuid = Guid.Empty;
            OriginalEntryId = null;
            ConferenceFlags = 0;
            ConferenceTextLanguage = null;

            RDOUserProperties l_userProperties = a_Appointment?.UserProperties;

            if (l_userProperties != null)
            {
                foreach (IRDOUserProperty d in l_userProperties)
                {
                    switch (d.Name)
                    {
                        case "x-c4bisconference":
                            if (d.Type == RedemptionCALBEREL.rdoUserPropertyType.olYesNo)
                            {
                                // If the same property name appears twice, the later value
                                // overwrites the earlier one, and the same holds for every case
                                // here.
                                result = (bool)d.Value;
                            }
                            break;

                        case "x-c4bconferenceguid":
                            if (d.Type == RedemptionCALBEREL.rdoUserPropertyType.olText)
                            {
                                ConferenceGuid = Guid.Parse((string)d.Value);
                            }
                            break;

                        case "x-c4bconferenceownerguid":
                            if (d.Type == RedemptionCALBEREL.rdoUserPropertyType.olText)
                            {
                                ConferenceOwnerGuid = Guid.Parse((string)d.Value);
                            }
                            break;

                        case "x-c4boriginalentryid":
                            if (d.Type == RedemptionCALBEREL.rdoUserPropertyType.olText)
                            {
                                OriginalEntryId = (string)d.Value;
                            }
                            break;

                        case "x-c4bconferencetextlanguage":
                            if (d.Type == RedemptionCALBEREL.rdoUserPropertyType.olText)
                            {
                                ConferenceTextLanguage = (string)d.Value;
                            }
                            break;
                    }
                    // Every property is released inside the loop after it is inspected, including
                    // properties whose names match no case.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(d);
                }

                System.Runtime.InteropServices.Marshal.ReleaseComObject(l_userProperties);
            }
            return result && ConferenceGuid != System.Guid.Empty;
        }
        #endregion
        #region Helpers

        /// <summary>
        /// Returns null when there is no start zone, when the zone is UTC, or when reading it
        /// throws. The exception is logged together with the appointment subject instead of being
        /// rethrown.
        /// </summary>
        public static string GetStartTimeZoneId(this IRDOAppointmentItem a_Appointment)
        {
            try {
                RDOTimeZone tz = a_Appointment.StartTimeZone;
                if (tz != null)
                {
                    // a UTC time zone is not passed on
                    if (tz.ID.Equals("tzone://Microsoft/Utc"))
                    {
                        // The zone is released on both return paths before the method returns.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(tz);
                        return null;
                    }
                    string ret = tz.ID;
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(tz);
                    return ret;
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"Exception on GetStartTimeZoneId from appointment {a_Appointment.Subject}: " + ex, null, CALBEREL.Atlas.Log.ATLogLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Unlike GetStartTimeZoneId, this returns a UTC zone ID unchanged and lets any exception
        /// propagate to the caller.
        /// </summary>
        public static string GetEndTimeZoneId(this IRDOAppointmentItem a_Appointment)
        {
            RDOTimeZone tz = a_Appointment.EndTimeZone;
            if (tz != null)
            {
                string ret = tz.ID;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(tz);
                return ret;
            }
            return null;
        }

        /// <summary>
        /// Computes the UTC interval an appointment or series occupies. Non-recurring items return
        /// their own start and end. A series starts at the appointment's StartUTC and ends at
        /// DateTime.MaxValue when it never ends; otherwise it ends at the pattern end date plus the
        /// start time of day and duration, converted from the start zone. Non-deleted exceptions
        /// then widen the interval. A pattern and exceptions passed in by the caller are reused and
        /// not released, but each exception entry is released during the loop.
        /// </summary>
        public static (DateTime, DateTime) CalculateClipUtc(IRDOAppointmentItem a_Appointment, RedemptionCALBEREL.IRDORecurrencePattern a_pattern = null, RDOExceptions a_exceptions = null)
        {
            if (!a_Appointment.IsRecurring)
            {
                return (a_Appointment.StartUTC, a_Appointment.EndUTC);
            }
            bool l_releasePattern = false;
            if (a_pattern == null)
            {
                a_pattern = a_Appointment.GetRecurrencePattern();
                // These flags record ownership: only a pattern or collection fetched by this
                // method is released in the finally block.
                l_releasePattern = a_pattern != null;
            }

            bool l_releaseExceptions = false;
            if (a_exceptions == null)
            {
                a_exceptions = a_pattern.Exceptions;
                l_releaseExceptions = a_exceptions != null;
            }

            try
            {
                DateTime startUtc = a_Appointment.StartUTC;
                DateTime endUtc = a_Appointment.EndUTC;

                switch (a_pattern.PatternEndKind)
                {
                    case RedemptionCALBEREL.rdoRecurrenceEndKind.rekEndNever:
                        endUtc = DateTime.MaxValue;
                        break;

                    case RedemptionCALBEREL.rdoRecurrenceEndKind.rekEndAfterOccurrences:
                    case RedemptionCALBEREL.rdoRecurrenceEndKind.rekEndByDate:
                        RDOTimeZone l_tz = a_Appointment.StartTimeZone;
                        // Example: a 09:00 start with a 90-minute duration gives 10:30 local time
                        // on the end date, which is then converted to UTC in the start zone. The
                        // end-after-occurrences kind also uses PatternEndDate here, not the
                        // occurrence count.
                        endUtc = l_tz.LocalTimeToUTC(a_pattern.PatternEndDate.Date + a_pattern.StartTime.TimeOfDay + TimeSpan.FromMinutes(a_pattern.Duration));

                        System.Runtime.InteropServices.Marshal.ReleaseComObject(l_tz);
                        break;
                }

                if (a_exceptions != null)
                {
                    foreach (IRDOException l_exception in a_exceptions)
                    {
                        // Deleted occurrences never widen the interval. For the others, the
                        // exception item's own UTC times are used when an item is present.
                        if (l_exception.Deleted == false)
                        {
                            IRDOAppointmentItem l_item = (object)l_exception.Item as IRDOAppointmentItem;
                            if (l_item != null)
                            {
                                if (l_item.StartUTC < startUtc)
                                {
                                    startUtc = l_item.StartUTC;
                                }

                                if (l_item.EndUTC > endUtc)
                                {
                                    endUtc = l_item.EndUTC;
                                }

                                System.Runtime.InteropServices.Marshal.ReleaseComObject(l_item);
                            }
                            else
                            {
                                // Without an item, the start and end are local times, converted
                                // through the start zone and the end zone respectively.
                                RDOTimeZone l_tz = a_Appointment.StartTimeZone;
                                DateTime l_exceptionStartUtc = l_tz.LocalTimeToUTC(l_exception.StartDateTime);
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(l_tz);

                                if (l_exceptionStartUtc < startUtc)
                                {
                                    startUtc = l_exceptionStartUtc;
                                }

                                l_tz = a_Appointment.EndTimeZone;
                                DateTime l_exceptionEndUtc = l_tz.LocalTimeToUTC(l_exception.EndDateTime);
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(l_tz);
                                if (l_exceptionEndUtc > endUtc)
                                {
                                    endUtc = l_exceptionEndUtc;
                                }
                            }
                        }

                        System.Runtime.InteropServices.Marshal.ReleaseComObject(l_exception);
                    }
                }

                // The finally block still runs after this return and releases the objects this
                // method owns.
                return (startUtc, endUtc);
            }
            finally
            {
                if (l_releaseExceptions && a_exceptions != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(a_exceptions);
                }

                if (l_releasePattern && a_pattern != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(a_pattern);
                }
            }
        }

        /// <summary>
        /// Converts a single-bit day mask to a DayOfWeek, treating bit n as DayOfWeek n with Sunday
        /// as 0. Example: mask 2 matches Monday (1 &lt;&lt; 1). A mask of 0, or one with several
        /// bits, throws ArgumentException, which GetRecurrencePatternBlob lets propagate.
        /// </summary>
        private static DayOfWeek ToDayOfWeek(rdoDaysOfWeek a_DowMask)
        {
            for (DayOfWeek l_DOW = DayOfWeek.Sunday; l_DOW <= DayOfWeek.Saturday; ++l_DOW)
            {
                if ((rdoDaysOfWeek)(1 << (int) l_DOW) == a_DowMask)
                {
                    return l_DOW;
                }
            }

            throw new ArgumentException("Cannot convert multiple selected DaysOfWeek to single DayOfWeek.", nameof(a_DowMask));
        }

        #endregion

    }
}
