/*
 * Defines the serializable connection state, session flags and session state used for screen
 * sharing.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Telephony.ScreenSharing {
    [DataContract]
    public enum ATTScreenSharingConnectionState {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Idle = 1,
        [EnumMember]
        Connected = 2,
    }
    [DataContract]
    [Flags]
    public enum ATTScreenSharingSessionFlags {
        [EnumMember]
        Empty = 0,
        /// <summary>
        /// AutoContinue is bit 0 with value 1, leaving the higher bits free for further flags.
        /// </summary>
        [EnumMember]
        AutoContinue = 1 << 0,
    }
    [DataContract]
    public enum ATTScreenSharingSessionState {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Idle = 1,
        [EnumMember]
        Connecting = 2,
        [EnumMember]
        Connected = 3,
        [EnumMember]
        Closed = 4,
    }
}
