/*
 * Holds who closed a chat session, why, and the session's DateTime id, all fixed at construction.
 * ToString turns them into three lines of log text, showing the id's time of day to the
 * millisecond.
 */
using System;
using System.Text;

namespace CALBEREL.Atlas.IM
{
    internal class IMCloseSessionEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="a_sessionId">SessionId</param>
        /// <param name="a_closer">Closer</param>
        /// <param name="a_reason">Reason</param>
        public IMCloseSessionEventArgs(DateTime a_sessionId, ATUri a_closer, IMCloseStateReason a_reason)
        {
            SessionId = a_sessionId;
            Closer = a_closer;
            Reason = a_reason;
        }

        /// <summary>
        /// SessionId
        /// </summary>
        public DateTime SessionId { get; private set; }

        /// <summary>
        /// Closer
        /// </summary>
        public ATUri Closer { get; private set; }

        /// <summary>
        /// Reason
        /// </summary>
        public IMCloseStateReason Reason { get; private set; }

        /// <inheritdoc />
        public override string ToString()
        {
            StringBuilder ret = new StringBuilder("IMCloseSession:");
            ret.AppendLine();
            // Only the clock time of the id is printed, for example 09:15:42.007, so ids from
            // different days with the same time look alike.
            ret.AppendFormat("SessionId: {0}", SessionId.ToString("HH:mm:ss.fff"));
            ret.AppendLine();
            // A null closer is printed as the text "null" rather than left blank, so this line
            // always shows a value.
            ret.AppendFormat("Closer: {0}", Closer?.ToString() ?? "null");
            ret.AppendLine();
            ret.AppendFormat("Reason: {0}", Reason);
            return ret.ToString();
        }
    }
}
