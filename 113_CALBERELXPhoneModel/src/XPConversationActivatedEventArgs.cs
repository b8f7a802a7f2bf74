using System;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Handles the events related to activating conversations through the user interface.
    /// </summary>
    public class XPConversationActivatedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="a_conversation">The conversation, may be null.</param>
        /// <param name="a_reason">The activation reason for the conversation.</param>
        /// <param name="a_new">Just created.</param>
        public XPConversationActivatedEventArgs(XPConversation a_conversation, XPCReason a_reason, bool a_new = false)
        {
            // Values are fixed at construction; the setters are private.
            Conversation = a_conversation;
            Reason = a_reason;
            NewConversation = a_new;
        }

        /// <summary>
        /// Gets the conversation or null.
        /// </summary>
        public XPConversation Conversation { get; private set; }
        /// <summary>
        /// Gets the activation reason for the conversation.
        /// </summary>
        public XPCReason Reason { get; private set; }
        /// <summary>
        /// Gets whether the conversation was just created.
        /// </summary>
        public bool NewConversation { get; private set; }
    }
}
