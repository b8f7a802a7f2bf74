/*
 * Carries a meeting appointment across a data contract boundary with every field optional, so one
 * DTO can describe either a whole appointment or only the fields that changed.
 * FromAtcMeetingAppointment and ToATCAppointment convert to and from the client appointment type.
 * Update merges a partial DTO into this one and returns a second DTO holding the Id plus just the
 * fields that differed. Clone gives a shallow copy without extension data.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ConferenceLib.Connection {
    /// <summary>
    /// A null property means "not supplied"; Subject and EndTime wrap an ATOptional in a nullable,
    /// so a supplied Unset value can be told apart from a missing one.
    /// </summary>
    [DataContract]
    public class ATCMeetingAppointmentDto : IExtensibleDataObject, ICloneable {
        /// <summary>
        /// Builds an otherwise empty DTO for the given id, using ATGuid.Empty for null; Update
        /// seeds its change record with it.
        /// </summary>
        public static ATCMeetingAppointmentDto FromId(ATGuid? id) {
            return new ATCMeetingAppointmentDto { Id = id ?? ATGuid.Empty };
        }
        
        /// <summary>
        /// Returns null for a null appointment. With treatDefaultAsUnset true, null Subject,
        /// EndTime, Settings and OverrideMembers and a State of Unknown are replaced by the Unset
        /// value of the matching ATOptional type; for example a null EndTime yields an EndTime that
        /// HasValue and carries Unset instead of being null.
        /// </summary>
        public static ATCMeetingAppointmentDto FromAtcMeetingAppointment(Client.ATCMeetingAppointment appointment, bool treatDefaultAsUnset = true) {
            if (appointment == null) return null;
            var d = new ATCMeetingAppointmentDto {
                Id              = appointment.Id,
                Subject         = appointment.Subject ?? (treatDefaultAsUnset ? ATOptional<string>.Unset : null),
                Type            = appointment.Type,
                Origin          = appointment.Origin,
                StartTime       = appointment.StartTime,
                EndTime         = appointment.EndTime ?? (treatDefaultAsUnset ? ATOptional<DateTime?>.Unset : null),
                OriginalStartTime = appointment.OriginalStartTime,
                Settings        = appointment.Settings ?? (treatDefaultAsUnset ? ATOptional<Client.ATCMeetingSettings>.Unset : null),
                OverrideMembers = appointment.OverrideMembers ?? (treatDefaultAsUnset ? ATOptional<ATGuid[]>.Unset : null),
                State           = (appointment.State == Client.ATCMeetingAppointmentState.Unknown) ? (treatDefaultAsUnset ? ATOptional<Client.ATCMeetingAppointmentState?>.Unset : Client.ATCMeetingAppointmentState.Unknown) : appointment.State
            };
            return d;
        }
        /// <summary>
        /// Null Type, Origin and State fall back to their enum defaults, and a missing Subject or
        /// EndTime becomes null; Settings and OverrideMembers are passed on as the same references.
        /// </summary>
        public Client.ATCMeetingAppointment ToATCAppointment() {
            return new Client.ATCMeetingAppointment(Id, Subject.HasValue ? (string)Subject.Value : null, StartTime, EndTime.HasValue ? (DateTime?)EndTime.Value : null,
                                                           Type ?? default, Origin ?? default, Settings, OriginalStartTime,
                                                           OverrideMembers, State ?? default);
        }
        [DataMember]
        public ATGuid Id { get; set; }
        [DataMember]
        public ATOptional<string>? Subject { get; set; }
        [DataMember]
        public Client.ATCMeetingAppointmentType? Type { get; set; }
        [DataMember]
        public Client.ATCMeetingAppointmentOrigin? Origin { get; set; }
        [DataMember]
        public DateTime? StartTime { get; set; }
        [DataMember]
        public ATOptional<DateTime?>? EndTime { get; set; }
        [DataMember]
        public DateTime? OriginalStartTime { get; set; }
        [DataMember]
        public Client.ATCMeetingSettings Settings { get; set; }
        [DataMember]
        public ATGuid[] OverrideMembers { get; set; }
        [DataMember]
        public Client.ATCMeetingAppointmentState? State { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Shallow copy: Settings and the OverrideMembers array stay shared with the original;
        /// extension data is cleared so the copy holds only known members.
        /// </summary>
        public ATCMeetingAppointmentDto Clone() {
            var clone = (ATCMeetingAppointmentDto)MemberwiseClone();
            clone.ExtensionData = null;
            return clone;
        }

        object ICloneable.Clone() {
            return Clone();
        }

        /// <summary>
        /// A field is taken only when the update supplies it and it differs from the current value;
        /// each taken field is written both here and on change. With updateOptionalUnset false, an
        /// optional carrying Unset is skipped and the existing Subject or EndTime stays.
        /// </summary>
        public bool Update(ATCMeetingAppointmentDto update, out ATCMeetingAppointmentDto change, bool updateOptionalUnset = true) {
            change = null;
            if (update == null || Id != update.Id) return false;

            // Created on first use, so IsValueCreated later tells whether any field differed.
            Lazy<ATCMeetingAppointmentDto> getChange = new Lazy<ATCMeetingAppointmentDto>(() => FromId(Id));
            if (update.Subject.HasValue            && (updateOptionalUnset || update.Subject.Value.IsSet) && update.Subject != Subject) { Subject = update.Subject; getChange.Value.Subject = update.Subject; }
            if (update.Type                        != null && update.Type           != Type)           { Type                        = update.Type;           getChange.Value.Type                 = update.Type; }
            if (update.Origin                      != null && update.Origin         != Origin)         { Origin                      = update.Origin;         getChange.Value.Origin               = update.Origin; }
            if (update.StartTime                   != null && update.StartTime      != StartTime)      { StartTime                   = update.StartTime;      getChange.Value.StartTime            = update.StartTime; }
            if (update.EndTime.HasValue            && (updateOptionalUnset || update.EndTime.Value.IsSet) && update.EndTime != EndTime)   { EndTime = update.EndTime; getChange.Value.EndTime = update.EndTime; }
            if (update.OriginalStartTime           != null && update.OriginalStartTime != OriginalStartTime) { OriginalStartTime                     = update.OriginalStartTime;      getChange.Value.OriginalStartTime            = update.OriginalStartTime; }
            if (update.Settings                    != null && !update.Settings.Equals(Settings)) { Settings = update.Settings; getChange.Value.Settings = update.Settings; }
            // Arrays compare element by element; a null current array always counts as different
            // when the update supplies one.
            if (update.OverrideMembers             != null && (OverrideMembers == null || !update.OverrideMembers.SequenceEqual(OverrideMembers)))     { OverrideMembers = update.OverrideMembers; getChange.Value.OverrideMembers = update.OverrideMembers; }
            if (update.State                       != null && update.State          != State)          { State                       = update.State;          getChange.Value.State                = update.State; }

            // Nothing differed: change stays null and false is returned.
            if (!getChange.IsValueCreated) return false;
            change = getChange.Value;
            return true;
        }
    }
}
