using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.ContactList {

    /// <summary>
    /// The exception thrown when results are added to Team Adapter 
    /// </summary>
    [Serializable]
    public class CLSTeamException : CLSException {
        
        /// <summary>
        /// Default constructor.
        /// </summary>
        public CLSTeamException() {
            // Default constructor.
        }
        /// <summary>
        /// Initializes a new instance of the CLSTeamException class.
        /// </summary>
        /// <param name="a_message">Exception message</param>
        public CLSTeamException(ATResourceString a_message) : base(a_message) {
            // Use a_message for property Message.
        }
        /// <summary>
        /// Initializes a new instance of the CLSTeamException class.
        /// </summary>
        /// <param name="a_message">Exception message</param>
        /// <param name="a_innerException">Inner exception</param>
        public CLSTeamException(ATResourceString a_message, Exception a_innerException) : base(a_message, a_innerException) {
            // Use a_message for property Message.
        }
        /// <summary>
        /// Special contructor to deserilize exceptions for Remoting
        /// </summary>
        /// <param name="a_info"></param>
        /// <param name="a_context"></param>
        protected CLSTeamException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) {
            // Sets the serialized type to the runtime type, so that derived exceptions are
            // recreated as their own type and not as CLSTeamException.
            a_info.SetType(this.GetType());
        }
    }
}
