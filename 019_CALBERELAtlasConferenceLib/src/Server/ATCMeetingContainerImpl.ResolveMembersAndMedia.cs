using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Server;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
    public partial class ATCMeetingContainerImpl
    {
        #region Public Methods
        
        /// <summary>
        /// Resolves the members e.g. from an appoitment.
        /// Unresolved members are unknown SIP when the default UI service is not available.
        /// The best one can do in this case is to create a meeting member DTO for the unresolved
        /// members on the client and add them to the meeting as SIP members.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="calledFromMemberId">The called from member ID.</param>
        /// <param name="membersDictionary">The members to resolve by user id.</param>
        /// <returns>List of optional resolved members.</returns>
        public async Task<(ATUri MemberToResolveUserId, ATCMeetingMemberDto ResolvedMember)[]> ResolveMembersAsync(ATCMeetingClientImpl client, ATGuid? calledFromMemberId, ATOrderedDictionary<ATUri, ATCMeetingMemberDto> membersDictionary)
        {
            // Any failure, including a failed access check or an invalid container, is logged and
            // turned into an empty array, so callers cannot tell an error from an empty input
            // dictionary.
            try
            {
                // make sure the container is valid
                this.ThrowValid(false, false);

                // check if the meeting caps read should be rechecked as we do not want to pull the object we 
                // may just have deleted before
                await this.ReadFromStorageAsync(false, ATCMeetingStorageDataFilter.Off, false).ConfigureAwait(false);

                // compute called from member id
                calledFromMemberId = this.TryGetCalledFromMemberId(client, calledFromMemberId);

                // check access
                this.AccessCheck(client, calledFromMemberId, ATCMeetingCaps.CanAddMember);

                // get members from room and resolve
                List<(ATUri MemberToResolveUserId, ATCMeetingMemberDto ResolvedMember)> resolvedMembers = new List<(ATUri, ATCMeetingMemberDto)>();
                // Each key of membersDictionary yields exactly one result entry, in dictionary
                // order; the paired member stays null when neither the room nor resolution
                // supplies one, so callers can see which user ids stayed unresolved.
                foreach (KeyValuePair<ATUri, ATCMeetingMemberDto> memberNotOrganizer in membersDictionary)
                {
                    // get member to resolve user id
                    ATUri memberToResolveUserId = memberNotOrganizer.Key;

                    // get potentially stored member
                    ATCMeetingMemberDto resolvedMember = null;
                    ATGuid id;
                    ATCMeetingMemberStorageDto memberStgContainer;
                    // A member already stored in the room wins over the caller's DTO, so the
                    // returned DTO carries the ids kept in the room rather than fresh ones; both
                    // lookups must succeed, as a user id index entry without a stored member falls
                    // through to resolving.
                    if (this.MembersByUserId.TryGetValue(memberToResolveUserId, out id) && this.Members.TryGetValue(id, out memberStgContainer))
                    {
                        resolvedMember = memberStgContainer.Member;
                    }

                    // resolve member
                    else
                    {
                        // Resolution runs on the caller's DTO itself, so on success that same
                        // instance is returned and may have been changed in place by
                        // TryResolveMember.
                        ATOperationResult resolveMemberResult = memberNotOrganizer.Value.TryResolveMember(this.Server.Services);
                        if (resolveMemberResult.Success)
                        {
                            // set resolved member
                            resolvedMember = memberNotOrganizer.Value;

                            // check if member is not stored, but resolvedMember user id is stored,
                            // i.e. it was just resolved because added as sip
                            ATUri resolvedMemberUserId = resolvedMember.UserId.GetOptionalValueOrDefault(null);
                            // Only a member that ends up with a user id can be matched against the
                            // room; without one the freshly resolved DTO is kept as is.
                            if (resolvedMemberUserId != null)
                            {
                                // The user id known after resolving can differ from the key used
                                // for the first lookup, e.g. a SIP entry that resolves to a stored
                                // user, so the room is searched a second time with it.
                                if (this.MembersByUserId.TryGetValue(resolvedMemberUserId, out id) && this.Members.TryGetValue(id, out memberStgContainer))
                                {
                                    // make sure we use the dto containing the guids we need, i.e. replace the resolved version of the member
                                    // with the resolved version of the member stored in the room; the member id is especially important
                                    // to make sure that updates e.g. on appoitment level refer to the correct member dto
                                    resolvedMember = memberStgContainer.Member;
                                }
                            }
                        }
                        else
                        {
                            // warning output
                            this.Log.WARNING(() => $"Could not resolve member for user id to resolve '{memberToResolveUserId}'. Reason: {resolveMemberResult.GetConcatenatedMessages()}");
                        }
                    }

                    // add to collection
                    resolvedMembers.Add((memberToResolveUserId, resolvedMember));

                    // trace output
                    this.Log.TRACE($"Resolved member '{resolvedMember?.Id}' with user id '{resolvedMember?.UserId}' for user id to resolve '{memberToResolveUserId}'.");
                }

                // return result
                return resolvedMembers.ToArray();
            }
            catch (ATSecurityException e)
            {
                // trace
                this.Log.ERROR(e);

                // return empty array
                return Array.Empty<(ATUri MemberToResolveUserId, ATCMeetingMemberDto ResolvedMember)>();
            }
            catch (Exception ex)
            {
                // trace
                this.Log.ERROR(ex);

                // return empty array
                return Array.Empty<(ATUri MemberToResolveUserId, ATCMeetingMemberDto ResolvedMember)>();
            }
        }

        /// <summary>
        /// Adds media considering the options provided e.g. to determine the actual media change.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="appointment">The appointment.</param>
        /// <param name="options">The meeting options.</param>
        public async Task<(ATCMeetingDataResultDto DataResult, ATCMeetingDataChangeDto DataChange)> AddMediaAsync(ATCMeetingClientImpl client, ATCMeetingAppointment appointment, ATCMeetingOptionsDto[] options)
        {
            // check if the meeting caps read should be rechecked as we do not want to pull the object we 
            // may just have deleted before
            await this.ReadFromStorageAsync(false, ATCMeetingStorageDataFilter.Off, false).ConfigureAwait(false);

            // evaluate dtos
            options.ThrowIfContainsNull(nameof(this.AddMediaAsync), nameof(options));

            // evaluate state
            this.EvaluateRoomAllowed(client);

            // determine media change due to options
            ATCMeetingMediaType mediaChange = ATCMeetingMediaType.Undefined;
            // Members without any state yet count as present alongside those in an active room
            // state; members in other states get no media notification.
            List<ATCMeetingMemberDto> roomMembersCurrent = this.membersDictionary.Where(x => x.Value.StateAt == ATCMeetingMemberState.Undefined || ATCMeetingConstants.RoomActiveMemberStates.Contains(x.Value.StateAt.ValueOrDefault)).Select(x => x.Value).ToList();

            // get media changes of the options
            Array.ForEach(options, x => mediaChange |= x.UpdateMedia);

            // trace output
            this.Log.TRACE($"Computed media change '{mediaChange}' due to options '{options}' with current members '{roomMembersCurrent}'.");

            // get room members to notify
            List<ATCMeetingMemberDto> roomMembersToNotify = roomMembersCurrent.WhereTrue(x => x.CallRelatedMediaStates != ATCMeetingMediaType.Undefined).ToList();

            // trace output
            this.Log.TRACE($"Computed room members to notify '{roomMembersToNotify}' due to member media states != '{ATCMeetingMediaType.Undefined}'.");

            // prepare result
            (ATCMeetingDataResultDto DataResult, ATCMeetingDataChangeDto MeetingDataChange) result = (default, default);

            // switch state and media
            if (mediaChange != ATCMeetingMediaType.Undefined)
            {
                // update state and media
                result = await this.AddMediaAsync(client, ATCMeetingCaps.CanControlRoomSwitch, roomMembersToNotify, mediaChange, this.RoomDto.State).ConfigureAwait(false);

                // check for success
                if (!result.DataResult.Success)
                {
                    // A failed media update raises an exception instead of returning the failed
                    // result, so a non-default result returned from here always reports success.
                    throw new ATCMeetingContainerException(() => $"Adding media {mediaChange} ro room ({this.Room.ActiveMedia}, {roomMembersCurrent.Count} members) failed.", this.LogContext, result.DataResult);
                }

                // trace output
                this.Log.TRACE($"INSIDE '{nameof(this.AddMediaAsync)}'");
            }
            else
            {
                // trace output
                this.Log.TRACE($"INSIDE '{nameof(this.AddMediaAsync)}' - LEAVING EARLY AS MEDIA CHANGE == '{ATCMeetingMediaType.Undefined}'");
            }

            // return
            return result;
        }

        /// <summary>
        /// Applies the disabled media.
        /// Note this needs to better be called before other media changes, i.e. epecially before updating media due to participants.
        /// </summary>
        public async Task<(ATCMeetingDataResultDto DataResult, ATCMeetingDataChangeDto MeetingDataChange)> AddDisabledMediaAsync(ATCMeetingClientImpl client)
        {
            // check if the meeting caps read should be rechecked as we do not want to pull the object we 
            // may just have deleted before
            await this.ReadFromStorageAsync(false, ATCMeetingStorageDataFilter.Off, false).ConfigureAwait(false);

            // evaluate state
            this.EvaluateRoomAllowed(client);

            // determine media change due to options
            ATCMeetingMediaType mediaChange = ATCMeetingMediaType.Undefined;
            // Only media that the room can add are considered; a disabled media outside
            // RoomAllAddableMedias is never applied here.
            foreach (ATCMeetingMediaType media in ATCMeetingMediaTypeInfo.RoomAllAddableMedias)
            {
                // get media changes if media is disabled
                if (this.meetingOptionsDisabledMedias.Contains(media))
                {
                    // Disabled medias are combined as flags, e.g. two disabled medias yield one
                    // change holding both bits, applied in a single update.
                    mediaChange |= media;
                }
                else
                {
                    // trace output
                    this.Log.TRACE(() => $"Adding disabled media {media} to room skipped.");
                }
            }

            // trace output
            this.Log.TRACE($"Computed media change '{mediaChange}' due to disabled medias '{this.meetingOptionsDisabledMedias}'. Applying it without sending any infos to other members.");

            // prepare result
            (ATCMeetingDataResultDto DataResult, ATCMeetingDataChangeDto MeetingDataChange) result = (default, default);

            // update state and media without confs if media present (which it always should be)
            if (mediaChange != ATCMeetingMediaType.Undefined)
            {
                // directly update media as we cannot evaluate missing confs anyway
                // thus we do not have to create a proper member list
                result = await this.UpdateAppointmentAsync(client, ATCMeetingCaps.CanControlRoomSwitch, new List<ATCMeetingMemberDto>(), mediaChange, this.RoomDto.State).ConfigureAwait(false);

                // throw exception on fail
                if (!result.DataResult.Success)
                {
                    // As in AddMediaAsync, a failed update throws; when no media is disabled
                    // nothing is updated and the default result with null parts is returned, so
                    // callers must check for that before reading DataResult.
                    throw new ATCMeetingContainerException(() => $"Adding media '{mediaChange}' ro room ({this.Room.ActiveMedia}) failed.", this.LogContext, result.DataResult);
                }

                // trace output
                this.Log.TRACE($"INSIDE '{nameof(this.AddMediaAsync)}'");
            }
            else
            {
                // trace output
                this.Log.TRACE($"INSIDE '{nameof(this.AddMediaAsync)}' - LEAVING EARLY AS MEDIA CHANGE == '{ATCMeetingMediaType.Undefined}'");
            }

            // return
            return result;
        }
        #endregion

    }
}
