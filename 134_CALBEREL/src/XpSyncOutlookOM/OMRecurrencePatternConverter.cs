/*
 * Converts Outlook object-model recurrence data into the calendar database's own types. A
 * recurrence pattern becomes a RecurrencePatternBlob_t. Its exceptions become RecurrenceException
 * entries that carry only the fields that differ from a reference appointment. Each changed
 * occurrence's attendees are gathered through GetMembersList, which flattens recipients and
 * expanded distribution lists into a dictionary keyed by lower-cased e-mail address, so repeated
 * addresses collapse to the first one seen. Most helpers release the COM objects they read, and
 * they log failures and return null or false instead of throwing.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using CALBEREL.Atlas;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.XpSyncOutlookOM.CalendarListing;
using Exception = System.Exception;
using RcldRecurrencePattern = CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;

namespace CALBEREL.XpSyncOutlookOM
{
	/// <summary>
	/// Has only static members; every method takes the Outlook objects it needs as parameters and
	/// keeps no state between calls.
	/// </summary>
	internal class OMRecurrencePatternConverter
	{
        /// <summary>
        /// Copies type, end kind, calendar type and first weekday through the pattern's getter
        /// extensions, then fills the period and the three type-specific parameters by type, then
        /// the end condition. Returns null only for an unknown recurrence type. For end kinds other
        /// than the two handled below, neither EndAfterNumberOfOccurrences nor EndAfterDate is set.
        /// </summary>
        public static RecurrencePatternBlob_t? GetRecurrencePatternBlob(RecurrencePattern a_Pattern, string timeZoneId)
        {
            RecurrenceEndKind_t l_RecurrenceEndKind = a_Pattern.GetRecurrenceEndKind();

            RecurrencePatternBlob_t recurrencePatternBlob = new RcldRecurrencePattern.RecurrencePatternBlob_t()
            {
                RecurrenceType = a_Pattern.GetRecurrenceType(),
                RecurrenceEndKind = l_RecurrenceEndKind,
                CalendarType = a_Pattern.GetCalendarType(),
                FirstDayOfWeek = a_Pattern.GetFirstDayOfWeek()
            };
            // The meaning of parameters 1 to 3 depends on the type. For example, "second Tuesday
            // of March every year" gives Period 1, P1 = 2 (Instance), P2 = (int)olTuesday = 4, P3
            // = 3 (MonthOfYear).
            switch (recurrencePatternBlob.RecurrenceType)
            {
                case RecurrenceType_t.No_Recurrence:
                    // No recurrence stores period 0 rather than the interval, unlike every other
                    // type.
                    recurrencePatternBlob.RecurrencePeriod = 0;

                    recurrencePatternBlob.RecurrenceTypeSpecificParameter1 = 0;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter2 = 0;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter3 = 0;

                    break;

                case RecurrenceType_t.Repeat_every_nth_day:
                    recurrencePatternBlob.RecurrencePeriod = a_Pattern.Interval;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter1 = 0;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter2 = 0;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter3 = 0;
                    break;
                case RecurrenceType_t.Repeat_on_DaysOfWeek_of_every_nth_week:
                    recurrencePatternBlob.RecurrencePeriod = a_Pattern.Interval;
                    // The mask keeps every selected day as one bit. Monday, Wednesday and Friday
                    // give 2 | 8 | 32 = 42 in parameter 1.
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter1 = (int)a_Pattern.DayOfWeekMask;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter2 = 0;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter3 = 0;
                    break;
                // Handled exactly like the weekly type: interval and mask are copied unchanged,
                // and no weekdays are filled in here.
                case RecurrenceType_t.Repeat_every_workingday:
                    recurrencePatternBlob.RecurrencePeriod = a_Pattern.Interval;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter1 = (int)a_Pattern.DayOfWeekMask;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter2 = 0;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter3 = 0;
                    break;
                // Instance is the ordinal of the weekday in the month. "Third Thursday every
                // month" gives P1 = 3 and P2 = (int)olThursday = 16.
                case RecurrenceType_t.Repeat_on_mth_DayOfWeek_of_every_nth_month:
                    recurrencePatternBlob.RecurrencePeriod = a_Pattern.Interval;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter1 = a_Pattern.Instance;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter2 = (int)a_Pattern.DayOfWeekMask;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter3 = 0;
                    break;
                // "15th of every second month" gives Period 2 and P1 = 15.
                case RecurrenceType_t.Repeat_on_DayOfMonth_of_every_nth_month:
                    recurrencePatternBlob.RecurrencePeriod = a_Pattern.Interval;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter1 = a_Pattern.DayOfMonth;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter2 = 0;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter3 = 0;
                    break;
				// This is the only type that uses all three parameters; the month goes in
				// parameter 3.
				case RecurrenceType_t.Repeat_on_mth_DayOfWeek_in_Month_every_nth_year:
					recurrencePatternBlob.RecurrencePeriod = a_Pattern.Interval;
					recurrencePatternBlob.RecurrenceTypeSpecificParameter1 = a_Pattern.Instance;
					recurrencePatternBlob.RecurrenceTypeSpecificParameter2 = (int)a_Pattern.DayOfWeekMask;
					recurrencePatternBlob.RecurrenceTypeSpecificParameter3 = a_Pattern.MonthOfYear;
					break;
				// Unlike the yearly-by-weekday type above, the month goes in parameter 2. "Every
				// 25 December" gives P1 = 25 and P2 = 12.
				case RecurrenceType_t.Repeat_on_DayOfMonth_of_Month_every_nth_year:
                    recurrencePatternBlob.RecurrencePeriod = a_Pattern.Interval;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter1 = a_Pattern.DayOfMonth;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter2 = a_Pattern.MonthOfYear;
                    recurrencePatternBlob.RecurrenceTypeSpecificParameter3 = 0;
                    break;
                // No end condition is computed for an unknown type, so callers must handle a null
                // result.
                default:
                    Logger.WARNING("Unknown recurrance pattern type.");
                    return null;

            }
            switch (l_RecurrenceEndKind)
            {
                // Only the count is copied; EndAfterDate keeps its default.
                case RecurrenceEndKind_t.EndAfterOccurrences:
					recurrencePatternBlob.EndAfterNumberOfOccurrences = a_Pattern.Occurrences;

                    break;
                case RecurrenceEndKind_t.EndByDate:
                    // AdjustEndDate returns null for a null pattern or when anything inside it
                    // throws. In that case the unadjusted PatternEndDate is stored instead.
                    DateTime? l_PatternEndTime_TZ = AdjustEndDate(a_Pattern, timeZoneId);

                    if (!l_PatternEndTime_TZ.HasValue)
                    {
                        //fallback old behaviour
                        recurrencePatternBlob.EndAfterDate = a_Pattern.PatternEndDate;
                    }
                    else
                    {
                        recurrencePatternBlob.EndAfterDate = l_PatternEndTime_TZ.Value;
                    }

                    break;
            }
            return recurrencePatternBlob;
        }

        /// <summary>
        /// Builds the end moment of the last occurrence from three parts: the date part of
        /// PatternEndDate, the time of day of StartTime, and Duration in minutes. With StartTime
        /// 09:30 and Duration 90, the result is 11:00 on the end day. With StartTime 23:00 and
        /// Duration 120, it rolls over to 01:00 on the next day.
        /// </summary>
        protected static DateTime? AdjustEndDate(RecurrencePattern recurrencePattern, string timeZoneId)
        {
            if (recurrencePattern == null)
            {
                return null;
            }

            try
            {
                int duration = recurrencePattern.Duration;
                DateTime patternEndTime = recurrencePattern.PatternEndDate.Date + recurrencePattern.StartTime.TimeOfDay + TimeSpan.FromMinutes(duration);

                // Without a zone id the combined value is returned as it is, with no conversion.
                if (string.IsNullOrEmpty(timeZoneId))
                {
                    return patternEndTime;
                }

                // An unknown id makes FindSystemTimeZoneById throw. The catch below turns that
                // into a null result, so the caller falls back to the raw end date.
                TimeZoneInfo timezez = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
                if (timezez == null)
                {
                    return patternEndTime;
                }

				// The combined value is treated as UTC and shifted into the zone. In a zone one
				// hour ahead of UTC, 11:00 becomes 12:00.
				return TimeZoneInfo.ConvertTimeFromUtc(patternEndTime, timezez);

			}
			catch (Exception e)
            {
                // The exception is only logged; execution falls through to the null return.
                Logger.WARNING(e);
            }

            return null;
        }
        #region GetRecurrenceExceptions & Members
        /// <summary>
        /// Returns null when the pattern has no Exceptions collection; otherwise returns a list
        /// that may be empty. A deleted occurrence yields an entry with only OriginalDate and
        /// Cancelled set. An occurrence without an AppointmentItem yields no entry at all. For the
        /// others, each Changed* field is set only when the occurrence differs from
        /// a_referenceAppointment.
        /// </summary>
        public static List<RcldRecurrencePattern.RecurrenceException> GetRecurrenceExceptions(RecurrencePattern exchangePattern, CalendarSourceAppointment a_referenceAppointment)
        {
            Exceptions exchangeExceptions = exchangePattern.Exceptions;

            if (exchangeExceptions == null)
            {
                return null;
            }

            List<RcldRecurrencePattern.RecurrenceException> calExceptions = new List<RcldRecurrencePattern.RecurrenceException>();

            foreach (Microsoft.Office.Interop.Outlook.Exception exchangeException in exchangeExceptions)
            {
                if (exchangeException == null)
                {
                    continue;
                }

                // OriginalDate keeps only the date part and identifies which occurrence of the
                // series this entry overrides.
                RcldRecurrencePattern.RecurrenceException calException = new RcldRecurrencePattern.RecurrenceException()
                {
                    OriginalDate = exchangeException.OriginalDate.Date
                };

                // A deleted occurrence is released here because the continue skips the release at
                // the end of the loop.
                if (exchangeException.Deleted == true)
                {
                    calException.Cancelled = true;
                    calExceptions.Add(calException);

                    exchangeException.ReleaseSafe();
                    continue;
                }

                // This occurrence is dropped without a cancelled or changed entry.
                AppointmentItem exchangeAppointment = exchangeException.AppointmentItem;
                if (exchangeAppointment == null)
                {
                    exchangeException.ReleaseSafe();
                    continue;
                }


                if (exchangeAppointment.Subject != a_referenceAppointment.Subject)
                {
                    calException.ChangedSubject = exchangeAppointment.Subject;
                }

                if (exchangeAppointment.Location != a_referenceAppointment.Location)
                {
                    calException.ChangedLocation = exchangeAppointment.Location;
                }

                if (exchangeAppointment.AllDayEvent != a_referenceAppointment.AllDayEvent)
                {
                    calException.ChangedAllDayEvent = exchangeAppointment.AllDayEvent;
                }

                // The date is compared with the occurrence's own original date, while the time of
                // day is compared with the reference start time. A series at 09:00 with one
                // occurrence moved to 10:30 on the same day sets only ChangedStartTime_TZ to
                // 10:30.
                if (exchangeAppointment.StartInStartTimeZone.Date != exchangeException.OriginalDate.Date)
                {
                    calException.ChangedDate = exchangeAppointment.StartInStartTimeZone.Date;
                }

                if (exchangeAppointment.StartInStartTimeZone.TimeOfDay != a_referenceAppointment.StartTime.TimeOfDay)
                {
                    calException.ChangedStartTime_TZ = exchangeAppointment.StartInStartTimeZone.TimeOfDay;
                }

                // The time zone is read with the GetStartTimeZoneId extension and compared as a
                // plain string with the reference zone id.
                string recurrenceTimeZoneId = exchangeAppointment.GetStartTimeZoneId();
                if (recurrenceTimeZoneId != a_referenceAppointment.TimeZoneId)
                {
                    calException.ChangedTimezoneName = recurrenceTimeZoneId;
                }

                // Duration is in minutes. A 45-minute occurrence in a 60-minute series stores a
                // ChangedDuration of 45 minutes.
                if (exchangeAppointment.Duration != a_referenceAppointment.Duration)
                {
                    calException.ChangedDuration = TimeSpan.FromMinutes(exchangeAppointment.Duration);
                }

                // When the members differ, the complete recipient list of the occurrence is
                // stored, not only the added or removed people.
                List<CalendarMessageRecipient> exchangeRecipients = GetMembersList(exchangeAppointment);

                if (!exchangeRecipients.CompareMembers(a_referenceAppointment.MessageRecipients))
                {
                    calException.ChangedMembers = exchangeRecipients;
                }

                // Only the own conference guid is used, and only when the conference test
                // succeeds. It is recorded when the reference has no conference guid or a
                // different one. The other out values are discarded.
                if (IsXPhoneConference(exchangeAppointment, out Guid reccOwnConferenceGuid, out Guid reccOnConferenceOwnerGuid, out string reccOriginalEntryId, out int reccConferenceFlags, out string reccConferenceTextLanguage))
                {
                    if (a_referenceAppointment.ConferenceGuid.IsEmptyGuid || reccOwnConferenceGuid != a_referenceAppointment.ConferenceGuid.Guid)
                    {
                        calException.ChangedXPhoneMeeting = new ATGuid(reccOwnConferenceGuid);
                    }
                }

                // The response status is copied for every non-deleted exception, whether or not
                // any other field changed.
                calException.ResponseState = (int)exchangeAppointment.ResponseStatus;

                exchangeAppointment.ReleaseSafe();
                exchangeException.ReleaseSafe();

                calExceptions.Add(calException);
            }

            // The collection is released only after the loop, once every item has been released.
            ATMarshalHelper.ReleaseComObjectSafe(exchangeExceptions);

            return calExceptions;
        }

        /// <summary>
        /// Returns null for a null appointment, for an appointment with no recipients
        /// (GetMembersDictionary yields null when Count is below 1), or when an error occurs.
        /// Otherwise it returns the deduplicated recipients in dictionary enumeration order.
        /// </summary>
        public static List<CalendarMessageRecipient> GetMembersList(AppointmentItem a_Appointment)
        {
            if (a_Appointment == null)
            {
                return null;
            }

            try
            {
                Recipients recipientsList = a_Appointment.Recipients;
                Dictionary<string, CalendarMessageRecipient> recipientsDictionary = GetMembersDictionary(recipientsList);

                // The Recipients collection is released before the result is checked. The
                // dictionary holds converted values, not the COM objects themselves.
                recipientsList.ReleaseSafe();

                if (recipientsDictionary == null)
                {
                    return null;
                }

                if (recipientsDictionary.Values == null)
                {
                    return null;
                }

                return recipientsDictionary.Values.ToList();
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }

            return null;
        }

        /// <summary>
        /// ResolveAll runs first so that addresses are resolved before they are read. The
        /// dictionary is keyed by lower-cased e-mail address through TryAdd. Distribution lists are
        /// expanded into their members instead of being added as entries. Items that are not
        /// Recipient objects are released and skipped.
        /// </summary>
        public static Dictionary<string, CalendarMessageRecipient> GetMembersDictionary(Recipients a_recipients)
        {
            Recipients recipients = a_recipients;
            if (recipients == null)
            {
                return null;
            }

            Dictionary<string, CalendarMessageRecipient> calendarRecipients = new Dictionary<string, CalendarMessageRecipient>();

            recipients.ResolveAll();

            if (recipients.Count < 1)
            {
                return null;
            }

            foreach (object obj in recipients)
            {
                if (!(obj is Recipient recipient))
                {
                    obj.ReleaseSafe();
                    continue;
                }

                OlResponseStatus response = recipient.MeetingResponseStatus;


                bool flagIsResponse = false;
                // Bit 32 of the recipient flags marks the recipient with flagIsResponse, and such
                // a recipient is not added itself. The distribution-list check runs before that
                // test, so a flagged distribution list is still expanded.
                int recipientFlagsSafe = recipient.GetRecipientFlagsSafe();
                if ((recipientFlagsSafe & 32) != 0)
                {
                    flagIsResponse = true;
                }

                // The callback adds a distribution list's members into calendarRecipients. It
                // returns true in every case, including a null list or a failed expansion. When
                // GetDistributionListSafe reports true, the recipient is released and skipped, so
                // the list entry itself is never added.
                if (recipient.GetDistributionListSafe((exchangeDistributionList) =>
                {
                    if (exchangeDistributionList == null)
                    {
                        return true;
                    }

                    try
                    {
                        AddRecipients(exchangeDistributionList, calendarRecipients);
                    }
                    catch (Exception e)
                    {
                        Logger.ERROR(e);
                    }

                    return true;
                }))
                {
                    recipient.ReleaseSafe();
                    continue;
                }

                // Attendees who declined are left out. Three attendees with one decline give two
                // entries.
                if (!flagIsResponse && response != OlResponseStatus.olResponseDeclined)
                {
                    CalendarMessageRecipient calendarMessageRecipient = Convert(recipient);
                    if (calendarMessageRecipient != null)
                    {
                        TryAdd(calendarRecipients, calendarMessageRecipient);
                    }
                }

                recipient.ReleaseSafe();
            }

            return calendarRecipients;
        }

        /// <summary>
        /// Returns false for null arguments or when an exception occurs. Returns true when the list
        /// has no member collection. Otherwise returns the result of the AddressEntries overload.
        /// </summary>
        public static bool AddRecipients(ExchangeDistributionList distributionList, Dictionary<string, CalendarMessageRecipient> calRecipients)
        {
            if (distributionList == null)
            {
                return false;
            }

            if (calRecipients == null)
            {
                return false;
            }

            try
            {
                AddressEntries members = distributionList.GetExchangeDistributionListMembers();
                if (members == null)
                {
                    return true;
                }

                bool added = AddRecipients(members, calRecipients);

                members.ReleaseSafe();

                return added;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }

            return false;
        }

        /// <summary>
        /// Returns true for an empty collection or after every entry has been tried.
        /// Convert(AddressEntry) returns null for nested distribution lists and agent entries, so
        /// nested lists are not expanded any further.
        /// </summary>
        public static bool AddRecipients(AddressEntries addressEntries, Dictionary<string, CalendarMessageRecipient> calRecipients)
        {
            if (addressEntries == null)
            {
                return false;
            }

            if (calRecipients == null)
            {
                return false;
            }

            if (addressEntries.Count < 1)
            {
                return true;
            }

            try
            {
                foreach (object obj in addressEntries)
                {
                    if (obj == null)
                    {
                        continue;
                    }

                    // A non-null item that is not an AddressEntry becomes null here, and Convert
                    // then returns null for it.
                    AddressEntry addressEntry = obj as AddressEntry;
                    CalendarMessageRecipient calRecipient = Convert(addressEntry);

                    if (calRecipient != null)
                    {
                        TryAdd(calRecipients, calRecipient);
                    }

                    addressEntry.ReleaseSafe();
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }

            return false;
        }

        /// <summary>
        /// The first recipient seen for an address wins. If "A@x" is added first, a later "a@x"
        /// maps to the same lower-cased key and is ignored, yet the method still returns true. True
        /// therefore means the address is present, not that this call added it. False means the
        /// recipient was not stored: null input, no address, or an exception.
        /// </summary>
        protected static bool TryAdd(Dictionary<string, CalendarMessageRecipient> calRecipients, CalendarMessageRecipient recipient)
        {
            if (calRecipients == null)
            {
                return false;
            }

            if (recipient == null)
            {
                return false;
            }

            try
            {
                if (string.IsNullOrEmpty(recipient.EmailAddress))
                {
                    return false;
                }

                string addressLower = recipient.EmailAddress.ToLower();

                if (string.IsNullOrEmpty(addressLower))
                {
                    return false;
                }

                if (calRecipients.ContainsKey(addressLower))
                {
                    return true;
                }

                calRecipients.Add(addressLower, recipient);

                return true;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }

            return false;
        }

        /// <summary>
        /// Distribution-list and agent entries yield null. Exchange user and remote-user entries
        /// take their address from the ExchangeUser, and SmtpAddress falls back to that address
        /// when PrimarySmtpAddress is null. Any other entry type, or an Exchange entry whose
        /// GetExchangeUser returns null, uses the entry's own Address for both fields. Returns null
        /// after logging when reading throws.
        /// </summary>
        public static CalendarMessageRecipient Convert(AddressEntry addrEntry)
        {
            if (addrEntry == null)
            {
                return null;
            }

            try
            {
                bool isExchThisAddrType = false;
                switch (addrEntry.AddressEntryUserType)
                {
                    case OlAddressEntryUserType.olExchangeDistributionListAddressEntry:
                    case OlAddressEntryUserType.olExchangeAgentAddressEntry:
                        {
                            return null;
                        }
                    case OlAddressEntryUserType.olExchangeUserAddressEntry:
                    case OlAddressEntryUserType.olExchangeRemoteUserAddressEntry:
                        isExchThisAddrType = true;
                        break;
                }

                if (isExchThisAddrType)
                {
                    ExchangeUser exchangeUser = addrEntry.GetExchangeUser();

                    if (exchangeUser != null)
                    {
                        CalendarMessageRecipient calRecipient = new CalendarMessageRecipient()
                        {
                            DisplayName = addrEntry.Name,
                            EntryId = addrEntry.ID,
                            EmailAddress = exchangeUser.Address,
                            SmtpAddress = exchangeUser.PrimarySmtpAddress ?? exchangeUser.Address,
                            RecipientType = (int)addrEntry.AddressEntryUserType
                        };

                        exchangeUser.ReleaseSafe();

                        return calRecipient;
                    }
                }

                return new CalendarMessageRecipient()
                {
                    DisplayName = addrEntry.Name,
                    EntryId = addrEntry.ID,
                    EmailAddress = addrEntry.Address,
                    SmtpAddress = addrEntry.Address,
                    RecipientType = (int)addrEntry.AddressEntryUserType
                };
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }

            return null;
        }

        /// <summary>
        /// Both address fields come from GetSmtpAddressSafe, so TryAdd keys direct recipients by
        /// that value. Expanded Exchange entries are keyed by exchangeUser.Address instead. The
        /// same person reached by both paths therefore collapses only when those two strings match,
        /// ignoring case.
        /// </summary>
        public static CalendarMessageRecipient Convert(Recipient recipient)
        {
            if (recipient == null)
            {
                return null;
            }

            try
            {
                string recipientSmtp = recipient.GetSmtpAddressSafe();
                return new CalendarMessageRecipient()
                {
                    DisplayName = recipient.Name,
                    EntryId = recipient.EntryID,
                    EmailAddress = recipientSmtp,
                    SmtpAddress = recipientSmtp,
                    RecipientType = recipient.Type
                };
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }

            return null;
        }
        #endregion GetRecurrenceExceptions & Members
        /// <summary>
        /// Each access returns Log.Write again, so every call logs through whatever that currently
        /// returns.
        /// </summary>
        protected static IATLog Logger
        {
            get
            {
                return Log.Write;
            }
        }
        /// <summary>
        /// Accepts a mask with exactly one bit set. The bit position equals the DayOfWeek value,
        /// from Sunday = 0 to Saturday = 6. For example, olWednesday = 8 = 1 &lt;&lt; 3 maps to
        /// Wednesday. A mask of 0, or a combined mask such as 2 | 8 = 10, matches no day and throws
        /// ArgumentException.
        /// </summary>
        public static DayOfWeek ToDayOfWeek(OlDaysOfWeek a_DowMask)
        {
            for (DayOfWeek dow = DayOfWeek.Sunday; dow <= DayOfWeek.Saturday; dow++)
            {
                if ((int)a_DowMask == (1 << (int)dow))
                {
                    return dow;
                }
            }
            throw new ArgumentException("Cannot convert multiple selected DaysOfWeek to single DayOfWeek.", "a_DowMask");
        }

        /// <summary>
        /// All out values are reset first, so a null appointment or missing UserProperties returns
        /// false with empty outputs. Each of the five named user properties is read only when its
        /// type matches; otherwise it is ignored. Returns true only when the x-c4bisconference flag
        /// is true and a non-empty conference guid was found. Guid.Parse throws FormatException on
        /// malformed text, and that exception is not caught here.
        /// </summary>
        public static bool IsXPhoneConference(AppointmentItem a_Appointment,
            out Guid ConferenceGuid, out Guid ConferenceOwnerGuid,
            out string OriginalEntryId,
            out int ConferenceFlags,
            out string ConferenceTextLanguage)
        {
            bool conferenceFlags = false;
            ConferenceGuid = Guid.Empty;
            ConferenceOwnerGuid = Guid.Empty;
            OriginalEntryId = null;
            ConferenceFlags = 0;
            ConferenceTextLanguage = null;

            if (a_Appointment == null)
            {
                return conferenceFlags;
            }

            UserProperties userProperties = a_Appointment.UserProperties;
            if (userProperties == null)
            {
                return conferenceFlags;
            }

            // Each property is released after it is examined, and the collection is released after
            // the loop.
            foreach (UserProperty property in userProperties)
            {
                switch (property.Name)
                {
                    case "x-c4bisconference":
                        {
                            if (property.Type != OlUserPropertyType.olYesNo)
                            {
                                break;
                            }
                            conferenceFlags = (bool)property.Value;
                        }
                        break;

                    case "x-c4bconferenceguid":
                        {
                            if (property.Type != OlUserPropertyType.olText)
                            {
                                break;
                            }
                            ConferenceGuid = Guid.Parse((string)property.Value);
                        }
                        break;

                    case "x-c4bconferenceownerguid":
                        {
                            if (property.Type != OlUserPropertyType.olText)
                            {
                                break;
                            }
                            ConferenceOwnerGuid = Guid.Parse((string)property.Value);
                        }
                        break;

                    case "x-c4boriginalentryid":
                        {
                            if (property.Type != OlUserPropertyType.olText)
                            {
                                break;
                            }
                            OriginalEntryId = (string)property.Value;
                        }
                        break;

                    case "x-c4bconferencetextlanguage":
                        {
                            if (property.Type != OlUserPropertyType.olText)
                            {
                                break;
                            }
                            ConferenceTextLanguage = (string)property.Value;
                        }
                        break;
                }

                property.ReleaseSafe();
            }

            ATMarshalHelper.ReleaseComObjectSafe(userProperties);

            return (conferenceFlags && ConferenceGuid != Guid.Empty);
        }
    }

    /// <summary>
    /// Converts between DateTime and whole minutes counted from ExchangeEpoch.
    /// </summary>
    public static class ExchangeConversion
    {
        public static readonly DateTime ExchangeEpoch = new DateTime(1601, 1, 1);
        public static readonly DateTime ExchangeMaxDate = new DateTime(4501, 1, 1);

        /// <summary>
        /// The minutes are added to ExchangeEpoch and the given kind is stamped on the result
        /// without any conversion. For example, 1440 minutes is one day after the epoch.
        /// </summary>
        public static DateTime MinutesSinceEpochToDateTime(uint minutes, DateTimeKind kind = DateTimeKind.Unspecified)
        {
            return DateTime.SpecifyKind(ExchangeEpoch.AddMinutes(minutes), kind);
        }

        /// <summary>
        /// convert Datetime to minutes since epoche
        /// </summary>
        public static uint ToMinutesSinceEpoch(DateTime dt)
        {
            // The cast drops fractional minutes, so a value 90 seconds after the epoch gives 1.
            return ((uint)(dt - ExchangeEpoch).TotalMinutes);
        }
    }
}
