/*
 * Turns weekly schedules (day flags with start and end time windows) and dated exclusions into
 * display text for several views: a per-weekday list of reachability windows, today's effective
 * windows, a compact schedule summary, and exclusion rows and summaries. The public extension
 * methods select and assemble the text. Private helpers expand day flags into single weekdays,
 * give each weekday a Monday-first sort index, and render times through GetTimeDesignator, whose
 * output depends on the language code ("de", "en" or other) and the current thread's UI culture.
 * Nothing is stored between calls; each method reads its inputs, DateTime.Today and the current
 * culture at call time.
 */
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.ScheduleCollection;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

namespace CALBEREL.Atlas.ScheduleCollection
{
    /// <summary>
    /// This class represents a converter class for converting the scheduled
    /// days, the scheduled exclusion and returning additional data like the
    /// times for today
    /// </summary>
    public static class ATScheduledConverter
    {
        #region reachability tab

        /// <summary>
        /// Creates a collection with tuples of the available time windows and corresponding days
        /// </summary>
        /// <param name="a_scheduledDays">Days and times the measure can be carried out</param>
        /// <param name="a_language">Current Language</param>
        /// <returns>Collection reachability times</returns>
        public static ATReadOnlyObservableCollection<Tuple<string, string>> GetReachabilityTimes(this IReadOnlyList<ATScheduledDays> a_scheduledDays, string a_language)
        {
            // Collects one (day label, time text) tuple per weekday that has a time window; it is
            // wrapped read-only only after all seven days are processed.
            ATObservableCollection<Tuple<string, string>> rl_collectionScheduledTimes = new ATObservableCollection<Tuple<string, string>>(true);

            ATDaysOfWeek rl_day = ATDaysOfWeek.Unknown;
            string rl_dayToString = string.Empty;

            // i runs from 1 to 7 so rows come out Monday first and Sunday last; the switch maps
            // each index to the day flag and its localized label from the resources.
            for (int i = 1; i < 8; i++)
            {
                switch (i)
                {
                    case 1:
                        rl_day = ATDaysOfWeek.Monday;
                        rl_dayToString = ResX.Ids_DayMonday;
                        break;
                    case 2:
                        rl_day = ATDaysOfWeek.Tuesday;
                        rl_dayToString = ResX.Ids_DayTuesday;
                        break;
                    case 3:
                        rl_day = ATDaysOfWeek.Wednesday;
                        rl_dayToString = ResX.Ids_DayWednesday;
                        break;
                    case 4:
                        rl_day = ATDaysOfWeek.Thursday;
                        rl_dayToString = ResX.Ids_DayThursday;
                        break;
                    case 5:
                        rl_day = ATDaysOfWeek.Friday;
                        rl_dayToString = ResX.Ids_DayFriday;
                        break;
                    case 6:
                        rl_day = ATDaysOfWeek.Saturday;
                        rl_dayToString = ResX.Ids_DaySaturday;
                        break;
                    case 7:
                        rl_day = ATDaysOfWeek.Sunday;
                        rl_dayToString = ResX.Ids_DaySunday;
                        break;
                }
                var rl_writeLine = string.Empty;
                // An empty schedule means no restriction, so every weekday gets the all-hours text
                // and all seven rows appear; otherwise only days matched by some entry produce
                // text.
                if (a_scheduledDays.Count == 0)
                {
                    rl_writeLine = AllHoursForDay(a_language);
                }
                else
                {
                    rl_writeLine = a_scheduledDays.GetTimesForDay(rl_day, a_language);
                }

                // Days without any window yield an empty string and are left out of the collection
                // rather than shown as blank rows.
                if (!string.IsNullOrEmpty(rl_writeLine))
                {
                    rl_collectionScheduledTimes.Add(Tuple.Create(rl_dayToString, rl_writeLine));
                }
            }
            return new ATReadOnlyObservableCollection<Tuple<string, string>>(rl_collectionScheduledTimes, true);
        }

