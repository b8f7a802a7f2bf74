/*
 * Tells the handler about a long-running operation: the owner window goes into the inherited
 * Owner, and ShowNotification says whether to show a notification. Both public constructors chain
 * to the private one, which fixes the state. Only the four-argument form supplies the task and the
 * completion action; with the two-argument form both stay null.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class LongRunningNotificationMessage : ViewControllerMessage
    {
        public Task LongRunningOperation { get; }

        public Action CompletionAction { get; }

        public bool ShowNotification { get; }

        private LongRunningNotificationMessage() : base(ViewControllerMessageState.LongRunningNotification)
        { }

        public LongRunningNotificationMessage(Window a_owner, bool a_showNotification) : this()
        {
            Owner = a_owner;
            ShowNotification = a_showNotification;
        }

        public LongRunningNotificationMessage(Task a_longRunningOperation, Action a_completionAction, Window a_owner, bool a_showNotification) : this()
        {
            LongRunningOperation = a_longRunningOperation;
            CompletionAction = a_completionAction;
            Owner = a_owner;
            ShowNotification = a_showNotification;
        }  
    }
}
