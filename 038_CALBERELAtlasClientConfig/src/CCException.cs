namespace CALBEREL.Atlas.ClientConfig
{
    using System;
    using System.Runtime.Serialization;
    using CALBEREL.Atlas.Resource;

    /// <summary>
    /// Base exception for <see cref="XPhoneClientConfig"/>.
    /// </summary>
    [Serializable]
    public class CCException
        : ATException
    {
        /// <summary>
        /// Creates a new <see cref="CCException"/>.
        /// </summary>
        public CCException()
        : base()
        {
        }

        /// <summary>
        /// Create a new <see cref="CCException"/>.
        /// </summary>
        /// <param name="a_message">
        /// Exception message.
        /// </param>
        public CCException(ATResourceString a_message)
        : base( a_message )
        {
        }

        /// <summary>
        /// Create a new <see cref="CCException"/>.
        /// </summary>
        /// <param name="a_innerException">
        /// The exception.
        /// </param>
        public CCException(Exception a_innerException)
        : base( a_innerException )
        {
        }

        /// <summary>
        /// Creates a new <see cref="CCException"/>.
        /// </summary>
        /// <param name="a_message">
        /// The message.
        /// </param>
        /// <param name="a_innerException">
        /// The exception.
        /// </param>
        public CCException(
            ATResourceString
                a_message,
            Exception
                a_innerException)
        : base(
            a_message,
            a_innerException )
        {
        }

        /// <summary>
        /// Creates a new <see cref="CCException"/>.
        /// </summary>
        /// <param name="a_info">
        /// Serialization info.
        /// </param>
        /// <param name="a_context">
        /// Serialization context.
        /// </param>
        protected CCException(
            SerializationInfo
                a_info,
            StreamingContext
                a_context)
        : base(a_info, a_context)
        {
            // Records the runtime type of this instance, which for a derived exception is the
            // subclass, in the serialization info. Everything else is read by the base
            // constructor.
            a_info.SetType(this.GetType());
        }
    }
}
