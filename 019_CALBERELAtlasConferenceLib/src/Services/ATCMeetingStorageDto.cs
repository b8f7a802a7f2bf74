/*
 * Builds the top-level storage record for one container: the container DTO plus optional lists of
 * member, room and room-member wrappers and protocol items, for data-contract serialization. The
 * id must not be empty, and the Container setter binds the container to it in the same way the
 * other wrappers bind theirs. Clone copies the whole tree under one new operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.ConferenceLib.Connection;

namespace CALBEREL.Atlas.ConferenceLib.Services
{
	[DataContract]
	public sealed class ATCMeetingStorageDto : ICloneable
	{
		#region data

		[DataMember] private ATCMeetingContainerDto _container;

		#endregion

		public ATCMeetingStorageDto(ATGuid id, ATCMeetingStorageDataOperation action)
		{
			if (id.IsEmptyGuid) throw new ArgumentOutOfRangeException(nameof(id));

			Id = id;
			Action = action;
		}

		[DataMember] public ATGuid Id { get; }
		[DataMember] public ATCMeetingStorageDataOperation Action { get; }
		[DataMember] public ATCMeetingStorageDataFilter Filter { get; set; }

		public ATCMeetingContainerDto Container
		{
			get => _container;
			set
			{
				// Null is ignored, and a container with an empty id takes this record's id.
				if (value != null)
				{
					if (value.Id.IsEmptyGuid)
						value.Id = Id;
					else if (value.Id != Id)
						throw new ArgumentOutOfRangeException(nameof(value));

					_container = value;
				}
			}
		}

		/// <summary>
		/// The lists start as null, and Clone leaves a null list null rather than creating an empty
		/// one.
		/// </summary>
		[DataMember] public List<ATCMeetingMemberStorageDto> Members { get; set; } = null;
		[DataMember] public List<ATCMeetingRoomStorageDto> Rooms { get; set; } = null;
		[DataMember] public List<ATCMeetingRoomMemberStorageDto> RoomMembers { get; set; }
		[DataMember] public List<ATCMeetingProtocolItem> Protocol { get; set; } = null;

		#region ICloneable

		public ATCMeetingStorageDto Clone(ATCMeetingStorageDataOperation action)
		{
			var result = new ATCMeetingStorageDto(Id, action)
			{
				Filter = Filter,
				Container = Container?.Clone()
			};

			// Each child wrapper is cloned with the same new operation, so the copied tree carries
			// one consistent action.
			if (Members != null) result.Members = Members.Select(x => x.Clone(action)).ToList();
			if (Rooms != null) result.Rooms = Rooms.Select(r => r.Clone(action)).ToList();
			if (RoomMembers != null) result.RoomMembers = RoomMembers.Select(x => x.Clone(action)).ToList();
			// Protocol gets a new list that holds the same items, and those items are not cloned.
			if (Protocol != null) result.Protocol = new List<ATCMeetingProtocolItem>(Protocol);

			return result;
		}

		object ICloneable.Clone() { return Clone(Action); }

		#endregion
	}

}
