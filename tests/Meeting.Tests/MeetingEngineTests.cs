/*
 * Runs the meeting client against an in-process server. The Unity container maps the contract
 * wrapper to FakeMeetingEngineServer, so ATCMeetingClient.Construct builds it, and each instance
 * stores itself in the static Last for the test to reach. Start sends a change notice that makes
 * the client read the meeting. Role and mute requests arrive at SetMemberDataAsync, which updates
 * the server's dictionaries and answers with the changed members. Notices reach the observer
 * asynchronously, so the tests poll with WaitFor. The last test calls the server-side
 * MediaRoleHandler through reflection, with FakeMeetingServices counting the media changes it
 * sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Connection;
using Unity;
using Xunit;

namespace Meeting.Tests
{
    /// <summary>
    /// Plays the meeting server through the client's contract: one meeting with an organizer (the connected
    /// user), an internal and an external member in one audio room. Caps follow the meeting's settings
    /// template the way the server grants them (ATCMeetingMemberRole.DefaultCaps).
    /// </summary>
    public class FakeMeetingEngineServer : ATContractWrapper<IATCMeetingClientContract, IATCMeetingClientCallbackContract>, IATCMeetingClientContract
    {
        /// <summary>
        /// Every new instance overwrites this. The tests read it right after Construct returns, so
        /// it only names the right server if the instance was created during that call.
        /// </summary>
        public static FakeMeetingEngineServer Last;
        public readonly IATCMeetingClientCallbackContract Callback;
        /// <summary>
        /// Fresh ids for each instance; the single meeting and its single audio room use them in
        /// every result.
        /// </summary>
        public readonly ATGuid MeetingId = ATGuid.NewGuid(), RoomId = ATGuid.NewGuid();
        public readonly ATGuid Anna = ATGuid.NewGuid(), Bob = ATGuid.NewGuid(), Carl = ATGuid.NewGuid();
        // moderated meeting: internal members may not add members, nobody may mute and lock
        public readonly ATCMeetingSettings Settings = new ATCMeetingSettings(new ATCMeetingSettingsTemplate("moderated", null,
            new[] { (ATCMeetingMemberRole.Internal, ATCMeetingSettingsProperty.DisableAddMember, (ATCMeetingSettingsProperty?)null) }));
        /// <summary>
        /// Name and role per member id; SetMemberDataAsync rewrites the role and tests rewrite the
        /// name, and both show up in the next result built from this dictionary.
        /// </summary>
        public readonly Dictionary<ATGuid, (string Name, ATCMeetingMemberRole Role)> Members = new Dictionary<ATGuid, (string, ATCMeetingMemberRole)>();
        /// <summary>
        /// Per-member mute state that RoomMember reports; SetMemberDataAsync overwrites it with the
        /// state the client asks for.
        /// </summary>
        public readonly Dictionary<ATGuid, ATCMeetingAudioMuteMemberState> Mute = new Dictionary<ATGuid, ATCMeetingAudioMuteMemberState>();
        /// <summary>
        /// Attached to the room in every result, so a settings change on the room is sent back
        /// through SetAppointmentsAsync.
        /// </summary>
        public readonly ATCMeetingAppointment Appointment;
        /// <summary>
        /// Holds the last array handed to SetAppointmentsAsync; it stays null until that call.
        /// </summary>
        public ATCMeetingAppointmentDto[] AppointmentsSent;

        public FakeMeetingEngineServer(IATCMeetingClientCallbackContract a_callback)
        {
            Callback = a_callback;
            Last = this;
            Appointment = new ATCMeetingAppointment(ATGuid.NewGuid(), "Weekly", settings: Settings, state: ATCMeetingAppointmentState.Started);
            Members[Anna] = ("Anna", ATCMeetingMemberRole.Organizer);
            Members[Bob] = ("Bob", ATCMeetingMemberRole.Internal);
            Members[Carl] = ("Carl", ATCMeetingMemberRole.External);
            // Every member starts unmuted, so a later moderator mute is a visible change.
            foreach (var id in Members.Keys) Mute[id] = ATCMeetingAudioMuteMemberState.Unmuted;
        }

        public override IATCMeetingClientContract Interface => this;
        /// <summary>
        /// A new id is built on each read; the URI matches the organizer's UserId set in Member,
        /// which makes the organizer the connected user.
        /// </summary>
        public override ATClientUserInfo UserInfo => new ATClientUserInfo(ATGuid.NewGuid(), "anna", "Anna", UserLanguage, false, "xmpp:anna@example.test");
        protected override void Release() { }

        /// <summary>
        /// Caps are derived from the role through the template on each call. After a role change to
        /// Moderator, the next result carries the moderator caps, which the test checks.
        /// </summary>
        ATCMeetingMemberDto Member(ATGuid id) => new ATCMeetingMemberDto
        {
            Id = id, DisplayName = Members[id].Name, Role = Members[id].Role, Caps = Members[id].Role.DefaultCaps(Settings),
            UserId = id == Anna ? new ATUri("xmpp:anna@example.test") : new ATUri("xmpp:" + Members[id].Name.ToLower() + "@example.test"),
        };

        /// <summary>
        /// The room's view of a member: the same template caps as the meeting entry, plus the
        /// current mute state in the second slot of the tuple.
        /// </summary>
        ATCMeetingMemberDto RoomMember(ATGuid id)
        {
            var dto = ATCMeetingMemberDto.FromId(id, true);
            dto.Caps = Members[id].Role.DefaultCaps(Settings);
            dto.AudioMuteState = (false, Mute[id]);
            return dto;
        }

        /// <summary>
        /// Builds the one meeting item: the container with Settings, the given members and one
        /// audio room holding the given room members, each paired with Success.
        /// </summary>
        ATCMeetingDataResultItemDto Item(IEnumerable<ATGuid> members, IEnumerable<ATGuid> roomMembers)
        {
            var container = new ATCMeetingContainerDto { Id = MeetingId, Subject = "Weekly", Settings = Settings, DefaultSettings = Settings };
            return new ATCMeetingDataResultItemDto(container)
            {
                Members = members.Select(m => (Member(m), (ATCMeetingDataResult)ATCMeetingDataResult.Success)).ToList(),
                Rooms = new List<ATCMeetingDataResultRoomItemDto>
                {
                    new ATCMeetingDataResultRoomItemDto(new ATCMeetingRoomDto { Id = RoomId, ActiveMedia = ATCMeetingMediaType.Audio, Appointment = Appointment })
                    {
                        Members = roomMembers.Select(m => (RoomMember(m), (ATCMeetingDataResult)ATCMeetingDataResult.Success)).ToList(),
                    },
                },
            };
        }

        /// <summary>
        /// The task is already completed when returned, so the client's await continues without
        /// waiting.
        /// </summary>
        Task<ATCMeetingDataResultDto> Result(IEnumerable<ATGuid> members, IEnumerable<ATGuid> roomMembers)
        {
            var result = ATCMeetingDataResultDto.New;
            result.Items = new List<ATCMeetingDataResultItemDto> { Item(members, roomMembers) };
            return Task.FromResult(result);
        }

        /// <summary>
        /// The notice covers all meetings and this meeting; the client answers it by reading the
        /// meeting data, which fills Meetings.
        /// </summary>
        public long Start(string clientInstanceName)
        {
            Callback.OnMeetingDataChanged(ATCMeetingDataChangeDto.Empty(ATCMeetingDataChange.MeetingsAll | ATCMeetingDataChange.MeetingChanged));
            return 1;
        }

        public void Stop() { }

        /// <summary>
        /// A full read returns every member both in the meeting and in the room.
        /// </summary>
        public Task<ATCMeetingDataResultDto> GetMeetingDataAsync(ATCMeetingDataChangeDto request, ATCMeetingOptionsDto options) => Result(Members.Keys, Members.Keys);

        /// <summary>
        /// Applies only the fields the request sets. An id missing from Members makes the indexer
        /// throw KeyNotFoundException.
        /// </summary>
        public Task<ATCMeetingDataResultDto> SetMemberDataAsync(ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options = null)
        {
            foreach (var member in members)
            {
                // Keeps the stored name and replaces only the role.
                if (member.Role.HasValue) Members[member.Id] = (Members[member.Id].Name, member.Role.Value.Value);
                if (member.AudioMuteState.HasValue) Mute[member.Id] = member.AudioMuteState.Value.Item2;
            }
            var ids = members.Select(m => m.Id).ToList();
            // A role change for the internal member with rooms null returns that member alone and
            // an empty room list; with rooms given, the same ids come back as room members.
            return Result(ids, rooms == null ? new ATGuid[0] : ids);
        }

        /// <summary>
        /// Contract members the tests do not expect throw, so a client call to one of them fails
        /// the test instead of passing silently.
        /// </summary>
        public Task<ATCMeetingDataResultDto> SetMeetingDataAsync(ATCMeetingContainerDto container, ATGuid? calledFromMemberId, ATCMeetingOptionsDto options) => throw new NotSupportedException();
        public Task<ATCMeetingDataResultDto> CreateMeetingAsync(ATCMeetingContainerDto container, ATCMeetingMemberDto[] members, ATUri calledFromUserId, ATCMeetingOptionsDto[] options = null) => throw new NotSupportedException();
        public Task<ATCMeetingDataResultDto> RemoveMeetingAsync(ATGuid meetingId, ATGuid? calledFromMemberId, ATCMeetingOptionsDto options) => throw new NotSupportedException();
        public Task<ATCMeetingDataResultDto> AddMembersAsync(ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options = null) => throw new NotSupportedException();
        public Task<ATCMeetingDataResultDto> ReplaceMembersAsync(ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid[] rooms, ATGuid[] appointmentIds, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options = null) => throw new NotSupportedException();
        public Task<ATCMeetingDataResultDto> RemoveMembersAsync(ATGuid meetingId, ATGuid[] members, ATGuid[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options = null) => throw new NotSupportedException();
        public Task<ATCMeetingDataResultDto> SetAppointmentsAsync(ATGuid meetingId, ATCMeetingAppointmentDto[] appointmentsAddOrUpdate, ATGuid[] appointmentsRemove, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options = null)
        {
            // Recorded for the settings-reset assertion; the answer carries no members.
            AppointmentsSent = appointmentsAddOrUpdate;
            return Result(new ATGuid[0], new ATGuid[0]);
        }
        public Task<ATCMeetingDataResultDto> SetRoomDataAsync(ATGuid meetingId, ATCMeetingRoomDto[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options = null) => throw new NotSupportedException();
        public Task<ATCMeetingDataResultDto> SetRoomMemberDataAsync(ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options = null) => throw new NotSupportedException();
        public Task<(ATCMeetingSettingsTemplate[] Templates, bool IsHostedModeActive)> GetMeetingSettingsTemplatesAsync(ATUri calledFromUserId, ATCMeetingOptionsDto options) => throw new NotSupportedException();
        public Task<(ATUri UserId, ATCMeetingMemberDto Member)[]> ResolveMembersAsync(ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid? calledFromMemberId) => throw new NotSupportedException();
    }

    public class MeetingEngineTests
    {
        /// <summary>
        /// Polls up to 200 times at 25 ms, about five seconds, then asserts once more, so a
        /// condition that never holds fails the test instead of hanging it.
        /// </summary>
        static void WaitFor(Func<bool> a_condition)
        {
            for (var i = 0; i < 200 && !a_condition(); i++) Thread.Sleep(25);
            Assert.True(a_condition());
        }

        [Fact]
        public async Task MembersRolesRoleChangeAndMuteFollowTheTemplateAndReachTheObserver()
        {
            var unity = new UnityContainer();
            // Construct resolves the contract wrapper from this container, which makes it build a
            // FakeMeetingEngineServer.
            unity.RegisterType<ATContractWrapper<IATCMeetingClientContract, IATCMeetingClientCallbackContract>, FakeMeetingEngineServer>();
            var observer = new ATCMeetingClientObserver();
            var memberChanges = new List<(object, string)>();
            var roomMemberChanges = new List<(object, string)>();
            // Handlers can run on other threads, so both lists are filled and read under their own
            // lock.
            observer.MemberChanged += (s, e) => { lock (memberChanges) memberChanges.AddRange(e.Properties.Select(p => (s, p.PropertyName))); };
            observer.RoomMemberChanged += (s, e) => { lock (roomMemberChanges) roomMemberChanges.AddRange(e.Properties.Select(p => (s, p.PropertyName))); };
            ATCMeetingClient client = null;
            // The callback keeps the client and adds it to the observer, so its change events
            // reach the handlers above.
            ATCMeetingClient.Construct(unity, null, null, c => { client = c; observer.Add(c); });
            var server = FakeMeetingEngineServer.Last;

            // the start notice makes the client read the meeting: members with their roles, self and the room
            WaitFor(() => client.Meetings.Count == 1 && client.Meetings[0].Rooms.Count == 1 && client.Meetings[0].Rooms[0].Members.Count == 3);
            // The member ids come from the server, so the lookups below find the meeting members
            // the first read created.
            var meeting = client.Meetings[0];
            Assert.True(meeting.TryGetMember(server.Bob, out var bob));
            Assert.Equal(server.Anna, meeting.Self.MemberId);
            Assert.Equal(ATCMeetingMemberRole.Organizer, meeting.Self.Role);
            Assert.Equal(ATCMeetingMemberRole.Internal, bob.Role);
            Assert.True(bob.CanSetRole);
            // The template's DisableAddMember for the internal role removes this cap from the
            // internal member.
            Assert.False(bob.HasAnyCaps(ATCMeetingCaps.CanAddMember));

            // role change: the moderator gets the moderator caps of the template, which the internal role lacked
            await bob.SetRoleAsync(ATCMeetingMemberRole.Moderator);
            Assert.Equal(ATCMeetingMemberRole.Moderator, bob.Role);
            // These caps come from the next result, which Member builds from the new role through
            // the template.
            Assert.True(bob.HasAllCaps(ATCMeetingCaps.CanAddMember | ATCMeetingCaps.CanRemoveMember | ATCMeetingCaps.CanSetRole));
            // The change event's sender is the meeting member object itself.
            WaitFor(() => { lock (memberChanges) return memberChanges.Contains((bob, nameof(ATCMeetingMember.Role))); });

            // mute: the template allows no mute-and-lock, a plain moderator mute goes through
            var room = meeting.Rooms[0];
            Assert.True(room.TryGetMember(server.Carl, out var carl));
            var lockRequest = new ATCMeetingRoom.SetModeratorAudioMuteRequest { Members = new[] { (carl, ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType.MuteAndLock) } };
            // No method of this server throws this exception or returns a failure, so the refusal
            // does not come from a server result.
            await Assert.ThrowsAsync<ATCMeetingAccessDeniedException>(() => room.SetModeratorAudioMuteAsync(lockRequest));
            var muteRequest = new ATCMeetingRoom.SetModeratorAudioMuteRequest { Members = new[] { (carl, ATCMeetingRoom.SetModeratorAudioMuteRequest.RequestType.Mute) } };
            await room.SetModeratorAudioMuteAsync(muteRequest);
            // The mute went through SetMemberDataAsync, whose answer carries the new state back to
            // the room member.
            Assert.Equal(ATCMeetingAudioMuteMemberState.MutedByModerator, carl.AudioMuteState.state);
            WaitFor(() => { lock (roomMemberChanges) return roomMemberChanges.Contains((carl, nameof(ATCMeetingRoomMember.AudioMuteState))); });

            // a change notice of the server reaches the observer
            server.Members[server.Carl] = ("Carl C.", ATCMeetingMemberRole.External);
            server.Callback.OnMeetingDataChanged(ATCMeetingDataChangeDto.Empty(ATCMeetingDataChange.MeetingsAll | ATCMeetingDataChange.MeetingChanged));
            // The name change is reported with the meeting member as sender, not the room member.
            WaitFor(() => { lock (memberChanges) return memberChanges.Any(c => c.Item1 == carl.Member && c.Item2 == nameof(ATCMeetingMember.DisplayName)); });
            Assert.Equal("Carl C.", carl.Member.DisplayName);
        }

        [Fact]
        public async Task RoleChangeToOrganizerResortsMembersAndSettingsResetReachesTheServer()
        {
            var unity = new UnityContainer();
            unity.RegisterType<ATContractWrapper<IATCMeetingClientContract, IATCMeetingClientCallbackContract>, FakeMeetingEngineServer>();
            ATCMeetingClient client = null;
            // RoomMembers sorting makes the room member list follow the same order rules as the
            // meeting list checked below.
            ATCMeetingClient.Construct(unity, null, null, c => client = c, a_sortType: ATCMeetingClientSortType.RoomMembers);
            var server = FakeMeetingEngineServer.Last;
            WaitFor(() => client.Meetings.Count == 1 && client.Meetings[0].Rooms.Count == 1 && client.Meetings[0].Rooms[0].Members.Count == 3);
            var meeting = client.Meetings[0];
            var room = meeting.Rooms[0];
            // Before any change the order is organizer, internal member, external member.
            Assert.Equal(new[] { "Anna", "Bob", "Carl" }, meeting.Members.Select(m => m.DisplayName));

            // organizers come first: Carl made organizer moves before Bob in the meeting and the room
            Assert.True(meeting.TryGetMember(server.Carl, out var carl));
            await carl.SetRoleAsync(ATCMeetingMemberRole.Organizer);
            // The meeting list is already reordered when the await returns; the room list is
            // polled because it can update later.
            Assert.Equal(new[] { "Anna", "Carl", "Bob" }, meeting.Members.Select(m => m.DisplayName));
            WaitFor(() => room.Members.Select(m => m.DisplayName).SequenceEqual(new[] { "Anna", "Carl", "Bob" }));

            // a reset of the room's settings is sent as the reset, not as the old settings
            await room.SetSettingsAsync(ATCMeetingSettings.Reset);
            // Single requires exactly one appointment in the call; the room's appointment carries
            // the reset, not a copy of the settings it had.
            Assert.True(server.AppointmentsSent.Single().Settings.IsReset);
        }

        /// <summary>Counts the media changes the server's meeting engine asks for; nothing else is called.</summary>
        class FakeMeetingServices : IATCMeetingServices
        {
            /// <summary>
            /// Incremented on each SetMemberMediaAsync call; every other media call throws or
            /// returns a fixed value.
            /// </summary>
            public int MemberMediaSets;
            public Uri WebMeetingUrl => null;
            public event EventHandler OnWebMeetingUrlChanged { add { } remove { } }
            public ATCMeetingAccess GetAccess(ATGuid meetingId) => throw new NotSupportedException();
            public ATCMeetingMemberAccess AddMemberAccess(ATGuid meetingId) => throw new NotSupportedException();
            public void ReleaseAccess(ATGuid meetingId) { }
            public (TimeSpan, TimeSpan)? GetMediaAvailability() => null;
            public int? GetMeetingLanguage(ATUri organizerUserId, int? requestedLcid) => null;
            public Task<(object, object[])> StartRoomMediaAsync(ATGuid roomId, (ATCMeetingMediaType mediaType, object id)[] roomMediaIds, ATCMeetingMediaType media,
                ATCMeetingContainerDto container, ATUri organizerUserId, ATUri calledFromUserId, ATCMeetingMemberDto[] members, ATCMeetingRoomDto room, ATCMeetingOptionsDto option) => throw new NotSupportedException();
            public Task StopRoomMediaAsync(ATGuid roomId, (ATCMeetingMediaType mediaType, object id)[] roomMediaIds, ATCMeetingMediaType media, ATUri calledFromUserId) => throw new NotSupportedException();
            public Task SetMemberMediaAsync(ATGuid roomId, (ATCMeetingMediaType mediaType, object id)[] roomMediaIds,
                (ATCMeetingMediaType mediaType, object id, ATCMeetingMediaState state)[] memberMedia, ATCMeetingMediaSetReason reason, ATUri calledFromUserId, ATCMeetingRoomDto room = null)
            {
                MemberMediaSets++;
                return Task.CompletedTask;
            }
        }

        [Fact]
        public async Task ANonModeratorIsRefusedEveryPromotionItAsksFor()
        {
            var services = new FakeMeetingServices();
            // The type is internal, so it is looked up by name; if the name is not found, type is
            // null and the next call throws.
            var type = typeof(IATCMeetingServices).Assembly.GetType("CALBEREL.Atlas.ConferenceLib.Server.MediaRoleHandler");
            var handler = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { services, ATGuid.NewGuid(), (ATGuid?)ATGuid.NewGuid(), null, (ATGuid?)ATGuid.NewGuid(), null, null }, null);
            // Every role lookup answers Internal, so the caller never holds a moderator role.
            Func<ATGuid, bool?, ATCMeetingMemberRole?> roleOf = (id, _) => ATCMeetingMemberRole.Internal;

            // the caller is an internal member: the first and the second promotion are refused, and none is sent
            for (var i = 0; i < 2; i++)
            {
                // The result is nullable; a null result would make State null and fail the
                // assertion just as a granted request would.
                var result = (ATCMeetingDataResult?)type.GetMethod("SetMemberRoleModerator").Invoke(handler, new object[] { ATGuid.NewGuid(), (ATGuid?)ATGuid.NewGuid(), null, roleOf });
                Assert.Equal(ATCMeetingDataResultState.AccessDenied, result?.State);
            }
            // Execute runs whatever the handler queued; a count of zero shows that neither refused
            // request was sent to the services.
            await (Task)type.GetMethod("Execute").Invoke(handler, null);
            Assert.Equal(0, services.MemberMediaSets);
        }
    }
}
