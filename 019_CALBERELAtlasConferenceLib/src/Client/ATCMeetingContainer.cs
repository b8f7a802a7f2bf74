/*
 * Keeps the client-side state of one meeting and grants or refuses requests made through it.
 * ATCMeetingClient creates one per meeting and, from its event queue, feeds it server results
 * through UpdateData and delete-only notices through ApplyDeletions. These update the meeting's
 * own fields and keep each member and room list in step with its lookup by id. UpdateSelf picks
 * the member of the connected user, and that member's caps back AccessCheck and
 * AccessCheckModerator. Requests such as AddMemberAsync run these checks before calling the
 * service. SetRemoved marks the meeting gone once the client has dropped it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.ConferenceLib.Client
{
    /// <summary>
    /// Client-side view of one meeting: its data, members, rooms and appointments as the server
    /// reports them. Self is the member of the connected user; its caps decide what the client may
    /// do in the meeting.
    /// </summary>
    public sealed class ATCMeetingContainer : ATPropertyChangedBase
    {
        /// <summary>
        /// What a new meeting is created with.
        /// </summary>
        public class CreateRequest
        {
            public ATGuid? MeetingId;
            public string Subject;
            public ATCMeetingAppointment NextAppointment;
            public ATCMeetingOrigin? Origin;
            public ATCMeetingSettings Settings;
            public ATCMeetingMember.AddRequest[] Members;
        }

        public static readonly ATPropertyInfo SubjectProperty = ATPropertyInfo.Create<ATCMeetingContainer>(c => c.Subject, true);
        public static readonly ATPropertyInfo CanSetSubjectProperty = ATPropertyInfo.Create<ATCMeetingContainer>(c => c.CanSetSubject, true);
        public static readonly ATPropertyInfo CanAddMemberProperty = ATPropertyInfo.Create<ATCMeetingContainer>(c => c.CanAddMember, true);
        public static readonly ATPropertyInfo SettingsProperty = ATPropertyInfo.Create<ATCMeetingContainer>(c => c.Settings, true);
        public static readonly ATPropertyInfo DefaultSettingsProperty = ATPropertyInfo.Create<ATCMeetingContainer>(c => c.DefaultSettings, true);
        public static readonly ATPropertyInfo AccessProperty = ATPropertyInfo.Create<ATCMeetingContainer>(c => c.Access, true);
        public static readonly ATPropertyInfo AudioAccessProperty = ATPropertyInfo.Create<ATCMeetingContainer>(c => c.AudioAccess, true);
        public static readonly ATPropertyInfo MembersProperty = ATPropertyInfo.Create<ATCMeetingContainer>(c => c.Members);
        public static readonly ATPropertyInfo RoomsProperty = ATPropertyInfo.Create<ATCMeetingContainer>(c => c.Rooms);
        public static readonly ATPropertyInfo AppointmentsProperty = ATPropertyInfo.Create<ATCMeetingContainer>(c => c.Appointments);

        /// <summary>
        /// Members are held twice: in this list, kept in CompareDefault order, and in the map below
        /// for lookup by id. Every add and remove in this class updates both.
        /// </summary>
        private readonly ATObservableCollection<ATCMeetingMember> _members = new ATObservableCollection<ATCMeetingMember>(true);
        private readonly ConcurrentDictionary<ATGuid, ATCMeetingMember> _membersById = new ConcurrentDictionary<ATGuid, ATCMeetingMember>();
        /// <summary>
        /// Rooms follow the same list-plus-map rule as members, but new rooms are appended
        /// unsorted.
        /// </summary>
        private readonly ATObservableCollection<ATCMeetingRoom> _rooms = new ATObservableCollection<ATCMeetingRoom>(true);
        private readonly ConcurrentDictionary<ATGuid, ATCMeetingRoom> _roomsById = new ConcurrentDictionary<ATGuid, ATCMeetingRoom>();
        /// <summary>
        /// Appointments have no map; UpdateData replaces the whole list at once.
        /// </summary>
        private readonly ATObservableCollection<ATCMeetingAppointment> _appointments = new ATObservableCollection<ATCMeetingAppointment>(true);
        private readonly IATLog Log;
        /// <summary>
        /// Built once from MeetingId, since the id never changes. It serves as the log source and
        /// as the result of ToString(false).
        /// </summary>
        private readonly string _logSource;

        internal ATCMeetingContainer(ATCMeetingClient client, ATGuid meetingId, IATLog log = null)
        {
            Client = client ?? throw new ArgumentNullException(nameof(client));
            // The id is the key under which the client stores this meeting, so an empty one is
            // refused.
            if (meetingId.IsEmptyGuid)
            {
                throw new ArgumentOutOfRangeException(nameof(meetingId), "MeetingId is empty.");
            }

            MeetingId = meetingId;
            _logSource = $"{GetType().Name}({MeetingId})";
            Log = new ATLogSourceHelper(log, () => _logSource);
            Members = new ATReadOnlyObservableCollection<ATCMeetingMember>(_members, true, null, this);
            Rooms = new ATReadOnlyObservableCollection<ATCMeetingRoom>(_rooms, true, null, this);
            Appointments = new ATReadOnlyObservableCollection<ATCMeetingAppointment>(_appointments, true, null, this);
        }

        public ATCMeetingClient Client { get; }

        public ATGuid MeetingId { get; }

        [ATSupportPropertyChanged(true)]
        public string Subject => AutoGet(string.Empty);

        [ATSupportPropertyChanged(true)]
        public bool CanSetSubject => AutoGet(false);

        [ATSupportPropertyChanged(true)]
        public bool CanAddMember => AutoGet(false);

        [ATSupportPropertyChanged(true)]
        public ATCMeetingOrigin? Origin => AutoGet<ATCMeetingOrigin?>();

        [ATSupportPropertyChanged(true)]
        public ATCMeetingSettings Settings => AutoGet<ATCMeetingSettings>();

        [ATSupportPropertyChanged(true)]
        public ATCMeetingSettings DefaultSettings => AutoGet<ATCMeetingSettings>();

        [ATSupportPropertyChanged(true)]
        public ATCMeetingAccess Access => AutoGet<ATCMeetingAccess>();

        [ATSupportPropertyChanged(true)]
        public ATCMeetingAudioAccess AudioAccess => AutoGet<ATCMeetingAudioAccess>();

        public ATReadOnlyObservableCollection<ATCMeetingMember> Members { get; }

        public ATReadOnlyObservableCollection<ATCMeetingRoom> Rooms { get; }

        public ATReadOnlyObservableCollection<ATCMeetingAppointment> Appointments { get; }

        /// <summary>
        /// The member of the connected user, if any.
        /// </summary>
        public ATCMeetingMember Self { get; private set; }

        public bool IsRemoved { get; private set; }

        public bool TryGetMember(ATGuid memberId, out ATCMeetingMember member) => _membersById.TryGetValue(memberId, out member);

        public bool TryGetRoom(ATGuid roomId, out ATCMeetingRoom room) => _roomsById.TryGetValue(roomId, out room);

        public async Task<ATCMeetingMember> AddMemberAsync(ATCMeetingMember.AddRequest request, ATCMeetingMember calledFromMember = null)
        {
            try
            {
                // A caller member must be the instance this meeting holds under its id. Otherwise
                // an InvalidOperationException is thrown before any access check.
                ThrowValid(calledFromMember);
                // The fallback ignores the caps handed to it and returns CanAddMember, which
                // UpdateSelf derived from Self's caps.
                AccessCheck(calledFromMember, ATCMeetingCaps.CanAddMember, c => CanAddMember);

                var requests = new[] { request };
                var result = await Client.Service.AddMembersAsync(MeetingId, requests.Convert(out var options), requests.ConvertRooms(),
                    calledFromMember?.MemberId, options).ContinueWithThreadPool();
                result.ValidateMember0();
                // UpdateDataAsync queues the result on the client's event queue. Awaiting it means
                // the new member is already in _membersById when the lookup below runs.
                await Client.UpdateDataAsync(result).ContinueWithThreadPool();

                // If the applied result left no member under that id, TryGetMember sets member to
                // null and null is returned.
                TryGetMember(result.Items[0].Members[0].Member.Id, out var member);
                return member;
            }
            catch (Exception exc)
            {
                // Every failure, including access denied and an invalid caller, is logged here and
                // then passed on to the caller.
                Log.ERROR(exc);
                throw;
            }
        }

        #region Access

        /// <summary>
        /// Grants the system client, the user <paramref name="allowUser"/> itself, or a caller
        /// (default: Self) that holds one of <paramref name="caps"/> or passes
        /// <paramref name="fallback"/>; otherwise throws ATCMeetingAccessDeniedException or
        /// returns false.
        /// </summary>
        internal bool AccessCheck(ATCMeetingMember calledFromMember = null, ATCMeetingCaps? caps = null, Func<ATCMeetingCaps, bool> fallback = null, ATUri allowUser = null,
            bool throws = true, bool enableSystemAccess = true, [CallerMemberName] string callerMemberName = "")
        {
            // Without an explicit caller the check runs for Self, which is null when the connected
            // user has no member here.
            var member = calledFromMember ?? Self;
            // Any one of four terms grants access. An in-process server client with no caller
            // passes the first term whatever the caps; enableSystemAccess false makes even that
            // client go through the later terms. The last term grants everyone when neither caps
            // nor allowUser restricts the call.
            var allowed = (enableSystemAccess && calledFromMember == null && Client.IsSystemAuthentication())
                          || (allowUser != null && member != null && member.UserId == allowUser)
                          || (caps != null && member.HasAnyCaps(caps.Value, fallback))
                          || (caps == null && allowUser == null);
            return Granted(allowed, throws, callerMemberName);
        }

        /// <summary>
        /// Grants the system client, a caller enabled by <paramref name="userEnabled"/> (the member
        /// acting on itself), or a caller that may mute others as moderator, in the meeting or
        /// through its room member <paramref name="roomMember"/>.
        /// </summary>
        internal bool AccessCheckModerator(ATCMeetingMember calledFromMember = null, Func<bool?> userEnabled = null, Func<ATCMeetingRoomMember> roomMember = null,
            bool throws = true, bool enableSystemAccess = true, [CallerMemberName] string callerMemberName = "")
        {
            var member = calledFromMember ?? Self;
            // userEnabled returning true lets a member act on itself. The fallback takes the room
            // member from roomMember and passes when its Caps share any bit with the caps handed
            // to the fallback.
            var allowed = (enableSystemAccess && calledFromMember == null && Client.IsSystemAuthentication())
                          || userEnabled?.Invoke() == true
                          || member.HasAnyCaps(ATCMeetingCaps.CanSetModeratorAudioMute, c => roomMember?.Invoke() is { } m && (m.Caps & c) != 0);
            return Granted(allowed, throws, callerMemberName);
        }

        private bool Granted(bool allowed, bool throws, string callerMemberName)
        {
            // A refusal is always logged. With throws false the caller gets false instead of an
            // ATCMeetingAccessDeniedException.
            if (!allowed)
            {
                Log.WARNING(() => $"Access denied: {callerMemberName}");
                if (throws)
                {
                    throw new ATCMeetingAccessDeniedException();
                }
            }

            return allowed;
        }

        internal void ThrowValid(ATCMeetingMember member)
        {
            // A null member passes. A non-null one passes only if it is the very instance held
            // under its id, so an instance kept after its removal is refused.
            if (member != null && (!TryGetMember(member.MemberId, out var m) || m != member))
            {
                throw new InvalidOperationException($"Member {member.MemberId} is not valid.");
            }
        }

        /// <summary>
        /// A null sequence checks nothing; each member goes through the single-member rule above.
        /// </summary>
        internal void ThrowValid(IEnumerable<ATCMeetingMember> members) => members?.ForEach(ThrowValid);

        internal void ThrowValid(IEnumerable<ATCMeetingRoom> rooms)
        {
            foreach (var room in rooms ?? Enumerable.Empty<ATCMeetingRoom>())
            {
                // Rooms follow the same identity rule as members; a null sequence is treated as
                // empty.
                if (!TryGetRoom(room.RoomId, out var r) || r != room)
                {
                    throw new InvalidOperationException($"Room {room.RoomId} is not valid.");
                }
            }
        }

        /// <summary>
        /// Returns true when <paramref name="member"/> is the member of the connected user and
        /// then recomputes what self may do in the meeting, its members and rooms.
        /// </summary>
        internal bool UpdateSelf(ATCMeetingMember member)
        {
            if (member == null)
            {
                return false;
            }

            // When member already is Self, the user check is skipped and only the derived flags
            // are recomputed, so new caps of Self take effect.
            if (!ReferenceEquals(member, Self))
            {
                // The in-process server client has no UserId, so it never gets a Self.
                if (Client.UserId == null || member.UserId != Client.UserId)
                {
                    return false;
                }

                Self = member;
            }

            // Both caps flags are set inside one SuspendPropertyChanged block.
            using (SuspendPropertyChanged())
            {
                AutoSet(member.HasAnyCaps(ATCMeetingCaps.CanSetSubject), CanSetSubjectProperty);
                AutoSet(member.HasAnyCaps(ATCMeetingCaps.CanAddMember), CanAddMemberProperty);
            }

            // Every member and room recomputes its own state against the new self.
            _members.ForEach(m => m.UpdateSelf(member));
            _rooms.ForEach(r => r.UpdateSelf(member));
            return true;
        }

        #endregion

        #region Update

        /// <summary>
        /// Applies one meeting of a server result. <paramref name="requested"/> tells whether all
        /// members or all rooms were read, so that those not listed are gone.
        /// </summary>
        internal void UpdateData(ATCMeetingDataResultItemDto item, ATCMeetingDataChange requested)
        {
            Log.TRACE(() => "Updating meeting...");
            var data = item.Container;
            using (SuspendPropertyChanged())
            {
                // A null field in the result means "unchanged"; only values that are present
                // overwrite. Subject appears in ToString(true), so when AutoSet reports a real
                // change, ToString is raised as changed too.
                if (data.Subject != null && AutoSet(data.Subject, SubjectProperty))
                {
                    RaiseToStringChanged();
                }

                if (data.Origin != null)
                {
                    // Origin has no ATPropertyInfo field, so it is set by its name.
                    AutoSet(data.Origin, nameof(Origin));
                }

                if (data.Access != null)
                {
                    AutoSet(data.Access, AccessProperty);
                }

                if (data.AudioAccess != null)
                {
                    AutoSet(data.AudioAccess, AudioAccessProperty);
                }

                if (data.DefaultSettings != null)
                {
                    AutoSet(data.DefaultSettings, DefaultSettingsProperty);
                }

                if (data.Settings != null)
                {
                    AutoSet(data.Settings, SettingsProperty);
                }
            }

            // The list is swapped only when its contents differ, so an unchanged appointment list
            // raises no collection change.
            if (data.Appointments != null && !_appointments.SequenceEqual(data.Appointments))
            {
                _appointments.Swap(data.Appointments);
            }

            // The flags from the request say whether the result lists every member and room, which
            // allows the unlisted ones to be removed.
            UpdateMembers(item.Members, requested.AllMembersChanged());
            UpdateRooms(item, requested.AllRoomsChanged());
            Log.TRACE(() => "Updating meeting finished");
        }

        private void UpdateMembers(List<(ATCMeetingMemberDto Member, ATCMeetingDataResult Result)> members, bool allMembers)
        {
            // Ids of deleted and failed entries are recorded too. A member whose update failed is
            // therefore kept, not removed, when the full list is applied.
            var listed = new HashSet<ATGuid>();
            var sort = false;
            foreach (var (dto, result) in members ?? Enumerable.Empty<(ATCMeetingMemberDto, ATCMeetingDataResult)>())
            {
                listed.Add(dto.Id);
                if (result == ATCMeetingDataResult.Deleted)
                {
                    RemoveMember(dto.Id);
                }
                else if (result != ATCMeetingDataResult.Success)
                {
                    Log.WARNING(() => $"Update for member {dto.Id} failed: {result}");
                }
                else if (_membersById.TryGetValue(dto.Id, out var member))
                {
                    // Existing members are updated in place. One changed sort key is enough to
                    // trigger the single re-sort at the end.
                    member.UpdateData(dto, out var sortKeysChanged);
                    sort |= sortKeysChanged;
                }
                else
                {
                    member = new ATCMeetingMember(this, dto, Log);
                    // A new member gets its state for the current self before it becomes visible
                    // in the list.
                    member.UpdateSelf(Self);
                    _membersById[member.MemberId] = member;
                    _members.TryAddSorted(member, ATCMeetingMember.CompareDefault);
                }
            }

            if (allMembers)
            {
                // A snapshot is taken because RemoveMember changes _members. Example: the list
                // holds A, B and C, the full result lists A and C, so B is removed.
                _members.ToList().Where(m => !listed.Contains(m.MemberId)).ForEach(m => RemoveMember(m.MemberId));
            }

            if (sort)
            {
                // One full sort after all updates replaces moving each changed member separately.
                _members.Sort(ATCMeetingMember.CompareDefault);
            }
        }

        private void UpdateRooms(ATCMeetingDataResultItemDto item, bool allRooms)
        {
            var listed = new HashSet<ATGuid>();
            foreach (var roomItem in item.Rooms ?? Enumerable.Empty<ATCMeetingDataResultRoomItemDto>())
            {
                var roomId = roomItem.Room.Id;
                listed.Add(roomId);
                if (roomItem.Result == ATCMeetingDataResult.Deleted)
                {
                    RemoveRoom(roomId);
                    continue;
                }

                if (roomItem.Result != ATCMeetingDataResult.Success)
                {
                    Log.WARNING(() => $"Update for room {roomId} failed: {roomItem.Result}");
                    continue;
                }

                if (_roomsById.TryGetValue(roomId, out var room))
                {
                    // The meeting's change counter goes along with every room update and every new
                    // room.
                    room.UpdateData(roomItem.Room, item.ChangeCounter);
                }
                else
                {
                    room = new ATCMeetingRoom(this, roomItem.Room, item.ChangeCounter, Log, Client.SortType);
                    _roomsById[roomId] = room;
                    _rooms.TryAdd(room);
                }

                // Each room that updated successfully, new or old, gets its listed members (with
                // no removal set) and then its self state refreshed.
                room.UpdateMembers(roomItem.Members, null, false, item.ChangeCounter);
                room.UpdateSelf(Self);
            }

            if (allRooms)
            {
                // Rooms missing from a full room list are removed, with the same snapshot rule as
                // members.
                _rooms.ToList().Where(r => !listed.Contains(r.RoomId)).ForEach(r => RemoveRoom(r.RoomId));
            }
        }

        /// <summary>
        /// Applies the deletions of a change notice or of a local change.
        /// </summary>
        internal void ApplyDeletions(ATCMeetingDataChangeItemDto change, long? changeCounter)
        {
            // Nothing is read from the server here. Only members, rooms and room members are
            // removed, and changeCounter is used only for the room member updates.
            if (change.Change.AllMembersDeleted())
            {
                _members.ToList().ForEach(m => RemoveMember(m.MemberId));
            }

            change.Members?.Where(m => m.Change.MemberDeleted()).ForEach(m => RemoveMember(m.MemberId));

            if (change.Change.AllRoomsDeleted())
            {
                _rooms.ToList().ForEach(r => RemoveRoom(r.RoomId));
            }

            // Rooms this meeting does not hold are skipped, unless the entry deletes the room,
            // which is then a no-op.
            foreach (var (roomId, roomChange, members) in change.Rooms ?? Enumerable.Empty<(ATGuid, ATCMeetingDataChange, List<(ATGuid MemberId, ATCMeetingDataChange Change)>)>())
            {
                if (roomChange.RoomDeleted())
                {
                    RemoveRoom(roomId);
                }
                else if (TryGetRoom(roomId, out var room))
                {
                    // Collects the members flagged deleted in this room's entry. If the room's
                    // whole member list is deleted, every current room member is added as well.
                    var removeMembers = new HashSet<ATGuid>(members?.Where(m => m.Change.MemberDeleted()).Select(m => m.MemberId) ?? Enumerable.Empty<ATGuid>());
                    if (roomChange.AllMembersDeleted())
                    {
                        room.Members.ToList().ForEach(m => removeMembers.Add(m.MemberId));
                    }

                    // A null member list with a removal set only removes members; nothing is added
                    // or updated.
                    room.UpdateMembers(null, removeMembers, false, changeCounter);
                }
            }
        }

        private void RemoveMember(ATGuid memberId)
        {
            // Removing from the map first makes a second removal of the same id do nothing.
            if (_membersById.TryRemove(memberId, out var member))
            {
                _members.Remove(member);
                // When the member of the connected user leaves, Self is cleared. Both caps flags
                // drop to false so they no longer reflect a member that is gone.
                if (ReferenceEquals(member, Self))
                {
                    Self = null;
                    using (SuspendPropertyChanged())
                    {
                        AutoSet(false, CanSetSubjectProperty);
                        AutoSet(false, CanAddMemberProperty);
                    }
                }
            }
        }

        private void RemoveRoom(ATGuid roomId)
        {
            if (_roomsById.TryRemove(roomId, out var room))
            {
                _rooms.Remove(room);
                // A removed room is also marked removed, so holders of the instance can see it no
                // longer belongs to the meeting.
                room.SetRemoved();
            }
        }

        internal void SetRemoved()
        {
            // Rooms are removed and marked one by one from a snapshot, while members stay in the
            // list.
            IsRemoved = true;
            _rooms.ToList().ForEach(r => RemoveRoom(r.RoomId));
        }

        #endregion

        public override string ToString() => ToString(true);

        /// <summary>
        /// With state info the result is "ATCMeetingContainer(id): subject=…, members=#3,
        /// rooms=#1"; without it, only the log source.
        /// </summary>
        public string ToString(bool withStateInfo) => withStateInfo ? $"{_logSource}: subject={Subject}, members=#{_members.Count}, rooms=#{_rooms.Count}" : _logSource;
    }
}
