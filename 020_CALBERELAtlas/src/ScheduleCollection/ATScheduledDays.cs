/*
 * Holds one weekly schedule entry: a set of weekdays combined as flags, plus time-of-day ranges
 * kept in a SortedList keyed by each range's Start. The internal add and remove methods change
 * that list and then call Merge. Merge folds ranges that overlap, or that start at most one minute
 * after the previous end, into one. The batch variants merge only once, at the end, and the
 * constructor does not merge. GetFirstTime, GetLastTime and TryGetNextTime read the sorted list to
 * find range boundaries for a given date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace CALBEREL.Atlas.ScheduleCollection
{
    [DataContract]
    public class ATScheduledDays : ATScheduledBase, ICloneable
    {
        /// <summary>
        /// Weekday set. AddDays and RemoveDays change it with bitwise operations, and they reject
        /// Unknown, as the constructor does.
        /// </summary>
        [DataMember]
        public ATDaysOfWeek Days { get; private set; }
        [DataMember]
        private readonly SortedList<DateTime, ATScheduledTime> m_times = new SortedList<DateTime, ATScheduledTime>();
        /// <summary>
        /// Returns the live list itself, so changes made through it bypass Validate and Merge.
        /// </summary>
        public SortedList<DateTime, ATScheduledTime> Times
        {
            get { return m_times; }
        }
        /// <summary>
        /// Null items are skipped. An item whose Start is already present is dropped, so the first
        /// one wins. Ranges are stored by reference and are not passed through Validate or Merge.
        /// </summary>
        public ATScheduledDays(ATDaysOfWeek a_days, IEnumerable<ATScheduledTime> a_times)
        {
            if (a_days == ATDaysOfWeek.Unknown)
            {
                throw new ArgumentException("'a_days' may not be 'Unknown'!");
            }
            if (a_times == null || a_times.Count() == 0)
            {
                throw new ArgumentException("'a_times' may not be null or empty!");
            }
            foreach (var time in a_times)
            {
                if (time != null && !m_times.ContainsKey(time.Start))
                {
                    m_times.Add(time.Start, time);
                }
            }
            Days = a_days;
        }

        private ATScheduledDays() { }

        /// <summary>
        /// Compares position by position, which works because both lists are ordered by Start.
        /// Start and End are compared as full DateTime values, whereas ContainsEqualTimes compares
        /// ends by time of day.
        /// </summary>
        public bool IsEquals(ATScheduledDays a_days)
        {
            if (a_days == null)
            {
                return false;
            }
            if (Days != a_days.Days ||
                Times.Count != a_days.Times.Count)
            {
                return false;
            }
            if (Times.Count > 0)
            {
                for (int i = 0; i < Times.Count; i++)
                {
                    if (Times.Values[i].Start != a_days.Times.Values[i].Start ||
                        Times.Values[i].End != a_days.Times.Values[i].End)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        internal void AddDays(ATDaysOfWeek a_days)
        {
            if (a_days == ATDaysOfWeek.Unknown)
            {
                throw new ArgumentException("'a_days' may not be 'Unknown'!");
            }
            // Bitwise OR adds the given flags; flags already present stay set.
            Days = Days | a_days;
        }

        internal void RemoveDays(ATDaysOfWeek a_days)
        {
            if (a_days == ATDaysOfWeek.Unknown)
            {
                throw new ArgumentException("'a_days' may not be 'Unknown'!");
            }
            // AND with the complement clears only the given flags and leaves the others set.
            Days = Days & ~a_days;
        }

        internal void AddOrUpdateTime(ATScheduledTime a_time)
        {
            AddOrUpdateTime(a_time, true);
        }

        /// <summary>
        /// A range whose Start already exists replaces that entry's end in place, shorter or
        /// longer, instead of adding a second entry.
        /// </summary>
        private void AddOrUpdateTime(ATScheduledTime a_time, bool a_doMerge)
        {
            Validate(a_time);
            ATScheduledTime exist = null;
            if (m_times.TryGetValue(a_time.Start, out exist))
            {
                // Same start and same end time means nothing changes, so it returns before
                // merging.
                if (exist.End.TimeOfDay == a_time.End.TimeOfDay)
                {
                    return;
                }
                // UpdateEnd normalizes and validates again. It mutates the stored object, which
                // the caller that passed it in may also hold.
                exist.UpdateEnd(a_time.End);
            }
            else
            {
                m_times.Add(a_time.Start, a_time);
            }
            if (a_doMerge)
            {
                Merge();
            }
        }

        /// <summary>
        /// Unlike the constructor, this throws ApplicationException for null or empty input. Items
        /// are added without merging, and Merge runs once at the end. If an item fails Validate,
        /// the earlier items stay added and the final Merge is not reached.
        /// </summary>
        internal void AddOrUpdateTimes(IEnumerable<ATScheduledTime> a_times)
        {
            if (a_times == null || a_times.Count() == 0)
            {
                throw new ApplicationException("'a_times' may not be null or empty!");
            }
            foreach (var time in a_times)
            {
                if (time != null)
                {
                    AddOrUpdateTime(time, false);
                }
            }
            Merge();
        }

        internal void RemoveTime(ATScheduledTime a_time)
        {
            if (a_time == null)
            {
                throw new ArgumentNullException("a_time");
            }
            RemoveTime(a_time, true);
        }

        private void RemoveTime(ATScheduledTime a_time, bool a_doMerge)
        {
            // Removal matches on Start only. The End of a_time is ignored, and an absent Start
            // changes nothing.
            if (m_times.ContainsKey(a_time.Start))
            {
                m_times.Remove(a_time.Start);
            }
            if (a_doMerge)
            {
                Merge();
            }
        }

        /// <summary>
        /// An empty sequence is accepted here and only triggers a Merge.
        /// </summary>
        internal void RemoveTimes(IEnumerable<ATScheduledTime> a_times)
        {
            if (a_times == null)
            {
                throw new ArgumentNullException("a_times");
            }
            foreach (var time in a_times)
            {
                if (time != null)
                {
                    RemoveTime(time, false);
                }
            }
            Merge();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Produces the Days value followed by ' -->' and then each range as ' 08:00:00 -
            // 12:00:00;' using ATScheduledTime.ToString.
            sb.Append($"Days: {Days} -->");
            Times.Values.ForEach(time => sb.Append($" {time};"));
            return sb.ToString();
        }

        /// <summary>
        /// Checks only for null and that Start lies before End by time of day. The finer limits are
        /// enforced by ATScheduledTime itself.
        /// </summary>
        void Validate(ATScheduledTime a_time)
        {
            if (a_time == null)
            {
                throw new ArgumentNullException("a_time");
            }
            if (a_time.Start.TimeOfDay >= a_time.End.TimeOfDay)
            {
                throw new ArgumentException("'a_time.Start' may not be greater or equal like 'a_time.End'!");
            }
        }

        /// <summary>
        /// Matches when both lists have the same count and every own Start exists as a key in
        /// a_times with the same End time of day. With equal counts and unique keys, this is a
        /// one-to-one match.
        /// </summary>
        internal bool ContainsEqualTimes(SortedList<DateTime, ATScheduledTime> a_times)
        {
            if (a_times == null)
            {
                return false;
            }
            if (a_times.Count != m_times.Count)
            {
                return false;
            }
            foreach (var ct in m_times)
            {
                ATScheduledTime t = null;
                if (!a_times.TryGetValue(ct.Key, out t))
                {
                    return false;
                }
                if (ct.Value.End.TimeOfDay != t.End.TimeOfDay)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the list in one pass over the Start-sorted entries. It tracks the last kept
        /// range and absorbs each following range into it when they overlap or nearly touch.
        /// </summary>
        void Merge()
        {
            SortedList<DateTime, ATScheduledTime> temp = new SortedList<DateTime, ATScheduledTime>();
            ATScheduledTime last = null;
            if (m_times.Count == 0)
            {
                return;
            }
            foreach (var ct in m_times)
            {
                if (temp.Count == 0)
                {
                    temp.Add(ct.Key, ct.Value);
                    last = ct.Value;
                }
                else
                {
                    // A range is absorbed when its start minus two minutes is before the last kept
                    // end. Example: last 08:00-12:00 and next 12:01-14:00 gives 11:59 < 12:00, so
                    // last becomes 08:00-14:00. A next start of 12:02 gives 12:00, which is not
                    // less, so it stays separate.
                    if (ct.Key.AddMinutes(-2).TimeOfDay < last.End.TimeOfDay)
                    {
                        // es gibt eine Überschneidung oder das Ende liegt in der Vergangenheit
                        if (ct.Value.End > last.End)
                        {
                            // Extends the kept object in place. temp holds that same object, so
                            // the merged end survives the rebuild. A range lying wholly inside the
                            // last one is simply dropped.
                            last.UpdateEnd(ct.Value.End);
                        }
                        // else ignore this time
                    }
                    else
                    {
                        temp.Add(ct.Key, ct.Value);
                        last = ct.Value;
                    }
                }
            }
            // Clearing and refilling keeps the same SortedList instance, so references handed out
            // by Times stay current.
            m_times.Clear();
            foreach (var n in temp)
            {
                m_times.Add(n.Key, n.Value);
            }
        }

        internal DateTime GetFirstTime()
        {
            // Earliest Start. SortedList throws ArgumentOutOfRangeException when the list is
            // empty.
            return m_times.Values[0].Start;
        }

        internal DateTime GetLastTime()
        {
            // End of the entry with the latest Start, which after Merge is also the latest end.
            return m_times.Values[m_times.Count - 1].End;
        }

        /// <summary>
        /// Scans ranges in start order and returns the first boundary at or after the time of day
        /// of a_dateTime, placed on that date with seconds dropped. Example with 08:00-12:00 and
        /// 13:00-17:00: at 09:15 the result is 12:00 with a_isStartTime false. At 12:30 it is 13:00
        /// with true. After 17:00 it returns false.
        /// </summary>
        internal bool TryGetNextTime(DateTime a_dateTime, out DateTime a_dateTimeNext, out bool a_isStartTime)
        {
            a_dateTimeNext = DateTime.MinValue;
            a_isStartTime = false;
            foreach (var item in m_times)
            {
                if (a_dateTime.TimeOfDay <= item.Value.Start.TimeOfDay)
                {
                    a_dateTimeNext =
                        new DateTime(a_dateTime.Year, a_dateTime.Month, a_dateTime.Day,
                        item.Value.Start.Hour, item.Value.Start.Minute, 0, item.Value.Start.Kind);
                    a_isStartTime = true;
                    return true;
                }
                else if (a_dateTime.TimeOfDay < item.Value.End.TimeOfDay)
                {
                    a_dateTimeNext =
                        new DateTime(a_dateTime.Year, a_dateTime.Month, a_dateTime.Day,
                        item.Value.End.Hour, item.Value.End.Minute, 0, item.Value.End.Kind);
                    a_isStartTime = false;
                    return true;
                }
            }
            return false;
        }

        object ICloneable.Clone() { return this.Clone(); }
        /// <summary>
        /// Deep copy: each range is cloned, so the copy shares no ATScheduledTime objects. Because
        /// the constructor rejects an empty sequence, cloning an instance with no ranges throws
        /// ArgumentException.
        /// </summary>
        public ATScheduledDays Clone()
        {
            List<ATScheduledTime> times = new List<ATScheduledTime>();
            m_times.ForEach(x => times.Add(x.Value.Clone()));
            return new ATScheduledDays(Days, times);
        }
    }
}
