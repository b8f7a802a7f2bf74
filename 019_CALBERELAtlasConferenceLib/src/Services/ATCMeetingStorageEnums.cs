using System;

namespace CALBEREL.Atlas.ConferenceLib.Services
{
    public enum ATCMeetingStorageDataOperation
    {
        Update = 0,
        Create,
        Delete,
    }

    /// <summary>
    /// Which parts of a stored meeting a read or write covers; Off means all of them.
    /// </summary>
    [Flags]
    public enum ATCMeetingStorageDataFilter
    {
        Off = 0,
        ContainerId = 0x001,
        ContainerData = 0x002,
        Container = ContainerId | ContainerData,
        MemberId = 0x004,
        MemberData = 0x008,
        Member = MemberId | MemberData,
        RoomId = 0x010,
        RoomData = 0x020,
        Room = RoomId | RoomData,
        RoomMemberId = 0x040,
        RoomMemberData = 0x080,
        RoomMember = RoomMemberId | RoomMemberData,
    }
}
