/*
 * Represents an authentication failure tied to the invariant username. It derives from
 * ATClientConnectorAuthenticationFailedException, so handlers that catch the base type also catch
 * it. Every constructor forwards to the base.
 */
using CALBEREL.Atlas.Resource;
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Connection
{
    [Serializable]
    public class ATClientConnectorAuthenticationFailedInvariantUsernameException : ATClientConnectorAuthenticationFailedException
    {
        public ATClientConnectorAuthenticationFailedInvariantUsernameException() : base() { }
        public ATClientConnectorAuthenticationFailedInvariantUsernameException(ATResourceString a_message, int? a_hresult = null) : base(a_message, a_hresult) { }
        public ATClientConnectorAuthenticationFailedInvariantUsernameException(ATResourceString a_message, Exception a_innerException, int? a_hresult = null) : base(a_message, a_innerException, a_hresult) { }
        protected ATClientConnectorAuthenticationFailedInvariantUsernameException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
        {
            // Sets the serialization type to the runtime type of this instance, not to this
            // declared class.
            a_info.SetType(GetType());
        }

        /// <summary>
        /// Overload for callers that hold a plain string. The text goes through ResX.Ids_EmptyObj
        /// to become the ATResourceString the base constructor takes.
        /// </summary>
        public ATClientConnectorAuthenticationFailedInvariantUsernameException(string a_message, int? a_hresult = null) : base(ResX.Ids_EmptyObj(a_message), a_hresult) { }
    }
}
