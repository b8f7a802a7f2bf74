using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Conference;
using WCF = System.ServiceModel;

namespace CALBEREL.Atlas.ConferenceLib.Client
{
    /// <summary>
    /// CALBEREL ATC Meeting Library client extension methods.
    /// </summary>
    /// <exclude />
    public static class ATCMeetingClientExtensionMethods
    {
        #region DTO

        #region Convert

        internal static ATCMeetingContainerDto Convert(this ATCMeetingContainer.CreateRequest request)
        {
            return new ATCMeetingContainerDto
            {
                Id = request.MeetingId.GetValueOrDefault(),
                Subject = request.Subject,
                Appointments = request.NextAppointment.ToCollection(),
                Origin = request.Origin,
                Settings = request.Settings,
            };
        }

        #endregion

        #endregion

        #region HasAnyCaps, HasAllCaps

        /// <summary>
        /// Check if the member has any of the specified caps or the optional fallback
        /// returns <see langword="true"/>.
        /// </summary>
        /// <param name="member"></param>
        /// <param name="caps"><see cref="ATCMeetingCaps"/> to check.</param>
        /// <param name="fallback">Fallback where <see langword="true"/> is returned in case <paramref name="member"/> <see langword="null"/>.</param>
        /// <returns><see langword="true"/> if member has any of the particular caps.</returns>
        [ExcludeFromCodeCoverage]
        public static bool HasAnyCaps(this ATCMeetingMember member, ATCMeetingCaps caps, Func<ATCMeetingCaps, bool> fallback = null)
        {
            // Because && binds tighter than ||, the fallback runs whenever the member check fails,
            // not only when member is null.
            return member != null && (member.Caps & caps) != ATCMeetingCaps.Empty || fallback?.Invoke(caps) == true;
        }

        /// <summary>
        /// Check if the member has all of of the supplied caps  or the optional fallback
        /// returns <see langword="true"/>.
        /// </summary>
        /// <param name="member"></param>
        /// <param name="caps"><see cref="ATCMeetingCaps"/> to check.</param>
        /// <param name="fallback">Fallback where <see langword="true"/> is returned in case <paramref name="member"/> <see langword="null"/>.</param>
        /// <returns><see langword="true"/> if member has all of the particular caps.</returns>
        [ExcludeFromCodeCoverage]
        public static bool HasAllCaps(this ATCMeetingMember member, ATCMeetingCaps caps, Func<ATCMeetingCaps, bool> fallback = null)
        {
            return member != null && (member.Caps & caps) == caps || fallback?.Invoke(caps) == true;
        }

        /// <summary>
        /// Check if the member has any of the specified caps or the optional fallback
        /// returns <see langword="true"/>.
        /// </summary>
        /// <param name="member"></param>
        /// <param name="room">Optional <see cref="ATCMeetingRoom"/> to check.</param>
        /// <param name="caps"><see cref="ATCMeetingCaps"/> to check.</param>
        /// <param name="fallback">Fallback where <see langword="true"/> is returned in case <paramref name="member"/> <see langword="null"/>.</param>
        /// <returns><see langword="true"/> if member has any of the particular caps.</returns>
        [ExcludeFromCodeCoverage]
        public static bool HasAnyCaps(this ATCMeetingMember member, ATCMeetingRoom room, ATCMeetingCaps caps, Func<ATCMeetingCaps, bool> fallback = null)
        {
            // The room is checked only when the member's own caps fail, and the room copy's caps
            // are tested on their own, never merged with the member's caps.
            return member != null && (member.Caps & caps) != ATCMeetingCaps.Empty || room?.TryGetMember(member, out var roomMember, null) == true && (roomMember.Caps & caps) != ATCMeetingCaps.Empty || fallback?.Invoke(caps) == true;
        }

        /// <summary>
        /// Check if the member has all of the specified caps or the optional fallback
        /// returns <see langword="true"/>.
        /// </summary>
        /// <param name="member"></param>
        /// <param name="room">Optional <see cref="ATCMeetingRoom"/> to check.</param>
        /// <param name="caps"><see cref="ATCMeetingCaps"/> to check.</param>
        /// <param name="fallback">Fallback where <see langword="true"/> is returned in case <paramref name="member"/> <see langword="null"/>.</param>
        /// <returns><see langword="true"/> if member has all of the particular caps.</returns>
        [ExcludeFromCodeCoverage]
        public static bool HasAllCaps(this ATCMeetingMember member, ATCMeetingRoom room, ATCMeetingCaps caps, Func<ATCMeetingCaps, bool> fallback = null)
        {
            return member != null && (member.Caps & caps) == caps || room?.TryGetMember(member, out var roomMember, null) == true && (roomMember.Caps & caps) == caps || fallback?.Invoke(caps) == true;
        }

        #endregion

        #region Default caps

        /// <summary>
        /// Complete specified caps with default caps allowed by domain builder.
        /// </summary>
        /// <param name="caps">Initial specified <see cref="ATCMeetingCaps"/> (any value).</param>
        /// <returns>Caps allowed by domain builder.</returns>
        [ExcludeFromCodeCoverage]
        public static ATCMeetingCaps DefaultAnonymous(this ATCMeetingCaps caps)
        {
            // The input value is ignored, so the result is the fixed anonymous set and does not
            // add to caps.
            return ATCMeetingCaps.CanSetMemberAudioMute;
        }

        /// <summary>
        /// Complete specified caps with default caps allowed by domain builder.
        /// </summary>
        /// <param name="caps">Initial specified <see cref="ATCMeetingCaps"/> (any value).</param>
        /// <returns>Caps allowed by domain builder.</returns>
        [ExcludeFromCodeCoverage]
        public static ATCMeetingCaps DefaultExternal(this ATCMeetingCaps caps)
        {
            return caps.DefaultAnonymous() |
                   ATCMeetingCaps.CanAddMedia |
                   ATCMeetingCaps.CanRemoveMedia |
                   ATCMeetingCaps.CanShareScreen;
        }

        /// <summary>
        /// Complete specified caps with default caps allowed by domain builder.
        /// </summary>
        /// <param name="caps">Initial specified <see cref="ATCMeetingCaps"/> (any value).</param>
        /// <returns>Caps allowed by domain builder.</returns>
        [ExcludeFromCodeCoverage]
        public static ATCMeetingCaps DefaultInternal(this ATCMeetingCaps caps)
        {
            return caps.DefaultExternal() |
                   ATCMeetingCaps.CanSetSubject |
                   ATCMeetingCaps.CanAddMember |
                   ATCMeetingCaps.CanRemoveMember |
                   ATCMeetingCaps.CanSetModeratorAudioMute |
                   ATCMeetingCaps.CanSetSettings |
                   ATCMeetingCaps.CanSetContactInformation |
                   ATCMeetingCaps.CanCloseRoom;
        }

