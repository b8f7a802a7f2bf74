/*
 * Asks the handler to save the main window settings; the message carries only a callback that
 * takes a PrincipalWindowSettings value.
 */
using System;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class SavePrincipalWindowSettingsCallbackMessage : MessengerViewControllerCallbackArgs<PrincipalWindowSettings>
    {
        public SavePrincipalWindowSettingsCallbackMessage(Action<PrincipalWindowSettings> a_callback) : base(ViewControllerMessageState.SavePrincipalSettings, a_callback)
        {
        }
    }
}
