/*
 * Replaces the ListBox's default accessibility peer so UI Automation clients see it through
 * TabListBoxAutomationPeer.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CALBEREL.XPhone.Controls
{
    public class TabListBox : ListBox
    {
        #region Overrides of ListBox

        protected override AutomationPeer OnCreateAutomationPeer() => new TabListBoxAutomationPeer(this);

        #endregion
    }
}
