using System.Threading.Tasks;
using AddInOutlookApp.Conference;
using AddInOutlookApp.Conference.WebApi;

namespace AddinOutlookApp.Conference
{
    /// <summary>
    /// The add-in's meetings as the conferences and the calendar watchdog see them: read and write a meeting
    /// through the web API, release a conference, and process the deleted ones.
    /// </summary>
    internal interface IConferenceManager
    {
        MeetingService MeetingService { get; }

        Task<ConferenceMeetingData> GetMeetingAsync(ConferenceMeetingData a_conferenceMeetingDataFromAppointentItem);

        Task<bool> UpdateMeetingAsync(ConferenceMeetingData a_conferenceMeetingData);

        void ReleaseConference(string a_conferenceId);

        void CheckDeletedConferenceCollection();
    }
}
