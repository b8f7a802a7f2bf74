using CALBEREL.Atlas.Resource;
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.IM
{
    /// <summary>
    /// Exception thrown when a session request pending response exists.
    /// </summary>
    /// <remarks>
    /// Using the <see cref="SessionId"/> <see cref="DateTime"/> value it is
    /// possible to abandon that pending response, e.g. to allow connecting to a second
    /// client.
    /// </remarks>
    [Serializable]
    public class IMSessionPendingException : IMException
    {
        #region constructors
        /// <summary>
        /// The constructor
        /// </summary>
        public IMSessionPendingException()
        {
        }

        public IMSessionPendingException(ATResourceString a_message)
            : base(a_message)
        {
        }

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="a_sessionId">The session id</param>
        /// <param name="a_sessionKey">The session key</param>
        public IMSessionPendingException(string a_sessionId, string a_sessionKey)
            : base(GetMessage(a_sessionId, a_sessionKey))
        {
            DateTime dt;
            // The id must match "M.d-HH:mm:ss.fff" exactly, for example "3.7-14:05:09.123".
            // Because the format has no year, the parsed date falls in the current year.
            if (!string.IsNullOrEmpty(a_sessionId) &&
                DateTime.TryParseExact(a_sessionId, "M.d-HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
            {
                // If the id is missing or does not parse, SessionId stays at DateTime.MinValue.
                SessionId = dt;
            }
        }

        /// <summary>
        /// Pass on the <paramref name="a_message"/> and the <paramref name="a_innerException"/> to
        /// the base <see cref="Exception"/> constructor.
        /// </summary>
        /// <param name="a_message">The message to pass on</param>
        /// <param name="a_innerException">The inner exception to pass on</param>
        public IMSessionPendingException(ATResourceString a_message, Exception a_innerException) : base(a_message, a_innerException)
        {
        }

        /// <summary>
        /// Used by the serialization process. Retrieves the fields for this object from
        /// the <paramref name="a_info"/> and <paramref name="a_context"/> properties.
        /// </summary>
        /// <param name="a_info">All field values, to be deserialized</param>
        /// <param name="a_context">The context is ignored by this overload</param>
        public IMSessionPendingException(SerializationInfo a_info, StreamingContext a_context)
            : base(a_info, a_context)
        {
            // This must read the same "sessionId" key that GetObjectData writes.
            this.SessionId = a_info.GetDateTime("sessionId");
        }
        #endregion

        #region overrides
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            // The key name must match the one read in the serialization constructor.
            info.AddValue("sessionId", SessionId);
        }
        #endregion

        #region publics
        /// <summary>
        /// Get the session id as <see cref="DateTime"/> value.
        /// </summary>
        public DateTime SessionId { get; set; }
        #endregion

        #region privates
        private static ATResourceString GetMessage(string a_sessionId, string a_sessionKey)
        {
            return ResX.Ids_SessionKeyAlreadyExistsObj(a_sessionId, a_sessionKey);
        }
        #endregion
    }

   
}
