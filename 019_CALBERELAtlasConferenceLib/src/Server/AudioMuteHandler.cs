/*
 * Collects audio mute changes for the members of one room and applies them later, in batches,
 * through the meeting services. SetMemberAudioMute decides from who asks and the member's current
 * state which media state and reason to queue per member media id, and SetMemberMuteOnJoin stores
 * per-role mute-on-join settings. Execute runs after these and groups the queued changes by
 * reason. It sends one SetMemberMediaAsync call per group and attaches the mute-on-join room
 * update to the first successful call. CreateMuteOnJoinUpdate merges partial per-role settings
 * with a room's current ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
    internal sealed class AudioMuteHandler
    {
        /// <summary>
        /// Fixed role order for CreateMuteOnJoinUpdate; the merged list is built in this order and
        /// compared with the room's list in this order.
        /// </summary>
        public static readonly ATCMeetingMemberRole[] AudioMuteRoles = { ATCMeetingMemberRole.Moderator, ATCMeetingMemberRole.Internal, ATCMeetingMemberRole.External, ATCMeetingMemberRole.None};

        private readonly IATCMeetingServices _services;
        private readonly ATGuid _roomId;
        private readonly ATGuid? _mediaIdRoom;
        private readonly ATUri? _calledFromUserId;
        private readonly IATLog Log;
        /// <summary>
        /// Stays null until SetMemberMuteOnJoin gets a non-null array; when set, Execute sends it
        /// as a room update.
        /// </summary>
        private (ATCMeetingMemberRole role, bool mute)[]? _muteOnJoin;
        /// <summary>
        /// Pending changes keyed by member media id; a later call for the same member overwrites
        /// the earlier entry, so only the last state per member is sent.
        /// </summary>
        private readonly Dictionary<ATGuid, (ATCMeetingMediaState state, ATCMeetingMediaSetReason reason)> _audioMuteExecution = new();

        public AudioMuteHandler(IATCMeetingServices services, ATGuid roomId, ATGuid? mediaIdRoom, ATUri? calledFromUserId = null, IATLog? log = null)
        {
            _services = services ?? throw new ArgumentNullException(nameof(services));
            _roomId = roomId;
            _mediaIdRoom = mediaIdRoom;
            _calledFromUserId = calledFromUserId;
            Log = ATLogVerifier.Verify(log);

            Log.TRACE(() => $"{nameof(AudioMuteHandler)}({GetHashCode()}) created: room={_roomId}, calledFromUserId={calledFromUserId}");
        }

        /// <summary>
        /// Always returns the member's current state; the second value is null or an error result.
        /// A new state is only queued here and takes effect when Execute runs.
        /// </summary>
        public (ATCMeetingAudioMuteMemberState, ATCMeetingDataResult?) SetMemberAudioMute(ATGuid? mediaIdMember, 
                                                                                          (bool? isMuted, ATCMeetingAudioMuteMemberState state) stateActive, 
                                                                                          ATCMeetingAudioMuteMemberState stateNew, 
                                                                                          bool moderatorRequest)
        {
            try
            {
                var audioMuteReason = ATCMeetingMediaSetReason.MemberSet;

                if (moderatorRequest)
                {
                    switch (stateNew)
                    {
                        case ATCMeetingAudioMuteMemberState.Unmuted:
                            // A moderator "unmute" only lifts a lock: a locked member becomes
                            // MutedByModerator with reason ModeratorUnlock, and for any other
                            // state nothing is queued and null is returned.
                            if (stateActive.state != ATCMeetingAudioMuteMemberState.MutedAndLockedByModerator)
                            {
                                return (stateActive.state, null);
                            }
                            stateNew = ATCMeetingAudioMuteMemberState.MutedByModerator;
                            audioMuteReason = ATCMeetingMediaSetReason.ModeratorUnlock;
                            break;

                        case ATCMeetingAudioMuteMemberState.MutedByModerator:
                            // Muting an already locked member uses ModeratorSet; muting an
                            // unlocked member uses ModeratorSetAndLock.
                            audioMuteReason = (stateActive.state == ATCMeetingAudioMuteMemberState.MutedAndLockedByModerator)
                                                ? ATCMeetingMediaSetReason.ModeratorSet
                                                : ATCMeetingMediaSetReason.ModeratorSetAndLock;
                            break;

                        case ATCMeetingAudioMuteMemberState.MutedAndLockedByModerator:
                            audioMuteReason = ATCMeetingMediaSetReason.ModeratorSetAndLock;
                            break;

                        default:
                            throw new ArgumentOutOfRangeException(nameof(stateNew));
                    }
                }
                else if (stateActive.state == ATCMeetingAudioMuteMemberState.MutedAndLockedByModerator)
                {
                    // A locked member cannot change their own state. Their media is still queued
                    // as muted with MemberSetLocked, even without a room media id, and
                    // AccessDeniedState is returned.
                    if (mediaIdMember != null)
                    {
                        _audioMuteExecution[mediaIdMember.Value] = (ATCMeetingMediaState.MemberMuted, ATCMeetingMediaSetReason.MemberSetLocked);
                    }
                    return (stateActive.state, ATCMeetingDataResult.AccessDeniedState); 
                }
                else
                {
                    // A member may only ask for Unmuted or MutedByModerator; any other state
                    // throws, and the catch below turns that into a FailedException result.
                    switch (stateNew)
                    {
                        case ATCMeetingAudioMuteMemberState.Unmuted:
                        case ATCMeetingAudioMuteMemberState.MutedByModerator:
                            audioMuteReason = ATCMeetingMediaSetReason.MemberSet;
                            break;

                        default:
                            throw new ArgumentOutOfRangeException(nameof(stateNew));
                    }
                }

                // Queued only when the state really changes and the room media id, member media id
                // and current mute flag are all known. Example: a moderator locks an Unmuted
                // member, so MemberMuted with ModeratorSetAndLock is queued.
                if (stateNew != stateActive.state &&
                    _mediaIdRoom != null && 
                    mediaIdMember != null && 
                    stateActive.isMuted != null)
                {
                    // ReSharper disable once PossibleInvalidOperationException
                    // _mediaIdRoom.Value and mediaIdMember.Value are in use previous execution
                    _audioMuteExecution[mediaIdMember.Value] = ((stateNew == ATCMeetingAudioMuteMemberState.Unmuted) 
                                                                           ? ATCMeetingMediaState.MemberUnmuted 
                                                                           : ATCMeetingMediaState.MemberMuted,
                                                                 audioMuteReason);
                }
                return (stateActive.state, null);
            }
            catch (Exception e)
            {
                // Also receives the ArgumentOutOfRangeException thrown above for states that are
                // not supported.
                return (stateActive.state, ATCMeetingDataResult.FailedException(e));
            }
        }
    
        public void SetMemberMuteOnJoin((ATCMeetingMemberRole role, bool mute)[]? muteOnJoin)
        {
            // A null array keeps any earlier settings; it does not clear them.
            if (muteOnJoin == null)
            {
                return;
            }
            _muteOnJoin = muteOnJoin;
        }

        // using outside of $Meeting lock, no calls a back to ATCMeetingServerImpl methods
        public async Task Execute()
        {
            // Without a room media id nothing can be sent. With no queued changes and no
            // mute-on-join settings there is nothing to do.
            if (_mediaIdRoom == null || (_audioMuteExecution.Count == 0 && _muteOnJoin == null))
            {
                Log.TRACE(() => $"{nameof(AudioMuteHandler)}({GetHashCode()}) finished: no action");
                return;
            }

            var executions = _audioMuteExecution.GroupBy(x => x.Value.reason).ToList();
            // Only mute-on-join settings are pending, so a null group stands for one call that
            // updates the room alone.
            if (executions.Count == 0) // create entry for next steo to sync room options
            {
                executions.Add(null!);
            }

            ATCMeetingRoomDto? room = null;
            if (_muteOnJoin != null)
            {
                room = new ATCMeetingRoomDto
                {
                    Id = _roomId,
                    ModeratorAudioMuteOnJoin = _muteOnJoin
                };
            }

            foreach (var it in executions)
            {
                try
                {
                    // Captured before room is cleared so the trace shows whether this call carried
                    // the room update.
                    var muteOnJoin = room != null;
                    if (it == null) // only room update
                    {
                        // no caching yet, so room.ModeratorAudioMuteOnJoin overload the current settings
                        // updating room.ModeratorAudioMuteOnJoin means client doesn't need an update because of room update event
                        Log.TRACE(() => $"{nameof(AudioMuteHandler)}({GetHashCode()}) action muteOnJoin={muteOnJoin}");
                        // Sends only the room's audio media id, no member changes, and reason
                        // ModeratorSet, together with the room update.
                        await _services.SetMemberMediaAsync(_roomId, 
                                                            new[]
                                                            {
                                                                (ATCMeetingMediaType.Audio, (object)_mediaIdRoom),
                                                            },
                                                            null,
                                                            ATCMeetingMediaSetReason.ModeratorSet,
                                                            _calledFromUserId,
                                                            room).ConfigureAwait(false);
                    }
                    else
                    {
                        // Each group becomes one array of (Audio, member media id, state) entries,
                        // sent with the group's shared reason.
                        var mediaToSet = it.Select(x => (ATCMeetingMediaType.Audio, (object)x.Key, x.Value.state)).ToArray();
                        Log.TRACE(() => $"{nameof(AudioMuteHandler)}({GetHashCode()}) action {it.Key} with {mediaToSet.Length} members, muteOnJoin={muteOnJoin}");
                        await _services.SetMemberMediaAsync(_roomId, 
                                                            new[]
                                                            {
                                                                (ATCMeetingMediaType.Audio, (object)_mediaIdRoom), 
                                                            },
                                                            mediaToSet,
                                                            it.Key,
                                                            _calledFromUserId,
                                                            room).ConfigureAwait(false);
                    }
                    // Cleared after a successful call so the room update goes out once; if the
                    // call throws, room stays set and the next group carries it.
                    room = null;                                                            
                }
                catch(Exception ex)
                {
                    // A failure is logged for its group only, and the loop goes on; it is null for
                    // the room-only entry.
                    Log.ERROR(() => $"{nameof(AudioMuteHandler)}({GetHashCode()}) action {it?.Key} failed: {ex}");
                }
            }
        }

        public static ATCMeetingRoomDto? CreateMuteOnJoinUpdate(ATCMeetingRoomDto room, (ATCMeetingMemberRole role, bool? mute)[]? muteOnJoin)
        {
            // Null means no room update is needed.
            if (room == null || muteOnJoin == null || muteOnJoin.Length == 0)
            {
                return null;
            }

            var audioMuteOnJoin = new List<(ATCMeetingMemberRole role, bool mute)>();
            // Per role, a requested value replaces the room's value, a requested null mute removes
            // the role, and a role that is not requested keeps the room's entry if it has one.
            // Only the first matching entry counts. Example: room has (Moderator,true), request
            // has (Moderator,null) and (External,true), result is [(External,true)].
            foreach (var role in AudioMuteRoles)
            {
                var index = Array.FindIndex(muteOnJoin, x => x.role == role);
                if (index == -1)
                {
                    if (room.ModeratorAudioMuteOnJoin != null)
                    {
                        index = Array.FindIndex(room.ModeratorAudioMuteOnJoin, x => x.Role == role);
                        if (index >= 0)
                        {
                            audioMuteOnJoin.Add(room.ModeratorAudioMuteOnJoin[index]);
                        }
                    }
                }
                else
                {
                    var item = muteOnJoin[index];
                    if (item.mute.HasValue)
                    {
                        audioMuteOnJoin.Add((role, item.mute.Value));
                    }
                }
            }

            // SequenceEqual also compares order, and a null room list counts as
            // ModeratorAudioMuteOnJoinEmpty; equal lists mean nothing to update.
            if ((room.ModeratorAudioMuteOnJoin ?? ATCMeetingRoomDto.ModeratorAudioMuteOnJoinEmpty).SequenceEqual(audioMuteOnJoin))
            {
                return null;
            }

            // The update carries only the room id and the merged list.
            return new ATCMeetingRoomDto
            {
                Id = room.Id,
                ModeratorAudioMuteOnJoin = audioMuteOnJoin.ToArray()
            };
        }
    }
}
