/*
 * Tells the handler to show the meeting of a conversation. MeetingId and Subject are read from the
 * conversation on each access and are null when the conversation, or for MeetingId its meeting
 * info, is null.
 */
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class ShowMeetingMessage : ViewControllerMessage
    {
        public string MeetingId => Conversation?.MeetingInfo?.MeetingId;
        public string Subject => Conversation?.Subject;
        
        public XPConversation Conversation { get; }

        public ShowMeetingMessage(XPConversation a_conversation) : base(ViewControllerMessageState.ShowMeeting)
        {
            Conversation = a_conversation;
        }
    }
}
