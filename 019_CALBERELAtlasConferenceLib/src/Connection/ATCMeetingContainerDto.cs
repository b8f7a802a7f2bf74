/*
 * Defines data contract types for meeting containers and for change notifications about meetings,
 * their members and their rooms. ATCMeetingContainerDto follows a partial-update pattern: Update
 * copies supplied, differing fields into this instance and returns a change DTO with only those
 * fields. ATCMeetingDataChangeDto wraps a list of per-meeting ATCMeetingDataChangeItemDto entries,
 * each holding flag values for the meeting plus optional member and room lists, where room entries
 * nest their own member lists. IsDeleteOnly walks that tree to decide whether anything in it
 * reports a changed meeting, member or room.
 */
using System.Runtime.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.ConferenceLib.Client;


namespace CALBEREL.Atlas.ConferenceLib.Connection {

#region Data Transfer Objects

    /// <summary>
    /// A null property means "not supplied"; because Update skips nulls, a null can never be used
    /// to clear a field through it.
    /// </summary>
    [DataContract]
    public sealed class ATCMeetingContainerDto : IExtensibleDataObject, ICloneable {
        public static ATCMeetingContainerDto FromId(ATGuid? id) {
            return new ATCMeetingContainerDto { Id = id ?? ATGuid.Empty };
        }
        [DataMember]
        public ATGuid Id { get; set; }
        [DataMember]
        public ATCMeetingAppointmentCollection Appointments { get; set; }
        [DataMember]
        public string Subject { get; set; }
        [DataMember]
        public ATCMeetingOrigin? Origin { get; set; }
        [DataMember]
        public ATCMeetingAccess Access { get; set; }
        [DataMember]
        public ATCMeetingAudioAccess AudioAccess { get; set; }
        [DataMember]
        public ATCMeetingSettings Settings { get; set; }
        [DataMember]
        public ATCMeetingSettings DefaultSettings { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Shallow: Appointments, Access, AudioAccess and both settings objects stay shared with
        /// the original.
        /// </summary>
        public ATCMeetingContainerDto Clone() {
            var clone = (ATCMeetingContainerDto)MemberwiseClone();
            clone.ExtensionData = null;
            return clone;
        }

        object ICloneable.Clone() {
            return Clone();
        }

        /// <summary>
        /// Returns false with a null change for a null or differently keyed update, or when nothing
        /// differs. Reference-typed fields are compared through their own Equals, Subject as a
        /// string by value, and the nullable Origin with !=; for example an update whose Subject
        /// equals the current one and whose other fields are null yields false.
        /// </summary>
        public bool Update(ATCMeetingContainerDto update, out ATCMeetingContainerDto change) {
            change = null;
            if (update == null || Id != update.Id) return false;

            // Created on first use; IsValueCreated then signals that at least one field was
            // copied.
            Lazy<ATCMeetingContainerDto> getChange = new Lazy<ATCMeetingContainerDto>(() => FromId(Id));
            if (update.Subject                != null && update.Subject              != Subject)              { Subject              = update.Subject;              getChange.Value.Subject              = update.Subject; }
            if (update.Appointments           != null && !update.Appointments.Equals(Appointments)) { Appointments = update.Appointments; getChange.Value.Appointments = update.Appointments; }
            if (update.Origin                 != null && update.Origin               != Origin)               { Origin               = update.Origin;               getChange.Value.Origin               = update.Origin; }
            if (update.Access                 != null && !update.Access.Equals(Access))           { Access = update.Access; getChange.Value.Access = update.Access; }
            if (update.AudioAccess            != null && !update.AudioAccess.Equals(AudioAccess)) { AudioAccess = update.AudioAccess; getChange.Value.AudioAccess = update.AudioAccess; }
            if (update.Settings               != null && !update.Settings.Equals(Settings))       { Settings = update.Settings; getChange.Value.Settings = update.Settings; }
            if (update.DefaultSettings        != null && !update.DefaultSettings.Equals(DefaultSettings)) { DefaultSettings = update.DefaultSettings; getChange.Value.DefaultSettings = update.DefaultSettings; }

            if (!getChange.IsValueCreated) return false;
            change = getChange.Value;
            return true;
        }

    }

    [DataContract]
    public sealed class ATCMeetingDataChangeDto : IExtensibleDataObject, ICloneable {
        /// <summary>
        /// The private constructor forces creation through New or Empty.
        /// </summary>
        private ATCMeetingDataChangeDto() { }

        public static ATCMeetingDataChangeDto New { get { return new ATCMeetingDataChangeDto(); } }

        /// <summary>
        /// With no argument, Empty yields Change Unknown and null Items, which is exactly what
        /// IsEmpty tests; passing a change value gives a flag-only notice with no items.
        /// </summary>
        public static ATCMeetingDataChangeDto Empty(ATCMeetingDataChange? change = null) { return new ATCMeetingDataChangeDto { Change = change ?? ATCMeetingDataChange.Unknown }; }

        public bool IsEmpty { get { return Change == ATCMeetingDataChange.Unknown && Items == null; } }

        /// <summary>
        /// Only the first item is inspected; null Items, an empty list or a null or empty Rooms
        /// list all yield false through the null-conditional chain.
        /// </summary>
        public bool HasRoom { get { return Items?.Count > 0 && Items[0].Rooms?.Count > 0; } }

        [DataMember]
        public long? ChangeCounter { get; set; }

        [DataMember]
        public ATCMeetingDataChange Change { get; set; }

