/*
 * Holds a read-only weekly schedule in one time zone and turns it into display strings or into a
 * copy moved to another zone. The schedule is a set of day groups, each with time ranges, plus
 * dated exclusions. The fields are set only in the constructors. ConvertToTimeZoneInfo computes
 * one offset difference and hands it to GetConvertedDays and GetConvertedExclusions.
 * GetConvertedDays moves ranges that cross midnight onto neighbouring days, and
 * GetConvertedExclusions shifts only partial-day exclusions. The string methods build their text
 * with GetTimeString and GetDayString from resource strings, and swallow any exception by
 * returning an empty result.
 */
using CALBEREL.Atlas.ScheduleCollection.Public;
using CALBEREL.Atlas.ScheduleCollection.Public.DTOs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CALBEREL.Atlas.ScheduleCollection
{
    public class ATScheduledWeekReadonlyImpl : IATScheduledWeekReadonly
    {
        /// <summary>
        /// Each group pairs a day-flags value, tested with a bitwise AND, with the time ranges
        /// shared by those days.
        /// </summary>
        private List<ATScheduledDaysImpl> _days;
        private List<ATScheduledExclusionImpl> _exclusions;
        /// <summary>
        /// Must be non-null before ConvertToTimeZoneInfo is called, because its offset is read
        /// there; the list constructor stores whatever it is given.
        /// </summary>
        private TimeZoneInfo _timeZoneInfo;

        /// <summary>
        /// Allows creation without data only from inside this class.
        /// </summary>
        private ATScheduledWeekReadonlyImpl() { }

        /// <summary>
        /// Null lists become empty lists, so the Count checks elsewhere see zero instead of
        /// failing.
        /// </summary>
        internal ATScheduledWeekReadonlyImpl(List<ATScheduledDaysImpl> days, List<ATScheduledExclusionImpl> exclusions, TimeZoneInfo timeZoneInfo)
        {
            _days = days ?? new List<ATScheduledDaysImpl>();
            _exclusions = exclusions ?? new List<ATScheduledExclusionImpl>();
            _timeZoneInfo = timeZoneInfo;
        }

        /// <summary>
        /// Each DTO day and exclusion maps one-to-one to an implementation object; dto.Days and
        /// dto.Exclusions must be non-null for the loops to run.
        /// </summary>
        internal ATScheduledWeekReadonlyImpl(ATScheduledWeekReadonlyDto dto)
        {
            List<ATScheduledDaysImpl> days = new List<ATScheduledDaysImpl>();
            foreach (ATScheduledDaysDto aTScheduledDaysDto in dto.Days)
            {
                days.Add(new ATScheduledDaysImpl(aTScheduledDaysDto));
            }
            _days = days;
            List<ATScheduledExclusionImpl> exclusions = new List<ATScheduledExclusionImpl>();
            foreach (ATScheduledExclusionDto aTScheduledExclusionDto in dto.Exclusions)
            {
                exclusions.Add(new ATScheduledExclusionImpl(aTScheduledExclusionDto));
            }
            _exclusions = exclusions;
            _timeZoneInfo = dto.TimeZoneInfo;
        }

        /// <summary>
        /// Hands out the internal lists typed as read-only collections rather than copies.
        /// </summary>
        public IReadOnlyCollection<IATScheduledDays> Days { get { return _days; } }
        public IReadOnlyCollection<IATScheduledExclusion> Exclusions { get { return _exclusions; } }

        public TimeZoneInfo GetTimeZoneInfo()
        {
            return _timeZoneInfo;
        }

        public IATScheduledWeekReadonly ConvertToTimeZoneInfo(TimeZoneInfo timeZoneInfo)
        {
            if (timeZoneInfo == null) { throw new ArgumentNullException("timeZoneInfo"); }

            // The current offsets are compared, so daylight saving time is taken into account. Example: an
            // offset of +01:00 moved to -05:00 gives a diff of -6 hours.
            DateTime utcNow = DateTime.UtcNow;
            TimeSpan diff = timeZoneInfo.GetUtcOffset(utcNow) - _timeZoneInfo.GetUtcOffset(utcNow);
            // Only the date of this value is used, as the reference day on which each time range
            // is laid before shifting; it is local time when the target is the machine's local
            // zone and UTC otherwise.
            DateTime now = timeZoneInfo == TimeZoneInfo.Local ? DateTime.Now : DateTime.UtcNow;

            List<ATScheduledDaysImpl> convertedDays = null;
            List<ATScheduledExclusionImpl> convertedExclusions = null;

            // Any failure is replaced by an ApplicationException with a fixed message, and the
            // original exception is not attached.
            try { convertedDays = GetConvertedDays(diff, now); }
            catch { throw new ApplicationException("Could not convert the regular business hours!"); }

            try { convertedExclusions = GetConvertedExclusions(diff); }
            catch { throw new ApplicationException("Could not convert the exclusions!"); }

            // Either list may be null when the source had no entries; the constructor turns that
            // into an empty list.
            return new ATScheduledWeekReadonlyImpl(convertedDays, convertedExclusions, timeZoneInfo);
        }

        public List<(string DayStr, string TimeStr)> GetRegularBusinessHoursString()
        {
            try
            {
                // With no day groups at all, the schedule is reported as open all day on every
                // day.
                if (_days == null || _days.Count == 0)
                {
                    return GetTwentyforSeven();
                }
                List<(string DayStr, string TimeStr)> retList = new List<(string DayStr, string TimeStr)>();
                // Starting at Sunday and incrementing before each lookup visits Sunday last; a
                // result of 0 from Increment wraps back to Sunday, which also ends the loop once
                // that day is handled.
                ATScheduledDaysOfWeek seDay = ATScheduledDaysOfWeek.Sunday;
                do
                {
                    seDay = seDay.Increment();
                    if (seDay == 0)
                    {
                        seDay = ATScheduledDaysOfWeek.Sunday;
                    }
                    ATScheduledDaysImpl days = null;
                    // Only the first group containing the day is used, and a day with no group is
                    // left out of the list.
                    if ((days = _days.FirstOrDefault(x => (x.Days & seDay) != 0)) != null)
                    {
                        retList.Add((GetDayString(seDay), GetTimeString(days.Times)));
                    }
                } while (seDay != ATScheduledDaysOfWeek.Sunday);
                return retList;
            }
            catch { }
            return new List<(string DayStr, string TimeStr)>();
        }

        public string GetTodayBusinessHoursString()
        {
            string retStr = string.Empty;
            try
            {
                // Today is taken from the UTC clock when the schedule is in UTC and from the
                // machine's local clock otherwise, not from the schedule's own zone.
                DateTime test = _timeZoneInfo == TimeZoneInfo.Utc ? DateTime.UtcNow : DateTime.Now;
                if (_exclusions != null)
                {
                    // Exclusions are checked in list order and the first one that hits today
                    // decides the result.
                    foreach (var exclusion in _exclusions)
                    {
                        if (exclusion.IsForTheCompleteDay)
                        {
                            // A full-day or multi-day exclusion covering today means closed, shown
                            // as an empty string.
                            if (exclusion.Start.Date == test.Date) { return retStr; }
                        }
                        if (exclusion.IsForMoreDays)
                        {
                            if (exclusion.Start.Date <= test.Date && exclusion.End.Date >= test.Date) { return retStr; }
                        }
                        // A partial exclusion starting today replaces the regular hours with its
                        // own single start–end range.
                        if (exclusion.Start.Date == test.Date) { return GetTimeString(new List<ATScheduledTimeImpl> { new ATScheduledTimeImpl(exclusion.Start, exclusion.End) }); }
                    }
                }

                if (_days == null || _days.Count == 0)
                {
                    // No day groups means the all-day text, matching
                    // GetRegularBusinessHoursString.
                    return ResX.Ids_TwentyforHours; 
                }

                ATScheduledDaysOfWeek seDay = test.DayOfWeek.GetAtDayOfWeek();
                foreach (ATScheduledDaysImpl days in _days)
                {
                    // The first group whose flags include today supplies the hours; an empty
                    // string remains when none does.
                    if ((days.Days & seDay) != 0)
                    {
                        return GetTimeString(days.Times);
                    }
                }
            }
            catch { }
            return retStr;
        }

        public List<(string DayStr, string TimeStr)> GetExclusionsString()
        {
            List<(string DayStr, string TimeStr)> retList = new List<(string DayStr, string TimeStr)>();
            try
            {
                if (_exclusions == null || _exclusions.Count == 0)
                {
                    return retList;
                }
                if (_exclusions != null)
                {
                    // Sorted by start, and the multi-day check comes first, so an exclusion
                    // flagged both ways is shown as a date range.
                    foreach (ATScheduledExclusionImpl exclusion in _exclusions.OrderBy(se => se.Start))
                    {
                        if (exclusion.IsForMoreDays)
                        {
                            // The day text is the start date, the "until" text and the end date on
                            // three lines, paired with the closed text.
                            retList.Add(($"{exclusion.Start.Date.ToString(ResX.Ids_DateFormat)}{Environment.NewLine}{ResX.Ids_ScheduledConverterUntil}{Environment.NewLine}{exclusion.End.Date.ToString(ResX.Ids_DateFormat)}", ResX.Ids_ScheduledConverterClosed));
                        }
                        else if (exclusion.IsForTheCompleteDay)
                        {
                            retList.Add((exclusion.Start.Date.ToString(ResX.Ids_DateFormat), ResX.Ids_ScheduledConverterClosed));
                        }
                        else
                        {
                            // A partial exclusion shows its date with the same time formatting as
                            // regular hours.
                            retList.Add((exclusion.Start.Date.ToString(ResX.Ids_DateFormat), GetTimeString(new List<ATScheduledTimeImpl> { new ATScheduledTimeImpl(exclusion.Start, exclusion.End) })));
                        }
                    }
                }
            }
            catch { }
            return retList;
        }

        /// <summary>
        /// Each range becomes "start - end", each time followed by the format ending, with one
        /// range per line; null or empty input gives an empty string.
        /// </summary>
        private string GetTimeString(IReadOnlyList<IATScheduledTime> times)
        {
            if(times == null || times.Count == 0) { return string.Empty; }
            StringBuilder stringBuilder = new StringBuilder();
            int index = 0;
            foreach (IATScheduledTime time in times)
            {
                if (index > 0)
                {
                    stringBuilder.Append(Environment.NewLine);
                }
                // The culture is rebuilt from the resource name for every time value formatted.
                stringBuilder.Append(time.Start.ToString(ResX.Ids_TimeFormat, CultureInfo.CreateSpecificCulture(ResX.Ids_TimeCultureInfoStr)) + ResX.Ids_TimeFormatEnding + " - ");
                stringBuilder.Append(time.End.ToString(ResX.Ids_TimeFormat, CultureInfo.CreateSpecificCulture(ResX.Ids_TimeCultureInfoStr)) + ResX.Ids_TimeFormatEnding);
                index++;
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Only single named days have a label; any other value, such as combined flags, yields an
        /// empty string.
        /// </summary>
        private string GetDayString(ATScheduledDaysOfWeek day)
        {
            switch (day)
            {
                case ATScheduledDaysOfWeek.Monday: return ResX.Ids_DayMonday;
                case ATScheduledDaysOfWeek.Tuesday: return ResX.Ids_DayTuesday;
                case ATScheduledDaysOfWeek.Wednesday: return ResX.Ids_DayWednesday;
                case ATScheduledDaysOfWeek.Thursday: return ResX.Ids_DayThursday;
                case ATScheduledDaysOfWeek.Friday: return ResX.Ids_DayFriday;
                case ATScheduledDaysOfWeek.Saturday: return ResX.Ids_DaySaturday;
                case ATScheduledDaysOfWeek.Sunday: return ResX.Ids_DaySunday;
            }
            return string.Empty;
        }

        private List<(string DayStr, string TimeStr)> GetTwentyforSeven()
        {
            return new List<(string DayStr, string TimeStr)>
            {
                (ResX.Ids_DayMonday, ResX.Ids_TwentyforHours),
                (ResX.Ids_DayTuesday, ResX.Ids_TwentyforHours),
                (ResX.Ids_DayWednesday, ResX.Ids_TwentyforHours),
                (ResX.Ids_DayThursday, ResX.Ids_TwentyforHours),
                (ResX.Ids_DayFriday, ResX.Ids_TwentyforHours),
                (ResX.Ids_DaySaturday, ResX.Ids_TwentyforHours),
                (ResX.Ids_DaySunday, ResX.Ids_TwentyforHours),
            };
        }

        /// <summary>
        /// Each range is laid on the reference date, shifted by diff, and then sorted by whether
        /// its start and end land before, on or after that date. Example: 08:00–17:00 with diff −10
        /// h gives 22:00 the day before through 07:00. That range is split into 22:00 through end
        /// of day on the previous day and 00:00–07:00 on the same day.
        /// </summary>
        private List<ATScheduledDaysImpl> GetConvertedDays(TimeSpan diff, DateTime now)
        {
            List<ATScheduledDaysImpl> convertedDays = null;
            // Returns null rather than an empty list when there is nothing to convert.
            if (_days == null || _days.Count == 0) { return convertedDays; }
            convertedDays = new List<ATScheduledDaysImpl>();
            // Only the year, month and day of this value are used, so every converted time carries
            // this fixed date; hour and minute are what matter, and seconds are dropped.
            DateTime start = DateTime.MinValue;

            foreach (ATScheduledDaysImpl days in _days)
            {
                List<ATScheduledTimeImpl> leftTimes = new List<ATScheduledTimeImpl>();
                foreach (IATScheduledTime time in days.Times)
                {
                    DateTime s = new DateTime(now.Year, now.Month, now.Day, time.Start.Hour, time.Start.Minute, 0);
                    DateTime e = new DateTime(now.Year, now.Month, now.Day, time.End.Hour, time.End.Minute, 0);
                    s = s.Add(diff);
                    e = e.Add(diff);

                    if (s.Date < now.Date && e.Date < now.Date)
                    {
                        // A range shifted entirely into the previous date moves whole to the
                        // previous day of the group's flags.
                        convertedDays.Add(new ATScheduledDaysImpl(days.Days.GetDayBevore(), new List<ATScheduledTimeImpl> {new ATScheduledTimeImpl(new DateTime(start.Year, start.Month, start.Day, s.Hour, s.Minute, 0), new DateTime(start.Year, start.Month, start.Day, e.Hour, e.Minute, 0)) }));
                    }
                    else if (s.Date < now.Date)
                    {
                        // A range that starts on the previous date is split at midnight, with the
                        // early part moved back a day.
                        DateTime endOfDay = s.EndOfDay();
                        convertedDays.Add(new ATScheduledDaysImpl(days.Days.GetDayBevore(), new List<ATScheduledTimeImpl> { new ATScheduledTimeImpl(new DateTime(start.Year, start.Month, start.Day, s.Hour, s.Minute, 0), new DateTime(start.Year, start.Month, start.Day, endOfDay.Hour, endOfDay.Minute, 0)) }));

                        DateTime startOfDay = e.StartOfDay();
                        // The part after midnight stays on the group's own days and waits in
                        // leftTimes.
                        leftTimes.Add(new ATScheduledTimeImpl(  new DateTime(start.Year, start.Month, start.Day, startOfDay.Hour, startOfDay.Minute, 0), new DateTime(start.Year, start.Month, start.Day, e.Hour, e.Minute, 0)));
                    }
                    else if (s.Date > now.Date && e.Date > now.Date)
                    {
                        // A range shifted entirely into the next date moves whole to the following
                        // day.
                        convertedDays.Add(new ATScheduledDaysImpl(days.Days.GetDayAfter(), new List<ATScheduledTimeImpl> { new ATScheduledTimeImpl(new DateTime(start.Year, start.Month, start.Day, s.Hour, s.Minute, 0), new DateTime(start.Year, start.Month, start.Day, e.Hour, e.Minute, 0)) }));
                    }
                    else if (e.Date > now.Date)
                    {
                        // A range that runs past midnight is split, and both parts are added at
                        // once, the later one to the following day.
                        DateTime endOfDay = s.EndOfDay();
                        convertedDays.Add(new ATScheduledDaysImpl(days.Days, new List<ATScheduledTimeImpl> { new ATScheduledTimeImpl(new DateTime(start.Year, start.Month, start.Day, s.Hour, s.Minute, 0), new DateTime(start.Year, start.Month, start.Day, endOfDay.Hour, endOfDay.Minute, 0)) }));

                        DateTime startOfDay = e.StartOfDay();
                        convertedDays.Add(new ATScheduledDaysImpl(days.Days.GetDayAfter(), new List<ATScheduledTimeImpl> { new ATScheduledTimeImpl(new DateTime(start.Year, start.Month, start.Day, startOfDay.Hour, startOfDay.Minute, 0), new DateTime(start.Year, start.Month, start.Day, e.Hour, e.Minute, 0)) }));
                    }
                    else { leftTimes.Add(new ATScheduledTimeImpl(new DateTime(start.Year, start.Month, start.Day, s.Hour, s.Minute, 0), new DateTime(start.Year, start.Month, start.Day, e.Hour, e.Minute, 0))); }

                }
                // The ranges that stay on the same days form one new group with the original
                // flags.
                if (leftTimes.Count > 0) { convertedDays.Add(new ATScheduledDaysImpl(days.Days, leftTimes)); }
            }
            // The pieces can leave several groups for the same day, so they are passed to
            // ATScheduledWeekConfigImpl.MergeDays, whose result is returned.
            return ATScheduledWeekConfigImpl.MergeDays(convertedDays);
        }

        private List<ATScheduledExclusionImpl> GetConvertedExclusions(TimeSpan diff)
        {
            // Returns null when there are no exclusions, matching GetConvertedDays.
            if (_exclusions == null || _exclusions.Count == 0) { return null; }
            List<ATScheduledExclusionImpl> convertedExclusions = new List<ATScheduledExclusionImpl>();

            foreach (ATScheduledExclusionImpl exclusion in _exclusions)
            {
                if (exclusion.IsForTheCompleteDay || exclusion.IsForMoreDays)
                {
                    // Full-day and multi-day exclusions are date-based, so they are copied without
                    // shifting.
                    convertedExclusions.Add(new ATScheduledExclusionImpl(exclusion.ID, exclusion.Name, exclusion.Description, exclusion.Annual, exclusion.Start, exclusion.End));
                }
                else 
                {
                    // Partial exclusions are shifted by diff and can move to another date; for
                    // example, 09:00–11:00 with diff −10 h becomes 23:00–01:00 starting the day
                    // before.
                    convertedExclusions.Add(new ATScheduledExclusionImpl(exclusion.ID, exclusion.Name, exclusion.Description, exclusion.Annual, exclusion.Start.Add(diff), exclusion.End.Add(diff)));
                }
            }
            return convertedExclusions;
        }
    }
}
