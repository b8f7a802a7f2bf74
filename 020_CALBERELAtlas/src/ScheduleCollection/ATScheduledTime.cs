/*
 * Represents one time-of-day range in which only hour, minute and Kind carry meaning. Every setter
 * rebuilds its input on January 1 of the year 1850 with seconds dropped, then calls Validate
 * before assigning, so a failed update leaves the stored values unchanged. Because all values
 * share that date, Start and End compare and sort by time of day alone, which ATScheduledDays
 * relies on for its keys.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ScheduleCollection
{
    /// <summary>
    /// stellt einen Uhrzeit Eintrag dar
    /// </summary>
    [DataContract()]
    public class ATScheduledTime : ATScheduledBase, ICloneable
    {
        #region ------------------------------ Declaration --------------------------------
        const int m_minYear = 1850;
        [DataMember()]
        public DateTime Start { get; private set; }
        [DataMember()]
        public DateTime End { get; private set; }
        /// <summary>
        /// Both values share one date, so this equals the time-of-day difference and is positive
        /// for any instance that passed Validate.
        /// </summary>
        public TimeSpan Duration { get { return End - Start; } }
        #endregion ------------------------------ Declaration --------------------------------
        #region ----------------------------------- Init ----------------------------------
        /// <summary>
        /// Hiermit kann ein Uhrzeit Eintrag erstellt werden
        /// Das Datum ist irrelevant und kann angegeben werden. 
        /// Der Wert wird genutzt um die Zeiten den gleichen Tag (egal welchen) zuzuordnen
        /// </summary>
        public ATScheduledTime(DateTime a_start, DateTime a_end)
        {
            Update(a_start, a_end);
        }

        private ATScheduledTime() { }
        #endregion ----------------------------------- Init ----------------------------------
        #region --------------------------------- Methods -------------------------------
        internal void UpdateStart(DateTime a_start)
        {
            // Example: 2024-05-07 08:15:42 becomes 1850-01-01 08:15:00 with the same Kind. The new
            // start is checked against the current End.
            DateTime start = new DateTime(m_minYear, DateTime.MinValue.Month, DateTime.MinValue.Day,
                a_start.Hour, a_start.Minute, 0, a_start.Kind);
            Validate(start, End);
            Start = start;
        }
        internal void UpdateEnd(DateTime a_end)
        {
            // The new end is checked against the current Start.
            DateTime end = new DateTime(m_minYear, DateTime.MinValue.Month, DateTime.MinValue.Day,
                a_end.Hour, a_end.Minute, 0, a_end.Kind);
            Validate(Start, end);
            End = end;
        }
        internal void Update(DateTime a_start, DateTime a_end)
        {
            DateTime start = new DateTime(m_minYear, DateTime.MinValue.Month, DateTime.MinValue.Day,
                a_start.Hour, a_start.Minute, 0, a_start.Kind);
            DateTime end = new DateTime(m_minYear, DateTime.MinValue.Month, DateTime.MinValue.Day,
                a_end.Hour, a_end.Minute, 0, a_end.Kind);

            Validate(start, end);

            Start = start;
            End = end;
        }

        public override string ToString()
        {
            return $"{Start.TimeOfDay} - {End.TimeOfDay}";
        }

        /// <summary>
        /// Accepted ranges start no later than 23:58 and end no earlier than 00:02, with start
        /// before end and matching Kind. The limits are built on each argument's own date, so they
        /// hold for whatever date the values carry.
        /// </summary>
        void Validate(DateTime a_start, DateTime a_end)
        {
            if (a_start.Kind != a_end.Kind)
            {
                throw new ArgumentOutOfRangeException($"a_start:{a_start.Kind} != a_end:{a_end.Kind}");
            }
            var _startLimit = new DateTime(a_start.Year, a_start.Month, a_start.Day, 23, 59, 0, a_start.Kind);
            if (a_start >= _startLimit)
            {
                throw new ArgumentOutOfRangeException($"{nameof(a_start)} >= {_startLimit.TimeOfDay}");
            }
            var _endLimit = new DateTime(a_end.Year, a_end.Month, a_end.Day, 0, 1, 0, a_end.Kind);
            if (a_end <= _endLimit)
            {
                throw new ArgumentOutOfRangeException($"{nameof(a_end)} <= {_endLimit.TimeOfDay}");
            }
            if (a_start.TimeOfDay >= a_end.TimeOfDay)
            {
                throw new ArgumentOutOfRangeException($"a_end <= a_start");
            }
            if ((a_end.TimeOfDay - a_start.TimeOfDay) < TimeSpan.FromMinutes(1))
            {
                throw new ArgumentOutOfRangeException($"a_end - a_start < 1");
            }
        }
        #endregion --------------------------------- Methods -------------------------------

        #region -------------------------- Interface ICloneable -------------------------------
        object ICloneable.Clone() { return this.Clone(); }
        public ATScheduledTime Clone()
        {
            // Goes through the public constructor, so the copy is normalized and validated again.
            return new ATScheduledTime(this.Start, this.End);
        }
        #endregion -------------------------- Interface ICloneable -------------------------------
    }
}