        [DataMember]
        public List<ATCMeetingDataChangeItemDto> Items { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// True at once when Change reports all meetings deleted. Otherwise every item, member,
        /// room and room member is checked, and the first change flag found returns false; if none
        /// is found the result is true, even for an empty Items list. With null Items the result is
        /// false.
        /// </summary>
        public bool IsDeleteOnly() {
            if (Change.AllMeetingsDeleted()) return true;

            if (Items != null) {
                foreach (ATCMeetingDataChangeItemDto dto in Items) {
                    if (dto.Change.MeetingChanged() || dto.Change.AllMembersChanged() || dto.Change.AllRoomsChanged()) return false;
                    if (dto.Members != null) {
                        foreach ((_, ATCMeetingDataChange change) in dto.Members) {
                            if (change.MemberChanged()) return false;
                        }
                    }

                    if (dto.Rooms != null) {
                        // Only each room's flags and its member list matter here; the room and
                        // member ids are discarded.
                        foreach ((_, ATCMeetingDataChange change, List<(ATGuid _, ATCMeetingDataChange _1)> Members) in dto.Rooms) {
                            if (change.RoomChanged() || change.AllMembersChanged()) return false;
                            if (Members != null) {
                                foreach ((_, ATCMeetingDataChange changeMember) in Members) {
                                    if (changeMember.MemberChanged()) return false;
                                }
                            }
                        }
                    }
                }
                return true;
            }

            // There was no data change
            return false;
        }

        /// <summary>
        /// Items are cloned one by one, yet the member lists nested in room tuples stay shared, as
        /// the item Clone shows; ExtensionData is not copied.
        /// </summary>
        public ATCMeetingDataChangeDto Clone() {
            var clone = new ATCMeetingDataChangeDto {
                ChangeCounter = this.ChangeCounter,
                Change = this.Change,
                Items = this.Items?.Select(x => x.Clone()).ToList()
            };
            return clone;
        }

        object ICloneable.Clone() {
            return Clone();
        }

        /// <summary>
        /// Groups the flags that apply to the whole notification, at meeting level; the item type
        /// keeps its own, wider masks.
        /// </summary>
        internal static readonly ATCMeetingDataChange ChangeMask        = ATCMeetingDataChange.MeetingsAll | ATCMeetingDataChange.MeetingsSelected | ATCMeetingDataChange.MeetingChanged | ATCMeetingDataChange.MeetingDeleted;
    }

    [DataContract]
    public sealed class ATCMeetingDataChangeItemDto : IExtensibleDataObject, ICloneable {
        /// <summary>
        /// An empty meeting id throws ArgumentOutOfRangeException, so every item refers to a
        /// non-empty meeting id.
        /// </summary>
        public ATCMeetingDataChangeItemDto(ATGuid meetingId) {
            if (meetingId.IsEmptyGuid) throw new ArgumentOutOfRangeException(nameof(meetingId));
            MeetingId = meetingId;
        }

        [DataMember]
        public ATGuid MeetingId { get; private set; }

        [DataMember]
        public ATCMeetingDataChange Change { get; set; }

        [DataMember]
        public List<(ATGuid MemberId, ATCMeetingDataChange Change)> Members { get; set; }

        /// <summary>
        /// Each room tuple holds its id, its own flags and an optional member list shaped like
        /// Members.
        /// </summary>
        [DataMember]
        public List<(ATGuid RoomId, ATCMeetingDataChange Change, List<(ATGuid MemberId, ATCMeetingDataChange Change)> Members)> Rooms { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Members and Rooms get new lists, and tuples are copied by value, but the inner member
        /// list inside each room tuple is the same instance as the original's.
        /// </summary>
        public ATCMeetingDataChangeItemDto Clone() {
            var clone = new ATCMeetingDataChangeItemDto(this.MeetingId) {
                Change = this.Change,
                Members = this.Members?.Select(x => x).ToList(),
                Rooms = this.Rooms?.Select(x => x).ToList()
            };
            return clone;
        }

        object ICloneable.Clone() {
            return Clone();
        }

        /// <summary>
        /// Item masks group flags by scope: meeting, member and room flags here, member flags only
        /// in MembersChangeMask and RoomMembersChangeMask, and member plus room flags in
        /// RoomsChangeMask.
        /// </summary>
        internal static readonly ATCMeetingDataChange ChangeMask        = ATCMeetingDataChange.MeetingChanged | ATCMeetingDataChange.MeetingDeleted |
                                                                          ATCMeetingDataChange.MembersAll | ATCMeetingDataChange.MembersSelected | ATCMeetingDataChange.MemberChanged | ATCMeetingDataChange.MemberDeleted |
                                                                          ATCMeetingDataChange.RoomsAll | ATCMeetingDataChange.RoomsSelected | ATCMeetingDataChange.RoomChanged | ATCMeetingDataChange.RoomDeleted;
        /// <summary>
        /// The only public mask; it holds the same flags as RoomMembersChangeMask.
        /// </summary>
        public static readonly ATCMeetingDataChange MembersChangeMask   = ATCMeetingDataChange.MemberChanged | ATCMeetingDataChange.MemberDeleted;
        internal static readonly ATCMeetingDataChange RoomsChangeMask   = ATCMeetingDataChange.MembersAll | ATCMeetingDataChange.MembersSelected | ATCMeetingDataChange.MemberChanged | ATCMeetingDataChange.MemberDeleted | ATCMeetingDataChange.RoomChanged | ATCMeetingDataChange.RoomDeleted;
        internal static readonly ATCMeetingDataChange RoomMembersChangeMask = ATCMeetingDataChange.MemberChanged | ATCMeetingDataChange.MemberDeleted;
    }
#endregion
}
