using System.Linq;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// some information about the configuration of the journal
    /// </summary>
    internal class XPJournalConfig
    {
        /// <summary>
        /// the default for the JournalEntries which are displayed in an home area table
        /// </summary>
        private const int DefaultRangeJournalEntries = 100;

        /// <summary>
        /// the configuration of the journal
        /// </summary>
        private CALBEREL.Atlas.Journal.JournalConfig m_config;

        /// <summary>
        /// sets the configuration of the journal
        /// </summary>
        /// <param name="a_config">a configuration object of the journal</param>
        internal void SetConfig(CALBEREL.Atlas.Journal.JournalConfig a_config)
        {
            // passing null drops the configuration, so RangeJournalEntries falls back to 100
            m_config = a_config;
        }

        /// <summary>
        /// number of journal entries which should be loaded from WCF-Service
        /// </summary>
        public int RangeJournalEntries
        {
            get
            {
                // the configured value is passed through unchecked, so zero or a negative count
                // comes back as is; the default of 100 applies only while no configuration is set
                if (m_config != null) return m_config.RangeJournalEntries;
                return DefaultRangeJournalEntries;
            }
        }
    }
}
