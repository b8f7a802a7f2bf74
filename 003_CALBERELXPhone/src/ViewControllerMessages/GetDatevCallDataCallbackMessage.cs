/*
 * Asks the handler for data about the call identified by CallId, returned through the callback as
 * a tuple of five strings.
 */
using System;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class GetDatevCallDataCallbackMessage : MessengerViewControllerCallbackArgs<ValueTuple<string, string, string, string, string>>
    {
        public Guid CallId { get; }

        /// <summary>
        /// This constructor is public, so any state can be passed to it; the GetDatevCallData
        /// factory is the path that fixes the matching state.
        /// </summary>
        public GetDatevCallDataCallbackMessage(ViewControllerMessageState a_state, Guid a_callId, Action<ValueTuple<string, string, string, string, string>> a_callback) : base(a_state, a_callback)
        {
            CallId = a_callId;
        }

        public static GetDatevCallDataCallbackMessage GetDatevCallData(Guid a_callId, Action<ValueTuple<string, string, string, string, string>> a_callback)
        {
            return new GetDatevCallDataCallbackMessage(ViewControllerMessageState.GetDatevCallData, a_callId, a_callback);
        }
    }
}
