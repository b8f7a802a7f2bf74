using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// Base exception of the UMS client
    /// </summary>
    [Serializable]
    public class UMSException : ATException
    {
        #region ctor

        /// <summary>
        /// UMSException constructor
        /// </summary>
        public UMSException() : base()
        {
        }

        /// <summary>
        /// UMSException constructor
        /// </summary>
        /// <param name="a_message">exception message</param>
        public UMSException(ATResourceString a_message) : base(a_message)
        {
        }

        /// <summary>
        /// UMSException constructor
        /// </summary>
        /// <param name="a_message">exception message</param>
        /// <param name="a_inner">inner exception</param>
        public UMSException(ATResourceString a_message, Exception a_inner) : base(a_message, a_inner)
        {
        }

        /// <summary>
        /// Serialization ctor
        /// </summary>
        protected UMSException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
        {
        }

        #endregion

        /// <summary>
        /// COM error code of the exception; derived exceptions return their fixed code.
        /// </summary>
        public virtual Int32 ComErrorCode
        {
            get { return HResult.Value; }
        }
    }
}
