/*
 * Raised when a service contract wrapper cannot be created; it records the contract type and the
 * callback contract type. The two-type constructor builds its message with GetMessage. It then
 * chains through the message overload to the full one, which passes a null inner exception to
 * Exception.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Meeting.Network
{
    public class ServiceNotResolvedException : Exception
    {
        public Type Contract { get; }

        public Type CallbackContract { get; }

        public ServiceNotResolvedException(Type a_contract, Type a_callbackContract) : this(GetMessage(a_contract, a_callbackContract), a_contract, a_callbackContract)
        {
            Contract = a_contract;
            CallbackContract = a_callbackContract;
        }

        public ServiceNotResolvedException(string a_message, Type a_contract, Type a_callbackContract) : this(a_message, null, a_contract, a_callbackContract)
        {
        }

        public ServiceNotResolvedException(string a_message, Exception a_innerException, Type a_contract, Type a_callbackContract) : base(a_message, a_innerException)
        {
            Contract = a_contract;
            CallbackContract = a_callbackContract;
        }

        /// <summary>
        /// Restores only the base Exception state from serialized data.
        /// </summary>
        protected ServiceNotResolvedException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
        {
        }

        private static string GetMessage(Type a_contract, Type a_callbackContract)
        {
            // For IMeetingContract this gives "Unable to create service instance of
            // <CALBEREL.Atlas.Meeting.Network.Contracts.IMeetingContract,CALBEREL.Atlas.Meeting.Network.Contracts.IMeetingCallbackContract>".
            return $"Unable to create service instance of <{a_contract},{a_callbackContract}>";
        }
    }
}
