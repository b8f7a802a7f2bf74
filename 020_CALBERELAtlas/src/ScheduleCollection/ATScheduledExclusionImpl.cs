/*
 * Describes a named exclusion period, optionally repeating each year, and normalizes its times
 * into one of three shapes. The constructor and Update pass start and end through SetTime, whose
 * Validate keeps a timed range, turns a missing end into a whole-day exclusion, or widens a range
 * of at least a full day across different days to whole dates. Two flags record the shape chosen;
 * ToString formats from them, and Equals and GetHashCode include them, while IsEquals compares
 * only the public values.
 */
using CALBEREL.Atlas.ScheduleCollection.Public;
using CALBEREL.Atlas.ScheduleCollection.Public.DTOs;
using System;
using System.Runtime.Serialization;


namespace CALBEREL.Atlas.ScheduleCollection
{
    [DataContract]
    public class ATScheduledExclusionImpl : IATScheduledExclusion, IEquatable<ATScheduledExclusionImpl>
    {
        #region Properties

        /// <summary>
        /// Set only by Validate and reset to false by the constructor and Update before times are
        /// applied; both stay false for a plain timed range.
        /// </summary>
        internal bool IsForTheCompleteDay { get; private set; } = false;
        internal bool IsForMoreDays { get; private set; } = false;

        /// <summary>
        /// Identifies a scheduled exclusion
        /// </summary>
        public Guid ID { get; private set; }

        /// <summary>
        /// Sets Name of this ExclusionDay
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Sets Description of this ExclusionDay
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Gets first time of this exclusion.
        /// </summary>
        public DateTime Start { get; private set; }

        /// <summary>
        /// Gets the last time of this exclusion.
        /// </summary>
        public DateTime End { get; private set; }

        /// <summary>
        /// Gets if this exclusion is annual (if so, year of DateTimes is ignored.)
        /// </summary>
        public bool Annual { get; private set; }

        #endregion

        #region Constructors

        public ATScheduledExclusionImpl(Guid id, string name, string description, bool annual, DateTime start, DateTime end)
        {
            // An empty Guid and a null or empty name are both rejected with ArgumentNullException;
            // a null description becomes an empty string.
            if (Guid.Empty.Equals(id))
                throw new ArgumentNullException(nameof(id));

            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            this.ID = id;
            this.Name = name;
            this.Description = description ?? "";
            this.Annual = annual;
            this.IsForTheCompleteDay = false;
            this.IsForMoreDays = false;

            this.SetTime(start, end);
        }

        /// <summary>
        /// Runs the same checks as the public constructor, so a DTO with an empty ID, no name or
        /// bad times throws.
        /// </summary>
        internal ATScheduledExclusionImpl(ATScheduledExclusionDto dto) : this(dto.ID, dto.Name, dto.Description, dto.Annual, dto.Start, dto.End)
        {
        }

        /// <summary>
        /// Used by Copy to create an instance without running the checks.
        /// </summary>
        private ATScheduledExclusionImpl()
        { }

        #endregion

        #region Methods

        public override string ToString()
        {
            string startStr, endStr;

            // Timed ranges show date and minute; whole-day and multi-day exclusions show only
            // dates, and a whole-day exclusion leaves the end blank. In these custom formats '/'
            // becomes the current culture's date separator.
            if (!IsForMoreDays && !IsForTheCompleteDay)
                startStr = Start.ToString("MM/dd/yyyy-HH:mm");
            else
                startStr = Start.Date.ToString("MM/dd/yyyy");

            endStr = "";
            if (IsForMoreDays)
                endStr = End.Date.ToString("MM/dd/yyyy");
            else if (!IsForTheCompleteDay)
                endStr = End.ToString("MM/dd/yyyy-HH:mm");

            return $"\t{Name}: Annual:{Annual} Start:{startStr} End:{endStr}";
        }

        /// <summary>
        /// Validate only ever sets the day flags to true, so they are cleared before the new times are set.
        /// </summary>
        internal void Update(string name, string description, bool annual, DateTime start, DateTime end)
        {
            this.Name = name;
            this.Description = description ?? "";
            this.Annual = annual;
            this.IsForTheCompleteDay = false;
            this.IsForMoreDays = false;
            this.SetTime(start, end);
        }

