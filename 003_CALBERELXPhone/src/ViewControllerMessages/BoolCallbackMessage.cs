/*
 * Requests that ask the message handler a yes/no question, with the answer delivered as a bool
 * through the inherited callback. Each static factory pins the message state that tells the
 * handler which question is asked, and the private constructors keep that pairing fixed. The call
 * question carries CallId, the meeting question carries MeetingId, and the other two carry
 * neither.
 */
using System;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class BoolCallbackMessage : MessengerViewControllerCallbackArgs<bool>
    {
        /// <summary>
        /// Left as Guid.Empty unless the message is built through IsCallInitiatedFromDatev.
        /// </summary>
        public Guid CallId { get; }

        /// <summary>
        /// Null unless the message is built through IsMeetingWindowVisible.
        /// </summary>
        public string MeetingId { get; }


        private BoolCallbackMessage(ViewControllerMessageState a_state, Action<bool> a_callback) : base(a_state, a_callback)
        { }


        private BoolCallbackMessage(ViewControllerMessageState a_state, Guid a_callId, Action<bool> a_callback) : base(a_state, a_callback)
        {
            CallId = a_callId;
        }


        private BoolCallbackMessage(ViewControllerMessageState a_state, string a_meetingid, Action<bool> a_callback) : base(a_state, a_callback)
        {
            MeetingId = a_meetingid;
        }


        public static BoolCallbackMessage IsDashboardLoggingEnabled(Action<bool> a_callback)
        {
            return new BoolCallbackMessage(ViewControllerMessageState.IsDashboardLoggingEnabled, a_callback);
        }


        public static BoolCallbackMessage IsCallInitiatedFromDatev(Guid a_callId, Action<bool> a_callback)
        {
            return new BoolCallbackMessage(ViewControllerMessageState.IsCallInitiatedFromDatev, a_callId, a_callback);
        }


        public static BoolCallbackMessage IsMeetingWindowVisible(string a_meetingId, Action<bool> a_callback)
        {
            return new BoolCallbackMessage(ViewControllerMessageState.IsMeetingWindowVisible, a_meetingId, a_callback);
        }

        public static BoolCallbackMessage IsOffice365ClientCalendarSyncProcessRunning(Action<bool> a_callback)
        {
            return new BoolCallbackMessage(ViewControllerMessageState.IsOffice365ClientCalendarSyncProcessRunning, a_callback);
        }
    }
}
