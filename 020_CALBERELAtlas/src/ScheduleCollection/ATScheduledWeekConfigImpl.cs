/*
 * Keeps a weekly schedule: sets of weekdays with time windows, named exclusion periods, and a time
 * zone. Added days pile up in `_daysOrig` and are merged lazily into `_days`, where consecutive
 * weekdays with equal times form one group. Exclusions whose dates have passed are lazily moved to
 * a past list, or shifted into the current year if annual. The readers merge what they need under
 * `_syncRoot` before using the lists, and each add call marks its list stale. `Clone` builds a new
 * instance by replaying the add calls from the stored entries.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.ScheduleCollection.Public;
using CALBEREL.Atlas.ScheduleCollection.Public.DTOs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CALBEREL.Atlas.ScheduleCollection
{
    internal class ATScheduledWeekConfigImpl : IATScheduledWeekConfig, ICloneable
    {
        /// <summary>
        /// Used to log exceptions just before they are rethrown.
        /// </summary>
        private IATLog _log;
        /// <summary>
        /// False means `_days` no longer matches `_daysOrig`; `AddDays` clears it and `MergeDays`
        /// sets it.
        /// </summary>
        private bool _daysMerged = false;
        /// <summary>
        /// False means `_exclusions` has not been sorted into current and past since the last
        /// `AddExclusion`.
        /// </summary>
        private bool _exclusionMerged = false;
        /// <summary>
        /// Defaults to UTC. `MergeExclusions` uses it to get today's date, and both equality checks
        /// compare it.
        /// </summary>
        private TimeZoneInfo _timeZoneInfo = TimeZoneInfo.Utc;
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Raw day entries in the order added. They are kept so the merge can be redone from
        /// scratch and so `Clone` can replay them; `_days` below is only ever derived from this
        /// list.
        /// </summary>
        private readonly List<ATScheduledDaysImpl> _daysOrig = new List<ATScheduledDaysImpl>();
        private readonly List<ATScheduledDaysImpl> _days = new List<ATScheduledDaysImpl>();
        /// <summary>
        /// Non-annual exclusions that ended before today, moved here by `MergeExclusions`.
        /// `GetExclusions` and `IsEqual` still include them, but the readonly DTO and the worker do
        /// not.
        /// </summary>
        private readonly List<ATScheduledExclusionImpl> _exclusionsFromPast = new List<ATScheduledExclusionImpl>();
        private readonly List<ATScheduledExclusionImpl> _exclusions = new List<ATScheduledExclusionImpl>();
        private ATScheduledWeekConfigImpl() { }

        internal ATScheduledWeekConfigImpl(IATLog logger) : this()
        {
            _log = logger.Verify();
        }

        public bool IsEmpty
        {
            get
            {
                lock (_syncRoot)
                {
                    // Reads the raw lists without merging, so it is true only when nothing was
                    // ever added.
                    return _days.Count == 0 && _daysOrig.Count == 0 && _exclusions.Count == 0 && _exclusionsFromPast.Count == 0;
                }
            }
        }
        /// <summary>
        /// Merges first, then builds a readonly week from the merged days and current exclusions.
        /// Its days and exclusions are copied into plain DTO lists, so the DTO holds tuples and
        /// values rather than the internal objects.
        /// </summary>
        public ATScheduledWeekReadonlyDto CreateReadonly()
        {
            lock (_syncRoot)
            {
                MergeDays();
                MergeExclusions();

                var scheduledWeek = new ATScheduledWeekReadonlyImpl(_days, _exclusions, _timeZoneInfo);
                var daysList = new List<ATScheduledDaysDto>();
                foreach (var day in scheduledWeek.Days)
                {
                    var timesList = new List<(DateTime Start, DateTime End)>();
                    foreach (var time in day.Times)
                    {
                        timesList.Add((time.Start, time.End));
                    }
                    daysList.Add(new ATScheduledDaysDto { Days = day.Days, Times = timesList });
                }

                var exclusionList = new List<ATScheduledExclusionDto>();
                foreach (var e in scheduledWeek.Exclusions)
                {
                    exclusionList.Add(new ATScheduledExclusionDto
                    {
                        ID = e.ID,
                        Name = e.Name,
                        Description = e.Description,
                        Annual = e.Annual,
                        Start = e.Start,
                        End = e.End,
                    });
                }

                var ret = new ATScheduledWeekReadonlyDto
                {
                    TimeZoneInfo = _timeZoneInfo,
                    Days = daysList,
                    Exclusions = exclusionList
                };
                return ret;
            }
        }

        /// <summary>
        /// The worker gets the merged day list and only the current exclusions, not the past ones.
        /// </summary>
        public IATScheduledWeekWorker CreateWorker(object optionalSender = null, string workerName = null)
        {
            lock (_syncRoot)
            {
                MergeDays();
                MergeExclusions();
                return new ATScheduledWeekWorkerImpl(_days, _exclusions, optionalSender, _log, workerName);
            }
        }

        public void SetTimeZone(TimeZoneInfo timeZoneInfo)
        {
            if (timeZoneInfo == null)
            {
                throw new ArgumentNullException(nameof(timeZoneInfo));
            }

            _timeZoneInfo = timeZoneInfo;
        }

        public TimeZoneInfo GetTimeZoneInfo()
        {
            return _timeZoneInfo;
        }
        /// <summary>
        /// All checks run before the lock: `days` must not be zero, `times` must be non-empty, and
        /// every pair must have `End` after `Start`. A bad pair therefore throws before anything is
        /// stored.
        /// </summary>
        public void AddDays(ATScheduledDaysOfWeek days, List<(DateTime Start, DateTime End)> times)
        {
            if (days == 0)
            {
                throw new ArgumentException(nameof(days));
            }
            if (times == null || times.Count == 0)
            {
                throw new ArgumentNullException(nameof(times));
            }

            // The time objects are built before locking so that validation failures leave the
            // instance unchanged.
            var actualScheduledTimes = new List<ATScheduledTimeImpl>();
            foreach (var time in times)
            {
                if (time.End <= time.Start)
                {
                    throw new ArgumentException("Invalid time pairs");
                }

                actualScheduledTimes.Add(new ATScheduledTimeImpl(time.Start, time.End));
            }

            lock (_syncRoot)
            {
                var days1 = new ATScheduledDaysImpl(days, actualScheduledTimes);
                _daysOrig.Add(days1);
                // Only marks days stale; the grouping work is deferred to the next reader.
                _daysMerged = false;
            }
        }

        /// <summary>
        /// Returns the internal `_days` list itself, which a later merge clears and refills.
        /// </summary>
        public IReadOnlyList<IATScheduledDays> GetDays()
        {
            lock (_syncRoot)
            {
                MergeDays();
                return _days;
            }
        }
        /// <summary>
        /// An `end` of `DateTime.MinValue` means no end was given. Checks before the `try` throw
        /// without logging; failures after it are logged and rethrown. Rebuilt dates keep only
        /// whole seconds, and an annual Feb 29 moved to a non-leap year throws from the `DateTime`
        /// constructor.
        /// </summary>
        public void AddExclusion(Guid id, string name, string description, bool annual, DateTime start, DateTime end)
        {
            if (id == Guid.Empty)
            {
                throw new ArgumentException(nameof(id));
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }
            // `start` is required; `end` is either absent or strictly after `start`.
            if (start == DateTime.MinValue || (end != DateTime.MinValue && end <= start))
            {
                throw new ArgumentException("Invalid time pair start, end");
            }

            try
            {
                var yearS = start.Year;
                var yearE = end.Year;
                var diff = 0;
                if (annual)
                {
                    // Annual with an end already past, judged on local `DateTime.Now` rather than
                    // `_timeZoneInfo`. `yearS` becomes the current year and `yearE` the current
                    // year plus the original year span.
                    if (end != DateTime.MinValue && end < DateTime.Now)
                    {
                        diff = yearE - yearS;
                        yearS = start.Year + (DateTime.Now.Year - start.Year);
                        yearE = end.Year + (DateTime.Now.Year - end.Year) + diff;
                        // Example: start 2020-12-24 and end 2020-12-26 with now 2024-06-01 give
                        // diff 0 and both years 2024, and 2024-12-26 is still ahead, so they stay.
                        // With now 2024-12-30, both move to 2025.
                        if (new DateTime(yearE, end.Month, end.Day, end.Hour, end.Minute, end.Second) < DateTime.Now)
                        {
                            yearS++;
                            yearE++;
                        }
                    }
                    else if (end == DateTime.MinValue && start < DateTime.Now)
                    {
                        // Annual with no end and a start already past: move the start to this
                        // year, or to next year if that date has already passed.
                        yearS = start.Year + (DateTime.Now.Year - start.Year);
                        if (new DateTime(yearS, start.Month, start.Day, start.Hour, start.Minute, start.Second) < DateTime.Now)
                        {
                            yearS++;
                        }
                    }
                }

                // Rebuilt even when nothing shifted, which drops sub-second parts of both values.
                start = new DateTime(yearS, start.Month, start.Day, start.Hour, start.Minute, start.Second);
                if (end != DateTime.MinValue)
                {
                    end = new DateTime(yearE, end.Month, end.Day, end.Hour, end.Minute, end.Second);
                }
                lock (_syncRoot)
                {
                    // Duplicate IDs are checked only against `_exclusions`, not against
                    // `_exclusionsFromPast`.
                    if (_exclusions.Any(x => x.ID == id))
                    {
                        throw new ArgumentOutOfRangeException("id already exists!");
                    }
                    _exclusions.Add(new ATScheduledExclusionImpl(id, name, description, annual, start, end));
                    _exclusionMerged = false;
                }
            }
            catch (Exception ex)
            {
                // Covers year-adjustment failures and the duplicate-ID exception; they are logged,
                // then rethrown unchanged.
                _log.ERROR(ex);
                throw;
            }
        }
        /// <summary>
        /// Returns a new list with current exclusions first and past ones after; `EqualExclusions`
        /// relies on this order.
        /// </summary>
        public IReadOnlyList<IATScheduledExclusion> GetExclusions()
        {
            lock (_syncRoot)
            {
                MergeExclusions();
                var ret = _exclusions.ToList();
                foreach (var item in _exclusionsFromPast)
                {
                    ret.Add(item);
                }
                return ret;
            }
        }

        /// <summary>
        /// Compares only days, plus the base UTC offset, so two different zones with the same base
        /// offset pass. Exclusions are ignored.
        /// </summary>
        public bool DaysAreEqual(IATScheduledWeekConfig scheduledWeek)
        {
            if (scheduledWeek == null)
            {
                throw new ArgumentNullException(nameof(scheduledWeek));
            }
            if (scheduledWeek == this)
            {
                return true;
            }
            if (_timeZoneInfo.BaseUtcOffset != scheduledWeek.GetTimeZoneInfo().BaseUtcOffset)
            {
                return false;
            }
            try
            {
                // The other side's days are fetched before this lock is taken. When the other side
                // is also this type, its lock is then never held at the same time as this one.
                var otherDays = scheduledWeek.GetDays();
                lock (_syncRoot)
                {
                    MergeDays();
                    if (!EqualDays(otherDays))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.ERROR(ex);
                throw;
            }
            return true;
        }

        /// <summary>
        /// Compares days and all exclusions. The time zone check uses `TimeZoneInfo.Equals`, which
        /// is stricter than the offset check in `DaysAreEqual`.
        /// </summary>
        public bool IsEqual(IATScheduledWeekConfig scheduledWeek)
        {
            if (scheduledWeek == null)
            {
                throw new ArgumentNullException(nameof(scheduledWeek));
            }
            try
            {
                if (scheduledWeek == this)
                {
                    return true;
                }
                if (!scheduledWeek.GetTimeZoneInfo().Equals(_timeZoneInfo))
                {
                    return false;
                }
                // As in `DaysAreEqual`, the other side's lists are read before this instance
                // locks.
                var otherDays = scheduledWeek.GetDays();
                var otherExclusions = scheduledWeek.GetExclusions();
                lock (_syncRoot)
                {
                    MergeDays();
                    MergeExclusions();
                    if (!EqualDays(otherDays) || !EqualExclusions(otherExclusions))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.ERROR(ex);
                throw;
            }
            return true;
        }

        /// <summary>
        /// Replays the raw day entries and every exclusion through the clone's own add methods, so
        /// the clone validates them and redoes its own merging and annual year shifts. Past
        /// exclusions go back into the clone's current list until its next merge.
        /// </summary>
        public object Clone()
        {
            try
            {
                var clone = ATScheduledWeekConfigFactory.GetAnInstance(null);
                clone.SetTimeZone(_timeZoneInfo);

                lock (_syncRoot)
                {
                    foreach (var day in _daysOrig)
                    {
                        var scheduledTimes = new List<(DateTime Start, DateTime End)>();
                        foreach (var time in day.Times)
                        {
                            scheduledTimes.Add((time.Start, time.End));
                        }

                        clone.AddDays(day.Days, scheduledTimes);
                    }
                    foreach (var e in _exclusionsFromPast)
                    {
                        clone.AddExclusion(e.ID, e.Name, e.Description, e.Annual, e.Start, e.End);
                    }
                    foreach (var e in _exclusions)
                    {
                        clone.AddExclusion(e.ID, e.Name, e.Description, e.Annual, e.Start, e.End);
                    }
                }

                return clone;
            }
            catch (Exception ex)
            {
                _log.ERROR(ex);
                throw;
            }
        }

        /// <summary>
        /// Calls `GetDays` and `GetExclusions`, so printing triggers any pending merges.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine($"TimeZoneInfo: {_timeZoneInfo}");
            sb.AppendLine($"Days:");
            var days = GetDays();
            foreach (var d in days)
            {
                sb.AppendLine(d.ToString());
            }
            sb.AppendLine($"Exclusions:");
            var exclusions = GetExclusions();
            foreach (var ex in exclusions)
            {
                sb.AppendLine(ex.ToString());
            }
            return sb.ToString();
        }

        private void MergeDays()
        {
            if (_daysMerged)
            {
                return;
            }
            // With no raw entries there is nothing to rebuild; `_days` is only ever filled from
            // `_daysOrig`.
            if (_daysOrig.Count == 0)
            {
                _daysMerged = true;
                return;
            }
            _days.Clear();
            _days.AddRange(MergeDays(_daysOrig));
            _daysMerged = true;
        }

        /// <summary>
        /// Two passes over the weekdays, in the same order. Starting from Sunday, `Increment` is
        /// applied and a zero result is skipped, until Sunday comes round again, so Sunday is
        /// visited last. The first pass builds one entry per weekday by merging the times of every
        /// input entry whose flags include that day.
        /// </summary>
        internal static List<ATScheduledDaysImpl> MergeDays(List<ATScheduledDaysImpl> days)
        {
            var sorted = new SortedList<ATScheduledDaysOfWeek, ATScheduledDaysImpl>();
            var day = ATScheduledDaysOfWeek.Sunday;
            do
            {
                day = day.Increment();
                if (day == 0)
                {
                    day = day.Increment();
                }
                foreach (var d in days.ToArray())
                {
                    if ((d.Days & day) == 0)
                    {
                        continue;
                    }
                    // The first input entry for a weekday creates that day's entry; later entries
                    // for the same day add their times to it.
                    if (!sorted.TryGetValue(day, out var o))
                    {
                        sorted.Add(day, new ATScheduledDaysImpl(day, d.Times));
                        continue;
                    }
                    o.AddScheduledTimes(d.Times);
                }
            } while (day != ATScheduledDaysOfWeek.Sunday);
            // The second pass folds runs of consecutive weekdays into one group. Example: an entry
            // for Mon–Fri 08:00–12:00 and another for Sat 08:00–12:00, with nothing on Sunday,
            // give one group for Mon–Sat.
            ATScheduledDaysImpl prevADO = null;
            var ret = new List<ATScheduledDaysImpl>();
            day = ATScheduledDaysOfWeek.Sunday;
            do
            {
                day = day.Increment();
                if (day == 0)
                {
                    day = day.Increment();
                }
                if (!sorted.TryGetValue(day, out var o))
                {
                    // A weekday with no times breaks the run, so the next scheduled day starts a
                    // new group.
                    prevADO = null;
                    continue;
                }
                if (prevADO == null)
                {
                    prevADO = o;
                    ret.Add(o);
                    continue;
                }
                else
                {
                    // Equal times extend the current group by adding this weekday's flag to it.
                    if (prevADO.ContainsEqualTimes(o.Times))
                    {
                        prevADO.AddDays(o.Days);
                    }
                    else
                    {
                        // Unequal times add this day as its own entry and clear `prevADO`.
                        prevADO = null;
                        ret.Add(o);
                    }
                }
            } while (day != ATScheduledDaysOfWeek.Sunday);

            return ret;
        }

        /// <summary>
        /// Sorts exclusions by today's date in `_timeZoneInfo`. Exclusions that start today or
        /// later are left alone, as are multi-day ones still running. Past non-annual ones move to
        /// `_exclusionsFromPast`, and past annual ones are shifted in place.
        /// </summary>
        private void MergeExclusions()
        {
            if (_exclusionMerged)
            {
                return;
            }
            if (_exclusions.Count == 0)
            {
                _exclusionMerged = true;
                return;
            }
            var now = TimeZoneInfo.ConvertTime(DateTime.UtcNow, TimeZoneInfo.Utc, _timeZoneInfo);
            // Iterates over a copy because entries are removed from `_exclusions` inside the loop.
            foreach (var e in _exclusions.ToArray())
            {
                if (e.Start.Date < now.Date)
                {
                    if (e.IsForMoreDays)
                    {
                        if (e.End.Date >= now.Date)
                        {
                            continue;
                        }
                    }
                    if (!e.Annual)
                    {
                        _exclusionsFromPast.Add(e);
                        _exclusions.Remove(e);
                        continue;
                    }
                    else
                    {
                        // Annual exclusions are shifted by whole years to the current year. A
                        // single-day window with times is shifted one year further when its date
                        // this year has already passed. Example: a start in 2021 with now in 2024
                        // gives a diff of 3, so the shift is 3 years, or 4 years for a timed
                        // window whose date this year has passed.
                        var diff = now.Year - e.Start.Year;
                        if (e.IsForTheCompleteDay)
                        {
                            // A whole-day exclusion keeps no end; its end is stored as `MinValue`.
                            e.Update(e.Name, e.Description, e.Annual, e.Start.AddYears(diff), DateTime.MinValue);
                        }
                        else if (e.IsForMoreDays)
                        {
                            e.Update(e.Name, e.Description, e.Annual, e.Start.AddYears(diff), e.End.AddYears(diff));
                        }
                        else
                        {
                            if (e.Start.AddYears(diff).Date < now.Date)
                            {
                                diff++;
                            }
                            e.Update(e.Name, e.Description, e.Annual, e.Start.AddYears(diff), e.End.AddYears(diff));
                        }
                        continue;
                    }
                }
            }
            _exclusionMerged = true;
        }

        /// <summary>
        /// Compares position by position, so both lists must be merged in the same weekday order.
        /// The caller merges `_days` and holds the lock first.
        /// </summary>
        private bool EqualDays(IReadOnlyList<IATScheduledDays> days)
        {
            if (days.Count != _days.Count)
            {
                return false;
            }
            if (_days.Count > 0)
            {
                try
                {
                    for (int i = 0; i < _days.Count; i++)
                    {
                        if (!_days[i].IsEqual(days[i]))
                        {
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.ERROR(ex);
                    throw;
                }
            }

            return true;
        }

        private bool EqualExclusions(IReadOnlyList<IATScheduledExclusion> exclusions)
        {
            // Current and ended exclusions on this side are compared, in the order GetExclusions
            // returns them. Their order must match the other side's list position by position.
            var own = _exclusions.Concat(_exclusionsFromPast).ToList();
            // A different total, counting past exclusions, means the two are unequal.
            if (own.Count != exclusions.Count)
            {
                return false;
            }
            if (exclusions.Count == 0)
            {
                return true;
            }
            try
            {
                for (int i = 0; i < own.Count; i++)
                {
                    // A null entry on either side makes the lists unequal, without calling
                    // `IsEquals`.
                    if (own[i] == null || exclusions[i] == null)
                    {
                        return false;
                    }
                    if (!own[i].IsEquals(exclusions[i]))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.ERROR(ex);
                throw;
            }
            return true;
        }
    }
}
