/*
 * Carries a chat session's new subject together with the session's DateTime id, both fixed at
 * construction. ToString gives two lines of log text: the id's time of day to the millisecond,
 * such as 14:03:07.250, followed by the subject.
 */
using System;
using System.Text;

namespace CALBEREL.Atlas.IM
{
    internal class IMSubjectChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_sessionId">SessionId</param>
        /// <param name="a_subject">Subject</param>
        public IMSubjectChangedEventArgs(DateTime a_sessionId, string a_subject)
        {
            SessionId = a_sessionId;
            Subject = a_subject;
        }

        /// <summary>
        /// SessionId
        /// </summary>
        public DateTime SessionId { get; private set; }

        /// <summary>
        /// Subject
        /// </summary>
        public string Subject { get; private set; }

        /// <inheritdoc />
        public override string ToString()
        {
            StringBuilder ret = new StringBuilder("IMSubjectChanged:");
            ret.AppendLine();
            ret.AppendFormat("SessionId: {0}", SessionId.ToString("HH:mm:ss.fff"));
            ret.AppendLine();
            // The subject is printed as given; a null subject leaves the line with only its label.
            ret.AppendFormat("Subject: {0}", Subject);
            return ret.ToString();
        }
    }
}
