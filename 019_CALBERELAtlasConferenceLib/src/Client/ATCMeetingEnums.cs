using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ConferenceLib.Client
{
    /// <summary>
    /// Role of a member. The roles are ordered by value (None &lt; External &lt; Internal &lt; Moderator
    /// &lt; Organizer); each higher role carries the bits of Internal, so "Internal or higher" is a
    /// bit test.
    /// </summary>
    [DataContract, Flags]
    public enum ATCMeetingMemberRole
    {
        [EnumMember] None = 0,
        [EnumMember] External = 0x01,
        [EnumMember] Internal = 0x02,
        [EnumMember] Moderator = 0x06,
        [EnumMember] Organizer = 0x0E,
        /// <summary>
        /// A member who manages the meeting for others (named by other client versions). It
        /// carries Internal's bit, in the next free bit above Organizer's.
        /// </summary>
        [EnumMember] Admin = 0x12,
        /// <summary>
        /// Members asked to take part who have no role of their own yet (named by other client
        /// versions): invited, invited ahead of the meeting, requested. They carry no Internal
        /// bit and take the next free bits.
        /// </summary>
        [EnumMember] Invited = 0x20,
        [EnumMember] PreInvited = 0x40,
        [EnumMember] Requested = 0x80,
    }

    public enum ATCRoleValidationType
    {
        HasRoleAndAllBelow,
        HasRoleAndAllAbove,
    }

    /// <summary>
    /// Media of a room or member. Audio cannot be disabled; the disable mask is Video |
    /// ScreenSharing | Chat (14).
    /// </summary>
    [DataContract, Flags]
    public enum ATCMeetingMediaType
    {
        [EnumMember] Empty = 0,
        [EnumMember] None = 0,
        [EnumMember] Undefined = 0,
        [EnumMember] Audio = 0x01,
        [EnumMember] Video = 0x02,
        [EnumMember] AudioVideo = Audio | Video,
        [EnumMember] ScreenSharing = 0x04,
        [EnumMember] Chat = 0x08,
        [EnumMember] All = Audio | Video | ScreenSharing | Chat,
    }

    /// <summary>
    /// State of a medium of a room or member: the low bits hold the connection state, the higher
    /// bits tell whether the member takes part and how its audio is muted.
    /// </summary>
    [DataContract, Flags]
    public enum ATCMeetingMediaState
    {
        [EnumMember] Idle = 0,
        [EnumMember] Connecting = 0x01,
        [EnumMember] Connected = 0x02,
        [EnumMember] Disconnected = 0x03,
        [EnumMember] MaskState = 0x0F,
        [EnumMember] MemberActive = 0x10,
        [EnumMember] IsActive = MemberActive,
        [EnumMember] MemberUnmuted = 0x20,
        [EnumMember] MemberMuted = 0x40,
        [EnumMember] MemberMutedByModerator = 0x80 | MemberMuted,
        [EnumMember] MemberMutedAndLockedByModerator = 0x100 | MemberMutedByModerator,
        [EnumMember] MemberMutedBySystem = 0x200 | MemberMuted,
    }

    [DataContract]
    public enum ATCMeetingAudioMuteMemberState
    {
        [EnumMember] Unmuted = 0,
        [EnumMember] Muted,
        [EnumMember] MutedByMember,
        [EnumMember] MutedByModerator,
        [EnumMember] MutedAndLockedByModerator,
        [EnumMember] MutedBySystem,
    }

    /// <summary>
    /// Why a medium of a member was set.
    /// </summary>
    [DataContract]
    public enum ATCMeetingMediaSetReason
    {
        [EnumMember] MemberSet = 0,
        [EnumMember] MemberSetLocked,
        [EnumMember] ModeratorSet,
        [EnumMember] ModeratorSetAndLock,
        [EnumMember] ModeratorUnlock,
        [EnumMember] SetRoleModerator,
        [EnumMember] SetActiveUI,
    }

    [DataContract]
    public enum ATCMeetingMediaReason
    {
        [EnumMember] Unknown = 0,
        [EnumMember] MemberAdd,
    }

    /// <summary>
    /// Capabilities of a member in a meeting or room.
    /// </summary>
    [DataContract, Flags]
    public enum ATCMeetingCaps
    {
        [EnumMember] Empty = 0,
        [EnumMember] CanAddMember = 0x00001,
        [EnumMember] CanRemoveMember = 0x00002,
        [EnumMember] CanSetRole = 0x00004,
        [EnumMember] CanAddMedia = 0x00008,
        [EnumMember] CanRemoveMedia = 0x00010,
        [EnumMember] CanCloseRoom = 0x00020,
        [EnumMember] CanAttachDetachMember = 0x00040,
        [EnumMember] CanControlRoomSwitch = 0x00080,
        [EnumMember] CanSetSubject = 0x00100,
        [EnumMember] CanSetSettings = 0x00200,
        [EnumMember] CanSetAppointment = 0x00400,
        [EnumMember] CanRemoveAppointment = 0x00800,
        [EnumMember] CanRemoveMeeting = 0x01000,
        [EnumMember] CanSetContactInformation = 0x02000,
        [EnumMember] CanSetMemberAudioMute = 0x04000,
        [EnumMember] CanSetModeratorAudioMute = 0x08000,
        [EnumMember] CanSetModeratorAudioMuteAndLock = 0x10000,
        [EnumMember] CanShareScreen = 0x20000,
        [EnumMember] CanSetSignalsSupported = 0x40000,
        /// <summary>
        /// Adding, removing and attaching members.
        /// </summary>
        [EnumMember] Member = CanAddMember | CanRemoveMember | CanAttachDetachMember,
    }

    /// <summary>
    /// Settings of a meeting that are switched per role; a value may combine several.
    /// </summary>
    [DataContract, Flags]
    public enum ATCMeetingSettingsProperty
    {
        [EnumMember] Empty = 0,
        [EnumMember] AudioMuteOnJoin = 0x001,
        [EnumMember] AudioMuteAndLockOnJoin = 0x002,
        [EnumMember] DisableAddMember = 0x004,
        [EnumMember] DisableChatSend = 0x008,
        [EnumMember] DisableScreenSharingPresenter = 0x010,
        [EnumMember] DisableSetModeratorAudioMute = 0x020,
        [EnumMember] EnableSetModeratorAudioMuteAndLock = 0x040,
        [EnumMember] EnterWaitingArea = 0x080,
        [EnumMember] ReleaseWaitingAreaOnJoin = 0x100,
    }

    [DataContract, Flags]
    public enum ATCMeetingMemberSignal
    {
        [EnumMember] Empty = 0,
        [EnumMember] Hand = 0x01,
        [EnumMember] All = Hand,
    }

    [DataContract, Flags]
    public enum ATCMeetingMemberFlags
    {
        [EnumMember] Empty = 0,
        [EnumMember] Temporary = 0x01,
        [EnumMember] Prospective = 0x02,
        [EnumMember] Removed = 0x04,
        [EnumMember] RemovedFromRoom = 0x08,
        [EnumMember] Deleted = 0x10,
    }

    [DataContract]
    public enum ATCMeetingMemberOrigin
    {
        [EnumMember] System = 0,
        [EnumMember] User,
        [EnumMember] Organizer,
        [EnumMember] Server,
    }

    [DataContract]
    public enum ATCMeetingMemberKickReason
    {
        [EnumMember] None = 0,
    }

    [DataContract]
    public enum ATCMeetingOrigin
    {
        [EnumMember] Unknown = 0,
        [EnumMember] User,
        [EnumMember] XP,
    }

    [DataContract]
    public enum ATCMeetingAppointmentType
    {
        [EnumMember] AdHoc = 0,
        [EnumMember] Single,
        /// <summary>
        /// A webinar appointment (named by other client versions; the next value).
        /// </summary>
        [EnumMember] Webinar,
    }

    [DataContract]
    public enum ATCMeetingAppointmentOrigin
    {
        [EnumMember] System = 0,
        [EnumMember] User,
        [EnumMember] API,
    }

    /// <summary>
    /// Life of an appointment: Initialized, Activated (media may start), Started (media runs),
    /// Closed or Cancelled.
    /// </summary>
    [DataContract]
    public enum ATCMeetingAppointmentState
    {
        [EnumMember] Unknown = 0,
        [EnumMember] Initialized,
        [EnumMember] Activated,
        [EnumMember] Started,
        [EnumMember] Closed,
        [EnumMember] Cancelled,
    }

    [Flags]
    public enum ATCMeetingAppointmentChange
    {
        None = 0,
        PropertyId = 0x0001,
        PropertyType = 0x0002,
        PropertyOrigin = 0x0004,
        PropertyState = 0x0008,
        PropertySubject = 0x0010,
        PropertyStartTime = 0x0020,
        PropertyEndTime = 0x0040,
        PropertyOriginalStartTime = 0x0080,
        PropertySettings = 0x0100,
        PropertyOverrideMembers = 0x0200,
        Changed = 0x4000,
        Deleted = 0x8000,
    }

    [DataContract]
    public enum ATCMeetingScreenSharingState
    {
        [EnumMember] Disabled = 0,
        [EnumMember] Idle,
        [EnumMember] Connecting,
        [EnumMember] Connected,
    }

    [DataContract]
    public enum ATCMeetingScreenSharingMemberState
    {
        [EnumMember] Disabled = 0,
        [EnumMember] Idle,
        [EnumMember] Connected,
    }

    public enum ATCMeetingClientSortType
    {
        None = 0,
        RoomMembers,
    }

    [DataContract]
    public enum ATCMeetingDetailLevel
    {
        [EnumMember] Default = 0,
    }
}