        /// <summary>
        /// Create list of assigned times from the spdifies day of week
        /// </summary>
        /// <param name="a_dayofWeek">Day to retreive the times for</param>
        /// <param name="a_scheduledDays">Days and times the measure can be carried out</param>
        /// <param name="a_language">Current Language</param>
        /// <returns>Times for the given day</returns>
        private static string GetTimesForDay(this IReadOnlyList<ATScheduledDays> a_scheduledDays, ATDaysOfWeek a_dayofWeek, string a_language)
        {
            // Collects every window of every entry whose day flags include the requested day, in
            // input order, so several entries covering the same weekday are merged into one block
            // of text.
            var rl_complete = new StringBuilder();

            var rl_scheduledDaysForDay = a_scheduledDays.Select(a_n => a_n)
                .Where(a_n => a_n.Days.HasFlag(a_dayofWeek));
            // rl_counter starts at 1 so the first window gets no leading line break and each later
            // one starts on a new line; for "de" with Monday windows 08:00-12:00 and 13:00-17:00
            // the result is "08:00 Uhr - 12:00 Uhr", a line break, then "13:00 Uhr - 17:00 Uhr".
            var rl_counter = 1;
            foreach (var rl_day in rl_scheduledDaysForDay)
            {
                foreach (var t in rl_day.Times)
                {
                    if (rl_counter > 1) rl_complete.AppendLine();
                    rl_complete.Append(GetTimeDesignator(t.Value.Start, a_language));
                    rl_complete.Append(" - ");
                    rl_complete.Append(GetTimeDesignator(t.Value.End, a_language));
                    rl_counter++;
                }
            }
            return rl_complete.ToString();
        }

        /// <summary>
        /// Create string with all hours of day like 00:00 - 24:00
        /// </summary>
        /// <param name="a_language">Language</param>
        /// <returns>String with all hours of a single day</returns>
        private static string AllHoursForDay(string a_language)
        {
            var rl_complete = new StringBuilder();

            // a_language must not be null here, since Equals is called on it; only "de" and "en"
            // get their own texts and any other code gets the neutral 24-hour form.
            if (a_language.Equals("de"))
            {
                rl_complete.Append("00:00 Uhr - 24:00 Uhr");
            }
            else if (a_language.Equals("en"))
            {
                rl_complete.Append("00:00 am - 12:00 pm");
            }
            else
            {
                rl_complete.Append("00:00 - 24:00");
            }

            return rl_complete.ToString();
        }
        #endregion reachability tab

        #region times for today

