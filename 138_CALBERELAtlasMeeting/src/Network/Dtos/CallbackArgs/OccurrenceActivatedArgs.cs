/*
 * Callback payload for OnOccurrenceActivated, carrying the one activated occurrence; Client drops
 * the event if it is null.
 */
using System.Runtime.Serialization;
using CALBEREL.Atlas.Meeting.Network.Dtos.Data;
using JetBrains.Annotations;

namespace CALBEREL.Atlas.Meeting.Network.Dtos.CallbackArgs
{
    [DataContract]
    public class OccurrenceActivatedArgs : DtoBase<OccurrenceActivatedArgs>
    {
        [ItemNotNull]
        [DataMember] 
        public OccurrenceData Occurrence { get; set; }
    }
}
