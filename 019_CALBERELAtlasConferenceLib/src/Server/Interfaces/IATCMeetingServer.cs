/*
 * Declares the server side seen by meeting clients: a flags enum of switchable background work,
 * the server interface and a set of counters. The server interface repeats the client contract's
 * operations but passes the calling ATCMeetingClientImpl first, except in
 * GetMeetingSettingsTemplatesAsync. It reports changes through the MeetingChanged event rather
 * than a callback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;

namespace CALBEREL.Atlas.ConferenceLib.Server.Interfaces
{
    /// <summary>
    /// Background work of a meeting server that can be switched on and off.
    /// </summary>
    [Flags]
    public enum ATCMeetingServerBackgroundOperations
    {
        None = 0,
        Cleanup = 0x01,
        Scheduling = 0x02,
        /// <summary>
        /// All is 0x03, the union of both bits; test single items with a mask, because
        /// HasFlag(None) is true for any value.
        /// </summary>
        All = Cleanup | Scheduling,
    }

    /// <summary>
    /// The meeting server as its clients (ATCMeetingClientImpl) see it: every request names the
    /// calling client, every change is raised as MeetingChanged.
    /// </summary>
    public interface IATCMeetingServer
    {
        event EventHandler<ATCMeetingDataChangedEventArgs> MeetingChanged;

        /// <summary>
        /// A combination of the enum's flags; None means neither cleanup nor scheduling is enabled.
        /// </summary>
        ATCMeetingServerBackgroundOperations BackgroundOperationsEnabled { get; }

        /// <summary>
        /// Users that may read the meeting, or null when the meeting is unknown.
        /// </summary>
        List<ATUri> GetUsersWithCanRead(ATGuid meetingId);

        /// <summary>
        /// Unlike the client contract, takes no options argument.
        /// </summary>
        Task<ATCMeetingDataResultDto> GetMeetingDataAsync(ATCMeetingClientImpl client, ATCMeetingDataChangeDto request);
        Task<ATCMeetingDataResultDto> SetMeetingDataAsync(ATCMeetingClientImpl client, ATCMeetingContainerDto container, ATGuid? calledFromMemberId, ATCMeetingOptionsDto options);
        Task<ATCMeetingDataResultDto> SetMemberDataAsync(ATCMeetingClientImpl client, ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options);
        /// <summary>
        /// Names the caller by user id, as in the client contract, and takes the members to add
        /// along with the container.
        /// </summary>
        Task<ATCMeetingDataResultDto> CreateMeetingAsync(ATCMeetingClientImpl client, ATCMeetingContainerDto container, ATCMeetingMemberDto[] members, ATUri calledFromUserId, ATCMeetingOptionsDto[] options);
        Task<ATCMeetingDataResultDto> RemoveMeetingAsync(ATCMeetingClientImpl client, ATGuid meetingId, ATGuid? calledFromMemberId, ATCMeetingOptionsDto options);
        Task<ATCMeetingDataResultDto> AddMembersAsync(ATCMeetingClientImpl client, ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options);
        Task<ATCMeetingDataResultDto> ReplaceMembersAsync(ATCMeetingClientImpl client, ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid[] rooms, ATGuid[] appointmentIds, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options);
        Task<ATCMeetingDataResultDto> RemoveMembersAsync(ATCMeetingClientImpl client, ATGuid meetingId, ATGuid[] members, ATGuid[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options);
        Task<ATCMeetingDataResultDto> SetAppointmentsAsync(ATCMeetingClientImpl client, ATGuid meetingId, ATCMeetingAppointmentDto[] appointmentsAddOrUpdate, ATGuid[] appointmentsRemove, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options);
        Task<ATCMeetingDataResultDto> SetRoomDataAsync(ATCMeetingClientImpl client, ATGuid meetingId, ATCMeetingRoomDto[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options);
        Task<ATCMeetingDataResultDto> SetRoomMemberDataAsync(ATCMeetingClientImpl client, ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options);
        /// <summary>
        /// Takes no client, only the calling user's id.
        /// </summary>
        Task<(ATCMeetingSettingsTemplate[] Templates, bool IsHostedModeActive)> GetMeetingSettingsTemplatesAsync(ATUri calledFromUserId, ATCMeetingOptionsDto options);
        Task<(ATUri UserId, ATCMeetingMemberDto Member)[]> ResolveMembersAsync(ATCMeetingClientImpl client, ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid? calledFromMemberId);
    }

    /// <summary>
    /// Counters of the meeting server.
    /// </summary>
    public interface IATCConferenceLibMetrics
    {
        /// <summary>
        /// The value parameters of the planned-member methods default to 1 and those of the resets
        /// to 0, so callers changing by one or resetting to zero may omit them.
        /// </summary>
        void IncrementMeetingsStartedTotal();
        void IncrementMeetingsActive();
        void DecrementMeetingsActive();
        void ResetMeetingsActive(int value = 0);
        void IncrementMeetingMemberPlanned(int value = 1);
        void DecrementMeetingMemberPlanned(int value = 1);
        void ResetMeetingMemberPlanned(int value = 0);
    }
}