        /// <summary>
        /// Get the time windows that are available for today
        /// </summary>
        /// <param name="a_scheduledDays"> Days and times the method can be performed</param>
        /// <param name="a_scheduledExclusion">Exclusions from the general schedule</param>
        /// <param name="a_language">Language</param>
        /// <returns>unordered Times stiring</returns>
        public static string GetTimesForToday(this IReadOnlyList<ATScheduledDays> a_scheduledDays, IReadOnlyList<ATScheduledExclusion> a_scheduledExclusion, string a_language)
        {
            StringBuilder rl_complete = new StringBuilder();
            var rl_dayofweek = ATDaysOfWeek.Unknown;
            var rl_writeexclusionDate = false;
            // With neither a schedule nor exclusions there is no restriction, so today counts as
            // open all day.
            if (a_scheduledDays.Count == 0 && a_scheduledExclusion.Count == 0)
            {
                return AllHoursForDay(a_language);
            }

            // Maps the system DayOfWeek of today to the matching flag so it can be tested against
            // each entry's Days flags further down.
            switch (DateTime.Today.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    rl_dayofweek = ATDaysOfWeek.Monday;
                    break;

                case DayOfWeek.Tuesday:
                    rl_dayofweek = ATDaysOfWeek.Tuesday;
                    break;

                case DayOfWeek.Wednesday:
                    rl_dayofweek = ATDaysOfWeek.Wednesday;
                    break;

                case DayOfWeek.Thursday:
                    rl_dayofweek = ATDaysOfWeek.Thursday;
                    break;

                case DayOfWeek.Friday:
                    rl_dayofweek = ATDaysOfWeek.Friday;
                    break;

                case DayOfWeek.Saturday:
                    rl_dayofweek = ATDaysOfWeek.Saturday;
                    break;

                case DayOfWeek.Sunday:
                    rl_dayofweek = ATDaysOfWeek.Sunday;
                    break;

                default:
                    break;
            }
            // Exclusions are checked before the weekly schedule because they take precedence over
            // it; a multi-day exclusion covering today returns an empty string at once, even if a
            // replacement entry came earlier in the list.
            foreach (var item in a_scheduledExclusion)
            {
                if (item.IsForMoreDays)
                {
                    // Compares dates only, so the first and last dates of the range both count as
                    // whole excluded days.
                    if (item.Start.Date <= DateTime.Today.Date && item.End.Date >= DateTime.Today.Date)
                    { return ""; }
                }
                // A complete-day replacement exclusion on today's date supplies today's windows
                // instead of the weekly schedule; several such entries are joined with line
                // breaks, and rl_writeexclusionDate marks that at least one was written.
                if (item.Start.Date == DateTime.Today.Date && item.IsForTheCompleteDay && item.IsReplacement())
                {
                    if (rl_writeexclusionDate)
                    {
                        rl_complete.Append(Environment.NewLine);
                    }
                    rl_complete.Append(GetTimeDesignator(item.Start, a_language));
                    rl_complete.Append(" - ");
                    rl_complete.Append(GetTimeDesignator(item.End, a_language));
                    rl_writeexclusionDate = true;
                }
            }
            // Once any replacement was found, the weekly schedule is ignored entirely.
            if (rl_writeexclusionDate)
            {
                return rl_complete.ToString();
            }

            var rl_scheduledDaysForDay = a_scheduledDays.Select(n => n)
            .Where(n => n.Days.HasFlag(rl_dayofweek));
            // No entry covers today's weekday, so nothing is available today and an empty string
            // is returned.
            if (!rl_scheduledDaysForDay.Any())
            {
                return "";
            }

            // Same assembly as in GetTimesForDay: one line per window, in input order, with no
            // leading line break.
            var rl_counter = 1;
            foreach (var rl_day in rl_scheduledDaysForDay)
            {
                foreach (var t in rl_day.Times)
                {
                    if (rl_counter > 1) rl_complete.AppendLine();
                    rl_complete.Append(GetTimeDesignator(t.Value.Start, a_language));
                    rl_complete.Append(" - ");
                    rl_complete.Append(GetTimeDesignator(t.Value.End, a_language));
                    rl_counter++;
                }
            }

            return rl_complete.ToString();
        }

        #endregion times for today

        #region schedule tab

