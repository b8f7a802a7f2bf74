using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Journal
{
    /// <summary>
    /// Members unknown to this client survive a round trip through ExtensionData.
    /// </summary>
    [DataContract]
    public class JournalConfig : IExtensibleDataObject
    {
        /// <summary>
        /// The number of journal entries to load in a range
        /// </summary>
        [DataMember]
        public int RangeJournalEntries { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }
    }
}
