/*
 * Asks the handler to locate a specific control and return it through the FrameworkElement
 * callback. The factories fix which control is sought by setting the message state. Two of them
 * pass a parent element to search below, while FindCtrlConnectionInfoControl passes none.
 */
using System;
using System.Windows;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class ControlFinderCallbackMessage : MessengerViewControllerCallbackArgs<FrameworkElement>
    {
        /// <summary>
        /// Null for FindCtrlConnectionInfoControl, so a handler for that state receives no parent
        /// to start from.
        /// </summary>
        public FrameworkElement Parent { get; }
        
        private ControlFinderCallbackMessage(ViewControllerMessageState a_state, FrameworkElement a_parent, Action<FrameworkElement> a_callback) : base(a_state, a_callback)
        {
            Parent = a_parent;
        }

        public static ControlFinderCallbackMessage FindCtrlChatTextBox(FrameworkElement a_parent, Action<FrameworkElement> a_callback)
        {
            return new ControlFinderCallbackMessage(ViewControllerMessageState.FindCtrlChatTextBox, a_parent, a_callback);
        }

        public static ControlFinderCallbackMessage FindCtrlContactControl(FrameworkElement a_parent, Action<FrameworkElement> a_callback)
        {
            return new ControlFinderCallbackMessage(ViewControllerMessageState.FindCtrlContactControl, a_parent, a_callback);
        }

        public static ControlFinderCallbackMessage FindCtrlConnectionInfoControl(Action<FrameworkElement> a_callback)
        {
            return new ControlFinderCallbackMessage(ViewControllerMessageState.FindCtrlConnectionInfoControl, null, a_callback);
        }
    }
}
