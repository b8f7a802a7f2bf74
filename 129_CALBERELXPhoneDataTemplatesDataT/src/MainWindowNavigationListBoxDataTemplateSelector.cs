using CALBEREL.XPhone.ViewModel.Classes;
using System.Windows;
using System.Windows.Controls;

namespace CALBEREL.XPhone.DataTemplates.DataTemplateSelectors
{
    /// <summary>
    /// Implements a <see cref="DataTemplateSelector"/> that
    /// selects the fitting Template for items displayed in the 
    /// MainWindowBreadcrumbNavigationList.
    /// </summary>
    public sealed class MainWindowNavigationListBoxDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// The data template for the entry
        /// on the main window that is always the first element to go back
        /// to the MainWindow root view.
        /// </summary>
        public DataTemplate RootNavigationItemDataTemplate
        {
            get;
            set;
        }


        /// <summary>
        /// The data template for the entry
        /// on the main window that is 
        /// a navigation entry for a concrete contact.
        /// </summary>
        public DataTemplate ConversationNavigationItemDataTemplate
        {
            get;
            set;
        }


        /// <summary>
        /// Selects the suitable Template for an entry.
        /// </summary>
        /// <param name="a_item">The entry to select the Template for.</param>
        /// <param name="a_container">The dependecy object that holds the listbox content.</param>
        /// <returns>the found <see cref="DataTemplate"/></returns>
        public override DataTemplate SelectTemplate(object a_item, DependencyObject a_container)
        {
            // A null item gets no template. The type checks below would also reject it.
            if (a_item == null)
                return null;

            // The root entry comes first in the trail. Every later entry is a conversation entry.
            if (a_item is RootNavigationItem)
            {
                return RootNavigationItemDataTemplate;
            }
            else if (a_item is ConversationNavigationItem)
            {
                return ConversationNavigationItemDataTemplate;
            }

            // Navigation item types other than root and conversation get no template.
            return null;
        }
    }
}
