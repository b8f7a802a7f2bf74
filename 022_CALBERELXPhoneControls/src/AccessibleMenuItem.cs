using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;


namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Custom implementation of a menu item that enables
    /// us to change the Accessibility Properties.
    /// </summary>
    internal class AccessibleMenuItem : MenuItem
    {
        /// <inheritdoc/>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Returns a peer that reports the item as both a control and a content element, so
            // automation clients list it in both views.
            return new AccessibleMenuItemAutomationPeer(this);
        }

        /// <inheritdoc/>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // So that submenu items are also detected using accessible means, we
            // return instances of this same class ourself.
            return new AccessibleMenuItem();
        }
    }
}
