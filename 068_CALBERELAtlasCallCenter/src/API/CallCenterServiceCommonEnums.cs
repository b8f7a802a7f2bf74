using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.CallCenter.API
{
    #region ATCallCCenterUserType
    /// <summary>
    /// A user can hold several roles at once. For example, Agent | SuperVisor = 0x03. Unknown (0)
    /// means no role bit is set.
    /// </summary>
    [DataContract]
    [Flags]
    public enum ATCallCCenterUserType
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Agent = 0x01,
        [EnumMember]
        SuperVisor = 0x02,
        [EnumMember]
        ProspectiveAgent = 0x04,
    }
    #endregion ATCallCCenterUserType

    #region ATCallCenterAgentCaps
    /// <summary>
    /// Capabilities combine bitwise. For example, CanSetStateAvailable | CanSetStateOnBreak = 0x09.
    /// </summary>
    [DataContract]
    [Flags]
    public enum ATCallCenterAgentCaps
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        CanSetStateAvailable = 0x01,
        [EnumMember]
        CanSetStateAvailableWithWrapUp = 0x02,
        [EnumMember]
        CanSetStateLoggedOut = 0x04,
        [EnumMember]
        CanSetStateOnBreak = 0x08,
        [EnumMember]
        CanSetStateWrapUp = 0x10,
        [EnumMember]
        CanSetContact = 0x20,
    }
    #endregion ATCallCenterAgentCaps

    #region ATCallCenterAgentChangeStateCause
    /// <summary>
    /// The DataContract serializer writes enum members by name. Renaming a member breaks peers, and
    /// a value unknown to the receiver fails deserialization.
    /// </summary>
    [DataContract]
    public enum ATCallCenterAgentChangeStateCause
    {
        [EnumMember]
        Unknown,
        [EnumMember]
        NoAnyDeviceLine,
        [EnumMember]
        AutoBreak,
        [EnumMember]
        AutoBreakRollback,
    }
    #endregion ATCallCenterAgentChangeStateCause

    #region ATCallCenterContainerCaps
    [DataContract]
    [Flags]
    public enum ATCallCenterContainerCaps
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        SuperVisor = 0x01,
    }
    #endregion ATCallCenterContainerCaps

    #region ATCallCenterModuleState
    [DataContract]
    [Flags]
    public enum ATCallCenterModuleState
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        ModuleConnected = 0x01,
        [EnumMember]
        ModuleDisconnected = 0x02,
    }
    #endregion ATCallCenterModuleState
    #region ATCallCenterObjectState
    public enum ATCallCenterObjectState
    {
        Unknown,
        Online,
        Offline,
        Idle,
    }
    #endregion ATCallCenterObjectState

    #region ATCallCenterQueueState
    /// <summary>
    /// A new state must be known to both sides before it is sent, because an unknown enum member
    /// makes deserialization fail.
    /// </summary>
    [DataContract]
    public enum ATCallCenterQueueState
    {
        [EnumMember]
        Unknown,
        [EnumMember]
        Available,
        [EnumMember]
        Unavailable,
        [EnumMember]
        Busy,
        [EnumMember]
        NoAgentsAvailable,
        [EnumMember]
        NoNumberConfigured,
    }
    #endregion ATCallCenterQueueState

    #region ATCallCenterAgentSimpleState
    /// <summary>
    /// Agent state as the service reports it: logged out, ready (available, also with wrap-up,
    /// or receiving an offered call), on break, in wrap-up (after-call work) or in a queue call.
    /// </summary>
    [DataContract]
    public enum ATCallCenterAgentSimpleState
    {
        [EnumMember]
        Unknown,
        [EnumMember]
        LoggedOut,
        [EnumMember]
        Available,
        [EnumMember]
        AvailableWithWrapUp,
        [EnumMember]
        Receiving,
        [EnumMember]
        OnBreak,
        [EnumMember]
        WrapUp,
        [EnumMember]
        InAQueueCall,
        /// <summary>
        /// An agent who is logged in but not active in any queue.
        /// </summary>
        [EnumMember]
        NotActive,
        /// <summary>
        /// States other client versions name and this service does not report (added at the
        /// end): logged in but not ready, in a meeting, do not disturb.
        /// </summary>
        [EnumMember]
        NotReady,
        [EnumMember]
        Meeting,
        [EnumMember]
        DoNotDisturb,
    }
    #endregion ATCallCenterAgentSimpleState
}
