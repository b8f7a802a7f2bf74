/*
 * Keeps the client-side state of one room inside a meeting: its media flags, closed and removed
 * state, capability flags, screen-sharing presenter, supported and raised-hand signals, and the
 * list of room members. The container creates it from a room DTO, and later server results come
 * back through UpdateData and UpdateMembers. Both use a per-method change counter to drop stale
 * updates and batch their property writes. The public async operations follow one order: check the
 * room is still valid, map an attached caller to its main member, check capabilities, send a
 * request through Client.Service, validate the result and pass it to Client.UpdateDataAsync rather
 * than changing local state directly. A property observer on the container and on each member's
 * meeting member queues member refreshes and re-raises settings changes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.ConferenceLib.Client {
    /// <summary>
    /// Most scalar state lives in the ATPropertyChangedBase store through AutoGet and AutoSet,
    /// keyed by the static ATPropertyInfo fields below. Instances come only from the internal
    /// constructor. Extensions are attached lazily through the extensible-object implementation
    /// near the end of the class.
    /// </summary>
    public sealed class ATCMeetingRoom : ATPropertyChangedBase, IATExtensibleObject<ATCMeetingRoom>, IExtensibleObject<ATCMeetingRoom> {
        /// <summary>
        /// Live members behind Members. When the client supports removed room members, members
        /// whose removed flag changes are moved between this list and _membersRemoved at the end of
        /// UpdateMembers.
        /// </summary>
        private readonly ATObservableCollection<ATCMeetingRoomMember> _members = new ATObservableCollection<ATCMeetingRoomMember>(true);
        private readonly ATObservableCollection<ATCMeetingRoomMember> _membersRemoved = new ATObservableCollection<ATCMeetingRoomMember>(true);
        /// <summary>
        /// Index by id. A room member is stored under its own MemberId and, when it has an attached
        /// member, also under that attached member's id, so a lookup by either id finds the same
        /// room member. Members flagged removed can stay indexed; TryGetMember decides whether to
        /// hide them.
        /// </summary>
        private readonly ConcurrentDictionary<ATGuid, ATCMeetingRoomMember> _membersById = new ConcurrentDictionary<ATGuid, ATCMeetingRoomMember>();
        /// <summary>
        /// Members whose removed flag changed, queued by AddMemberRemovedChanged and drained by
        /// swapping the list empty in the finally block of UpdateMembers.
        /// </summary>
        private readonly ATThreadSafeList<ATCMeetingRoomMember> _membersRemovedChanged = new ATThreadSafeList<ATCMeetingRoomMember>();

        /// <summary>
        /// Watches the container's Settings and the meeting member of every added room member,
        /// holding sources weakly. SetRemoved clears all of its sources.
        /// </summary>
        private readonly ATPropertyObserver _observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);
        private readonly IATLog Log;
        private readonly string _logSource;
#region ActivePresenter
        private readonly object _activePresenterLock = new object();
        /// <summary>
        /// Last presenter id and connection key received from the server. It is kept even while
        /// that member is not in the room, so UpdatePresenter can resolve it again after member
        /// changes. Read and written only under _activePresenterLock.
        /// </summary>
        private ValueTuple<ATGuid, string>? _activePresenter;
#endregion

        private readonly ATCMeetingClientSortType _sortType;
        /// <summary>
        /// Supported signals per role. It starts from the DTO default and is replaced as a whole
        /// new array by UpdateSignalsSupported, so GetSignalsSupported reads either the old array
        /// or the new one, never a half-written one.
        /// </summary>
        private ValueTuple<ATCMeetingMemberRole, ATCMeetingMemberSignal>[] _signalsSupported = ATCMeetingRoomDto.SignalSupportedDefault;
        /// <summary>
        /// Raised hands as (member, value) pairs, kept ordered by
        /// ATCMeetingRoomMember.CompareByTime. UpdateSignalsActive holds at most one entry per
        /// member id.
        /// </summary>
        private readonly ATObservableCollection<Tuple<ATCMeetingRoomMember, long>> _signalsHandActive = new ATObservableCollection<Tuple<ATCMeetingRoomMember, long>>(true);

        /// <summary>
        /// Highest change counter applied so far, keyed by the calling method name (UpdateData or
        /// UpdateMembers). SkipUpdate reads and updates it.
        /// </summary>
        private readonly ConcurrentDictionary<string, long> _changeCounter = new ConcurrentDictionary<string, long>();

        /// <summary>
        /// Keys for values kept by AutoGet and AutoSet. MembersProperty and
        /// SignalsHandActiveProperty are created without the true argument; both name read-only
        /// collections assigned once in the constructor instead of stored values.
        /// </summary>
        public static readonly ATPropertyInfo ActiveMediaProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.ActiveMedia, true);
        public static readonly ATPropertyInfo EnabledMediaProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.EnabledMedia, true);
        public static readonly ATPropertyInfo ServerUnavailableMediaProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.ServerUnavailableMedia, true);
        public static readonly ATPropertyInfo AllowedMediaProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.AllowedMedia, true);
        public static readonly ATPropertyInfo IsClosedProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.IsClosed, true);
        public static readonly ATPropertyInfo StartedTimeProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.StartedTime, true);
        public static readonly ATPropertyInfo ClosedTimeProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.ClosedTime, true);
        public static readonly ATPropertyInfo IsRemovedProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.IsRemoved, true);
        public static readonly ATPropertyInfo CanAddMemberProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.CanAddMember, true);
        public static readonly ATPropertyInfo CanAddMediaProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.CanAddMedia, true);
        public static readonly ATPropertyInfo CanRemoveMediaProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.CanRemoveMedia, true);
        public static readonly ATPropertyInfo CanCloseProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.CanClose, true);
        public static readonly ATPropertyInfo MediaIdAudioVideoProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.MediaIdAudioVideo, true);
        public static readonly ATPropertyInfo MediaIdScreenSharingProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.MediaIdScreenSharing, true);
        public static readonly ATPropertyInfo MediaIdChatProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.MediaIdChat, true);
        public static readonly ATPropertyInfo MembersProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.Members);
        public static readonly ATPropertyInfo ScreenSharingPresenterProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.ScreenSharingPresenter, true);
        public static readonly ATPropertyInfo ScreenSharingStateProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.ScreenSharingState, true);
        public static readonly ATPropertyInfo SignalsHandActiveProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.SignalsHandActive);
        public static readonly ATPropertyInfo CanSetSignalsSupportedProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.CanSetSignalsSupported, true);
        public static readonly ATPropertyInfo CanSetModeratorAudioMuteProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.CanSetModeratorAudioMute, true);
        public static readonly ATPropertyInfo CanSetModeratorAudioMuteAndLockProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.CanSetModeratorAudioMuteAndLock, true);
        public static readonly ATPropertyInfo ModeratorAudioMuteOnJoinProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.ModeratorAudioMuteOnJoin, true);
        public static readonly ATPropertyInfo AppointmentProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.Appointment, true);
        public static readonly ATPropertyInfo SettingsProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.Settings, true);
        public static readonly ATPropertyInfo CanSetSettingsProperty = ATPropertyInfo.Create<ATCMeetingRoom>(c => c.CanSetSettings, true);

        /// <summary>
        /// Validates the arguments, then sets up the log source tag, the read-only views, and the
        /// observer handlers, and applies the DTO last. Applying it through UpdateData records the
        /// first change counter and fills all properties. Throws ArgumentNullException for a null
        /// container or data, and ArgumentOutOfRangeException for an empty room id.
        /// </summary>
        internal ATCMeetingRoom(ATCMeetingContainer container, ATCMeetingRoomDto data, long? changeCounter = null, IATLog log = null, ATCMeetingClientSortType sortType = ATCMeetingClientSortType.None)
        {
            this.Container = container ?? throw new ArgumentNullException(nameof(container));
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            this.RoomId = data.Id;
            if (this.RoomId.IsEmptyGuid)
            {
                throw new ArgumentOutOfRangeException(nameof(data), "RoomId is empty.");
            }

            this.Client = Container.Client;
            // The tag is the type name plus the room id; ToString(false) returns the same text.
            this._logSource = $"{GetType().Name}({RoomId})";
            this.Log = new ATLogSourceHelper(log, () => this._logSource);

            this.Members = new ATReadOnlyObservableCollection<ATCMeetingRoomMember>(_members, true, null, this);
            this.MembersRemoved = new ATReadOnlyObservableCollection<ATCMeetingRoomMember>(_membersRemoved, true, null, this);
            // The projection maps each (member, value) tuple to its member. Consumers see a plain
            // member list, while the ordering still comes from the value.
            this.SignalsHandActive = new ATReadOnlyObservableCollection<ATCMeetingRoomMember>(_signalsHandActive, true, x => ((Tuple<ATCMeetingRoomMember, long>)x).Item1, this);
            this._sortType = sortType;

            // Observe Container
            this._observer.RegisterPropertiesHandler<ATCMeetingMember>((s, c) => this.Container.Client.QueueEvent(() => UpdateMember(s.MemberId)));
            // The handler registered just above queues UpdateMember on the client's event queue
            // for any property change of an observed meeting member. This handler only re-raises
            // SettingsProperty while the room's effective Settings has the meeting id, which is
            // the container's own settings and not an appointment's. When the reported new value
            // equals the current Settings, the reported old value is passed on; otherwise old is
            // null.
            this._observer.RegisterHandler<ATCMeetingContainer>(ATCMeetingContainer.SettingsProperty, (s, c) =>
            {
                if (this.Settings?.Id == s.MeetingId)
                {
                    var rCSettings = c.OfType<ATCMeetingSettings>();
                    RaisePropertyChanged(SettingsProperty, rCSettings?.NewValue == Settings ? rCSettings?.OldValue : null, Settings);
                }
            });

            // The handlers are registered first; adding the container as a source afterwards
            // starts delivery to them.
            this._observer.AddSource(Container);

            // First filling of properties
            UpdateData(data, changeCounter);
        }

#region Basics

        public ATCMeetingClient Client { get; }

        public ATCMeetingContainer Container { get; }

        public ATGuid MeetingId => Container.MeetingId;

        public ATGuid RoomId { get; }

        /// <summary>
        /// Written only by UpdateData, when a DTO carries an appointment.
        /// </summary>
        [ATSupportPropertyChanged]
        public ATCMeetingAppointment Appointment => AutoGet<ATCMeetingAppointment>();

        /// <summary>
        /// Appointment settings win. With no appointment, or an appointment whose Settings is null,
        /// the container's settings are used.
        /// </summary>
        [ATSupportPropertyChanged]
        public ATCMeetingSettings Settings => Appointment?.Settings ?? Container.Settings;

        [ATSupportPropertyChanged]
        public bool CanSetSettings => AutoGet<bool>();

        /// <summary>
        /// Sends the room's appointment back with new settings and applies the server result.
        /// Custom settings (not well known) must have an empty id, the appointment id or the
        /// meeting id, and are merged to an empty id before sending. Well-known settings are sent
        /// as they are. Null keeps the appointment's current settings, or ATCMeetingSettings.Reset
        /// if it has none.
        /// </summary>
        public async System.Threading.Tasks.Task SetSettingsAsync(ATCMeetingSettings settings, ATCMeetingMember calledFromMember = null)
        {
            // Built outside the try block, so a missing appointment and the settings-id check
            // below throw without being logged.
            var appointment = ATCMeetingAppointmentDto.FromAtcMeetingAppointment(Appointment, true);
            if (appointment == null)
            {
                throw new InvalidOperationException("Appointment invalid");
            }

            // Example: custom settings carrying another meeting's id throw
            // ArgumentOutOfRangeException, while custom settings with an empty id pass and are
            // merged.
            if (settings != null && !settings.IsWellKnown)
            {
                if (!settings.Id.IsEmptyGuid)
                {
                    if (settings.Id != appointment.Id && settings.Id != Container.MeetingId)
                    {
                        throw new ArgumentOutOfRangeException(nameof(settings));
                    }
                }
                appointment.Settings = settings.MergeTo(ATGuid.Empty);
            }
            else if (settings != null)
            {
                appointment.Settings = settings;
            }

            try
            {
                // Validity and access failures are raised inside the try block, so they are logged
                // as alerts before being rethrown.
                ThrowValid();
                AutoSelectCalledFromMember(ref calledFromMember);
                AccessCheck(calledFromMember, ATCMeetingCaps.CanSetSettings, c => CanSetSettings);

                // A request without settings becomes an explicit Reset, so the appointment never
                // goes out with null settings.
                appointment.Settings = appointment.Settings ?? ATCMeetingSettings.Reset;
                var result = await this.Client.Service.SetAppointmentsAsync(
                    Container.MeetingId,
                    new[] { appointment },
                    null,
                    calledFromMember?.MemberId).ContinueWithThreadPool();
                result.ValidateMeeting0();

                // Local properties change only once this update is applied, not when the request
                // is sent.
                await this.Client.UpdateDataAsync(result).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex, a_level: ATLogLevel.Alert);
                throw;
            }
        }

        /// <summary>
        /// Drops the room locally by passing a RoomDeleted change for this room to
        /// Client.UpdateDataAsync. The open-state check is skipped. An open room is accepted only
        /// while Client.IsInService is false, and a closed room always is. The task goes to
        /// ATCSServices.Forget, so Remove returns without waiting for the update.
        /// </summary>
        public void Remove()
        {
            ThrowValid(false);
            if (!IsClosed && Container.Client.IsInService)
            {
                throw new InvalidOperationException("Room is not yet closed.");
            }
            ATCSServices.Forget(
                this.Client.UpdateDataAsync(
                    ATCMeetingDataChangeDto.New.Single(Container.MeetingId).AddRoom(this.RoomId, ATCMeetingDataChange.RoomDeleted)));
        }

#endregion

#region Members

        public ATReadOnlyObservableCollection<ATCMeetingRoomMember> Members { get; }

        public ATReadOnlyObservableCollection<ATCMeetingRoomMember> MembersRemoved { get; }

        /// <summary>
        /// Finds a member by its own id or by its attached member's id. A member flagged removed is
        /// hidden when filterRemovedMember is true; when it is null, the member is hidden if the
        /// client supports removed room members. Pass false to get removed members as well.
        /// </summary>
        public bool TryGetMember(ATGuid memberId, out ATCMeetingRoomMember roomMember, bool? filterRemovedMember = null)
        {
            if (_membersById.TryGetValue(memberId, out roomMember))
            {
                if (roomMember.IsRemoved && (filterRemovedMember ?? Container.Client.SupportRoomMembersRemoved))
                {
                    roomMember = null;
                    return false;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same lookup, starting from a meeting member. A null member returns false with roomMember
        /// set to null.
        /// </summary>
        public bool TryGetMember(ATCMeetingMember member, out ATCMeetingRoomMember roomMember, bool? filterRemovedMember = null)
        {
            if (member == null)
            {
                roomMember = null;
                return false;
            }

            if (_membersById.TryGetValue(member.MemberId, out roomMember))
            {
                if (roomMember.IsRemoved && (filterRemovedMember ?? Container.Client.SupportRoomMembersRemoved))
                {
                    roomMember = null;
                    return false;
                }
                return true;
            }

            return false;
        }

        public bool TryGetSelfMember(out ATCMeetingRoomMember roomMember, bool? filterRemovedMember = null) => TryGetMember(Container.Self, out roomMember, filterRemovedMember);

        /// <summary>
        /// Based on the container's Self, so this is null when there is no self member, when it is
        /// not in this room, or when it is hidden as removed.
        /// </summary>
        public ATCMeetingRoomMember Self => TryGetSelfMember(out var roomMember) ? roomMember : null;

        [ATSupportPropertyChanged]
        public bool CanAddMember => AutoGet<bool>();

        /// <summary>
        /// Returns the room member for the added member, looked up after the local update has been
        /// applied.
        /// </summary>
        public async System.Threading.Tasks.Task<ATCMeetingRoomMember> AddMemberAsync(ATCMeetingMember member, ATCMeetingMember calledFromMember = null)
        {
            return await DoAddMemberAsync(new[] { member }, calledFromMember).ContinueWithThreadPool();
        }

        public async System.Threading.Tasks.Task AddMemberAsync(ATCMeetingMember[] members, ATCMeetingMember calledFromMember = null)
        {
            await DoAddMemberAsync(members, calledFromMember).ContinueWithThreadPool();
        }

        /// <summary>
        /// Shared body of both AddMemberAsync overloads. A null or empty array throws before the
        /// try block. Only member ids are sent, together with this room's id. For a single member
        /// the result is validated at room-member level, and the room member found by the id of the
        /// first result item's first member is returned. For several members the result is
        /// validated at room level and null is returned.
        /// </summary>
        private async Task<ATCMeetingRoomMember> DoAddMemberAsync(ATCMeetingMember[] members, ATCMeetingMember calledFromMember = null)
        {
            if (members == null || members.Length == 0)
            {
                throw new ArgumentNullException(nameof(members));
            }

            try
            {
                ThrowValid();
                Container.ThrowValid(members);
                AutoSelectCalledFromMember(ref calledFromMember);
                AccessCheck(calledFromMember, ATCMeetingCaps.CanAddMember, c => CanAddMember);

                var result = await Client.Service.AddMembersAsync(
                    MeetingId,
                    members.Select(m => ATCMeetingMemberDto.FromId(m.MemberId)).ToArray(),
                    new[] { RoomId },
                    calledFromMember?.MemberId).ContinueWithThreadPool();
                if (members.Length == 1)
                {
                    result.ValidateRoomMember0();
                }
                else
                {
                    result.ValidateRoom0();
                }

                await Client.UpdateDataAsync(result).ContinueWithThreadPool();

                if (members.Length == 1)
                {
                    // The lookup runs after UpdateDataAsync, so the new member is already indexed;
                    // the default removed-member filter applies. If it cannot be found,
                    // InvalidOperationException is thrown and logged.
                    if (!TryGetMember(result.Items[0].Members[0].Item1.Id, out var roomMember))
                    {
                        throw new InvalidOperationException("Member not found.");
                    }
                    return roomMember;
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.ERROR(ex, a_level: ATLogLevel.Alert);
                throw;
            }
        }

#endregion

#region Media

        /// <summary>
        /// Media currently running. When it becomes Empty, UpdateData closes the room.
        /// </summary>
        [ATSupportPropertyChanged]
        public ATCMeetingMediaType ActiveMedia => AutoGet<ATCMeetingMediaType>(ATCMeetingMediaType.Empty);

        /// <summary>
        /// Computed in UpdateData as ActiveMedia without the settings' disabled media and without
        /// the server-unavailable media.
        /// </summary>
        [ATSupportPropertyChanged]
        public ATCMeetingMediaType EnabledMedia => AutoGet<ATCMeetingMediaType>(ATCMeetingMediaType.Empty);

        [ATSupportPropertyChanged]
        public ATCMeetingMediaType ServerUnavailableMedia => AutoGet<ATCMeetingMediaType>(ATCMeetingMediaType.Empty);

        /// <summary>
        /// Computed in UpdateData as AudioVideo, ScreenSharing and Chat without disabled and
        /// unavailable media. All is only the default used before a value is stored.
        /// </summary>
        [ATSupportPropertyChanged]
        public ATCMeetingMediaType AllowedMedia => AutoGet<ATCMeetingMediaType>(ATCMeetingMediaType.All);

        /// <summary>
        /// Set by UpdateData once ActiveMedia is Empty. Afterwards UpdateData ignores every room
        /// DTO, UpdateSelf keeps all Can* flags false, and operations that validate the room throw.
        /// </summary>
        [ATSupportPropertyChanged]
        public bool IsClosed => AutoGet<bool>();

        [ATSupportPropertyChanged]
        public DateTime? StartedTime => AutoGet<DateTime>();

        [ATSupportPropertyChanged]
        public DateTime? ClosedTime => AutoGet<DateTime>();

        [ATSupportPropertyChanged]
        public bool IsRemoved => AutoGet<bool>();

        [ATSupportPropertyChanged]
        public bool CanAddMedia => AutoGet<bool>();

        [ATSupportPropertyChanged]
        public bool CanRemoveMedia => AutoGet<bool>();

        [ATSupportPropertyChanged]
        public bool CanClose => AutoGet<bool>();

        /// <summary>
        /// Input for AddMediaAsync. InitialChatMessage requires Chat in MediaToAdd, and
        /// ScreenSharingPresenter or ScreenSharingEndpoints require ScreenSharing. Each endpoint is
        /// a room member with two string arrays; the presenter is a room member with a connection
        /// key.
        /// </summary>
        public struct AddMediaRequest {
            public ATCMeetingMediaType MediaToAdd;
            public string InitialChatMessage;
            public ValueTuple<ATCMeetingRoomMember, string[], string[]>[] ScreenSharingEndpoints;
            public ValueTuple<ATCMeetingRoomMember, string>? ScreenSharingPresenter;
        }

        /// <summary>
        /// Requests ActiveMedia plus MediaToAdd for the room. Media disabled by the settings or
        /// unavailable on the server are rejected. Per-media room options are added: Chat with the
        /// initial message, and one ScreenSharing option holding presenter and endpoints. A generic
        /// option then lists requested media that are already active and not covered by another
        /// option, so they are updated as well.
        /// </summary>
        public async System.Threading.Tasks.Task AddMediaAsync(AddMediaRequest request, ATCMeetingMember calledFromMember = null)
        {
            try
            {
                ThrowValid();
                AutoSelectCalledFromMember(ref calledFromMember);
                AccessCheck(calledFromMember, ATCMeetingCaps.CanAddMedia, c => CanAddMedia);

                // Example: DisabledMedia = Chat with MediaToAdd = Chat|ScreenSharing gives Chat,
                // so the request fails and names Chat.
                if ((Settings.DisabledMedia & request.MediaToAdd) != 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(request), $"Some media-types are disabled: {Settings.DisabledMedia & request.MediaToAdd}.");
                }

                if ((ServerUnavailableMedia & request.MediaToAdd) != 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(request), $"Some media-types are unavailable: {ServerUnavailableMedia & request.MediaToAdd}.");
                }

                // Lazy lists let IsValueCreated show later whether any option was added at all.
                var options = new Lazy<List<ATCMeetingOptionsDto>>();
                if (request.InitialChatMessage != null)
                {
                    if ((request.MediaToAdd & ATCMeetingMediaType.Chat) == 0)
                    {
                        throw new ArgumentOutOfRangeException(nameof(request), "InitialChatMessage needs media-type 'Chat'.");
                    }

                    options.Value.Add(new ATCMeetingOptionsDto
                    {
                        Type = ATCMeetingOptionType.Room,
                        UpdateMedia = ATCMeetingMediaType.Chat,
                        Id = RoomId,
                        ChatMessage = request.InitialChatMessage,
                    });
                }

                // One shared ScreenSharing option, created only when a presenter or endpoints are
                // given, so both go to the server in the same option.
                var options1 = new Lazy<ATCMeetingOptionsDto>(() => new()
                {
                    Type = ATCMeetingOptionType.Room,
                    UpdateMedia = ATCMeetingMediaType.ScreenSharing,
                    Id = RoomId
                });

                if (request.ScreenSharingPresenter is { } screenSharingPresenter)
                {
                    ThrowValid(screenSharingPresenter.Item1);
                    // The caller needs the screen-share capability in the room, or the presenter's
                    // own CanShareScreen must be true.
                    AccessCheck(calledFromMember, ATCMeetingCaps.CanShareScreen, c => screenSharingPresenter.Item1.CanShareScreen);

                    if ((request.MediaToAdd & ATCMeetingMediaType.ScreenSharing) == 0)
                    {
                        throw new ArgumentOutOfRangeException(nameof(request), "ScreenSharingPresenter needs media-type 'ScreenSharing'.");
                    }
                    options1.Value.ScreenSharingPresenter = (screenSharingPresenter.Item1.MemberId, screenSharingPresenter.Item2);
                }

                if (request.ScreenSharingEndpoints != null)
                {
                    // Every endpoint member must be a current member of this room.
                    ThrowValid(request.ScreenSharingEndpoints.Select(x => x.Item1));
                    if ((request.MediaToAdd & ATCMeetingMediaType.ScreenSharing) == 0)
                    {
                        throw new ArgumentOutOfRangeException(nameof(request), "ScreenSharingEndpoints needs media-type 'ScreenSharing'.");
                    }
                    options1.Value.ScreenSharingEndpoints = request.ScreenSharingEndpoints.Select(x => (x.Item1.MemberId, x.Item2, x.Item3)).ToArray();
                }

                // Other options from ScreenSharing?
                if (options1.IsValueCreated)
                {
                    // The screen-sharing option is placed after the chat option.
                    options.Value.Add(options1.Value);
                }

                // Generic
                var updateMedia = ActiveMedia & request.MediaToAdd;
                // Example: ActiveMedia = AudioVideo|Chat and MediaToAdd = AudioVideo|Chat with an
                // initial message. updateMedia starts as AudioVideo|Chat, the Chat option clears
                // Chat, and AudioVideo is left for a generic option. Media that are not yet active
                // are not in updateMedia; the ActiveMedia value in the DTO adds them.
                if (options.IsValueCreated)
                {
                    options.Value.ForEach(option => updateMedia &= ~option.UpdateMedia);
                }

                // options.Value creates the list here if no earlier option did.
                if (updateMedia != 0)
                {
                    options.Value.Add(new ATCMeetingOptionsDto
                    {
                        Type = ATCMeetingOptionType.Room,
                        UpdateMedia = updateMedia,
                        Id = RoomId,
                    });
                }

                var result = await this.Client.Service.SetRoomDataAsync(
                    Container.MeetingId,
                    [
                        new ATCMeetingRoomDto
                        {
                            // The union keeps every already active medium while adding the new
                            // ones.
                            Id = RoomId,
                            ActiveMedia = ActiveMedia | request.MediaToAdd
                        }
                    ],
                    calledFromMember?.MemberId,
                    options.ToOptions()).ContinueWithThreadPool();
                result.ValidateRoom0();

                await this.Client.UpdateDataAsync(result).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex, a_level: ATLogLevel.Alert);
                throw;
            }
        }

        /// <summary>
        /// Shortcut for adding media without chat or screen-sharing details.
        /// </summary>
        public Task AddMediaAsync(ATCMeetingMediaType media, ATCMeetingMember calledFromMember = null) => AddMediaAsync(new AddMediaRequest { MediaToAdd = media }, calledFromMember);

        /// <summary>
        /// Requests ActiveMedia without the given media. Media contained in Settings.InitialMedia
        /// cannot be removed this way; the room has to be closed instead. Example: ActiveMedia =
        /// AudioVideo|Chat, media = Chat and InitialMedia = AudioVideo send AudioVideo.
        /// </summary>
        public async System.Threading.Tasks.Task RemoveMediaAsync(ATCMeetingMediaType media, ATCMeetingMember calledFromMember = null)
        {
            try
            {
                ThrowValid();
                AutoSelectCalledFromMember(ref calledFromMember);
                AccessCheck(calledFromMember, ATCMeetingCaps.CanRemoveMedia, c => CanRemoveMedia);

                if ((media & Settings.InitialMedia) != 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(media), "Can not remove initial media, use Close.");
                }

                var result = await Client.Service.SetRoomDataAsync(
                    Container.MeetingId,
                    [
                        new ATCMeetingRoomDto
                        {
                            Id = RoomId,
                            ActiveMedia = ActiveMedia & ~media
                        }
                    ],
                    calledFromMember?.MemberId).ContinueWithThreadPool();
                result.ValidateRoom0();

                await Client.UpdateDataAsync(result).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex, a_level: ATLogLevel.Alert);
                throw;
            }
        }

        /// <summary>
        /// Closes this room and any moreRooms in one request by sending ActiveMedia = Empty for
        /// each of them; UpdateData then marks each room closed. Entries of moreRooms with this
        /// room's id are left out. With a single room the result is validated at room level,
        /// otherwise at meeting level.
        /// </summary>
        public async Task CloseAsync(ATCMeetingMember calledFromMember = null, params ATCMeetingRoom[] moreRooms)
        {
            try
            {
                ThrowValid();
                Container.ThrowValid(moreRooms);
                AutoSelectCalledFromMember(ref calledFromMember);
                AccessCheck(calledFromMember, ATCMeetingCaps.CanCloseRoom, c => CanClose);

                var rooms = new List<ATGuid> { RoomId };
                rooms.AddRange(moreRooms.Where(r => r.RoomId != RoomId).Select(r => r.RoomId));

                var result = await Client.Service.SetRoomDataAsync(
                    Container.MeetingId,
                    rooms.Select(r => new ATCMeetingRoomDto
                    {
                        Id = r,
                        ActiveMedia = ATCMeetingMediaType.Empty
                    }).ToArray(),
                    calledFromMember?.MemberId).ContinueWithThreadPool();
                if (rooms.Count == 1)
                {
                    result.ValidateRoom0();
                }
                else
                {
                    result.ValidateMeeting0();
                }

                await Client.UpdateDataAsync(result).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex, a_level: ATLogLevel.Alert);
                throw;
            }
        }

        [ATSupportPropertyChanged]
        public ATGuid? MediaIdAudioVideo => AutoGet<ATGuid?>();

        [ATSupportPropertyChanged]
        public DateTime? MediaIdChat => AutoGet<DateTime?>();

        [ATSupportPropertyChanged]
        public ATGuid? MediaIdScreenSharing => AutoGet<ATGuid?>();

        [ATSupportPropertyChanged]
        public ATCMeetingScreenSharingState ScreenSharingState => AutoGet<ATCMeetingScreenSharingState>(ATCMeetingScreenSharingState.Disabled);

        /// <summary>
        /// Resolved by UpdatePresenter from _activePresenter. It is null while the stored presenter
        /// is not a visible room member or the connection key is null or empty.
        /// </summary>
        [ATSupportPropertyChanged]
        public ValueTuple<ATCMeetingRoomMember, string>? ScreenSharingPresenter => AutoGet<ValueTuple<ATCMeetingRoomMember, string>?>();

        /// <summary>
        /// Checks screen-share access before forwarding. AddMediaAsync checks it again after
        /// validating the room and the presenter member.
        /// </summary>
        public Task SetScreenSharingPresenterAsync(ATCMeetingRoomMember member, string connectionKey = null, ATCMeetingMember calledFromMember = null)
        {
            AccessCheck(calledFromMember, ATCMeetingCaps.CanShareScreen, c => member.CanShareScreen);
            return AddMediaAsync(new AddMediaRequest
            {
                MediaToAdd = ATCMeetingMediaType.ScreenSharing,
                ScreenSharingPresenter = (member, connectionKey)
            }, calledFromMember);
        }

        /// <summary>
        /// Members with a raised hand, ordered by ATCMeetingRoomMember.CompareByTime.
        /// </summary>
        public ATReadOnlyObservableCollection<ATCMeetingRoomMember> SignalsHandActive { get; }

        [ATSupportPropertyChanged]

        public bool CanSetSignalsSupported => AutoGet<bool>();

        [ATSupportPropertyChanged]
        public bool CanSetModeratorAudioMute => AutoGet<bool>();

        [ATSupportPropertyChanged]
        public bool CanSetModeratorAudioMuteAndLock => AutoGet<bool>();

        /// <summary>
        /// Per-role mute-on-join settings from the server. Until one arrives, the DTO's empty value
        /// is returned.
        /// </summary>
        [ATSupportPropertyChanged]
        public ValueTuple<ATCMeetingMemberRole, bool>[] ModeratorAudioMuteOnJoin => AutoGet<ValueTuple<ATCMeetingMemberRole, bool>[]>(ATCMeetingRoomDto.ModeratorAudioMuteOnJoinEmpty);

        /// <summary>
        /// Input for SetModeratorAudioMuteAsync. Members sets a state per room member. Roles and
        /// MuteOnJoinRoles each set a state per role and are sent as separate lists. Other maps to
        /// ATCMeetingMemberRole.None, and a null entry leaves that role out of the request.
        /// </summary>
        public struct SetModeratorAudioMuteRequest
        {
            public enum RequestType
            {
                Mute,
                MuteAndLock,
                UnLock,
                Off,
            }

            public ValueTuple<ATCMeetingRoomMember, RequestType>[] Members;
            public (RequestType? Moderator, RequestType? Internal, RequestType? External, RequestType? Other) Roles;
            public (RequestType? Moderator, RequestType? Internal, RequestType? External, RequestType? Other) MuteOnJoinRoles;
        }

        /// <summary>
        /// Any MuteAndLock in the request, whether for a member, a role or a mute-on-join role,
        /// also requires the CanSetModeratorAudioMuteAndLock capability. Member entries become
        /// member DTOs with an audio mute state. Role entries become (role, lock) pairs; ToLockMute
        /// and ToLockMuteOnJoin get false for the moderator role and true for the others. An empty
        /// request returns without a server call.
        /// </summary>
        public async System.Threading.Tasks.Task SetModeratorAudioMuteAsync(SetModeratorAudioMuteRequest request, ATCMeetingMember calledFromMember = null)
        {
            try
            {
                ThrowValid();
                AutoSelectCalledFromMember(ref calledFromMember);
                AccessCheck(calledFromMember, ATCMeetingCaps.CanSetModeratorAudioMute, c => CanSetModeratorAudioMute);

                if (SetModeratorAudioMuteRequest.RequestType.MuteAndLock.AnyEquals(request.Members?.Select(x => x.Item2))
                    || SetModeratorAudioMuteRequest.RequestType.MuteAndLock.AnyEquals(request.Roles.Moderator, request.Roles.Internal, request.Roles.External, request.Roles.Other, request.MuteOnJoinRoles.Moderator, request.MuteOnJoinRoles.Internal, request.MuteOnJoinRoles.External, request.MuteOnJoinRoles.Other))
                {
                    AccessCheck(calledFromMember, ATCMeetingCaps.CanSetModeratorAudioMuteAndLock, c => CanSetModeratorAudioMuteAndLock);
                }

                // Keyed by member id. Dictionary.Add throws ArgumentException if the same member
                // is listed twice, and that exception is logged and rethrown.
                var members = new Dictionary<ATGuid, ATCMeetingMemberDto>();
                if (request.Members != null)
                {
                    foreach (var it in request.Members)
                    {
                        // Each member must belong to this room and be the instance currently
                        // indexed under its id.
                        ThrowValid(it.Item1);
                        members.Add(it.Item1.MemberId, new ATCMeetingMemberDto
                        {
                            Id = it.Item1.MemberId,
                            AudioMuteState = (null, it.Item2.ToState()),
                        });
                    }
                }

                var rolesMute = new Lazy<List<(ATCMeetingMemberRole Role, bool? LockMute)>>();
                if (request.Roles.Moderator != null)
                {
                    rolesMute.Value.Add((ATCMeetingMemberRole.Moderator, request.Roles.Moderator.ToLockMute(false)));
                }

                if (request.Roles.Internal != null)
                {
                    rolesMute.Value.Add((ATCMeetingMemberRole.Internal, request.Roles.Internal.ToLockMute(true)));
                }

                if (request.Roles.External != null)
                {
                    rolesMute.Value.Add((ATCMeetingMemberRole.External, request.Roles.External.ToLockMute(true)));
                }

                if (request.Roles.Other != null)
                {
                    rolesMute.Value.Add((ATCMeetingMemberRole.None, request.Roles.Other.ToLockMute(true)));
                }

                var rolesMuteOnJoin = new Lazy<List<(ATCMeetingMemberRole Role, bool? LockMuteOnJoin)>>();
                if (request.MuteOnJoinRoles.Moderator != null)
                {
                    rolesMuteOnJoin.Value.Add((ATCMeetingMemberRole.Moderator, request.MuteOnJoinRoles.Moderator.ToLockMuteOnJoin(false)));
                }

                if (request.MuteOnJoinRoles.Internal != null)
                {
                    rolesMuteOnJoin.Value.Add((ATCMeetingMemberRole.Internal, request.MuteOnJoinRoles.Internal.ToLockMuteOnJoin(true)));
                }

                if (request.MuteOnJoinRoles.External != null)
                {
                    rolesMuteOnJoin.Value.Add((ATCMeetingMemberRole.External, request.MuteOnJoinRoles.External.ToLockMuteOnJoin(true)));
                }

                if (request.MuteOnJoinRoles.Other != null)
                {
                    rolesMuteOnJoin.Value.Add((ATCMeetingMemberRole.None, request.MuteOnJoinRoles.Other.ToLockMuteOnJoin(true)));
                }

                // Counts the member entries and whether either role list was created; no entries
                // at all means there is nothing to send.
                if (members.Count <= 0 && !rolesMute.IsValueCreated && !rolesMuteOnJoin.IsValueCreated)
                {
                    Log.TRACE(() => "Request ist empty. No changes.");
                    return;
                }

                var options = new Lazy<List<ATCMeetingOptionsDto>>();

                Log.TRACE(() => $"Requesting: members={members.Count}, roles={rolesMute.TryGetLazy()?.TraceList()}, rolesOnJoin={rolesMuteOnJoin.TryGetLazy()?.TraceList()}");

                // A single room option carries both role arrays. An array is null when no role of
                // that kind was requested.
                options.Value.Add(new ATCMeetingOptionsDto
                {
                    Type = ATCMeetingOptionType.Room,
                    Id = RoomId,
                    SetModeratorAudioMute = (rolesMute.TryGetLazy()?.ToArray(), rolesMuteOnJoin.TryGetLazy()?.ToArray())
                });

                // Member DTOs are sent together with this room's id; the result is validated at
                // room level.
                var result = await Client.Service.SetMemberDataAsync(
                    MeetingId,
                    members.Values.ToArray(),
                    [RoomId],
                    calledFromMember?.MemberId,
                    options.ToOptions()).ContinueWithThreadPool();
                result.ValidateRoom0();

                await Client.UpdateDataAsync(result).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex, a_level: ATLogLevel.Alert);
                throw;
            }
        }

#endregion

        public override string ToString() => ToString(true);

        /// <summary>
        /// The short form is only the type-and-id tag. The long form prefixes the container's short
        /// text and adds the active media and member count.
        /// </summary>
        public string ToString(bool withStateInfo)
        {
            return withStateInfo ? $"{Container.ToString(false)}.{_logSource}: media={ActiveMedia}, members=#{Members.Count}" : _logSource;
        }

        #region IATExtensibleObject implementation

        /// <summary>
        /// The collection is created on first access. CompareExchange lets concurrent first readers
        /// race but keeps only one instance, so every caller gets the same collection.
        /// </summary>
        public IExtensionCollection<ATCMeetingRoom> Extensions
        {
            get
            {
                if (this._extensions == null)
                {
                    Interlocked.CompareExchange(ref this._extensions, new ExtensionCollection<ATCMeetingRoom>(this), null);
                }
                return this._extensions;
            }
        }

        /// <summary>
        /// Reads the field directly, so asking does not create the collection.
        /// </summary>
        public bool HasExtensions => this._extensions?.Count > 0;

        public void ClearExtensions() => this._extensions?.Clear();

        private IExtensionCollection<ATCMeetingRoom> _extensions;
        #endregion

        private static readonly ATCMeetingRoomMember[] _emptyRoomMembers = { };

        /// <summary>
        /// Returns true when a counter is given and is not newer than the last one recorded for the
        /// calling method; otherwise it records the counter. Example: UpdateData with 5 and then 4
        /// records 5 and skips 4, and a repeated 5 is skipped too. A null counter never skips and
        /// leaves the record unchanged. UpdateData and UpdateMembers keep separate counters.
        /// </summary>
        private bool SkipUpdate(long? changeCounter, [CallerMemberName] string memberName = "")
        {
            if (!changeCounter.HasValue)
            {
                return false;
            }
            var ret = false;
            _changeCounter.AddOrUpdate(memberName,
                changeCounter.Value,
                (k, v) =>
                {
                    if (v >= changeCounter)
                    {
                        ret = true;
                        Log.TRACE(() => $"Update skipped");
                        return v;
                    }
                    return changeCounter.Value;
                });
            return ret;
        }

        /// <summary>
        /// Applies a server room DTO, where a null field means unchanged. The steps run in order: a
        /// stale counter returns, null data returns, a foreign room id throws ArgumentException,
        /// and a closed room is skipped with a warning. Property writes happen under
        /// SuspendPropertyChanged so notifications are batched. After every applied update the room
        /// is passed to Client.ScheduleRemoveRoom.
        /// </summary>
        internal void UpdateData(ATCMeetingRoomDto data, long? changeCounter)
        {
            if (SkipUpdate(changeCounter))
            {
                return;
            }
            if (data == null)
            {
                return;
            }
            if (data.Id != RoomId)
            {
                throw new ArgumentException($"Invalid RoomId {data.Id} to update {this}.", nameof(data));
            }
            if (IsClosed)
            {
                Log.WARNING(() => $"Updating closed room skipped!");
                return;
            }

            Log.TRACE(() => $"Updating room...");
            using (SuspendPropertyChanged())
            {
                var hMedia = false;
                if (data.StartedTime != null)
                {
                    AutoSet(data.StartedTime.Value, StartedTimeProperty);
                }

                if (data.Appointment != null)
                {
                    // Settings is read before the new appointment is stored because it derives
                    // from Appointment. Settings has no stored value of its own, so its change is
                    // raised here by hand. Two null settings count as unchanged.
                    var oldAppointmentSettings = this.Settings;
                    var settingsChanged = oldAppointmentSettings == null && data.Appointment.Settings != null || oldAppointmentSettings != null && !oldAppointmentSettings.Equals(data.Appointment.Settings);

                    AutoSet(data.Appointment, AppointmentProperty);

                    if (settingsChanged)
                    {
                        RaisePropertyChanged(SettingsProperty, oldAppointmentSettings, Settings);
                    }
                }

                if (data.ActiveMedia != null)
                {
                    // Remembers whether the media really changed, so ToString listeners are
                    // notified once at the end.
                    if (AutoSet(data.ActiveMedia.Value, ActiveMediaProperty))
                    {
                        hMedia = true;
                    }
                }

                if (data.ServerUnavailableMedia != null)
                {
                    AutoSet(data.ServerUnavailableMedia.Value, ServerUnavailableMediaProperty);
                }

                var activeMedia = ActiveMedia;
                // Recomputed on every update, even when only the settings or availability changed.
                // Example: ActiveMedia = AudioVideo|Chat, DisabledMedia = Chat and
                // ServerUnavailableMedia = Empty give EnabledMedia = AudioVideo.
                AutoSet(activeMedia &
                        ~(Settings?.DisabledMedia ?? ATCMeetingMediaType.Empty) &
                        ~ServerUnavailableMedia, EnabledMediaProperty);
                const ATCMeetingMediaType allMedia = ATCMeetingMediaType.AudioVideo | ATCMeetingMediaType.ScreenSharing | ATCMeetingMediaType.Chat;
                // Example: DisabledMedia = ScreenSharing and ServerUnavailableMedia = Chat give
                // AllowedMedia = AudioVideo.
                AutoSet(allMedia &
                        ~(Settings?.DisabledMedia ?? ATCMeetingMediaType.Empty) &
                        ~ServerUnavailableMedia, AllowedMediaProperty);
                // Empty ActiveMedia closes the room. Members are told through RaiseRoomChanged
                // only when IsClosed actually flips. The Can* flags listed below are set to false,
                // and ClosedTime comes from the DTO or, if missing, the current UTC time.
                if (ActiveMedia == ATCMeetingMediaType.Empty)
                {
                    if (AutoSet(true, IsClosedProperty))
                    {
                        RaiseRoomChanged(IsClosedProperty);
                    }
                    AutoSet(false, CanAddMediaProperty);
                    AutoSet(false, CanRemoveMediaProperty);
                    AutoSet(false, CanCloseProperty);
                    AutoSet(false, CanAddMemberProperty);
                    AutoSet(false, CanSetSignalsSupportedProperty);
                    AutoSet(false, CanSetModeratorAudioMuteProperty);
                    AutoSet(false, CanSetSettingsProperty);
                    AutoSet(data.ClosedTime ?? DateTime.UtcNow, ClosedTimeProperty);
                }
                if (data.MediaIdAudioVideo != null)
                {
                    // A null DTO field leaves the id unchanged; a present value is first
                    // normalized with EmptyOrDefaultToNull.
                    AutoSet(data.MediaIdAudioVideo.EmptyOrDefaultToNull(), MediaIdAudioVideoProperty);
                }

                if (data.MediaIdScreenSharing != null)
                {
                    AutoSet(data.MediaIdScreenSharing.EmptyOrDefaultToNull(), MediaIdScreenSharingProperty);
                }
                if (data.MediaIdChat != null)
                {
                    AutoSet(data.MediaIdChat.EmptyOrDefaultToNull(), MediaIdChatProperty);
                }
                if (data.ScreenSharingPresenter != null)
                {
                    // Stores the presenter and resolves it against the current members right away.
                    UpdatePresenter(data.ScreenSharingPresenter);
                }
                if (data.ScreenSharingState != null)
                {
                    AutoSet(data.ScreenSharingState.Value, ScreenSharingStateProperty);
                }

                if (data.SignalsSupported != null)
                {
                    // Only roles already known are merged; see UpdateSignalsSupported.
                    UpdateSignalsSupported(data.SignalsSupported);
                }
                if (data.ModeratorAudioMuteOnJoin != null)
                {
                    AutoSet(data.ModeratorAudioMuteOnJoin, ModeratorAudioMuteOnJoinProperty);
                }
                // ToString includes the active media, so it is raised only when ActiveMedia
                // changed.
                if (hMedia)
                {
                    RaiseToStringChanged();
                }
            }
            Log.TRACE(() => $"Updating room finished");

            Container.Client.ScheduleRemoveRoom(this);
        }

        /// <summary>
        /// Applies member results for this room. Success adds a member, built from the container's
        /// meeting member, or updates an existing one. Removed and Deleted drop a known member, and
        /// other codes are only logged. removeMembers lists ids to drop. removeAllMembers replaces
        /// the whole list with the members added in this call. The finally block then moves members
        /// whose removed flag changed.
        /// </summary>
        internal void UpdateMembers(IEnumerable<ValueTuple<ATCMeetingMemberDto, ATCMeetingDataResult>> members, HashSet<ATGuid> removeMembers, bool removeAllMembers, long? changeCounter)
        {
            if (SkipUpdate(changeCounter))
            {
                return;
            }
            Log.TRACE(() => $"Updating room members...");
            try
            {
                var add = new Lazy<List<ATCMeetingRoomMember>>();
                var remove = new Lazy<List<ATCMeetingRoomMember>>();

                // Skipped when removeAllMembers is set, because the swap path below clears
                // everything anyway.
                if (removeMembers != null && !removeAllMembers)
                {
                    foreach (var rr in removeMembers)
                    {
                        if (_membersById.TryGetValue(rr, out var rMember))
                        {
                            remove.Value.Add(rMember);
                        }
                    }
                }

                var hasChanges = false;
                if (members != null)
                {
                    foreach (var it in members)
                    {
                        switch (it.Item2)
                        {
                            case ATCMeetingDataResult.Success:
                                // Changed or Added
                                if (!_membersById.TryGetValue(it.Item1.Id, out var roomMember) || removeAllMembers || removeMembers?.Contains(it.Item1.Id) == true)
                                {
                                    // A new room member is built when the id is unknown, or when
                                    // the id is also marked for removal or a full reset in this
                                    // same call. The meeting member must already be in the
                                    // container; otherwise the item is logged and skipped.
                                    if (!Container.TryGetMember(it.Item1.Id, out var meetingMember))
                                    {
                                        // Even if the server has it has to be in container, too
                                        Log.ERROR(() => $"Add failed: Missing container member {it.Item1?.Id}");
                                        continue;
                                    }
                                    roomMember = new ATCMeetingRoomMember(this, meetingMember, it.Item1, Log);
                                    add.Value.Add(roomMember);
                                }
                                else
                                {
                                    // Existing members refresh in place; a reported change only
                                    // triggers re-sorting below.
                                    roomMember.UpdateData(it.Item1, out var updated);
                                    hasChanges |= updated;
                                }

                                break;
                            case ATCMeetingDataResult.Removed:
                            case ATCMeetingDataResult.Deleted:
                                if (_membersById.TryGetValue(it.Item1.Id, out roomMember))
                                {
                                    remove.Value.Add(roomMember);
                                }

                                break;
                            default:
                                Log.WARNING(() => $"Update for member {it.Item1?.Id} failed: {it.Item2}");
                                break;
                        }
                    }
                }

                // Nothing is touched when there are no additions, no removals, no data changes and
                // no full reset.
                if (add.IsValueCreated || remove.IsValueCreated || removeAllMembers || hasChanges)
                {
                    // Swap path, taken on removeAllMembers, or when the list is empty, members
                    // arrive and collection swapping is not disabled. The id index and observer
                    // sources are rebuilt from the added members only, and the list is replaced in
                    // one step. Example: an empty room receiving three Success items gets all
                    // three at once, sorted if sorting is on.
                    if (removeAllMembers || (_members.Count == 0 && add.IsValueCreated && !Container.Client.DisableCollectionSwap))
                    {
                        // First time update - do swap
                        _membersById.Clear();
                        // Every member source is dropped before the sources of the new members are
                        // added again.
                        _observer.RemoveSource<ATCMeetingMember>();
                        if (add.IsValueCreated)
                        {
                            add.Value.ForEach(x =>
                            {
                                x.UpdateSelf(Container.Self);
                                _membersById.AddOrUpdate(x.MemberId, x, (k, v) => x);
                                if (x.AttachedMember != null)
                                {
                                    _membersById.AddOrUpdate(x.AttachedMember.MemberId, x, (k, v) => x);
                                }
                                _observer.TryAddSource(x.Member);
                            });
                            // Swap returns the previous items; those not among the added members
                            // are flagged removed.
                            var rm = _members.Swap(add.Value);
                            rm.RemoveAll(m => add.Value.Contains(m));
                            rm.ForEach(m => m.SetRemoved());

                            if (_sortType.Sorts(ATCMeetingClientSortType.RoomMembers))
                            {
                                _members.Sort(ATCMeetingRoomMember.CompareDefault);
                            }

                            // The stored presenter may only now resolve to a room member.
                            UpdatePresenter();
                        }
                        else
                        {
                            // Reached only for removeAllMembers with nothing to add. The list is
                            // emptied item by item with change events suspended when swapping is
                            // disabled; otherwise nothing is swapped in and the old members are
                            // flagged removed.
                            if (Container.Client.DisableCollectionSwap)
                            {
                                using (_members.SuspendChanges())
                                {
                                    while (_members.Count > 0)
                                    {
                                        _members.RemoveAt(0);
                                    }
                                }
                            }
                            else
                            {
                                _members.Swap(null).ForEach(m => m.SetRemoved());
                            }
                        }
                    }
                    else
                    {
                        // Incremental path, run under a read-write lock on _members with events
                        // suspended. Removals go first, then a re-sort when existing members
                        // changed, then additions at their sorted position or at the end.
                        using (new ATAutoLock(_members, ATAutoLock.LockMode.ReadWriteSuspendEvent))
                        {
                            if (remove.IsValueCreated)
                            {
                                remove.Value.ForEach(x =>
                                {
                                    // Removing a member's own id entry also drops its
                                    // attached-member alias.
                                    if (_membersById.TryRemove(x.MemberId, out var rRoomMember))
                                    {
                                        if (rRoomMember.AttachedMember != null)
                                        {
                                            _membersById.TryRemove(rRoomMember.AttachedMember.MemberId, out _);
                                        }
                                    }

                                    _observer.RemoveSource(x.Member);
                                    _members.Remove(x);
                                    x.SetRemoved();
                                });
                            }

                            if (hasChanges)
                            {
                                // Member already exists - sort, too
                                if (_sortType.Sorts(ATCMeetingClientSortType.RoomMembers))
                                {
                                    _members.Sort(ATCMeetingRoomMember.CompareDefault);
                                }
                            }

                            if (add.IsValueCreated)
                            {
                                add.Value.ForEach(x =>
                                {
                                    x.UpdateSelf(Container.Self);
                                    _membersById.AddOrUpdate(x.MemberId, x, (k, v) =>
                                    {
                                        return x;
                                    });
                                    if (x.AttachedMember != null)
                                    {
                                        _membersById.AddOrUpdate(x.AttachedMember.MemberId, x, (k, v) => x);
                                    }
                                    if (_sortType.Sorts(ATCMeetingClientSortType.RoomMembers))
                                    {
                                        // With sorting on, new members go to their place without
                                        // re-sorting the whole list.
                                        _members.TryAddSorted(x, ATCMeetingRoomMember.CompareDefault);
                                    }
                                    else
                                    {
                                        _members.TryAdd(x);
                                    }
                                    _observer.TryAddSource(x.Member);
                                });
                            }
                            if (remove.IsValueCreated || add.IsValueCreated)
                            {
                                // The presenter is re-resolved because the member it points to may
                                // have arrived or left.
                                UpdatePresenter();
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs after an applied or failed update, but not after a counter skip, which
                // returns before the try block. A queued member flagged removed moves from
                // _members to _membersRemoved, and one no longer flagged moves back, inserted
                // sorted when sorting is on. A member missing from its source list stays where it
                // is.
                if (Container.Client.SupportRoomMembersRemoved)
                {
                    foreach (var m in _membersRemovedChanged.Swap(null))
                    {
                        if (m.IsRemoved && _members.Remove(m))
                        {
                            if (_sortType.Sorts(ATCMeetingClientSortType.RoomMembers))
                            {
                                _membersRemoved.TryAddSorted(m, ATCMeetingRoomMember.CompareDefault);
                            }
                            else
                            {
                                _membersRemoved.TryAdd(m);
                            }
                        }
                        else if (!m.IsRemoved && _membersRemoved.Remove(m))
                        {
                            if (_sortType.Sorts(ATCMeetingClientSortType.RoomMembers))
                            {
                                _members.TryAddSorted(m, ATCMeetingRoomMember.CompareDefault);
                            }
                            else
                            {
                                _members.TryAdd(m);
                            }
                        }
                    }
                }

                Log.TRACE(() => $"Updating room members finished");
            }
        }

        /// <summary>
        /// Queues a member whose removed flag changed for the next UpdateMembers pass. Nothing is
        /// queued unless the client supports removed room members, or when the member is null or
        /// belongs to another room.
        /// </summary>
        internal void AddMemberRemovedChanged(ATCMeetingRoomMember member)
        {
            if (!Container.Client.SupportRoomMembersRemoved)
            {
                return;
            }
            if (member?.Room != this)
            {
                return;
            }
            _membersRemovedChanged.Add(member);
        }

        /// <summary>
        /// With an argument, stores the new presenter id and key; without one, re-resolves the
        /// stored presenter after member changes. Nothing happens until a presenter has been
        /// stored. ScreenSharingPresenter becomes (member, key) only when the id resolves to a
        /// visible room member and the key is non-empty; otherwise it becomes null.
        /// </summary>
        private void UpdatePresenter(ValueTuple<ATGuid, string>? presenter = null)
        {
            lock (_activePresenterLock)
            {
                if (presenter != null)
                {
                    _activePresenter = presenter;
                }
                if (_activePresenter == null)
                {
                    return;
                }

                ValueTuple<ATCMeetingRoomMember, string>? p = null;
                if (TryGetMember(_activePresenter.Value.Item1, out var m) && !string.IsNullOrEmpty(_activePresenter.Value.Item2))
                {
                    p = (m, _activePresenter.Value.Item2);
                }
                AutoSet(p, ScreenSharingPresenterProperty);
            }
        }

        /// <summary>
        /// Runs on the client's event queue when an observed meeting member changes. Removed
        /// members are found too, and the member refreshes from its meeting member, passing null as
        /// DTO. Both lists are re-sorted when it changed and sorting is enabled.
        /// </summary>
        private void UpdateMember(ATGuid memberId)
        {
            if (TryGetMember(memberId, out ATCMeetingRoomMember roomMember, false))
            {
                roomMember.UpdateData(null, out var updated);
                if (updated && _sortType.Sorts(ATCMeetingClientSortType.RoomMembers))
                {
                    _members.Sort(ATCMeetingRoomMember.CompareDefault);
                    _membersRemoved.Sort(ATCMeetingRoomMember.CompareDefault);
                }
            }
        }

        /// <summary>
        /// Tells every live and removed room member which room properties changed; UpdateData uses
        /// it when the room closes.
        /// </summary>
        private void RaiseRoomChanged(params ATPropertyInfo[] properties)
        {
            _members.ForEach(m => m.HandleRoomChanged(properties));
            _membersRemoved.ForEach(m => m.HandleRoomChanged(properties));
        }

        /// <summary>
        /// Recomputes the Can* flags from the self member's capabilities in this room; a closed
        /// room gets false for all eight. Every live and removed room member then updates its
        /// self-dependent state. A null self changes nothing.
        /// </summary>
        internal void UpdateSelf(ATCMeetingMember self)
        {
            if (self == null)
            {
                return;
            }

            using (SuspendPropertyChanged())
            {
                AutoSet(!IsClosed && self.HasAnyCaps(this, ATCMeetingCaps.CanAddMedia), CanAddMediaProperty);
                AutoSet(!IsClosed && self.HasAnyCaps(this, ATCMeetingCaps.CanRemoveMedia), CanRemoveMediaProperty);
                AutoSet(!IsClosed && self.HasAnyCaps(this, ATCMeetingCaps.CanCloseRoom), CanCloseProperty);
                AutoSet(!IsClosed && self.HasAnyCaps(this, ATCMeetingCaps.CanAddMember), CanAddMemberProperty);
                AutoSet(!IsClosed && self.HasAnyCaps(this, ATCMeetingCaps.CanSetSignalsSupported), CanSetSignalsSupportedProperty);
                AutoSet(!IsClosed && self.HasAnyCaps(this, ATCMeetingCaps.CanSetModeratorAudioMute), CanSetModeratorAudioMuteProperty);
                AutoSet(!IsClosed && self.HasAnyCaps(this, ATCMeetingCaps.CanSetModeratorAudioMuteAndLock), CanSetModeratorAudioMuteAndLockProperty);
                AutoSet(!IsClosed && self.HasAnyCaps(this, ATCMeetingCaps.CanSetSettings), CanSetSettingsProperty);
            }

            _members.ForEach(m => m.UpdateSelf(self));
            _membersRemoved.ForEach(m => m.UpdateSelf(self));
        }

        /// <summary>
        /// Keeps the attached-member alias in _membersById in step when a room member's attached
        /// member changes. This only happens for members still indexed under their own id. The old
        /// alias is removed only if it still maps to this room member, and the new alias replaces
        /// any existing mapping. Exceptions are logged and swallowed.
        /// </summary>
        internal void UpdateAttached(ATCMeetingRoomMember roomMember, ATCMeetingMember attachedOld)
        {
            try
            {
                if (!_membersById.ContainsKey(roomMember.MemberId))
                {
                    return;
                }
                if (attachedOld != null)
                {
                    if (_membersById.TryGetValue(attachedOld.MemberId, out var attachedMember) && attachedMember == roomMember)
                    {
                        _membersById.TryRemove(attachedOld.MemberId, out _);
                    }
                }
                var attachedNew = roomMember.AttachedMember;
                if (attachedNew != null)
                {
                    _membersById.AddOrUpdate(attachedNew.MemberId, roomMember, (k, v) => roomMember);
                }
            }
            catch (Exception ex)
            {
                Log.ERROR(ex, a_level: ATLogLevel.Alert);
            }
        }

        /// <summary>
        /// Merges server data into _signalsSupported. Only roles already listed are considered, so
        /// a role missing from the current array is not added. A role whose signal differs takes
        /// the new value and is recorded with old and new signals. With no difference the array
        /// stays as it is; otherwise it is replaced and members of each changed role are notified.
        /// Exceptions are logged and swallowed.
        /// </summary>
        private void UpdateSignalsSupported(ValueTuple<ATCMeetingMemberRole, ATCMeetingMemberSignal>[] signalsSupported = null)
        {
            try
            {
                signalsSupported ??= ATCMeetingRoomDto.SignalSupportedEmpty;
                var l = new List<ValueTuple<ATCMeetingMemberRole, ATCMeetingMemberSignal>>();
                var signalsSupported1 = new List<ValueTuple<ATCMeetingMemberRole, ATCMeetingMemberSignal, ATCMeetingMemberSignal>>();
                foreach (var caps0 in _signalsSupported)
                {
                    // FirstOrDefault yields the default tuple when no entry has the role; the role
                    // comparison below separates that case. Example: a stored (Moderator, Hand)
                    // with incoming (Moderator, Empty) stores Empty and notifies moderators with
                    // Hand and Empty.
                    var caps = signalsSupported.FirstOrDefault(x => x.Item1 == caps0.Item1);
                    if (caps0.Item1 == caps.Item1 && caps0.Item2 != caps.Item2)
                    {
                        l.Add(caps);
                        signalsSupported1.Add((caps.Item1, caps0.Item2, caps.Item2));
                    }
                    else
                    {
                        l.Add(caps0);
                    }
                }

                if (signalsSupported1.Count == 0)
                {
                    return;
                }

                _signalsSupported = l.ToArray();

                foreach (var caps in signalsSupported1)
                {
                    // ToList takes a snapshot of the matching members before any notification is
                    // raised.
                    Members.Where(m => m.Role == caps.Item1).ToList().ForEach(m => m.RaiseSignalsSupportedChanged(caps.Item2, caps.Item3));
                }
            }
            catch (Exception ex)
            {
                Log.ERROR(ex, a_level: ATLogLevel.Alert);
            }
        }

        /// <summary>
        /// Returns the signals supported for the member's role, or the default signal value when
        /// the role is not listed. A null member gives Empty.
        /// </summary>
        internal ATCMeetingMemberSignal GetSignalsSupported(ATCMeetingRoomMember member) => member == null ? ATCMeetingMemberSignal.Empty : _signalsSupported.FirstOrDefault(x => x.Item1 == member.Role).Item2;
        /// <summary>
        /// Keeps one hand-raise entry per member. Any existing entry for the member is removed, and
        /// a new one is inserted in CompareByTime order when the Hand signal's value is non-zero.
        /// Null signals or no Hand entry only remove it. Example: Hand with value 1234 inserts
        /// (member, 1234), and a later call without Hand removes it.
        /// </summary>
        internal void UpdateSignalsActive(ATCMeetingRoomMember member, ValueTuple<ATCMeetingMemberSignal, long>[] signalsActive = null)
        {
            if (member == null)
            {
                return;
            }

            var s = signalsActive?.FirstOrDefault(x => x.Item1 == ATCMeetingMemberSignal.Hand) ?? default;
            _signalsHandActive.RemoveAll(x => x.Item1.MemberId == member.MemberId);
            if (s.Item2 != 0)
            {
                _signalsHandActive.TryAddSorted(Tuple.Create(member, s.Item2), ATCMeetingRoomMember.CompareByTime);
            }
        }

#region Validation

        /// <summary>
        /// A null sequence passes, but a null element throws ArgumentNullException; each element
        /// gets the single-member check.
        /// </summary>
        internal void ThrowValid(IEnumerable<ATCMeetingRoomMember> members)
        {
            if (members == null)
            {
                return;
            }
            foreach (var member in members)
            {
                if (member == null)
                {
                    throw new ArgumentNullException(nameof(members));
                }
                ThrowValid(member);
            }
        }

        /// <summary>
        /// A null member passes. Otherwise the member must name this room as its room and be the
        /// exact instance indexed under its id; members flagged removed count as indexed here.
        /// </summary>
        internal void ThrowValid(ATCMeetingRoomMember member)
        {
            if (member == null)
            {
                return;
            }

            if (member.Room != this)
            {
                throw new ArgumentOutOfRangeException(nameof(member), "Member not owned by this room.");
            }

            if (!TryGetMember(member.MemberId, out var validMember, false) || validMember != member)
            {
                throw new ArgumentOutOfRangeException(nameof(member), "Member is not valid.");
            }
        }

        /// <summary>
        /// The room must still be the instance the container holds under RoomId and, unless
        /// validateNotClosed is false, must not be closed. Remove uses false so closed rooms can be
        /// dropped.
        /// </summary>
        private void ThrowValid(bool validateNotClosed = true)
        {
            if (validateNotClosed && IsClosed)
            {
                throw new InvalidOperationException("Room is closed.");
            }

            if (!Container.TryGetRoom(RoomId, out var room) || room != this)
            {
                throw new InvalidOperationException("Room is not valid.");
            }
        }

#endregion

        /// <summary>
        /// Flags the room removed and stops observing the container and all members.
        /// </summary>
        internal void SetRemoved()
        {
            AutoSet(true, IsRemovedProperty);
            _observer.ClearSource();
        }

        /// <summary>
        /// Delegates to the container and adds a room-level test. A capability counts as granted
        /// when the caller is a visible room member whose room caps contain it, or when the
        /// fallback returns true for it.
        /// </summary>
        internal bool AccessCheck(ATCMeetingMember calledFromMember = null, ATCMeetingCaps? caps = null, Func<ATCMeetingCaps, bool> fallback = null, ATUri allowUser = null, bool throws = true, bool enableSystemAccess = true, [CallerMemberName] string callerMemberName = "") => Container.AccessCheck(calledFromMember, caps, c => (TryGetMember(calledFromMember, out var m) && (m.Caps & c) != 0) || (fallback?.Invoke(c) ?? false), allowUser, throws, enableSystemAccess, callerMemberName);

        /// <summary>
        /// Delegates to the container, supplying the caller's visible room member, or null, for the
        /// moderator decision.
        /// </summary>
        internal bool AccessCheckModerator(ATCMeetingMember calledFromMember = null, Func<bool?> userEnabled = null, bool throws = true, bool enableSystemAccess = true, [CallerMemberName] string callerMemberName = "") => Container.AccessCheckModerator(calledFromMember, userEnabled, () => TryGetMember(calledFromMember, out var m) ? m : null, throws, enableSystemAccess, callerMemberName);

        /// <summary>
        /// A null caller stays null. Otherwise the caller must be valid in the container. When it
        /// is the attached member of a room member, it is replaced by that room member's main
        /// meeting member, so the capability checks and the server request use the main member.
        /// </summary>
        internal void AutoSelectCalledFromMember(ref ATCMeetingMember calledFromMember)
        {
            if (calledFromMember == null)
            {
                return;
            }

            Container.ThrowValid(calledFromMember);
            if (TryGetMember(calledFromMember, out var roomMember) && ReferenceEquals(calledFromMember, roomMember.AttachedMember))
            {
                // Memberprompt calls with own attached caller!
                calledFromMember = roomMember.Member;
            }
        }
    }
}