        /// <summary>
        /// Complete specified caps with default caps allowed by domain builder.
        /// </summary>
        /// <param name="caps">Initial specified <see cref="ATCMeetingCaps"/> (any value).</param>
        /// <returns>Caps allowed by domain builder.</returns>
        [ExcludeFromCodeCoverage]
        public static ATCMeetingCaps DefaultModerator(this ATCMeetingCaps caps)
        {
            return caps.DefaultInternal() |
                   ATCMeetingCaps.CanRemoveMeeting |
                   ATCMeetingCaps.CanSetRole |
                   ATCMeetingCaps.CanSetAppointment |
                   ATCMeetingCaps.CanRemoveAppointment |
                   ATCMeetingCaps.CanSetModeratorAudioMuteAndLock;
        }

        /// <summary>
        /// Complete specified caps with default caps allowed by domain builder.
        /// </summary>
        /// <param name="caps">Initial specified <see cref="ATCMeetingCaps"/> (any value).</param>
        /// <returns>Caps allowed by domain builder.</returns>
        [ExcludeFromCodeCoverage]
        public static ATCMeetingCaps DefaultOrganizer(this ATCMeetingCaps caps)
        {
            return caps.DefaultModerator() |
                   ATCMeetingCaps.CanAttachDetachMember;
        }

        /// <summary>
        /// Each role's defaults extend the previous role's, so None ⊂ External ⊂ Internal ⊂
        /// Moderator ⊂ Organizer.
        /// </summary>
        private static readonly IDictionary<ATCMeetingMemberRole, ATCMeetingCaps> DefaultCapsDictionary = new Dictionary<ATCMeetingMemberRole, ATCMeetingCaps>
        {
            [ATCMeetingMemberRole.None] = ATCMeetingCaps.Empty.DefaultAnonymous(),
            [ATCMeetingMemberRole.External] = ATCMeetingCaps.Empty.DefaultExternal(),
            [ATCMeetingMemberRole.Internal] = ATCMeetingCaps.Empty.DefaultInternal(),
            [ATCMeetingMemberRole.Moderator] = ATCMeetingCaps.Empty.DefaultModerator(),
            [ATCMeetingMemberRole.Organizer] = ATCMeetingCaps.Empty.DefaultOrganizer(),
        };

        /// <summary>
        /// Check if this <paramref name="settings"/> are configuring moderated meetings or not.
        /// </summary>
        /// <param name="settings">Settings to check.</param>
        /// <returns><see langword="true"/> for moderated meetings, <see langword="false"/> otherwise.</returns>
        [ExcludeFromCodeCoverage]
        public static bool IsModeratedMeeting(this ATCMeetingSettings settings)
        {
            return settings?.GetProperty(ATCMeetingMemberRole.Internal, ATCMeetingSettingsProperty.DisableAddMember) == true;
        }

        /// <summary>
        /// Retrieve caps <see cref="ATCMeetingMemberRole"/> gets by default.
        /// </summary>
        /// <param name="role">Accidental role controlled by this caps.</param>
        /// <param name="settings">The actually settings to get restrictions at least.</param>
        /// <returns><see cref="ATCMeetingCaps"/> for specified role after settings enforcements.</returns>
        [ExcludeFromCodeCoverage]
        public static ATCMeetingCaps DefaultCaps(this ATCMeetingMemberRole role, ATCMeetingSettings settings)
        {
            if (DefaultCapsDictionary.TryGetValue(role, out var caps))
            {
                // Each setting only strips caps from the role defaults; no setting here can grant
                // a cap beyond the table.
                if(settings?.GetProperty(role, ATCMeetingSettingsProperty.DisableAddMember) == true) caps &= ~ATCMeetingCaps.Member; // remove all adding, removing and attaching members
                if(settings?.GetProperty(role, ATCMeetingSettingsProperty.DisableSetModeratorAudioMute) == true) caps &= ~ATCMeetingCaps.CanSetModeratorAudioMute; // remove audio control for members
                if(settings?.GetProperty(role, ATCMeetingSettingsProperty.DisableScreenSharingPresenter) == true) caps &= ~ATCMeetingCaps.CanShareScreen; // remove screen sharing
                // Mute-and-lock is opt-in: it is removed unless the setting is explicitly true,
                // including when settings is null.
                if (settings?.GetProperty(role, ATCMeetingSettingsProperty.EnableSetModeratorAudioMuteAndLock) != true) caps &= ~ATCMeetingCaps.CanSetModeratorAudioMuteAndLock; // remove locking "muted forever" singal
                // Moderator roles keep attach/detach only in moderated meetings, meaning settings
                // where Internal members have DisableAddMember set.
                if(role.IsModerator() && !IsModeratedMeeting(settings)) caps &= ~ATCMeetingCaps.CanAttachDetachMember; // remove excluding top administrator privileges by default

                return caps;
            }

            return ATCMeetingCaps.Empty;
        }

        /// <summary>
        /// Retrieve maximum caps <see cref="ATCMeetingMemberRole"/> can get.
        /// </summary>
        /// <param name="role">Accidental role controlled by this caps.</param>
        /// <returns><see cref="ATCMeetingCaps"/> for specified role.</returns>
        [ExcludeFromCodeCoverage]
        public static ATCMeetingCaps MaxCaps(this ATCMeetingMemberRole role)
        {
            if (DefaultCapsDictionary.TryGetValue(role, out var caps))
            {
                return caps;
            }

            return ATCMeetingCaps.Empty;
        }

        #endregion

        #region Data

        private static readonly string[] EmptyStringList = new string[0];
        internal static readonly (ATCMeetingMemberRole Role, ATCMeetingSettingsProperty DefaultProperty, ATCMeetingSettingsProperty? Properties)[] EmptyPropertiesArray = Array.Empty<(ATCMeetingMemberRole, ATCMeetingSettingsProperty, ATCMeetingSettingsProperty?)>();
        internal static readonly ATGuid[] EmptyGuidArray = Array.Empty<ATGuid>();

