/*
 * Models one exclusion from the schedule, identified by a non-empty Guid and a name, with a Start
 * and End whose shape decides its type. Validate, reached through SetTime from the constructor and
 * Update, classifies the input. A missing end, or a same-day span under one day, sets
 * IsForTheCompleteDay. A span of a day or more across dates truncates both ends to dates and sets
 * IsForMoreDays. Anything else stays a plain time range. IsActive and IsReplacement read these
 * flags and times, and ConvertToTimeZoneInfo returns a shifted copy for plain time ranges only.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ScheduleCollection
{
    /// <summary>
    /// stellt einen Eintrag für die Ausschlußliste des Zeitplans dar.
    /// Ausschlußliste dient Ausnahmemeldung im Zeitplan
    /// Es gibt drei Typen: 
    /// 1. An einem Tag (Zeitbereich im Tageinklusive)
    /// 2. In einem Zeitbereich an den Tagen (inkl. der Einzeltage)
    /// 3. Am gesamten Tag
    /// </summary>
    [DataContract()]
    public class ATScheduledExclusion : ATScheduledBase, ICloneable
    {
        #region ------------------------------ Declaration --------------------------------
        [DataMember()]
        public Guid ID { get; private set; }
        [DataMember()]
        public string Name { get; private set; }
        [DataMember()]
        public string Description{ get; private set; }
        [DataMember()]
        public DateTime Start { get; private set; }
        [DataMember()]
        public DateTime End { get; private set; }
        [DataMember()]
        public bool Annual { get; private set; }
        /// <summary>
        /// Set by Validate. When true, IsActive compares only the date of Start, and time-zone
        /// conversion returns the exclusion unchanged.
        /// </summary>
        [DataMember()]
        public bool IsForTheCompleteDay { get; private set; }
        /// <summary>
        /// Set by Validate when the range covers different dates and lasts at least one day. Start
        /// and End then hold midnight values, and IsActive compares dates inclusively.
        /// </summary>
        [DataMember()]
        public bool IsForMoreDays { get; private set; }
        #endregion ------------------------------ Declaration --------------------------------
        #region ----------------------------------- Init ----------------------------------
        /// <summary>
        /// Erstellt einen Ausschlusseintrag im Zeitplan
        /// </summary>
        public ATScheduledExclusion(Guid a_ID, string a_name, string a_description, bool a_annual, DateTime a_start, DateTime a_end)
            : this(a_ID, a_name, a_description, a_annual, a_start, a_end, true)
        { }

        /// <summary>
        /// Both flags are reset before SetTime because Validate only ever sets them to true. A null
        /// description is stored as an empty string.
        /// </summary>
        private ATScheduledExclusion(Guid a_ID, string a_name, string a_description, bool a_annual, DateTime a_start, DateTime a_end, bool a_validateTime = true)
        {
            if (Guid.Empty == a_ID)
            {
                throw new ArgumentException($"'{nameof(a_ID)}' may not be empty!");
            }
            if (String.IsNullOrEmpty(a_name))
            {
                throw new ArgumentException($"'{nameof(a_name)}' may not be null or empty!");
            }
            ID = a_ID;
            Name = a_name;
            Description = a_description ?? "";
            Annual = a_annual;
            IsForTheCompleteDay = false;
            IsForMoreDays = false;
            SetTime(a_start, a_end, a_validateTime);
        }

        private ATScheduledExclusion() { }
        #endregion ----------------------------------- Init ----------------------------------
        #region ---------------------------------- Methods ----------------------------------
        /// <summary>
        /// Compares every stored property including ID, so two exclusions with equal times but
        /// different IDs are not equal.
        /// </summary>
        public bool IsEquals(ATScheduledExclusion a_exclusion)
        {
            if (a_exclusion == null)
            {
                return false;
            }
            if (ID != a_exclusion.ID ||
            Name != a_exclusion.Name ||
            Description != a_exclusion.Description ||
            Annual != a_exclusion.Annual ||
            IsForMoreDays != a_exclusion.IsForMoreDays ||
            IsForTheCompleteDay != a_exclusion.IsForTheCompleteDay ||
            Start != a_exclusion.Start ||
            End != a_exclusion.End)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Aktualisiert die Eigenschaften des Ausschlusslisteneintrages.
        /// </summary>
        internal void Update(string a_name, string a_description, bool a_annual, DateTime a_start, DateTime a_end)
        {
            if (String.IsNullOrEmpty(a_name))
            {
                throw new ArgumentException("'a_name' may not be null or empty!");
            }
            Name = a_name;
            Description = a_description ?? "";
            Annual = a_annual;
            // The flags are reset so Validate can classify the new range from scratch.
            IsForTheCompleteDay = false;
            IsForMoreDays = false;
            // If Validate throws, Name, Description, Annual and the reset flags are already
            // changed, while Start and End keep their previous values.
            SetTime(a_start, a_end);
        }

        public override string ToString()
        {
            // IsForMoreDays takes precedence over IsForTheCompleteDay when naming the type.
            var type = IsForMoreDays ? "IsForMoreDays" : IsForTheCompleteDay ? "IsForTheCompleteDay" : "TimeRangeOnADay";
            var isReplacement = IsReplacement();
            return $"Exclusion: {ID}; " +
                $"{Name}; " +
                $"Annual:{Annual}, " +
                $"{Start} - {End}; " +
                $"Type: {type}; " +
                $"IsReplacement: {isReplacement}.";
        }

        /// <summary>
        /// Prüft, ob ein Ausschlusslisteintrag ein Ausschluss im Kontext Terminvertretung ist.
        /// </summary>
        public bool IsReplacement()
        {
            // Any exception is swallowed and reported as false.
            try
            {
                var start = Start;
                if (DateTime.MinValue == start)
                {
                    return false;
                }
                var end = End;
                if (DateTime.MinValue == end)
                {
                    return false;
                }
                if (end <= start)
                {
                    return false;
                }
                // Same day of year plus a span under one day. Validate uses the same test to set
                // IsForTheCompleteDay, so an exclusion built through the constructors or Update
                // that passes here also carries that flag.
                var dyStart = start.Date.DayOfYear;
                if (end.Date.DayOfYear == dyStart)
                {
                    if ((end - start) < TimeSpan.FromDays(1))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Prüft, ob ein Ausschlusslisteintrag ein Ausschluss für die Terminvertretung ist.
        /// Zusätzlich, wenn der Ausschluss für den angebenen Zeitpunkt gilt, so wird das auch zurückgegeben.
        /// </summary>
        public (bool IsReplacement, bool IsActive) IsReplacement(DateTime a_now)
        {
            var isReplacement = IsReplacement();
            if (isReplacement)
            {
                // Both bounds are inclusive.
                if (a_now >= Start && a_now <= End)
                {
                    return (true, true);
                }
                return (true, false);
            }
            return (false, false);

        }

        public bool IsActive(DateTime a_now)
        {
            var cmpNow = a_now.Date;
            var cmpStart = Start.Date;
            // Moments within ten years of DateTime.MinValue, default values included, are never
            // active.
            if (DateTime.MinValue.AddYears(10) < a_now)
            {
                // Ausschluss an einem Tag im einem Zeitraum
                if (IsForTheCompleteDay)
                {
                    // Only the calendar date counts and the time part of Start is ignored, so an
                    // exclusion of 10:00-11:00 on a date is active for that whole date.
                    if (cmpStart == cmpNow)
                    {
                        return true;
                    }
                    return false;
                }
                // Ausschluss in einem Zeitbereich
                else if (IsForMoreDays)
                {
                    var cmpEnd = End.Date;
                    // Inclusive on both dates. Example: Start 2024-03-01, End 2024-03-03 and a_now
                    // 2024-03-03 18:00 gives date 2024-03-03, which is not after End, so the
                    // exclusion is active.
                    if (cmpNow >= cmpStart && cmpNow <= cmpEnd)
                    {
                        return true;
                    }
                    return false;
                }
                // Abwesenheit ohne Vertretung (Ausschluss an einem Tag in einem Zeitraum)
                else if (IsReplacement() || End > Start)
                {
                    // muss vollständig sein. aber das sollte bereits geprüft sein!
                    if (a_now >= Start && a_now <= End)
                    {
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Mutates its arguments and the type flags. It throws ArgumentException when the start is
        /// MinValue.
        /// </summary>
        void Validate(ref DateTime a_start, ref DateTime a_end)
        {
            if (a_start == DateTime.MinValue)
            {
                throw new ArgumentException("'a_strart' is invalid!");
            }
            // A MinValue end means a whole-day exclusion: Start becomes the date at midnight and
            // End stays MinValue.
            if (a_end == DateTime.MinValue)
            {
                a_start = a_start.Date; // die Uhrzeit auf 0 und die Zeitzone zurücksetzen!
                IsForTheCompleteDay = true;
            }
            else if (a_end > a_start)
            {
                // Same day of year and less than a day apart marks the range as a single-day
                // exclusion, keeping its times.
                var start = a_start.Date.DayOfYear;
                if (a_end.Date.DayOfYear == start)
                {
                    if ((a_end - a_start) < TimeSpan.FromDays(1))
                    {
                        // Ausschluss an einem Tag im einem Zeitraum
                        IsForTheCompleteDay = true;
                    }
                }
            }
            // Only ranges not marked as single-day reach these checks, so an end equal to or
            // before the start throws here, as does a Kind mismatch.
            if (!IsForTheCompleteDay)
            {
                if (a_start >= a_end)
                {
                    throw new ArgumentOutOfRangeException("'a_start' may not be later then 'a_end'!");
                }
                if (a_start.Kind != a_end.Kind)
                {
                    throw new ArgumentOutOfRangeException($"'{nameof(a_start)}' and '{nameof(a_end)}' may not be have a different '{nameof(DateTimeKind)}'!");
                }
                // Example: 2024-03-01 10:00 to 2024-03-03 09:00 is 47 hours, so both become
                // midnight dates and IsForMoreDays is set. A range across dates shorter than a
                // day, such as 22:00 to 06:00, sets no flag and stays a plain time range.
                if (a_start.Date.DayOfYear != a_end.Date.DayOfYear && a_end - a_start >= TimeSpan.FromDays(1))
                {
                    // Ausschluss in einem Zeitbereich
                    a_start = a_start.Date; // jetzt werden hier auch die Zeitinfos auf die eigne Angabe gesetzt
                    a_end = a_end.Date; // die Startzeit wird später genutzt (die Endzeit wird ignoriert) !!
                    IsForMoreDays = true;
                }
            }
        }
        #endregion ---------------------------------- Methods ----------------------------------

        #region ---------------------------------- Helper ----------------------------------
        /// <summary>
        /// Works on a clone, so this instance is never modified.
        /// </summary>
        internal ATScheduledExclusion ConvertToTimeZoneInfo(TimeZoneInfo a_timeZoneInfo, TimeZoneInfo a_scheduledTimeZoneInfo, double a_correctionFactorInMin)
        {
            var _clone = Clone();
            DateTime startTime = _clone.Start;
            DateTime endTime = _clone.End;
            // certain Exclusion (for a time range on a date) may not changed.
            if (IsForMoreDays || IsForTheCompleteDay)
            {
                // Date-based exclusions are returned without correction or conversion.
                return _clone;
            }
            // The correction is added in minutes to both ends before conversion; for example, 30
            // turns 09:00 into 09:30.
            if(a_correctionFactorInMin != 0)
            {
                startTime = startTime.AddMinutes(a_correctionFactorInMin);
                endTime = endTime.AddMinutes(a_correctionFactorInMin);
            }
            // Three paths: to UTC for a Utc or Local value by its own Kind, from a UTC value into
            // the target zone, or otherwise from the schedule zone into the target zone.
            if (a_timeZoneInfo.Equals(TimeZoneInfo.Utc) && startTime.Kind != DateTimeKind.Unspecified)
            {
                // changing the TimeZone to UTC
                startTime = TimeZoneInfo.ConvertTimeToUtc(startTime);
                endTime = TimeZoneInfo.ConvertTimeToUtc(endTime);
            }
            else if (startTime.Kind == DateTimeKind.Utc)
            {
                // changing the TimeZone to non-UTC
                startTime = TimeZoneInfo.ConvertTimeFromUtc(startTime, a_timeZoneInfo);
                endTime = TimeZoneInfo.ConvertTimeFromUtc(endTime, a_timeZoneInfo);
            }
            else
            {
                // A Local value reaching this path needs a_scheduledTimeZoneInfo to be the local
                // zone, otherwise TimeZoneInfo.ConvertTime throws ArgumentException. Unspecified
                // values are read as schedule-zone times.
                startTime = TimeZoneInfo.ConvertTime(startTime, a_scheduledTimeZoneInfo, a_timeZoneInfo);
                endTime = TimeZoneInfo.ConvertTime(endTime, a_scheduledTimeZoneInfo, a_timeZoneInfo);
            }
            // The shifted values are assigned directly, bypassing Validate.
            _clone.Start = startTime;
            _clone.End = endTime;
            return _clone;
        }

        /// <summary>
        /// With a_validate false, the values are stored as given and the flags are left as they
        /// are.
        /// </summary>
        void SetTime(DateTime a_start, DateTime a_end, bool a_validate = true)
        {
            var start = a_start;
            var end = a_end;
            if (a_validate)
            {
                Validate(ref start, ref end);
            }
            Start = start;
            End = end;
        }
        #endregion ---------------------------------- Helper ----------------------------------

        #region -------------------------- Interface ICloneable -------------------------------
        object ICloneable.Clone() { return this.Clone(); }
        public ATScheduledExclusion Clone()
        {
            // Copies every property through the parameterless constructor, so no validation or
            // reclassification takes place.
            var clone = new ATScheduledExclusion()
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
            return clone;
        }
        #endregion -------------------------- Interface ICloneable -------------------------------
    }
}
