using System;
using System.Threading.Tasks;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;

namespace CALBEREL.Atlas.ConferenceLib.Services
{
    /// <summary>
    /// What the hosting server offers the meeting engine: access ids, defaults, and the media
    /// (audio/video bridge, screen sharing, chat) of the rooms and their members.
    /// </summary>
    public interface IATCMeetingServices : IATCMeetingAccessService
    {
        /// <summary>
        /// Default time spans before the start and before the end of an appointment in which its
        /// media are available; null when unknown.
        /// </summary>
        (TimeSpan, TimeSpan)? GetMediaAvailability();

        /// <summary>
        /// Language (LCID) of a meeting of the organizer, the requested one if given.
        /// </summary>
        int? GetMeetingLanguage(ATUri organizerUserId, int? requestedLcid);

        /// <summary>
        /// Starts one medium of a room; returns the id of the room medium (null if none started)
        /// and the ids of the members' media in the order of the members.
        /// </summary>
        Task<(object, object[])> StartRoomMediaAsync(ATGuid roomId, (ATCMeetingMediaType mediaType, object id)[] roomMediaIds, ATCMeetingMediaType media,
            ATCMeetingContainerDto container, ATUri organizerUserId, ATUri calledFromUserId, ATCMeetingMemberDto[] members, ATCMeetingRoomDto room, ATCMeetingOptionsDto option);

        Task StopRoomMediaAsync(ATGuid roomId, (ATCMeetingMediaType mediaType, object id)[] roomMediaIds, ATCMeetingMediaType media, ATUri calledFromUserId);

        /// <summary>
        /// Sets the state (mute etc.) of members' media of a room.
        /// </summary>
        Task SetMemberMediaAsync(ATGuid roomId, (ATCMeetingMediaType mediaType, object id)[] roomMediaIds,
            (ATCMeetingMediaType mediaType, object id, ATCMeetingMediaState state)[] memberMedia, ATCMeetingMediaSetReason reason,
            ATUri calledFromUserId, ATCMeetingRoomDto room = null);
    }
}
