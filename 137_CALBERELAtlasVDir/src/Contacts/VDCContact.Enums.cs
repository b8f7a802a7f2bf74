/*
 * Declares the enums for contact matching, providers, request modes, search states, edit
 * capabilities and string display. The first four are data contract enums, so each member crosses
 * the service boundary under its EnumMember name. The match mode and edit capability enums are bit
 * flags meant to be combined.
 */
namespace CALBEREL.Atlas.VDir.Contacts
{
    using CALBEREL.Atlas.Connection;
    using System;
    using System.Collections.Concurrent;
    using System.DirectoryServices;
    using System.Linq.Expressions;
    using System.Net.Security;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Xml.XPath;

    /// <summary>
    /// The low four bits select priority handling and are read through PriorityMask, while each
    /// higher bit switches one option. For example ConsiderDataSourcePriority | DisableFuzzyMatch
    /// is 17, and 17 &amp; PriorityMask gives 1.
    /// </summary>
    [DataContract]
    [Flags]
    public enum VDCMatchMode
    {
        [EnumMember]
        Default = 0,
        [EnumMember]
        ConsiderDataSourcePriority = 1,
        [EnumMember]
        IgnoreDataSourcePriority = 2,
        [EnumMember]
        CustomPriority = 4,
        /// <summary>
        /// The value 15 covers bits 1, 2, 4 and 8, so it also keeps bit 8, which no named member
        /// uses.
        /// </summary>
        [EnumMember]
        PriorityMask = 15,
        [EnumMember]
        DisableFuzzyMatch = 16,
        [EnumMember]
        AndUriCombination = 32,
        [EnumMember]
        OrUriCombination = 64,
        [EnumMember]
        EqualsValue = 128,
        [EnumMember]
        StartsWithValue = 256,
        [EnumMember]
        EndsWithValue = 512,
        [EnumMember]
        WildcardValue = 1024,
        [EnumMember]
        IMAddress = 2048,
        [EnumMember]
        UsePhoneNumbersOptimistic = 4096,
        [EnumMember]
        ImmediateProgress = 8192,
        [EnumMember]
        SearchFulltext = 16384,
        // Ranks fuzzy matches first.
        [EnumMember]
        PrioFuzzy = 32768,
        // Ranks exact matches first.
        [EnumMember]
        PrioExact = 65536
    }

    [DataContract]
    public enum VDCProvider
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        VDir = 1,
        [EnumMember]
        Roster = 2,
        [EnumMember]
        Outlook = 3,
        [EnumMember]
        Notes = 4,
        [EnumMember]
        ODBC = 5,
        [EnumMember]
        VDirClient = 6,
        [EnumMember]
        Temporary = 7,
        [EnumMember]
        ATOS = 8,
        [EnumMember]
        ATConnect = 9,
        [EnumMember]
        Masterdata = 10,
        [EnumMember]
        MyProfile = 11,
        [EnumMember]
        Telephony = 12
    }

    [DataContract]
    public enum VDCRequestMode
    {
        [EnumMember]
        Optimized,
        [EnumMember]
        Full,
        [EnumMember]
        Specific
    }

    [DataContract]
    public enum VDCSearchState
    {
        [EnumMember]
        Pending,
        [EnumMember]
        Error,
        [EnumMember]
        Success,
        [EnumMember]
        Limit,
        [EnumMember]
        Cancel
    }

    /// <summary>
    /// All is 7, the union of Add, Delete and Update. ProviderIsContactOwner (8) lies outside it,
    /// so a test against All ignores ownership.
    /// </summary>
    [Flags]
    public enum VDCEditCaps
    {
        Empty = 0,
        Add = 1,
        Delete = 2,
        Update = 4,
        All = 7,
        ProviderIsContactOwner = 8
    }

    public enum VDCStringDisplay
    {
        Native,
        Default,
        Flat_Default,
        Flat_Space,
        Flat_Comma
    }


}
