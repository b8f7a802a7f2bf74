/*
 * Result of JournalClient.GetLatestJournalEntriesAsync: entries with their contacts, plus flags
 * telling whether more phone, message or fax entries remain.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Journal
{
    [DataContract]
    public class JournalEntriesResult : IExtensibleDataObject
    {
        [DataMember]
        public List<JournalEntry> JournalEntries { get; set; }

        [DataMember]
        public List<JournalContact> JournalContacts { get; set; }

        [DataMember]
        public bool MorePhoneEntriesExist { get; set; }

        [DataMember]
        public bool MoreMessageEntriesExist { get; set; }

        [DataMember]
        public bool MoreFaxEntriesExist { get; set; }
    
        /// <summary>
        /// Makes a newly constructed result start with empty lists. DataContractSerializer skips
        /// constructors, so after deserialization the lists depend on the message contents.
        /// </summary>
        public JournalEntriesResult()
        {
            this.JournalEntries = new List<JournalEntry>();
            this.JournalContacts = new List<JournalContact>();
        }

        public ExtensionDataObject ExtensionData { get; set; }
    }
}
