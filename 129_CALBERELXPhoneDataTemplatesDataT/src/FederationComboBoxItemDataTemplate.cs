using CALBEREL.Atlas.ContactList;
using CALBEREL.XPhone.Model;
using System.Windows;
using System.Windows.Controls;

namespace CALBEREL.XPhone.DataTemplates.DataTemplateSelectors
{
    /// <summary>    
    /// find the right template for FederationComboBox content
    /// </summary>
    public sealed class FederationComboBoxItemDataTemplate : DataTemplateSelector
    {
        /// <summary>
        /// DataTemplate for Command item (for federations)
        /// </summary>
        public DataTemplate RelationshipItemDataTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// DataTemplate for Group item
        /// </summary>           
        public DataTemplate GroupItemDataTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// DataTemplate for Contact item
        /// </summary>           
        public DataTemplate ContactItemDataTemplate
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
            // Groups are tested before contacts and commands. The order matters only if an item
            // matches more than one type.
            if (a_item is CLSGroup)
            {
                return GroupItemDataTemplate;
            }
            else if (a_item is XPContact contact)
            {
                return ContactItemDataTemplate;
            }
            else if (a_item is XPCommand command)
            {
                // Only commands from the federation-relationships toolbar get a template. Other
                // commands fall through to null.
                if (command.ParentToolbarId == XPCommandToolbarId.ContactRelationshipDropDown)
                    return RelationshipItemDataTemplate;
            }

            // Returned for commands from other toolbars and for unknown item types.
            return null;
        }
    }
}
