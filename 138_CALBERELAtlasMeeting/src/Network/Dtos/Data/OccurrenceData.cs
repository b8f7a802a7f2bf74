/*
 * Data contract for one meeting occurrence sent by the server; MainViewModel matches occurrences
 * by Guid, and ClientProfile copies all four members.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Meeting.Network.Dtos.Data
{
    [DataContract]
    public class OccurrenceData : DtoBase<OccurrenceData>
    {
        [DataMember]
        public ATGuid Guid { get; set; }

        [DataMember] 
        public string Organizer { get; set; }

        [DataMember] 
        public string Subject { get; set; }

        [DataMember] 
        public DateTime Start { get; set; }
    }
}
