/*
 * Wraps a room DTO with its id, storage operation and filter, for data-contract serialization. The
 * id must not be empty, and the Room setter either fills an empty room id with it or rejects a
 * room whose id differs.
 */
using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.ConferenceLib.Connection;

namespace CALBEREL.Atlas.ConferenceLib.Services
{
	[DataContract]
	public sealed class ATCMeetingRoomStorageDto : ICloneable
	{
		#region data

		[DataMember] private ATCMeetingRoomDto _room;

		#endregion

		public ATCMeetingRoomStorageDto(ATGuid id, ATCMeetingStorageDataOperation action)
		{
			if (id.IsEmptyGuid) throw new ArgumentOutOfRangeException(nameof(id));

			Id = id;
			Action = action;
		}

		[DataMember] public ATGuid Id { get; }
		[DataMember] public ATCMeetingStorageDataOperation Action { get; }
		[DataMember] public ATCMeetingStorageDataFilter Filter { get; set; }

		public ATCMeetingRoomDto Room
		{
			get => _room;
			set
			{
				// Null is ignored, and an empty id is written into the caller's room object.
				if (value != null)
				{
					if (value.Id.IsEmptyGuid)
						value.Id = Id;
					else if (value.Id != Id)
						throw new ArgumentOutOfRangeException(nameof(value));

					_room = value;
				}
			}
		}

		#region ICloneable

		/// <summary>
		/// Clone keeps the id and the filter reference, clones the room, and uses the given
		/// operation.
		/// </summary>
		public ATCMeetingRoomStorageDto Clone(ATCMeetingStorageDataOperation action)
		{
			return new ATCMeetingRoomStorageDto(Id, action)
			{
				Filter = Filter,
				Room = Room?.Clone()
			};
		}

		object ICloneable.Clone() { return Clone(Action); }

		#endregion
	}

}
