/*
 * Adds the members in membersDictionary to this meeting and reports one outcome per member. After
 * checking the meeting state and room ids, it reads storage, resolves the caller and checks access
 * unless NoAccessCheck is set. Each incoming member is then sorted into existing, duplicate user
 * id or new, and all new members go out in one storage write. Members that were stored are applied
 * locally, and the change and result DTOs are handed to AddRoomMembersToRoomsAsync. The event is
 * raised unless NoEvent is set, and exceptions thrown in the body come back as failure results
 * instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Security;
using JetBrains.Annotations;


namespace CALBEREL.Atlas.ConferenceLib.Server
{
    public partial class ATCMeetingContainerImpl
    {
        public async Task<ValueTuple<ATCMeetingDataResultDto, ATCMeetingDataChangeDto>>
            AddMembersAsync([NotNull] ATGuid[] rooms,
                            ATCMeetingClientImpl client,
                            ATGuid? calledFromMemberId, // provided by server
                            ATCMeetingOptionsDto[] options,
                            ExecutionMode exeMode,
                            [NotNull] ATOrderedDictionary<ATGuid, ATCMeetingMemberDto> membersDictionary,
                            Func<long> getChangeCounter)
        {
            try
            {
                this.ThrowValid(false, false);

                // A null rooms array skips this test. An empty ATGuid in a non-null array throws,
                // and the general catch below turns that into a FailedException result.
                if (rooms?.Any(x => x.IsEmpty()) == true)
                {
                    throw new ArgumentOutOfRangeException(nameof(rooms));
                }

                // Storage is read before the caller id is resolved and before Members and
                // MembersByUserId are consulted below.
                await this.ReadFromStorageAsync().ConfigureAwait(false);
                calledFromMemberId = this.TryGetCalledFromMemberId(client, calledFromMemberId);

                if ((exeMode & ExecutionMode.NoAccessCheck) == 0)
                {
                    // isRoomMemberChange is true only when rooms is non-null and has at least one
                    // entry.
                    this.AccessCheck(client,
                                     calledFromMemberId,
                                     ATCMeetingCaps.CanAddMember,
                                     false,
                                     isRoomMemberChange: rooms?.Any() == true);
                }

                var addMemberDtoChanges = new List<ValueTuple<ATGuid, ATCMeetingDataChange>>();
                // Gets exactly one entry per input member, in dictionary order: Success or Failed
                // when decided here, or null when the outcome depends on the storage write.
                // SyncMeeting0Members relies on this positional alignment with the dictionary
                // keys.
                var addMemberDtoResult = new List<ATCMeetingDataResult?>();
                var addMemberStorageCmds = new List<ATCMeetingMemberStorageDto>();
                var membersStorageResult = new List<ValueTuple<ATCMeetingMemberDto, ATCMeetingDataResult>>();

                // Seeded with the meeting's existing user ids. New ids are added as members are
                // processed, so duplicates within the same batch are also rejected.
                var userIdsUris = new HashSet<ATUri>(this.MembersByUserId.Keys);
                // Lifted comparison: null rooms gives null != 0, which is true, so null counts as
                // a room meeting. Only an empty array gives false.
                bool isRoomMeeting = rooms?.Length != 0;
                // Server when a caller member id was resolved, otherwise User. ValidateOrigin
                // below receives this value.
                var memberOrigin = calledFromMemberId != null ? ATCMeetingMemberOrigin.Server :
                                                                ATCMeetingMemberOrigin.User;

                foreach (ATCMeetingMemberDto member in membersDictionary.Values)
                {
                    if (this.Members.TryGetValue(member.Id, out ATCMeetingMemberStorageDto existingMember))
                    {
                        // An id already in the meeting is never stored again. It reports Success
                        // only in a room meeting when the existing member is flagged for a running
                        // room.
                        if (isRoomMeeting && existingMember.Member.Flags.IsIntendedForRunningRoom())
                        {
                            addMemberDtoResult.Add(ATCMeetingDataResult.Success);
                        }
                        else
                        {
                            addMemberDtoResult.Add(ATCMeetingDataResult.Failed);
                        }
                    }
                    else if (ATUri.IsUriValidAndNotEmpty(member.UserId) == true &&
                             userIdsUris.Contains(member.UserId) == true)
                    {
                        // For example, if two incoming members share a UserId, the first is
                        // accepted and the second lands here with Failed.
                        this.Log.ERROR($"Duplicate member found. UserId: '{member?.UserId}'. Did not add member.");
                        addMemberDtoResult.Add(ATCMeetingDataResult.Failed);
                        continue;
                    }
                    else
                    {
                        if (ATUri.IsUriValidAndNotEmpty(member.UserId) == true)
                        {
                            // The id is reserved before access generation, so a later member with
                            // the same UserId is rejected as a duplicate even if this member fails
                            // below.
                            userIdsUris.Add(member.UserId);
                        }

                        // Access is generated against this meeting's Id. A missing optional value
                        // rejects the member before it reaches the storage batch.
                        member.Access = this.Server.Services.AddMemberAccess(Id);

                        if (ATOptionalExtensions.GetOptionalValueOrDefault(member.Access) == null)
                        {
                            this.Log.ERROR($"Failed to generate member access for UserId '{member?.UserId}'. " +
                                            "Did not add member.");
                            addMemberDtoResult.Add(ATCMeetingDataResult.Failed);
                            continue;
                        }

                        member.ValidateOrigin(memberOrigin);
                        member.ValidateCaps(true, false, this.Container.Settings);

                        addMemberStorageCmds.Add(new ATCMeetingMemberStorageDto(member.Id,
                                                                                ATCMeetingStorageDataOperation.Create)
                        {
                            Member = member,
                            Filter = ATCMeetingStorageDataFilter.Member
                        });
                        // Placeholder. The real outcome for this member comes from
                        // membersStorageResult during the sync below.
                        addMemberDtoResult.Add(null);
                    }
                }

                // Storage is written only when at least one new member survived the checks.
                if (addMemberStorageCmds.Count > 0)
                {
                    try
                    {
                        // A single Update command for the meeting carries every Create for the new
                        // members.
                        var cmd = new ATCMeetingStorageDto(Id,
                                                             ATCMeetingStorageDataOperation.Update)
                        {
                            Filter = ATCMeetingStorageDataFilter.ContainerId |
                                     ATCMeetingStorageDataFilter.MemberId |
                                     ATCMeetingStorageDataFilter.MemberData,
                            Members = addMemberStorageCmds
                        };

                        List<ATGuid> storedMembers = await this.Server.Storage.WriteMeetingAsync(
                                                                 cmd, true).ConfigureAwait(false);

                        foreach (var member in addMemberStorageCmds)
                        {
                            // Ids contained in the returned list are treated as not stored. They
                            // get Failed and are not applied locally.
                            if (storedMembers.Contains(member.Id))
                            {
                                membersStorageResult.Add(new ValueTuple<ATCMeetingMemberDto, ATCMeetingDataResult>(
                                                             ATCMeetingMemberDto.FromId(member.Id), 
                                                             ATCMeetingDataResult.Failed));
                                continue;
                            }

                            // Only members outside the returned list reach the local collection
                            // and produce a MemberChanged entry.
                            this.AddOrUpdateMember(member);

                            addMemberDtoChanges.Add(new ValueTuple<ATGuid, ATCMeetingDataChange>(member.Id,
                                                         ATCMeetingDataChange.MemberChanged));

                            membersStorageResult.Add(new ValueTuple<ATCMeetingMemberDto, ATCMeetingDataResult>(
                                                         member.Member, 
                                                         ATCMeetingDataResult.Success));
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Log.ERROR(ex);
                        // If the write or the loop after it throws, a FailedException entry is
                        // appended for every batched member.
                        addMemberStorageCmds.ForEach(x => membersStorageResult.Add(
                                                               new ValueTuple<ATCMeetingMemberDto, ATCMeetingDataResult>(
                                                                   ATCMeetingMemberDto.FromId(x.Member.Id), 
                                                                   ATCMeetingDataResult.FailedException(ex))));
                    }
                }

                // The change may hold no per-member entries when nothing was stored.
                ATCMeetingDataChangeDto addMemberChanges =
                    ATCMeetingDataChangeDto.New.Single(this.Id, 
                                                       ATCMeetingDataChange.MembersSelected,
                                                       addMemberDtoChanges);

                // Overall result is Success; the per-member outcomes sit in membersStorageResult.
                ATCMeetingDataResultDto addMemberResult =
                    ATCMeetingDataResultDto.New.Single(this.Id,
                                                      ATCMeetingDataResult.Success,
                                                      membersStorageResult);

                // Pairs the input keys with addMemberDtoResult by position. A failed sync is only
                // logged and does not stop the operation.
                if (addMemberResult.SyncMeeting0Members(membersDictionary.Select(x => x.Key),
                                                        addMemberDtoResult) == false)
                {
                    Log.ERROR(() => $"SyncRoom0Members for meeting {this.Id} failed");
                }

                /* forward to rooms where the members are to be added */
                ValueTuple<ATCMeetingDataChangeDto, ATCMeetingDataResultDto> roomResult =
                    await this.AddRoomMembersToRoomsAsync(client,
                                                            rooms,
                                                            calledFromMemberId,
                                                            options,
                                                            exeMode,
                                                            membersDictionary.Values.ToArray(),
                                                            addMemberChanges,
                                                            addMemberResult);

                // Room forwarding returns the DTOs to use from here on, replacing the local ones.
                addMemberChanges = roomResult.Item1;
                addMemberResult = roomResult.Item2;

                if ((exeMode & ExecutionMode.NoEvent) == 0)
                {
                    // Runs after room forwarding, so the pending change and event carry the
                    // combined changes. Only the first result item is passed.
                    this.InitPendingChange(getChangeCounter, addMemberChanges, addMemberResult.Items[0]);
                    this.Server.RaiseMeetingChanged(addMemberChanges);
                }

                return new ValueTuple<ATCMeetingDataResultDto, ATCMeetingDataChangeDto>(
                           addMemberResult,
                           addMemberChanges);
            }
            catch (ATSecurityException sex)
            {
                // Security failures return AccessDenied with an empty change set, and no event is
                // raised.
                this.Log.ERROR(sex);
                ATCMeetingDataResultDto addMemberResultE =
                    ATCMeetingDataResultDto.New.Single(this.Id,
                                                      ATCMeetingDataResult.AccessDeniedException(sex),
                                                      null);

                return new ValueTuple<ATCMeetingDataResultDto, ATCMeetingDataChangeDto>(
                    addMemberResultE,
                    ATCMeetingDataChangeDto.Empty(null));
            }
            catch (Exception ex)
            {
                // Covers every other failure, including the empty room id rejected at the start.
                // Returns FailedException with an empty change set.
                this.Log.ERROR(ex);
                ATCMeetingDataResultDto addMemberResultE =
                    ATCMeetingDataResultDto.New.Single(this.Id,
                                                      ATCMeetingDataResult.FailedException(ex),
                                                      null);

                return new ValueTuple<ATCMeetingDataResultDto, ATCMeetingDataChangeDto>(
                    addMemberResultE,
                    ATCMeetingDataChangeDto.Empty(null));
            }
        }
    }
}
