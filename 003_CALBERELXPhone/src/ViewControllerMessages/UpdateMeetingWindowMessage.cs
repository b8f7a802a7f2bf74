/*
 * Tells the handler to update the meeting window for the given meeting id, passing the id and the
 * window together; no reply is expected.
 */
using System.Windows;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class UpdateMeetingWindowMessage : ViewControllerMessage
    {
        public string MeetingId { get; }

        public Window MeetingWindow { get; }

        public UpdateMeetingWindowMessage(string a_meetingId, Window a_meetingWindow) : base(ViewControllerMessageState.UpdateMeetingWindow)
        {
            MeetingId = a_meetingId;
            MeetingWindow = a_meetingWindow;
        }
    }
}
