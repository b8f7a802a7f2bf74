using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;


namespace CALBEREL.XPhone.DataTemplates.DataTemplateSelectors
{
    /// <summary>
    /// DataTemplateSelector for the result entries of the ContactFinder result
    /// </summary>
    public sealed class ContactFinderItemStyleSelector : StyleSelector
    {
        /// <summary>
        /// ContactFinderItemStyle (normal ContactItem Style)
        /// </summary>
        public Style ContactFinderItemStyle { get; set; }

        /// <summary>
        /// ContactFinderHotlineItemStyle (ContactFinder item as hotline search entry)
        /// </summary>
        public Style ContactFinderHotlineItemStyle { get; set; }

        /// <summary>
        /// ContactFinderNoEmailItemStyle  (ContactFinder item with email search)
        /// </summary>
        public Style ContactFinderNoEmailItemStyle { get; set; }

        /// <summary>
        /// Selects the right style for current contact finder result item
        /// </summary>
        /// <param name="a_item">the resutl item</param>
        /// <param name="a_container">the current dependency object</param>
        /// <returns>the selected style</returns>
        public override Style SelectStyle(object a_item, DependencyObject a_container)
        {
            //check if is special Contact item
            XPContact contact = a_item as XPContact;
            // Only XPContact items get a style. Any other item returns null, so the ListBox falls
            // back to its default item style.
            if (contact == null)
                return null;

            // Without a container the owner ListBox cannot be found, so there is no Tag to read
            // the search mode from.
            if (a_container == null)
                return null;

            //get owner ListBox of the ListBoxItem
            ListBox parentListBox = ItemsControl.ItemsControlFromItemContainer(ItemsControl.ContainerFromElement(null, a_container)) as ListBox;

            // Both flags stay false unless the owner ListBox's Tag holds one of the two tuple
            // shapes below. In that case the plain contact style is used.
            bool hotline = false;
            bool noEmail = false;

            // The three-element Tag carries both the hotline and the no-email flag. It is tested
            // first because the two-element Tag only carries the hotline flag.
            if (parentListBox?.Tag is Tuple<CtrlContactFinderViewModel.PhoneNumberType, bool, bool> tagType)
            {
                hotline = tagType.Item2;
                noEmail = tagType.Item3;
            }
            else if (parentListBox?.Tag is Tuple<CtrlContactFinderViewModel.PhoneNumberType, bool> tagType2)
            {
                hotline = tagType2.Item2;
            }

            //hotline search selected (result is hotline)
            if (hotline && contact.CallCenterInfo.Queue != null)
                return ContactFinderHotlineItemStyle;
            //email search selected ==> additional dropdown with to newly input email adress
            if (noEmail && !CtrlContactFinderViewModel.HasValidEmailAddress(contact))
                return ContactFinderNoEmailItemStyle ?? ContactFinderHotlineItemStyle;

            // This is reached when neither special case applies, including when the Tag is missing
            // or has another type.
            return ContactFinderItemStyle;
        }
    }
}
