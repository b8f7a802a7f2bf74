/*
 * Exception for a connection attempt where the server is not available. It adds no state of its
 * own to ATConnectionException. It differs only in the error code it returns from
 * GetDefaultErrorCode. The string constructor wraps the text with ResX.Ids_EmptyObj and chains to
 * the resource-string constructor. The protected constructor rebuilds the instance during
 * deserialization.
 */
using CALBEREL.Atlas.Resource;
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Connection
{
    // ------------------------------------------------------------------------
    [Serializable]
    public class ATClientConnectorServerUnavailableException : ATConnectionException
    {
        #region Ctor's

        // --------------------------------------------------------------------
        public ATClientConnectorServerUnavailableException()
        {
        }

        // --------------------------------------------------------------------
        public ATClientConnectorServerUnavailableException(ATResourceString a_message, int? a_hresult = default(int?))
            : base(a_message, a_hresult)
        {
        }

        // --------------------------------------------------------------------
        public ATClientConnectorServerUnavailableException(ATResourceString a_message, System.Exception a_innerException, int? a_hresult = default(int?))
            : base(a_message, a_innerException, a_hresult)
        {
        }

        // --------------------------------------------------------------------
        protected ATClientConnectorServerUnavailableException(SerializationInfo a_info, StreamingContext a_context)
            : base(a_info, a_context)
        {
            // Stamps the SerializationInfo with the actual runtime type, so for a derived
            // exception it names that subclass rather than this class.
            a_info.SetType(GetType());
        }

        // --------------------------------------------------------------------
        public ATClientConnectorServerUnavailableException(string a_message, int? a_hresult = default(int?))
            : this(ResX.Ids_EmptyObj(a_message), a_hresult)
        {
        }
        #endregion

        // --------------------------------------------------------------------
        protected override int GetDefaultErrorCode()
        {
            // This code from the system HRESULT table is the only thing that sets this exception
            // apart from other connection exceptions.
            return (int)ATHResultCodeSystem.ConnectionServerUnavailable;
        }
    }
}