        /// <summary>
        /// Format pretty scheduled day string
        /// </summary>
        /// <param name="a_scheduledDays">Days and times the measure can be carried out</param>
        /// <returns>Pretty string for schedule tab</returns>
        public static string PrettyString(this IReadOnlyList<ATScheduledDays> a_scheduledDays)
        {
            // Each tuple holds day flags, a Monday-based sort index, the day name, the start text
            // and the end text; the first item is not read by this pipeline.
            var rl_textList = FormatScheduledDays(a_scheduledDays);
            // Sorts by weekday index and then by start time text, groups into one item per weekday
            // whose times are joined with ", " after dropping duplicates, then groups weekdays
            // sharing an identical times string so they can share one output line.
            var rl_formatedText = rl_textList
                .OrderBy(a_t => a_t.Item2)
                .ThenBy(a_t => a_t.Item4)
                .GroupBy(a_t => a_t.Item2)
                .Select(a_g => new { DayOfWeekName = a_g.First().Item3, DayOfWeekSort = a_g.First().Item2, Times = string.Join(", ", a_g.Select(a_t => $"{a_t.Item4} - {a_t.Item5}").Distinct()) })
                .GroupBy(a_t => a_t.Times ?? "")
                .Select(a_g =>
                    {
                        var rl_countGroup = a_g.Count();
                        // A weekday whose times string no other day shares gets its own line, such
                        // as "Saturday 09:00 - 11:00".
                        if (rl_countGroup < 2)
                        {
                            return $"{a_g.First().DayOfWeekName} {a_g.First().Times}";
                        }
                        // Walks the group's weekdays in ascending order and merges runs of
                        // consecutive days into a range. For Monday to Friday at 08:00 - 12:00,
                        // Tuesday is one step after Monday, so the last label becomes "Monday -
                        // Tuesday". Wednesday then yields "Monday - Wednesday" because only the
                        // part before " - " is kept, giving "Monday - Friday 08:00 - 12:00".
                        // Monday and Wednesday alone give "Monday, Wednesday", since their gap is
                        // 2.
                        var rl_dayOfWeek = new List<string>() { a_g.First().DayOfWeekName };
                        var rl_tempDay = a_g.First().DayOfWeekSort;
                        for (int i = 1; i < rl_countGroup; i++)
                        {
                            var rl_dowItem = a_g.ElementAt(i);
                            if (rl_dowItem.DayOfWeekSort - rl_tempDay > 1)
                            {
                                rl_dayOfWeek.Add(rl_dowItem.DayOfWeekName);
                            }
                            else
                            {
                                rl_dayOfWeek[rl_dayOfWeek.Count - 1] = rl_dayOfWeek[rl_dayOfWeek.Count - 1].Split(new[] { " - " }, StringSplitOptions.None)[0] + " - " + rl_dowItem.DayOfWeekName;
                            }
                            rl_tempDay = rl_dowItem.DayOfWeekSort;
                        }

                        return $"{string.Join(", ", rl_dayOfWeek)} {a_g.First().Times}";
                    });
            // Lines follow the order in which each distinct times string first appears, which is
            // the weekday order of the first day that holds it.
            return string.Join(Environment.NewLine, rl_formatedText);
        }

        /// <summary>
        /// Format scheduled day for pretty view
        /// </summary>
        /// <param name="a_scheduledDays">Days and times the measure can be carried out</param>
        /// <returns>Day of week, DOW Sort, day name, start time and end time</returns>
        private static List<(ATDaysOfWeek, int, string, string, string)> FormatScheduledDays(IReadOnlyList<ATScheduledDays> a_scheduledDays)
        {
            var rl_textList = new List<(ATDaysOfWeek, int, string, string, string)>();
            // Every entry expands into one tuple per weekday in its flags and per time window, so
            // an entry for three days with two windows yields six tuples.
            foreach (var rl_item in a_scheduledDays)
            {
                Enum.TryParse(rl_item.Days.ToString(), out ATDaysOfWeek test);
                var rl_daysOfWeek = GetDayOfWeek(rl_item.Days);
                foreach (var rl_dayOfWeek in rl_daysOfWeek)
                {
                    var rl_dayOfWeekSort = FormatDayOfWeekSort(rl_dayOfWeek);
                    foreach (var rl_time in rl_item.Times)
                    {
                        var rl_start = rl_time.Value.Start;
                        var rl_end = rl_time.Value.End;
                        // Day names and time patterns come from the current thread's UI culture
                        // rather than a language argument, so this summary follows the UI culture
                        // alone.
                        rl_textList.Add((test, rl_dayOfWeekSort, Thread.CurrentThread.CurrentUICulture.DateTimeFormat.GetDayName(rl_dayOfWeek), rl_start.ToString(Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortTimePattern), rl_end.ToString(Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortTimePattern)));
                    }
                }
            }
            return rl_textList;
        }
        #endregion schedule tab

        #region exclusion times

