namespace CALBEREL.XPhone.Model
{
    using System;

    using CALBEREL.Atlas.Resource;
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas;

    public enum XPAgentProvider
    {
        Unknown,
        CTI,
        TeamDesk,
    }

    public enum XPAppointmentType
    {
        None,
        Outlook,
        Office365,
        Notes,
        Reminder,
        Meeting,
    }

    /// <summary>
    /// Conversation flags; several can be set together.
    /// </summary>
    [Flags]
    public enum XPCFlags
    {
        Empty = 0,

        Conference = 1 << 0,
        Meeting = 1 << 1,

        AdHocMeeting = 1 << 2,
        AudioMeeting = 1 << 3,

        ModeratorActive = 1 << 4,

        Locked = 1 << 5,
        Closed = 1 << 6,

        ClosedBySelf = 1 << 7,
        ClosedByRemove = 1 << 8,

        Scheduled = 1 << 9,

        Organizer = 1 << 10,
        Moderator = 1 << 11,

        MemberRolesDisabled = 1 << 12,

        MeetingCti = 1 << 13,

        /// <summary>
        /// The user changed the moderator role himself. SetFlags never clears the bits of
        /// NotUserOverridenBits, and setting Organizer keeps this one.
        /// </summary>
        UserModeratorOverridenBit = 1 << 14,
        NotUserOverridenBits = UserModeratorOverridenBit,
    }

    public enum XPCIcon
    {
        Unknown,
        Speech,
        Chat,
        Video,
        DesktopSharing
    }

    /// <summary>
    /// Media flags in bytes by stage: bits 0-7 requested, 8-15 active, 16-23 connected, 24-31
    /// offering, 32-39 connecting. Example: ChatConnected is 2 &lt;&lt; 16 = 0x20000.
    /// </summary>
    [Flags]
    public enum XPCMediaFlags : long
    {
        Empty = 0,

        //requested media
        Speech = 1 << 0,
        Chat = 1 << 1,
        Video = 1 << 2,
        DesktopSharing = 1 << 3,

        Session = 1 << 4,

        /// <summary>
        /// Selects the requested byte; the stage masks shift it into their own byte.
        /// </summary>
        TypeMask = 0xFF,
        /// <summary>
        /// Session is left out of the public type mask.
        /// </summary>
        PublicTypeMask = Speech | Chat | Video | DesktopSharing,

        //active media
        SpeechActive = Speech << 8,
        ChatActive = Chat << 8,
        VideoActive = Video << 8,
        DesktopSharingActive = DesktopSharing << 8,

        ActiveTypeMask = TypeMask << 8,

        //connected media
        SpeechConnected = Speech << 16,
        ChatConnected = Chat << 16,
        VideoConnected = Video << 16,
        DesktopSharingConnected = DesktopSharing << 16,

        /// <summary>
        /// Extra speech flags in the connected byte that are not plain media bits.
        /// </summary>
        SpeechAudioConnected = 1 << 20,

        DesktopSharingSharer = 1 << 21,

        ConnectedTypeMask = TypeMask << 16,

        //offering media
        SpeechOffering = Speech << 24,
        ChatOffering = Chat << 24,
        VideoOffering = Video << 24,
        DesktopSharingOffering = DesktopSharing << 24,

        OfferingTypeMask = TypeMask << 24,

        //connecting media
        SpeechConnecting = Speech << 32,
        ChatConnecting = Chat << 32,
        VideoConnecting = Video << 32,
        DesktopSharingConnecting = DesktopSharing << 32,

        ConnectingTypeMask = TypeMask << 32,

        //combined types
        SpeechTypeMask = Speech | SpeechActive | SpeechConnected | SpeechAudioConnected | SpeechOffering | SpeechConnecting,
        ChatTypeMask = Chat | ChatActive | ChatConnected | ChatOffering | ChatConnecting,
        VideoTypeMask = Video | VideoActive | VideoConnected | VideoOffering | VideoConnecting,
        DesktopSharingTypeMask = DesktopSharing | DesktopSharingActive | DesktopSharingConnected | DesktopSharingSharer |
                                 DesktopSharingOffering | DesktopSharingConnecting,
        // Flags the toast handling reads; no model code sets them yet.
        UserNotified = 1L << 40,
        DeviceChat = 1L << 41,
        WantsDeviceChat = 1L << 42,
        MeetingV2Client = 1L << 43,
        // Flags the conversation view handling reads; no model code sets them yet.
        IsSkypeChat = 1L << 44,
        Email = 1L << 45,
        IsHolding = 1L << 46,
        ConsultationCallIncoming = 1L << 47,
        ConsultationCallOutgoing = 1L << 48,
        AssistedCallIncoming = 1L << 49,
        AssistedCallOutgoing = 1L << 50,
        RequestedAssistedCall = 1L << 51,
    }

    public enum XPCMediaProperty
    {
        State,
        Description,
        NativeDescription,
        ContactUri,
        NativeCommands,
        TimeStarted,
        Status,

        CalledParty,
        RedirectingParty,
        RedirectionParty,
        PartnerWaitingParty,
        ConnectedParty,
        CallHistory,
        IsActiveDevice,
        ContactSearchPending,
        ContactSearchUris,
    }

    /// <summary>
    /// Values are fixed numbers; keep them if they are stored or compared by number.
    /// </summary>
    public enum XPCMediaState
    {
        Unknown = 0,

        Prepared = 1,
        Connecting = 2,
        Notified = 3,
        Offering = 4,
        Failed = 5,
        Connected = 6,
        OnHold = 7,
        Disconnecting = 8,
        Disconnected = 9,
        Offline = 10,

