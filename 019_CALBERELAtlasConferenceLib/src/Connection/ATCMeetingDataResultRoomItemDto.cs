/*
 * Holds the per-room entry of a meeting data result: a room set at construction, the room's
 * Result, and per-member results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ConferenceLib.Connection
{
    [DataContract]
    public sealed class ATCMeetingDataResultRoomItemDto : IExtensibleDataObject, ICloneable
    {
        /// <summary>
        /// The room must be non-null and have a non-empty Id.
        /// </summary>
        public ATCMeetingDataResultRoomItemDto(ATCMeetingRoomDto room)
        {
            if (room == null)
                throw new ArgumentNullException(nameof(room));

            if (room.Id.IsEmptyGuid)
                throw new ArgumentOutOfRangeException(nameof(room));

            Room = room;
        }

        /// <summary>
        /// Builds the room from the bare id through ATCMeetingRoomDto.FromId; an empty id throws.
        /// </summary>
        public ATCMeetingDataResultRoomItemDto(ATGuid roomId)
        {
            if (roomId.IsEmptyGuid)
                throw new ArgumentOutOfRangeException(nameof(roomId));

            Room = ATCMeetingRoomDto.FromId(roomId);
        }

        [DataMember]
        public ATCMeetingRoomDto Room { get; private set; }

        [DataMember]
        public ATCMeetingDataResult Result { get; set; }

        [DataMember]
        public List<(ATCMeetingMemberDto Member, ATCMeetingDataResult Result)> Members { get; set; }
        
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Clones the room and every member, keeping each member's result. A null member list stays
        /// null, and ExtensionData is not copied.
        /// </summary>
        public ATCMeetingDataResultRoomItemDto Clone()
        {
            return new ATCMeetingDataResultRoomItemDto(Room.Clone())
            {
                Result = Result,
                Members = Members?.Select(x => (Member: x.Member.Clone(), x.Result)).ToList(),
            };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