        /// <summary>
        /// Creates a collection with tuples with the times when the calculation is not available.
        /// </summary>
        /// <param name="a_scheduledExclusion">exclusions from the general schedule</param>
        /// <param name="a_language">language</param>
        /// <returns>ATReadOnlyObservableCollection with Tuple</returns>
        public static ATReadOnlyObservableCollection<Tuple<string, string>> GetExclusionTimes(this IReadOnlyList<ATScheduledExclusion> a_scheduledExclusion, string a_language)
        {
            // One (date text, time text) tuple is built per exclusion, in ascending order of
            // start.
            ATObservableCollection<Tuple<string, string>> rl_collectionScheduledExclusion = new ATObservableCollection<Tuple<string, string>>(true);
            var rl_orderedExclusions = a_scheduledExclusion.OrderBy(x => x.Start);

            foreach (var rl_item in rl_orderedExclusions)
            {
                // Complete-day non-replacement exclusions and multi-day exclusions show no times,
                // which later yields the closed text; a complete-day replacement keeps its start
                // and end times.
                bool rl_isCompleteDayOrOverMultipleDay = (rl_item.IsForTheCompleteDay && !rl_item.IsReplacement()) || rl_item.IsForMoreDays;
                string rl_dateOfExclusionFrom = rl_item.Start.ToString(Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortDatePattern) ?? "";
                string rl_dateOfExclusionTo = string.Empty;
                string rl_timeOfExclusionFrom = rl_isCompleteDayOrOverMultipleDay ? "" : GetTimeDesignator(rl_item.Start, a_language);
                string rl_timeOfExclusionTo = rl_isCompleteDayOrOverMultipleDay ? "" : GetTimeDesignator(rl_item.End, a_language);
                // An End of DateTime.MinValue counts as no end being set, and the "to" date then
                // stays empty.
                if (rl_item.End != DateTime.MinValue)
                {
                    rl_dateOfExclusionFrom = rl_item.Start.ToString(Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortDatePattern) ?? "";
                    rl_dateOfExclusionTo = rl_item.End.ToString(Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortDatePattern) ?? "";
                }

                string rl_dateOfExclusion = string.Empty;
                // A single date is shown when the exclusion is whole-day, has no end, or starts
                // and ends on the same formatted date; a timed exclusion that is not multi-day and
                // whose formatted end date differs leaves this column empty.
                if (rl_item.IsForTheCompleteDay || string.IsNullOrEmpty(rl_dateOfExclusionTo) || rl_dateOfExclusionFrom.Equals(rl_dateOfExclusionTo))
                {
                    rl_dateOfExclusion = rl_dateOfExclusionFrom ?? "";
                }
                // Multi-day exclusions replace that text with three lines: start date, the
                // localized "until" word, and end date.
                if (rl_item.IsForMoreDays)
                {
                    rl_dateOfExclusion = rl_dateOfExclusionFrom + "\n" + ResX.Ids_ScheduledConverterUntil + "\n" + rl_dateOfExclusionTo;
                }
                string rl_timesOfExclusion;
                // Blank or identical start and end times show the localized closed text; otherwise
                // the row shows "start - end", such as "09:00 Uhr - 12:00 Uhr" for "de".
                if ((string.IsNullOrEmpty(rl_timeOfExclusionFrom) && string.IsNullOrEmpty(rl_timeOfExclusionTo)) || rl_timeOfExclusionFrom.Equals(rl_timeOfExclusionTo))
                {
                    rl_timesOfExclusion = ResX.Ids_ScheduledConverterClosed;
                }
                else
                {
                    rl_timesOfExclusion = rl_timeOfExclusionFrom + " - " + rl_timeOfExclusionTo;
                }

                rl_collectionScheduledExclusion.Add(Tuple.Create(rl_dateOfExclusion, rl_timesOfExclusion));
            }
            return new ATReadOnlyObservableCollection<Tuple<string, string>>(rl_collectionScheduledExclusion, true);
        }

