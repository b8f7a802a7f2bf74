/*
 * Picks the call-detail template for a journal entry by mapping its communication type to a
 * resource key in GetTemplateName, then looking that key up from the container. Items that are not
 * journal entries, and types without a mapped key, get null.
 */
using CALBEREL.Atlas.Journal;
using CALBEREL.XPhone.Model;
using System.Windows;
using System.Windows.Controls;

namespace CALBEREL.XPhone.DataTemplates.DataTemplateSelectors
{
    public sealed class CtrlContactCardCallDetailsTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object a_item, DependencyObject a_container)
        {
            XPJournalEntry entry = a_item as XPJournalEntry;
            if (entry == null)
                return null;

            string templateName = GetTemplateName(entry);
            if (string.IsNullOrEmpty(templateName))
                return null;

            // A container that is not a FrameworkElement gives null, but a key missing from the
            // resources makes FindResource throw.
            return (a_container as FrameworkElement)?.FindResource(templateName) as DataTemplate;
        }

        private static string GetTemplateName(XPJournalEntry a_journalEntry)
        {
            switch (a_journalEntry.BaseEntry.ComState.GetComType())
            {
                case ATComType.Phone: return "CallDetailsCallTemplate";
                case ATComType.VoiceMail: return "CallDetailsVoiceMailTemplate";
                case ATComType.Fax: return "CallDetailsFaxTemplate";
                case ATComType.Sms: return "CallDetailsSmsTemplate";
                // The empty name makes SelectTemplate return null.
                default: return string.Empty;
            }
        }
    }
}
