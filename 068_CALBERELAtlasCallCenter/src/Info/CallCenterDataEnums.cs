/*
 * Data contract enums carried in call center info events and DTOs: end causes for agent offers and
 * queue calls, kinds of agent, queue and configuration change, and flag sets for container
 * changes, user roles, event states and journal control. Members without explicit values are
 * numbered in order from the previous one, so inserting a member in the middle changes the number
 * of every member after it.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.CallCenter.Info
{
    #region ATCallCenterAftermathCause
    [DataContract]
    public enum ATCallCenterAftermathCause
    {
        [EnumMember]
        None = 0,

        [EnumMember]
        Transferred,
    }
    #endregion ATCallCenterAftermathCause

    #region ATCallCenterAgentEndCause
    [DataContract]
    public enum ATCallCenterAgentEndCause
    {
        /// <summary>
        /// End cause of an agent's part in a call. Some names also appear in
        /// ATCallCenterQueueEndCause with different numbers: CanceledByCaller is 6 here but 2
        /// there, and NormalClearing is 7 here but 5 there, so converting between the two must go
        /// by name, not by integer cast.
        /// </summary>
        [EnumMember]
        None = 0,

        [EnumMember]
        Error,

        [EnumMember]
        Rejected,

        [EnumMember]
        Timeout,

        [EnumMember]
        LoseRace,

        [EnumMember]
        Success,

        [EnumMember]
        CanceledByCaller,

        [EnumMember]
        NormalClearing, 
    }
    #endregion ATCallCenterAgentEndCause

    #region ATCallCenterAgentInfoType
    [DataContract]
    public enum ATCallCenterAgentInfoType
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        StateChanged,

        [EnumMember]
        ContactChanged,

        [EnumMember]
        Removed,

        [EnumMember]
        Added,

        [EnumMember]
        Originate,

        [EnumMember]
        Connected,

        [EnumMember]
        CalleeHangup,

        [EnumMember]
        CallerHangup,

        [EnumMember]
        CalleeFaild,
    }
    #endregion ATCallCenterAgentInfoType

    #region ATCallCenterCallType
    [DataContract]
    public enum ATCallCenterCallType
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        Intern,

        [EnumMember]
        Extern
    }
    #endregion ATCallCenterCallType
    
    #region ATCallCenterConfigChangedType
    /// <summary>
    /// Snapshot is the last member, value 10; a new member inserted before it would change
    /// Snapshot's integer value.
    /// </summary>
    [DataContract]
    public enum ATCallCenterConfigChangedType
    {
        [EnumMember]
        None=0,
        [EnumMember]
        UserAdded,
        [EnumMember]
        UserChanged,
        [EnumMember]
        UserRemoved,
        [EnumMember]
        QueueAdded,
        [EnumMember]
        QueueRemoved,
        [EnumMember]
        QueueChanged,
        [EnumMember]
        ContainerAdded,
        [EnumMember]
        ContainerChanged,
        [EnumMember]
        ContainerRemoved,
        [EnumMember]
        Snapshot,
    }
    #endregion ATCallCenterConfigChangedType
    
    #region ATCallCenterContainerChanges
    [DataContract]
    [Flags]
    public enum ATCallCenterContainerChanges
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        Name = 0x01,

        /// <summary>
        /// All has the same value as Name because Name is the only change bit; a new bit has to be
        /// ORed into All, otherwise All no longer covers it.
        /// </summary>
        [EnumMember]
        All = 0x01
    }
    #endregion ATCallCenterContainerChanges

    #region ATCallCenterContainerUserRole
    /// <summary>
    /// These bits do not line up with ATCallCCenterUserType: SuperVisor is 0x01 here but 0x02
    /// there, and ProspectiveAgent is 0x02 here but 0x04 there. Casting SuperVisor from this enum
    /// to ATCallCCenterUserType yields Agent, so map between them by name.
    /// </summary>
    [DataContract]
    [Flags]
    public enum ATCallCenterContainerUserRole
    {
        [EnumMember]
        Unknown = 0x00,

        [EnumMember]
        SuperVisor = 0x01,

        [EnumMember]
        ProspectiveAgent = 0x02,
    }
    #endregion ATCallCenterContainerUserRole
    
    #region ATCallCenterQueueEndCause
    [DataContract]
    public enum ATCallCenterQueueEndCause
    {
        [EnumMember]
        None = 0,

        [EnumMember]
        Error,

        [EnumMember]
        CanceledByCaller,

        [EnumMember]
        TimeoutNoAgent,

        [EnumMember]
        Timeout,

        [EnumMember]
        NormalClearing,

        [EnumMember]
        OutOfWorkingHours,

        [EnumMember]
        Transferred,

        [EnumMember]
        Redirected,
    }
    #endregion ATCallCenterQueueEndCause

    #region ATCallCenterQueueInfoType
    [DataContract]
    public enum ATCallCenterQueueInfoType
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        StateChanged,
    }
    #endregion ATCallCenterQueueInfoType

    #region ATCallCenterInfoEventChangedFlags
    [DataContract]
    [Flags]
    public enum ATCallCenterInfoEventChangedFlags
    {
        [EnumMember]
        Unknown = 0,

        /// <summary>
        /// Both bits can be set together, giving 3 for an event that is finished and whose call is
        /// closed.
        /// </summary>
        [EnumMember]
        Finished = 0x01,

        [EnumMember]
        CallClosed = 0x02,
    }
    #endregion ATCallCenterInfoEventChangedFlags

    #region ATCallCenterJournalInfoControl
    [DataContract]
    [Flags]
    public enum ATCallCenterJournalInfoControl
    {
        DoNothing = 0, 
        
        /// <summary>
        /// The bits combine: 0x01 | 0x04 = 5 asks for an answered call to be journaled for the
        /// answering agent and a missed call for all agents.
        /// </summary>
        [EnumMember]
        AnsweredCallForAnsweringAgent = 0x01,
        
        [EnumMember]
        AnsweredCallForAllAgents = 0x02,
        
        [EnumMember]
        MissedCallForAllAgents = 0x04
    }
    #endregion ATCallCenterJournalInfoControl
}