        /// <summary>
        /// Get pretty formated times for exclusion
        /// </summary>
        /// <param name="a_scheduledExclusion">Exclusions from the general schedule</param>
        /// <param name="a_language">Language</param>
        /// <returns>Pretty string for exclusion times</returns>
        public static string PrettyString(this IReadOnlyList<ATScheduledExclusion> a_scheduledExclusion, string a_language)
        {
            // Each tuple holds the name, start text, end text and the yearly marker.
            var rl_textList = FormatScheduledExclusions(a_scheduledExclusion, a_language);
            // Sorting compares the formatted texts, not the DateTime values, so the order follows
            // the culture's short date pattern read as strings. Grouping by name keeps only the
            // first exclusion of each name after sorting, so exclusions sharing a name produce a
            // single line.
            var rl_formatedText = rl_textList
                .OrderBy(a_t => a_t.Item2)
                .ThenBy(a_t => a_t.Item3)
                .GroupBy(a_t => a_t.Item1)
                .Select(a_g => new { Ende = a_g.First().Item3, Start = a_g.First().Item2, Name = a_g.First().Item1, Yearly = a_g.First().Item4 })
                .GroupBy(a_t => a_t.Name ?? "")
                .Select(a_g =>
                {
                    var rl_endDate = string.Empty;

                    // The " - end" part is added only when an end text exists; otherwise the line
                    // is just the name, " - " and the start followed by a space.
                    if (!string.IsNullOrEmpty(a_g.First().Ende))
                    {
                        rl_endDate = " - " + a_g.First().Ende;
                    }

                    // Annual exclusions get the localized yearly text in parentheses at the end of
                    // their line.
                    if (string.IsNullOrEmpty(a_g.First().Yearly))
                    {
                        return $"{a_g.First().Name} - {a_g.First().Start} {rl_endDate}";
                    }
                    else
                    {
                        return $"{a_g.First().Name} - {a_g.First().Start} {rl_endDate} ({a_g.First().Yearly})";
                    }
                });
            return string.Join(Environment.NewLine, rl_formatedText);
        }

        /// <summary>
        /// Format scheduled exclusions for pretty view
        /// </summary>
        /// <param name="a_scheduledExclusion">Exclusions from the general schedule</param>
        /// <param name="a_language">Language</param>
        /// <returns>Name, start, end and yearly text of each exclusion</returns>
        private static List<(string, string, string, string)> FormatScheduledExclusions(IReadOnlyList<ATScheduledExclusion> a_scheduledExclusion, string a_language)
        {
            var rl_textList = new List<(string, string, string, string)>();
            foreach (var rl_item in a_scheduledExclusion)
            {
                string rl_end = string.Empty;
                string rl_yearlyString = string.Empty;
                // Without an end, only the start date is shown; with an end set, both dates are
                // followed by a space and their times, and those times are empty for full-day or
                // multi-day exclusions.
                string rl_start = rl_item.Start.ToString(Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortDatePattern) ?? "";
                bool rl_isCompleteDayOrExclusionFor = rl_item.IsForTheCompleteDay || rl_item.IsForMoreDays;

                if (rl_item.Annual)
                {
                    rl_yearlyString = ResX.Ids_ScheduledConverterYearly;
                }
                var rl_startTime = rl_isCompleteDayOrExclusionFor ? "" : GetTimeDesignator(rl_item.Start, a_language);
                var rl_endTime = rl_isCompleteDayOrExclusionFor ? "" : GetTimeDesignator(rl_item.End, a_language);
                if (rl_item.End != DateTime.MinValue)
                {
                    rl_start = rl_item.Start.ToString(Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortDatePattern) + " " + rl_startTime;
                    rl_end = rl_item.End.ToString(Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortDatePattern) + " " + rl_endTime;
                }
                // The name may be null; PrettyString then groups such entries under an
                // empty-string key.
                rl_textList.Add((rl_item.Name, rl_start, rl_end, rl_yearlyString));
            }
            return rl_textList;
        }
        #endregion exclusion times

