/*
 * Base for messages that expect a reply. It passes the message state to the base class and keeps a
 * callback that takes a reply of type T.
 */
using System;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public abstract class MessengerViewControllerCallbackArgs<T> : ViewControllerMessage
    {
        public Action<T> CallBack { get; }

        protected MessengerViewControllerCallbackArgs(ViewControllerMessageState a_state, Action<T> a_callback) : base(a_state)
        {
            CallBack = a_callback;
        }
    }
}
