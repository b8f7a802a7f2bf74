using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.Security
{
    /// <summary>
    /// ATSecurityException derives from ATException and may be used as a custom 
    /// exception for the whole security related stuff. 
    /// <para>
    /// The language of the exceptionmessage is defined in 'ATResourceString'.
    /// All settings (Language, MessageType, SecurityLevel) of an 'ATResourceString' are used.
    /// </para>
    /// </summary>
    [Serializable]
    public class ATSecurityException : ATException
    {
        #region Initialize
        /// <summary>
        /// initializes a new instance
        /// </summary>
        public ATSecurityException()
            : base()
        {
        }

        /// <summary>
        /// initializes a new instance with exceptionmessage
        /// </summary>
        public ATSecurityException(ATResourceString a_message)
            : base(a_message)
        {
        }

        /// <summary>
        /// initializes a new instance with exceptionmessage and innerexception
        /// </summary>
        public ATSecurityException(ATResourceString a_message, Exception a_innerException)
            : base(a_message, a_innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ATSecurityException"/> class.
        /// </summary>
        /// <param name="a_info">The a_info.</param>
        /// <param name="a_context">The a_context.</param>
        protected ATSecurityException(SerializationInfo a_info, StreamingContext a_context)
            : base(a_info, a_context)
        {
        }
        #endregion Initialize
        #region Public methods

        /// <summary>
        /// Gets the exception message.
        /// </summary>
        /// <returns></returns>
        public virtual string GetExceptionMessage()
        {
            // Virtual hook that by default returns Message as built by ATException. Subclasses may
            // override it to supply a different text.
            return this.Message;
        }
        #endregion Public methods
    }
}
