/*
 * Wraps a member DTO with the id, storage operation and filter that say how it is stored, for
 * data-contract serialization. The id is fixed at construction and must not be empty, and the
 * Member setter ties any assigned member to that id.
 */
using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;

namespace CALBEREL.Atlas.ConferenceLib.Services
{
	[DataContract]
	public sealed class ATCMeetingMemberStorageDto : ICloneable
	{
		#region data

		[DataMember] private ATCMeetingMemberDto _member;

		#endregion

		public ATCMeetingMemberStorageDto(ATGuid id, ATCMeetingStorageDataOperation action)
		{
			if (id.IsEmptyGuid) throw new ArgumentOutOfRangeException(nameof(id));

			Id = id;
			Action = action;
		}

		[DataMember] public ATGuid Id { get; }
		[DataMember] public ATCMeetingStorageDataOperation Action { get; }
		[DataMember] public ATCMeetingStorageDataFilter Filter { get; set; }

		public ATCMeetingMemberDto Member
		{
			get => _member;
			set
			{
				// Assigning null is ignored, so Member cannot be reset to null once set.
				if (value != null)
				{
					// An empty member id is filled in on the caller's own object, which is a
					// visible side effect.
					if (value.Id.IsEmptyGuid)
						value.Id = Id;
					else if (value.Id != Id)
						throw new ArgumentOutOfRangeException(nameof(value));

					_member = value;
				}
			}
		}

		#region ICloneable

		/// <summary>
		/// The filter is shared by reference while the member is cloned, and only the operation
		/// changes.
		/// </summary>
		public ATCMeetingMemberStorageDto Clone(ATCMeetingStorageDataOperation action)
		{
			return new ATCMeetingMemberStorageDto(Id, action)
			{
				Filter = Filter,
				Member = Member?.Clone()
			};
		}

		object ICloneable.Clone() { return Clone(Action); }

		#endregion
	}

}
