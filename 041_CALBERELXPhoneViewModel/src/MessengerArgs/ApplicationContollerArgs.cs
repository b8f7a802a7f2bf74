/*
 * Carries an application controller state change as an immutable message payload (sender, state
 * and an optional value), plus a shared window-name constant.
 */
using CALBEREL.XPhone.Enums;
using System;

namespace CALBEREL.XPhone.ViewModel.MessengerArgs
{
    public sealed class ApplicationControllerArgs
    {
        public ApplicationControllerArgs(Object a_sender, ApplicationControllerState a_state, Object a_value = null)
        {
            Sender = a_sender;
            State = a_state;
            Value = a_value;
        }

        public Object Sender { get; }
        public ApplicationControllerState State { get; }
        public Object Value { get; }

        /// <summary>
        /// A null Value or Sender prints as an empty slot, e.g. "State:  (sender: )".
        /// </summary>
        public override string ToString()
        {
            return $"{State}: {Value} (sender: {Sender})";
        }
    }

    public sealed class ApplicationControllerDefines
    {
        public const string MainWindowWithContacts = "MainWindowWithContacts";
    }
}
