/*
 * Converts the Redemption recurrence data of an Outlook appointment into the sync layer's own
 * recurrence types, and reads conference metadata from appointments. GetRecurrencePatternBlob
 * classifies the pattern through GetRecurrenceType, then fills a blob whose period and three
 * generic parameter slots mean different things per type. GetRecurrenceExceptions walks the
 * pattern's exceptions and records, for each occurrence, only what differs from a reference
 * appointment, using IsXPhoneConference for the conference GUID. IsXPhoneConference reads user
 * properties first and falls back to a text blob in a named MAPI property, which two string
 * helpers scan. CalculateClipUtc widens an appointment's UTC span to cover the series end and
 * every non-deleted exception.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Redemption64CALBEREL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using XpClientSyncOutlook.Redemption;

namespace XpClientSyncOutlook.Redemption
{
    /// <summary>
    /// Holds no instance state, because every member is static; the only shared member is the
    /// Logger accessor.
    /// </summary>
    public class RecurrencePatternConverter
    {
        /// <summary>
        /// Builds the blob in two stages. The initializer casts the end kind and calendar type
        /// through byte, so each target member gets the source member with the same numeric value.
        /// FirstDayOfWeek goes through ToDayOfWeek, which throws ArgumentException unless exactly
        /// one day bit is set. GetRecurrenceType throws NotSupportedException for unmapped types,
        /// so the blob is never returned half-built.
        /// </summary>
        public static RecurrencePatternBlob_t GetRecurrencePatternBlob(RDORecurrencePattern a_Pattern)
        {
            RecurrencePatternBlob_t retVal = new RecurrencePatternBlob_t
            {
                RecurrenceType = GetRecurrenceType(a_Pattern),
                RecurrenceEndKind = (RecurrenceEndKind_t)(byte)a_Pattern.PatternEndKind,
                CalendarType = (CalendarType_t)(byte)a_Pattern.CalendarType,
                FirstDayOfWeek = ToDayOfWeek(a_Pattern.FirstDayOfWeek)
            };

            // The switch decides what the three generic parameter slots mean, and it zeroes the
            // unused ones. Example: "second Tuesday of March, every year" puts Instance 2 in
            // Parameter1 and the Tuesday mask 4 (1 << 2, as in ToDayOfWeek's mapping) in
            // Parameter2. It puts month 3 in Parameter3, and RecurrencePeriod is taken from
            // Interval.
            switch (retVal.RecurrenceType)
            {
                // A non-recurring type leaves every numeric field at zero, including the period.
                case RecurrenceType_t.No_Recurrence:
                    retVal.RecurrencePeriod = 0;
                    retVal.RecurrenceTypeSpecificParameter1 = 0;
                    retVal.RecurrenceTypeSpecificParameter2 = 0;
                    retVal.RecurrenceTypeSpecificParameter3 = 0;
                    break;
                case RecurrenceType_t.Repeat_every_nth_day:
                    retVal.RecurrencePeriod = a_Pattern.Interval;
                    retVal.RecurrenceTypeSpecificParameter1 = 0;
                    retVal.RecurrenceTypeSpecificParameter2 = 0;
                    retVal.RecurrenceTypeSpecificParameter3 = 0;
                    break;
                // A working-day series carries its day mask in Parameter1, the same as the weekly
                // case. GetRecurrenceType produces this type only from a daily pattern whose mask
                // is exactly Monday to Friday.
                case RecurrenceType_t.Repeat_every_workingday:
                    retVal.RecurrencePeriod = a_Pattern.Interval;
                    retVal.RecurrenceTypeSpecificParameter1 = (int)a_Pattern.DayOfWeekMask;
                    retVal.RecurrenceTypeSpecificParameter2 = 0;
                    retVal.RecurrenceTypeSpecificParameter3 = 0;
                    break;
                case RecurrenceType_t.Repeat_on_DaysOfWeek_of_every_nth_week:
                    retVal.RecurrencePeriod = a_Pattern.Interval;
                    retVal.RecurrenceTypeSpecificParameter1 = (int)a_Pattern.DayOfWeekMask;
                    retVal.RecurrenceTypeSpecificParameter2 = 0;
                    retVal.RecurrenceTypeSpecificParameter3 = 0;
                    break;
                // Here Parameter1 is the ordinal week taken from Instance, and Parameter2 is the
                // day mask. The monthly-by-date case below puts the day of month in Parameter1
                // instead, so a slot's meaning always depends on the type.
                case RecurrenceType_t.Repeat_on_mth_DayOfWeek_of_every_nth_month:
                    retVal.RecurrencePeriod = a_Pattern.Interval;
                    retVal.RecurrenceTypeSpecificParameter1 = a_Pattern.Instance;
                    retVal.RecurrenceTypeSpecificParameter2 = (int)a_Pattern.DayOfWeekMask;
                    retVal.RecurrenceTypeSpecificParameter3 = 0;
                    break;
                case RecurrenceType_t.Repeat_on_DayOfMonth_of_every_nth_month:
                    retVal.RecurrencePeriod = a_Pattern.Interval;
                    retVal.RecurrenceTypeSpecificParameter1 = a_Pattern.DayOfMonth;
                    retVal.RecurrenceTypeSpecificParameter2 = 0;
                    retVal.RecurrenceTypeSpecificParameter3 = 0;
                    break;
                case RecurrenceType_t.Repeat_on_mth_DayOfWeek_in_Month_every_nth_year:
                    retVal.RecurrencePeriod = a_Pattern.Interval;
                    retVal.RecurrenceTypeSpecificParameter1 = a_Pattern.Instance;
                    retVal.RecurrenceTypeSpecificParameter2 = (int)a_Pattern.DayOfWeekMask;
                    retVal.RecurrenceTypeSpecificParameter3 = a_Pattern.MonthOfYear;
                    break;
                // Yearly-by-date stores the month in Parameter2, while yearly-by-weekday stores it
                // in Parameter3. Readers of the blob must switch on the type in the same way.
                case RecurrenceType_t.Repeat_on_DayOfMonth_of_Month_every_nth_year:
                    retVal.RecurrencePeriod = a_Pattern.Interval;
                    retVal.RecurrenceTypeSpecificParameter1 = a_Pattern.DayOfMonth;
                    retVal.RecurrenceTypeSpecificParameter2 = a_Pattern.MonthOfYear;
                    retVal.RecurrenceTypeSpecificParameter3 = 0;
                    break;
                // Reached only if GetRecurrenceType yields a value that has no case above.
                default:
                    throw new NotSupportedException();
            }

            // Only the end field that matches the end kind is written. For a series that never
            // ends, both end fields keep the blob's defaults, and RecurrenceEndKind already
            // records which case applies.
            switch (a_Pattern.PatternEndKind)
            {
                case rdoRecurrenceEndKind.rekEndAfterOccurrences: retVal.EndAfterNumberOfOccurrences = a_Pattern.Occurrences; break;
                case rdoRecurrenceEndKind.rekEndByDate: retVal.EndAfterDate = a_Pattern.PatternEndDate; break;
            }

            return retVal;
        }

        /// <summary>
        /// Returns null rather than an empty list when the pattern has no exception collection, so
        /// a caller must handle null separately from "no exceptions". Each exception is keyed by
        /// the date part of its original occurrence. Each Changed* field is set only when the
        /// exception differs from a_referenceAppointment, so an unchanged aspect keeps its default.
        /// </summary>
        public static List<RecurrenceException> GetRecurrenceExceptions(RDORecurrencePattern exchangePattern, CalendarSourceAppointment a_referenceAppointment)
        {
            RDOExceptions excList = exchangePattern.Exceptions;
            if (excList != null) // null can happen
            {
                List<RecurrenceException> res = new List<RecurrenceException>();

                // Each RDOException is released after its data has been copied, and the collection
                // is released once the loop ends.
                foreach (RDOException ex in excList)
                {
                    RecurrenceException redempEx = new RecurrenceException
                    {
                        OriginalDate = ex.OriginalDate.Date,
                    };

                    // A deleted occurrence is still added to the result with Cancelled set. It
                    // still runs through the comparisons below if it exposes an item.
                    if (ex.Deleted)
                        redempEx.Cancelled = true;

                    // using subject/location properties as specific overrides.
                    if (ex.OverrideSubject)
                        redempEx.ChangedSubject = ex.ModifiedSubject;
                    if (ex.OverrideLocation)
                        redempEx.ChangedLocation = ex.ModifiedLocation;

                    // this is what we understood from Redemption support.
                    if (ex.Item is IRDOAppointmentItem)
                    {
                        // The check above tests the interface, while this cast targets the class
                        // type.
                        RDOAppointmentItem appEx = (RDOAppointmentItem)ex.Item;

                        // When the full item is available, its subject and location replace the
                        // Modified* values taken above, but only if they differ from the series.
                        if (appEx.Subject != a_referenceAppointment.Subject)
                        {
                            redempEx.ChangedSubject = appEx.Subject;
                        }
                        if (appEx.Location != a_referenceAppointment.Location)
                        {
                            redempEx.ChangedLocation = appEx.Location;
                        }

                        if (appEx.AllDayEvent != a_referenceAppointment.AllDayEvent)
                        {
                            redempEx.ChangedAllDayEvent = appEx.AllDayEvent;
                        }

                        // A date change is measured against the original occurrence date, while
                        // the time change below is measured against the series start time.
                        // Example: an occurrence moved from Monday 09:00 to Tuesday 09:00 sets
                        // only ChangedDate.
                        if (appEx.StartInStartTimeZone.Date != ex.OriginalDate.Date)
                        {
                            redempEx.ChangedDate = appEx.StartInStartTimeZone.Date;
                        }

                        if (appEx.StartInStartTimeZone.TimeOfDay != a_referenceAppointment.StartTime.TimeOfDay)
                        {
                            redempEx.ChangedStartTime_TZ = appEx.StartInStartTimeZone.TimeOfDay;
                        }

                        // Compares time zones as identifier strings, so any difference in the
                        // returned ID counts as a change.
                        string TimeZone = appEx.GetStartTimeZoneId();
                        if (TimeZone != a_referenceAppointment.TimeZoneId)
                        {
                            redempEx.ChangedTimezoneName = TimeZone;
                        }

                        // Both durations are in minutes; the value is turned into a TimeSpan only
                        // for storage.
                        if (appEx.Duration != a_referenceAppointment.Duration)
                        {
                            redempEx.ChangedDuration = TimeSpan.FromMinutes(appEx.Duration);
                        }

                        List<CalendarMessageRecipient> MemberList = appEx.GetMembersList(Logger);
                        if (!CompareMemberLists(MemberList, a_referenceAppointment.MessageRecipients))
                            redempEx.ChangedMembers = MemberList;

                        // Only the conference GUID output is used. An exception is marked as a
                        // changed conference when the series has no GUID or a different one.
                        if (IsXPhoneConference(appEx, out Guid ConferenceGuid, out _, out _, out _, out _))
                        {
                            if (a_referenceAppointment.ConferenceGuid.IsEmptyGuid || ConferenceGuid != a_referenceAppointment.ConferenceGuid.Guid)
                            {
                                redempEx.ChangedXPhoneMeeting = new ATGuid(ConferenceGuid);
                            }
                        }

                        // response state
                        redempEx.ResponseState = (int)appEx.ResponseStatus;

                        // Only this branch obtains the appointment wrapper, so it is released
                        // here; the RDOException itself is released after both branches.
                        Marshal.ReleaseComObject(appEx);
                    }
                    else if (ex.StartDateTime != ExchangeConversion.ExchangeMaxDate)
                    {
                        // rely on the 'timed event' exception-info entities instead, since they won't insist on loading all data.
                        if (ex.StartDateTime.Date != ex.OriginalDate.Date)
                        {
                            // Without the item, only date, start time and duration can be derived;
                            // subject, location, members and response state stay unset.
                            redempEx.ChangedDate = ex.StartDateTime.Date;
                        }

                        if (ex.StartDateTime.TimeOfDay != a_referenceAppointment.StartTime.TimeOfDay)
                        {
                            redempEx.ChangedStartTime_TZ = ex.StartDateTime.TimeOfDay;
                        }

                        // ExchangeMaxDate marks an unset end, and only a real end yields a
                        // duration. Example: a 10:00 start and an 11:30 end give 90 minutes, which
                        // is recorded only if the series duration is not 90.
                        if (ex.EndDateTime != ExchangeConversion.ExchangeMaxDate)
                        {
                            TimeSpan EndMinusStart = ex.EndDateTime - ex.StartDateTime;
                            if (EndMinusStart != TimeSpan.FromMinutes(a_referenceAppointment.Duration))
                            {
                                redempEx.ChangedDuration = EndMinusStart;
                            }
                        }
                    }

                    // the exceptions item itself needs to be released - otherwise there is a memory leak.
                    Marshal.ReleaseComObject(ex);

                    res.Add(redempEx);
                }

                Marshal.ReleaseComObject(excList);

                return res;
            }

            return null;
        }

        /// <summary>
        /// A daily pattern is split by its day mask: exactly Monday to Friday means every working
        /// day, and an empty mask means every n days. Any other mask is treated as weekly on those
        /// days. Recurrence types without a case throw NotSupportedException, with the pattern's
        /// description in the message.
        /// </summary>
        public static RecurrenceType_t GetRecurrenceType(RDORecurrencePattern pattern)
        {
            switch (pattern.RecurrenceType)
            {
                case rdoRecurrenceType.olRecursDaily:
                {
                    // The working-day test must run first, because that mask is also non-zero and
                    // would otherwise be classified as weekly.
                    if (pattern.DayOfWeekMask == (rdoDaysOfWeek.olMonday | rdoDaysOfWeek.olTuesday | rdoDaysOfWeek.olWednesday | rdoDaysOfWeek.olThursday | rdoDaysOfWeek.olFriday))
                        return RecurrenceType_t.Repeat_every_workingday;
                    if (pattern.DayOfWeekMask == 0)
                        return RecurrenceType_t.Repeat_every_nth_day;
                    if (pattern.DayOfWeekMask != 0)
                        return RecurrenceType_t.Repeat_on_DaysOfWeek_of_every_nth_week;
                    else break;
                }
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

            throw new NotSupportedException("Recurrence pattern '" + pattern.Description + "' not supported");
        }

        /// <summary>
        /// True only when the mask equals one of the seven single bits. Example: 4 returns true,
        /// while 5 (two bits) and 0 return false.
        /// </summary>
        public static bool IsExactlyOneDaySelected(rdoDaysOfWeek a_DOWmask)
        {
            for (int i = 0; i < 7; i++)
            {
                if (a_DOWmask == (rdoDaysOfWeek)(1 << i))
                    return true;
            }

            return false;
        }

        public static bool CompareMemberLists(
            IList<CalendarMessageRecipient> a_list1,
            IList<CalendarMessageRecipient> a_list2)
        {
            return false;
        }

        /// <summary>
        /// Returns true only when the conference flag is true and a non-empty conference GUID was
        /// found. All outputs start empty, so absent data yields defaults. The blob fallback runs
        /// only when user properties gave no GUID. It then overwrites the GUIDs, entry ID and
        /// language, and it can set the flag to true but never back to false.
        /// </summary>
        public static bool IsXPhoneConference(IRDOMail a_Appointment, out Guid ConferenceGuid, out Guid ConferenceOwnerGuid, out string OriginalEntryId, out int ConferenceFlags, out string ConferenceTextLanguage)
        {
            bool ConferenceFound = false;
            ConferenceGuid = Guid.Empty;
            ConferenceOwnerGuid = Guid.Empty;
            OriginalEntryId = null;
            ConferenceFlags = 0;
            ConferenceTextLanguage = null;

            RDOUserProperties UserProperties = a_Appointment?.UserProperties;
            if (UserProperties != null)
            {
                foreach (IRDOUserProperty property in UserProperties)
                {
                    switch (property.Name)
                    {
                        case "x-c4bisconference":
                            // Each property is used only when its declared type matches; a
                            // mismatch leaves the initial value. Guid.Parse throws FormatException
                            // for text that is not a GUID, and that exception reaches the caller.
                            if (property.Type == rdoUserPropertyType.olYesNo)
                                ConferenceFound = (bool)property.Value;
                            break;
                        case "x-c4bconferenceguid":
                            if (property.Type == rdoUserPropertyType.olText)
                                ConferenceGuid = Guid.Parse((string)property.Value);
                            break;
                        case "x-c4bconferenceownerguid":
                            if (property.Type == rdoUserPropertyType.olText)
                                ConferenceOwnerGuid = Guid.Parse((string)property.Value);
                            break;
                        case "x-c4boriginalentryid":
                            if (property.Type == rdoUserPropertyType.olText)
                                OriginalEntryId = (string)property.Value;
                            break;
                        case "x-c4bconferencetextlanguage":
                            if (property.Type == rdoUserPropertyType.olText)
                                ConferenceTextLanguage = (string)property.Value;
                            break;
                    }
                    // Each property is released as soon as it has been examined, whether or not
                    // its name matched.
                    Marshal.ReleaseComObject(property);
                }
                Marshal.ReleaseComObject(UserProperties);
            }

            if (ConferenceGuid == Guid.Empty)
            {
                try
                {
                    // Falls keine UserProperties vorhanden sind, versuche die globalen MAPI-Properties
                    if (a_Appointment != null)
                    {
                        // Reads a named string property by its MAPI schema name inside the try
                        // block, so any lookup failure is swallowed. The value may be a string or
                        // another object, in which case its ToString text is used.
                        var findProperty = a_Appointment["http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/cecp-a1b2c3d4-e5f6-7890-abcd-ef1234567890"];
                        string blob = findProperty as string;
                        if (string.IsNullOrEmpty(blob))
                        {
                            blob = findProperty?.ToString();
                        }

                        if (!string.IsNullOrEmpty(blob))
                        {
                            // The blob is scanned as flat text for "name":"value" pairs rather
                            // than parsed as JSON. A missing GUID key therefore yields Guid.Empty,
                            // and a missing text key yields null.
                            ConferenceGuid = TryParseGuidFromBlob(blob, "x-c4bconferenceguid");
                            ConferenceOwnerGuid = TryParseGuidFromBlob(blob, "x-c4bconferenceownerguid");
                            OriginalEntryId = TryGetValueFromBlob(blob, "x-c4boriginalentryid");
                            ConferenceTextLanguage = TryGetValueFromBlob(blob, "x-c4bconferencetextlanguage");
                            // The flag counts only when its text equals true in any letter case. A
                            // missing key returns null and fails the comparison.
                            if (string.Equals(TryGetValueFromBlob(blob, "x-c4bisconference"), "true", StringComparison.OrdinalIgnoreCase))
                            {
                                ConferenceFound = true;
                            }
                        }
                    }
                }
                catch
                {
                    // Untaugliches Lesen von Properties ignorieren
                }
            }

            // A found flag without a GUID, or a GUID without the flag, both return false, even
            // though the out values stay filled.
            return ConferenceFound && ConferenceGuid != Guid.Empty;
        }

        /// <summary>
        /// Resolves to ATLog.Write on every access; it is the logger handed to GetMembersList.
        /// </summary>
        protected static IATLog Logger => ATLog.Write;

        /// <summary>
        /// Returns a UTC span covering the whole series. The start is the first occurrence's start,
        /// or any earlier exception. The end is computed from the pattern, or is DateTime.MaxValue
        /// for an open series, and any later exception widens it. A non-recurring appointment, or
        /// one without a pattern, returns its own start and end. Otherwise the finally block
        /// releases the pattern and exception list, including ones the caller passed in, so a
        /// caller must not use them afterwards.
        /// </summary>
        public static (System.DateTime ClipStartUtc, System.DateTime ClipEndUtc) CalculateClipUtc(IRDOAppointmentItem a_Appointment, IRDORecurrencePattern a_pattern = null, RDOExceptions a_exceptions = null)
        {
            if (!a_Appointment.IsRecurring)
            {
                return (a_Appointment.StartUTC, a_Appointment.EndUTC);
            }

            if (a_pattern == null)
            {
                a_pattern = a_Appointment.GetRecurrencePattern();
                if (a_pattern == null)
                {
                    // no pattern available
                    return (a_Appointment.StartUTC, a_Appointment.EndUTC);
                }
            }
            if (a_exceptions == null)
            {
                a_exceptions = a_pattern.Exceptions;
            }

            try
            {
                DateTime clipStartUTC = a_Appointment.StartUTC;
                DateTime clipEndUTC = a_Appointment.EndUTC;

                // Both end kinds take the local date of PatternEndDate, add the pattern's start
                // time of day and its duration, and convert the result through the start time
                // zone. Example: end date D, start 09:00 and 60 minutes give D 10:00 local, which
                // is then converted to UTC.
                switch (a_pattern.PatternEndKind)
                {
                    case rdoRecurrenceEndKind.rekEndAfterOccurrences:
                        {
                            RDOTimeZone startTimeZone = a_Appointment.StartTimeZone;
                            clipEndUTC = startTimeZone.LocalTimeToUTC(
                                a_pattern.PatternEndDate.Date + a_pattern.StartTime.TimeOfDay + TimeSpan.FromMinutes(a_pattern.Duration));
                            Marshal.ReleaseComObject(startTimeZone);
                            break;
                        }
                    case rdoRecurrenceEndKind.rekEndByDate:
                        {
                            RDOTimeZone startTimeZone = a_Appointment.StartTimeZone;
                            clipEndUTC = startTimeZone.LocalTimeToUTC(
                                a_pattern.PatternEndDate.Date + a_pattern.StartTime.TimeOfDay + TimeSpan.FromMinutes(a_pattern.Duration));
                            Marshal.ReleaseComObject(startTimeZone);
                            break;
                        }
                    case rdoRecurrenceEndKind.rekEndNever:
                        {
                            // MaxValue stands for an open end, so no exception can raise it
                            // further.
                            clipEndUTC = DateTime.MaxValue;
                            break;
                        }
                }

                if (a_exceptions != null)
                {
                    foreach (RDOException excEntry in a_exceptions)
                    {
                        // Deleted occurrences do not affect the span, but they are still released
                        // below.
                        if (!excEntry.Deleted)
                        {
                            // With the item, its UTC times are used directly. Without it, the
                            // exception's local start and end are converted through the
                            // appointment's start and end time zones respectively.
                            if (excEntry.Item is IRDOAppointmentItem excAppointment)
                            {
                                DateTime StartDateUtc = excAppointment.StartUTC;
                                DateTime EndDateUtc = excAppointment.EndUTC;

                                if (StartDateUtc < clipStartUTC)
                                    clipStartUTC = StartDateUtc;

                                if (EndDateUtc > clipEndUTC)
                                    clipEndUTC = EndDateUtc;

                                Marshal.ReleaseComObject(excAppointment);
                            }
                            else
                            {
                                RDOTimeZone startTimeZone = a_Appointment.StartTimeZone;
                                DateTime StartDateUtc = startTimeZone.LocalTimeToUTC(excEntry.StartDateTime);
                                Marshal.ReleaseComObject(startTimeZone);

                                if (StartDateUtc < clipStartUTC)
                                {
                                    clipStartUTC = StartDateUtc;
                                }

                                RDOTimeZone endTimeZone = a_Appointment.EndTimeZone;
                                DateTime EndDateUtc = endTimeZone.LocalTimeToUTC(excEntry.EndDateTime);
                                Marshal.ReleaseComObject(endTimeZone);

                                if (EndDateUtc > clipEndUTC)
                                {
                                    clipEndUTC = EndDateUtc;
                                }
                            }
                        }

                        Marshal.ReleaseComObject(excEntry);
                    }
                }

                return (clipStartUTC, clipEndUTC);
            }
            finally
            {
                SyncExtensions.ReleaseComObjectSafe(a_exceptions);
                SyncExtensions.ReleaseComObjectSafe(a_pattern);
            }
        }

        /// <summary>
        /// Maps a single-bit mask to DayOfWeek, with the bit position equal to the enum value.
        /// Example: mask 2 is 1 &lt;&lt; 1, which gives Monday. A zero mask or a mask with several
        /// bits throws ArgumentException.
        /// </summary>
        private static System.DayOfWeek ToDayOfWeek(rdoDaysOfWeek a_DowMask)
        {
            for (System.DayOfWeek dow = System.DayOfWeek.Sunday; dow <= System.DayOfWeek.Saturday; dow++)
            {
                if (a_DowMask == (rdoDaysOfWeek)(1 << (int)dow))
                    return dow;
            }

            throw new ArgumentException("Cannot convert multiple selected DaysOfWeek to single DayOfWeek.", nameof(a_DowMask));
        }

        /// <summary>
        /// Finds the first "name":" occurrence, matched ordinally with no spaces allowed around the
        /// colon. It returns the text up to the next double quote, so a value cannot contain a
        /// quote, and any failure yields null. Example: for the key x-c4boriginalentryid,
        /// "x-c4boriginalentryid":"ABC" returns ABC.
        /// </summary>
        private static string TryGetValueFromBlob(string blob, string propertyName)
        {
            try
            {
                var pattern = "\"" + propertyName + "\":\"";
                int startIndex = blob.IndexOf(pattern, StringComparison.Ordinal);
                if (startIndex < 0) return null;

                int valueStart = startIndex + pattern.Length;
                int valueEnd = blob.IndexOf('"', valueStart);
                if (valueEnd < 0) return null;

                return blob.Substring(valueStart, valueEnd - valueStart);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns Guid.Empty for a missing, empty or malformed value, so the caller's later
        /// Guid.Empty check treats all three cases alike.
        /// </summary>
        private static Guid TryParseGuidFromBlob(string blob, string propertyName)
        {
            string value = TryGetValueFromBlob(blob, propertyName);
            return !string.IsNullOrEmpty(value) && Guid.TryParse(value, out Guid g) ? g : Guid.Empty;
        }
    }
}
