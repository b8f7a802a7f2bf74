/*
 * Carries messages that arrived in one chat session, identified by its DateTime id, supplied
 * either as a ready list or as a single message. ToString lists each message on its own line after
 * the id's time of day.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CALBEREL.Atlas.IM
{
    /// <summary>
    /// NewMessage事件内容
    /// </summary>
    internal class IMNewMessageEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_sessionId">SessionId</param>
        /// <param name="a_messages">Messages</param>
        public IMNewMessageEventArgs(DateTime a_sessionId, IReadOnlyList<IMMessage> a_messages)
        {
            SessionId = a_sessionId;
            Messages = a_messages;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_sessionId">SessionId</param>
        /// <param name="a_message">Message</param>
        public IMNewMessageEventArgs(DateTime a_sessionId, IMMessage a_message)
        {
            SessionId = a_sessionId;
            // A single message is wrapped in a one-element list, so Messages has the same shape
            // whichever constructor ran.
            Messages = new List<IMMessage>() { a_message };
        }

        /// <summary>
        /// SessionId
        /// </summary>
        public DateTime SessionId { get; private set; }

        /// <summary>
        /// Messages
        /// </summary>
        public IReadOnlyList<IMMessage> Messages { get; private set; }

        /// <inheritdoc />
        public override string ToString()
        {
            StringBuilder ret = new StringBuilder("IMNewMessageEvent:");
            ret.AppendLine();
            ret.AppendFormat("SessionId: {0}", SessionId.ToString("HH:mm:ss.fff"));
            // Writes one line per message, so a batch of three messages gives three "message:"
            // lines after the id line.
            foreach (IMMessage i in Messages)
            {
                ret.AppendLine();
                ret.AppendFormat("message: {0}", i);
            }

            return ret.ToString();
        }
    }
}
