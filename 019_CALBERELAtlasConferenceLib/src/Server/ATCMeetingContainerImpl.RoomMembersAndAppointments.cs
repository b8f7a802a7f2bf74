/*
 * Removes members from this container's single room and replaces the members of appointments, each
 * as a background task that returns a result DTO paired with a change DTO. RemoveRoomMembersAsync
 * checks the room and the caller, then sorts each requested member into removable, already removed
 * or failed. For removable members it stops the room's active media, marks them removed, writes
 * them to server storage and raises a meeting-changed event unless this is suppressed.
 * ReplaceAppointmentsMembersAsync builds override-member DTOs for matching existing appointments
 * and hands them to AddOrUpdateAppointmentsAsync, which delegates to UpdateAppointmentsAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
    public partial class ATCMeetingContainerImpl
    {
        #region Public
        ///////////////////////////////////////////////////////////////////////

        public Task<(ATCMeetingDataResultDto result, ATCMeetingDataChangeDto change)>
            RemoveRoomMembersAsync(ATCMeetingClientImpl client, ATGuid roomId, IDictionary<ATGuid, ATGuid> membersIdDictionary,
                ATCMeetingMemberKickReason reason, ATCMeetingDetailLevel detailLevel, Func<long> getChangeCounter, ExecutionMode exeMode)
        {
            // These checks run synchronously so that a bad call throws to the caller before any
            // task starts; they are repeated inside the task because the container's state can
            // change before the task runs.
            ThrowValid(false, false);
            if (roomId != Room?.Id) throw new ArgumentOutOfRangeException(nameof(roomId));

            // The id resolved here is passed back in as the second argument when the id is
            // resolved again inside the task.
            ATGuid? calledFromMemberId = TryGetCalledFromMemberId(client, null);

            return Task.Run(async () =>
                {
                    try
                    {
                        ThrowValid(false, false);
                        if (roomId != Room?.Id) throw new ArgumentOutOfRangeException(nameof(roomId));

                        calledFromMemberId = TryGetCalledFromMemberId(client, calledFromMemberId);

                        DateTime changeTime = DateTime.UtcNow;

                        // The NoAccessCheck flag skips the CanRemoveMember check; an
                        // ATSecurityException raised in here is caught below and returned as an
                        // access-denied result rather than a faulted task.
                        if ((exeMode & ExecutionMode.NoAccessCheck) == 0)
                        {
                            const ATCMeetingCaps caps = ATCMeetingCaps.CanRemoveMember;
                            AccessCheck(client, calledFromMemberId, caps, false, true, null, null, true);
                        }

                        // Holds one entry per dictionary value, in iteration order: null for a
                        // member still in the room, Success for one already removed, and Failed
                        // for an unknown member or one with no room entry. SyncRoom0Members relies
                        // on this order to pair the entries with the dictionary keys.
                        List<ATCMeetingDataResult?> results = new();
                        // Falls back to the enum's default value when the room has no active
                        // media.
                        ATCMeetingMediaType memberMediaToStop = Room.ActiveMedia ?? default;
                        List<(ATCMeetingMemberDto member, ATCMeetingMemberDto memberToUpdate, ATCMeetingMemberDto memberUpdated)> membersToStopMedia = new();
                        List<(ATCMeetingMemberDto member, ATCMeetingDataResult result)> memberChanges = new();

                        foreach (ATGuid memberId in membersIdDictionary.Values)
                        {
                            if (Members.TryGetValue(memberId, out var m))
                            {
                                if (RoomMembers?.TryGetValue(memberId, out var r) ?? false)
                                {
                                    if (!r.Flags.IsRemovedFromRoom())
                                    {
                                        // Stores the meeting-level member, the live room member
                                        // and a clone. The clone is edited and then applied to the
                                        // live entry through Update.
                                        membersToStopMedia.Add((m.Member, r, r.Clone()));
                                        results.Add(null);
                                        continue;
                                    }
                                    else
                                    {
                                        results.Add(ATCMeetingDataResult.Success);
                                        continue;
                                    }
                                }
                            }

                            results.Add(ATCMeetingDataResult.Failed);
                        }

                        ATCMeetingDataResultDto resultDto = ATCMeetingDataResultDto.Empty();
                        // No member needs removing, so the method returns early with an empty
                        // change DTO and raises no event; memberChanges is still empty at this
                        // point.
                        if (membersToStopMedia.Count == 0)
                        {
                            // Nothing to do
                            resultDto = ATCMeetingDataResultDto.New.Single(Id, null).AddRoom(ATCMeetingRoomDto.FromId(Room.Id), ATCMeetingDataResult.Success, memberChanges);
                            if (!resultDto.SyncRoom0Members(membersIdDictionary.Keys, results))
                            {
                                Log.ERROR(() => $"Failed to synchronize room '{Room.Id}'.");
                            }

                            return (resultDto, ATCMeetingDataChangeDto.Empty());
                        }

                        ATCMeetingDataChangeDto dataChangeDto = ATCMeetingDataChangeDto.Empty();
                        if (membersToStopMedia.Count > 0)
                        {
                            // Media is stopped for the clones before their flags mark them as
                            // removed.
                            foreach (ATCMeetingMediaType m in memberMediaToStop.ToEnumerable())
                            {
                                await StopMemberMediaAsync(Room, m, membersToStopMedia.Select(x => x.memberUpdated).ToList(), ATCMeetingMediaStopReason.MemberRemoved,
                                    fromMemberId: calledFromMemberId).ConfigureAwait(false);
                            }

                            List<ATCMeetingRoomMemberStorageDto> roomMemberStorage = new List<ATCMeetingRoomMemberStorageDto>();

                            foreach ((ATCMeetingMemberDto member, ATCMeetingMemberDto roomMemberToUpdate, ATCMeetingMemberDto roomMemberUpdated) in membersToStopMedia)
                            {
                                // Merges the meeting-level and room-level flags and adds
                                // RemovedFromRoom to the result.
                                roomMemberUpdated.Flags = member.Flags.CombineFlags(roomMemberToUpdate.Flags,
                                    f => f | ATCMeetingMemberFlags.RemovedFromRoom);
                                // Every member in one call gets the same end time, taken once as
                                // changeTime.
                                roomMemberUpdated.AccessibleTimes = roomMemberToUpdate.AccessibleTimes.AddAccessibleTo(changeTime);
                                roomMemberUpdated.SignalsActive = Array.Empty<(ATCMeetingMemberSignal signal, long position)>();
                                roomMemberUpdated.ScreenSharingState = ATCMeetingScreenSharingMemberState.Disabled;
                                // Clears the first part of the mute state and keeps the second.
                                roomMemberUpdated.AudioMuteState = (null, roomMemberToUpdate.AudioMuteState?.Item2 ?? default);
                                // Only members for which Update reports a change are reported and
                                // stored. For example, with three ids of which two are active room
                                // members and one Update returns false, memberChanges and
                                // roomMemberStorage each end up with one entry.
                                if (roomMemberToUpdate.Update(roomMemberUpdated, out ATCMeetingMemberDto updatedMember))
                                {
                                    memberChanges.Add((updatedMember, ATCMeetingDataResult.Success));
                                    // RoomMember is set to the live entry, which holds the applied
                                    // changes once Update has run.
                                    roomMemberStorage.Add(new ATCMeetingRoomMemberStorageDto(member.Id, Room.Id, ATCMeetingStorageDataOperation.Update)
                                    {
                                        RoomMember = roomMemberToUpdate,
                                        Filter = ATCMeetingStorageDataFilter.RoomMember,
                                    });
                                }
                            }

                            ATCMeetingStorageDto storageDto = new ATCMeetingStorageDto(Id, ATCMeetingStorageDataOperation.Update)
                            {
                                RoomMembers = roomMemberStorage,
                                Filter =
                                    ATCMeetingStorageDataFilter.ContainerId |
                                    ATCMeetingStorageDataFilter.RoomMemberId |
                                    ATCMeetingStorageDataFilter.RoomMemberData,
                            };

                            // Storage is written before the change DTOs are built and before the
                            // event is raised, so a storage failure reaches the general catch and
                            // no event is sent.
                            await this.Server.Storage.WriteMeetingAsync(storageDto).ConfigureAwait(false);

                            dataChangeDto = dataChangeDto.GetOrAddSingle(Id).AddRoom(Room.Id, ATCMeetingDataChange.MembersSelected,
                                memberChanges.Select(m => (m.member.Id, ATCMeetingDataChange.MemberChanged)).ToList(), true);
                            // resultDto is still the empty DTO from above, so GetOrAddSingle
                            // creates the container entry that InitPendingChange reads as
                            // Items[0].
                            resultDto = resultDto.GetOrAddSingle(Id).AddRoom(ATCMeetingRoomDto.FromId(Room.Id), ATCMeetingDataResult.Success, memberChanges, true);
                        }

                        // The NoEvent flag suppresses both the pending-change record and the
                        // server notification.
                        if ((exeMode & ExecutionMode.NoEvent) == 0)
                        {
                            InitPendingChange(getChangeCounter, dataChangeDto, resultDto.Items[0]);
                            Server.RaiseMeetingChanged(dataChangeDto);
                        }

                        return (resultDto, dataChangeDto);
                    }
                    catch (ATSecurityException exc)
                    {
                        Log.ERROR(exc);
                        return (ATCMeetingDataResultDto.New.Single(Id, ATCMeetingDataResult.AccessDeniedException(exc)), ATCMeetingDataChangeDto.Empty());
                    }
                    catch (Exception exc)
                    {
                        Log.ERROR(exc);
                        return (ATCMeetingDataResultDto.New.Single(Id, ATCMeetingDataResult.FailedException(exc)), ATCMeetingDataChangeDto.Empty());
                    }
                }
            );
        }

        public Task<(ATCMeetingDataResultDto result, ATCMeetingDataChangeDto change)> ReplaceAppointmentsMembersAsync(
            ATCMeetingClientImpl client, ATGuid[] rooms, ATGuid[] appointmentIds, ATGuid[] overrideMemberIds,
            ATCMeetingDetailLevel detailLevel, Func<long> getChangeCounter, ExecutionMode exeMode)
        {
            // Every given room id must equal this container's room id; an empty array passes this
            // check.
            if (rooms.Any(id => Room?.Id != id)) throw new ArgumentException(nameof(rooms));
            ThrowValid(false, false);

            // Ids of unknown appointments are dropped without error. Each DTO carries only the id
            // and the new override members.
            ATCMeetingAppointmentDto[] appointmentsToUpdate = appointmentsDictionary.Values
                .Where(appointment => appointmentIds.Contains(appointment.Id))
                .Select(appointment => new ATCMeetingAppointmentDto {Id = appointment.Id, OverrideMembers = overrideMemberIds})
                .ToArray();

            Log.INFO(() => "Replace members in appointments '" + string.Join(", ", appointmentsToUpdate.Select(a => a.ToATCAppointment())) + "' with '" + string.Join(", ", overrideMemberIds) + "'");

            // Nothing is removed, so an empty removal list is passed.
            return AddOrUpdateAppointmentsAsync(client, appointmentsToUpdate, Array.Empty<ATGuid>(), detailLevel, getChangeCounter, exeMode);
        }

        public Task<(ATCMeetingDataResultDto result, ATCMeetingDataChangeDto change)> AddOrUpdateAppointmentsAsync(
            ATCMeetingClientImpl client, ATCMeetingAppointmentDto[] appointmentsAddOrUpdate, ATGuid[] appointmentsRemove, ATCMeetingDetailLevel detailLevel,
            Func<long> getChangeCounter, ExecutionMode exeMode)
        {
            ATGuid? calledFromMemberId = TryGetCalledFromMemberId(client, null);

            return Task.Run(async () =>
                {
                    // There is no try/catch here, so an exception thrown here or below faults the
                    // returned task.
                    ThrowValid();

                    // A single existing appointment makes the whole batch count as an update. For
                    // example, with ids A (existing) and B (new), isUpdate becomes true.
                    bool isUpdate = false;
                    foreach (ATCMeetingAppointmentDto appointment in appointmentsAddOrUpdate)
                    {
                        if (appointmentsDictionary.TryGetValue(appointment.Id, out _))
                        {
                            isUpdate = true;
                            break;
                        }
                    }

                    // Only the third element of the tuple from UpdateAppointmentsAsync is
                    // returned.
                    return (await UpdateAppointmentsAsync(client, isUpdate, calledFromMemberId, appointmentsAddOrUpdate, appointmentsRemove, true,
                        getChangeCounter, exeMode, Array.Empty<ATGuid>(), null)).Item3;
                }
            );
        }

        ///////////////////////////////////////////////////////////////////////
        #endregion
    }
}
