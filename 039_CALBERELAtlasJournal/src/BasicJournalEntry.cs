/*
 * Carries only the fields needed to identify a journal entry across a data contract. JournalClient
 * builds these from full entries before asking the server to remove them or change their read
 * state.
 */
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.Journal
{
    [DataContract]
    public class BasicJournalEntry : ATPropertyChangedBase, IExtensibleDataObject
    {
        [DataMember]
        public Guid Guid { get; set; }
        [DataMember]
        public int? ImapId { get; set; }
        [DataMember]
        public ATComStateEnum ComState { get; set; }
        [DataMember]
        public ATUri PartnerComIdUri { get; set; }
        [DataMember]
        public DateTime? SessionId { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }
    }
}
