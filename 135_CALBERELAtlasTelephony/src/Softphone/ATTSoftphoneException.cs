using CALBEREL.Atlas.Resource;
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Telephony.Softphone
{
    /// <summary>
    /// Exception thrown by a softphone engine
    /// </summary>
    [Serializable]
    public class ATTSoftphoneException : ATTCltException
    {
        /// <summary>
        /// Message ids_Ex_CommonSoftphoneObj
        /// </summary>
        public static ATResourceString DefaultErrorMessage { get { return ResX.Ids_Ex_CommonSoftphoneObj; } }

        /// <summary>
        /// Creates a new exception with the default message.
        /// </summary>
        public ATTSoftphoneException() : base(DefaultErrorMessage) { }

        /// <summary>
        /// Creates a new exception with the default message and the inner exception.
        /// </summary>
        public ATTSoftphoneException(Exception a_innerException) : base(DefaultErrorMessage, a_innerException) { }

        /// <summary>
        /// Creates a new exception with the individual error message.
        /// </summary>
        public ATTSoftphoneException(ATResourceString a_message) : base(a_message) { }

        /// <summary>
        /// Creates a new exception with the individual error message and the inner exception.
        /// </summary>
        public ATTSoftphoneException(ATResourceString a_message, Exception a_innerException) : base(a_message, a_innerException) { }

        /// <summary>
        /// Creates a new exception based on the serialized data.
        /// </summary>
        protected ATTSoftphoneException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
        { }
    }
}
