using System;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.User
{
    /// <summary>
    /// The login mode defines which login names would be allowed.
    /// 
    /// </summary>
    /// 
    /// <remarks>
    /// Possible values and the types to use:
    /// Login Mode:  None - Allows all login types
    /// Login Mode:  Atlas - Allows atlas Login name (SipLogin) and all handler that can com from outside 
    /// Login Mode:  Windows - Allows the login with the windows login name
    /// Login Mode:  Other - Allows new customer specific login types.
    /// </remarks>
    [Flags()]
    public enum ATUserLoginMode 
    {
        /// <summary>
        /// Flags, so the modes combine, for example Atlas | Windows = 3. None (0) allows every
        /// login type rather than forbidding all of them.
        /// </summary>
        None = 0,
        Atlas = 1 << 0,
        Windows = 1 << 1,
        Other = 1 << 2
    }

    /// <summary>
    /// Ordered from weakest to strongest, so comparing the numeric values ranks the levels.
    /// </summary>
    [DataContract]
    public enum ATUserPasswordComplexity
    {
        /// <summary>
        /// No Password
        /// </summary>
        [EnumMember()]
        None = 0,
        /// <summary>
        /// Password can be 4 chars or letters
        /// </summary>
        [EnumMember()]
        Low = 1,
        /// <summary>
        /// Password should be large or equal 8 chars or letters or combinated
        /// </summary>
        [EnumMember()]
        Middle = 2,
        /// <summary>
        /// Password must be large or equal 12 chars with combination of 
        ///  4 minor letter, 4 big letters, 4 numbers or special signs 
        /// </summary>
        [EnumMember()]
        High = 3
    }

    [DataContract]
    public enum ATUserRelationshipMode
    {
        [EnumMember()]
        Unknown = 0,
        [EnumMember()]
        AllowIncrease = 1,
        [EnumMember()]
        AllowIncreaseAndDecrease = 2,
        [EnumMember()]
        UserSetOnly = 3
    }

    /// <summary>
    /// A uint flag set: Vip | Assistant = 3 marks both roles. Normal is 0, the absence of both.
    /// </summary>
    [DataContract]
    [Flags()]
    public enum ATUserRelationshipRoleEnum : uint
    {
        [EnumMember()]
        Normal = 0,
        [EnumMember()]
        Vip = 1 << 0,
        [EnumMember()]
        Assistant = 1 << 1,
        /// <summary>
        /// May see relationships without changing them (named by other client versions; the next
        /// bit).
        /// </summary>
        [EnumMember()]
        ReadOnlyMode = 1 << 2
    }

    /// <summary>
    /// The numeric values are part of the data contract, so append new types instead of renumbering
    /// the existing ones.
    /// </summary>
    [DataContract]
    public enum ATUserRelationshipType
    {
        [EnumMember()]
        None = 0,
        [EnumMember()]
        BlockedPerson = 1,
        [EnumMember()]
        UnknownPerson = 2,
        [EnumMember()]
        ExternalPerson = 3,
        [EnumMember()]
        Coworker = 4,
        [EnumMember()]
        TeamMember = 5,
        [EnumMember()]
        Assistant = 6,
        [EnumMember()]
        Friend = 7,
        [EnumMember()]
        AssistantPlus = 8,
        [EnumMember()]
        Observer = 9,
        [EnumMember()]
        ObservedUser = 10,
        // Relationship kinds the federation contact request dialog names besides the ones above.
        [EnumMember()]
        Boss = 11,
        [EnumMember()]
        Employee = 12,
        [EnumMember()]
        Confidant = 13,
        [EnumMember()]
        Teamexternal = 14,
        [EnumMember()]
        Project = 15,
        [EnumMember()]
        Defaultexternal = 16,
        [EnumMember()]
        Company = 17,
    }

    public enum ATUserSecurityMode
    {
        None = 0,
        Signature = 1,
        Encryption = 2
    }

    public enum ATUserTeamPanelStartMode
    {
        FirstStart = 0,
        StartWithConnectClient = 1,
        StartByRequest = 2
    }

    /// <summary>
    /// Audio encoding for unified messaging; the numeric values are stored or sent, so keep them
    /// fixed.
    /// </summary>
    public enum ATUserUmsAudioFormat
    {
        Alaw = 0,
        Mulaw = 1,
        Pcm8 = 2,
        Pcm16 = 3,
        Gsm = 4
    }

    [DataContract()]
    public enum ATUserUmsCallingNumberSource
    {
        /// <summary>
        /// Information of the sip login which belongs to the user master
        /// </summary>
        [EnumMember()]
        UserMasterData = 0,
        /// <summary>
        /// A independent sip, non user registering information
        /// </summary>
        [EnumMember()]
        Other = 1
    }

    [DataContract()]
    public enum ATUserUmsMailForwardingSource
    {
        /// <summary>
        /// No Forwarding
        /// </summary>
        [EnumMember()]
        None = 0,
        /// <summary>
        /// Use the e-mail address of the user master
        /// </summary>
        [EnumMember()]
        UserMasterData = 1,
        /// <summary>
        /// Use a independent mail address, which the user can configurate hisself
        /// </summary>
        [EnumMember()]
        Other = 2,
        /// <summary>
        /// Use the e-mail addresses of the user master and of the user's manager (named by other
        /// client versions; the next value)
        /// </summary>
        [EnumMember()]
        OwnAndManagerMailAddress = 3
    }

    [DataContract()]
    public enum ATUserXmppFormat
    {
        /// <summary>
        /// How XMPP identifiers are built for users. The values are contract data.
        /// </summary>
        [EnumMember()]
        AccountAndDomain = 0,

        [EnumMember()]
        ConstGuidAndConstDomain = 1,
    }
}
