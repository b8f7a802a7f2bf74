using CALBEREL.XPhone.Model;
using System.Windows;
using System.Windows.Controls;

namespace CALBEREL.XPhone.DataTemplates.DataTemplateSelectors
{
    /// <summary>
    /// A <see cref="T:System.Windows.Controls.DataTemplateSelector"/> that selects a <see cref="T:System.Windows.DataTemplate"/> for <see cref="T:CALBEREL.XPhone.Model.XPJournalEntry"></see>
    /// </summary>
    public sealed class JournalDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Selects the right <see cref="T:System.Windows.DataTemplate" /> for a <see cref="T:CALBEREL.XPhone.Model.XPJournalEntry" />
        /// to visualise the entry in the Journal
        /// </summary>
        /// <param name="a_item">The journal entry.</param>
        /// <param name="a_container">The <see cref="T:System.Windows.DependencyObject" /> from which this call has been made.</param>
        /// <returns>
        /// A <see cref="T:System.Windows.DataTemplate" /> in the Journal XAML
        /// that is used to provide the visual content for the journal entry.
        /// </returns>
        public override DataTemplate SelectTemplate(object a_item, DependencyObject a_container)
        {
            FrameworkElement presenter = a_container as FrameworkElement;
            // FindResource needs a FrameworkElement container, and a null item gets no template.
            if (presenter != null && a_item != null)
            {
                // The load-more placeholder is tested first. Every other non-null item uses the
                // standard journal entry template.
                if (a_item is XPJournalEntryLoadMoreEntries)
                    return presenter.FindResource("JournalEntryLoadMoreEntriesDataTemplate") as DataTemplate;

                // This also covers items that are not XPJournalEntry at all, because there is no
                // type check here.
                return presenter.FindResource("JournalEntryDataTemplate") as DataTemplate;
            }

            return null;
        }
    }
}
