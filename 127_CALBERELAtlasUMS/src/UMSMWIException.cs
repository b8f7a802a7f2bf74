using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// Exception for setting/ removing mwi
    /// </summary>
    [Serializable]
    public class UMSMWIException : UMSException
    {
        #region ctor
        
        /// <summary>
		/// UMSMWIException constructor
		/// </summary>
		/// <param name="a_message">exception message</param>
		public UMSMWIException(ATResourceString a_message) : base(a_message)
        {
            //---
        }

        /// <summary>
        /// UMSMWIException constructor
        /// </summary>
        public UMSMWIException() : base()
        {
            //---
        }

        /// <summary>
        /// Serialization ctor
        /// </summary>
        /// <param name="a_info"></param>
        /// <param name="a_context"></param>
        protected UMSMWIException(
            SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
        {
            // Makes sure the deserialized object keeps this exact type rather than a base type.
            a_info.SetType(GetType());
        }

        #endregion
    }
}
