/*
 * Asks the handler whether the user's input focus is inside the given toaster window, with the
 * answer returned through the bool callback. The toaster and its data context are passed along for
 * that check.
 */
using System;
using System.Windows;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class ConversationToasterInputFocusCallbackMessage : MessengerViewControllerCallbackArgs<bool>
    {
        public Window Toaster { get; }

        public object DataContext { get; }

        public ConversationToasterInputFocusCallbackMessage(Window a_toaster, object a_dataContext, Action<bool> a_callback) : base(ViewControllerMessageState.HasUserToasterInputFocus, a_callback)
        {
            Toaster = a_toaster;
            DataContext = a_dataContext;
        }
    }
}
