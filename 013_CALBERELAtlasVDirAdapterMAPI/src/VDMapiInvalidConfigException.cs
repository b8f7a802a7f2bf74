/*
 * Adds no state of its own to ATException. Each constructor passes its arguments straight to the
 * base, so the message is an ATResourceString, optionally with an inner exception.
 */
using CALBEREL.Atlas.Resource;
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// Exception that occurs if the adapter configuration is invalid.
    /// </summary>
    [Serializable]
    public class VDMapiInvalidConfigException : ATException
    {
        #region Constructor

        public VDMapiInvalidConfigException()
            : base() { }

        /// <summary>
        /// Serialization constructor. All stored data is restored by ATException.
        /// </summary>
        public VDMapiInvalidConfigException(SerializationInfo info, StreamingContext ctxt)
            : base(info, ctxt) { }

        public VDMapiInvalidConfigException(ATResourceString message)
            : base(message) { }

        public VDMapiInvalidConfigException(ATResourceString message, Exception ex)
            : base(message, ex) { }

        #endregion
    }
}
