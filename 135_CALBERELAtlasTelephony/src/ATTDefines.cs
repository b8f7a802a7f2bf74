/*
 * Holds the telephony module's shared definitions: string constants for resource names, file
 * transfer, interface, log category and module identifiers, enumerations for device symbols, dial
 * commands, follow-me state, access kinds and call number classification, and the delegate
 * signatures used for connection, call, agent and auxiliary-service events. Nothing here holds
 * state or runs logic. Other code refers to these values and types by name, so changing a constant
 * string or a flag value changes what callers send or compare.
 */
#region Using Directives

using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas.Telephony.Authentication;

#endregion // Using Directives

namespace CALBEREL.Atlas.Telephony
    {
    public static class ATTCltDefines
        {
        /// <summary>
        /// The client resource identifier and the satellite assembly base name share one text, and
        /// the resource base name prefixes that text with the namespace.
        /// </summary>
        public const string SystemSatelliteAssemblyBaseName  = "TelephonyCltExport";
        public const string SystemResourceIdentifier         = "TelephonyCltExport";
        public const string SystemResourceBaseName           = "CALBEREL.Atlas.Telephony.TelephonyCltExport";

        /// <summary>
        /// Server-side counterparts of the client resource names, built the same way with a Server
        /// suffix.
        /// </summary>
        public const string SystemResourceIdentifierServer = "TelephonyCltExportServer";
        public const string SystemResourceBaseNameServer   = "CALBEREL.Atlas.Telephony.TelephonyCltExportServer";

        public static class FileTransferTypes
            {
            public const string UploadConfigFiles = "Telephony.UploadConfigFiles";
            }

        /// <summary>
        /// Composite format string that puts argument 1 before argument 0, so formatting it with
        /// ("A", "B") yields "B, A".
        /// </summary>
        public const string DefaultNameFormat = "{1}, {0}";

        public static class Interface
            {
            public const string TelephonyClient     = "TelephonyClient";
            public const string TelephonySimple     = "TelephonySimple";
            public const string TelephonyRemote     = "TelephonyRemote";
            }

        public static class LogCategory
            {
            public const string Client              = "Telephony.LogCategory.Client";
            }

        public static class ModuleInfo
            {
            public const string ModuleId            = "Telephony";
            } 
        }

    /// <summary>
    /// Enumeration of device symbol states.
    /// </summary>
    [DataContract]
    public enum ATTDeviceSymbol
        {
        /// <summary>Customized device symbol.</summary>
        [EnumMember] Custom,

        /// <summary>Desk phone at the office.</summary>
        [EnumMember] Office,

        /// <summary>Desk phone at home.</summary>
        [EnumMember] HomeOffice,

        /// <summary>Mobile phone.</summary>
        [EnumMember] Mobile,

        /// <summary>Computer with softphone.</summary>
        [EnumMember] Softphone,

        /// <summary>Mobile with softphone.</summary>
        [EnumMember] SoftphoneMobile,
        }

    /// <summary>
    /// Bit flags over uint, so commands combine with |: DCMD_LINE_REOPEN | DCMD_LINE_CLOSE is 1 + 4
    /// = 5. Bits 5 to 16 are not assigned to any member.
    /// </summary>
    [Flags]
    public enum ATTDialCommand : uint
        {
        DCMD_NONE                   = 0,
        DCMD_LINE_REOPEN            = 1 << 0,
        DCMD_LINE_REOPEN_SELECT     = 1 << 1,
        DCMD_LINE_CLOSE             = 1 << 2,

        DCMD_SIMULATE_SIGNALLING_CALL = 1 << 3,
        DCMD_CLEAR_CALL               = 1 << 4,
    
        /// <summary>
        /// The error commands sit at bit 17 (0x20000) and bit 18 (0x40000), well above the line and
        /// call commands.
        /// </summary>
        DCMD_ERR_ASYNC              = 1 << 17,
        DCMD_ERR_SYNC               = 1 << 18,
    
        DCMD_CRASH1                 = 1 << 19,
        DCMD_CRASH2                 = 1 << 20,
        DCMD_TEST1                  = 1 << 21,
    
        /// <summary>
        /// On and off are separate bits, so one value can carry both, and nothing in the enum rules
        /// that out.
        /// </summary>
        DCMD_PRIMARY_ASSISTED_ON    = 1 << 22,
        DCMD_PRIMARY_ASSISTED_OFF   = 1 << 23,
        }

    /// <summary>
    /// Not a flags enum: the members take the implicit values 0 to 3 in declaration order, so
    /// reordering them changes every stored or transmitted number.
    /// </summary>
    public enum ATTFollowMe
        {
        Unsupported,
        Ignored,
        Enabled,
        Disabled
        }

    /// <summary>
    /// Each member other than Empty is its own bit, so Connection | Line is 0x0005 and Empty is the
    /// zero value.
    /// </summary>
    [Flags]
    public enum ATTIAccess
        {
        Empty                       = 0x0000,

        Connection                  = 0x0001,
        VirtualLine                 = 0x0002,

        Line                        = 0x0004,
        }

    /// <summary>
    /// A number can carry several types at once, e.g. Partner | Redirecting is 0x0006. Unknown is
    /// the zero value rather than a bit, so HasFlag(Unknown) is true for every value.
    /// </summary>
    [Flags]
    public enum ATTCallNumberType
        {
        Unknown                     = 0x0000,
        Line                        = 0x0001,
        Partner                     = 0x0002,
        Redirecting                 = 0x0004,
        Redirection                 = 0x0008,
        }

    /// <summary>
    /// Kind and locality combine in one value, e.g. Mobile | CurrentCountry is 0x0006. As with the
    /// number types, Unknown is the zero value.
    /// </summary>
    [Flags]
    public enum ATTCallNumberLocationFlags
        {
        Unknown                     = 0x0000,
        Fixed                       = 0x0001,
        Mobile                      = 0x0002,
        CurrentCountry              = 0x0004,
        CurrentCity                 = 0x0008,
        }

    #region event arguments

    public delegate void ATTOnConnectEventHandler(IATTConnection a_connection);

    public delegate void ATTOnCallNewEventHandler(IATTLine a_line, IATTCall a_call);
    /// <summary>
    /// Same arguments as the new-call handler, plus a flag telling whether an asynchronous creation
    /// of the call is still pending.
    /// </summary>
    public delegate void ATTOnCallNewExEventHandler(
        IATTLine a_line, 
        IATTCall a_call, 
        bool a_bAsyncCreatePending);
    /// <summary>
    /// The GUIDs arrive in an untyped ArrayList, so a handler has to cast each element itself.
    /// </summary>
    public delegate void ATTOnCallNewFailedEventHandler(
        IATTLine        a_line,
        System.Collections.ArrayList a_guids,
        enumTelErrors   a_nError, 
        string          a_sText);

    /// <summary>
    /// Handlers receive both the new and the old values of state and flags, so they can compare
    /// them without keeping a copy of their own.
    /// </summary>
    public delegate void ATTOnCallChangeEventHandler(
        IATTCall        a_call,
        enumCallStates  a_nNewState,
        enumCallStates  a_nOldState,
        enumCallStateFlags  a_nNewFlags,
        enumCallStateFlags  a_nOldFlags,
        enumCallChange  a_nCallChange, 
        enumCallNumbers a_nChangedNumbers, 
        enumCallInfo    a_nChangedInfos);

    public delegate void ATTOnCallErrorEventHandler(
        IATTCall        a_call,
        enumTelErrors   a_nError, 
        string          a_sText);

    public delegate void ATTOnAgentChangeEventHandler(
        IATTAgent a_agent,
        enumAgentStates a_nNewState,
        enumAgentStates a_nOldState,
        enumAgentChange a_nAgentChange);

    public delegate void ATTOnAgentErrorEventHandler(
        IATTAgent       a_agent,
        enumTelErrors   a_nError, 
        string          a_sText);

    public delegate void ATTOnAuxSrvEventsActive(ATTAuxSrvEventsClient a_aux, bool a_bActive);
    public delegate void ATTOnAuxSrvEventsChange(ATTAuxSrvEventsClient a_aux, ATTAuxSrvEventsDataList a_data);
    /// <summary>
    /// Unlike the two client handlers above, this one takes the server type, a list of keys and a
    /// register flag.
    /// </summary>
    public delegate void ATTOnAuxSrvEventsRegister(ATTAuxSrvEventsServer a_aux, System.Collections.ArrayList a_keys, bool a_bRegister);

    #endregion // event arguments
    }
