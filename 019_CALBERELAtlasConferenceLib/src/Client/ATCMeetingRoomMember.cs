using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.ConferenceLib.Client
{
    /// <summary>
    /// Container room member.
    /// </summary>
    public sealed class ATCMeetingRoomMember : ATPropertyChangedBase, IATExtensibleObject<ATCMeetingRoomMember>, IExtensibleObject<ATCMeetingRoomMember>
    {
        #region Members

        /// <summary>
        /// <see cref="AccessibleTimes"/>
        /// </summary>
        public static readonly ATPropertyInfo AccessibleTimesProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.AccessibleTimes);

        /// <summary>
        /// Source: <see cref="P:CALBEREL.Atlas.ConferenceLib.Connection.ATCMeetingMemberDto.UserId"/>
        /// 
        /// Concurrency: Thread-Safety is given
        /// - Owner thread access only
        /// - .NET & WCF: atomic assignment reference type
        /// </summary>
        public static readonly ATPropertyInfo UserIdProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.UserId);

        /// <summary>
        /// Source: <see cref="P:CALBEREL.Atlas.ConferenceLib.Connection.ATCMeetingMemberDto.DisplayName"/>
        /// 
        /// Concurrency: Thread-Safety is given
        /// - Owner thread access only
        /// - .NET & WCF: atomic assignment reference type
        /// </summary>
        public static readonly ATPropertyInfo DisplayNameProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.DisplayName);

        /// <summary>
        /// Source: <see cref="P:CALBEREL.Atlas.ConferenceLib.Connection.ATCMeetingMemberDto.Role"/>
        /// 
        /// Concurrency: Thread-Safety is given
        /// - Owner thread access only
        /// - .NET & WCF: atomic assignment reference type
        /// </summary>
        public static readonly ATPropertyInfo RoleProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.Role);

        /// <summary>
        /// <see cref="AttachedMember"/>
        /// </summary>
        public static readonly ATPropertyInfo AttachedMemberProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.AttachedMember);

        /// <summary>
        /// Source: <see cref="P:CALBEREL.Atlas.ConferenceLib.Connection.ATCMeetingMemberDto.Flags"/>
        /// 
        /// Concurrency: Thread-Safety is given
        /// - Owner thread access only
        /// - .NET & WCF: atomic assignment reference type
        /// </summary>
        public static readonly ATPropertyInfo FlagsProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.Flags);

        /// <summary>
        /// Source: <see cref="P:CALBEREL.Atlas.ConferenceLib.Connection.ATCMeetingMemberDto.Caps"/>
        /// 
        /// Concurrency: Thread-Safety is given
        /// - Owner thread access only
        /// - .NET & WCF: atomic assignment reference type
        /// </summary>
        public static readonly ATPropertyInfo CapsProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.Caps);

        /// <summary>
        /// Source: <see cref="P:CALBEREL.Atlas.ConferenceLib.Connection.ATCMeetingMemberDto.IsCollapsed"/>
        /// 
        /// Concurrency: Thread-Safety is given
        /// - Owner thread access only
        /// - .NET & WCF: atomic assignment reference type
        /// </summary>
        public static readonly ATPropertyInfo IsCollapsedProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.IsCollapsed);

        /// <summary>
        /// <see cref="CanRemoveMember"/>
        /// </summary>
        public static readonly ATPropertyInfo CanRemoveMemberProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.CanRemoveMember);

        /// <summary>
        /// <see cref="CanAddMember"/>
        /// </summary>
        public static readonly ATPropertyInfo CanAddMemberProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.CanAddMember);

        /// <summary>
        /// Source: <see cref="P:CALBEREL.Atlas.ConferenceLib.Connection.ATCMeetingMemberDto.IsRemoved"/>
        /// 
        /// Concurrency: Thread-Safety is given
        /// - Owner thread access only
        /// - .NET & WCF: atomic assignment reference type
        /// </summary>
        public static readonly ATPropertyInfo IsRemovedProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.IsRemoved);

        /// <summary>
        /// Source: <see cref="P:CALBEREL.Atlas.ConferenceLib.Connection.ATCMeetingMemberDto.MediaIdAudioVideo"/>
        /// 
        /// Concurrency: Thread-Safety is given
        /// - Owner thread access only
        /// - .NET & WCF: atomic assignment reference type
        /// </summary>
        public static readonly ATPropertyInfo MediaIdAudioVideoProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.MediaIdAudioVideo);

        /// <summary>
        /// Source: <see cref="P:CALBEREL.Atlas.ConferenceLib.Connection.ATCMeetingMemberDto.MediaIdScreenSharing"/>
        /// 
        /// Concurrency: Thread-Safety is given
        /// - Owner thread access only
        /// - .NET & WCF: atomic assignment reference type
        /// </summary>
        public static readonly ATPropertyInfo MediaIdScreenSharingProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.MediaIdScreenSharing);

        /// <summary>
        /// Source: <see cref="P:CALBEREL.Atlas.ConferenceLib.Connection.ATCMeetingMemberDto.MediaIdChat"/>
        /// 
        /// Concurrency: Thread-Safety is given
        /// - Owner thread access only
        /// - .NET & WCF: atomic assignment reference type
        /// </summary>
        public static readonly ATPropertyInfo MediaIdChatProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.MediaIdChat);

        /// <summary>
        /// <see cref="ScreenSharingState"/>
        /// </summary>
        public static readonly ATPropertyInfo ScreenSharingStateProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.ScreenSharingState);

        /// <summary>
        /// <see cref="SignalsSupported"/>
        /// </summary>
        public static readonly ATPropertyInfo SignalsSupportedProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.SignalsSupported);

        /// <summary>
        /// <see cref="SignalsActive"/>
        /// </summary>
        public static readonly ATPropertyInfo SignalsActiveProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.SignalsActive);

        /// <summary>
        /// <see cref="ATCMeetingMemberDto.AudioMuteState"/>
        /// </summary>
        public static readonly ATPropertyInfo AudioMuteStateProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.AudioMuteState);

        /// <summary>
        /// <see cref="CanSetAudioMute"/>
        /// </summary>
        public static readonly ATPropertyInfo CanSetAudioMuteProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.CanSetAudioMute);

        /// <summary>
        /// <see cref="CanShareScreen"/>
        /// </summary>
        public static readonly ATPropertyInfo CanShareScreenProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.CanShareScreen);

        /// <summary>
        /// <see cref="CanSetCollapsed"/>
        /// </summary>
        public static readonly ATPropertyInfo CanSetCollapsedProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.CanSetCollapsed);

        /// <summary>
        /// <see cref="CanSetHasActiveUI"/>
        /// </summary>
        public static readonly ATPropertyInfo CanSetHasActiveUIProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.CanSetHasActiveUI);

        /// <summary>
        /// <see cref="CanSetRole"/>
        /// </summary>
        public static readonly ATPropertyInfo CanSetRoleProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.CanSetRole);

        /// <summary>
        /// <see cref="HasActiveUI"/>
        /// </summary>
        public static readonly ATPropertyInfo HasActiveUIProperty = ATPropertyInfo.Create<ATCMeetingRoomMember>(c => c.HasActiveUI);

        /// <summary>
        /// Sorting default to sort online members first.
        /// </summary>
        public static readonly IComparer<ATCMeetingRoomMember> CompareDefault = new Comparer();

        /// <summary>
        /// Sorting for roster
        /// </summary>
        internal static readonly IComparer<Tuple<ATCMeetingRoomMember, long>> CompareByTime = new ComparerByTime();

        private readonly IATLog Log;
        private readonly string _logSource;
        /// <summary>
        /// Reset template for UpdateData(null). UpdateData rewrites its fields whenever a real
        /// update arrives.
        /// </summary>
        private readonly ATCMeetingMemberDto _dataUnset;

        /// <summary>
        /// Holds the raw caps from the last update. Caps may have CanSetMemberAudioMute masked out.
        /// </summary>
        private ATCMeetingCaps _internalActiveCaps;
        /// <summary>
        /// Thread-safe because GetActiveUI may read while UpdateData swaps the whole set.
        /// </summary>
        private readonly ATThreadSafeList<string> _activeUIKeys = new ATThreadSafeList<string>();
        private IExtensionCollection<ATCMeetingRoomMember> _extensions;
        #endregion

        #region Constructor/Destructor
        internal ATCMeetingRoomMember(ATCMeetingRoom room, ATCMeetingMember member,
            CALBEREL.Atlas.ConferenceLib.Connection.ATCMeetingMemberDto data = null, IATLog log = null)
        {
            Room = room ?? throw new ArgumentNullException(nameof(room));
            Member = member ?? throw new ArgumentNullException(nameof(member));
            // MemberId comes from Member, so this check can only run after Member has been
            // assigned.
            if (MemberId.IsEmptyGuid)
            {
                throw new ArgumentOutOfRangeException(nameof(data), "MemberId is empty.");
            }
            Container = Room.Container;
            Client = Container.Client;

            // prepare
            AutoSet(data?.AccessibleTimes.ConvertToClient(room, ((ATCMeetingMemberFlags?)data.Flags & ATCMeetingMemberFlags.RemovedFromRoom) != 0), AccessibleTimesProperty);

            // initialize
            _logSource = $"{GetType().Name}({MemberId})";
            Log = new ATLogSourceHelper(log, () => _logSource);
            // _dataUnset is the reset source for UpdateData(null). It can be built only after
            // MemberId has passed the empty check. UpdateData rewrites its fields later.
            _dataUnset = ATCMeetingMemberDto.FromId(MemberId, true); // note: IsCollapsed is a setting of the requestor

            // Runs a full update even when data is null. The members of _dataUnset then apply the
            // Member fallbacks.
            UpdateData(data, out bool _);
        }
        #endregion

        #region Access
        /// <summary>
        /// Reference to the Client.
        /// </summary>
        public ATCMeetingClient Client { get; }

        /// <summary>
        /// Reference to the Container.
        /// </summary>
        public ATCMeetingContainer Container { get; }

        /// <summary>
        /// Reference to the Room.
        /// </summary>
        public ATCMeetingRoom Room { get; }

        /// <summary>
        /// Reference to the meeting member.
        /// </summary>
        public ATCMeetingMember Member { get; }

        /// <summary>
        /// Room member's ID. Equal to Member.MemberId.
        /// </summary>
        public ATGuid MemberId => Member.MemberId;

        /// <summary>
        /// True if member represents client self.
        /// </summary>
        public bool IsSelf => Member.IsSelf;
        #endregion

        #region UserId
        /// <summary>
        /// Shortcut for Member.UserId. Note: recommended to use UserId instead on conference client side
        /// </summary>
        [ATSupportPropertyChanged]
        public ATUri UserId => AutoGet(ATUri.Empty);
        #endregion

        #region DisplayName
        /// <summary>
        /// Shortcut for Member.DisplayName. Note: member's display name has always precedence!
        /// </summary>
        [ATSupportPropertyChanged]
        public string DisplayName => AutoGet(string.Empty);
        #endregion

        #region Role
        /// <summary>
        /// Shortcut for Member.Role
        /// </summary>
        [ATSupportPropertyChanged]
        public ATCMeetingMemberRole Role => AutoGet(ATCMeetingMemberRole.None);
        #endregion

        #region Flags
        /// <summary>
        /// Shortcut for Member.Flags
        /// </summary>
        [ATSupportPropertyChanged]
        public ATCMeetingMemberFlags Flags => AutoGet(ATCMeetingMemberFlags.Empty);
        #endregion
        #region Caps
        /// <summary>
        /// Shortcut for Member.Caps
        /// </summary>
        [ATSupportPropertyChanged]
        public ATCMeetingCaps Caps => AutoGet(ATCMeetingCaps.Empty);
        #endregion

        #region IsCollapsed / CanSetCollapsed
        /// <summary>
        /// True if member UI is collapsed.
        /// </summary>
        [ATSupportPropertyChanged]
        public bool IsCollapsed => AutoGet(false);

        /// <summary>
        /// True if client can call SetCollapsedAsync.
        /// </summary>
        [ATSupportPropertyChanged]
        public bool CanSetCollapsed => AutoGet(false);

        /// <summary>
        /// Collapse (minimize).
        /// </summary>
        /// <param name="calledFromMember">Optional. Needed only in some cases.</param>
        public async Task SetCollapsedAsync(bool collapsed = true, ATCMeetingMember calledFromMember = null)
        {
            try
            {
                ThrowValid();
                Room.AutoSelectCalledFromMember(ref calledFromMember);
                // The member's own user may change its collapsed state without extra caps.
                Room.AccessCheck(calledFromMember, allowUser: UserId);
                var result = await Client.Service.SetMemberDataAsync(Room.MeetingId,
                    new[]
                    {
                        new ATCMeetingMemberDto
                        {
                            // Only Id and IsCollapsed are set, so the request changes nothing
                            // else. IsCollapsed is a setting of the requestor.
                            Id = MemberId,
                            IsCollapsed = collapsed,
                        }
                    }, new[] { Room.RoomId }, calledFromMember?.MemberId).ContinueWithThreadPool();
                result.ValidateRoomMember0();
                await Client.UpdateDataAsync(result).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
                throw;
            }
        }
        #endregion

        #region HasActiveUI / ActiveUIKeys / CanSetHasActiveUI
        /// <summary>
        /// True if this member has some UI for this room active
        /// </summary>
        [ATSupportPropertyChanged]
        public bool HasActiveUI => AutoGet(false);

        /// <summary>
        /// True if client can call SetHasActiveUI.
        /// </summary>
        [ATSupportPropertyChanged]
        public bool CanSetHasActiveUI => AutoGet(false);

        /// <summary>
        /// Get whether the given UI key is active
        /// </summary>
        /// <param name="key">ui key to look up</param>
        /// <returns>true if the given key is active, false if not present or empty</returns>
        public bool GetActiveUI(string key)
        {
            // Null, empty or whitespace keys are never active.
            if (string.IsNullOrWhiteSpace(key))
            {
                return false;
            }
            return _activeUIKeys.Contains(key.Trim());
        }

        /// <summary>
        /// Set or reset an active UI key for this room.
        /// </summary>
        /// <param name="active">true to set, false to reset the key</param>
        /// <param name="key">unique ui key (e.g. per dialog instance)</param>
        public async Task SetHasActiveUI(bool active, string key, ATCMeetingMember calledFromMember = null)
        {
            // A whitespace-only key counts as missing.
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            try
            {
                ThrowValid();
                Room.AutoSelectCalledFromMember(ref calledFromMember);
                // The key change travels in the room options. The member entry carries only the
                // Id.
                var options = new ATCMeetingOptionsDto
                {
                    Id = Room.RoomId,
                    Type = ATCMeetingOptionType.Room,
                    SetUIKeys = new[] { (value: active, key: key.Trim(), calledFromMember: default(ATGuid?)) },
                };
                var result = await Client.Service.SetMemberDataAsync(Room.MeetingId,
                    new[]
                    {
                        new ATCMeetingMemberDto { Id = MemberId }
                    }, new[] { Room.RoomId }, calledFromMember?.MemberId,
                    options.ToOptions()).ContinueWithThreadPool();
                result.ValidateRoomMember0();
                await Client.UpdateDataAsync(result).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
                throw;
            }
        }
        #endregion

        #region Actions on member
        /// <summary>
        /// True if member is removed. No connection to media and spectators-only access when not removed.
        /// </summary>
        [ATSupportPropertyChanged]
        public bool IsRemoved => AutoGet(false);

        /// <summary>
        /// True if client can call RemoveMemberAsync.
        /// 
        /// Premisses:
        /// - not closed
        /// - not removed
        /// - has CanRemoveMemeber for all room
        /// - not same member
        /// </summary>
        [ATSupportPropertyChanged]
        public bool CanRemoveMember => AutoGet(false);

        /// <summary>
        /// Removes the room member from this room and optionally from the conference container (Option.RemoveMemberFromContainer).
        /// Member will remain visible on client(s).
        /// 
        /// Master has always caps and is never listed as a removed room member!
        /// </summary>
        /// <param name="calledFromMember">Optional. Needed only in some cases.</param>
        /// <param name="removeFromContainer">Remove also from container</param>
        /// <param name="moreMembers">Can be used for bulk actions for room constraints</param>
        public async Task RemoveMemberAsync(ATCMeetingMember calledFromMember = null, bool removeFromContainer = false, params ATCMeetingRoomMember[] moreMembers)
        {
            try
            {
                ThrowValid(true);
                // ThrowValid(true) lets removed members through so this check can report them with
                // its own message. It covers the extra members as well.
                if (IsRemoved || moreMembers.Any(x => x.IsRemoved))
                {
                    throw new InvalidOperationException("Member is already removed");
                }
                Room.AutoSelectCalledFromMember(ref calledFromMember);
                Room.ThrowValid(moreMembers);
                // The capability check runs through Room, with CanRemoveMember as the fallback.
                Room.AccessCheck(calledFromMember, caps: ATCMeetingCaps.CanRemoveMember, fallback: c => CanRemoveMember);
                var members = new List<ATGuid>() { MemberId };
                // This member always goes first. Copies of it in moreMembers are skipped.
                members.AddRange(moreMembers.Where(m => m.MemberId != MemberId).Select(m => m.MemberId));

                var options = new Lazy<List<ATCMeetingOptionsDto>>();
                // The option objects are only created when the members should also leave the
                // container.
                if (removeFromContainer)
                {
                    members.ForEach(x => options.Value.Add(new ATCMeetingOptionsDto
                    {
                        Id = x,
                        Type = ATCMeetingOptionType.Member,
                        RemoveMemberFromContainer = true,
                    }));
                }

                // request
                var result = await Client.Service.RemoveMembersAsync(Container.MeetingId, members.ToArray(), new[] { Room.RoomId },
                    calledFromMember?.MemberId, options.ToOptions()).ContinueWithThreadPool();
                // A single member is validated as a room member result, a bulk call as a room
                // result.
                if (members.Count == 1)
                {
                    result.ValidateRoomMember0();
                }
                else
                {
                    result.ValidateRoom0();
                }
                await Client.UpdateDataAsync(result).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
                throw;
            }
        }

        /// <summary>
        /// True if client can call AddMemberAsync.
        /// 
        /// Premisses:
        /// - not closed
        /// - is removed
        /// - has CanAddMemeber for all room
        /// - not same member
        /// </summary>
        [ATSupportPropertyChanged]
        public bool CanAddMember => AutoGet(false);

        /// <summary>
        /// Adds the member to the container if needed and room.
        /// </summary>
        /// <param name="calledFromMember">Optional. Needed only in some cases.</param>
        public async Task AddMemberAsync(ATCMeetingMember calledFromMember = null)
        {
            try
            {
                // The member has to be removed to be added, so the removed check in ThrowValid is
                // skipped.
                ThrowValid(true);
                if (!IsRemoved)
                {
                    throw new InvalidOperationException("Member is not removed");
                }
                Room.AutoSelectCalledFromMember(ref calledFromMember);
                Room.AccessCheck(calledFromMember, caps: ATCMeetingCaps.CanAddMember, fallback: c => CanAddMember);
                var member = new List<ATGuid>() { MemberId };
                var options = new Lazy<List<ATCMeetingOptionsDto>>();

                var result = await Client.Service.AddMembersAsync(Container.MeetingId, member.Select(m => ATCMeetingMemberDto.FromId(m, false))
                    .ToArray(), new[] { Room.RoomId }, calledFromMember?.MemberId, options.ToOptions()).ContinueWithThreadPool();
                if (member.Count == 1)
                {
                    result.ValidateRoomMember0();
                }
                else
                {
                    result.ValidateRoom0();
                }
                await Client.UpdateDataAsync(result).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
                throw;
            }
        }
        #endregion

        #region Attached Member
        /// <summary>
        /// Member to which member is attached. Null if not attached.
        /// 
        /// Fx Regie: audio only member to team member
        /// </summary>
        [ATSupportPropertyChanged]
        public ATCMeetingMember AttachedMember => AutoGet((ATCMeetingMember)null);

        /// <summary>
        /// Attach the audio-only member to a room member.
        /// </summary>
        public async Task AttachMemberAsync(ATCMeetingMember member, ATCMeetingMember calledFromMember = null)
        {
            if (member == null)
            {
                throw new ArgumentNullException(nameof(member));
            }
            try
            {
                // The argument checks run before ThrowValid. Only External members can be
                // attached, and only to a room member that has none yet.
                if (member.Role != ATCMeetingMemberRole.External)
                {
                    throw new ArgumentException("Member to attach needs role 'External'.", nameof(member));
                }
                if (AttachedMember != null)
                {
                    throw new InvalidOperationException("Member is already attached. Detach first!");
                }
                ThrowValid();
                Container.ThrowValid(member);
                Room.AutoSelectCalledFromMember(ref calledFromMember);
                Room.AccessCheck(calledFromMember, caps: ATCMeetingCaps.CanAttachDetachMember,
                    fallback: c => Container.Self.HasAnyCaps(c));
                var result = await Client.Service.SetMemberDataAsync(Room.MeetingId,
                    new[]
                    {
                        new ATCMeetingMemberDto { Id = MemberId, AttachedMemberId = member.MemberId }
                    }, new[] { Room.RoomId }, calledFromMember?.MemberId).ContinueWithThreadPool();
                result.ValidateRoomMember0();
                await Client.UpdateDataAsync(result).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
                throw;
            }
        }

        /// <summary>
        /// Detach an audio only member from attached member.
        /// </summary>
        public async Task DetachMemberAsync(ATCMeetingMember calledFromMember = null)
        {
            try
            {
                // Detaching without an attached member is rejected before any request is made.
                if (AttachedMember == null)
                {
                    throw new InvalidOperationException("Member is not attached.");
                }
                ThrowValid();
                Room.AutoSelectCalledFromMember(ref calledFromMember);
                Room.AccessCheck(calledFromMember, caps: ATCMeetingCaps.CanAttachDetachMember,
                    fallback: c => Container.Self.HasAnyCaps(c));
                var result = await Client.Service.SetMemberDataAsync(Room.MeetingId,
                    new[]
                    {
                        new ATCMeetingMemberDto { Id = MemberId, AttachedMemberId = ATGuid.Empty }
                    }, new[] { Room.RoomId }, calledFromMember?.MemberId).ContinueWithThreadPool();
                result.ValidateRoomMember0();
                await Client.UpdateDataAsync(result).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
                throw;
            }
        }
        #endregion

        #region Role

        /// <summary>
        /// True if client can call SetRoleAsync.
        /// 
        /// Premisses:
        /// - not closed
        /// - not removed
        /// - has CanSetRoleAsync for all room
        /// - not same member (SetRoleToMemberAsync checks this)
        /// </summary>
        [ATSupportPropertyChanged]
        public bool CanSetRole => AutoGet(false);

        /// <summary>
        /// Updates the role of this and optional more members.
        ///  
        /// Access Check (examples):
        ///  MASTER -> A:ORGANIZER -> B:PARTICIPANT
        ///                        -> C:SPECTATOR
        ///
        ///  MASTER can change role based on:
        ///   - for C:SPECTATOR to any other
        ///   - for/to B:PARTICIPANT
        ///   - for/to A:ORGANIZER needs a second MASTER
        ///
        ///   A is allowed to switch C to B, but not back and no A <-> A
        /// </summary>
        /// <param name="role">new role for these member(s)</param>
        /// <param name="calledFromMember">Optional. Needed only in some cases.</param>
        /// <param name="moreMembers">Can be used for bulk actions for room constraints</param>
        public async Task SetRoleAsync(ATCMeetingMemberRole role,
            ATCMeetingMember calledFromMember = null, params ATCMeetingRoomMember[] moreMembers)
        {
            try
            {
                ThrowValid();
                Room.AutoSelectCalledFromMember(ref calledFromMember);
                Room.ThrowValid(moreMembers);
                Room.AccessCheck(calledFromMember, caps: ATCMeetingCaps.CanSetRole, fallback: c => CanSetRole);

                var members = new List<ATCMeetingMemberDto> { new ATCMeetingMemberDto { Id = MemberId, Role = role } };
                // Copies of this member in moreMembers are skipped. Every member gets the same
                // role.
                members.AddRange(moreMembers.Where(m => m.MemberId != MemberId)
                    .Select(m => new ATCMeetingMemberDto { Id = m.MemberId, Role = role }));
                var result = await Client.Service.SetRoomMemberDataAsync(Container.MeetingId, members.ToArray(),
                    new[] { Room.RoomId }, calledFromMember?.MemberId).ContinueWithThreadPool();
                // Role changes go through SetRoomMemberDataAsync, and the result is validated as a
                // member result.
                result.ValidateMember0();
                await Client.UpdateDataAsync(result).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
                throw;
            }
        }
        #endregion

        #region AccessibleTime
        /// <summary>
        /// Note: Empty == Calculated from room 
        /// </summary>
        public DateTime StartedTime
        {
            get
            {
                var a = AccessibleTimes;
                if (a != null && a.Length > 0)
                {
                    // The first interval's start is used. Without intervals the room's start
                    // applies, or default(DateTime) if the room has none either.
                    return a[0].startTime;
                }
                return Room.StartedTime.GetValueOrDefault();
            }
        }
        /// <summary>
        /// Note: Empty == Calculated from room 
        /// </summary>
        public DateTime EndedTime
        {
            get
            {
                var a = AccessibleTimes;
                if (a != null && a.Length > 0)
                {
                    // The last interval's end is used, which relies on the intervals being in time
                    // order. For example, the intervals [(9:00, 10:00), (11:00, 12:00)] give
                    // 12:00.
                    return a.Last().endTime;
                }
                return Room.ClosedTime.GetValueOrDefault();
            }
        }

        /// <summary>
        /// List of (startTime, endTime ) access times. 
        /// First: - Participants/Organizers: startTime= invitation time & endTime = registered
        ///        - Spectators: startTime & endTime = registered
        /// </summary>
        [ATSupportPropertyChanged]
        public (DateTime startTime, DateTime endTime)[] AccessibleTimes => AutoGet(default((DateTime startTime, DateTime endTime)[]));

        #endregion

        #region Media IDs
        /// <summary>
        /// Media ID for audio/video. Null if not set.
        /// </summary>
        [ATSupportPropertyChanged]
        public ATGuid? MediaIdAudioVideo => AutoGet((ATGuid?)null);

        [ATSupportPropertyChanged]
        public ATUri MediaIdChat => AutoGet((ATUri)null);

        [ATSupportPropertyChanged]
        public (ATUri MediaId, string[] ConnectionKeys)? MediaIdScreenSharing => AutoGet(default((ATUri MediaId, string[] ConnectionKeys)?));

        #region ScreenSharingState / CanShareScreen  
        /// <summary>
        /// True if client can share his screen in this meeting.
        /// </summary>
        [ATSupportPropertyChanged]
        public bool CanShareScreen => AutoGet(false);

        /// <summary>
        /// True if ScreenSharing is not disabled. Also used to render access on client.
        /// </summary>
        [ATSupportPropertyChanged]
        public ATCMeetingScreenSharingMemberState ScreenSharingState => AutoGet(ATCMeetingScreenSharingMemberState.Disabled);

        #endregion //ScreenSharingState / CanShareScreen
        #endregion //Media IDs

        #region Signals
        /// <summary>
        /// Supported signals
        /// </summary>
        [ATSupportPropertyChanged]
        public ATCMeetingMemberSignal SignalsSupported => Room.GetSignalsSupported(this);

        /// <summary>
        /// Optional information about active signals.
        /// </summary>
        [ATSupportPropertyChanged]
        public ATCMeetingMemberSignal SignalsActive => AutoGet(ATCMeetingMemberSignal.Empty);

        /// <summary>
        /// Set new signals.
        /// </summary>
        /// <param name="signalsAdd">New signals to add, signalsAdd and signalsRemove needs to be distinct</param>
        /// <param name="signalsRemove">New signals to remove, signalsAdd and signalsRemove needs to be distinct</param>
        public async Task SetSignalsAsync(ATCMeetingMemberSignal signalsAdd = ATCMeetingMemberSignal.Empty,
            ATCMeetingMemberSignal signalsRemove = ATCMeetingMemberSignal.Empty, ATCMeetingMember calledFromMember = null)
        {
            // A call with nothing to add or remove returns without validation and without a
            // request.
            if ((signalsAdd | signalsRemove) == 0)
            {
                return;
            }
            try
            {
                // A bit in both sets is rejected. This is why the else-if order below never has to
                // decide between adding and removing.
                if ((signalsAdd & signalsRemove) != 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(signalsRemove));
                }
                // signalsAdd must be a subset of SignalsSupported. For example, supported 3 with
                // add 4 throws. Removal is not checked against support.
                if (signalsAdd != (signalsAdd & SignalsSupported))
                {
                    throw new ArgumentOutOfRangeException(nameof(signalsAdd));
                }
                ThrowValid();
                Room.AutoSelectCalledFromMember(ref calledFromMember);
                Room.AccessCheck(calledFromMember, allowUser: UserId);
                var signals = new List<(ATCMeetingMemberSignal signal, long value)>();
                // Only single-bit enum values are sent, so combined named values never produce
                // duplicate entries. Each bit in signalsAdd becomes (flag, 1) and each bit in
                // signalsRemove becomes (flag, 0).
                foreach (ATCMeetingMemberSignal signalFlag in Enum.GetValues(typeof(ATCMeetingMemberSignal)))
                {
                    if (signalFlag.IsOnlyOneBitSet())
                    {
                        if ((signalsAdd & signalFlag) != 0)
                        {
                            signals.Add((signalFlag, 1));
                        }
                        else if ((signalsRemove & signalFlag) != 0)
                        {
                            signals.Add((signalFlag, 0));
                        }
                    }
                }
                var result = await Client.Service.SetMemberDataAsync(Room.MeetingId,
                    new[]
                    {
                        new ATCMeetingMemberDto { Id = MemberId, SignalsActive = signals.ToArray() },
                    }, new[] { Room.RoomId }, calledFromMember?.MemberId).ContinueWithThreadPool();
                result.ValidateRoomMember0();
                await Client.UpdateDataAsync(result).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
                throw;
            }
        }
        #endregion

        #region AudioMute
        /// <summary>
        /// Note: AudioMuteState != Unmuted and Null != true equals "request mute" member is asked so to notify
        /// client and to let them decide if change can be applied.
        /// </summary>
        [ATSupportPropertyChanged]
        public (bool? mutedRequested, ATCMeetingAudioMuteMemberState state) AudioMuteState =>
            AutoGet((mutedRequested: (bool?)null, state: ATCMeetingAudioMuteMemberState.Unmuted));

        /// <summary>
        /// True if client can call CanSetAudioMuteAsync.
        /// 
        /// Premisses:
        /// - A:Organizer or C:Master
        /// - not closed
        /// - not AudioMuteState.state = "Muted"
        /// - has caps
        /// </summary>
        [ATSupportPropertyChanged]
        public bool CanSetAudioMute => AutoGet(false);

        /// <summary>
        /// Request a audio mute state.
        /// </summary>
        /// <param name="muted">true for "mute", false for "unmute"</param>
        /// <param name="calledFromMember">Optional. Needed only in some cases.</param>
        public async Task SetAudioMuteAsync(bool muted, ATCMeetingMember calledFromMember = null)
        {
            try
            {
                ThrowValid();

                Room.AutoSelectCalledFromMember(ref calledFromMember);
                // The check is the container moderator check. CanSetAudioMute serves as the
                // user-level permission.
                Container.AccessCheckModerator(calledFromMember, userEnabled: () => CanSetAudioMute);

                var result = await Client.Service.SetMemberDataAsync(Room.MeetingId,
                    new[]
                    {
                        new ATCMeetingMemberDto { Id = MemberId, AudioMuteState = (mutedRequested: (bool?)null, state: muted ? ATCMeetingAudioMuteMemberState.Muted : ATCMeetingAudioMuteMemberState.Unmuted) }
                    }, new[] { Room.RoomId }, calledFromMember?.MemberId).ContinueWithThreadPool();
                result.ValidateRoomMember0();
                await Client.UpdateDataAsync(result).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
                throw;
            }
        }
        #endregion

        #region Misc
        public override string ToString()
        {
            return ToString(true);
        }

        /// <summary>
        /// Note: Using direct member access instead of member without lock -> no modification possible and
        /// IDLogger based is simple, because I can use member's ToString directly!
        /// </summary>
        /// <param name="withStateInfo"></param>
        public string ToString(bool withStateInfo)
        {
            if (withStateInfo)
            {
                // Only the self member shows the collapsed state.
                if (IsSelf) // no microphone muting for self!
                {
                    return $"{Room.ToString(false)}.{_logSource}: name={DisplayName} userId={UserId}, collapsed={IsCollapsed}, removed={IsRemoved}, role={Role:F}, hasAttachedMember={AttachedMember != null}";
                }
                return $"{Room.ToString(false)}.{_logSource}: name={DisplayName} userId={UserId}, removed={IsRemoved}, role={Role:F}, hasAttachedMember={AttachedMember != null}";
            }
            // Without state info only the log source is returned, for example
            // "ATCMeetingRoomMember(<MemberId>)".
            return _logSource;
        }
        #endregion

        #region IExtensibleObject<ATCMeetingRoomMember>

        public IExtensionCollection<ATCMeetingRoomMember> Extensions
        {
            get
            {
                if (_extensions == null)
                {
                    // Concurrent first readers all get the same collection. A losing instance is
                    // discarded.
                    Interlocked.CompareExchange(ref _extensions, new ExtensionCollection<ATCMeetingRoomMember>(this), null);
                }
                return _extensions;
            }
        }

        /// <summary>
        /// Does not create the collection, unlike Extensions.
        /// </summary>
        public bool HasExtensions => _extensions?.Count > 0;

        public void ClearExtensions()
        {
            _extensions?.Clear();
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Update Member from Container.UpdateData
        /// </summary>
        internal void UpdateData(ATCMeetingMemberDto data, out bool sortKeysChanged)
        {
            sortKeysChanged = false;
            // A null update means a reset. Only the fields that _dataUnset still carries are
            // re-derived.
            if (data == null)
            {
                data = _dataUnset;
            }
            // Data for another member is rejected before any property changes.
            if (data.Id != MemberId)
            {
                throw new ArgumentException($"Invalid MemberId {data.Id} to update {this}.", nameof(data));
            }
            Log.TRACE(() => $"Updating room member...");
            // All property changes of one update are raised together once the suspend scope ends.
            using (SuspendPropertyChanged())
            {
                bool changeRaiseRoomline = false;
                bool anyIsUpdated = false;
                bool hasDefault;
                if (data.UserId.HasValue)
                {
                    hasDefault = false;
                    AutoSet(data.UserId.GetOptionalValueNotNullOrDefault(() => { hasDefault = true; return Member.UserId; }), UserIdProperty);
                    if (!ReferenceEquals(data, _dataUnset))
                    {
                        // When the update left UserId unset, the value falls back to Member and
                        // _dataUnset is marked unset, so a later UpdateData(null) reads it from
                        // Member again. Otherwise _dataUnset's entry is cleared, so a reset leaves
                        // the field alone. The ReferenceEquals guard stops a reset from rewriting
                        // _dataUnset while it is being applied.
                        _dataUnset.UserId = hasDefault ? ATOptionalExtensions.OptionalUnsetNullable(ATUri.Empty) : null;
                    }
                }
                if (data.Role != null)
                {
                    hasDefault = false;
                    if (AutoSet(data.Role.GetOptionalValueNotNullOrDefault(() => { hasDefault = true; return Member.Role; }), RoleProperty))
                    {
                        // Role and DisplayName are sort keys of CompareDefault and part of
                        // ToString, so both outputs are flagged as changed.
                        sortKeysChanged = changeRaiseRoomline = true;
                    }
                    if (!ReferenceEquals(data, _dataUnset))
                    {
                        // The same fallback bookkeeping as for UserId, here for Role.
                        _dataUnset.Role = hasDefault ? ATOptionalExtensions.OptionalUnsetNullable(ATCMeetingMemberRole.None) : null;
                    }
                }
                if (data.DisplayName.HasValue)
                {
                    hasDefault = false;
                    if (AutoSet(data.DisplayName.GetOptionalValueNotNullOrDefault(() => { hasDefault = true; return Member.DisplayName; }),
                        DisplayNameProperty))
                    {
                        sortKeysChanged = changeRaiseRoomline = true;
                    }
                    if (!ReferenceEquals(data, _dataUnset))
                    {
                        // The same fallback bookkeeping as for UserId, here for DisplayName.
                        _dataUnset.DisplayName = hasDefault ? ATOptionalExtensions.OptionalUnsetNullable(string.Empty) : null;
                    }
                }
                if (data.Flags != null)
                {
                    hasDefault = false;
                    AutoSet(data.Flags.GetOptionalValueNotNullOrDefault(() => { hasDefault = true; return Member.Flags; }), FlagsProperty);
                    if (!ReferenceEquals(data, _dataUnset))
                    {
                        // The same fallback bookkeeping as for UserId, here for Flags.
                        _dataUnset.Flags = hasDefault ? ATOptionalExtensions.OptionalUnsetNullable(ATCMeetingMemberFlags.Empty) : null;
                    }
                    // IsRemoved is derived from the RemovedFromRoom flag. It must be updated
                    // before the caps, media and AccessibleTimes blocks below, because
                    // CanShareScreen and ConvertToClient read the new IsRemoved.
                    if (AutoSet((Flags & ATCMeetingMemberFlags.RemovedFromRoom) != 0, IsRemovedProperty))
                    {
                        // SetRemoved rewrites IsRemoved with the same value, then recomputes every
                        // permission flag that depends on membership.
                        SetRemoved(IsRemoved);
                        changeRaiseRoomline = true;
                    }
                }
                if (data.Caps != null || data.AudioMuteState != null)
                {
                    // _internalActiveCaps is the base when only AudioMuteState arrives, so a mute
                    // update can restore or strip the audio-mute bit without a new caps value from
                    // the server.
                    var caps = _internalActiveCaps;
                    if (data.Caps != null)
                    {
                        caps = data.Caps.GetOptionalValueNotNullOrDefault(Member.Caps);
                    }
                    // AudioMute test:
                    var (mutedRequested, state) = data.AudioMuteState.GetValueOrDefault(AudioMuteState);
                    // The audio-mute right needs three things: a non-null mutedRequested, a state
                    // other than MutedAndLockedByModerator, and CanSetMemberAudioMute in the raw
                    // caps. The state is taken from this update if it carries one, otherwise from
                    // the current AudioMuteState, because AudioMuteState is only written further
                    // down.
                    var canSetAudioMute = (mutedRequested != null && state != ATCMeetingAudioMuteMemberState.MutedAndLockedByModerator &&
                                          (caps & ATCMeetingCaps.CanSetMemberAudioMute) != 0);

                    // Screen sharing needs both the raw CanShareScreen cap and a member that is
                    // not removed.
                    AutoSet((caps & ATCMeetingCaps.CanShareScreen) != 0 && !IsRemoved, CanShareScreenProperty);
                    if (data.Caps != null)
                    {
                        hasDefault = false;
                        anyIsUpdated |= AutoSetAndValidateUpdate(data.Caps.GetOptionalValueNotNullOrDefault(() => { hasDefault = true; return Member.Caps; }), (a, capsNew) =>
                            {
                                _internalActiveCaps = capsNew;
                                if (!canSetAudioMute)
                                {
                                    // Caps keeps the CanSetMemberAudioMute bit only while
                                    // canSetAudioMute holds, so Caps can differ from the raw value
                                    // in _internalActiveCaps. For example, a raw value with that
                                    // bit and a state of MutedAndLockedByModerator leaves Caps
                                    // without the bit.
                                    capsNew &= ~ATCMeetingCaps.CanSetMemberAudioMute;
                                }
                                return Tuple.Create(true, capsNew);
                            }, CapsProperty);
                        if (!ReferenceEquals(data, _dataUnset))
                        {
                            // The same fallback bookkeeping as for UserId, here for Caps.
                            _dataUnset.Caps = hasDefault ? ATOptionalExtensions.OptionalUnsetNullable(ATCMeetingCaps.Empty) : null;
                        }
                    }
                    else if (canSetAudioMute != ((Caps & ATCMeetingCaps.CanSetMemberAudioMute) != 0))
                    {
                        // Only the audio-mute state changed here, so the stored raw caps are
                        // masked again. This branch runs only when the derived bit would actually
                        // flip.
                        anyIsUpdated |= AutoSetAndValidateUpdate(_internalActiveCaps, (a, capsNew) =>
                        {
                            if (!canSetAudioMute)
                            {
                                capsNew &= ~ATCMeetingCaps.CanSetMemberAudioMute;
                            }
                            return Tuple.Create(true, capsNew);
                        }, CapsProperty);
                    }
                    if (data.AudioMuteState != null)
                    {
                        AutoSet(data.AudioMuteState.Value, AudioMuteStateProperty);
                    }
                    if (canSetAudioMute != CanSetAudioMute)
                    {
                        AutoSet(canSetAudioMute, CanSetAudioMuteProperty);
                    }
                }
                if (data.MediaIdAudioVideo != null)
                {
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
                if (data.IsCollapsed != null)
                {
                    // IsCollapsed appears in ToString only for the self member, so only then is
                    // the text change raised.
                    if (AutoSet(data.IsCollapsed.Value, IsCollapsedProperty) && IsSelf)
                    {
                        changeRaiseRoomline = true;
                    }
                }
                if (data.AttachedMemberId != null)
                {
                    // The return value is ignored. An id that Container does not know leaves
                    // newAttachedMember null, so AttachedMember becomes null.
                    Container.TryGetMember(data.AttachedMemberId.Value, out ATCMeetingMember newAttachedMember);
                    var oldAttachedMember = AttachedMember;
                    if (AutoSet(newAttachedMember, AttachedMemberProperty))
                    {
                        changeRaiseRoomline = true;
                        // The previous attached member is passed along so Room can drop the old
                        // link as well as add the new one.
                        Room.UpdateAttached(this, oldAttachedMember);
                    }
                }
                if (data.ScreenSharingState != null)
                {
                    AutoSet(data.ScreenSharingState.Value, ScreenSharingStateProperty);
                }
                if (data.SignalsActive != null)
                {
                    UpdateSignalsActive(data.SignalsActive);
                }
                if (data.AccessibleTimes != null)
                {
                    // IsRemoved has already been updated above, so the times are converted with
                    // the current membership state.
                    AutoSet(data.AccessibleTimes.ConvertToClient(Room, IsRemoved), AccessibleTimesProperty);
                }

                // dedicated UI handling
                if (data.ActiveUIKeys != null)
                {
                    // The incoming keys replace the whole set. An empty array clears every key and
                    // HasActiveUI.
                    _activeUIKeys.Swap(data.ActiveUIKeys);
                    AutoSet(data.ActiveUIKeys.Length > 0, HasActiveUIProperty);
                }

                // update caps first
                if (anyIsUpdated && IsSelf)
                {
                    Room.UpdateSelf(Member);
                }
                if (changeRaiseRoomline)
                {
                    RaiseToStringChanged();
                }
            }
            Log.TRACE(() => $"Updating room member finished");
        }

        /// <summary>
        /// Update self for caps changes
        /// </summary>
        internal void UpdateSelf(ATCMeetingMember self)
        {
            if (self == null)
            {
                return;
            }

            // update self
            using (SuspendPropertyChanged())
            {
                // These flags depend on the caller's self caps for this room, not on this member's
                // caps. CanAddMember requires a removed member and the others a present one, and a
                // closed room denies all of them.
                AutoSet(self.HasAnyCaps(Room, ATCMeetingCaps.CanRemoveMember) && !IsRemoved && !Room.IsClosed, CanRemoveMemberProperty);
                AutoSet(self.HasAnyCaps(Room, ATCMeetingCaps.CanAddMember) && IsRemoved && !Room.IsClosed, CanAddMemberProperty);
                AutoSet(self.HasAnyCaps(Room, ATCMeetingCaps.CanSetRole) && !IsRemoved && !Room.IsClosed, CanSetRoleProperty);
                // Collapsing and active UI apply only to the self member and need no caps.
                AutoSet(!IsRemoved && !Room.IsClosed && IsSelf, CanSetCollapsedProperty);
                AutoSet(!IsRemoved && !Room.IsClosed && IsSelf, CanSetHasActiveUIProperty);
            }
        }

        /// <summary>
        /// Update for room membership state change. Do nothing when nothing changes.
        /// </summary>
        internal void SetRemoved(bool removed = true)
        {
            using (SuspendPropertyChanged())
            {
                AutoSet(removed, IsRemovedProperty);
                AutoSet(!removed && IsSelf, CanSetCollapsedProperty);
                AutoSet(!removed && IsSelf, CanSetHasActiveUIProperty);
                // On removal every action that needs membership is revoked, and active signals are
                // cleared via UpdateSignalsActive().
                if (removed)
                {
                    AutoSet(false, HasActiveUIProperty);
                    AutoSet(false, CanSetAudioMuteProperty);
                    AutoSet(false, CanShareScreenProperty);
                    AutoSet(false, CanRemoveMemberProperty);
                    AutoSet(false, CanSetRoleProperty);
                    // CanAddMember is only written when self has the caps. Otherwise it keeps its
                    // current value.
                    if (Room.Self?.Member.HasAnyCaps(Room, ATCMeetingCaps.CanAddMember) == true)
                    {
                        AutoSet(!Room.IsClosed, CanAddMemberProperty);
                    }
                    // nothing/empty.
                    UpdateSignalsActive();
                }
                else
                {
                    // On re-adding, screen sharing follows the raw caps kept in
                    // _internalActiveCaps.
                    AutoSet((_internalActiveCaps & ATCMeetingCaps.CanShareScreen) != 0, CanShareScreenProperty);
                    if (Room.Self?.Member.HasAnyCaps(Room, ATCMeetingCaps.CanRemoveMember) == true)
                    {
                        AutoSet(!Room.IsClosed, CanRemoveMemberProperty);
                    }
                    AutoSet(false, CanAddMemberProperty);
                    if (Room.Self?.Member.HasAnyCaps(Room, ATCMeetingCaps.CanSetRole) == true)
                    {
                        AutoSet(!Room.IsClosed, CanSetRoleProperty);
                    }
                }
            }
            // Room is notified outside the suspend scope, after this member's own property changes
            // have been released.
            Room.AddMemberRemovedChanged(this);
        }

        /// <summary>
        /// Invokes the changed event for supported signals.
        /// </summary>
        internal void RaiseSignalsSupportedChanged(ATCMeetingMemberSignal signalsOld, ATCMeetingMemberSignal signalsNew)
        {
            RaisePropertyChanged(SignalsSupportedProperty, signalsOld, signalsNew);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Checks run in this order: removed, closed, identity. ignoreIsRemoved lets the remove and
        /// add paths reach their own more specific messages.
        /// </summary>
        private void ThrowValid(bool ignoreIsRemoved = false)
        {
            if (!ignoreIsRemoved && IsRemoved)
            {
                throw new InvalidOperationException("Member is removed.");
            }
            if (Room.IsClosed)
            {
                throw new InvalidOperationException("Room is closed.");
            }
            // The instance must still be the one that Room holds for this id. A replaced or stale
            // instance fails even if the id matches.
            if (!Room.TryGetMember(MemberId, out ATCMeetingRoomMember member, false) || member != this)
            {
                throw new InvalidOperationException("Member is not valid.");
            }
        }

        /// <summary>
        /// Update state for active signals
        /// </summary>
        /// <param name="signalsActive"></param>
        private void UpdateSignalsActive((ATCMeetingMemberSignal signal, long value)[] signalsActive = null)
        {
            // A null or empty array gives Empty. Aggregate has no seed and would throw on an empty
            // sequence. Otherwise the signals of all entries are ORed, for example entries for
            // bits 1 and 4 give 5.
            AutoSet(signalsActive == null || signalsActive.Length == 0 ? ATCMeetingMemberSignal.Empty :
                signalsActive.Select(x => x.signal).Aggregate((r, s) => r | s), SignalsActiveProperty);
            // Room receives the raw entries, including their values. A null argument clears the
            // member's signals there too.
            Room.UpdateSignalsActive(this, signalsActive);
        }

        internal void HandleRoomChanged(params ATPropertyInfo[] properties)
        {
            // Only IsClosed matters here. The caps-based Can* flags are refreshed through
            // UpdateSelf instead.
            if (properties.Contains(ATCMeetingRoom.IsClosedProperty))
            {
                // update cached AutoSet from any HasAnyCaps()
                AutoSet(!IsRemoved && !Room.IsClosed && IsSelf, CanSetCollapsedProperty);
                AutoSet(!IsRemoved && !Room.IsClosed && IsSelf, CanSetHasActiveUIProperty);
            }
        }
        #endregion

        #region Inner Type(s)
        private class Comparer : IComparer<ATCMeetingRoomMember>
        {
            // no allocation here: -1,0,1
            public int Compare(ATCMeetingRoomMember x, ATCMeetingRoomMember y)
            {
                if (ReferenceEquals(x, y))
                {
                    return 0;
                }
                // A null member sorts before any member.
                if (x is null)
                {
                    return -1;
                }
                if (y is null)
                {
                    return 1;
                }
                // Organizer always before participant and spectator!
                if (x.Member.Role != y.Member.Role)
                {
                    if (x.Member.Role == ATCMeetingMemberRole.Organizer)
                    {
                        return -1;
                    }
                    if (y.Member.Role == ATCMeetingMemberRole.Organizer)
                    {
                        return 1;
                    }
                }
                // Culture-invariant DisplayName sorting
                return string.Compare(x.DisplayName, y.DisplayName, StringComparison.InvariantCulture);
            }
        }
        private class ComparerByTime : IComparer<Tuple<ATCMeetingRoomMember, long>>
        {
            public int Compare(Tuple<ATCMeetingRoomMember, long> x, Tuple<ATCMeetingRoomMember, long> y)
            {
                if (ReferenceEquals(x, y))
                {
                    return 0;
                }
                if (x is null)
                {
                    return -1;
                }
                if (y is null)
                {
                    return 1;
                }
                // Earlier times sort first.
                var diff = x.Item2.CompareTo(y.Item2);
                if (diff == 0)
                {
                    // fallback: does not happen in real live!
                    diff = x.GetHashCode().CompareTo(y.GetHashCode());
                }
                return diff;
            }
        }
        #endregion
    }
}
