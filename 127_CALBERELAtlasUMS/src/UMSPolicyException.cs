using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// UMSPolicyException
    /// </summary>
    [Serializable]
    public class UMSPolicyException : UMSException
    {
        #region ctor
        
        /// <summary>
		/// UMSPolicyException constructor
		/// </summary>
		/// <param name="a_message">exception message</param>
		public UMSPolicyException(ATResourceString a_message) : base(a_message)
        {
            //---
        }

        /// <summary>
        /// UMSPolicyException constructor
        /// </summary>
        public UMSPolicyException() : base()
        {
            //---
        }

        /// <summary>
        /// Serialization ctor
        /// </summary>
        /// <param name="a_info"></param>
        /// <param name="a_context"></param>
        protected UMSPolicyException(
            SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
        {
            // Keeps the concrete exception type through deserialization.
            a_info.SetType(GetType());
        }

        #endregion

        /// <summary>
        /// COM error code of the policy error
        /// </summary>
        public override System.Int32 ComErrorCode
        {
            // Fixed COM code returned for every policy error, whatever the message is.
            get { return -2147216893; }
        }
    }
}
