/*
 * Data contract pairing a journal contact with an owner URI and a five-part media key tuple.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Journal
{
    [DataContract]
    public class JournalContactSelection : IExtensibleDataObject
    {
        [DataMember]
        public ATUri Owner { get; set; }

        [DataMember]
        public JournalContact Contact { get; set; }

        [DataMember]
        public Tuple<ATComType, DateTime, ATUri, Guid, int> MediaKey { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }
    }
}