        Inactive1 = 11,
        Inactive2 = 12,
        Active1 = 13,
        Active2 = 14,
        Connected1 = 15,
        Connected2 = 16,
    }

    public enum XPCMediaStatus
    {
        Hidden,
        Disabled,
        Inactive,
        Active,
        Muted,
        Speaking,
        Composing
    }

    public enum XPCMediaType
    {
        Unknown,
        Conversation,
        Chat,
        CTI,
        Conference,
        Video,
        DesktopSharing,
        Meeting,
        Skype, // read by the conversation view handling; no model code creates such media yet
    }

    /// <summary>
    /// Signaling of a member in a room: the low bits are the reached level (ordered), the high
    /// bits mark invitation, confirmation and readiness.
    /// </summary>
    [Flags]
    public enum XPCSignalingState
    {
        None = 0,
        Default = 1,
        Mask = 0x0F,

        Pending = 1 << 4,
        Confirmed = 1 << 5,
        Ready = 1 << 6,
    }

    [Flags]
    public enum XPCMemberFlags
    {
        Empty = 0,

        MemberRolesActive = 1 << 0,

        Member = 1 << 1,
        Moderator = 1 << 2,
        Organizer = 1 << 3,
        /// <summary>
        /// The organizer role was given explicitly; merging flags never clears it.
        /// </summary>
        OrganizerSet = 1 << 4,

        MeetingCreator = 1 << 8,
        AudioActivator = 1 << 9,

        AlternativeContacts = 1 << 12,

        InitialContactSelection = 1 << 13, //the contact was selected initially, it will never be changed by initial contact selection if dashboard is opened or closed again
        ActiveContactSelection =
            1 << 14, //the contact was selected actively, the initial contact selection will no more change the contact (name position) if dashboard is opened or closed again
    }

    public enum XPCQueryClose
    {
        Closed,
        Collapsed,

        ConversationClosed,
        MeetingClosed,
        ChatClosed,
    }

    /// <summary>
    /// Unknown is 0 and Empty is a real bit, so Empty can be tested with HasFlag.
    /// </summary>
    [Flags]
    public enum XPCReason
    {
        Unknown = 0, //V9.0
        Empty = 1 << 0,

        Call = 1 << 1,
        Conference_DialIn = 1 << 2,
        Chat = 1 << 3,
        Chat_LoadRecentMessages = 1 << 4,
        DesktopSharing = 1 << 5,

        Incoming = 1 << 8,
        Conference = 1 << 9,
        Meeting = 1 << 10,
        Journal = 1 << 11,
        Scheduled = 1 << 12,
        // Reasons the view models and the Commander API read; no model code sets them yet.
        Progressing = 1 << 13,
        Prepared = 1 << 14,
        ModalityUpdated = 1 << 15,
        ReferringConsultation = 1 << 16,
        ConsultationFailed = 1 << 17,
        UserRequest = 1 << 18,

        ExternalInit = 1 << 20,
        MainLineCongested = 1 << 21,
        WaitingForHubCall = 1 << 22,
        /// <summary>
        /// The conversation is being terminated (named by the end-call control of the view models).
        /// </summary>
        Terminating = 1 << 23,
    }

    /// <summary>
    /// A byte-sized flag set; Inactive is 0 and is never found by a flag test.
    /// </summary>
    [Flags]
    public enum XPCState : Byte
    {
        Inactive = 0,

        Progress = 1 << 0,

        /// <summary>
        /// Active and Terminated can be set together.
        /// </summary>
        Active = 1 << 1, //terminated is also active, because the conversation can be explicitly closed in such a state

        Terminated = 1 << 2,
    }


    public enum XPCallNumberDisplayFormat
    {
        Default,
        Forwarding,
        Device,
        ContactCard,
        Team,
        Journal
    }

    public enum XPCallNumberType
    {
        Any,
        Office,
        Mobile,
        HomeOffice,
        Private,
        Additional1,
        Additional2,
        UserMainLine,
        CallCenterQueue,
        Fax,
        Fax2,
        Voicemail,
        Conference,
        AnyDevice,
    }

    public enum XPChatAttachmentState
    {
        /// <summary>
        /// Spelled this way in code; keep the name as it stands.
        /// </summary>
        Unkown,

        Deleted,

        SendPending,
        SendPendingAutoUpload,

        UploadPending,
        UploadCanceled,
        UploadFailed,
        UploadStarted,
        UploadDone,

        DownloadPending,
        DownloadPendingWaitUpload,
        DownloadCanceled,
        DownloadFailed,
        DownloadStarted,
        DownloadDone,
    }

    [Flags]
    internal enum XPChatSessionBaseOperation
    {
        Default = 0,
        LocalStateFromSessionState = 1 << 0,
        DisableMemberCreate = 1 << 1,
        ForwardMessages = 1 << 2,
    }

    public enum XPClientProcessState
    {
        Initialized,
        Starting,
        Running_DisableBackgroundTasks,
        Running_EnableBackgroundTasks,
        Terminating,
    }

    public enum XPClientState
    {
        Unknown,
        Offline,
        Initializing,
        OnlineAndRunning,
        OnlineWithErrors,
        Terminating,
        /// <summary>
        /// States that other client versions name beside the online state and that have no member
        /// of their own above (the next free values). The client does not enter them itself.
        /// </summary>
        Connecting,
        LoggedIn,
        PendingApproval,
        Initialized,
        Refreshed,
        ConnectedToServerSyncInProgress,
        Reconnected,
        TryReconnect,
        Dialing,
    }

    public enum XPClientUserState
    {
        Unknown,
        Active,
        Inactive,
        Inactive_ScreenSaver,
    }
}
