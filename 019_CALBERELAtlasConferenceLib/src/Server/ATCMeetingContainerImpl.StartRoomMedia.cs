/*
 * Starts a single media type for a meeting room through the server's media service and copies the
 * ids it returns back onto the room and its members. Each member is first looked up in Members.
 * The stored member is cloned and the incoming values are applied to the clone, and the clones go
 * to the service, while the caller's member objects are kept in the same order to receive the
 * returned ids. For screen sharing, the presenter on the room option is completed before the call.
 * The result is true only if the room or some member actually changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Server.Interfaces;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
    public partial class ATCMeetingContainerImpl
    {
        /// <summary>
        /// Returns false without error if media is None, if a member is unknown, or if the service
        /// returns no room id. It also returns false if an exception is caught while throws is
        /// false.
        /// </summary>
        private async Task<bool> StartRoomMediaAsync(ATCMeetingRoomDto room,
            ATCMeetingMediaType media, List<ATCMeetingMemberDto> roomMembers, ATCMeetingOptionsDto[] options,
            ATGuid? calledFromMemberId, bool throws)
        {
            if (media == ATCMeetingMediaType.None) {
                return false;
            }
            try {
                // create MeetingMember array to pass to server
                if (!media.IsOnlyOneBitSet()) {
                    // A combined value made of two flags is rejected here. The exception is raised
                    // inside the try, so it is logged and only rethrown when throws is set.
                    throw new ArgumentOutOfRangeException(nameof(media));
                }
                List<ATCMeetingMemberDto> toUpdate = new List<ATCMeetingMemberDto>();
                List<ATCMeetingMemberDto> toServer = new List<ATCMeetingMemberDto>();
                foreach (ATCMeetingMemberDto member in roomMembers) {
                    if (!Members.TryGetValue(member.Id, out ATCMeetingMemberStorageDto storeMember)) {
                        // One unknown member aborts the whole start before the service is called,
                        // so no partial start happens.
                        return false;
                    }
                    toUpdate.Add(member);
                    // toUpdate and toServer grow in step, so index i refers to the same member in
                    // both lists. Later code relies on this to map returned ids back.
                    ATCMeetingMemberDto cloneMember = storeMember.Member.Clone();
                    cloneMember.Update(member, out _);
                    toServer.Add(cloneMember);
                }

                // find option
                ATCMeetingOptionsDto option = options.GetOptionByMedia(ATCMeetingOptionType.Room, media, true);
                if (media == ATCMeetingMediaType.ScreenSharing) {
                    // for ScreenSharing the ScreenSharingPresenter needs MemberId and MemberDisplayName
                    // if the presenter display name is empty, take it from the first member with a screen sharing media id
                    if (option?.ScreenSharingPresenter != null &&
                        string.IsNullOrEmpty(option.ScreenSharingPresenter.Value.Item2)) {
                        // Takes the first member whose screen sharing media id has a non-empty
                        // array. The first element of that array becomes the second item of the
                        // presenter.
                        ATCMeetingMemberDto presenter = toServer.FirstOrDefault(m =>
                            m.MediaIdScreenSharing != null && m.MediaIdScreenSharing.Value.Item2 != null &&
                            m.MediaIdScreenSharing.Value.Item2.Length > 0);
                        if (presenter?.MediaIdScreenSharing != null &&
                            presenter.MediaIdScreenSharing.Value.Item2 != null &&
                            presenter.MediaIdScreenSharing.Value.Item2.Length > 0) {
                            option.ScreenSharingPresenter = (presenter.Id, presenter.MediaIdScreenSharing.Value.Item2[0]);
                        }
                    }
                }
                (object, object[]) ids = await Server.Services.StartRoomMediaAsync(
                    room.Id,
                    room.ToMediaIds(),
                    media,
                    Container,
                    TryGetOrganizerUserId(),
                    TryGetUserId(calledFromMemberId),
                    toServer.ToArray(),
                    room,
                    option).ConfigureAwait(false);
                // A null room id means nothing was started, and no local state has been touched
                // yet.
                if (ids.Item1 == null) {
                    return false;
                }
                // Member ids are matched to members by position, so the counts must agree.
                if (ids.Item2.Length != toUpdate.Count) {
                    throw new InvalidOperationException("Count of members and mediaIds not equal.");
                }
                bool dataChanged = false;
                // A null ActiveMedia counts as None. The flag is ORed in only if it is missing, so
                // starting an already active media does not count as a change.
                if ((room.ActiveMedia.GetValueOrDefault() & media) == ATCMeetingMediaType.None) {
                    // add new flag to active media
                    room.ActiveMedia = room.ActiveMedia.GetValueOrDefault() | media;
                    dataChanged = true;
                }
                // for screen sharing set ScreenSharingPresenter
                if (media == ATCMeetingMediaType.ScreenSharing) {
                    // set room presenter with the most up to date value
                    if (option?.ScreenSharingPresenter != null) {
                        // The room presenter is replaced only when the option's presenter differs
                        // in either item.
                        if ((room.ScreenSharingPresenter == null ||
                             (option.ScreenSharingPresenter.Value.Item1 != room.ScreenSharingPresenter.Value.Item1 ||
                              option.ScreenSharingPresenter.Value.Item2 !=
                              room.ScreenSharingPresenter.Value.Item2))) {
                            room.ScreenSharingPresenter = option.ScreenSharingPresenter;
                            dataChanged = true;
                        }
                    }
                }

                // Each change is ORed into dataChanged, so a single change anywhere yields true.
                dataChanged |= room.SetMediaId(media, ids.Item1);
                for (int i = 0; i < ids.Item2.Length; i++) {
                    // A null entry leaves that member's media id as it was.
                    if (ids.Item2[i] != null) {
                        dataChanged |= toUpdate[i].SetMediaId(media, ids.Item2[i]);
                    }
                }
                return dataChanged;
            } catch (Exception ex) {
                // The error is logged whether or not it is rethrown.
                Log.ERROR(() => $"{nameof(ex)}: {ex}");
                if (throws) {
                    throw;
                }
            }
            return false;
        }

        /// <summary>
        /// These are bit flags, and the combined members are ORs of the single bits. For example,
        /// NoQueueNoAccessCheckNoEvent is 1|2|4 = 7, and External (0) sets no bit.
        /// </summary>
        [Flags, SuppressMessage("ReSharper", "InconsistentNaming")]
        public enum ExecutionMode
        {
            External = 0,
            NoQueueNoAccessCheck = NoAccessCheck | NoQueue,
            NoQueueNoEvent = NoEvent | NoQueue,
            NoQueueNoAccessCheckNoEvent = NoEvent | NoAccessCheck | NoQueue,
            NoQueue = 1,
            NoAccessCheck = 2,
            NoEvent = 4,
        }
    }
}
