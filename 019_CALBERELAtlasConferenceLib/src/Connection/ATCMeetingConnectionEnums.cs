using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ConferenceLib.Connection
{
    /// <summary>
    /// What changed or is requested: for meetings, members and rooms each "all", "selected",
    /// "changed" and "deleted". The "all" tests of ATCMeetingDataChangeDtoExtensionMethods fix the
    /// bits (meetings 0x2/0x8/0x10, members 0x20/0x80/0x100, rooms 0x200/0x800/0x1000);
    /// 0x40 (MembersChanged) is an older bit that older clients still know.
    /// </summary>
    [DataContract, Flags]
    public enum ATCMeetingDataChange
    {
        [EnumMember] Empty = 0,
        [EnumMember] Unknown = 0,
        [EnumMember] MembersSelected = 0x0001,
        [EnumMember] MeetingsAll = 0x0002,
        [EnumMember] MeetingsSelected = 0x0004,
        [EnumMember] MeetingChanged = 0x0008,
        [EnumMember] MeetingDeleted = 0x0010,
        [EnumMember] MembersAll = 0x0020,
        [EnumMember] MembersChanged = 0x0040,
        [EnumMember] MemberChanged = 0x0080,
        [EnumMember] MemberDeleted = 0x0100,
        [EnumMember] RoomsAll = 0x0200,
        [EnumMember] RoomsSelected = 0x0400,
        [EnumMember] RoomChanged = 0x0800,
        [EnumMember] RoomDeleted = 0x1000,
    }

    /// <summary>
    /// What an option (ATCMeetingOptionsDto) applies to.
    /// </summary>
    [DataContract]
    public enum ATCMeetingOptionType
    {
        [EnumMember] Unknown = 0,
        [EnumMember] Room,
        [EnumMember] Member,
    }

    /// <summary>
    /// The values are those of the int constants of ATCMeetingDataResult, which converts between
    /// the two by value.
    /// </summary>
    [DataContract]
    public enum ATCMeetingDataResultState
    {
        [EnumMember] Success = 0,
        [EnumMember] Failed = 1,
        [EnumMember] Deleted = 2,
        [EnumMember] AccessDenied = 3,
        [EnumMember] Removed = 4,
    }
}
