namespace CALBEREL.Atlas.IM
{
    /// <summary>
    /// Arguments of the event that the alert message was presented.
    /// </summary>
    public class IMAlertChatSessionEventArgs : System.EventArgs
    {
        internal IMAlertChatSessionEventArgs(IMChatSession a_chat, IMMessage a_message)
        {
            // Same shape as the new-chat arguments but without an AutoClose switch.
            Session = a_chat;
            Message = a_message;
        }

        /// <summary>
        /// Chat session.
        /// </summary>
        public IMChatSession Session { get; private set; }

        /// <summary>
        /// Message.
        /// </summary>
        public IMMessage Message { get; private set; }
    }
}
