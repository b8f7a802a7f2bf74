/*
 * Describes a newly started chat session: its DateTime id, the sender as a URI paired with a
 * string, the session info, an optional first message and a list of session ids named MergeToMUC.
 * The constructor fixes all these values. ToString writes them as multi-line log text and prints
 * "null" for a missing message or list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CALBEREL.Atlas.IM
{
    /// <summary>
    /// Implementation of the IMNewSessionEventArgs.
    /// </summary>
    internal class IMNewSessionEventArgs : System.EventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="a_sessionId">SessionId</param>
        /// <param name="a_from">From</param>
        /// <param name="a_sessionInfo">SessionInfo</param>
        /// <param name="a_message">Message</param>
        /// <param name="a_mergeToMUC">A list of me-merge controlled SessionId</param>
        public IMNewSessionEventArgs(
            DateTime a_sessionId,
            Tuple<ATUri, string> a_from,
            IMSessionInfo a_sessionInfo,
            IMMessage a_message,
            List<DateTime> a_mergeToMUC)
        {
            // MergeToMUC keeps the caller's list object itself, so later changes to that list show
            // through this property.
            SessionId = a_sessionId;
            From = a_from;
            SessionInfo = a_sessionInfo;
            Message = a_message;
            MergeToMUC = a_mergeToMUC;
        }

        /// <summary>
        /// SessionId
        /// </summary>
        public DateTime SessionId { get; private set; }

        /// <summary>
        /// Sender
        /// </summary>
        public Tuple<ATUri, string> From { get; private set; }

        /// <summary>
        /// SessionInfo
        /// </summary>
        public IMSessionInfo SessionInfo { get; private set; }

        /// <summary>
        /// Message
        /// </summary>
        public IMMessage Message { get; private set; }

        /// <summary>
        /// A list of me-merge controlled conversation ID
        /// </summary>
        public List<DateTime> MergeToMUC { get; private set; }

        /// <inheritdoc />
        public override string ToString()
        {
            StringBuilder ret = new StringBuilder("IMNewSession:");
            ret.AppendLine();
            ret.AppendFormat("SessionId: {0}", SessionId.ToString("HH:mm:ss.fff"));
            ret.AppendLine();
            // From pairs a URI with a string, and both parts are printed separated by a dash.
            ret.AppendFormat("From: {0} - {1}", From.Item1, From.Item2);
            ret.AppendLine();
            ret.AppendFormat("SessionInfo: {0}", SessionInfo);
            ret.AppendLine();
            ret.AppendFormat("Message: {0}", Message != null ? Message.ToString() : "null");
            ret.AppendLine();
            // Aggregate starts from an empty string and puts ", " before every id, so ids A and B
            // render as ", A, B", and an empty list leaves nothing after the label.
            ret.AppendFormat(
                "MergeToMUC: {0}",
                this.MergeToMUC != null
                    ? this.MergeToMUC.Aggregate("", (current, id) => current + ", " + id)
                    : "null");
            return ret.ToString();
        }
    }
}
