using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ConferenceLib.Services
{
    /// <summary>
    /// One entry of the stored protocol of a meeting: when, by whom and what happened.
    /// </summary>
    [DataContract]
    public sealed class ATCMeetingProtocolItem : IExtensibleDataObject
    {
        [DataMember] public DateTime Time { get; set; }
        [DataMember] public ATGuid? MemberId { get; set; }
        [DataMember] public string Action { get; set; }
        public ExtensionDataObject ExtensionData { get; set; }
    }
}