        /// <summary>
        /// Retrieve all uris available from the contact.
        /// </summary>
        /// <param name="contact"></param>
        /// <param name="uris">Pre-sized or <see langword="null"/> to ignore <paramref name="contact"/>.</param>
        /// <param name="filter"></param>
        [ExcludeFromCodeCoverage]
        public static void CollectUris(this ATCMeetingMemberContactInfo contact, Lazy<List<ATUri>> uris, params ATUri.UriKind[] filter)
        {
            // Null uris means the caller wants nothing collected; the list is created on the first
            // valid uri.
            if (contact == null || uris == null || contact == ATCMeetingMemberContactInfo.Empty) return;

            void CheckNonEmptyFilterValidAndAdd(ATUri uri)
            {
                if (ATUri.IsUriValidAndNotEmpty(uri, true, filter)) uris.Value.Add(uri);
            }

            CheckNonEmptyFilterValidAndAdd(contact.ContactDN);
            CheckNonEmptyFilterValidAndAdd(contact.IMAddress);
            contact.EMailAddresses.ForEach(CheckNonEmptyFilterValidAndAdd);
            contact.TelephoneNumbers.ForEach(CheckNonEmptyFilterValidAndAdd);
        }

        /// <summary>
        /// Retrieve first valid uri available from the contact.
        /// </summary>
        /// <param name="contact"></param>
        /// <param name="defaultUri">Optional default URI to retrieve instead of <see langword="null"/>.</param>
        /// <param name="filter">Filter for the <see cref="ATUri.Kind"/> only (<see cref="ATUri.UriKind.Mailto"/> etc.)</param>
        /// <returns><see cref="ATUri"/> or <see langword="null"/></returns>
        [ExcludeFromCodeCoverage]
        public static ATUri FirstOrDefaultUri(this ATCMeetingMemberContactInfo contact, ATUri defaultUri = null, params ATUri.UriKind[] filter)
        {
            if (contact == null || contact == ATCMeetingMemberContactInfo.Empty)
                return defaultUri;

            // The priority order is: contact DN, IM address, e-mail addresses, telephone numbers.
            if (ATUri.IsUriValidAndNotEmpty(contact.ContactDN, true, filter))
                return contact.ContactDN;

            if (ATUri.IsUriValidAndNotEmpty(contact.IMAddress, true, filter))
                return contact.IMAddress;

            foreach (var uri in contact.EMailAddresses)
            {
                if (ATUri.IsUriValidAndNotEmpty(uri, true, filter))
                    return uri;
            }

            foreach (var uri in contact.TelephoneNumbers)
            {
                if (ATUri.IsUriValidAndNotEmpty(uri, true, filter))
                    return uri;
            }

            return defaultUri;
        }

        #endregion

        #region Convert

        /// <summary>
        /// Convert to client used DTO.
        /// </summary>
        internal static ATCMeetingMemberDto Convert(this ATCMeetingMember.AddRequest request)
        {
            var dto = new ATCMeetingMemberDto { Id = request.MemberId.GetValueOrDefault(), UserId = request.UserId, DisplayName = request.ContactInfo?.DisplayName, ContactInfo = request.ContactInfo, Role = request.Role };
            var flags = ATCMeetingMemberFlags.Empty;

            if (request.Prospective) flags |= ATCMeetingMemberFlags.Prospective;
            if (request.Temporary) flags |= ATCMeetingMemberFlags.Temporary;

            // No flags are sent as null rather than Empty, so that no flags value is transmitted.
            dto.Flags = flags == ATCMeetingMemberFlags.Empty ? default(ATOptional<ATCMeetingMemberFlags>?) : flags;

            return dto;
        }

        /// <summary>
        /// Convert to client used DTO.
        /// </summary>
        internal static ATCMeetingMemberDto[] Convert(this ATCMeetingMember.AddRequest[] requests)
        {
            return requests.Convert(out _);
        }

        /// <summary>
        /// Convert to client used DTO.
        /// </summary>
        internal static ATCMeetingMemberDto[] Convert(this ATCMeetingMember.AddRequest[] requests, out ATCMeetingOptionsDto[] options)
        {
            options = null;

            if (requests == null) return null;

            var members = new List<ATCMeetingMemberDto>();
            var memberOptions = new Lazy<List<ATCMeetingOptionsDto>>();

            foreach (var request in requests)
            {
                var dto = request.Convert();

                // An attach requires a known member id for the option to reference, so an empty id
                // gets a fresh guid here, before the DTO is added.
                if (request.MemberToAttach != null)
                {
                    // prepare for "attach member"

                    if (dto.Id.IsEmptyGuid) dto.Id = ATGuid.NewGuid();

                    memberOptions.Value.Add(new ATCMeetingOptionsDto
                    {
                        Type = ATCMeetingOptionType.Member,
                        Id = dto.Id,
                        MemberIdToAttach = request.MemberToAttach.MemberId,
                    });
                }

                members.Add(dto);
            }

            // The options array stays null when no request attaches a member, not an empty array.
            if (memberOptions.IsValueCreated)
            {
                options = memberOptions.Value.ToArray();
            }

            return members.ToArray();
        }

        /// <summary>
        /// Convert to client used API common room IDs.
        /// CAUTION: Convert throws if different room IDs are included. This restriction
        /// is made by WCF API defininition.
        /// </summary>
        internal static ATGuid[] ConvertRooms(this ATCMeetingMember.AddRequest[] requests)
        {
            if (requests == null || requests.Length == 0)
            {
                return null;
            }

            // The first request decides: if it has no rooms, the result is null and the other
            // requests are not checked.
            var roomIds = requests[0].Rooms?.Select(r => r.RoomId).ToArray();

            if (roomIds != null)
            {
                // check that all requests have the same room ids (WCF API restriction, may be changed later on...)

                for (var i = 1; i < requests.Length; i++)
                {
                    var ids = requests[i].Rooms?.Select(r => r.RoomId);

                    // Room order matters, because SequenceEqual compares positions.
                    if (ids == null || !roomIds.SequenceEqual(ids))
                    {
                        throw new ArgumentException("Different rooms in AddRequest are not supported.", nameof(requests));
                    }
                }
            }

            return roomIds;
        }

        /// <summary>
        /// Convert to client used DTO.
        /// </summary>
        internal static ATCMeetingMember.AddRequest[] Convert(this ATCMeetingMember.ReplaceRequest[] requests)
        {
            if (requests == null) return null;
            // MemberId is not copied, so the converted requests carry no member id and get it only
            // from Convert's attach handling.
            return requests.Select(request => new ATCMeetingMember.AddRequest { UserId = request.UserId, Rooms = request.Rooms, ContactInfo = request.ContactInfo, MemberToAttach = request.MemberToAttach, Prospective = request.Prospective, Role = request.Role, Temporary = request.Temporary }).ToArray();
        }

        #endregion

        #region Changes

