/*
 * Applies a requested room state to the container's current room: an empty active-media value
 * closes the room, and any other value adds or removes media types and may set the moderator
 * mute-on-join settings. The work is done on clones, `roomChanged` and `roomMembersCurrent`. Those
 * clones are then merged back into `Room` and `RoomMembers` through `Update`, whose out values are
 * written to `Server.Storage` and reported in the returned result and change pair. Unless
 * `NoEvent` is set, the change is also raised as a meeting-changed event. Exceptions are logged
 * and turned into a failed or access-denied result instead of being rethrown.
 */
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Security;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
    public partial class ATCMeetingContainerImpl
    {
        /// <summary>
        /// `exeMode` flags drive the method: `NoAccessCheck` skips every `AccessCheck` call and
        /// `NoEvent` skips the pending-change registration and event at the end. `getChangeCounter`
        /// is only passed on to `InitPendingChange`.
        /// </summary>
        private async Task<(ATCMeetingDataResultDto, ATCMeetingDataChangeDto)> SetRoomDataAsyncImpl(ATCMeetingClientImpl client, ATCMeetingRoomDto room, List<ATCMeetingOptionsDto> options, ATGuid? calledFromMemberId, ExecutionMode exeMode, long getChangeCounter)
        {
            try
            {
                ThrowValid(false, false);
                // This read is awaited before `Room` is first compared below.
                await ReadFromStorageAsync(false, ATCMeetingStorageDataFilter.Off, false, true).ConfigureAwait(false);

                calledFromMemberId = TryGetCalledFromMemberId(client, calledFromMemberId);

                // A request for any room other than the current one, or any request when no room
                // is attached (`Room?.Id` is then null), returns `Failed` for that room id and
                // changes nothing.
                if (Room?.Id != room.Id) // 161756 2019-dec-23
                {
                    return (ATCMeetingDataResultDto.New.Single(Id).AddRoom(room.Id, ATCMeetingDataResult.Failed), ATCMeetingDataChangeDto.Empty());
                }

                // A null options list counts as no screen-sharing request.
                var addingScreensharing = (options != null) && options.Any(x => x.IsUsedByMedia(ATCMeetingMediaType.ScreenSharing));

                // Nothing to do when no mute setting is sent, the active media are unchanged and
                // no screen-sharing option is present. A screen-sharing option forces processing
                // even when the media are unchanged.
                if ((room.ModeratorAudioMuteOnJoin == null) && (Room.ActiveMedia == room.ActiveMedia) && !addingScreensharing)
                {
                    return (ATCMeetingDataResultDto.New.Single(Id), ATCMeetingDataChangeDto.Empty());
                }

                var roomDataChange = ATCMeetingDataChange.Empty;
                ATCMeetingRoomDto roomChanged = null;
                ATCMeetingRoomDto roomUpdateChangedToStore = null;

                var roomMemberDataChanged = new List<(ATCMeetingMemberDto, ATCMeetingDataResult)>();
                var memberChanges = new List<(ATGuid, ATCMeetingDataChange)>();

                var resultData = ATCMeetingDataResultDto.Empty();
                var changeData = ATCMeetingDataChangeDto.Empty();

                bool deleteRoom = false;

                // Only the explicit `Empty` value closes the room. A null `ActiveMedia` goes to
                // the other branch, which then skips media handling.
                if (room.ActiveMedia == ATCMeetingMediaType.Empty) // Delete room?
                {
                    if ((exeMode & ExecutionMode.NoAccessCheck) == 0)
                        AccessCheck(client, calledFromMemberId, ATCMeetingCaps.CanCloseRoom);

                    (resultData, changeData) = await
                        SetAppointmentsAsync(null, new[] { new ATCMeetingAppointmentDto {
                            // The appointment is closed with `NoQueueNoAccessCheckNoEvent`, so
                            // that call neither checks access again nor raises its own event. Its
                            // result and change become the base of this method's result further
                            // down.
                            Id = Room.Appointment.Id, State = ATCMeetingAppointmentState.Closed 
                        } }, new ATGuid[0], null, null, null, ExecutionMode.NoQueueNoAccessCheckNoEvent).ConfigureAwait(false);

                    roomChanged = Room.Clone();
                    // Every currently active media type is stopped on the clone. No member list is
                    // passed, unlike the stop calls in the other branch.
                    await StopRoomMediaAsync(roomChanged, roomChanged.ActiveMedia.GetValueOrDefault(), null,
                        calledFromMemberId).ConfigureAwait(false);   //192015
                    roomDataChange = ATCMeetingDataChange.RoomChanged;
                    // The close time is set on the clone before `Update`, so it ends up in
                    // `roomUpdateChangedToStore` and is persisted.
                    roomChanged.ClosedTime = DateTime.UtcNow;

                    Room.Update(roomChanged, out roomUpdateChangedToStore);

                    // The closed room and a copy of its member ids are kept under the room id. The
                    // `HashSet` copy is not affected by later changes to `RoomMembers`.
                    _deletedRooms[Room.Id] = ( // 193601
                        Stamp: DateTime.UtcNow,
                        Room: Room, 
                        RoomMembers: new HashSet<ATGuid>(RoomMembers.Keys)
                    );
                    // `ContinueWith` runs whatever the delay task's outcome, so the entry is
                    // dropped once `DeletedRoomsTimeout` has passed. The task is not awaited.
                    ATCSServices.Forget(Task.Delay(DeletedRoomsTimeout)
                        .ContinueWith(t => _deletedRooms.TryRemove(room.Id, out _)));

                    // `Room` and `RoomMembers` are read here and above, so these steps must stay
                    // before `DetachRoom`.
                    foreach (var rm in RoomMembers) // 193601
                    {
                        if (rm.Value.Flags.IsIntendedForNewRoom())
                            Server.ConferenceLibMetrics.DecrementMeetingMemberPlanned();
                    }

                    DetachRoom();

                    Server.ConferenceLibMetrics.DecrementMeetingsActive();
                    deleteRoom = true;
                }
                else
                {
                    var changedMediaTypes = ATCMeetingMediaType.Empty;

                    roomChanged = Room.Clone();
                    // Members are cloned so that starting or stopping media can change them
                    // freely. `Update` later compares each clone with its cached member to find
                    // what really changed.
                    var roomMembersCurrent = RoomMembers.Values.Select(m => m.Clone()).ToList(); // copy of room members collection
                    if (room.ModeratorAudioMuteOnJoin != null)
                    {
                        if ((exeMode & ExecutionMode.NoAccessCheck) == 0)
                        {
                            AccessCheck(client, calledFromMemberId, ATCMeetingCaps.CanSetModeratorAudioMute);
                            // `Item2` true means a lock is requested, which needs a second,
                            // stronger capability.
                            if (room.ModeratorAudioMuteOnJoin.Any(x => x.Item2)) // lock requested
                                AccessCheck(client, calledFromMemberId, ATCMeetingCaps.CanSetModeratorAudioMuteAndLock);
                        }
                    }

                    if (room.ActiveMedia != null)
                    {
                        // XOR yields the types whose state differs. Example: current Audio|Video
                        // and requested Video give Audio; current Audio|Video and requested
                        // Video|ScreenSharing give Audio|ScreenSharing.
                        changedMediaTypes = Room.ActiveMedia.GetValueOrDefault() ^ room.ActiveMedia.Value;

                        // 31607

                        bool changed = false;

                        // If any differing type is currently active, the request is treated as a
                        // removal. In the second example above, `room.ActiveMedia &
                        // changedMediaTypes` is ScreenSharing, which is not empty, so a request
                        // that removes and adds at the same time throws.
                        if ((Room.ActiveMedia.GetValueOrDefault() & changedMediaTypes) != 0)
                        {
                            if ((room.ActiveMedia & changedMediaTypes) != ATCMeetingMediaType.Empty)
                                throw new NotImplementedException();  // not realised the 3 possibilities at the same time: 1->2 disable(B), 2->3 add(C) and 3->1 enable(A)

                            // (from, to)   A disable :  AC - BC , AB - BC , A  - B   allowed       
                            //              B enable :   BC - AC , AB - AC , B  - A   allowed
                            // not allowed AB - C, AB - A, A - AB, A - B (implicit since not implemented), A - AC, B - AB, B - AC


                            changedMediaTypes = changedMediaTypes & ~room.ActiveMedia.Value;

                            // 192813
                            if ((changedMediaTypes & ATCMeetingServerExtensionMethods.FindInitialMedia(Room, Container, null)) != 0)
                                throw new InvalidOperationException("Removing initial media is not supported.");

                            // The removal set is first checked against the initial media, which
                            // throws before any access check is made.
                            if (changedMediaTypes != ATCMeetingMediaType.Empty && (exeMode & ExecutionMode.NoAccessCheck) == 0)
                                AccessCheck(client, calledFromMemberId, ATCMeetingCaps.CanRemoveMedia);

                            // Types are stopped one at a time and `changed` collects whether any
                            // stop reported a change. If none did, the `ApplicationException` is
                            // caught below and returned as `Failed`.
                            foreach (var mediaType in changedMediaTypes.ToEnumerable())
                                changed |= await StopRoomMediaAsync(roomChanged, mediaType,
                                    roomMembersCurrent, calledFromMemberId).ConfigureAwait(false);

                            if (!changed)
                                throw new ApplicationException($"Removing room media {changedMediaTypes} failed.");
                        }
                        else
                        {
                            // 27473 check if requested media are available

                            foreach (var media in changedMediaTypes.ToEnumerable())
                            {
                                // Disabled types are removed from the set and logged. The
                                // remaining types are still added.
                                if (!ATCMeetingServerExtensionMethods.IsMediaTypeEnabled(Room, Container, media))
                                {
                                    changedMediaTypes &= ~media;
                                    Log.WARNING(() => $"Adding disabled media {media} to room skipped.");
                                }
                            }

                            // Room options are applied to the requested room DTO using the already
                            // filtered media set.
                            if (options != null)    // workaround to allow option change together with media type
                            {
                                options.Where(x => x.Type == ATCMeetingOptionType.Room).
                                    ForEach(r => room.ApplyMediaOption(r, changedMediaTypes));
                            }

                            // Access is only checked when something is left to add. Screen sharing
                            // additionally checks `CanShareScreen` against the presenter taken
                            // from the options.
                            if (changedMediaTypes != ATCMeetingMediaType.Empty && (exeMode & ExecutionMode.NoAccessCheck) == 0)
                            {
                                AccessCheck(client, calledFromMemberId, ATCMeetingCaps.CanAddMedia);

                                if (changedMediaTypes.HasFlag(ATCMeetingMediaType.ScreenSharing))
                                {
                                    var screenPresenterId = options.GetScreenSharingPresenterId(true);
                                    if (screenPresenterId != null)
                                        AccessCheck(client, calledFromMemberId, ATCMeetingCaps.CanShareScreen, false, true, null, screenPresenterId);
                                }
                            }

                            // Adding audio needs the container's `AudioAccess`. It is initialised
                            // only when it is missing, and a failed initialisation aborts with a
                            // `Failed` result.
                            if ((changedMediaTypes & ATCMeetingMediaType.Audio) != 0 && Container.AudioAccess == null)  // 27885 58685
                            {
                                if (!await InitAudioAccessAsync().ConfigureAwait(false))
                                    throw new ApplicationException("Failed to initialize AudioAccess.");
                            }

                            // start the media one by one
                            foreach (var mediaType in changedMediaTypes.ToEnumerable())
                            {
                                // `capConnectInProgress` is true only when screen sharing is the
                                // single type being added. ScreenSharing alone gives true;
                                // Audio|ScreenSharing gives false for both types.
                                var capConnectInProgress = ATCMeetingServerExtensionMethods.IsOnlyOneBitSet(changedMediaTypes) && mediaType == ATCMeetingMediaType.ScreenSharing;
                                changed |= await StartRoomMediaAsync(roomChanged, mediaType, roomMembersCurrent, calledFromMemberId, options, capConnectInProgress).ConfigureAwait(false);
                            }

                            // Unlike a failed removal, a failed addition is only logged and
                            // processing continues.
                            if ((!changed) && changedMediaTypes != ATCMeetingMediaType.Empty) // log error if no media was added (shall never happen)
                                Log.ERROR(() => $"Adding room media {changedMediaTypes} failed.");
                        }
                    }

                    // The mute settings are copied onto the clone after the media work, so
                    // `Update` stores them with the room.
                    if (room.ModeratorAudioMuteOnJoin != null)
                        roomChanged.ModeratorAudioMuteOnJoin = room.ModeratorAudioMuteOnJoin;

                    // update room with the final data
                    if (Room.Update(roomChanged, out roomUpdateChangedToStore))
                        roomDataChange |= ATCMeetingDataChange.RoomChanged;

                    // Each cloned member is merged back only if it is still cached, so members
                    // removed meanwhile are not re-added. The changed part returned by `Update` is
                    // both persisted and reported.
                    foreach (var rm in roomMembersCurrent)
                    {
                        if (RoomMembers.TryGetValue(rm.Id, out var rmcache)) // 166022 deleted room members shall be removed from server cache
                        {
                            if (rmcache.Update(rm, out var cacheChanged))
                            {
                                roomMemberDataChanged.Add((cacheChanged, ATCMeetingDataResult.Success));
                                memberChanges.Add((rm.Id, ATCMeetingDataChange.MemberChanged));
                            }
                        }
                    }

                    // Example with three members: none changed gives a null list; all three
                    // changed gives `MembersAll|MemberChanged` with a null list; one changed gives
                    // `MembersSelected` with one entry. An empty member list ends in the first
                    // case.
                    if (memberChanges.Count == 0)
                        memberChanges = null;
                    else if (memberChanges.Count == roomMembersCurrent.Count) // all member data have been changes
                    {
                        memberChanges = null;
                        roomDataChange |= ATCMeetingDataChange.MembersAll | ATCMeetingDataChange.MemberChanged;
                    }
                    else
                        roomDataChange |= ATCMeetingDataChange.MembersSelected;
                }

                // write changed data to storage
                if (roomUpdateChangedToStore != null)
                {
                    // Only the changed room fields from `Update` are written, in both branches,
                    // with filters limiting the write to the room's id and data.
                    var roomChangeStore = new ATCMeetingStorageDto(Id, ATCMeetingStorageDataOperation.Update)
                    {
                        Rooms = new List<ATCMeetingRoomStorageDto>
                        {
                            new ATCMeetingRoomStorageDto(roomUpdateChangedToStore.Id, ATCMeetingStorageDataOperation.Update)
                            {
                                Room = roomUpdateChangedToStore,
                                Filter = ATCMeetingStorageDataFilter.Room
                            }
                        },
                        Filter = ATCMeetingStorageDataFilter.ContainerId | ATCMeetingStorageDataFilter.RoomId | ATCMeetingStorageDataFilter.RoomData
                    };

                    await Server.Storage.WriteMeetingAsync(roomChangeStore).ConfigureAwait(false);
                }

                if (roomMemberDataChanged.Count > 0)
                {
                    // Member records are keyed by the requested room id, which equals `Room.Id`
                    // after the check at the start.
                    var roomMemberChangeList = roomMemberDataChanged.Select(rms => new ATCMeetingRoomMemberStorageDto(rms.Item1.Id, room.Id, ATCMeetingStorageDataOperation.Update)
                    {
                        RoomMember = rms.Item1,
                        Filter = ATCMeetingStorageDataFilter.RoomMember
                    }).ToList();

                    var roomMembersChangeStore = new ATCMeetingStorageDto(Id, ATCMeetingStorageDataOperation.Update)
                    {
                        RoomMembers = roomMemberChangeList,
                        Filter = ATCMeetingStorageDataFilter.ContainerId | ATCMeetingStorageDataFilter.RoomMemberId | ATCMeetingStorageDataFilter.RoomMemberData
                    };

                    await Server.Storage.WriteMeetingAsync(roomMembersChangeStore).ConfigureAwait(false);
                }

                // prepare result

                var resultDto = ATCMeetingDataResultDto.Empty();
                var changeDto = ATCMeetingDataChangeDto.Empty();

                // `changeData` is only filled by the appointment close, so a room close starts
                // from that result.
                if (!changeData.IsEmpty) // result by SetAppointmentsAsync
                {
                    resultDto = resultData;
                    changeDto = changeData;
                }

                // A room entry is added only when something changed. When `Update` returned no
                // changed room, only the room id is reported.
                if (!roomDataChange.IsEmpty())
                {
                    if (resultDto.IsEmpty)
                        resultDto = ATCMeetingDataResultDto.New.Single(Id).AddRoom(roomUpdateChangedToStore ?? ATCMeetingRoomDto.FromId(roomChanged.Id), ATCMeetingDataResult.Success, roomMemberDataChanged, true);
                    else
                        resultDto = resultDto.AddRoom(roomUpdateChangedToStore ?? ATCMeetingRoomDto.FromId(roomChanged.Id), ATCMeetingDataResult.Success, roomMemberDataChanged, true);

                    if (changeDto.IsEmpty)
                        changeDto = ATCMeetingDataChangeDto.New.Single(Id).AddRoom(room.Id, roomDataChange, memberChanges, true);
                    else
                        changeDto = changeDto.AddRoom(room.Id, roomDataChange, memberChanges, true);
                }

                // 68633 event

                if ((exeMode & ExecutionMode.NoEvent) == 0)
                {
                    // The expected change is registered before the event is raised. It takes the
                    // first result item.
                    InitPendingChange(getChangeCounter, changeDto, resultDto.Items[0]);   //59939 add expected change
                    Server.RaiseMeetingChanged(changeDto);
                }

                return (resultDto, changeDto);
            }
            catch (ATSecurityException ex)
            {
                // Security failures from any `AccessCheck` become an access-denied result.
                Log.ERROR(ex);
                return (ATCMeetingDataResultDto.New.Single(Id, ATCMeetingDataResult.AccessDeniedException(ex)), ATCMeetingDataChangeDto.Empty());
            }
            catch (Exception ex)
            {
                // All other exceptions, including the ones thrown above for unsupported media
                // combinations, become a `Failed` result.
                Log.ERROR(ex);
                return (ATCMeetingDataResultDto.New.Single(Id, ATCMeetingDataResult.FailedException(ex)), ATCMeetingDataChangeDto.Empty());
            }
        }
    }
}
