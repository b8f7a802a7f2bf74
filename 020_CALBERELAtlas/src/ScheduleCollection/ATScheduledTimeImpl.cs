/*
 * Represents one daily time window reduced to hour and minute on the fixed date 1 January 1850,
 * keeping the DateTimeKind. Both constructors and UpdateEnd rebuild the values on that date and
 * run Validate before storing, so an invalid window throws and nothing is changed.
 */
using CALBEREL.Atlas.ScheduleCollection.Public;
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ScheduleCollection
{
    [DataContract]
    public class ATScheduledTimeImpl : IATScheduledTime
    {
        /// <summary>
        /// Every stored value uses this year, so comparing Start and End compares only time of day.
        /// </summary>
        private const int _minYear = 1850;

        #region Properties
        [DataMember]
        public DateTime Start { get; private set; }

        [DataMember]
        public DateTime End { get; private set; }
        #endregion

        #region Constructors

        public ATScheduledTimeImpl(DateTime start, DateTime end)
        {
            this.Update(start, end);
        }

        internal ATScheduledTimeImpl(IATScheduledTime time)
        {
            this.Update(time.Start, time.End);
        }
        #endregion

        internal void UpdateEnd(DateTime a_end)
        {
            // Checked against the current Start, so an end at or before it throws.
            DateTime end = new DateTime(_minYear, DateTime.MinValue.Month, DateTime.MinValue.Day, a_end.Hour, a_end.Minute, 0, a_end.Kind);
            Validate(this.Start, end);

            this.End = end;
        }

        private void Update(DateTime start, DateTime end)
        {
            // Seconds and smaller units are dropped: 22:30:45 becomes 1850-01-01 22:30:00.
            DateTime startEX = new DateTime(_minYear, DateTime.MinValue.Month, DateTime.MinValue.Day, start.Hour, start.Minute, 0, start.Kind);
            DateTime endEX = new DateTime(_minYear, DateTime.MinValue.Month, DateTime.MinValue.Day, end.Hour, end.Minute, 0, end.Kind);
            Validate(startEX, endEX);

            this.Start = startEX;
            this.End = endEX;
        }

        private void Validate(DateTime a_start, DateTime a_end)
        {
            if (a_start.Kind != a_end.Kind)
            {
                throw new ArgumentOutOfRangeException($"a_start:{a_start.Kind} != a_end:{a_end.Kind}");
            }

            // Start must be before 23:59 and end after 00:01 on its date, with start strictly
            // before end by time of day; at minute precision the one-minute check follows from
            // that.
            var startDCheck = new DateTime(a_start.Year, a_start.Month, a_start.Day, 23, 59, 0, a_start.Kind);
            if (a_start >= startDCheck)
            {
                throw new ArgumentOutOfRangeException($"{nameof(a_start)} >= {startDCheck.TimeOfDay}");
            }

            var endDCheck = new DateTime(a_end.Year, a_end.Month, a_end.Day, 0, 1, 0, a_end.Kind);
            if (a_end <= endDCheck)
            {
                throw new ArgumentOutOfRangeException($"{nameof(a_end)} <= {endDCheck.TimeOfDay}");
            }

            if (a_start.TimeOfDay >= a_end.TimeOfDay)
            {
                throw new ArgumentOutOfRangeException("a_end <= a_start");
            }

            if ((a_end.TimeOfDay - a_start.TimeOfDay) < TimeSpan.FromMinutes(1))
            {
                throw new ArgumentOutOfRangeException("a_end - a_start < 1");
            }
        }
    }

}
