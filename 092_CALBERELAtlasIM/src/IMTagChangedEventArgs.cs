/*
 * Carries a chat session's new tag with the session's DateTime id, both set once in the
 * constructor. ToString renders two lines of log text headed by the class name.
 */
using System;
using System.Text;

namespace CALBEREL.Atlas.IM
{
    internal class IMTagChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_sessionId">SessionId</param>
        /// <param name="a_tag">Tag</param>
        public IMTagChangedEventArgs(DateTime a_sessionId, string a_tag)
        {
            SessionId = a_sessionId;
            Tag = a_tag;
        }

        /// <summary>
        /// SessionId
        /// </summary>
        public DateTime SessionId { get; private set; }

        /// <summary>
        /// Tag
        /// </summary>
        public string Tag { get; private set; }

        /// <inheritdoc />
        public override string ToString()
        {
            StringBuilder ret = new StringBuilder("IMTagChangedEventArgs:");
            ret.AppendLine();
            // Only the time part of the id is shown, so ids on different days with the same clock
            // time print alike.
            ret.AppendFormat("SessionId: {0}", SessionId.ToString("HH:mm:ss.fff"));
            ret.AppendLine();
            ret.AppendFormat("Tag: {0}", Tag);
            return ret.ToString();
        }
    }
}
