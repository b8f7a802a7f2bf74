using CALBEREL.Atlas.Resource;
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Telephony.Softphone
{
    /// <summary>
    /// Exception thrown when AudioDevice interacts with system audio devices
    /// </summary>
    [Serializable]
    public class ATTAudioDeviceException : ATTCltException
    {
        #region properties

        /// <summary>
        /// Message ids_Ex_CommonAudioDeviceObj: An error has occurred using the audio device
        /// </summary>
        public static ATResourceString DefaultErrorMessage { get { return ResX.Ids_Ex_CommonAudioDeviceObj; } }

        #endregion properties

        #region constructors

        /// <summary>
        /// Creates a new exception with the default message.
        /// </summary>
        public ATTAudioDeviceException() : base(DefaultErrorMessage) { }

        /// <summary>
        /// Creates a new exception with the default message and the inner exception.
        /// </summary>
        /// <param name="a_innerException">optional - inner exception</param>
        public ATTAudioDeviceException(Exception a_innerException) : base(DefaultErrorMessage, a_innerException) { }

        /// <summary>
        /// Creates a new exception with the individual error message.
        /// </summary>
        /// <param name="a_message">error message</param>
        public ATTAudioDeviceException(ATResourceString a_message) : base(a_message) { }

        /// <summary>
        /// Creates a new exception with the individual error message and the inner exception.
        /// </summary>
        /// <param name="a_message">error message</param>
        /// <param name="a_innerException">optional - inner exception</param>
        public ATTAudioDeviceException(ATResourceString a_message, Exception a_innerException) : base(a_message, a_innerException) { }

        /// <summary>
        /// Creates a new exception based on the serialized data.
        /// </summary>
        /// <param name="a_info">serialized data for this exception</param>
        /// <param name="a_context">a context for serialization</param>
        protected ATTAudioDeviceException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
        { }

        #endregion constructors
    }
}
