/*
 * Holds the per-meeting entry of a meeting data result: a container set at construction, its
 * Result, an optional change counter, and result lists for members and rooms. Both constructors
 * reject a null container or an empty meeting id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ConferenceLib.Connection
{
    [DataContract]
    public sealed class ATCMeetingDataResultItemDto : IExtensibleDataObject, ICloneable
    {
        public ATCMeetingDataResultItemDto(ATCMeetingContainerDto container)
        {
            if (container == null)
                throw new ArgumentNullException(nameof(container));

            if (container.Id.IsEmptyGuid)
                throw new ArgumentOutOfRangeException(nameof(container));
            
            Container = container;
        }

        /// <summary>
        /// Builds a container from the bare id through ATCMeetingContainerDto.FromId.
        /// </summary>
        public ATCMeetingDataResultItemDto(ATGuid meetingId)
        {
            if (meetingId.IsEmptyGuid)
                throw new ArgumentOutOfRangeException(nameof(meetingId));

            Container = ATCMeetingContainerDto.FromId(meetingId);
        }

        [DataMember]
        public long? ChangeCounter { get; set; }

        /// <summary>
        /// Outside deserialization, only the constructors assign this property.
        /// </summary>
        [DataMember]
        public ATCMeetingContainerDto Container { get; private set; }

        [DataMember]
        public ATCMeetingDataResult Result { get; set; }

        [DataMember]
        public List<(ATCMeetingMemberDto Member, ATCMeetingDataResult Result)> Members { get; set; }
        
        [DataMember]
        public List<ATCMeetingDataResultRoomItemDto> Rooms { get; set; }
        
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Makes a deep copy: the container, each member and each room are cloned, and member
        /// results are copied along with them. Null lists stay null, and ExtensionData is not
        /// carried over.
        /// </summary>
        public ATCMeetingDataResultItemDto Clone()
        {
            return new ATCMeetingDataResultItemDto(Container.Clone())
            {
                ChangeCounter = ChangeCounter,
                Result = Result,
                Members = Members?.Select(x => (Member: x.Member.Clone(), x.Result)).ToList(),
                Rooms = Rooms?.Select(x => x.Clone()).ToList(),
            };
        }
        
        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
