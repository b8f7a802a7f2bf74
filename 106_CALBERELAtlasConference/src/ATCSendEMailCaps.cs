using CALBEREL.Atlas.Telephony;
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.Atlas.Conference
{
    /// <summary>
    /// Flags indicating whether the server possibly sends emails.
    /// </summary>
    [DataContract, Flags]
    public enum ATCSendEMailCaps
    {
        /// <summary>
        /// Indicates the server is NOT able to send.
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// Indicates the server is able to send mails for members who are marked as internal (ATCMeetingMember.Role = ATCMemberRole.Internal).
        /// </summary>
        [EnumMember]
        Intern = 1 << 0,

        /// <summary>
        /// Indicates the server is able to send mails for members who are marked as internal (ATCMeetingMember.Role = ATCMemberRole.Internal) and possibly only incorporates members marked as (recently) added.
        /// </summary>
        [EnumMember]
        InternOptimized = 1 << 1,

        /// <summary>
        /// Indicates the server is able to send mails for members who are marked as external (ATCMeetingMember.Role = ATCMemberRole.External).
        /// </summary>
        [EnumMember]
        Extern = 1 << 2,

        /// <summary>
        /// Indicates the server is able to send mails for members to is marked as owner.
        /// </summary>
        [EnumMember]
        Owner = 1 << 3,

        /// <summary>
        /// Indicates the server is able to send mails for members.
        /// </summary>
        [EnumMember]
        All = Intern | InternOptimized | Extern | Owner,
    }
}
