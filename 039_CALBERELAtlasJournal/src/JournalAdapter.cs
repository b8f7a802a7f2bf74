/*
 * Supplies one fixed adapter identity that JournalContact passes to its VDCContact base. This ties
 * copied contacts to the journal rather than to their source directory. Every property returns a
 * constant value.
 */
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.Atlas.Journal
{
    public class JournalAdapter : IVDCAdapter
    {
        /// <summary>
        /// This is the only instance, because the constructor is private, so all JournalContact
        /// objects share it.
        /// </summary>
        public static readonly IVDCAdapter Instance = new JournalAdapter();
        public VDCProvider Provider
        {
            get { return VDCProvider.Unknown; }
        }

        public ATGuid Id { get; private set; }

        public VDCCategory Category
        {
            get { return VDCCategory.Unknown; }
        }

        public string Name
        {
            get { return "JournalAdapter"; }
        }

        public int IconIndex
        {
            get { return 0; }
        }

        public string AdapterDN
        {
            get { return string.Empty; }
        }

        public string Description
        {
            get { return string.Empty; }
        }

        public string Diagnostic
        {
            get { return "Temporary adapter for journal contact data"; }
        }

        public string AdapterType
        {
            get { return "JOURNAL"; }
        }

        public int Priority
        {
            get { return 0; }
        }

        private JournalAdapter()
        {
            // A literal identifier, so every construction yields the same Id across processes and
            // runs.
            Id = new ATGuid("648E51CF-696A-40F4-9EFF-16B3EBDF97A9");
        }
    }
}
