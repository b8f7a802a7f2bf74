using CALBEREL.Atlas.Journal;

namespace CALBEREL.XPhone.Model
{
    /// <summary>A sub filter of the journal: the server filter type and its display text.</summary>
    public class XPJournalSubFilter
    {
        public XPJournalSubFilter(JournalFilterType a_filterType, string a_description)
        {
            FilterType = a_filterType;
            Description = a_description;
        }

        public JournalFilterType FilterType { get; }

        public string Description { get; }

        public override string ToString() => Description;
    }
}
