using CALBEREL.Atlas.Telephony;
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.Atlas.Conference
{
    /// <summary>
    /// General settings of the meeting.
    /// </summary>
    [DataContract, Flags]
    public enum ATCMeetingFlags
    {
        /// <summary>
        /// Empty value.
        /// </summary>
        [EnumMember]
        Empty = 0,

        /// <summary>
        /// The meeting is locked.
        /// Locked means that no new users can join. Current participants remain in the meeting.
        /// </summary>
        [EnumMember]
        Locked = 1 << 0,

        /// <summary>
        /// The participants join the meeting incognito.
        /// </summary>
        [EnumMember]
        Anonymous = 1 << 1,
    }
}
