/*
 * Defines an immutable meeting appointment that is serialized as a data contract, plus a builder
 * that gathers changes into a DTO and a read-only collection of appointments. Instances are built
 * through the constructor or the static factories, which fill in defaults for missing times and
 * IDs. Updates never mutate an instance; they construct a new one from the current values and any
 * non-null overrides. Equality compares every data member, while hashing uses only Id and
 * StartTime. The nested request type collects the same fields into one ATCMeetingAppointmentDto
 * through chained setters, and Build hands that DTO to the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Common;

namespace CALBEREL.Atlas.ConferenceLib.Client
{
    /// <summary>
    /// Data-contract ATCMeetingAppointment
    /// </summary>
    [DataContract]
    public sealed class ATCMeetingAppointment : IExtensibleDataObject, IEquatable<ATCMeetingAppointment>, System.ServiceModel.IExtension<Atlas.Telephony.Conference.ATTSetupConference>
    {
        public ATCMeetingAppointment(
            ATGuid? id = null,
            string subject = null,
            DateTime? startTimeUtc = null,
            DateTime? endTimeUtc = null,
            ATCMeetingAppointmentType type = ATCMeetingAppointmentType.AdHoc,
            ATCMeetingAppointmentOrigin origin = ATCMeetingAppointmentOrigin.System,
            ATCMeetingSettings settings = null,
            DateTime? originalStartTimeUtc = null,
            ATGuid[] overrideMembers = null,
            ATCMeetingAppointmentState state = ATCMeetingAppointmentState.Unknown)
        {
            // A missing id becomes ATGuid.Empty, so Id is never null after construction.
            this.Id = id ?? ATGuid.Empty;
            this.Subject = subject;
            this.Type = type;
            this.Origin = origin;

            // A missing start time is read from the clock at construction, so two appointments
            // built without one get different StartTime values.
            this.StartTime = startTimeUtc ?? DateTime.UtcNow;
            this.EndTime = endTimeUtc;

            // A null settings object also takes this branch, because a null IsReset is not equal
            // to true. Settings stays null either way, and only settings flagged IsReset are
            // discarded.
            if (settings?.IsReset != true)
            {
                // Skip resetting settings with appointment since we now store them separately.
                this.Settings = settings;
            }

            // This falls back to the already resolved StartTime, so with both times null
            // OriginalStartTime equals the construction moment.
            this.OriginalStartTime = originalStartTimeUtc ?? StartTime; // Always use start time if original start time is unknown or none is set.

            this.OverrideMembers = overrideMembers;
            this.State = state;
        }

        [Obsolete("Planned to be replaced by AppointmentRequests")]
        public ATCMeetingAppointment Update(
            ATGuid? id = null,
            string subject = null,
            DateTime? startTimeUtc = null,
            DateTime? endTimeUtc = null,
            DateTime? originalStartTimeUtc = null,
            ATCMeetingSettings settings = null,
            ATGuid[] overrideMembers = null,
            ATCMeetingAppointmentState state = ATCMeetingAppointmentState.Unknown)
        {
            // Type and Origin always come from this instance. A null argument keeps the current
            // value, so this overload cannot clear EndTime, Settings or OverrideMembers by passing
            // null. A non-null settings with IsReset set is still dropped by the constructor,
            // which leaves Settings null. Passing Unknown keeps the current State, so State can
            // never be set to Unknown here.
            return new ATCMeetingAppointment(
                id ?? this.Id,
                subject ?? this.Subject,
                startTimeUtc ?? this.StartTime,
                endTimeUtc ?? this.EndTime,
                this.Type,
                this.Origin,
                settings ?? this.Settings,
                originalStartTimeUtc ?? this.OriginalStartTime,
                overrideMembers ?? this.OverrideMembers,
                state == ATCMeetingAppointmentState.Unknown ? this.State : state);
        }

        [Obsolete("Planned to be replaced by AppointmentRequests")]
        public ATCMeetingAppointment Update(
            ATCMeetingAppointment other,
            ATGuid? id = null,
            string subject = null,
            DateTime? startTimeUtc = null,
            DateTime? endTimeUtc = null,
            DateTime? originalStartTimeUtc = null,
            ATCMeetingSettings settings = null,
            ATGuid[] overrideMembers = null,
            ATCMeetingAppointmentState state = ATCMeetingAppointmentState.Unknown)
        {
            // Each field is resolved in order: explicit argument, then other, then this instance
            // through the inner Update. Id, StartTime and OriginalStartTime on other are never
            // null, so other always wins for those. Type and Origin still come from this, not from
            // other. A null other throws NullReferenceException on the first member access.
            return Update(
                id ?? other.Id,
                subject ?? other.Subject,
                startTimeUtc ?? other.StartTime,
                endTimeUtc ?? other.EndTime,
                originalStartTimeUtc ?? other.OriginalStartTime,
                settings ?? other.Settings,
                overrideMembers ?? other.OverrideMembers,
                state == ATCMeetingAppointmentState.Unknown ? other.State : state);
        }


        public override string ToString()
        {
            // The end time is shown only when known. Settings?.Language prints empty when Settings
            // is null.
            return this.EndTime == null
                       ? String.Format("Appointment({0}, {1}, {2}, {3:dd.MM.yyyy HH:mm:ss} UTC, {4}, {5}: '{6}')", Type, Origin, State, StartTime, Settings?.Language, nameof(Subject), Subject)
                       : String.Format("Appointment({0}, {1}, {2}, {3:dd.MM.yyyy HH:mm:ss}-{4:dd.MM.yyyy HH:mm:ss} UTC, {5}, {6}: '{7}')", Type, Origin, State, StartTime, EndTime, Settings?.Language, nameof(Subject), Subject);
        }

        public string ToDetailedString()
        {
            // OriginalStartTime is always printed here, even when it equals StartTime.
            string times = EndTime != null
                ? String.Format("{0:dd.MM.yyyy HH:mm:ss}-{1:dd.MM.yyyy HH:mm:ss} ({2}:{3:dd.MM.yyyy HH:mm:ss}) UTC", StartTime, EndTime, nameof(OriginalStartTime), OriginalStartTime)
                : String.Format("{0:dd.MM.yyyy HH:mm:ss} ({1}:{2:dd.MM.yyyy HH:mm:ss}) UTC", StartTime, nameof(OriginalStartTime), OriginalStartTime);
            // The OverrideMembers count prints empty when the array is null, which separates "use
            // the member's own list" from an empty override list.
            return String.Format("Appointment({0}, {1}, {2}, {3}, {4}, {5}: '{6}', {7}#: {8}, {9}: '{10}')", Id, times, Type, Origin, State, nameof(Subject), Subject, nameof(OverrideMembers), OverrideMembers?.Length, nameof(Settings), Settings);
        }

        /// <summary>
        /// Matches appointments by object identity rather than by the value-based Equals below.
        /// </summary>
        public static readonly IEqualityComparer<ATCMeetingAppointment> CompareByReference = new LambdaEqualityComparer2<ATCMeetingAppointment>(object.ReferenceEquals, null);

        [DataMember]
        public ATGuid Id { get; private set; }

        [DataMember]
        public string Subject { get; private set; }

        [DataMember]
        public ATCMeetingAppointmentType Type { get; private set; }

        [DataMember]
        public ATCMeetingAppointmentOrigin Origin { get; private set; }

        /// <summary>
        /// Time when meeting is announced. UTC.
        /// </summary>
        [DataMember]
        public DateTime StartTime { get; private set; }

        /// <summary>
        /// Time when meeting should end. UTC.
        /// Null if unknown. Useful to show when ad-hoc conference will timeout.
        /// </summary>
        [DataMember]
        public DateTime? EndTime { get; private set; }

        /// <summary>
        /// Time when meeting was initially announced. UTC.
        /// Same as StartTime if the initial start time is unknown.
        /// </summary>
        [DataMember]
        public DateTime OriginalStartTime { get; private set; }

        /// <summary>
        /// Meeting settings, for example, meeting language.
        /// </summary>
        [DataMember]
        public ATCMeetingSettings Settings { get; private set; }

        /// <summary>
        /// Override MeetingMember's own members when joining for this appointment.
        /// Null if member's own configured members should be used instead.
        /// </summary>
        [DataMember]
        public ATGuid[] OverrideMembers { get; private set; }

        /// <summary>
        /// Indicates whether meeting is ongoing or some problem has occured.
        /// </summary>
        [DataMember]
        public ATCMeetingAppointmentState State { get; private set; }

        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// With a null EndTime the lifted comparison is false, so an appointment without an end
        /// time never counts as ended. The result changes over time because it reads the clock on
        /// every call.
        /// </summary>
        public bool IsEnded => EndTime <= DateTime.UtcNow;

        public bool Equals(ATCMeetingAppointment other)
        {
            // Returning false for null, instead of throwing, lets callers compare against a
            // missing appointment directly.
            if (other == null) return false;
            if (object.ReferenceEquals(other, this)) return true;

            // ExtensionData takes no part in the comparison. OverrideMembers is compared element
            // by element in order, so the same IDs in a different order count as unequal.
            return (
                this.Id == other.Id &&
                this.Subject == other.Subject &&
                this.Type == other.Type &&
                this.Origin == other.Origin &&
                this.StartTime.Equals(other.StartTime) &&
                this.EndTime == other.EndTime &&
                this.OriginalStartTime == other.OriginalStartTime &&
                (Settings == null && other.Settings == null || (Settings != null && other.Settings != null && Settings.Equals(other.Settings))) &&
                (OverrideMembers == null && other.OverrideMembers == null || (OverrideMembers != null && other.OverrideMembers != null && OverrideMembers.SequenceEqual(other.OverrideMembers))) &&
                this.State == other.State
                );
        }

        public override bool Equals(object other)
        {
            var opt = other as ATCMeetingAppointment;
            // Any object that is not an appointment, including null, yields false.
            return object.ReferenceEquals(opt, null) == false && Equals(opt);
        }

        public static bool Equals(ATCMeetingAppointment a, ATCMeetingAppointment b)
        {
            // Two null references are equal. When only b is null, the instance Equals returns
            // false.
            if (object.ReferenceEquals(a, b)) return true;
            if (object.ReferenceEquals(a, null)) return false;
            return a.Equals(b);
        }

        public override int GetHashCode()
        {
            // Only Id and StartTime are hashed. Equal appointments share both values, so the hash
            // stays consistent with Equals while ignoring the other fields.
            return ATCSServices.CombineHashCodes(this.Id, this.StartTime);
        }

        #region IExtension implementation

        /// <summary>
        /// Attach and Detach do nothing, so adding the appointment to a conference's extension
        /// collection has no side effects on either object.
        /// </summary>
        void System.ServiceModel.IExtension<Atlas.Telephony.Conference.ATTSetupConference>.Attach(Atlas.Telephony.Conference.ATTSetupConference conference)
        {
        }

        void System.ServiceModel.IExtension<Atlas.Telephony.Conference.ATTSetupConference>.Detach(Atlas.Telephony.Conference.ATTSetupConference conference)
        {
        }

        #endregion

        #region Static constructors

        public static ATCMeetingAppointment CreateAdHoc(
            ATCMeetingAppointmentOrigin origin = ATCMeetingAppointmentOrigin.User,
            ATCMeetingSettings settings = null)
        {
            // EndTime is left null and OriginalStartTime falls back to the same now-based
            // StartTime.
            return new ATCMeetingAppointment(
                id: ATGuid.EmptyGuid(),
                type: ATCMeetingAppointmentType.AdHoc,
                origin: origin,
                startTimeUtc: DateTime.UtcNow,
                settings: settings);
        }

        public static ATCMeetingAppointmentRequest CreateAdHocRequest(
            ATCMeetingAppointmentOrigin origin = ATCMeetingAppointmentOrigin.User,
            ATCMeetingSettings settings = null)
        {
            // Wraps a fresh ad-hoc appointment as a full request, so every field of that
            // appointment goes into the DTO.
            return new ATCMeetingAppointmentRequest(CreateAdHoc(
                origin,
                settings));
        }

        public static ATCMeetingAppointment CreateAppointment(
            DateTime startTimeUtc,
            DateTime endTimeUtc,
            ATCMeetingAppointmentOrigin origin = ATCMeetingAppointmentOrigin.User,
            ATCMeetingSettings settings = null,
            DateTime? originalStartTimeUtc = null)
        {
            // The type is always Single here. Without originalStartTimeUtc, OriginalStartTime
            // equals startTimeUtc.
            return new ATCMeetingAppointment(
                id: ATGuid.EmptyGuid(), // Creating new appointment, appointment ID should be generated by server.
                type: ATCMeetingAppointmentType.Single,
                origin: origin,
                startTimeUtc: startTimeUtc,
                endTimeUtc: endTimeUtc,
                settings: settings,
                originalStartTimeUtc: originalStartTimeUtc);
        }

        public static ATCMeetingAppointmentRequest CreateAppointmentRequest(
            DateTime startTimeUtc,
            DateTime endTimeUtc,
            ATCMeetingAppointmentOrigin origin = ATCMeetingAppointmentOrigin.User,
            ATCMeetingSettings settings = null,
            DateTime? originalStartTimeUtc = null)
        {
            return new ATCMeetingAppointmentRequest(CreateAppointment(
                startTimeUtc,
                endTimeUtc,
                origin,
                settings,
                originalStartTimeUtc));
        }

        /// <summary>
        /// Produces a request seeded from every field of this appointment, which callers can then
        /// adjust through the setters.
        /// </summary>
        public ATCMeetingAppointmentRequest AsFullUpdateRequest()
        {
            return new ATCMeetingAppointmentRequest(this);
        }

        /// <summary>
        /// Collects changes into one DTO through chained setters, each of which returns the same
        /// request. Only the fields touched by a constructor or setter are written into _change.
        /// </summary>
        public class ATCMeetingAppointmentRequest : IATCMeetingAppointmentRequest
        {
            public ATCMeetingAppointmentRequest(ATGuid appointmentId)
            {
                // Seeds the DTO with just the appointment ID, so a change can target an existing
                // appointment without supplying its other fields.
                this._change = ATCMeetingAppointmentDto.FromId(appointmentId);
            }

            public ATCMeetingAppointmentRequest(ATCMeetingAppointment appointment)
            {
                this._change = ATCMeetingAppointmentDto.FromAtcMeetingAppointment(appointment, true);
            }

            private ATCMeetingAppointmentDto _change;

            public ATCMeetingAppointmentRequest SetId(ATGuid id)
            {
                _change.Id = id;
                return this;
            }

            public ATCMeetingAppointmentRequest SetSubject(string subject)
            {
                _change.Subject = (ATOptional<string>)subject;
                return this;
            }

            public ATCMeetingAppointmentRequest SetType(ATCMeetingAppointmentType type)
            {
                _change.Type = type;
                return this;
            }

            public ATCMeetingAppointmentRequest SetOrigin(ATCMeetingAppointmentOrigin origin)
            {
                _change.Origin = origin;
                return this;
            }

            /// <summary>
            /// EndTime is always written, even when null, so passing null records an empty end
            /// time. A null originalStartTime leaves the DTO's previous value in place.
            /// </summary>
            public ATCMeetingAppointmentRequest SetTime(DateTime startTime, DateTime? endTime, DateTime? originalStartTime = null)
            {
                _change.StartTime = startTime;
                _change.EndTime = (ATOptional<DateTime?>)endTime;
                if (originalStartTime != null) _change.OriginalStartTime = originalStartTime.Value;
                return this;
            }

            public ATCMeetingAppointmentRequest SetSettings(ATCMeetingSettings settings)
            {
                _change.Settings = settings;
                return this;
            }

            public ATCMeetingAppointmentRequest SetMembers(ATGuid[] overrideMembers)
            {
                _change.OverrideMembers = overrideMembers;
                return this;
            }

            public ATCMeetingAppointmentRequest SetState(ATCMeetingAppointmentState state)
            {
                _change.State = state;
                return this;
            }

            public ATCMeetingAppointmentDto Build()
            {
                // Returns the DTO held by this request without building a new one.
                return _change;
            }
        }

        public interface IATCMeetingAppointmentRequest
        {
            ATCMeetingAppointmentDto Build();
        }

        #endregion
    }

    /// <summary>
    /// Data-contract ATCMeetingAppointmentCollection
    /// </summary>
    [DataContract]
    public sealed class ATCMeetingAppointmentCollection : ReadOnlyCollection<ATCMeetingAppointment>, IExtensibleDataObject, IEquatable<ATCMeetingAppointmentCollection>
    {
        /// <summary>
        /// Initialized before EmptyInternal because static initializers run in textual order. This
        /// is safe only because a non-null ReadOnlyCollection is passed, so Snapshot returns it
        /// without reading EmptyInternal. Passing null here would put a null list into base.
        /// </summary>
        public static readonly ATCMeetingAppointmentCollection Empty = new ATCMeetingAppointmentCollection(new List<ATCMeetingAppointment>().AsReadOnly());

        public ATCMeetingAppointmentCollection(ATCMeetingAppointment appointment = null)
            : base(Snapshot(appointment))
        {
        }

        public ATCMeetingAppointmentCollection(IEnumerable<ATCMeetingAppointment> appointments)
            : base(Snapshot(appointments))
        {
        }

        /// <summary>
        /// A ReadOnlyCollection is reused as the backing list without copying. Any other sequence
        /// is copied with ToList, so later changes to that source do not show in the collection. A
        /// null sequence maps to the shared empty list.
        /// </summary>
        private static IList<ATCMeetingAppointment> Snapshot(IEnumerable<ATCMeetingAppointment> appointments)
        {
            if (appointments == null) return EmptyInternal;
            if (appointments is ReadOnlyCollection<ATCMeetingAppointment> ro) return ro;

            return appointments.ToList();
        }

        private static IList<ATCMeetingAppointment> Snapshot(ATCMeetingAppointment appointment)
        {
            if (appointment == null) return EmptyInternal;
            return appointment.CreateList();
        }

        private static readonly ReadOnlyCollection<ATCMeetingAppointment> EmptyInternal = new List<ATCMeetingAppointment>().AsReadOnly();

        public ExtensionDataObject ExtensionData { get; set; }

        public bool Equals(ATCMeetingAppointmentCollection other)
        {
            if (other == null) return false;
            if (object.ReferenceEquals(other, this)) return true;
            // SequenceEqual uses each appointment's value-based Equals and depends on order.
            // Checking Count first skips the element walk when the lengths differ.
            return (
                this.Count == other.Count
                && this.SequenceEqual(other)
                );
        }

        public override bool Equals(object other)
        {
            var opt = other as ATCMeetingAppointmentCollection;
            return !ReferenceEquals(opt, null) && Equals(opt);
        }

        public override int GetHashCode()
        {
            // Combines the furthest future appointment's hash with Count, so collections that
            // compare equal also produce equal hashes.
            return ATCSServices.CombineHashCodes(this.GetFurthestFutureAppointment().GetHashCode(), this.Count);
        }

        /// <summary>
        /// Describes the collection by its closest future appointment relative to now, or by the
        /// count alone when that lookup returns null, for example "Appointment(#0)" for an empty
        /// collection.
        /// </summary>
        public override string ToString() => this.GetClosestFutureAppointment(DateTime.UtcNow)?.ToString()
            ?? $"Appointment(#{Count})";
        /// <summary>
        /// Exposes ToString as a property, so the text is computed again from the current time on
        /// every read.
        /// </summary>
        public string ToStringProperty => ToString();
    }
}
