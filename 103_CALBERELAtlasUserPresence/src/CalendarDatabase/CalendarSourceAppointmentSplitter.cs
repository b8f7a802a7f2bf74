using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.Atlas.UserPresence.CalendarDatabase
{
    public static class CalendarSourceAppointmentSplitter
    {
        /// <summary>
        /// Loop bound for recurrence expansion: the expansion stops once a regular occurrence date
        /// passes this value, so a pattern with no end date or count still terminates.
        /// </summary>
        public static readonly DateTime END_OF_TIME = new DateTime(year: 4501, month: 1, day: 1);

        /// <summary>
        /// This splits the passed list of CalendarSourceAppointments. 
        /// - If the item is a recurring item, several items are returned (one for each recurrence of the original one)
        /// - If the item is not recurring, the input is returned (unchanged)
        /// NOTE: This method calls Enumerate() for the items in the passed IEnumerable. No exceptions are caught.
        ///       All exceptions from Enumerate() are passed to the caller.
        /// </summary>
        /// <param name="a_srcList">List of CalendarSourceAppointed that might be recurring, such as a query result from the CalendarManager</param>
        /// <param name="a_earliest_utc">Earliest time that we are interested in, such as easrliest time in the sender's query</param>
        /// <param name="a_latest_utc">Latest time that we are interested in, such as latest time in the sender's query</param>
        /// <param name="a_changeToUtc">If true, the start and end time of the results will be in UTC, otherwise expressed in the input item's timezone.</param>
        /// <param name="a_includeRecipients">true=create a deep copy (otherwise shallow copy)</param>
        /// <param name="a_maxSplit">How many items should be returned? NOTE: This may or may not actually limit the number of times that the method performs recurrence calculations!</param>
        /// <param name="a_timezoneCache">Dictionary that caches timezone-id --> timezone-info</param>
        /// <param name="a_calendarCache">Dictionary that caches calendar-type --> calendar</param>
        public static List<CalendarSourceAppointment> Split(IEnumerable<CalendarSourceAppointment> a_srcList, DateTime a_earliest_utc, DateTime a_latest_utc, bool a_changeToUtc = true, bool a_includeRecipients = true, int a_maxSplit = 99, IDictionary<string, TimeZoneInfo> a_timezoneCache = null, IDictionary<CalendarType_t, System.Globalization.Calendar> a_calendarCache = null)
        {
            // Results from all source items are appended in input order; the per-item limit does
            // not cap the total.
            List<CalendarSourceAppointment> splitList = new List<CalendarSourceAppointment>();
            if (a_srcList == null)
                return splitList;

            IDictionary<string, TimeZoneInfo> localTimezoneCache = a_timezoneCache ?? new Dictionary<string, TimeZoneInfo>();
            IDictionary<CalendarType_t, System.Globalization.Calendar> localCalendarCache = a_calendarCache ?? new Dictionary<CalendarType_t, System.Globalization.Calendar>();

            foreach (var srcItem in a_srcList)
            {
                // The counter restarts for each source item, so a_maxSplit limits occurrences per
                // appointment, not across the list.
                int splitCount = 0;
                foreach (var splitItem in Enumerate(srcItem, a_earliest_utc, a_latest_utc, a_changeToUtc, a_includeRecipients, localTimezoneCache, localCalendarCache))
                {
                    // Breaking here also disposes the Enumerate iterator, so no further recurrence
                    // dates are calculated for this item.
                    if ((++splitCount) > a_maxSplit)
                        break;
                    splitList.Add(splitItem);
                }
            }
            return splitList;
        }

        /// <summary>
        /// Identical to Split(), but does not throw exceptions. Tolerates bad appointments.
        /// </summary>
        public static List<CalendarSourceAppointment> TrySplit(IEnumerable<CalendarSourceAppointment> a_srcList, DateTime a_earliest_utc, DateTime a_latest_utc, bool a_changeToUtc = true, bool a_includeRecipients = true, int a_maxSplit = 99, IDictionary<string, TimeZoneInfo> a_timezoneCache = null, IDictionary<CalendarType_t, System.Globalization.Calendar> a_calendarCache = null)
        {
            List<CalendarSourceAppointment> splitList = new List<CalendarSourceAppointment>();
            if (a_srcList == null)
                return splitList;

            IDictionary<string, TimeZoneInfo> localTimezoneCache = a_timezoneCache ?? new Dictionary<string, TimeZoneInfo>();
            IDictionary<CalendarType_t, System.Globalization.Calendar> localCalendarCache = a_calendarCache ?? new Dictionary<CalendarType_t, System.Globalization.Calendar>();

            foreach (var srcItem in a_srcList)
            {
                // Occurrences already added for an item stay in the list even if a later step for
                // that item throws.
                int splitCount = 0;
                try
                {
                    foreach (var splitItem in Enumerate(srcItem, a_earliest_utc, a_latest_utc, a_changeToUtc, a_includeRecipients, localTimezoneCache, localCalendarCache))
                    {
                        if ((++splitCount) > a_maxSplit)
                            break;
                        splitList.Add(splitItem);
                    }
                }
                catch (Exception)
                {

                }
            }
            return splitList;
        }


        /// <summary>
        /// This method splits the passed CalendarSourceAppointment into a <List>. 
        /// - If the item is a recurring item, several items are returned (one for each recurrence of the original one)
        /// - If the item is not recurring, a list with one item is returned.
        /// NOTE: This method calls Enumerate()
        /// </summary>
        /// <param name="a_includeRecipients">true=create a deep copy (otherwise shallow copy)</param>
        /// <param name="a_maxCount">Limit the number of returned items</param>
        /// <param name="a_timezoneCache">Dictionary that caches timezone-id --> timezone-info</param>
        /// <param name="a_calendarCache">Dictionary that caches calendar-type --> calendar</param>
        public static List<CalendarSourceAppointment> Split(CalendarSourceAppointment a_srcItem, DateTime a_earliest_utc, DateTime a_latest_utc, bool a_changeToUtc = true, bool a_includeRecipients = true, int a_maxCount = 99, IDictionary<string, TimeZoneInfo> a_timezoneCache = null, IDictionary<CalendarType_t, System.Globalization.Calendar> a_calendarCache = null)
        {
            List<CalendarSourceAppointment> resultList = new List<CalendarSourceAppointment>();
            int splitCount = 0;
            // Unlike the list overloads, null caches are passed through and only the recurring
            // branch of Enumerate replaces a null timezone cache.
            foreach (var item in Enumerate(a_srcItem, a_earliest_utc, a_latest_utc, a_changeToUtc, a_includeRecipients, a_timezoneCache, a_calendarCache))
            {
                if ((++splitCount) > a_maxCount)
                    break;
                else
                    resultList.Add(item);
            }

            return resultList;
        }

        /// <summary>
        /// This returns an IEnumerable that enumerates the passed CalendarSourceAppointment. 
        /// - If the item is a recurring item, several items are returned (one for each recurrence of the original one)
        /// - If the item is not recurring, an IEnumerrble with one item is returned.
        /// </summary>
        /// <param name="a_includeRecipients">true=create a deep copy (otherwise shallow copy)</param>
        /// <param name="a_timezoneCache">Dictionary that caches tzid -> timezoneInfo</param>
        /// <param name="a_calendarCache">Dictionary that caches calendarType -> calendar </param>
        public static IEnumerable<CalendarSourceAppointment> Enumerate(CalendarSourceAppointment a_srcItem, DateTime a_earliest_utc, DateTime a_latest_utc, bool a_changeToUtc = true, bool a_includeRecipients = true, IDictionary<string, TimeZoneInfo> a_timezoneCache = null, IDictionary<CalendarType_t, System.Globalization.Calendar> a_calendarCache = null)
        {
            // A null item yields nothing rather than throwing.
            if (a_srcItem == null)
                yield break;

            if (a_srcItem.IsRecurring())
            {
                // The recurring branch substitutes an empty cache for null; the non-recurring
                // branch passes a_timezoneCache as given.
                IDictionary<string, TimeZoneInfo> timezoneCache = a_timezoneCache ?? new Dictionary<string, TimeZoneInfo>();

                var  recurrencePattern       = RecurrenceCalculator.FromBlob(a_srcItem.RecurrencePattern.Value);

                System.Globalization.Calendar recurrenceCalendar       = CalendarDatatypesExtensions.GetCalendarByType(a_calendarCache, a_srcItem.RecurrencePattern.Value.CalendarType);

                // Iteration works on dates only; the time of day of the series start is added back
                // to each occurrence.
                DateTime                      regularRecurrenceDate    = a_srcItem.StartTime.Date;

                // A positive Duration in minutes wins over EndTime - StartTime. For example,
                // Duration 45 gives 45 minutes even if EndTime says otherwise.
                TimeSpan                      regularDuration          = (a_srcItem.Duration > 0) ? TimeSpan.FromMinutes(a_srcItem.Duration) : (a_srcItem.EndTime - a_srcItem.StartTime);

                // recurrenceCount is 1-based and counts every regular occurrence, including
                // cancelled ones and ones outside the window, so EndAfterNumberOfRecurrences = 3
                // stops after the third regular date.
                for (int recurrenceCount = 1; ; recurrenceCount++)
                {
                    // Also ends series whose pattern returns DateTime.MaxValue as the next date.
                    if (regularRecurrenceDate > END_OF_TIME)
                        yield break;
                    if (recurrencePattern.EndAfterDate != null)
                    {
                        if (regularRecurrenceDate > recurrencePattern.EndAfterDate.Value)
                            yield break;
                    }
                    if (recurrencePattern.EndAfterNumberOfRecurrences != null)
                    {
                        if (recurrenceCount > recurrencePattern.EndAfterNumberOfRecurrences.Value)
                            yield break;
                    }

                    // Every occurrence is a fresh clone, so the changes below never touch the
                    // source item.
                    CalendarSourceAppointment resultAppt = a_srcItem.Clone(false, a_includeRecipients);

                    resultAppt.StartTime = regularRecurrenceDate + a_srcItem.StartTime.TimeOfDay;
                    resultAppt.EndTime = resultAppt.StartTime + regularDuration;
                    resultAppt.Duration = Convert.ToInt32(regularDuration.TotalMinutes);

                    bool isCancelled = false;
                    bool isMoved = false;

                    // Treat exceptions, on ANY start time (changed or not)
                    if (a_srcItem.RecurrenceExceptions != null)
                    {
                        foreach (var exception in a_srcItem.RecurrenceExceptions)
                        {
                            // Exceptions match on the regular date only, so a moved occurrence is
                            // still found by its original date.
                            if (exception.OriginalDate == regularRecurrenceDate)
                            {
                                if (exception.Cancelled)
                                    isCancelled = true;
                                else
                                {
                                    // Apply the exception data
                                    resultAppt.StartTime = (exception.ChangedDate ?? exception.OriginalDate) + (exception.ChangedStartTime_TZ ?? a_srcItem.StartTime.TimeOfDay);
                                    isMoved = exception.ChangedDate != null || exception.ChangedStartTime_TZ != null;
                                    if (exception.ChangedTimezoneName != null)
                                        resultAppt.TimeZoneId = exception.ChangedTimezoneName;
                                    if (exception.ChangedDuration.HasValue)
                                        resultAppt.Duration = Convert.ToInt32(exception.ChangedDuration.Value.TotalMinutes);
                                    resultAppt.EndTime = resultAppt.StartTime + (exception.ChangedDuration ?? regularDuration);

                                    if (exception.ChangedSubject != null)
                                        resultAppt.Subject = exception.ChangedSubject;
                                    if (exception.ChangedLocation != null)
                                        resultAppt.Location = exception.ChangedLocation;
                                    if (exception.ChangedXPhoneMeeting.HasValue)
                                        resultAppt.ConferenceGuid = exception.ChangedXPhoneMeeting.Value;
                                    if (a_includeRecipients && exception.ChangedMembers != null)
                                    {
                                        // Recipients are keyed by SMTP address; ToDictionary
                                        // throws if the series holds duplicate addresses.
                                        var map = resultAppt.MessageRecipients?.ToDictionary(recipient => recipient.SmtpAddress) ?? new Dictionary<string, CalendarMessageRecipient>();
                                        // Logically overwrite members
                                        foreach (var recipient in exception.ChangedMembers)
                                            map[recipient.SmtpAddress] = recipient;
                                        resultAppt.MessageRecipients = map.Values.ToList();
                                    }
                                    if (exception.ResponseState.HasValue)
                                        resultAppt.ResponseState = exception.ResponseState.Value;
                                }
                            }
                        }
                    }

                    if (!isCancelled)
                    {
                        DateTime resultAppt_start_utc, resultAppt_end_utc;
                        if (a_changeToUtc)
                        {
                            resultAppt.ChangeToUtc(timezoneCache);
                            resultAppt_start_utc = resultAppt.StartTime;
                            resultAppt_end_utc = resultAppt.EndTime;
                        }
                        else
                            (resultAppt_start_utc, resultAppt_end_utc) = resultAppt.GetUtcStartAndEndDateTimes(timezoneCache);

                        // Assumes occurrences come in ascending start order, so the first one
                        // starting after the window ends the whole series. An occurrence moved by an
                        // exception does not end the series.
                        if (resultAppt_start_utc > a_latest_utc && !isMoved)
                            yield break;

                        // Cancelled occurrences skip this check but still advance the date and the
                        // count.
                        if (CalendarDatatypesExtensions.TimePeriodsOverlap((resultAppt_start_utc, resultAppt_end_utc),
                                                                           (a_earliest_utc, a_latest_utc)))
                            yield return resultAppt;
                    }

                    // Get the next date in the recurrence
                    regularRecurrenceDate = recurrencePattern.NextRecurrenceDate(regularRecurrenceDate, recurrenceCalendar);
                }
            }
            else
            {
                // A non-recurring item yields at most one clone, and only if it overlaps the
                // window.
                CalendarSourceAppointment resultAppt = a_srcItem.Clone(false, a_includeRecipients);

                DateTime resultAppt_start_utc, resultAppt_end_utc;
                if (a_changeToUtc)
                {
                    resultAppt.ChangeToUtc(a_timezoneCache);
                    resultAppt_start_utc = resultAppt.StartTime;
                    resultAppt_end_utc = resultAppt.EndTime;
                }
                else
                    (resultAppt_start_utc, resultAppt_end_utc) = resultAppt.GetUtcStartAndEndDateTimes(a_timezoneCache);

                if (CalendarDatatypesExtensions.TimePeriodsOverlap((resultAppt_start_utc, resultAppt_end_utc),
                                                                   (a_earliest_utc, a_latest_utc)))
                    yield return resultAppt;
            }
        }
    }
}
