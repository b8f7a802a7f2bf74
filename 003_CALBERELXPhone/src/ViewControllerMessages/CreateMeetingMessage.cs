/*
 * Tells the handler to start a meeting with the given contacts; no reply is expected, so there is
 * no callback.
 */
using System.Collections.Generic;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class CreateMeetingMessage : ViewControllerMessage
    {
        public IEnumerable<XPContact> Contacts { get; }

        public CreateMeetingMessage(IEnumerable<XPContact> a_contacts) : base(ViewControllerMessageState.CreateMeeting)
        {
            Contacts = a_contacts;
        }
    }
}
