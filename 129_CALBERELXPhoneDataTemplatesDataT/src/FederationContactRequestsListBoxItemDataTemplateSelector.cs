using CALBEREL.XPhone.Model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CALBEREL.XPhone.DataTemplates.DataTemplateSelectors
{
    /// <summary>
    /// Selects the right DataTemplate for ContactRequest Listbox
    /// </summary>
    public sealed class FederationContactRequestsListBoxItemDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// DataTemplate for contact item
        /// </summary>
        public DataTemplate ContactItemDataTemplate
        {
            get;
            set;
        }


        /// <summary>
        /// DataTemplate for empty group header item
        /// </summary>
        public DataTemplate EmptyGroupItemDataTemplate
        {
            get;
            set;
        }


        /// <summary>
        /// Selects the right Template for current item
        /// </summary>
        /// <param name="a_item">the current result item</param>
        /// <param name="a_container">the current owning dependecy object</param>
        /// <returns>the selected style</returns>
        public override DataTemplate SelectTemplate(object a_item, DependencyObject a_container)
        {
            Tuple<XPFederationGroup, XPFederationContactRequest> tuple = a_item as Tuple<XPFederationGroup, XPFederationContactRequest>;
            // Items that are not a group/request tuple get no template. A tuple with a null
            // request stands for a group without entries.
            if (tuple == null)
                return null;

            //in case of no entries --> empty + no command
            if (tuple.Item2 == null)
                return EmptyGroupItemDataTemplate;
            else
                return ContactItemDataTemplate;
        }
    }
}
