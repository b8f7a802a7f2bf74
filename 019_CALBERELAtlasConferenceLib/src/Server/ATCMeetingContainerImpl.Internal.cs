/*
 * Adds the requested members to the running media of the container's single room and reports a
 * result per member. Each requested member is sorted into success, failure or a pending
 * room-member entry. Pending entries with an attach option are turned into an attach update on the
 * target member through SetRoomMemberDataAsync. The remaining entries get every active media type
 * started, are merged into RoomMembers, written to storage and folded into the change and result
 * DTOs. Errors are caught and returned as failed or access-denied results instead of being thrown.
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
using System.Threading.Tasks;

using static CALBEREL.Atlas.ConferenceLib.Connection.ATCMeetingDataResultDtoExtensionMethods;
using static CALBEREL.Atlas.ConferenceLib.Connection.ATCMeetingDataChangeDtoExtensionMethods;

namespace CALBEREL.Atlas.ConferenceLib.Server {
  public partial class ATCMeetingContainerImpl {
    /// <summary>
    /// Adds members to the running room media.
    /// </summary>
    public async Task<(ATCMeetingDataResultDto DataResult, ATCMeetingDataChangeDto DataChange)> AddRoomMembersAsync(ATCMeetingClientImpl client, ATGuid roomId, IReadOnlyDictionary<ATGuid, ATCMeetingMemberDto> membersDictionary, uint getChangeCounter, ATGuid? calledFromMemberId, IReadOnlyCollection<ATCMeetingOptionsDto> options, ExecutionMode exeMode) {

      try {
        ThrowValid();
        if (roomId != Room?.Id) {
          throw new ArgumentOutOfRangeException("roomId");
        }
        // Resolves the acting member from the client when none was passed, so the access check
        // below runs against a concrete member.
        calledFromMemberId = TryGetCalledFromMemberId(client, calledFromMemberId);

        if ((exeMode & ExecutionMode.NoAccessCheck) == 0) {
          // Throws on denial, so the security catch at the end turns it into an access-denied
          // result.
          AccessCheck(client, calledFromMemberId, ATCMeetingCaps.CanAddMember, metricsSend: false, throwOnSecurityException: true);
        }

        List<ATCMeetingDataResult?> membersResult = new List<ATCMeetingDataResult?>();
        // Defaults to no media when the room has none active, so no media is started below.
        var roomActiveMedia = Room.ActiveMedia.GetValueOrDefault();

        List<ATCMeetingMemberDto> roomMembers = new List<ATCMeetingMemberDto>();
        List<(ATCMeetingMemberDto roomMember, ATCMeetingDataResult result)> roomMembersResult = new List<(ATCMeetingMemberDto roomMember, ATCMeetingDataResult result)>();
        DateTime dt = DateTime.UtcNow;
        foreach (var member in membersDictionary.Values) {

          if (Members.TryGetValue(member.Id, out var existingMember)) {
            // The member must be flagged for the running room, and no room member may already be
            // attached to it; otherwise it fails.
            if (existingMember.Member.Flags.IsIntendedForRunningRoom() && RoomMembers.Values.All(roomMember => roomMember.AttachedMemberId != existingMember.Id)) {
              if (RoomMembers.TryGetValue(member.Id, out var roomMbr)) {
                // An active room member with no missing media needs no work and counts as an
                // immediate success.
                if (roomMbr.HasMissingMedia(roomActiveMedia) == 0 && !roomMbr.Flags.IsRemovedFromRoom()) {
                  membersResult.Add(ATCMeetingDataResult.Success);
                 continue;
                }
                // Changes go to a clone so the stored entry stays untouched until the AddOrUpdate
                // step writes it back.
                var clone = roomMbr.Clone();
                if (roomMbr.Flags.IsRemovedFromRoom()) {
                  // A member removed earlier is re-admitted with a new accessible-from time of dt.
                  clone.AccessibleTimes = clone.AccessibleTimes.AddAccessibleFrom(dt);
                }
                clone.Flags = clone.Flags.CombineFlags(f => f & ~ATCMeetingMemberFlags.Removed, true);
                roomMembers.Add(clone);
              }
              else {
                // A member not yet in the room gets a fresh entry carrying media data from the
                // options, accessible from dt.
                var mData = ATCMeetingMemberDto.FromId(member.Id, true).TransferMediaData(options);
                mData.AccessibleTimes = mData.AccessibleTimes.AddAccessibleFrom(dt); ;
                roomMembers.Add(mData);
              }
              // Null placeholder: this member's outcome is reported through roomMembersResult
              // after storage.
              membersResult.Add(null);
            }
            else {
              membersResult.Add(ATCMeetingDataResult.Failed);
            }
          }
          else {
            membersResult.Add(ATCMeetingDataResult.Failed);
          }
        }

        ATCMeetingDataResultDto dataResultDto = ATCMeetingDataResultDto.Empty();
        // Nothing to add or restore, so only the per-member successes and failures are returned,
        // with an empty change.
        if (roomMembers.Count == 0) {
          dataResultDto = ATCMeetingDataResultDto.New.Single(Id).AddRoom(ATCMeetingRoomDto.FromId(Room.Id), ATCMeetingDataResult.Success, roomMembersResult, false);
          // Pairs the dictionary keys with membersResult by position, relying on Keys and Values
          // enumerating in the same order.
          if (!dataResultDto.SyncRoom0Members(membersDictionary.Select(x => x.Key), membersResult)) {
            Log.ERROR(() => $"Syncing room member results ({membersDictionary.Count} members) failed.");
          }
          return (dataResultDto, ATCMeetingDataChangeDto.Empty());
        }
        ATCMeetingDataChangeDto dataChangeDto = ATCMeetingDataChangeDto.Empty();


        // Attaching member force RoomMemberOperation.Update for attached Member
        bool start = false;
        if (options != null) {
          // Lazy keeps the list, and the follow-up call, from being created unless some option
          // actually attaches a member.
          Lazy<List<ATCMeetingMemberDto>> attachMemberSet = new Lazy<List<ATCMeetingMemberDto>>();
          foreach (var option in options.Where(x => x.Type == ATCMeetingOptionType.Member)) {
            if (option.MemberIdToAttach.HasValue) {
              ATCMeetingMemberDto? m = roomMembers.FirstOrDefault(x => x.Id == option.Id);
              if (m != null) {
                // The attaching member is taken out of roomMembers so it is neither started nor
                // stored directly.
                roomMembers.Remove(m);
                // The attach only happens for a new room member and an existing target; the target
                // then gets AttachedMemberId set to the new member.
                if (!RoomMembers.ContainsKey(m.Id) && RoomMembers.ContainsKey(option.MemberIdToAttach.Value)) {
                  attachMemberSet.Value.Add(new ATCMeetingMemberDto() { Id = option.MemberIdToAttach.Value, AttachedMemberId = m.Id });
                }
              }
            }
          }

          // Runs without queueing or events; its result and change become the base that the steps
          // below extend.
          if (attachMemberSet.IsValueCreated) {
            (var dataResult, var dataChange) = await SetRoomMemberDataAsync(client, attachMemberSet.Value.ToArray(), roomId, calledFromMemberId, options, metricsSend: null, ExecutionMode.NoQueueNoEvent).ConfigureAwait(false);
            dataResultDto = dataResult;
            dataChangeDto = dataChange;
          }
        }

        if (roomMembers.Count > 0) {

          foreach (var mt in roomActiveMedia.ToEnumerable()) {
            // start records whether any media type started for the pending members.
            start |= await StartRoomMediaAsync(Room, mt, roomMembers, calledFromMemberId, metricsSend: null, calledMembersChanged1: false).ConfigureAwait(false);
            if (!start && mt == ATCMeetingMediaType.Audio) {
              // For audio, members that have media keys count as started even when
              // StartRoomMediaAsync returned false.
              start = roomMembers.ToMediaKeys(mt).Length != 0;
            }
          }
        }
        // Only logged; processing continues and the members are still stored.
        if (!start && dataChangeDto.IsEmpty) {
          Log.ERROR(() => $"Adding room media ({Room.ActiveMedia}, {roomMembers.Count} members) failed.");
        }

        if (roomMembers.Count > 0) {
          List<ATCMeetingRoomMemberStorageDto> dbRoomMembersChanges = new List<ATCMeetingRoomMemberStorageDto>();
          List<ATCMeetingMemberDto> roomMembersAdded = new List<ATCMeetingMemberDto>();
          foreach (var roomMember in roomMembers) {
            // The add branch records members that did not exist before, so settings, metrics and
            // the Create operation apply only to them.
            RoomMembers.AddOrUpdate(roomMember.Id,
              x => { roomMembersAdded.Add(roomMember); return CreateRoomMemberData(x); },
              (guid, x) => UpdateRoomMemberData(x, roomMember));
            roomMembersResult.Add((roomMember, ATCMeetingDataResult.Success));
          }
          var settings = Container.FindSettings(Room.Appointment);
          foreach (var item in roomMembersAdded) {
            ApplySettingsToRoomMember(settings, item);
            if (item.Flags.IsIntendedForNewRoom()) {
              Server.ConferenceLibMetrics.IncrementMeetingMemberPlanned(1);
            }
          }
          // Each storage entry carries the entry now held in RoomMembers and is marked Create for
          // new members, Update for the rest.
          dbRoomMembersChanges.AddRange(roomMembers.Select(m => new ATCMeetingRoomMemberStorageDto(m.Id, Room.Id, roomMembersAdded.Contains(m) ? ATCMeetingStorageDataOperation.Create : ATCMeetingStorageDataOperation.Update) { RoomMember = RoomMembers[m.Id], Filter = ATCMeetingStorageDataFilter.RoomMember }));
          ATCMeetingStorageDto update = new ATCMeetingStorageDto(Id, ATCMeetingStorageDataOperation.Update) {
            RoomMembers = dbRoomMembersChanges,
            Filter = ATCMeetingStorageDataFilter.ContainerId | ATCMeetingStorageDataFilter.RoomMemberId | ATCMeetingStorageDataFilter.RoomMemberData
          };
          // Stored before the change is published to listeners.
          await Server.Storage.WriteMeetingAsync(update).ConfigureAwait(false);

          //notify listeners
          dataChangeDto = dataChangeDto.GetOrAddSingle(Id).AddRoom(Room.Id, ATCMeetingDataChange.MembersSelected, roomMembersResult.Select(m => (m.roomMember.Id, ATCMeetingDataChange.MemberChanged)).ToList(), true);

          // GetOrAddSingle extends any result returned by the attach call instead of replacing it.
          dataResultDto = dataResultDto.GetOrAddSingle(Id).AddRoom(ATCMeetingRoomDto.FromId(Room.Id), ATCMeetingDataResult.Success, roomMembersResult, true);
        }

        if ((exeMode & ExecutionMode.NoEvent) == 0) {
          // Skipped when the caller's mode suppresses events, as with the nested attach call
          // above.
          InitPendingChange(getChangeCounter, dataChangeDto, dataResultDto.Items[0]);
          Server.RaiseMeetingChanged(dataChangeDto);
        }

        return (dataResultDto, dataChangeDto);
      } catch (ATSecurityException x) {
        Log.ERROR(x);
        // Security failures are returned as access-denied results with an empty change, separate
        // from general failures.
        return (ATCMeetingDataResultDto.New.Single(Id, ATCMeetingDataResult.AccessDeniedException(x)), ATCMeetingDataChangeDto.Empty());
      } catch (Exception x) {
        Log.ERROR(x);
        return (ATCMeetingDataResultDto.New.Single(Id, ATCMeetingDataResult.FailedException(x)), ATCMeetingDataChangeDto.Empty());
      }
    }
  }
}
