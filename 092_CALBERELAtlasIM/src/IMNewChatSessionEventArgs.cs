namespace CALBEREL.Atlas.IM
{
    /// <summary>
    /// Arguments of the event that a new chat was created.
    /// </summary>
    public class IMNewChatSessionEventArgs : System.EventArgs
    {
        internal IMNewChatSessionEventArgs(IMChatSession a_chat, IMMessage a_message)
        {
            // Only this assembly can build these arguments.
            Session = a_chat;
            Message = a_message;
            // AutoClose starts true, so the session closes on the remote's normal completion
            // unless a handler sets it to false.
            AutoClose = true;
        }

        /// <summary>
        /// New chat session.
        /// </summary>
        public IMChatSession Session { get; private set; }

        /// <summary>
        /// Initial message.
        /// </summary>
        public IMMessage Message { get; private set; }

        /// <summary>
        /// (Default = true) if true, this chat window will automatically be closed by the system when receiving the "normal completion" event from remote.
        /// However, in some special scenarios, you may want to receive messages or files from partners after remote closing this chat dialogue, you can set this property to false.
        /// Then you must manually close this chat dialogue by calling Close method to send the "normal completion" to the other chat members.
        /// </summary>
        public bool AutoClose { get; set; }
    }
}
