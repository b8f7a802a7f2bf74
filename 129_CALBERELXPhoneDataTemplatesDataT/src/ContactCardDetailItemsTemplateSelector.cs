using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Model;
using System.Windows;
using System.Windows.Controls;


namespace CALBEREL.XPhone.DataTemplates.DataTemplateSelectors
{
    /// <summary>
    /// DataTemplateSelector implementation for
    /// current selected ListBoxItem result for contact cards in main window
    /// </summary>
    public sealed class ContactCardDetailItemsTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Selects the right template for current contact card list item 
        /// for contact detail and address entries
        /// </summary>
        /// <param name="a_item">the result item</param>
        /// <param name="a_container">current dependency object</param>
        /// <returns>the selected DataTemplate</returns>
        public override DataTemplate SelectTemplate(object a_item, DependencyObject a_container)
        {
            // FindResource needs an element in the tree, so a container that is not a
            // FrameworkElement yields no template.
            FrameworkElement presenter = a_container as FrameworkElement;
            if (presenter != null)
            {
                //for detail item with AddressList
                //skip special handling for empty items in addresses
                if (a_item is XPContactCardContactDetailAddressItem)
                    return presenter.FindResource("ContactCardContactDetailAddressItemDataTemplate") as DataTemplate;

                // Address items are handled before this check, so empty address items never get
                // the empty template.
                if (a_item is XPContactCardContactDetailItem detailItem)
                {
                    // Empty detail items share the address empty template instead of a template of
                    // their own.
                    if (detailItem.IsEmpty)
                        return presenter.FindResource("ContactCardContactDetailAddressItemEmpty") as DataTemplate;

                    return presenter.FindResource("ContactCardContactDetailItemDataTemplate") as DataTemplate;
                }
            }

            // Unknown item types and non-FrameworkElement containers both end here with no
            // template.
            return null;
        }
    }
}
