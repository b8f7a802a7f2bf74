using System;
using System.Threading.Tasks;
using AddinOutlookApp.Conference;
using AddInOutlookApp.Conference;
using AddInOutlookApp.Conference.WebApi;
using Xunit;
using static CALBEREL.ClientSDK.Model.MeetingPlanningService;
using Ol = Microsoft.Office.Interop.Outlook;

namespace AddIns.Tests
{
    /// <summary>
    /// Meetings of the Outlook add-in: what the options dialog saves reaches the appointment. The meeting server (REST
    /// API) can't be had, so the test answers the conference manager's server calls.
    /// </summary>
    [Collection("Registry")]
    public class ConferenceTests
    {
        private class MeetingServer : IConferenceManager
        {
            public bool Accept;
            public ConferenceMeetingData Updated;
            public MeetingService MeetingService => null;
            public Task<ConferenceMeetingData> GetMeetingAsync(ConferenceMeetingData a_data) => Task.FromResult(a_data);
            public Task<bool> UpdateMeetingAsync(ConferenceMeetingData a_data) { Updated = a_data; return Task.FromResult(Accept); }
            public void ReleaseConference(string a_conferenceId) { }
            public void CheckDeletedConferenceCollection() { }
        }

        [Fact]
        public async Task Saved_meeting_options_reach_the_appointment_only_when_the_server_accepts_them()
        {
            Ol.Application.Reset();
            var outlook = new Ol.Application();
            OutlookHost.Start(outlook);
            var appointment = (Ol.AppointmentItem)outlook.Session.GetDefaultFolder(Ol.OlDefaultFolders.olFolderCalendar).Items.Add(Ol.OlItemType.olAppointmentItem);
            appointment.Save();
            var start = new DateTimeOffset(2030, 5, 6, 8, 0, 0, TimeSpan.Zero);
            var data = new ConferenceMeetingData
            {
                MeetingGuid = "M-1", OwnerGuid = "O-1", Language = "de",
                FormSettings = new PlannedMeetingFormSettings { PlannedStartTime = start.ToUnixTimeMilliseconds(), PlannedEndTime = start.AddHours(1).ToUnixTimeMilliseconds() },
                XphoneSettings = new PlannedMeetingXphoneSettings { Language = "fr" },
            };
            var server = new MeetingServer();

            Assert.False(await Conference.UpdateConferenceAppointment(server, appointment, data, false));
            Assert.Null(appointment.UserProperties.Find("x-c4bisconference"));

            server.Accept = true;
            Assert.True(await Conference.UpdateConferenceAppointment(server, appointment, data, false));
            Assert.False(server.Updated.IsActivated); // not sent yet
            Assert.Equal(start.UtcDateTime, appointment.StartUTC);
            Assert.Equal(start.AddHours(1).UtcDateTime, appointment.EndUTC);
            Assert.Equal(true, appointment.UserProperties.Find("x-c4bisconference").Value);
            Assert.Equal("M-1", ConferenceHelper.GetConferenceId(appointment));
            Assert.Equal("O-1", ConferenceHelper.GetOwnerGuid(appointment));
            Assert.Equal("fr", ConferenceHelper.GetLanguage(appointment).Name);
            Assert.Equal(appointment.EntryID, ConferenceHelper.GetOriginalEntryId(appointment));
        }
    }
}
