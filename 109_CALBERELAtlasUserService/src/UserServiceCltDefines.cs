using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.UserService
{
    // NOTE,  NEW VALUES HAVE TO BE ADDED TO THE END (IN ORDER TO COMPARE WTW TO PREVIOUS VERSION).
    public static class USMCltDefines
    {
        /// <summary>
        /// 0 is no subscription ID but still have to be non-negative, to be compatible with older clients.
        /// </summary>
        public const UInt64 NoSuccessfullSubscription = 0;

        #region INFO CLASS ************************************************************************************************
        
        /// <summary>
        /// These are compile-time constants, so assemblies that reference them copy the values in
        /// at build time. Those assemblies need rebuilding after a change.
        /// </summary>
        public static class ResourceInfo
        {
            public const string ResourceIdentifier = "UserServiceModule";
            public const string SatelliteAssemblyBaseName = "UserServiceCltExport";
            public const string ResourceBaseName = "CALBEREL.Atlas.UserService.UserServiceCltExport";
        }

        #endregion
    }

    /// <summary>
    /// State of a subscription
    /// </summary>
    public enum SubscriptionState
    {
        Undefined = 0,
        Active = 1,
        UserNotFound = 2
    }

    /// <summary>
    /// Availability of a data element
    /// </summary>
    public enum USMDataAvailable
    {
        Unknown = 0,
        Unavailable = 1,
        Available = 2
    }

    /// <summary>
    /// Telephone state of a user
    /// </summary>
    [Flags]
    public enum USMDataTelephoneState
    {
        /// <summary>
        /// Bits can be combined, e.g. Busy | Forward = 0x0104. Unknown is 0, so HasFlag(Unknown) is
        /// always true; test for it with equality.
        /// </summary>
        Unknown = 0x0000,
        NotExisting = 0x0001,
        Free = 0x0002,
        Busy = 0x0004,
        BusyExternal = 0x0008,
        Ringing = 0x0010,
        RingingMultible = 0x0020,
        RingingExternal = 0x0040,
        /// <summary>
        /// A call held on an internal line (named by other client versions; the call-state bit
        /// left free below Forward).
        /// </summary>
        HoldInternal = 0x0080,
        Forward = 0x0100,
        ForwardMailbox = 0x0200,
        DoNotDisturb = 0x0400,
        MainlineDoNotDisturb = 0x0800,
        MainlineForward = 0x1000
    }

    /// <summary>
    /// Type of a data element
    /// </summary>
    public enum USMDataType : byte
    {
        /// <summary>
        /// Backed by byte, so every value must stay within 0 to 255.
        /// </summary>
        None = 0,
        PresenceState = 1,
        PresenceStateDetail = 2,
        Telephone = 3,
        Available = 4,
        IM = 5,
        TelephoneDetail = 6,
        PickUpCalls = 7,
        CallCenterState = 8,
        RoleAndRights = 9,
        WebRTC = 10,
        TestDataElement = 99
    }

    /// <summary>
    /// Presence information that may be shown
    /// </summary>
    [Flags]
    public enum USMPresenceState
    {
        /// <summary>
        /// Each bit allows one piece of information, e.g. Status | MayShowUserPicture = 0x21.
        /// Unknown is 0, so test it with equality.
        /// </summary>
        Unknown = 0x00,
        Status = 0x01,
        TeamInfo = 0x02,
        CompanyInfo = 0x04,
        MayCreateAppointment = 0x08,
        MayShowUserLocation = 0x10,
        MayShowUserPicture = 0x20,
        /// <summary>
        /// The contact's telephone presence may be shown (needed to be told when he is present).
        /// </summary>
        PhonePresent = 0x40
    }

    /// <summary>
    /// Call center agent state
    /// </summary>
    public enum USMTelephoneAgentState
    {
        /// <summary>
        /// The values are powers of two, but the enum has no [Flags]. A combined value such as 6
        /// therefore prints as a plain number in ToString.
        /// </summary>
        Unknown = 0,
        LoggedOff = 1,
        Ready = 2,
        WorkingAfterCall = 4,
        Busy = 8,
        NotReady = 16
    }

    /// <summary>
    /// Status flags of a user
    /// </summary>
    [Flags]
    public enum USMUserStatusFlags
    {
        /// <summary>
        /// RegisterExAsync returns one of these per subscription. Bits combine, e.g. LocalUser |
        /// AccessDenied = 0x24.
        /// </summary>
        [EnumMember]
        Unknown = 0x00,

        [EnumMember]
        UserNotFound = 0x01,

        [EnumMember]
        XPhoneUser = 0x02,

        [EnumMember]
        LocalUser = 0x04,

        [EnumMember]
        ExternalUser = 0x08,

        [EnumMember]
        FederationUser = 0x10,

        [EnumMember]
        AccessDenied = 0x20
    }
}