        /// <summary>
        /// Leaves out the two day flags and accepts any IATScheduledExclusion, unlike Equals.
        /// </summary>
        internal bool IsEquals(IATScheduledExclusion exclusion)
        {
            if (exclusion == null)
                return false;

            if (this.ID != exclusion.ID ||
                this.Name != exclusion.Name ||
                this.Description != exclusion.Description ||
                this.Annual != exclusion.Annual ||
                this.Start != exclusion.Start ||
                this.End != exclusion.End)
                return false;

            return true;
        }

        #endregion

        #region Helper
        private void SetTime(DateTime a_start, DateTime a_end)
        {
            // Validate takes ref parameters and may rewrite them, so it works on local copies that
            // are stored afterwards.
            DateTime start = a_start;
            DateTime end = a_end;

            this.Validate(ref start, ref end);

            this.Start = start;
            this.End = end;
        }

        private void Validate(ref DateTime start, ref DateTime end)
        {
            // DateTime.MinValue marks a missing value: as the start it is an error, as the end it
            // means the whole day of the start.
            if (start == DateTime.MinValue)
                throw new ArgumentException("'a_strart' is invalid!");

            if (end == DateTime.MinValue)
            {
                // End stays DateTime.MinValue here, and the order and Kind checks below are
                // skipped.
                start = start.Date;
                IsForTheCompleteDay = true;
                return;
            }

            if (start >= end)
                throw new ArgumentOutOfRangeException("'a_start' may not be later then 'a_end'!");

            if (start.Kind != end.Kind)
                throw new ArgumentOutOfRangeException("'a_start' and 'a_end' may not be have a different 'DateTimeKind'!");

            // Both conditions are needed: 1 March 10:00 to 3 March 09:00 spans 1 day 23 hours on
            // different days and becomes 1 March 00:00 to 3 March 00:00, while 1 March 22:00 to 2
            // March 06:00 spans 8 hours and stays a timed range.
            if (start.Date.DayOfYear != end.Date.DayOfYear && (end - start >= TimeSpan.FromDays(1)))
            {
                start = start.Date;
                end = end.Date;
                IsForMoreDays = true;
            }
        }

        #endregion

        /// <summary>
        /// Copies the day flags directly instead of recomputing them through Validate.
        /// </summary>
        private ATScheduledExclusionImpl Copy()
        {
            return new ATScheduledExclusionImpl()
            {
                ID = this.ID,
                Name = this.Name,
                Description = this.Description,
                Annual = this.Annual,
                Start = this.Start,
                End = this.End,
                IsForMoreDays = this.IsForMoreDays,
                IsForTheCompleteDay = this.IsForTheCompleteDay
            };
        }

        public bool Equals(ATScheduledExclusionImpl other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Compares the two day flags as well as the six public values.
            if (this.IsForTheCompleteDay == other.IsForTheCompleteDay &&
                this.IsForMoreDays == other.IsForMoreDays &&
                this.ID.Equals(other.ID) &&
                this.Name == other.Name &&
                this.Description == other.Description &&
                this.Start.Equals(other.Start) &&
                this.End.Equals(other.End) &&
                this.Annual == other.Annual)
                return true;

            return false;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Requires the exact same runtime type, so a subclass instance does not equal a base
            // instance.
            if (obj.GetType() != GetType())
                return false;

            return Equals((ATScheduledExclusionImpl)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-XOR wrap on overflow; the fields are the ones Equals
            // compares, so equal objects get equal hashes, and a null Name or Description
            // contributes 0.
            unchecked
            {
                int hashCode = IsForTheCompleteDay.GetHashCode();
                hashCode = (hashCode * 397) ^ IsForMoreDays.GetHashCode();
                hashCode = (hashCode * 397) ^ ID.GetHashCode();
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Description != null ? Description.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Start.GetHashCode();
                hashCode = (hashCode * 397) ^ End.GetHashCode();
                hashCode = (hashCode * 397) ^ Annual.GetHashCode();
                return hashCode;
            }
        }
    }
}
