/*
 * Defines serializable event arguments for changes to a queue's agents: a batch change that
 * carries added, changed, removed and reordered agents, and the removal of a single agent. Each
 * passes its event type to the base so that the receiver can tell the events apart.
 */
using System;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.CallCenter
{
    [DataContract]
    public class ATCallCenterQueueAgentsChangedEventArgs : ATCallCenterQueueChangedEventArgs
    {
        [DataMember]
        public ATCallCenterAgentDTO[] AgentsAdded { get; private set; }
        [DataMember]
        public ATCallCenterQueueAgentChangedDTO[] AgentsChanged { get; private set; }
        [DataMember]
        public ATUri[] AgentsRemoved { get; private set; }
        [DataMember]
        public ATUri[] AgentsOrder { get; private set; }

        /// <summary>
        /// The public constructor fixes the type to AgentsChanged; the protected overload lets a
        /// subclass reuse the four arrays under another type. Arrays are stored as given, including
        /// null.
        /// </summary>
        public ATCallCenterQueueAgentsChangedEventArgs(Guid a_ID, Guid a_containerID, ATCallCenterAgentDTO[] a_agentsAdded, ATCallCenterQueueAgentChangedDTO[] a_agentsChanged, ATUri[] a_agentsRemoved, ATUri[] a_agentsOrder)
            :
            this(a_ID, a_containerID, a_agentsAdded, a_agentsChanged, a_agentsRemoved, a_agentsOrder, ATCallCenterQueueEventType.AgentsChanged)
        {
        }

        protected ATCallCenterQueueAgentsChangedEventArgs(Guid a_ID, Guid a_containerID, ATCallCenterAgentDTO[] a_agentsAdded, ATCallCenterQueueAgentChangedDTO[] a_agentsChanged, ATUri[] a_agentsRemoved, ATUri[] a_agentsOrder, ATCallCenterQueueEventType a_type)
            :
            base(a_ID, a_containerID, a_type)
        {
            AgentsAdded = a_agentsAdded;
            AgentsChanged = a_agentsChanged;
            AgentsRemoved = a_agentsRemoved;
            AgentsOrder = a_agentsOrder;
        }
    }

    /// <summary>
    /// Removal reuses the added-agent arguments under the AgentRemoved type; IsUserAgent starts
    /// false and, having a public setter, can be changed by the creator afterwards.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueAgentRemovedEventArgs : ATCallCenterQueueAgentAddedEventArgs
    {
        [DataMember]
        public bool IsUserAgent { get; set; }

        public ATCallCenterQueueAgentRemovedEventArgs(Guid a_ID, Guid a_containerID, ATCallCenterAgentDTO a_agent)
            : base(a_ID, a_containerID, a_agent, ATCallCenterQueueEventType.AgentRemoved)
        {
            IsUserAgent = false;
        }
    }
}
