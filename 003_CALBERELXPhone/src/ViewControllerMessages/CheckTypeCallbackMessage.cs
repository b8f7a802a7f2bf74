/*
 * Asks the message handler whether a given Type belongs to a particular kind of window, with the
 * answer returned through the bool callback. The two factories differ only in the state that names
 * which kind is checked.
 */
using System;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class CheckTypeCallbackMessage : MessengerViewControllerCallbackArgs<bool>
    {
        /// <summary>
        /// Stored exactly as passed; a null type is not rejected here.
        /// </summary>
        public Type TypeToCheck { get; }

        private CheckTypeCallbackMessage(ViewControllerMessageState a_state, Type a_typeToCheck, Action<bool> a_callback) : base(a_state, a_callback)
        {
            TypeToCheck = a_typeToCheck;
        }

        public static CheckTypeCallbackMessage CheckTypeIsPopOutConversation(Type a_typeToCheck, Action<bool> a_callback)
        {
            return new CheckTypeCallbackMessage(ViewControllerMessageState.CheckTypeIsPopOutConversation, a_typeToCheck, a_callback);
        }

        public static CheckTypeCallbackMessage CheckTypeIsPrincipal(Type a_typeToCheck, Action<bool> a_callback)
        {
            return new CheckTypeCallbackMessage(ViewControllerMessageState.CheckTypeIsPrincipal, a_typeToCheck, a_callback);
        }

    }
}
