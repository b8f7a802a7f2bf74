using CALBEREL.Atlas.Journal;

namespace CALBEREL.XPhone.Model
{
    /// <summary>The unified messaging data (fax, SMS) of a journal entry.</summary>
    public class XPJournalEntryUMInfo
    {
        private readonly JournalEntry m_entry;

        internal XPJournalEntryUMInfo(JournalEntry a_entry)
        {
            m_entry = a_entry;
        }

        /// <summary>The identifier the message was sent with (e.g. the fax station id).</summary>
        public string SenderId => m_entry?.SenderId;

        public int NumberOfPages => m_entry?.NumberOfPages ?? 0;

        /// <summary>The id of the message in the message store.</summary>
        public int? ImapId => m_entry?.ImapId;
    }
}
