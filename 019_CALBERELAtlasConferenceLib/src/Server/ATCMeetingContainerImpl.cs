/*
 * Holds the server-side state of one meeting with a non-empty Id: its container data, current
 * room, stored members with a reverse index from UserId to member id, and a small window of recent
 * pending changes. Work is serialized through Queue. External callers enqueue scheduling and media
 * checks, while a job already on the queue passes ExecutionMode.NoQueue to run scheduling inline.
 * Scheduling reads storage, handles deletion, starts an appointment whose start time has just
 * passed, saves, and then arms the start and escalation timers. InitAsync sets IsNew, which
 * ThrowValid checks before any scheduling write.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Threading;
using CALBEREL.Atlas.TPL;

#endregion

namespace CALBEREL.Atlas.ConferenceLib.Server
{
    public partial class ATCMeetingContainerImpl
    {
        /// <summary>
        /// Owning server; supplies the Storage, Services and IgnoreAppointmentOverrideMembers
        /// values used below.
        /// </summary>
        private readonly ATCMeetingServerImpl Server;
        protected readonly object Lock = new object();
        protected internal readonly IATLog Log;
        private string _logSource;
        /// <summary>
        /// Watches Queue and reports through Log, with limits set by the constructor arguments.
        /// </summary>
        private readonly ATTaskQueueEx.LimitLogger _queueLimitLogger;
        /// <summary>
        /// Serializes this meeting's work: ScheduleContainerAsync and both media checks enqueue
        /// onto it, so their bodies do not overlap each other.
        /// </summary>
        protected readonly ATTaskQueueEx Queue = new ATTaskQueueEx();
        protected ATCMeetingContainerDto Container;
        protected ATCMeetingOptionsDto[] OptionsContainerCreate;
        protected ATCMeetingRoomDto Room;
        protected ConcurrentDictionary<ATGuid, ATCMeetingMemberDto> RoomMembers;
        /// <summary>
        /// Maps a member id to the member id it is attached to. It may be null, so readers guard it
        /// with a null-conditional access.
        /// </summary>
        protected ConcurrentDictionary<ATGuid, ATGuid> RoomMembersAttached;

        /// <summary>
        /// Members keyed by member id. MembersByUserId is its reverse index, kept in step by
        /// AddOrUpdateMember and RemoveMember; members without a valid UserId appear only in
        /// Members.
        /// </summary>
        protected readonly ConcurrentDictionary<ATGuid, ATCMeetingMemberStorageDto> Members = new ConcurrentDictionary<ATGuid, ATCMeetingMemberStorageDto>();
        protected readonly ConcurrentDictionary<ATUri, ATGuid> MembersByUserId = new ConcurrentDictionary<ATUri, ATGuid>();

        /// <summary>
        /// Recent change results keyed by change counter; InitPendingChange keeps at most
        /// MaxPendingChanges of them, dropping the lowest counters first.
        /// </summary>
        protected readonly ConcurrentDictionary<long, ATCMeetingDataResultItemDto> PendingChanges = new ConcurrentDictionary<long, ATCMeetingDataResultItemDto>();
        private const int MaxPendingChanges = 5;

        private Task<ATCMeetingDataResult> _taskReadFromStorage;

        private readonly ConcurrentDictionary<ATGuid, (DateTime ActionTime, ATCMeetingRoomDto Room, HashSet<ATGuid> Members)> _deletedRooms = new ConcurrentDictionary<ATGuid, (DateTime ActionTime, ATCMeetingRoomDto Room, HashSet<ATGuid> Members)>();

        private readonly ATThreadSafeValue<ATGuid> _cachedOrganizerId = new ATThreadSafeValue<ATGuid>();

        public ATCMeetingContainerImpl(ATCMeetingServerImpl server, ATGuid meetingId, IATLog log = null)
        {
            Server = server ?? throw new ArgumentNullException(nameof(server));

            if (meetingId.IsEmptyGuid)
            {
                throw new ArgumentOutOfRangeException(nameof(meetingId), "Empty MeetingId for meeting is invalid.");
            }

            Id = meetingId;

            // The log source is built before Log is created, and Log reads it through a delegate.
            // Later UpdateLogSource calls therefore show up in subsequent log lines; with no Room
            // yet, the text ends in "/room:)".
            UpdateLogSource();

            Log = new ATLogSourceHelper(log, () => _logSource, true);
            _queueLimitLogger = new ATTaskQueueEx.LimitLogger(Queue, "Queue", Log, 20, TimeSpan.FromSeconds(7));
        }

        public override string ToString()
        {
            return _logSource;
        }

        private void UpdateLogSource()
        {
            // GetType() gives the runtime type, so a derived class logs under its own name. A null
            // Room leaves the room part empty.
            _logSource = $"{GetType().Name}({Id}/room:{Room?.Id})";
        }

        public ATGuid Id { get; }

        public bool IsNew { get; private set; }

        public bool IsDeleted { get; private set; }

        public async Task InitAsync(bool newMeeting)
        {
            if (newMeeting)
            {
                if (await Server.Storage.MeetingExistsAsync(Id).ConfigureAwait(false))
                {
                    throw new InvalidOperationException($"Invalid {Id} for new meeting. Meeting already exists.");
                }
            }

            // Set only after the existence check passes, so a throw for a duplicate id leaves
            // IsNew unchanged.
            IsNew = newMeeting;
        }

        /// <summary>
        /// A null client, or a client owned by a user, passes calledFromMemberId through unchanged.
        /// For any other owner type, the owner's member id wins whenever the owner is a known
        /// member; otherwise it falls back to the given id.
        /// </summary>
        internal ATGuid? TryGetCalledFromMemberId(ATCMeetingClientImpl client, ATGuid? calledFromMemberId)
        {
            if (client == null || client.OwnerType == ATCMeetingParticipantType.User)
            {
                return calledFromMemberId;
            }
            
            var ownerMemberId = TryGetMemberId(client.Owner);
            
            if (!ownerMemberId.HasValue)
            {
                return calledFromMemberId;
            }
            
            return ownerMemberId;
        }

        internal ATUri TryGetCalledFromUserId(ATCMeetingClientImpl client, ATGuid? calledFromMemberId, bool roomMemberActive)
        {
            // The ?? false keeps a null RoomMembersAttached from throwing. When the room member is
            // active and attached, the call is treated as coming from the member it is attached
            // to.
            if (roomMemberActive &&
                calledFromMemberId.HasValue &&
                (RoomMembersAttached?.TryGetValue(calledFromMemberId.Value, out var attachedMemberId) ?? false))
            {
                // Example: with RoomMembersAttached[R] = M, a call from R resolves to M's UserId.
                // If the client is a non-user owned by a known member, that owner still takes
                // precedence afterwards.
                calledFromMemberId = attachedMemberId;
            }
            
            //
            // resolve member id if call comes from client
            //
            return TryGetUserId(TryGetCalledFromMemberId(client, calledFromMemberId));
        }

        /// <summary>
        /// Only UserIds present in MembersByUserId are tested, so members without a valid UserId
        /// are never returned; the rest are filtered by CanRead.
        /// </summary>
        public List<ATUri> GetUsersWithCanRead()
        {
            return MembersByUserId.Keys.Where(CanRead).ToList();
        }

        /// <summary>
        /// Returns null both for a null or empty userId and for a userId with no indexed member.
        /// </summary>
        public ATGuid? TryGetMemberId(ATUri userId)
        {
            if (ATUri.IsUriNullOrEmpty(userId))
            {
                return null;
            }
            
            if (MembersByUserId.TryGetValue(userId, out var memberId))
            {
                return memberId;
            }

            return null;
        }

        public ATUri TryGetUserId(ATGuid? memberId)
        {
            if (!memberId.HasValue)
            {
                return null;
            }
            
            if (Members.TryGetValue(memberId.Value, out var value))
            {
                // Returns null when the stored member has no UserId value, just as it does for an
                // unknown or null memberId.
                return value.Member.UserId.GetOptionalValueOrDefault((ATUri)null);
            }

            return null;
        }

        /// <summary>
        /// Both organizer lookups return null when TryGetOrganizerMember finds nobody.
        /// </summary>
        public ATGuid? TryGetOrganizerMemberId()
        {
            return TryGetOrganizerMember()?.Id;
        }

        public ATUri TryGetOrganizerUserId()
        {
            var organizerMember = TryGetOrganizerMember();

            if (organizerMember == null)
            {
                return null;
            }

            return organizerMember.UserId.GetOptionalValueOrDefault((ATUri)null);
        }

        /// <summary>
        /// Records the result under the change's counter so later readers can match it. The call is
        /// ignored when any argument is null or the change is empty.
        /// </summary>
        private void InitPendingChange(Func<long> getChangeCounter, ATCMeetingDataChangeDto change, ATCMeetingDataResultItemDto result)
        {
            if (getChangeCounter == null || change == null || result == null || change.IsEmpty)
            {
                return;
            }

            // A counter already on the change is kept. getChangeCounter is invoked as an argument
            // on every call, but its value is used only when the change has none. Both the change
            // and the result then carry the same counter.
            var changeCounter = change.ChangeCounter.GetValueOrDefault(getChangeCounter());

            change.ChangeCounter = changeCounter;
            result.ChangeCounter = changeCounter;

            // A duplicate counter replaces the earlier result instead of adding a second entry.
            PendingChanges.AddOrUpdate(changeCounter, result, (k, v) => result);

            // Trims the oldest entries. Example: with counters 1 through 6 stored and a limit of
            // 5, counter 1 is removed and 2 through 6 remain.
            while (PendingChanges.Count > MaxPendingChanges)
            {
                PendingChanges.TryRemove(PendingChanges.Keys.Min(), out _);
            }
        }

        /// <summary>
        /// With forceNew the meeting must still be new; otherwise it must not be new. A deleted
        /// meeting is rejected unless allowDeleted is set.
        /// </summary>
        private void ThrowValid(bool forceNew = false, bool allowDeleted = false)
        {
            if (forceNew)
            {
                if (!IsNew)
                {
                    throw new InvalidOperationException("Meeting.IsNew = false");
                }
            }
            else
            {
                if (IsNew)
                {
                    throw new InvalidOperationException("Meeting.IsNew = true");
                }
            }

            if (IsDeleted && !allowDeleted)
            {
                throw new InvalidOperationException("Meeting.IsRemoved = true");
            }
        }

        private void AddOrUpdateMember(ATCMeetingMemberStorageDto member)
        {
            if (member == null)
            {
                return;
            }

            var userId = member.Member?.UserId.GetOptionalValueOrDefault((ATUri)null);
            
            // Invalid UserIds are normalized to null, so they never enter MembersByUserId.
            if (!ATUri.IsUriValidAndNotEmpty(userId))
            {
                userId = null;
            }
            
            // The add factory indexes a new member. The update factory replaces the stored member
            // and moves its index entry when the UserId changed.
            Members.AddOrUpdate(member.Id, 
                _ =>
                {
                    //
                    // add member
                    //
                    if (userId != null)
                    {
                        MembersByUserId[userId] = member.Id;
                    }

                    return member;
                }, 
                (_, v) =>
                {
                    var oldUserId = v.Member.UserId.GetOptionalValueOrDefault((ATUri)null);

                    // Example: old UserId A, new UserId B: the A entry is removed and B maps to
                    // this member. Old A, new invalid: A is removed and nothing is added. If the
                    // UserId is unchanged, the index is left as is.
                    if (oldUserId != userId)
                    {
                        //
                        // Remove different UserId
                        // User may transfer the sim card to another device with the same installation id.
                        //
                        if (ATUri.IsUriValidAndNotEmpty(oldUserId))
                        {
                            MembersByUserId.TryRemove(oldUserId, out _);
                        }
                        
                        //
                        // add member with guid and new UserId
                        //
                        if (userId != null)
                        {
                            MembersByUserId[userId] = member.Id;
                        }
                    }
                    
                    //
                    // update member
                    //
                    return member;
                });
        }

        /// <summary>
        /// Does nothing when memberId is not stored.
        /// </summary>
        private void RemoveMember(ATGuid memberId)
        {
            if (Members.TryRemove(memberId, out var removed))
            {
                // The index entry is removed by the removed member's own UserId; if another member
                // now owns that UserId, its entry is kept.
                var userId = removed?.Member?.UserId.GetOptionalValueOrDefault((ATUri)null);
                if (userId != null)
                {
                    ((ICollection<KeyValuePair<ATUri, ATGuid>>)MembersByUserId).Remove(new KeyValuePair<ATUri, ATGuid>(userId, memberId));
                }
            }
        }

        internal Task ScheduleContainerAsync(bool skipAdHocAppointments = false, ExecutionMode exeMode = ExecutionMode.External, bool skipReadFromStorage = false)
        {
            // NoQueue runs the body directly on the caller's flow, as
            // CheckStartRoomMediaAndScheduleNextAsync does from inside its own queued job;
            // otherwise the returned task completes when the queued job does.
            if ((exeMode & ExecutionMode.NoQueue) == 0)
            {//
             // External call -> QUEUE
             //
                return Queue.EnqueueFunc(() => ScheduleContainerInternalAsync());
            }

            //
            // Internal call -> RUN
            //
            return ScheduleContainerInternalAsync();

            //
            // -- Inner --
            //

            async Task ScheduleContainerInternalAsync()
            {
                // Both stay null for a deleted meeting, which makes the timer calls below schedule
                // DateTime.MaxValue.
                FindAppointmentResult nextStart = null;
                FindAppointmentResult nextEscalation = null;

                if (!IsDeleted)
                {
                    //
                    // NextAppointmentToStart?
                    // NextAppointmentToEscalate?
                    //
                    if (!skipReadFromStorage)
                    {
                        // Reading from storage can mark the meeting deleted, which is why
                        // IsDeleted is checked again right after.
                        await ReadFromStorageAsync().ConfigureAwait(false);
                    }

                    if (IsDeleted)
                    {
                        // A meeting found deleted is removed from storage, and no write follows.
                        // Ad hoc appointments are still scheduled.
                        await RemoveFromStorageAsync().ConfigureAwait(false);
                        ScheduleAdHocAppointments();
                    }
                    else
                    {
                        var now = DateTime.UtcNow;

                        //
                        // CanMeetingPersist && ReadFromStorages
                        //
                        ThrowValid();

                        // ThrowValid above throws when the meeting is still new or deleted, and
                        // the exception surfaces through the returned task before anything is
                        // written.
                        ScheduleAdHocAppointments();

                        // A null or empty schedule skips appointment handling, so both timers
                        // receive DateTime.MaxValue.
                        var schedule = Container.Schedule;

                        if (schedule != null && !schedule.IsEmpty)
                        {
                            //
                            // Meeting has schedule
                            //
                            ATCMeeting.ComputeNextAppointments(schedule, Container.LastMediaStart, now, ATCMeeting.StartThresholdMinutes, out nextStart, out nextEscalation, null);

                            // An appointment is started only when its start time has just passed
                            // and is later than the baseline timeSeqId.
                            if (nextStart != null)
                            {
                                if (nextStart.JustExpired)
                                {
                                    var timeSeqId = Container.LastMediaStart;
                                    // For a non-escalation start of the same weekly slot, the
                                    // baseline is raised to nextStart.Week. Example:
                                    // LastMediaStart 08:55 and Week 09:00 give timeSeqId 09:00.
                                    // The test 09:00 > 09:00 then fails and the slot is not
                                    // started again. After an escalation, or for a different slot,
                                    // 09:00 > 08:55 starts it.
                                    if (!Container.LastStartedAppointmentReason.HasFlag(registration.StartReason.Escalation) && Container.LastStartedAppointmentTimeOfWeek == nextStart.Appointment.TimeOfWeek)
                                    {
                                        if (Container.LastMediaStart < nextStart.Week)
                                        {
                                            timeSeqId = nextStart.Week; // Fix LastTimeSeqId of Timeframes that have already been fully attended.
                                        }
                                    }

                                    // Strictly greater, so a slot whose week equals the baseline
                                    // is never started twice.
                                    if (nextStart.Week.Ticks > timeSeqId.Ticks)
                                    {
                                        if (IsNew || IsDeleted)
                                        {
                                            Log.TRACE(() => $"Meeting '{Id}', Appointment '{nextStart}' could not be started. Meeting.IsNew = {IsNew}, Meeting.IsDeleted = {IsDeleted}");
                                        }
                                        else if (Container.Flags.IsFlag(ATCMeetingContainerFlags.Stopped))
                                        {
                                            // A container flagged Stopped keeps its schedule but
                                            // skips automatic starts; it is only logged.
                                            Log.TRACE(() => $"Meeting '{Id}', Appointment '{nextStart}' could not be started. Meeting.Flags.Stopped = true");
                                        }
                                        else
                                        {
                                            Log.INFO(() => $"Time to start Appointment: LastMediaStart!: {Container.LastMediaStart:O} Week: {nextStart.Week:O} LastStartedAppointmentTimeOfWeek: {Container.LastStartedAppointmentTimeOfWeek}){nextStart.Appointment.TimeOfWeek}");

                                            await ATCMeeting.StartAppointmentAsync(this, nextStart.Appointment).ConfigureAwait(false);
                                        }
                                    }
                                }
                            }

                            // An escalation that has just passed is dropped when the last start
                            // was itself an escalation, so no escalation timer is armed for it.
                            if (nextEscalation != null)
                            {
                                if (nextEscalation.JustExpired)
                                {
                                    if (Container.LastStartedAppointmentReason.HasFlag(registration.StartReason.Escalation))
                                    {
                                        nextEscalation = null;
                                    }
                                }
                            }
                        }

                        //
                        // Save to DB
                        //
                        await WriteToStorageAsync().ConfigureAwait(false);
                    }
                }

                //
                // Schedule for start or escalation
                //
                if (nextStart == null || nextStart.Appointment == null)
                {
                    // DateTime.MaxValue is passed when there is nothing to schedule; otherwise the
                    // timer targets the appointment's Week time.
                    StartScheduleStart(DateTime.MaxValue);
                }
                else
                {
                    StartScheduleStart(nextStart.Week);
                }

                if (nextEscalation == null || nextEscalation.Appointment == null)
                {
                    StartScheduleEscalation(DateTime.MaxValue);
                }
                else
                {
                    StartScheduleEscalation(nextEscalation.Week);
                }
            }
        }

        #region Media

        internal void CheckStartRoomMedia(ATCMeetingAppointment appointment, ATCMeetingOptionsDto[] options)
        {
            //
            // Queue it
            //
            try
            {
                // The queued task is discarded, so only an enqueue failure is logged here.
                // Outcomes of the queued work are not observed by this method.
                Queue.EnqueueFunc(() => DoCheckStartRoomMediaAsync(appointment, options));
            }
            catch (Exception exc)
            {
                Log.ERROR(exc);
            }
        }

        internal Task CheckStartRoomMediaAndScheduleNextAsync(ATCMeetingAppointment appointment, ATCMeetingOptionsDto[] options)
        {
            //
            // Queue it
            //
            try
            {
                // Both steps share one queued job. Rescheduling uses NoQueue to run inside it, and
                // any failure in either step is logged and swallowed, so the returned task does
                // not fault from them.
                return Queue.EnqueueFunc(async () =>
                {
                    try
                    {
                        await DoCheckStartRoomMediaAsync(appointment, options).ConfigureAwait(false);
                        await ScheduleContainerAsync(skipAdHocAppointments: true, exeMode: ExecutionMode.NoQueue).ConfigureAwait(false);
                    }
                    catch (Exception exc)
                    {
                        Log.ERROR(exc);
                    }
                });
            }
            catch (Exception exc)
            {
                // If enqueueing itself fails, the caller gets a completed task instead of an
                // exception.
                Log.ERROR(exc);
                return Task.CompletedTask;
            }
        }

        private List<ATCMeetingMemberDto> ResolveMeetingRoomMembers(ATCMeetingAppointment appointment)
        {
            if (appointment == null)
            {
                throw new ArgumentNullException(nameof(appointment));
            }

            List<ATCMeetingMemberDto> roomMembers;

            // With no overrides, every stored member flagged for a new room is taken, as id-only
            // DTOs.
            if (appointment.OverrideMembers == null || appointment.OverrideMembers.Length == 0)
            {//
             // Add all Members among RoomMembers
             //
                roomMembers = Members.Values
                                     .Where(x => x.Member.Flags.IsIntendedForNewRoom())
                                     .Select(x => ATCMeetingMemberDto.FromId(x.Id))
                                     .ToList();
            }
            else
            {//
             // Select Members by an account, with an account flags
             // Limit Members to account (MemberGuid[s]) and RoomMembers
             //

                roomMembers = Server.IgnoreAppointmentOverrideMembers
                                  ? Members.Values
                                           .Where(x => x.Member.Flags.IsIntendedForNewRoom())
                                           .Select(x => ATCMeetingMemberDto.FromId(x.Id))
                                           .ToList()
                                  : new List<ATCMeetingMemberDto>();

                // The set prevents duplicates. Example: flagged members {A, B}, overrides [B, C,
                // X], with ignore set: the result is A, B, C. With ignore clear: B, C. X is
                // unknown in both cases and only traced.
                var overrideMembersFound = new HashSet<ATGuid>(roomMembers.Select(x => x.Id));
                foreach (var overrideMemberGuid in appointment.OverrideMembers)
                {
                    if (!overrideMembersFound.Contains(overrideMemberGuid))
                    {
                        //
                        // Same as RoomMembers[x] AND RoomMemberStates.ContainsKey(x)
                        //
                        if (Members.TryGetValue(overrideMemberGuid, out var meetingMember))
                        {
                            roomMembers.Add(ATCMeetingMemberDto.FromId(meetingMember.Id));
                            overrideMembersFound.Add(meetingMember.Id);
                        }
                        else
                        {
                            Log.TRACE(() => $"Appointment {appointment}, MemberGuid '{overrideMemberGuid}' in {nameof(appointment.OverrideMembers)} could not be found in container. Is MemberId correct or has Member been removed or is from appointment?");
                        }
                    }
                }
            }

            return roomMembers;
        }

        internal long NextUniqueTime()
        {
            //
            // Generate up-to-100ns unique timestamp
            //
            lock (_uniqueTimeLastLock)
            {
                var uniqueTimeLast = DateTime.UtcNow;
                // Under the lock, a clock reading that has not advanced past the last value is
                // replaced by last plus _uniqueTimeLastInc. A clock that moves backwards also
                // continues from the last value.
                if (uniqueTimeLast <= _uniqueTimeLast)
                {
                    // Example: last = T and the clock reads T again, so T + _uniqueTimeLastInc is
                    // returned and stored.
                    uniqueTimeLast = _uniqueTimeLast + _uniqueTimeLastInc;
                }

                _uniqueTimeLast = uniqueTimeLast;

                return uniqueTimeLast.Ticks;
            }
        }

        /// <summary>
        /// Seeded with the construction time, so the first result is compared against that instant.
        /// </summary>
        private DateTime _uniqueTimeLast = DateTime.UtcNow;
        private readonly object _uniqueTimeLastLock = new object();

        //
        // StartRoomMediaAsync and StopRoomMediaAsync are INTERNAL version of ATCMeetingServices StartRoomMediaAsync / StopRoomMediaAsync
        // Which should be called INSTEAD of StartRoomMedia / StopRoomMedia of the Room.
        //
        // The internal call does not throw any exceptions, but logs them and returns false on error.
        // And does not SCHEDULE any timers.
        //
        // The caller needs to schedule first
        //

        private async Task<bool> StopRoomMediaAsync(ATCMeetingRoomDto room, ATCMeetingMediaType media, List<ATCMeetingMemberDto> roomMembers, ATGuid? calledFromMemberId)
        {
            // None returns true with no external call. A multi-flag media together with
            // roomMembers throws inside the try, is logged, and yields false. A failed external
            // stop is logged, yet local state is still cleared and true is returned.
            if (media == ATCMeetingMediaType.None)
            {
                return true;
            }

            try
            {
                // The member loop passes the whole media value to SetMediaId, hence the
                // single-flag rule when roomMembers is given.
                if (!media.IsOnlyOneBitSet() && roomMembers != null)
                {
                    //
                    // Stopping Memb ers only works for one single media
                    //
                    throw new ArgumentOutOfRangeException(nameof(media));
                }

                //
                // External Stop
                //
                try
                {
                    // Only the external stop has its own catch, so local cleanup below runs even
                    // when the service call fails.
                    await Server.Services.StopRoomMediaAsync(room.Id, room.ToMediaIds(), media, TryGetUserId(calledFromMemberId)).ConfigureAwait(false);
                }
                catch (Exception exc)
                {
                    Log.ERROR(() => $"Failed stopping room media (ext) {media}: {exc}");
                }

                //
                // Set Media State
                //
                room.ActiveMedia &= ~media;

                //
                // Clear Media Id
                //
                foreach (var oneMedia in media.ToEnumerable())
                {
                    // media may contain several flags; ToEnumerable splits them so each media id
                    // is cleared. Just above, the mask leaves other active media intact:
                    // Audio|Video stopped for Video leaves Audio.
                    ATCMeetingServerExtensionMethods.SetMediaId(room, oneMedia, null);
                }

                //
                // ScreenSharingState Presenter
                //
                if ((media & ATCMeetingMediaType.ScreenSharing) != 0)
                {
                    // Stopping screen sharing also resets the presenter to an empty id with no
                    // second value.
                    room.ScreenSharingState = ATCMeetingScreenSharingState.Disabled;
                    room.ScreenSharingPresenter = (ATGuid.Empty, null);
                }

                //
                // Override localy until event arrived
                //
                if (roomMembers != null)
                {
                    // Member DTOs are updated locally so they reflect the stop before the
                    // corresponding event arrives.
                    foreach (var member in roomMembers)
                    {
                        //
                        // Clear Media Id
                        //
                        ATCMeetingServerExtensionMethods.SetMediaId(member, media, null);

                        if ((media & ATCMeetingMediaType.ScreenSharing) != 0)
                        {
                            member.ScreenSharingState = ATCMeetingScreenSharingMemberState.Disabled;
                        }
                    }
                }

                return true;
            }
            catch (Exception exc)
            {
                Log.ERROR(() => $"Failed stopping room media (int) {media}: {exc}");
            }

            return false;
        }

        #endregion
    }
}
