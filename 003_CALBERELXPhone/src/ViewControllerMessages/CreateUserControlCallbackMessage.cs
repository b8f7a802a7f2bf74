/*
 * Asks the handler to construct one of the main view controls and return it through the
 * UserControl callback. The message carries no data of its own. Only the message state varies:
 * each factory sets it, and the private constructor stops callers from choosing it freely. A
 * handler branches on that state to learn whether the contacts, journal, conversation or
 * appointments control is wanted.
 */
using System;
using System.Windows.Controls;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class CreateUserControlCallbackMessage : MessengerViewControllerCallbackArgs<UserControl>
    {
        private CreateUserControlCallbackMessage(ViewControllerMessageState a_state, Action<UserControl> a_callback) : base(a_state, a_callback)
        {
        }

        public static CreateUserControlCallbackMessage CreateCtrlContacts(Action<UserControl> a_callback)
        {
            return new CreateUserControlCallbackMessage(ViewControllerMessageState.CreateCtrlContacts, a_callback);
        }

        public static CreateUserControlCallbackMessage CreateCtrlJournal(Action<UserControl> a_callback)
        {
            return new CreateUserControlCallbackMessage(ViewControllerMessageState.CreateCtrlJournal, a_callback);
        }

        public static CreateUserControlCallbackMessage CreateCtrlConversation(Action<UserControl> a_callback)
        {
            return new CreateUserControlCallbackMessage(ViewControllerMessageState.CreateCtrlConversation, a_callback);
        }

        public static CreateUserControlCallbackMessage CreateCtrlAppointments(Action<UserControl> a_callback)
        {
            return new CreateUserControlCallbackMessage(ViewControllerMessageState.CreateCtrlAppointments, a_callback);
        }
    }
}
