using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CALBEREL.Atlas.ConferenceLib.Client;

namespace CALBEREL.Atlas.ConferenceLib.Services
{
    /// <summary>
    /// Persistent store of the meeting server: meetings with their members, rooms and
    /// appointments, the settings templates and the access data.
    /// </summary>
    public interface IATCMeetingStorage
    {
        Task<List<ATGuid>> GetAllContainerWithNoAppointments(DateTime containerModifiedTimeOlderThan);
        Task<Dictionary<ATGuid, List<ATGuid>>> GetContainerWithOldAppointments(DateTime appointmentStartTimeOlderThan);
        Task<List<ATGuid>> GetContainerWithFutureAppointments(DateTime appointmentStartTimeEqualsOrNewerThan);
        Task<ATCMeetingSettingsTemplate[]> GetSettingsTemplatesAsync(ATUri user = null);
        void InitDefaultSettingsTemplates(ATCMeetingSettingsTemplate[] settingsTemplates);
        Task<(ATGuid containerId, ATCMeetingAccess access, List<ATCMeetingMemberAccess> members)[]> GetAllMeetingAccessAsync();
        Task<bool> ClearStorage();
        Task<bool> MeetingExistsAsync(ATGuid meetingId);
        Task<bool> MeetingRoomExistsAsync(ATGuid meetingId);
        Task<ATCMeetingStorageDto> ReadMeetingByIdAsync(ATGuid meetingId, ATCMeetingStorageDataFilter filter = ATCMeetingStorageDataFilter.Off);
        Task<List<ATCMeetingStorageDto>> ReadMeetingsAllAsync(ATCMeetingStorageDataFilter filter = ATCMeetingStorageDataFilter.Off);
        Task<List<ATCMeetingStorageDto>> ReadMeetingsByUserAsync(ATUri user, ATCMeetingStorageDataFilter filter = ATCMeetingStorageDataFilter.Off);
        /// <summary>
        /// Writes the changes; returns the ids that failed when asked to.
        /// </summary>
        Task<List<ATGuid>> WriteMeetingAsync(ATCMeetingStorageDto data, bool returnFailedIds);
    }

    public interface IATCMeetingWebMeetingUrlProvider
    {
        Uri WebMeetingUrl { get; }
        event EventHandler OnWebMeetingUrlChanged;
    }

    /// <summary>
    /// Hands out the access ids (meeting and moderator id, member pins) of the meetings.
    /// </summary>
    public interface IATCMeetingAccessService
    {
        Uri WebMeetingUrl { get; }
        event EventHandler OnWebMeetingUrlChanged;
        ATCMeetingAccess GetAccess(ATGuid meetingId);
        ATCMeetingMemberAccess AddMemberAccess(ATGuid meetingId);
        void ReleaseAccess(ATGuid meetingId);
    }

    /// <summary>
    /// Identifies the user a request comes from.
    /// </summary>
    public interface IATCUserIdentification
    {
        ATUri Owner { get; }
    }
}
