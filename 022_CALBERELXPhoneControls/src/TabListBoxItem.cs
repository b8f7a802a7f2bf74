/*
 * Replaces the ListBoxItem's default accessibility peer so UI Automation clients see it through
 * TabItemListBoxAutomationPeer.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CALBEREL.XPhone.Controls
{
    public class TabListBoxItem : ListBoxItem
    {
        #region Overrides of ListBoxItem

        protected override AutomationPeer OnCreateAutomationPeer() => new TabItemListBoxAutomationPeer(this);

        #endregion
    }
}
