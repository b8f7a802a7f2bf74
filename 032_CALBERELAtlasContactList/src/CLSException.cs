using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.ContactList {

    /// <summary>
    /// The exception thrown when results are added to Roster Adapter 
    /// </summary>
    [Serializable]
    public class CLSException : ATException {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public CLSException() {
            // Default constructor.
        }
        /// <summary>
        /// Initializes a new instance of the CLSException class.
        /// </summary>
        /// <param name="a_message">Exception message</param>
        public CLSException(ATResourceString a_message) : base(a_message) {
            // Use a_message for property Message.
        }
        /// <summary>
        /// Initializes a new instance of the CLSException class.
        /// </summary>
        /// <param name="a_message">Exception message</param>
        /// <param name="a_innerException">Inner exception</param>
        public CLSException(ATResourceString a_message, Exception a_innerException) : base(a_message, a_innerException) {
            // Use a_message for property Message.
        }
        /// <summary>
        /// Initializes a new instance of the CLSException class.
        /// </summary>
        /// <param name="a_message">Exception message</param>
        /// <param name="a_hResult">HResult code (error code)</param>
        public CLSException( ATResourceString a_message, ATHResult a_hResult) : base(a_message) {
            // Use a_message for property Message.
            this.HResult = a_hResult;
        }
        /// <summary>
        /// Special contructor to deserilize exceptions for Remoting
        /// </summary>
        /// <param name="a_info"></param>
        /// <param name="a_context"></param>
        protected CLSException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) {
            // Records the runtime type in the serialization data, so a subclass such as
            // CLSTeamException is rebuilt as that subclass on the receiving side. The HResult set
            // by the ATHResult constructor is not written anywhere in this class.
            a_info.SetType(this.GetType());
        }
    }
}
