using CALBEREL.Atlas.Telephony;
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.Atlas.Conference
{
    /// <summary>
    /// Flags indicating whether the member should received an email.
    /// </summary>
    [DataContract]
    public enum ATCSendEMailStatus
    {
        /// <summary>
        /// Indicates the conferences email should not be send.
        /// </summary>
        [EnumMember]
        NothingToDo = 0,

        /// <summary>
        /// Indicates the conferences email has been send successfully.
        /// </summary>
        [EnumMember]
        Success = 1,

        /// <summary>
        /// Indicates the sending of the conference mail was not successful.
        /// </summary>
        [EnumMember]
        NotSend = 2
    }
}
