using CALBEREL.Atlas.Telephony;
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.Atlas.Conference
{
    /// <summary>
    /// Capabilities of the meetings hosting server.
    /// </summary>
    [DataContract, Flags]
    public enum ATCMeetingCaps
    {
        /// <summary>
        /// Empty value.
        /// </summary>
        [EnumMember]
        Empty = 0,

        /// <summary>
        /// The Meeting server has audio conference capabilities, which means that the Conference object may have ConferenceNumbers.
        /// </summary>
        [EnumMember]
        AudioConference = 1 << 0,

        /// <summary>
        /// The Meeting server has the capability to collaborate with participants of a third party provider. I.e. an invitation received by a third party application like MS Outlook will be accepted.
        /// </summary>
        [EnumMember]
        ExternalCollaboration = 1 << 1,
    }
}
