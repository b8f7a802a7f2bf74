/*
 * Defines serializable event arguments that report an agent's part in a queue member's call: the
 * offer to the agent, the start of the bridge, its failure and its end. Each class adds the
 * agent's address or timing fields to the member data held by its base, and passes a fixed event
 * type down the constructor chain so that the base records which event it is. The bridge-end
 * arguments extend the bridge-start arguments, so they carry the called, answered and joined times
 * as well as their own end time and cause. Only the offering, bridge start, bridge fail and bridge
 * end classes have public constructors.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.CallCenter
{
    /// <summary>
    /// Shared base for agent-related member events; it has only protected constructors, so it is
    /// created through a subclass.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueAgentMemberEventArgs : ATCallCenterQueueMemberEventArgs
    {
        [DataMember]
        public ATUri AgentXmpp { get; private set; }

        /// <summary>
        /// This overload fixes the event type to AgentMember; subclasses use the next overload to
        /// supply their own type.
        /// </summary>
        protected ATCallCenterQueueAgentMemberEventArgs(Guid a_ID, Guid a_containerID, ATUri a_agentXmpp, string a_memberName, string a_memberNumber, string a_memberId)
            :
            this(a_ID, a_containerID, a_agentXmpp, a_memberName, a_memberNumber, a_memberId, ATCallCenterQueueEventType.AgentMember)
        {
        }
        protected ATCallCenterQueueAgentMemberEventArgs(Guid a_ID, Guid a_containerID, ATUri a_agentXmpp, string a_memberName, string a_memberNumber, string a_memberId, ATCallCenterQueueEventType a_type)
            :
            base(a_ID, a_containerID, a_memberName, a_memberNumber, a_memberId, a_type)
        {
            AgentXmpp = a_agentXmpp;
        }
    }

    [DataContract]
    public class ATCallCenterQueueAgentOfferingEventArgs : ATCallCenterQueueAgentMemberEventArgs
    {
        public ATCallCenterQueueAgentOfferingEventArgs(Guid a_ID, Guid a_containerID, ATUri a_agentXmpp, string a_memberName, string a_memberNumber, string a_memberId)
            :
            base(a_ID, a_containerID, a_agentXmpp, a_memberName, a_memberNumber, a_memberId, ATCallCenterQueueEventType.AgentOffering)
        {
        }
    }

    [DataContract]
    public class ATCallCenterQueueAgentBridgeStartEventArgs : ATCallCenterQueueAgentMemberEventArgs
    {
        /// <summary>
        /// The three times are stored as given, and no order between them is checked.
        /// </summary>
        [DataMember]
        public DateTime AgentCalledTime { get; private set; }
        [DataMember]
        public DateTime AgentAnsweredTime { get; private set; }
        [DataMember]
        public DateTime MemberJoinedTime { get; private set; }

        public ATCallCenterQueueAgentBridgeStartEventArgs(Guid a_ID, Guid a_containerID, ATUri a_agentXmpp, string a_memberName, string a_memberNumber, string a_memberId, DateTime a_agentCalledTime, DateTime a_agentAnsweredTime, DateTime a_memberJoinedTime)
            :
            this(a_ID, a_containerID, a_agentXmpp, a_memberName, a_memberNumber, a_memberId, a_agentCalledTime, a_agentAnsweredTime, a_memberJoinedTime, ATCallCenterQueueEventType.AgentBridgeStart)
        {
        }

        /// <summary>
        /// The type parameter lets the bridge-end arguments reuse these time fields while reporting
        /// AgentBridgeEnd instead of AgentBridgeStart.
        /// </summary>
        protected ATCallCenterQueueAgentBridgeStartEventArgs(Guid a_ID, Guid a_containerID, ATUri a_agentXmpp, string a_memberName, string a_memberNumber, string a_memberId, DateTime a_agentCalledTime, DateTime a_agentAnsweredTime, DateTime a_memberJoinedTime, ATCallCenterQueueEventType a_type)
            :
            base(a_ID, a_containerID, a_agentXmpp, a_memberName, a_memberNumber, a_memberId, a_type)
        {
            AgentCalledTime = a_agentCalledTime;
            AgentAnsweredTime = a_agentAnsweredTime;
            MemberJoinedTime = a_memberJoinedTime;
        }
    }

    /// <summary>
    /// Derives from the agent member base rather than from bridge start, so it declares its own
    /// called and joined times and has an abort time where bridge start has an answered time.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueAgentBridgeFailEventArgs : ATCallCenterQueueAgentMemberEventArgs
    {
        [DataMember]
        public DateTime AgentCalledTime { get; private set; }
        [DataMember]
        public DateTime AgentAbortTime { get; private set; }
        [DataMember]
        public DateTime MemberJoinedTime { get; private set; }

        [DataMember]
        public string FailCause { get; private set; }

        /// <summary>
        /// The cause comes before the times, and the times arrive as called, abort, joined, which
        /// differs from the order the fields are declared in.
        /// </summary>
        public ATCallCenterQueueAgentBridgeFailEventArgs(Guid a_ID, Guid a_containerID, ATUri a_agentXmpp, string a_memberName, string a_memberNumber, string a_memberId, string a_cause, DateTime a_agentCalledTime, DateTime a_agentAbortTime, DateTime a_memberJoinedTime)
            :
            base(a_ID, a_containerID, a_agentXmpp, a_memberName, a_memberNumber, a_memberId, ATCallCenterQueueEventType.AgentBridgeFail)
        {
            AgentCalledTime = a_agentCalledTime;
            AgentAbortTime = a_agentAbortTime;
            MemberJoinedTime = a_memberJoinedTime;
            FailCause = a_cause;
        }
    }

    [DataContract]
    public class ATCallCenterQueueAgentBridgeEndEventArgs : ATCallCenterQueueAgentBridgeStartEventArgs
    {
        [DataMember]
        public DateTime AgentEndCallTime { get; private set; }

        [DataMember]
        public string HangupCause { get; private set; }

        /// <summary>
        /// The parameters run cause, called, answered, end-call, joined, so the end-call time sits
        /// between the answered and joined times and is split off before the rest go to the base.
        /// </summary>
        public ATCallCenterQueueAgentBridgeEndEventArgs(Guid a_ID, Guid a_containerID, ATUri a_agentXmpp, string a_memberName, string a_memberNumber, string a_memberId, string a_cause, DateTime a_agentCalledTime, DateTime a_agentAnsweredTime, DateTime a_agentEndCallTime, DateTime a_memberJoinedTime)
            :
            base(a_ID, a_containerID, a_agentXmpp, a_memberName, a_memberNumber, a_memberId, a_agentCalledTime, a_agentAnsweredTime, a_memberJoinedTime, ATCallCenterQueueEventType.AgentBridgeEnd)
        {
            AgentEndCallTime = a_agentEndCallTime;
            HangupCause = a_cause;
        }
    }
}
