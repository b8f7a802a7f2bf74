/*
 * Client-side model of one meeting member, kept inside an ATCMeetingContainer and filled from
 * server DTOs. The constructor applies the initial DTO through UpdateData and then asks the
 * container whether this is the member of the current user. The public async operations check that
 * the member is still registered, run the container's access check, send a DTO or id list to
 * Client.Service, and hand the server result to Client.UpdateDataAsync. They do not set the local
 * properties themselves. UpdateSelf recomputes the permission flags from the self member's
 * capabilities, and the nested comparer puts organizers first, then sorts by display name.
 */
namespace CALBEREL.Atlas.ConferenceLib.Client
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Threading.Tasks;
	using System.ServiceModel;
	using System.Diagnostics.Contracts;
	using CALBEREL.Atlas.ConferenceLib.Connection;
	using CALBEREL.Atlas.Log;
	using CALBEREL.Atlas.Model;
	using CALBEREL.Atlas.TPL;
	using System.Text.Json;

	public sealed class ATCMeetingMember : ATPropertyChangedBase
	{
		/// <summary>
		/// Nullable MemberId and Role let a caller leave those values unset.
		/// </summary>
		public struct AddRequest
		{
			public ATGuid? MemberId;
			public ATUri UserId;
			public ATCMeetingMemberRole? Role;
			public ATCMeetingMemberContactInfo ContactInfo;
			public bool Prospective;
			public bool Temporary;
			public ATCMeetingRoom[] Rooms;
			public ATCMeetingMember MemberToAttach;
		}

		public struct ReplaceRequest
		{
			public ATUri UserId;
			public ATCMeetingMemberRole? Role;
			public ATCMeetingMemberContactInfo ContactInfo;
			public bool Prospective;
			public bool Temporary;
			public ATCMeetingRoom[] Rooms;
			public ATCMeetingMember MemberToAttach;
		}

		readonly IATLog Log;

		internal ATCMeetingMember(ATCMeetingContainer container, ATCMeetingMemberDto data = null, IATLog log = null)
		{
			this.Container = container ?? throw new ArgumentNullException(nameof(container));
			// A missing DTO id gets a fresh id, but an explicit empty id is rejected.
			this.MemberId = data?.Id ?? ATGuid.NewGuid();
			if (this.MemberId.IsEmptyGuid)
				throw new ArgumentOutOfRangeException(nameof(data), "MeetingId is empty.");
			this.Client = this.Container.Client;
			_logSource = $"{GetType().Name}({MemberId})";
			// The lambda reads _logSource on each entry, so entries after the self rename below
			// carry the "Self-" prefix.
			Log = new ATLogSourceHelper(log, () => _logSource);
			// Data is applied before the container's self check, so that check sees the member's
			// caps and role; the sort flag is ignored here.
			UpdateData(data, out var sortKeysChanged);

			if (Container.UpdateSelf(this))
			{
				IsSelf = true;
				_logSource = $"{GetType().Name}(Self-{MemberId})";
			}
		}

		private readonly string _logSource;

		public ATCMeetingClient Client { get; }

		public ATCMeetingContainer Container { get; }

		public ATGuid MemberId { get; }

		public bool IsSelf { get; }

		[ATSupportPropertyChanged(true)]
		public ATUri UserId => this.AutoGet(ATUri.Empty);

		[ATSupportPropertyChanged(true)]
		public string DisplayName => this.AutoGet(string.Empty);

		[ATSupportPropertyChanged(true)]
		public ATCMeetingMemberRole Role => this.AutoGet(ATCMeetingMemberRole.None);

		[ATSupportPropertyChanged(true)]
		public bool CanSetRole => this.AutoGet(false);

		/// <summary>
		/// Sends the new role for this member and for moreMembers; entries with this member's id
		/// are skipped so its id is sent once.
		/// </summary>
		public async Task SetRoleAsync(ATCMeetingMemberRole role, ATCMeetingMember calledFromMember = null, params ATCMeetingMember[] moreMembers)
		{
			try
			{
				ThrowValid();
				Container.ThrowValid(moreMembers);
				// The container receives the required capability and this member's CanSetRole flag
				// to decide whether the caller may do this.
				Container.AccessCheck(calledFromMember, ATCMeetingCaps.CanSetRole, c => CanSetRole);

				var ctx = new List<ATCMeetingMemberDto>
				{
					new ATCMeetingMemberDto()
					{
						Id = this.MemberId,
						Role = role,
					}
				};

				// Room ids stay null rather than an empty array when the container has no rooms.
				ATGuid[] roomIds = null;
				if (Container.Rooms.Count > 0)
				{
					roomIds = Container.Rooms.Select(r => r.RoomId).ToArray();
				}

				ctx.AddRange(moreMembers.Where(m => m.MemberId != this.MemberId).Select(m => new ATCMeetingMemberDto()
				{
					Id = m.MemberId,
					Role = role,
				}));

				var result = await Client.Service.SetMemberDataAsync(Container.MeetingId, ctx.ToArray(), roomIds, calledFromMember?.MemberId).ContinueWithThreadPool();
				result.ValidateMember0(throws: true);
				// The role shows locally only after the validated server result is applied through
				// the client.
				await (this.Client.UpdateDataAsync(result)).ContinueWithThreadPool();
			}
			catch (Exception exc)
			{
				Log.ERROR(exc);
				// Every public operation logs and rethrows with the original stack, so callers
				// still see the failure.
				throw;
			}
		}

		[ATSupportPropertyChanged(true)]
		public ATCMeetingMemberOrigin Origin => this.AutoGet(ATCMeetingMemberOrigin.System);

		[ATSupportPropertyChanged(true)]
		public ATCMeetingCaps Caps => this.AutoGet(ATCMeetingCaps.Empty);

		[ATSupportPropertyChanged(true)]
		public ATCMeetingMemberAccess Access => this.AutoGet(ATCMeetingMemberAccess.Empty);

		[ATSupportPropertyChanged(true)]
		public ATCMeetingMemberContactInfo ContactInfo => this.AutoGet(ATCMeetingMemberContactInfo.Empty);

		[ATSupportPropertyChanged(true)]
		public bool CanSetContactInformation => this.AutoGet(false);

		public async Task SetContactInfoAsync(ATCMeetingMemberContactInfo contactInfo, ATCMeetingMember calledFromMember = null)
		{
			try
			{
				ThrowValid();
				// Contact data also needs system authentication, on top of the capability check
				// below.
				if (!this.Client.IsSystemAuthentication(calledFromMember))
					throw new ATCMeetingAccessDeniedException();
				Container.AccessCheck(calledFromMember, ATCMeetingCaps.CanSetContactInformation, c => CanSetContactInformation);

				var ctx = new List<ATCMeetingMemberDto>
				{
					new ATCMeetingMemberDto()
					{
						Id = this.MemberId,
						ContactInfo = contactInfo,
					}
				};
				// Unlike the role change, no room ids are sent.
				var result = await Client.Service.SetMemberDataAsync(Container.MeetingId, ctx.ToArray(), null, calledFromMember?.MemberId).ContinueWithThreadPool();
				result.ValidateMember0(throws: true);
				await (this.Client.UpdateDataAsync(result)).ContinueWithThreadPool();
			}
			catch (Exception exc)
			{
				Log.ERROR(exc);
				throw;
			}
		}

		[ATSupportPropertyChanged(true)]
		public ATCMeetingMemberFlags Flags => this.AutoGet(ATCMeetingMemberFlags.Empty);

		[ATSupportPropertyChanged(true)]
		public bool CanRemoveMember => this.AutoGet(false);

		public async Task RemoveMemberAsync(ATCMeetingMember calledFromMember = null, params ATCMeetingMember[] moreMembers)
		{
			try
			{
				ThrowValid();
				Container.ThrowValid(moreMembers);
				Container.AccessCheck(calledFromMember, ATCMeetingCaps.CanRemoveMember, c => CanRemoveMember);

				var members = new List<ATGuid>
				{
					this.MemberId,
				};
				members.AddRange(moreMembers.Where(m => m.MemberId != this.MemberId).Select(m => m.MemberId));

				var result = await Client.Service.RemoveMembersAsync(Container.MeetingId, members.ToArray(), null, calledFromMember?.MemberId).ContinueWithThreadPool();
				// One id is checked as a member result. Removing this member plus two others gives
				// three ids and a meeting-level check.
				if (members.Count == 1)
					result.ValidateMember0(true);
				else
					result.ValidateMeeting0();
				await (this.Client.UpdateDataAsync(result)).ContinueWithThreadPool();
			}
			catch (Exception exc)
			{
				Log.ERROR(exc);
				throw;
			}
		}

		/// <summary>
		/// These descriptors name the property that AutoSet stores and reports as changed.
		/// </summary>
		public static readonly ATPropertyInfo UserIdProperty = ATPropertyInfo.Create<ATCMeetingMember>(c => c.UserId);

		public static readonly ATPropertyInfo DisplayNameProperty = ATPropertyInfo.Create<ATCMeetingMember>(c => c.DisplayName);

		public static readonly ATPropertyInfo CapsProperty = ATPropertyInfo.Create<ATCMeetingMember>(c => c.Caps);

		public static readonly ATPropertyInfo RoleProperty = ATPropertyInfo.Create<ATCMeetingMember>(c => c.Role);

		public static readonly ATPropertyInfo OriginProperty = ATPropertyInfo.Create<ATCMeetingMember>(c => c.Origin);

		public static readonly ATPropertyInfo ContactInfoProperty = ATPropertyInfo.Create<ATCMeetingMember>(c => c.ContactInfo);

		public static readonly ATPropertyInfo FlagsProperty = ATPropertyInfo.Create<ATCMeetingMember>(c => c.Flags);

		public static readonly ATPropertyInfo CanSetRoleProperty = ATPropertyInfo.Create<ATCMeetingMember>(c => c.CanSetRole);

		public static readonly ATPropertyInfo CanRemoveMemberProperty = ATPropertyInfo.Create<ATCMeetingMember>(c => c.CanRemoveMember);

		public static readonly ATPropertyInfo AccessProperty = ATPropertyInfo.Create<ATCMeetingMember>(c => c.Access);

		public static readonly ATPropertyInfo CanSetContactInformationProperty = ATPropertyInfo.Create<ATCMeetingMember>(c => c.CanSetContactInformation);

		public override string ToString() => ToString(true);

		/// <summary>
		/// With state info the text holds the container, the log source, the name, the pin only
		/// when one is set, the user id, and the role formatted with "F".
		/// </summary>
		public string ToString(bool withStateInfo)
		{
			if (withStateInfo)
			{
				string pinInfo = null;
				if (string.IsNullOrEmpty(Access?.MemberPin) == false)
					pinInfo = ", pin=#" + Access?.MemberPin;
				return $"{Container.ToString(false)}.{_logSource}: name={DisplayName}{pinInfo} userId={UserId}, role={Role:F}";
			}
			else
				return _logSource;
		}

		/// <summary>
		/// Applies only the fields present in data; absent fields keep their current values.
		/// sortKeysChanged is true only when DisplayName or Role actually changed, because the comparer
		/// orders by role and name.
		/// </summary>
		internal void UpdateData(ATCMeetingMemberDto data, out bool sortKeysChanged)
		{
			// Null data leaves every value unchanged and reports no sort change.
			sortKeysChanged = false;
			if (data == null)
				return;
			// A DTO for another member is rejected rather than merged into this one.
			if (data.Id != this.MemberId)
				throw new ArgumentException($"Invalid MemberId {data.Id} to update {this}.", nameof(data));
			Log.TRACE(() => "Updating member...");

			bool updateCaps = false;
			using (this.SuspendPropertyChanged())
			{
				bool raiseToString = false;

				// Only fields marked present are written; the NotNull variants turn a present null
				// into the given empty value.
				if (data.UserId.HasValue)
					this.AutoSet(data.UserId.GetOptionalValueNotNullOrDefault(ATUri.Empty), UserIdProperty);
				if (data.DisplayName.HasValue)
					if (this.AutoSet(data.DisplayName.GetOptionalValueNotNullOrDefault(string.Empty), DisplayNameProperty))
						sortKeysChanged = raiseToString = true;
				if (data.ContactInfo.HasValue)
					this.AutoSet(data.ContactInfo.GetOptionalValueNotNullOrDefault(ATCMeetingMemberContactInfo.Empty), ContactInfoProperty);
				// Only a caps change on the self member sets updateCaps, because other members'
				// permission flags come from the self member's caps.
				if (data.Caps.HasValue)
					if (this.AutoSet(data.Caps.GetOptionalValueOrDefault(ATCMeetingCaps.Empty), CapsProperty))
						updateCaps = this.IsSelf;

				if (data.Role.HasValue)
					if (this.AutoSet(data.Role.GetOptionalValueOrDefault(ATCMeetingMemberRole.None), RoleProperty))
						sortKeysChanged = true;
				if (data.Origin.HasValue)
					this.AutoSet(data.Origin.GetOptionalValueOrDefault(ATCMeetingMemberOrigin.System), OriginProperty);
				if (data.Access.HasValue)
					this.AutoSet(data.Access.GetOptionalValueNotNullOrDefault(ATCMeetingMemberAccess.Empty), AccessProperty);
				if (data.Flags.HasValue)
					this.AutoSet(data.Flags.GetOptionalValueOrDefault(ATCMeetingMemberFlags.Empty), FlagsProperty);

				// ToString shows DisplayName, so a name change also raises the ToString
				// notification.
				if (raiseToString)
					this.RaiseToStringChanged();
			}

			// The container is told after the suspended block has been left.
			if (updateCaps)
				Container.UpdateSelf(this);

			Log.TRACE(() => "Updating member finished");
		}

		/// <summary>
		/// Only the Organizer role gets precedence, and other roles are not ranked against each
		/// other. An Organizer named "Zed" sorts before a non-organizer named "Amy". Two
		/// non-organizers with different roles fall through to the invariant-culture name
		/// comparison, as do two organizers. A null member sorts before any non-null one.
		/// </summary>
		private class Comparer : IComparer<ATCMeetingMember>
		{
			public int Compare(ATCMeetingMember x, ATCMeetingMember y)
			{
				if (x == y)
					return 0;
				if (x == null)
					return -1;
				if (y == null)
					return 1;

				if (x.Role != y.Role)
				{
					if (x.Role == ATCMeetingMemberRole.Organizer)
						return -1;
					if (y.Role == ATCMeetingMemberRole.Organizer)
						return 1;
				}

				return string.Compare(x.DisplayName, y.DisplayName, StringComparison.InvariantCulture);
			}
		}

		/// <summary>
		/// Sets this member's permission flags from the self member's caps. Removal and role change
		/// are never offered on an organizer: if self has CanSetRole and this member is Organizer,
		/// CanSetRole becomes false. Contact editing needs the capability and system
		/// authentication, and a null self leaves the flags unchanged.
		/// </summary>
		internal void UpdateSelf(ATCMeetingMember self)
		{
			if (self == null)
				return;
			using (SuspendPropertyChanged())
			{
				this.AutoSet(this.Role != ATCMeetingMemberRole.Organizer && self.HasAnyCaps(ATCMeetingCaps.CanRemoveMember), CanRemoveMemberProperty);
				this.AutoSet(this.Role != ATCMeetingMemberRole.Organizer && self.HasAnyCaps(ATCMeetingCaps.CanSetRole), CanSetRoleProperty);
				this.AutoSet(self.HasAnyCaps(ATCMeetingCaps.CanSetContactInformation) && Client.IsSystemAuthentication(), CanSetContactInformationProperty);
			}
		}

		private void ThrowValid()
		{
			// A stale instance throws when the container no longer holds it under its id, or holds
			// another instance there.
			if (Container.TryGetMember(this.MemberId, out var self) == false || self != this)
				throw new InvalidOperationException($"Member is not valid.");
		}

		/// <summary>
		/// A single shared comparer instance serves all callers.
		/// </summary>
		public static readonly IComparer<ATCMeetingMember> CompareDefault = new Comparer();
	}
}
