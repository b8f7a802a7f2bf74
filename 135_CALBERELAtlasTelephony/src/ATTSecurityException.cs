using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// Security related exceptions.
    /// </summary>
    [Serializable]
    public class ATTSecurityException : ATTException
    {
        /// <summary>
        /// The default-constructor.
        /// </summary>
        public ATTSecurityException()
        {
        }

        /// <summary>
        /// The constructor.
        /// </summary>
        public ATTSecurityException(Exception a_innerException)
            : base(a_innerException)
        {
        }

        /// <summary>
        /// The constructor.
        /// </summary>
        public ATTSecurityException(ATResourceString a_message)
            : base(a_message)
        {
        }

        /// <summary>
        /// The constructor.
        /// </summary>
        public ATTSecurityException(ATResourceString a_message, Exception a_innerException)
            : base(a_message, a_innerException)
        {
        }

        /// <summary>
        /// The constructor.
        /// </summary>
        protected ATTSecurityException(SerializationInfo a_info, StreamingContext a_context)
            : base(a_info, a_context)
        {
        }
    }
}