        #region Helpers
        /// <summary>
        /// Returns the time designator either in 24h or 12h form
        /// </summary>
        /// <param name="a_time">Date time that should be converted to the a time designator</param>
        /// <param name="a_language">This values defines the formatting of the text</param>
        /// <returns>Time designator</returns>
        private static string GetTimeDesignator(DateTime a_time, string a_language)
        {
            // Computed up front from the UI culture's short time pattern and returned for any
            // language other than "de" and "en", including null.
            var rl_unknownDesignator = a_time.ToString(Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortTimePattern);

            switch (a_language)
            {
                case "de":
                    // 24-hour form; for example, 14:30 becomes "14:30 Uhr".
                    return a_time.ToString("HH:mm") + " Uhr";

                case "en":
                    // 12-hour form with the AM or PM marker taken from the invariant culture; for
                    // example, 14:30 becomes "02:30 PM".
                    return a_time.ToString("hh:mm") + " " + a_time.ToString("tt", CultureInfo.InvariantCulture);

                default:
                    return rl_unknownDesignator;
            }
        }

        /// <summary>
        /// Split days of week
        /// </summary>
        /// <param name="a_daysOfWeek">Selected some days of the week</param>
        /// <returns>List with the selected days of week</returns>
        private static List<DayOfWeek> GetDayOfWeek(ATDaysOfWeek a_daysOfWeek)
        {
            // Checks each weekday flag separately, so a combined value yields several weekdays,
            // always ordered Monday first and Sunday last, and a value with no weekday flag set
            // yields an empty list.
            var rl_dayOfWeek = new List<DayOfWeek>();
            if (a_daysOfWeek.HasFlag(ATDaysOfWeek.Monday))
            {
                rl_dayOfWeek.Add(DayOfWeek.Monday);
            }

            if (a_daysOfWeek.HasFlag(ATDaysOfWeek.Tuesday))
            {
                rl_dayOfWeek.Add(DayOfWeek.Tuesday);
            }

            if (a_daysOfWeek.HasFlag(ATDaysOfWeek.Wednesday))
            {
                rl_dayOfWeek.Add(DayOfWeek.Wednesday);
            }

            if (a_daysOfWeek.HasFlag(ATDaysOfWeek.Thursday))
            {
                rl_dayOfWeek.Add(DayOfWeek.Thursday);
            }

            if (a_daysOfWeek.HasFlag(ATDaysOfWeek.Friday))
            {
                rl_dayOfWeek.Add(DayOfWeek.Friday);
            }

            if (a_daysOfWeek.HasFlag(ATDaysOfWeek.Saturday))
            {
                rl_dayOfWeek.Add(DayOfWeek.Saturday);
            }

            if (a_daysOfWeek.HasFlag(ATDaysOfWeek.Sunday))
            {
                rl_dayOfWeek.Add(DayOfWeek.Sunday);
            }
            return rl_dayOfWeek;
        }

        /// <summary>
        /// Format day of week to sort it correctly
        /// </summary>
        /// <param name="a_dayOfWeek">Day of week</param>
        /// <returns>Sortable integer</returns>
        private static int FormatDayOfWeekSort(DayOfWeek a_dayOfWeek)
        {
            // Gives a Monday-first index from 0 to 6, unlike DayOfWeek where Sunday is 0, so
            // sorting puts Sunday last; Sunday reaches the default branch and gets 6.
            switch (a_dayOfWeek)
            {
                case DayOfWeek.Monday:
                    return 0;

                case DayOfWeek.Tuesday:
                    return 1;

                case DayOfWeek.Wednesday:
                    return 2;

                case DayOfWeek.Thursday:
                    return 3;

                case DayOfWeek.Friday:
                    return 4;

                case DayOfWeek.Saturday:
                    return 5;

                default:
                    return 6;
            }
        }

        #endregion Helpers
    }
}
