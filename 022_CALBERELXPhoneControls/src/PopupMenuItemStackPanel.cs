using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Items panel of a commands menu's popup (PART of the menu template).
    /// </summary>
    public class PopupMenuItemStackPanel : StackPanel
    {
        /// <summary>
        /// Moves the keyboard focus from the panel to its first focusable, enabled item.
        /// </summary>
        public void FocusFirstItem()
        {
            Children.OfType<UIElement>().FirstOrDefault(a_item => a_item.Focusable && a_item.IsEnabled && a_item.IsVisible)?.Focus();
        }
    }
}
