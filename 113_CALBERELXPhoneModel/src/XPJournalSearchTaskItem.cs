using CALBEREL.Atlas;
using CALBEREL.Atlas.Journal;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// One contact search for a journal entry: what to search (uri, sources) and what was found.
    /// </summary>
    internal class XPJournalSearchTaskItem
    {
        internal XPJournalSearchTaskItem(XPJournalEntry a_journalEntry)
        {
            JournalEntry = a_journalEntry;
        }

        internal XPJournalEntry JournalEntry { get; }

        internal ATUri SearchUri { get; set; }

        /// <summary>The directory server adapters are searched.</summary>
        internal bool IncludeVDirServerAdapters { get; set; }

        /// <summary>The local database is searched even if this client searched it before.</summary>
        internal bool IncludeAlwaysLocalDatabase { get; set; }

        /// <summary>The contact list is searched even if it was searched before.</summary>
        internal bool IncludeAlwaysContactList { get; set; }

        internal bool ContactListSearched { get; set; }

        internal bool LocalDatabaseSearched { get; set; }

        internal XPContact FoundContact { get; private set; }

        internal JournalContactSourceEnum FoundSource { get; private set; }

        internal bool? FuzzyMatch { get; private set; }

        internal void SetFoundContact(XPContact a_contact, JournalContactSourceEnum a_source, bool? a_fuzzyMatch)
        {
            FoundContact = a_contact;
            FoundSource = a_source;
            FuzzyMatch = a_fuzzyMatch;
        }
    }
}
