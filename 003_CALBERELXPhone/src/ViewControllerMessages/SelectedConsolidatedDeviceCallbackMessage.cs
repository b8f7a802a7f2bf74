/*
 * Asks the handler for the currently selected device, returned as an untyped object through the
 * callback. Because the constructor is private, GetSelectedDevice is the only way to build this
 * message.
 */
using System;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class SelectedConsolidatedDeviceCallbackMessage : MessengerViewControllerCallbackArgs<object>
    {
        private SelectedConsolidatedDeviceCallbackMessage (ViewControllerMessageState a_state, Action<object> a_callback) : base (a_state, a_callback)
        { }


        public static SelectedConsolidatedDeviceCallbackMessage GetSelectedDevice(Action<object> a_callback)
        {
            return new SelectedConsolidatedDeviceCallbackMessage(ViewControllerMessageState.GetSelectedDevice, a_callback);
        }
    }
}
