/*
 * Asks the handler to build a conversation toaster window from the given toast data and return the
 * created window through the callback.
 */
using System;
using System.Windows;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class CreateConversationToastCallbackMessage : MessengerViewControllerCallbackArgs<Window>
    {
        public XPCToast ToastData { get; }

        public CreateConversationToastCallbackMessage(XPCToast a_toastData, Action<Window> a_callback) : base(
            ViewControllerMessageState.CreateConversationToaster, a_callback)
        {
            ToastData = a_toastData;
        }
    }
}
