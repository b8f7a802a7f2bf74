/*
 * Describes one participant in a journal conversation, linked to its entry by
 * ParentJournalEntryGuid. JournalClient.GetParticipantListAsync returns a list of these for an
 * entry's Guid.
 */
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Telephony;

namespace CALBEREL.Atlas.Journal
{
    [DataContract]
    public class JournalConversationParticipant : IExtensibleDataObject
    {
        [DataMember]
        public Guid Guid { get; set; }

        [DataMember]
        public Guid ParentJournalEntryGuid { get; set; }

        [DataMember]
        public ATComStateEnum ComState { get; set; }

        [DataMember]
        public ATUri PartnerComIdUri { get; set; }

        [DataMember]
        public ATTCallNumber PartnerCallNumber { get; set; }

        [DataMember]
        public JournalContact JournalContact { get; set; }

        [DataMember]
        public JournalMemberRoles MemberRoles { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }
    }
}
