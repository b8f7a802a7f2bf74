/*
 * Asks the handler to build a meeting toast window from the given toast data and return the window
 * through the callback. It mirrors the conversation toast message except for its state.
 */
using System;
using System.Windows;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class CreateMeetingToastCallbackMessage : MessengerViewControllerCallbackArgs<Window>
    {
        public XPCToast ToastData { get; }

        public CreateMeetingToastCallbackMessage(XPCToast a_toastData, Action<Window> a_callback) : base(
            ViewControllerMessageState.CreateMeetingToast, a_callback)
        {
            ToastData = a_toastData;
        }
    }
}