        /// <summary>
        /// Checks if only one bit is set.
        /// </summary>
        /// <param name="signal">Probably only one bit set.</param>
        /// <returns><see langword="true"/>, if only one bit is set, <see langword="false"/> otherwise.</returns>
        internal static bool IsOnlyOneBitSet(this ATCMeetingMemberSignal signal)
        {
            // x & (x - 1) clears the lowest set bit, so the result is zero only for a power of
            // two; for example 4 & 3 = 0, while 6 & 5 = 4.
            return signal != ATCMeetingMemberSignal.Empty && (signal & (signal - 1)) == 0;
        }

        /// <summary>
        /// Get a difference between two meetings.
        /// </summary>
        /// <param name="reference">This instance is the base for compare.</param>
        /// <param name="other">The other instance will be compared with this.</param>
        /// <returns><see cref="ATCMeetingAppointmentChange"/></returns>
        [ExcludeFromCodeCoverage]
        public static ATCMeetingAppointmentChange GetDifference(this ATCMeetingAppointment reference, ATCMeetingAppointment other)
        {
            // Reference must be non-null, because Equals is called on it before other is checked
            // for null.
            if (ReferenceEquals(reference, other) || reference.Equals(other))
            {
                return ATCMeetingAppointmentChange.None;
            }
            else if (other == null)
            {
                return ATCMeetingAppointmentChange.Changed | ATCMeetingAppointmentChange.Deleted;
            }
            else
            {
                var result = ATCMeetingAppointmentChange.Changed;

                if (reference.Id != other.Id) result |= ATCMeetingAppointmentChange.PropertyId;
                if (reference.Subject != other.Subject) result |= ATCMeetingAppointmentChange.PropertySubject;
                if (reference.Type != other.Type) result |= ATCMeetingAppointmentChange.PropertyType;
                if (reference.Origin != other.Origin) result |= ATCMeetingAppointmentChange.PropertyOrigin;
                if (!reference.StartTime.Equals(other.StartTime)) result |= ATCMeetingAppointmentChange.PropertyStartTime;
                if (reference.EndTime != other.EndTime) result |= ATCMeetingAppointmentChange.PropertyEndTime;
                if (reference.OriginalStartTime != other.OriginalStartTime) result |= ATCMeetingAppointmentChange.PropertyOriginalStartTime;
                if (reference.Settings == null && other.Settings != null || reference.Settings != null && !reference.Settings.Equals(other.Settings)) result |= ATCMeetingAppointmentChange.PropertySettings;
                // Null and non-null override lists count as different, and two lists are equal
                // only with the same elements in the same order.
                if (reference.OverrideMembers == null && other.OverrideMembers != null || reference.OverrideMembers != null && other.OverrideMembers == null || reference.OverrideMembers != null && other.OverrideMembers != null && !reference.OverrideMembers.SequenceEqual(other.OverrideMembers)) result |= ATCMeetingAppointmentChange.PropertyOverrideMembers;
                if (reference.State != other.State) result |= ATCMeetingAppointmentChange.PropertyState;

                return result;
            }
        }

        #endregion

        #region Filter

        /// <summary>
        /// Filters collection of <see cref="ATCMeetingMember"/> for e-mail addresses.
        /// </summary>
        /// <param name="members">Collection to be filtered.</param>
        /// <param name="mails">Filter</param>
        /// <returns></returns>
        public static IEnumerable<ATCMeetingMember> FilterByMail(this IEnumerable<ATCMeetingMember> members, params ATUri[] mails)
        {
            if (mails == null)
                throw new ArgumentNullException(nameof(mails));

            if (members == null)
                throw new ArgumentNullException(nameof(members));

            foreach (var member in members)
            {
                if (member.ContactInfo?.EMailAddresses != null)
                {
                    foreach (var mail in mails)
                    {
                        // A member matching several given mails is yielded once per match, so
                        // duplicates are possible.
                        if (ATUri.IsUriValidAndNotEmpty(mail, ATUri.UriKind.Mailto) &&
                            member.ContactInfo.EMailAddresses.Contains(mail))
                        {
                            yield return member;
                        }
                    }
                }
            }
        }

        #endregion

        #region Data

        /// <summary>
        /// Append one room.
        /// </summary>
        /// <param name="data">To be completed, please pre-size dictionary.</param>
        /// <param name="meetingId"></param>
        /// <param name="roomId"></param>
        [ExcludeFromCodeCoverage]
        internal static void AddRoom(this Dictionary<ATGuid, HashSet<ATGuid>> data, ATGuid meetingId, ATGuid roomId)
        {
            if (data.TryGetValue(meetingId, out var rooms))
            {
                rooms.Add(roomId);
            }
            else
            {
                data.Add(meetingId, new HashSet<ATGuid> { roomId });
            }
        }

        #endregion

        #region AccessibleTimes

        /// <summary>
        /// Convert accessible times to client->client format.
        /// </summary>
        internal static (DateTime AccessibleStart, DateTime AccessibleEnd)[] ConvertToClient(this (DateTime? AccessibleStart, DateTime? AccessibleEnd)[] accessibleTimes, ATCMeetingRoom room, bool removed)
        {
            var started = room?.StartedTime;
            var closed = room?.ClosedTime;

            if (accessibleTimes == null || accessibleTimes.Length == 0)
            {
                // With no explicit windows, the whole room lifetime becomes one window unless the
                // room has not started or the member was removed; an open room ends at
                // DateTime.MinValue.
                return started == null || removed ? Array.Empty<(DateTime, DateTime)>() : new[] { (started.Value, closed ?? DateTime.MinValue) };
            }

            var filtered = new List<(DateTime AccessibleStart, DateTime AccessibleEnd)>();
            var hasTotalPart = false;
            var hasLastPart = false;

            foreach (var (accessibleStart, accessibleEnd) in accessibleTimes)
            {
                // A missing start or end falls back to the room's started or closed time, and
                // DateTime.MinValue stands for "not known".
                var start = accessibleStart ?? started ?? DateTime.MinValue;
                var end = accessibleEnd ?? closed ?? DateTime.MinValue;

                // At most one entry may have an open start; a second open start stops processing,
                // and all later entries are dropped, not only that one.
                if (accessibleStart == null)
                {
                    if (hasTotalPart) break;
                    hasTotalPart = true;
                }

                if (accessibleEnd == null)
                {
                    // At most one entry may have an open end, and an open end whose start cannot
                    // be resolved also stops the loop, dropping that entry and all after it.
                    if (hasLastPart || start == DateTime.MinValue) break;
                    hasLastPart = true;
                }

                filtered.Add((start, end));
            }

            // Sorting happens after filtering, so "first" and "second" open entries refer to input
            // order, not time order. The comparer looks only at the start, so entries with equal
            // starts keep no guaranteed order.
            filtered.Sort(CompareAccessibleTimes);

            return filtered.ToArray();
        }

