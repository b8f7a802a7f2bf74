using System.Windows.Automation.Peers;
using System.Windows.Controls;


namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Custom implementation of an AutomationPeer for the AccessbileMenuItem.
    /// </summary>
    internal class AccessibleMenuItemAutomationPeer : MenuItemAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the AccessibleMenuItemAutomationPeer class.
        /// </summary>
        /// <param name="owner">The element to create a peer for.</param>
        public AccessibleMenuItemAutomationPeer(MenuItem owner)
            : base(owner)
        { }


        /// <inheritdoc/>
        protected override bool IsControlElementCore()
        {
            // We want the menu item to be accessible.
            return true;
        }

        /// <inheritdoc/>
        protected override bool IsContentElementCore()
        {
            // We want the menu item to be accessible.
            return true;
        }
    }
}
