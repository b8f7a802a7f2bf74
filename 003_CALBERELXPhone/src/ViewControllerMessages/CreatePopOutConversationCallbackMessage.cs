/*
 * Asks the handler to open the given conversation in its own pop-out window and pass that window
 * back through the callback.
 */
using System;
using System.Windows;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class CreatePopOutConversationCallbackMessage : MessengerViewControllerCallbackArgs<Window>
    {
        public XPConversation Conversation { get; }

        public CreatePopOutConversationCallbackMessage(XPConversation a_conversation, Action<Window> a_callback) : base(
                    ViewControllerMessageState.CreatePopOutConversation, a_callback) 
        {
            Conversation = a_conversation;
        }
    }
}