        private static readonly Comparer<(DateTime Start, DateTime End)> CompareAccessibleTimes = Comparer<(DateTime Start, DateTime End)>.Create((x, y) => DateTime.Compare(x.Start, y.Start));

        #endregion

        #region Filtering

        private static readonly IReadOnlyList<ATCMeetingRoomMember> RoomMembersEmpty = new List<ATCMeetingRoomMember>().AsReadOnly();

        /// <summary>
        /// Get room members not removed.
        /// </summary>
        /// <param name="room">The room.</param>
        /// <returns>Room member list (can be empty).</returns>
        [ExcludeFromCodeCoverage]
        public static IReadOnlyList<ATCMeetingRoomMember> MembersCurrent(this ATCMeetingRoom room)
        {
            return room == null ? RoomMembersEmpty : room.Members.Where(m => !m.IsRemoved).ToList();
        }

        /// <summary>
        /// Get room members removed.
        /// </summary>
        /// <param name="room">The room.</param>
        /// <returns>Room member list (can be empty).</returns>
        [ExcludeFromCodeCoverage]
        public static IReadOnlyList<ATCMeetingRoomMember> MembersRemoved(this ATCMeetingRoom room)
        {
            return room == null ? RoomMembersEmpty : room.Members.Where(m => m.IsRemoved).ToList();
        }

        #endregion

        #region ATCMeetingScreenSharingState

        /// <summary>
        /// Check mapping between connected property and state to <see cref="ATCMeetingScreenSharingState.Connected"/> or <see cref="ATCMeetingScreenSharingState.Connecting"/>.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="connected">Is screen sharing actual connected? Only used for mapping state to <see cref="ATCMeetingScreenSharingState.Connected"/> and <see cref="ATCMeetingScreenSharingState.Connecting"/>, <see langword="true"/> overrules.</param>
        /// <returns><see langword="true"/> if <paramref name="state"/> is <see cref="ATCMeetingScreenSharingState.Connected"/>, <see cref="ATCMeetingScreenSharingState.Connecting"/> or if <paramref name="connected"/> is true.</returns>
        public static bool IsActive(this ATCMeetingScreenSharingState state, bool connected = false)
        {
            // Connecting and Connected are active, and a true connected counts as active too.
            return state == ATCMeetingScreenSharingState.Connecting || state == ATCMeetingScreenSharingState.Connected || connected;
        }

        #endregion

        #region ATCMeetingScreenSharingMemberState

        /// <summary>
        /// Check mapping between connected property and state to <see cref="ATCMeetingScreenSharingMemberState.Connected"/>.
        /// </summary>
        /// <param name="state"></param>
        /// <returns><see langword="true"/> if <paramref name="state"/> is <see cref="ATCMeetingScreenSharingState.Connected"/>.</returns>
        public static bool IsActive(this ATCMeetingScreenSharingMemberState state)
        {
            return state == ATCMeetingScreenSharingMemberState.Connected;
        }

        #endregion

        #region UserProxyScreenSharingState

        internal static (ATUri MediaId, string[] ConnectionKeys)? EmptyOrDefaultToNull(this (ATUri MediaId, string[] ConnectionKeys)? data)
        {
            // A missing media id makes the entire value null, and null keys are normalized to a
            // shared empty array.
            if (!data.HasValue || ATUri.IsUriNullOrEmpty(data.Value.MediaId))
            {
                return null;
            }

            if (data.Value.ConnectionKeys == null)
            {
                return (data.Value.MediaId, EmptyStringList);
            }

            return data; // is valid
        }

        internal static bool EqualTo(this (ATUri MediaId, string[] ConnectionKeys)? data, (ATUri MediaId, string[] ConnectionKeys)? other)
        {
            if (!data.HasValue) return !other.HasValue;
            if (!other.HasValue) return false;

            if (data.Value.MediaId != null)
            {
                if (other.Value.MediaId == null || !data.Value.MediaId.Equals(other.Value.MediaId)) return false;
            }
            else if (other.Value.MediaId != null) return false;

            if (data.Value.ConnectionKeys != null)
            {
                if (other.Value.ConnectionKeys == null || !data.Value.ConnectionKeys.SequenceEqual(other.Value.ConnectionKeys)) return false;
            }
            else if (other.Value.ConnectionKeys != null) return false;

            return true;
        }

        #endregion

        #region SetModeratorAudioMute

        /// <summary>
        /// Map between lock enforcement and <see cref="ATCMeetingAudioMuteMemberState"/>.
        /// [Locked meaning is: "Muted with enforcement, means cannot join without mute"]
        /// </summary>
        /// <param name="request">To be mapped.</param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException">No implementation for <paramref name="request"/>.</exception>
        internal static ATCMeetingAudioMuteMemberState ToState(this ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType request)
        {
            switch (request)
            {
                case ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType.Mute:
                    return ATCMeetingAudioMuteMemberState.MutedByModerator;
                case ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType.MuteAndLock:
                    return ATCMeetingAudioMuteMemberState.MutedAndLockedByModerator;
                case ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType.UnLock:
                    return ATCMeetingAudioMuteMemberState.Unmuted;
                default:
                    throw new NotImplementedException($"No implementation for request {request}");
            }
        }

        /// <summary>
        /// Map between lock enforcement and <see cref="ATCMeetingAudioMuteMemberState"/>.
        /// [Locked meaning is: "Muted with enforcement, means cannot join without mute"]
        /// </summary>
        /// <param name="request">To be mapped.</param>
        /// <param name="enableLock">Support lock or not. If not <see langword="true"/> and <paramref name="request"/> tries to set <see cref="ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType.MuteAndLock"/>, this will throw <see cref="ArgumentOutOfRangeException"/>.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Missing <paramref name="request"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">No implementation for <paramref name="request"/>.</exception>
        internal static bool? ToLockMute(this ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType? request, bool enableLock = true)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            return request.Value.ToLockMute(enableLock);
        }

