/*
 * Picks a list item's style by the item's runtime type: root navigation items get
 * RootNavigationItemStyle, conversation items get ConversationNavigationItemStyle, and null or any
 * other item gets no style from this selector.
 */
using System.Windows;
using System.Windows.Controls;
using CALBEREL.XPhone.ViewModel.Classes;

namespace CALBEREL.XPhone.View.StyleSelectors
{
    #region Inherited Classes

    public sealed class MainWindowNavigationListBoxStyleSelector : StyleSelector
    {
        public Style RootNavigationItemStyle { get; set; }
        public Style ConversationNavigationItemStyle { get; set; }

        public override Style SelectStyle(object a_item, DependencyObject a_container)
        {
            if (a_item == null)
            {
                return null;
            }

            if (a_item is RootNavigationItem)
            {
                return RootNavigationItemStyle;
            }
            if (a_item is ConversationNavigationItem)
            {
                return ConversationNavigationItemStyle;
            }

            return null;
        }
    }


    #endregion
}
