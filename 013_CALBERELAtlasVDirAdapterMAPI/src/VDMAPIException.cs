/*
 * Extends ATException with an unsigned error code and a text description of that code, set next to
 * a resource-based message. GetObjectData stores the code under KeyErrorCode after the base data,
 * and the serialization constructor reads it back from the same key.
 */
using CALBEREL.Atlas.VDir.Mapping;
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{

    [Serializable]
    public class VDMAPIException : CALBEREL.Atlas.ATException
    {
        protected const string KeyErrorCode = "KeyErrorCode";
        /// <summary>
        /// Stays 0 unless the three-argument constructor or deserialization sets it.
        /// </summary>
        protected uint m_errorCode;

        protected string m_errorCodeDescription;

        #region construction

        ///<summary>Initializes a new instance of the <see cref="VDMAPIException"/> class.</summary>
        public VDMAPIException()
            : base()
        {
        }


        /// <summary>
        /// Only this constructor sets the error code and the description together. The message goes
        /// to ATException as an ATResourceString.
        /// </summary>
        public VDMAPIException(uint err, Resource.ATResourceString a_msg, string a_errDesc )
            : base( a_msg )
        {
            m_errorCode = err;
            m_errorCodeDescription = a_errDesc;
        }

        ///<summary>Initializes a new instance of the <see cref="VDMAPIException"/> class.</summary>
        public VDMAPIException(SerializationInfo a_info, StreamingContext a_context)
            : base(a_info, a_context)
        {
            // GetUInt32 throws SerializationException if KeyErrorCode is absent from the stored
            // data.
            m_errorCode = a_info.GetUInt32(KeyErrorCode);

        }
        #endregion

        #region serialization

        /// <inheritdoc/>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
                                           System.Runtime.Serialization.StreamingContext context)
        {
            // The base data is added first so that the inherited message and state are stored
            // together with the code.
            base.GetObjectData(info, context);
            info.AddValue(KeyErrorCode, m_errorCode);
        }

        #endregion

        #region properties

        public uint ErrorCode
        {
            get { return m_errorCode; }
        }

        /// <summary>
        /// Returns null unless the three-argument constructor supplied a description.
        /// </summary>
        public string ErrorCodeDescription
        {
            get { return m_errorCodeDescription; }
        }


        #endregion
    }
}
