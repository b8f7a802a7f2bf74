/*
 * Asks the handler for the conversation control hosted inside a given pop-out window, returned
 * through the UserControl callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class GetCtrlConversationFromPopOutConversationCallbackMessage : MessengerViewControllerCallbackArgs<UserControl>
    {
        public Window PopOutConversation { get; }

        public GetCtrlConversationFromPopOutConversationCallbackMessage(Window a_popOutConversation, Action<UserControl> a_callback) : base(ViewControllerMessageState.GetCtrlConversationFromPopOutConversation, a_callback)
        {
            PopOutConversation = a_popOutConversation;
        }
    }
}
