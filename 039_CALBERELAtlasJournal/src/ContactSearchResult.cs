/*
 * Data contract reporting the result of a client-side contact lookup for one journal entry.
 * JournalClient.JournalContactSearchedAsync fills every field except UserGuid and sends it to the
 * server.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Journal
{
    [DataContract]
    public class ContactSearchResult : IExtensibleDataObject
    {
        [DataMember]
        public Guid JournalEntryGuid { get; set; }
        [DataMember]
        public Guid UserGuid { get; set; }
        [DataMember]
        public bool ContactListSearched { get; set; }
        [DataMember]
        public string ClientSearchId { get; set; }
        [DataMember]
        public JournalContactSourceEnum JournalContactSource { get; set; }
        [DataMember]
        public JournalContact JournalContact { get; set; }
        [DataMember]
        public string CurrentSourcePriority { get; set; }
        [DataMember]
        public bool? IsFuzzyMatch { get; set; }

        /// <summary>
        /// Keeps members that arrive from a newer contract but are not declared here, so they
        /// survive a round trip.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }
    }
}
