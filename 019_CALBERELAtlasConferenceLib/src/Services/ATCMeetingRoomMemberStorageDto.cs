/*
 * Wraps a member DTO for one member within one room, with the operation and filter that say how it
 * is stored, for data-contract serialization. Both ids are fixed at construction and must not be
 * empty. The RoomMember setter ties the wrapped member to MemberId, not to RoomId.
 */
using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas.ConferenceLib.Connection;

namespace CALBEREL.Atlas.ConferenceLib.Services
{
	[DataContract]
	public class ATCMeetingRoomMemberStorageDto : ICloneable
	{
		#region data

		[DataMember] private ATCMeetingMemberDto _roomMember;

		#endregion

		public ATCMeetingRoomMemberStorageDto(ATGuid memberId, ATGuid roomId, ATCMeetingStorageDataOperation action)
		{
			if (memberId.IsEmptyGuid) throw new ArgumentOutOfRangeException(nameof(memberId));
			if (roomId.IsEmptyGuid) throw new ArgumentOutOfRangeException(nameof(roomId));

			MemberId = memberId;
			RoomId = roomId;
			Action = action;
		}

		[DataMember] public ATGuid MemberId { get; }
		[DataMember] public ATGuid RoomId { get; }
		[DataMember] public ATCMeetingStorageDataOperation Action { get; }
		[DataMember] public ATCMeetingStorageDataFilter Filter { get; set; }

		public ATCMeetingMemberDto RoomMember
		{
			get => _roomMember;
			set
			{
				// Null is ignored, so RoomMember keeps its previous value.
				if (value != null)
				{
					// For example, with MemberId M, a member with an empty id gets M, one with M
					// is kept, and one with any other id throws.
					if (value.Id.IsEmptyGuid)
						value.Id = MemberId;
					else if (value.Id != MemberId)
						throw new ArgumentOutOfRangeException(nameof(value));

					_roomMember = value;
				}
			}
		}

		#region ICloneable

		/// <summary>
		/// Copies both ids and the filter, clones the member, and takes the given operation.
		/// </summary>
		public ATCMeetingRoomMemberStorageDto Clone(ATCMeetingStorageDataOperation action)
		{
			return new ATCMeetingRoomMemberStorageDto(MemberId, RoomId, action)
			{
				Filter = Filter,
				RoomMember = RoomMember?.Clone()
			};
		}

		object ICloneable.Clone() { return Clone(Action); }

		#endregion
	}

}
