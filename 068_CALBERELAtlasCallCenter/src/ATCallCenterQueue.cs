/*
 * Defines the queue data contract and the queue change events. The queue DTO extends the base user
 * DTO, so a queue has an XMPP identity as well as an ID, agents, callers, state, strategy, KPI
 * thresholds and a weekly schedule. Every queue event carries the queue ID, the container ID and a
 * type fixed by its subclass. Most subclasses carry one changed value matching a DTO property. A
 * few constructors also normalise their input: calling data is never null, and the agent order is
 * emptied when the strategy does not use one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.ScheduleCollection.Public.DTOs;
using CALBEREL.Atlas.TeamDesk;

namespace CALBEREL.Atlas.CallCenter
{
    /// <summary>
    /// A queue is also a user, so it inherits XmppAddress, UserGuid and DisplayName. ID is a
    /// separate GUID field.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueDTO : ATCallCenterBaseUserDTO
    {
        [DataMember]
        public Guid ID { get; set; }

        /// <summary>
        /// Calling-number data as pairs of strings. The queue calling-data event sends the same
        /// shape.
        /// </summary>
        [DataMember]
        public List<Tuple<String, String>> CallingNumberData { get; set; }

        /// <summary>
        /// Agents assigned to the queue. Caller lists the calls currently in it.
        /// </summary>
        [DataMember]
        public List<ATCallCenterAgentDTO> Agents { get; set; }

        [DataMember]
        public Boolean AddAgentsAutomatically { get; set; }

        [DataMember]
        public List<ATCallCenterCallDTO> Caller  { get; set; }

        [DataMember]
        public ATCallCenterQueueState State { get; set; }

        [DataMember]
        public ATCallCenterQueueStrategy Strategy { get; set; }

        [DataMember]
        public ATCallCenterQueueCaps MaxCapabilities { get; set; }

        /// <summary>
        /// The three Critical thresholds match the values sent in the KPI threshold event. The two
        /// counts are unsigned, so they cannot be negative.
        /// </summary>
        [DataMember]
        public UInt32 CriticalAvailableAgentThreshold { get; set; }

        [DataMember]
        public UInt32 CriticalCallerCountThreshold { get; set; }

        [DataMember]
        public TimeSpan CriticalCallerWaitingTimeThreshold { get; set; }

        /// <summary>
        /// Read-only weekly schedule; updates arrive through the scheduled-week event.
        /// </summary>
        [DataMember]
        public ATScheduledWeekReadonlyDto ScheduledWeekReadonly { get; set; }

        [DataMember]
        // Diese Eigenschaft wird nur bei Telephone-Queues benutzt.
        public ATCallCenterAgentDTO Agent { get; set; }
    }

    /// <summary>
    /// Base of all queue events. ID is the queue's GUID, ContainerID its container, and Type is set
    /// only by subclasses.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueChangedEventArgs : EventArgs, IExtensibleDataObject
    {
        [DataMember]
        public Guid ID { get; private set; }
        [DataMember]
        public ATCallCenterQueueEventType Type { get; private set; }
        [DataMember]
        public Guid ContainerID { get; private set; }

        protected ATCallCenterQueueChangedEventArgs()
            : base()
        { }
        /// <summary>
        /// Protected, so only concrete queue events are created, each passing its own type.
        /// </summary>
        protected ATCallCenterQueueChangedEventArgs(Guid a_ID, Guid a_containerID, ATCallCenterQueueEventType a_type)
            : base()
        {
            this.ID = a_ID;
            this.ContainerID = a_containerID;
            this.Type = a_type;
        }

        /// <summary>
        /// Produces, for example, "ATCallCenterQueueStateChangedEventArgs Queue:&lt;guid&gt;
        /// Container:&lt;guid&gt; Type:StateChange".
        /// </summary>
        public override String ToString()
        {
            return $"{GetType().Name} Queue:{ID} Container:{ContainerID} Type:{Type}";
        }

        #region IExtensibleDataObject implementation
        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }
        #endregion
    }

    /// <summary>
    /// Reports the current waiting time, whether it counts as critical, and the ID of the
    /// longest-waiting call. All three are passed in by the sender and not computed here.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueWaitingTimeDataChangedEventArgs : ATCallCenterQueueChangedEventArgs
    {
        [DataMember]
        public TimeSpan WaitingTime { get; private set; }
        [DataMember]
        public Boolean IsCriticalWaitingTime { get; private set; }
        [DataMember]
        public String LongestWaitingCallId { get; private set; }

        public ATCallCenterQueueWaitingTimeDataChangedEventArgs(Guid a_ID, Guid a_containerID, TimeSpan a_waitingTime,
            Boolean a_isCriticalWaitingTime, String a_longestWaitingCallId)
            : base(a_ID, a_containerID, ATCallCenterQueueEventType.WaitingTimeDataChanged)
        {
            this.WaitingTime = a_waitingTime;
            this.IsCriticalWaitingTime = a_isCriticalWaitingTime;
            this.LongestWaitingCallId = a_longestWaitingCallId;
        }
    }

    /// <summary>
    /// Carries the queue's new name, with type NameChanged.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueNameChangedEventArgs : ATCallCenterQueueChangedEventArgs
    {
        [DataMember]
        public String Name { get; private set; }

        public ATCallCenterQueueNameChangedEventArgs(Guid a_ID, Guid a_containerID, String a_name)
            : base(a_ID, a_containerID, ATCallCenterQueueEventType.NameChanged)
        {
            this.Name = a_name;
        }
    }

    /// <summary>
    /// Reports new calling-number pairs, with type CallingNumberUpdate.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueCallingDataUpdateEventArgs : ATCallCenterQueueChangedEventArgs
    {
        [DataMember]
        public List<Tuple<String, String>> CallingData { get; private set; }

        public ATCallCenterQueueCallingDataUpdateEventArgs(Guid a_ID, Guid a_containerID, List<Tuple<String, String>> a_callingData)
            : base(a_ID, a_containerID, ATCallCenterQueueEventType.CallingNumberUpdate)
        {
            // A null argument becomes an empty list, so CallingData is never null after
            // construction, though it may be empty.
            this.CallingData = a_callingData ?? new List<Tuple<String, String>>();
        }
    }

    /// <summary>
    /// Reports a strategy change, optionally with the agent order that strategy uses.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueStrategyChangedEventArgs : ATCallCenterQueueChangedEventArgs
    {
        [DataMember]
        public ATCallCenterQueueStrategy Strategy { get; private set; }

        [DataMember]
        public ATUri[] AgentsOrder { get; private set; }

        private ATCallCenterQueueStrategyChangedEventArgs()
            : base()
        { }
        /// <summary>
        /// The agent order defaults to null when omitted.
        /// </summary>
        public ATCallCenterQueueStrategyChangedEventArgs(Guid a_ID, Guid a_containerID, ATCallCenterQueueStrategy a_strategy, ATUri[] a_agentsOrder = null)
            : base(a_ID, a_containerID, ATCallCenterQueueEventType.StrategyChange)
        {
            this.Strategy = a_strategy;
            // If Strategy.IsAgentOrderUsed() is false, AgentsOrder is an empty array and any
            // passed array is ignored. If it is true, the passed array is kept as is, which can be
            // null when the caller omitted it.
            if (!this.Strategy.IsAgentOrderUsed())
            {
                AgentsOrder = new ATUri[0];
            }
            else
            {
                AgentsOrder = a_agentsOrder;
            }
        }
    }

    /// <summary>
    /// Carries the queue's new state, with type StateChange.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueStateChangedEventArgs : ATCallCenterQueueChangedEventArgs
    {
        [DataMember]
        public ATCallCenterQueueState State { get; private set; }

        private ATCallCenterQueueStateChangedEventArgs()
            : base()
        { }
        public ATCallCenterQueueStateChangedEventArgs(Guid a_ID, Guid a_containerID, ATCallCenterQueueState a_state)
            : base(a_ID, a_containerID, ATCallCenterQueueEventType.StateChange)
        {
            this.State = a_state;
        }
    }

    /// <summary>
    /// Reports the three KPI thresholds at once: available agents, callers, and waiting time. All
    /// three are sent even if only one changed.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueKpiThresholdChangedEventArgs : ATCallCenterQueueChangedEventArgs
    {
        [DataMember]
        public UInt32 KPICriticalAvailableAgentCount { get; private set; }
        [DataMember]
        public UInt32 KPICriticalCallerCount { get; private set; }
        [DataMember]
        public TimeSpan KPICriticalWaitingTime { get; private set; }

        private ATCallCenterQueueKpiThresholdChangedEventArgs()
            : base()
        { }
        public ATCallCenterQueueKpiThresholdChangedEventArgs(Guid a_ID, Guid a_containerID,
                    UInt32 a_criticalAvailableAgentCount, UInt32 a_criticalCallerCount, TimeSpan a_criticalWaitingTime)
      : base(a_ID, a_containerID, ATCallCenterQueueEventType.KpiThresholdChanged)
        {
            this.KPICriticalAvailableAgentCount = a_criticalAvailableAgentCount;
            this.KPICriticalCallerCount = a_criticalCallerCount;
            this.KPICriticalWaitingTime = a_criticalWaitingTime;
        }
    }

    [DataContract]
    public class ATCallCenterQueueScheduledWeekChangedEventArgs : ATCallCenterQueueChangedEventArgs
    {
        /// <summary>
        /// The name indicates the schedule is in UTC. The constructor stores the passed week
        /// without converting it.
        /// </summary>
        [DataMember]
        public ATScheduledWeekReadonlyDto UtcReadonlyWeek { get; private set; }

        private ATCallCenterQueueScheduledWeekChangedEventArgs()
            : base()
        { }
        public ATCallCenterQueueScheduledWeekChangedEventArgs(Guid a_ID, Guid a_containerID, ATScheduledWeekReadonlyDto a_week)
            : base(a_ID, a_containerID, ATCallCenterQueueEventType.ScheduledWeekChange)
        {
        this.UtcReadonlyWeek = a_week;
        }
    }

    /// <summary>
    /// Reports whether agents are now added to the queue automatically, matching
    /// AddAgentsAutomatically on the queue DTO.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueAddAgentsBehaviourChangedEventArgs : ATCallCenterQueueChangedEventArgs
    {
        [DataMember]
        public Boolean AddAgentsAutomatically { get; private set; }

        private ATCallCenterQueueAddAgentsBehaviourChangedEventArgs()
            : base()
        { }
        public ATCallCenterQueueAddAgentsBehaviourChangedEventArgs(Guid a_ID, Guid a_containerID, Boolean a_addAgentsAutomatically)
            : base(a_ID, a_containerID, ATCallCenterQueueEventType.AddAgentsBehaviourChange)
        {
            this.AddAgentsAutomatically = a_addAgentsAutomatically;
        }
    }
    /// <summary>
    /// Carries the queue's member count as a signed integer, with type MemberCount. The value is
    /// not checked for range.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueMemberCountChangedEventArgs : ATCallCenterQueueChangedEventArgs
    {
        [DataMember]
        public Int32 MemberCount { get; private set; }

        private ATCallCenterQueueMemberCountChangedEventArgs()
            : base()
        { }
        public ATCallCenterQueueMemberCountChangedEventArgs(Guid a_ID, Guid a_containerID, Int32 a_memberCount)
            : base(a_ID, a_containerID, ATCallCenterQueueEventType.MemberCount)
        {
            this.MemberCount = a_memberCount;
        }
    }

    /// <summary>
    /// Reports an agent joining the queue with the full agent snapshot. The public constructor sets
    /// type AgentAdded.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueAgentAddedEventArgs : ATCallCenterQueueChangedEventArgs
    {
        [DataMember]
        public ATCallCenterAgentDTO Agent { get; private set; }


        public ATCallCenterQueueAgentAddedEventArgs(Guid a_ID, Guid a_containerID, ATCallCenterAgentDTO a_agent)
            : this(a_ID, a_containerID, a_agent, ATCallCenterQueueEventType.AgentAdded)
        {
        }

        /// <summary>
        /// Lets a subclass reuse the Agent payload while reporting a different queue event type.
        /// </summary>
        protected ATCallCenterQueueAgentAddedEventArgs(Guid a_ID, Guid a_containerID, ATCallCenterAgentDTO a_agent, ATCallCenterQueueEventType a_type)
            : base(a_ID, a_containerID, a_type)
        {
            this.Agent = a_agent;
        }
    }

    
}