        /// <summary>
        /// Map between lock enforcement and <see cref="ATCMeetingAudioMuteMemberState"/>.
        /// [Locked meaning is: "Muted with enforcement, means cannot join without mute"]
        /// </summary>
        /// <param name="request">To be mapped.</param>
        /// <param name="enableLock">Support lock or not. If not <see langword="true"/> and <paramref name="request"/> tries to set <see cref="ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType.MuteAndLock"/>, this will throw <see cref="ArgumentOutOfRangeException"/>.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Missing <paramref name="request"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">No implementation for <paramref name="request"/>.</exception>
        internal static bool? ToLockMute(this ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType request, bool enableLock = true)
        {
            switch (request)
            {
                case ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType.Mute:
                    return false;
                case ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType.MuteAndLock:
                    if (!enableLock) throw new ArgumentOutOfRangeException(nameof(request));
                    return true;
                case ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType.UnLock:
                    // UnLock maps to null (no mute), Mute maps to false (unlocked), and
                    // MuteAndLock maps to true.
                    return null;
                default:
                    throw new ArgumentOutOfRangeException(nameof(request));
            }
        }

        /// <summary>
        /// Map between lock enforcement and <see cref="ATCMeetingAudioMuteMemberState"/>.
        /// [Locked meaning is: "Muted with enforcement, means cannot join without mute"]
        /// </summary>
        /// <param name="request">To be mapped.</param>
        /// <param name="enableLock">Support lock or not. If not <see langword="true"/> and <paramref name="request"/> tries to set <see cref="ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType.MuteAndLock"/>, this will throw <see cref="ArgumentOutOfRangeException"/>.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Missing <paramref name="request"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">No implementation for <paramref name="request"/>.</exception>
        internal static bool? ToLockMuteOnJoin(this ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType? request, bool enableLock = true)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            return request.Value.ToLockMuteOnJoin(enableLock);
        }

        /// <summary>
        /// Map between lock enforcement and <see cref="ATCMeetingAudioMuteMemberState"/>.
        /// [Locked meaning is: "Muted with enforcement, means cannot join without mute"]
        /// </summary>
        /// <param name="request">To be mapped.</param>
        /// <param name="enableLock">Support lock or not. If not <see langword="true"/> and <paramref name="request"/> tries to set <see cref="ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType.MuteAndLock"/>, this will throw <see cref="ArgumentOutOfRangeException"/>.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Missing <paramref name="request"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">No implementation for <paramref name="request"/>.</exception>
        internal static bool? ToLockMuteOnJoin(this ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType request, bool enableLock = true)
        {
            switch (request)
            {
                case ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType.Mute:
                    return false;
                case ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType.MuteAndLock:
                    if (!enableLock) throw new ArgumentOutOfRangeException(nameof(request));
                    return true;
                // The join variant uses Off instead of UnLock, so UnLock here falls to the default
                // and throws.
                case ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType.Off:
                    return null;
                default:
                    throw new ArgumentOutOfRangeException(nameof(request));
            }
        }

        /// <summary>
        /// Checks for any type mapped.
        /// </summary>
        /// <param name="type">Probably included in <paramref name="types"/>.</param>
        /// <param name="types">Probably including <paramref name="type"/>.</param>
        /// <returns><see langword="true"/> if <paramref name="types"/> includes <paramref name="type"/>, <see langword="false"/> otherwise.</returns>
        internal static bool AnyEquals(this ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType type, IEnumerable<ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType> types)
        {
            return types?.Any(x => x == type) == true;
        }

        /// <summary>
        /// Checks for any type mapped.
        /// </summary>
        /// <param name="type">Probably included in <paramref name="types"/>.</param>
        /// <param name="types">Probably including <paramref name="type"/>.</param>
        /// <returns><see langword="true"/> if <paramref name="types"/> includes <paramref name="type"/>, <see langword="false"/> otherwise.</returns>
        internal static bool AnyEquals(this ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType type, params ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType?[] types)
        {
            return types?.Any(x => x == type) == true;
        }

        #endregion

        #region ATCMeetingSettings

        private const ATCMeetingSettingsProperty AllSettingsProperties =
            ATCMeetingSettingsProperty.EnterWaitingArea |
            ATCMeetingSettingsProperty.ReleaseWaitingAreaOnJoin |
            ATCMeetingSettingsProperty.DisableScreenSharingPresenter |
            ATCMeetingSettingsProperty.AudioMuteOnJoin |
            ATCMeetingSettingsProperty.AudioMuteAndLockOnJoin |
            ATCMeetingSettingsProperty.DisableAddMember |
            ATCMeetingSettingsProperty.DisableChatSend |
            ATCMeetingSettingsProperty.DisableSetModeratorAudioMute |
            ATCMeetingSettingsProperty.EnableSetModeratorAudioMuteAndLock;

        /// <summary>
        /// Trace <see cref="ATCMeetingSettings"/>.
        /// </summary>
        /// <param name="property">Property to trace.</param>
        /// <returns></returns>
        [ExcludeFromCodeCoverage]
        public static string Trace(this (ATCMeetingMemberRole Role, ATCMeetingSettingsProperty Properties, ATCMeetingSettingsProperty? MaxProperties) property)
        {
            // The mask is printed as a binary string; each 0 in the mask becomes 'X' (not
            // controlled), each 1 stays '1' and is turned to '0' below when Properties lacks that
            // bit. Example: mask 0b1011 and properties 0b0001 give "10X1" before the loop, then
            // "00X1".
            var value = System.Convert.ToString((int)(property.MaxProperties ?? AllSettingsProperties), 2).Replace("0", "X").ToCharArray();

            for (var i = 0; i < value.Length; i++)
            {
                if (value[i] != 'X')
                {
                    // Character i counts from the most significant end, so its bit value is
                    // 2^(Length - i - 1); for a four-character string, index 0 is bit 8 and index
                    // 3 is bit 1.
                    var bit = 1 << value.Length - i - 1;

                    if ((property.Properties & (ATCMeetingSettingsProperty)bit) == 0)
                    {
                        value[i] = '0';
                    }
                }
            }

            return $"Property({property.Role}, B{new string(value)})";
        }

        /// <summary>
        /// Combining more than one <see cref="ATCMeetingSettingsProperty"/> arrays.
        /// </summary>
        /// <param name="array1">Can be <see langword="null"/>.</param>
        /// <param name="array2">Can be <see langword="null"/>.</param>
        /// <param name="returnNoNullReference">Return an empty array in case of no reference of missing array-arguments.</param>
        /// <returns>New <see cref="ATCMeetingSettingsProperty"/> or, maybe <see langword="null"/> in case of <paramref name="array1"/> and <paramref name="array2"/> missing.</returns>
        internal static (ATCMeetingMemberRole Role, ATCMeetingSettingsProperty DefaultProperty, ATCMeetingSettingsProperty? Properties)[] Merge(this (ATCMeetingMemberRole Role, ATCMeetingSettingsProperty DefaultProperty, ATCMeetingSettingsProperty? Properties)[] array1, (ATCMeetingMemberRole Role, ATCMeetingSettingsProperty DefaultProperty, ATCMeetingSettingsProperty? Properties)[] array2, bool returnNoNullReference = false)
        {
            // Empty and null inputs return one of the given arrays itself, not a copy, so callers
            // must not modify the result when they still hold the inputs.
            if (array1 == null)
            {
                return array2 == null && returnNoNullReference ? EmptyPropertiesArray : array2;
            }

            if (array2 == null)
            {
                return array1;
            }

            if (array1.Length == 0)
            {
                return array2;
            }

            if (array2.Length == 0)
            {
                return array1;
            }

            var properties = new List<(ATCMeetingMemberRole Role, ATCMeetingSettingsProperty DefaultProperty, ATCMeetingSettingsProperty? Properties)>();
            var lookup = array1.ToLookup(x => x.Role);
            var lookup2 = array2.Cast<(ATCMeetingMemberRole Role, ATCMeetingSettingsProperty DefaultProperty, ATCMeetingSettingsProperty? Properties)?>().ToLookup(x => x?.Role);

            foreach (var property in array1)
            {
                // A null mask counts as all properties, so an entry that already controls every
                // property takes nothing from the second array.
                if ((property.Properties ?? AllSettingsProperties) == AllSettingsProperties)
                {
                    properties.Add(property);
                }
                else
                {
                    // Only the first entry per role in the second array is considered; later
                    // duplicates for the same role are ignored.
                    var maybe = lookup2[property.Role].FirstOrDefault();

                    if (maybe == null)
                    {
                        properties.Add(property);
                    }
                    else
                    {
                        // Max holds the properties the second entry controls that the first does
                        // not. Example: first mask 0b0011, second mask 0b0110 gives 0b0100.
                        var max = (ATCMeetingSettingsProperty?)((int)(maybe.Value.Properties ?? AllSettingsProperties) & ~(int)(property.Properties ?? AllSettingsProperties));

                        if (max == ATCMeetingSettingsProperty.Empty)
                        {
                            properties.Add(property);
                        }
                        else
                        {
                            // Defaults from the first entry win for the bits it controls, and the
                            // second entry supplies defaults only for the extra bits in max; the
                            // resulting mask is the union of both masks.
                            properties.Add((property.Role, property.DefaultProperty & property.Properties.GetValueOrDefault() | maybe.Value.DefaultProperty & max.GetValueOrDefault(), property.Properties | (maybe.Value.Properties ?? AllSettingsProperties)));
                        }
                    }
                }
            }

            // Roles that exist only in the second array are appended after the first array's
            // entries, again taking just the first entry of each role.
            foreach (var grouping in lookup2)
            {
                if (grouping.Key != null && !lookup.Contains(grouping.Key.Value))
                {
                    properties.Add(grouping.First().Value);
                }
            }

            return properties.ToArray();
        }

        /// <summary>
        /// Checks if only one bit is set.
        /// </summary>
        /// <param name="property">Probably only one bit set.</param>
        /// <returns><see langword="true"/>, if only one bit is set, <see langword="false"/> otherwise.</returns>
        internal static bool IsOnlyOneBitSet(this ATCMeetingSettingsProperty property)
        {
            return property != ATCMeetingSettingsProperty.Empty && (property & (property - 1)) == 0;
        }

        /// <summary>
        /// Retrieve valid <see cref="ATCMeetingSettings"/> from <see cref="ATCMeetingContainer"/>.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="appointment">Optionally an <see cref="ATCMeetingAppointment"/> to check for specific appointment-only settings.</param>
        /// <returns>The valid settings (never <see langword="null"/>).</returns>
        public static ATCMeetingSettings FindSettings(this ATCMeetingContainer container, ATCMeetingAppointment appointment = null)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            // Appointment settings apply only if that appointment belongs to the container;
            // otherwise the container settings win, then the defaults.
            if (appointment?.Settings != null && container.Appointments.Contains(appointment))
            {
                return appointment.Settings;
            }
            else if (container.Settings != null)
            {
                return container.Settings;
            }

            return container.DefaultSettings ?? ATCMeetingSettings.Empty;
        }

        /// <summary>
        /// Retrieve valid <see cref="ATCMeetingSettings.MediaAvailabilityBefore"/> from <see cref="ATCMeetingContainer"/>.
        /// </summary>
        /// <param name="container"></param>
        /// <returns>The valid timespan or <see langword="null"/>.</returns>
        public static TimeSpan? FindMediaAvailabilityBefore(this ATCMeetingContainer container)
        {
            // Container settings take precedence over default settings per value, so a null value
            // in container settings falls through to the defaults.
            return container.Settings?.MediaAvailabilityBefore ?? container.DefaultSettings?.MediaAvailabilityBefore;
        }

        /// <summary>
        /// Retrieve valid <see cref="ATCMeetingSettings.MediaAvailabilityBefore"/> from <see cref="ATCMeetingAppointment"/> or <see cref="ATCMeetingContainer"/>.
        /// </summary>
        /// <param name="appointment"></param>
        /// <param name="container"></param>
        /// <returns>The valid timespan or <see langword="null"/>.</returns>
        public static TimeSpan? FindMediaAvailabilityBefore(this ATCMeetingAppointment appointment, ATCMeetingContainer container)
        {
            return appointment.Settings?.MediaAvailabilityBefore ?? container.FindMediaAvailabilityBefore();
        }

        /// <summary>
        /// Retrieve valid <see cref="ATCMeetingSettings.MediaAvailabilityBeforeEnd"/> from <see cref="ATCMeetingContainer"/>.
        /// </summary>
        /// <param name="container"></param>
        /// <returns>The valid timespan or <see langword="null"/>.</returns>
        public static TimeSpan? FindMediaAvailabilityBeforeEnd(this ATCMeetingContainer container)
        {
            return container.Settings?.MediaAvailabilityBeforeEnd ?? container.DefaultSettings?.MediaAvailabilityBeforeEnd;
        }

        /// <summary>
        /// Retrieve valid <see cref="ATCMeetingSettings.MediaAvailabilityBeforeEnd"/> from <see cref="ATCMeetingAppointment"/> or <see cref="ATCMeetingContainer"/>.
        /// </summary>
        /// <param name="appointment"></param>
        /// <param name="container"></param>
        /// <returns>The valid timespan or <see langword="null"/>.</returns>
        public static TimeSpan? FindMediaAvailabilityBeforeEnd(this ATCMeetingAppointment appointment, ATCMeetingContainer container)
        {
            return appointment.Settings?.MediaAvailabilityBeforeEnd ?? container.FindMediaAvailabilityBeforeEnd();
        }

        #endregion

        #region Screen Sharing

        internal static string[] EmptyOrDefaultToNull(this string[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }

            return data;
        }

        /// <summary>
        /// Format a valid target string for <see cref="ATTSession"/> to a
        /// <see cref="ATCMeetingRoomMember"/>. Depending on <paramref name="media"/>
        /// target media streams requests <see cref="ATCMeetingRoomMember.Room"/> <see cref="ATCMeetingRoom.MediaIdAudioVideo"/> or
        /// <see cref="ATCMeetingRoomMember.MediaIdScreenSharing"/>.
        /// </summary>
        /// <param name="member">The member to get target string for.</param>
        /// <param name="media">The media requested.</param>
        /// <param name="screenSharingConnectionKey">[OPTIONAL] In case media is <see cref="ATCMeetingMediaType.ScreenSharing"/> pass connection key to explicit request this screen sharing connection.</param>
        /// <returns>``null`` if <paramref name="media"/> cannot be requested.</returns>
        [ExcludeFromCodeCoverage]
        public static string FormatWebRTCSessionTarget(this ATCMeetingRoomMember member, ATCMeetingMediaType media, string screenSharingConnectionKey = null)
        {
            if (member == null)
            {
                return null;
            }

            if (media == ATCMeetingMediaType.Audio || media == ATCMeetingMediaType.Video)
            {
                var mediaId = member.Room.MediaIdAudioVideo;

                if (mediaId == null)
                {
                    return null;
                }

                // Audio and video share one target built from the room's media id.
                return $"room:{mediaId}";
            }
            else if (media == ATCMeetingMediaType.ScreenSharing)
            {
                var mediaIdScreenSharing = member.MediaIdScreenSharing;
                var mediaIdScreenSharingCommon = member.Room.MediaIdScreenSharing;

                if (mediaIdScreenSharing == null || mediaIdScreenSharingCommon == null)
                {
                    return null;
                }

                if (!string.IsNullOrEmpty(screenSharingConnectionKey))
                {
                    // The member's own connection keys decide which keys are valid, while the
                    // address uses the room-wide screen-sharing id.
                    if (!mediaIdScreenSharing.Value.ConnectionKeys.Contains(screenSharingConnectionKey))
                    {
                        return null; // this connection key is not supported by the dedicated member
                    }
                }
                else screenSharingConnectionKey = mediaIdScreenSharing.Value.ConnectionKeys.FirstOrDefault(); // default to first connection key available

                if (string.IsNullOrEmpty(screenSharingConnectionKey)) // exceptional case - no connection key at all or no connection key with match to "preferred key" submitted
                {
                    return null;
                }

                return $"screen:key:{screenSharingConnectionKey}@{mediaIdScreenSharingCommon}";
            }

            return null;
        }

        #endregion

        #region Guid

        /// <summary>
        /// Combining more than one <see cref="ATGuid"/> arrays.
        /// </summary>
        /// <param name="array1">Can be <see langword="null"/>.</param>
        /// <param name="array2">Can be <see langword="null"/>.</param>
        /// <param name="returnNoNullReference">Return an empty array in case of no reference of missing array-arguments.</param>
        /// <returns>New <see cref="ATGuid"/> or, maybe <see langword="null"/> in case of <paramref name="array1"/> and <paramref name="array2"/> missing.</returns>
        internal static ATGuid[] Merge(this ATGuid[] array1, ATGuid[] array2, bool returnNoNullReference = false)
        {
            if (array1 == null)
            {
                return array2 == null && returnNoNullReference ? EmptyGuidArray : array2;
            }

            if (array2 == null)
            {
                return array1;
            }

            if (array1.Length == 0)
            {
                return array2;
            }

            if (array2.Length == 0)
            {
                return array1;
            }

            // Union drops duplicates and keeps the first-seen order, array1 before array2.
            return array1.Union(array2).ToArray();
        }

        #endregion

        #region Lazy

        /// <summary>
        /// Access lazy value if already constructed, otherwise <see langword="null"/>.
        /// </summary>
        internal static T TryGetLazy<T>(this Lazy<T> lazy) where T : class
        {
            return lazy.IsValueCreated ? lazy.Value : null;
        }

        /// <summary>
        /// Access lazy value if already constructed, otherwise <see langword="null"/>.
        /// </summary>
        internal static T? TryGetLazy<T>(this Lazy<T?> lazy) where T : struct
        {
            return lazy.IsValueCreated ? lazy.Value : null;
        }

        #endregion

        #region Tracing

        /// <summary>
        /// Join a list of objects.
        /// </summary>
        internal static string TraceList<T>(this IEnumerable<T> list, string seperator = "|")
        {
            if (list == null)
            {
                return null;
            }

            return string.Join(seperator, list);
        }

        #endregion

        #region ATCMeetingClientSortType

        /// <summary>
        /// Check if a sort type compare is included (can sort).
        /// </summary>
        /// <param name="sortType"></param>
        /// <param name="compare"></param>
        /// <returns>Is sortable.</returns>
        public static bool Sorts(this ATCMeetingClientSortType sortType, ATCMeetingClientSortType compare)
        {
            // Every bit of compare must be present in sortType; an Empty compare always returns
            // true.
            return (sortType & compare) == compare;
        }

        #endregion

        #region ATTConferenceSetup

        /// <summary>
        /// Add /or remove <see cref="ATCMeetingAppointment"/> extension.
        /// </summary>
        /// <param name="conference">The conference setup model.</param>
        /// <param name="appointment">The meeting appointment to add (can be <see langword="null"/> to remove).</param>
        public static void AddOrUpdateAppointment(this ATTSetupConference conference, ATCMeetingAppointment appointment = null)
        {
            // With a null appointment the extension is removed first. This happens before the null
            // check on conference, so a null conference still throws below.
            if (appointment == null && conference?.Extensions.Count > 0)
            {
                conference.Extensions.TryRemoveExtension(typeof(ATCMeetingAppointment));
            }

            if (conference == null)
            {
                throw new ArgumentNullException(nameof(conference));
            }

            conference.Extensions.ReplaceExtensionByType(appointment);
        }

        /// <summary>
        /// Try get extension.
        /// </summary>
        /// <param name="conference">The conference setup model.</param>
        public static ATCMeetingAppointment TryGetAppointment(this ATTSetupConference conference)
        {
            return conference?.Extensions.Count > 0 ? conference.Extensions.OfType<ATCMeetingAppointment>().FirstOrDefault() : null;
        }

        #endregion
    }
}
