/*
 * Holds a set of weekday flags together with daily time windows, and merges overlapping or nearly
 * adjacent windows on first read. Incoming windows go into a list sorted by their start, each
 * copied into an ATScheduledTimeImpl that reduces it to hour and minute on a fixed date, and each
 * add marks the merged list stale. Times, ContainsEqualTimes, IsEqual and ToString rebuild the
 * merged list from that sorted list when it is stale, and equality compares the merged windows in
 * order.
 */
using CALBEREL.Atlas.ScheduleCollection.Public;
using System;
using System.Collections.Generic;
using System.Text;

namespace CALBEREL.Atlas.ScheduleCollection
{
    public class ATScheduledDaysImpl : IATScheduledDays, IEquatable<IATScheduledDays>
    {
        /// <summary>
        /// Cleared by each accepted add; set true again only by the Times getter after it merges.
        /// </summary>
        private bool _timesMerged = false;
        /// <summary>
        /// Keyed by the Start as passed in, not by the normalized copy; a second window with the
        /// same Start makes SortedList.Add throw ArgumentException.
        /// </summary>
        private readonly SortedList<DateTime, ATScheduledTimeImpl> _timesOrig = new SortedList<DateTime, ATScheduledTimeImpl>();
        private readonly List<ATScheduledTimeImpl> _times = new List<ATScheduledTimeImpl>();


        public ATScheduledDaysOfWeek Days { get; private set; }
        public IReadOnlyList<IATScheduledTime> Times
        {
            get
            {
                if (!_timesMerged)
                {
                    this.Merge();
                    _timesMerged = true;
                }

                return _times;
            }
        }

        public ATScheduledDaysImpl(ATScheduledDaysOfWeek days, IReadOnlyList<IATScheduledTime> times)
        {
            this.Days = days;
            this.AddScheduledTimes(times);
        }

        internal ATScheduledDaysImpl(ATScheduledDaysDto dto)
        {
            this.Days = dto.Days;
            List<ATScheduledTimeImpl> times = new List<ATScheduledTimeImpl>();

            // Each tuple is a start and an end; an empty dto.Times makes AddScheduledTimes throw.
            foreach ((DateTime Item1, DateTime Item2) kv in dto.Times)
            {
                times.Add(new ATScheduledTimeImpl(kv.Item1, kv.Item2));
            }

            this.AddScheduledTimes(times.ToArray());
        }

        internal void AddScheduledTimes(IReadOnlyList<IATScheduledTime> times)
        {
            // Null and empty input both raise ArgumentNullException, while null entries and
            // windows whose end time of day is not after the start are skipped without error.
            if (times == null || times.Count == 0)
                throw new ArgumentNullException("times");

            foreach (IATScheduledTime scheduledTime in times)
            {
                if (scheduledTime == null)
                    continue;

                if (scheduledTime.Start.TimeOfDay >= scheduledTime.End.TimeOfDay)
                    continue;

                _timesOrig.Add(scheduledTime.Start, new ATScheduledTimeImpl(scheduledTime));
                this._timesMerged = false;
            }
        }

        internal void AddDays(ATScheduledDaysOfWeek a_days)
        {
            // Days is a flag set, so OR adds weekdays without removing any already held.
            this.Days |= a_days;
        }

        /// <summary>
        /// The "Times" must be ordered in advance (SortedList)!
        /// </summary>
        private void Merge()
        {
            SortedList<DateTime, ATScheduledTimeImpl> newList = new SortedList<DateTime, ATScheduledTimeImpl>();
            ATScheduledTimeImpl previous = null;

            // With nothing stored, the method returns before touching _times.
            if (_timesOrig.Count == 0)
                return;

            foreach (var kv in _timesOrig)
            {
                if (newList.Count == 0)
                {
                    newList.Add(kv.Key, kv.Value);
                    previous = kv.Value;
                    continue;
                }

                // A window starting less than two minutes after the previous merged end is folded
                // into it. For 08:00-10:00 then 10:01-12:00, 10:01 minus 2 minutes is 09:59 <
                // 10:00, giving one window 08:00-12:00; a start of 10:02 gives 10:00, which is not
                // less, so it stays separate.
                DateTime compareValue = kv.Key;
                compareValue = compareValue.AddMinutes(-2);

                if (compareValue.TimeOfDay < previous.End.TimeOfDay)
                {
                    if (kv.Value.End > previous.End)
                    {
                        // UpdateEnd changes the stored object itself, so the entry in _timesOrig
                        // keeps the extended end too.
                        previous.UpdateEnd(kv.Value.End);
                    }
                    continue;
                }
                else
                {
                    newList.Add(kv.Key, kv.Value);
                    previous = kv.Value;
                }
            }

            // Folded windows are left out; the list keeps the first window of each group with its
            // extended end.
            _times.Clear();

            _times.AddRange(newList.Values);
        }

        internal bool ContainsEqualTimes(IReadOnlyList<IATScheduledTime> times)
        {
            if (times == null)
                return false;

            // This merge does not set _timesMerged, so the next read of Times merges again.
            if (!_timesMerged)
                Merge();

            // Comparison is by position and by full DateTime; merged entries sit on the fixed 1850
            // date, so the caller's times must use that date and the same order to match.
            if (times.Count != _times.Count)
                return false;

            for (int t = 0; t < _times.Count; t++)
            {
                if (_times[t].Start != times[t].Start || _times[t].End != times[t].End)
                    return false;
            }

            return true;
        }

        internal bool IsEqual(IATScheduledDays a_days)
        {
            if (a_days == null)
                return false;

            // Reading Times merges both sides first when needed.
            if (this.Days != a_days.Days || this.Times.Count != a_days.Times.Count)
                return false;

            if (this.Times.Count > 0)
            {
                for (int i = 0; i < this.Times.Count; i++)
                {
                    if (this.Times[i].Start != a_days.Times[i].Start || this.Times[i].End != a_days.Times[i].End)
                        return false;
                }
            }

            return true;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Reads Times, so printing also merges as a side effect.
            sb.AppendLine($"\t{Days}");

            foreach (var time in Times)
            {
                sb.AppendLine($"\t\t{time.Start.TimeOfDay}-{time.End.TimeOfDay}");
            }

            return sb.ToString();
        }

        public bool Equals(IATScheduledDays other)
        {
            // Any other IATScheduledDays implementation compares unequal, even with the same days
            // and times.
            ATScheduledDaysImpl dayImpl = other as ATScheduledDaysImpl;

            if (dayImpl == null)
            {
                return false;
            }

            return IsEqual(dayImpl);
        }
    }
}
