/*
 * Asks the handler for the XPhoneClient model instance, returned through the callback. GetModel
 * builds the message with the matching state, while the public constructor accepts any state.
 */
using System;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class GetModelCallbackMessage : MessengerViewControllerCallbackArgs<XPhoneClient>
    {
        public GetModelCallbackMessage(ViewControllerMessageState a_state, Action<XPhoneClient> a_callback) : base(a_state, a_callback)
        {
        }

        public static GetModelCallbackMessage GetModel(Action<XPhoneClient> a_callback)
        {
            return new GetModelCallbackMessage(ViewControllerMessageState.GetModel, a_callback);
        }
    }
}
