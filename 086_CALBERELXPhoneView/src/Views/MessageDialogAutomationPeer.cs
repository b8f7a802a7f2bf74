/*
 * Gives MessageDialog a UI Automation peer that reports it as a window with class name
 * "MessageDialog". Its name is the dialog's Caption and its help text is the Message, with fixed
 * or inherited fallbacks.
 */
using System.Windows.Automation.Peers;

namespace CALBEREL.XPhone.View.Views
{
    public class MessageDialogAutomationPeer : WindowAutomationPeer
    {
        /// <inheritdoc/>
        public MessageDialogAutomationPeer(MessageDialog owner) : base(owner) { }

        /// <inheritdoc/>
        protected override string GetClassNameCore()
        {
            return "MessageDialog";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Window;
        }

        protected override string GetNameCore()
        {
            // The fallback applies when the owner is not a MessageDialog or its Caption is null.
            return (this.Owner as MessageDialog)?.Caption ?? "Message Dialog";
        }

        protected override string GetHelpTextCore()
        {
            return (this.Owner as MessageDialog)?.Message ?? base.GetHelpTextCore();
        }
    }
}
