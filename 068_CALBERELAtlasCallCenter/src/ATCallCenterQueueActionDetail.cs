using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.CallCenter
{

    /// <summary>
    /// This class is used to transfer the queue change behaviour.
    /// For actions like "deleting a queue" and "locking a queue",
    /// you don't need any additional informations.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueActionDetail : IExtensibleDataObject
    {
        /// <summary>
        /// Key of the job
        /// </summary>
        [DataMember]
        public Guid JobId { get; private set; }

        /// <summary>
        /// Type of suggested queue change action
        /// </summary>
        [DataMember]
        public ATCallCenterQueueChangeAction ActionType;

        /// <summary>
        /// Key for call center queue 
        /// </summary>
        [DataMember]
        public Guid QueueID { get; private set; }

        /// <summary>
        /// Key for call center container
        /// </summary>
        [DataMember]
        public Guid ContainerID { get; private set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="a_actionType">Type of suggested queue change action</param>
        /// <param name="a_containerID">Key of container</param>
        /// <param name="a_queueID">Key of queue</param>
        protected ATCallCenterQueueActionDetail(Guid a_jobId, ATCallCenterQueueChangeAction a_actionType, Guid a_containerID, Guid a_queueID)
        {
            // The job key lets the sender match the later result event to this request.
            JobId = a_jobId;
            ActionType = a_actionType;
            QueueID = a_queueID;
            ContainerID = a_containerID;
        }

        /// <summary>
        /// Empty constructor for serialization
        /// </summary>
        protected ATCallCenterQueueActionDetail()
        {

        }

        /// <summary>
        /// Can be used to put extra info to the object.
        /// Currently not used
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }
    }

    /// <summary>
    /// This class is used to transfer the queue change behaviour concerning the AddAgentsAutomatically property.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueActionAddAgentsBehaviour : ATCallCenterQueueActionDetail
    {
        /// <summary>
        /// Whether the queue should take in agents on its own, sent with the AddAgentsBehaviour
        /// action.
        /// </summary>
        [DataMember]
        public bool AddAgentsAutomatically { get; private set; }

        /// <summary>
        /// The action type is fixed by the constructor, so each subclass can only carry its own
        /// action.
        /// </summary>
        public ATCallCenterQueueActionAddAgentsBehaviour(Guid a_jobId, Guid a_containerID, Guid a_queueID, bool a_addAgentsAutomatically)
            : base(a_jobId, ATCallCenterQueueChangeAction.AddAgentsBehaviour, a_containerID, a_queueID)
        {
            AddAgentsAutomatically = a_addAgentsAutomatically;
        }

        /// <summary>
        /// Parameterless constructor kept for serialization.
        /// </summary>
        private ATCallCenterQueueActionAddAgentsBehaviour()
        {
        }
    }

    /// <summary>
    /// This class is used to transfer the queue change behaviour concerning the AddAgent action.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueActionAddAgent : ATCallCenterQueueActionDetail
    {
        /// <summary>
        /// Priority in Queue ("Level") assigned to the Agent that should get added.
        /// Stickiness will force an Agent with lower "Level" to be prefered
        /// over available Agents are a higher Level in the assignment process.
        /// </summary>
        [DataMember]
        public int QueueAgentLevel { get; private set; }

        /// <summary>
        /// Priority in Queue ("Position") assigned to the Agent that should get added.
        /// Ranking algorithm will prefer agents at lower "Position".
        /// </summary>
        [DataMember]
        public int QueueAgentPosition { get; private set; }

        /// <summary>
        /// Name of the Agent that should get added.
        /// </summary>
        [DataMember]
        public ATUri AgentName { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="a_containerID"></param>
        /// <param name="a_queueID"></param>
        /// <param name="a_agentName"></param>
        public ATCallCenterQueueActionAddAgent(Guid a_jobId, Guid a_containerID, Guid a_queueID, ATUri a_agentName, int a_queueAgentLevel = 1, int a_queueAgentPosition = 1)
            : base(a_jobId, ATCallCenterQueueChangeAction.AddAgent, a_containerID, a_queueID)
        {
            // Level and position both default to 1 when the caller gives none.
            QueueAgentLevel = a_queueAgentLevel;
            QueueAgentPosition = a_queueAgentPosition;
            AgentName = a_agentName;
        }
        /// <summary>
        /// Parameterless constructor kept for serialization.
        /// </summary>
        private ATCallCenterQueueActionAddAgent()
        {
        }
    }

    /// <summary>
    /// This class is used to transfer the queue change behaviour concerning the DeleteAgents action.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueActionRemoveAgents : ATCallCenterQueueActionDetail
    {
        /// <summary>
        /// Sequence of agent addresses stored as given; it is not copied, so a lazy sequence is
        /// enumerated only when serialized.
        /// </summary>
        [DataMember]
        public IEnumerable<ATUri> AgentNames { get; private set; }

        /// <summary>
        /// Public form always sends DeleteAgents; the protected overload lets subclasses choose the
        /// action.
        /// </summary>
        public ATCallCenterQueueActionRemoveAgents(Guid a_jobId, Guid a_containerID, Guid a_queueID, IEnumerable<ATUri> a_agentNames)
            : this(a_jobId, ATCallCenterQueueChangeAction.DeleteAgents, a_containerID, a_queueID, a_agentNames)
        {
        }

        protected ATCallCenterQueueActionRemoveAgents(Guid a_jobId, ATCallCenterQueueChangeAction a_actionType, Guid a_containerID, Guid a_queueID, IEnumerable<ATUri> a_agentNames)
            : base(a_jobId, a_actionType, a_containerID, a_queueID)
        {
            AgentNames = a_agentNames;
        }

        protected ATCallCenterQueueActionRemoveAgents()
        {
        }
    }

    /// <summary>
    /// This class is used to transfer the queue change behaviour concerning the AddAgents action.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueActionAddAgents : ATCallCenterQueueActionDetail
    {
        /// <summary>
        /// Each item is a full add request with its own job key, level and position, sent under
        /// this one batch action.
        /// </summary>
        [DataMember]
        public IEnumerable<ATCallCenterQueueActionAddAgent> Agents { get; private set; }

        public ATCallCenterQueueActionAddAgents(Guid a_jobId, Guid a_containerID, Guid a_queueID, IEnumerable<ATCallCenterQueueActionAddAgent> a_agents)
            : base(a_jobId, ATCallCenterQueueChangeAction.AddAgents, a_containerID, a_queueID)
        {
            Agents = a_agents;
        }

        private ATCallCenterQueueActionAddAgents()
        {
        }
    }

    /// <summary>
    /// This class is used to transfer the queue change behaviour concerning the UpdateAgent action.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueActionUpdateAgent : ATCallCenterQueueActionDetail
    {
        /// <summary>
        /// Priority in Queue ("Level") assigned to the Agent that should get updated.
        /// Stickiness will force an Agent with lower "Level" to be prefered
        /// over available Agents are a higher Level in the assignment process.
        /// </summary>
        [DataMember]
        public int QueueAgentLevel { get; private set; }

        /// <summary>
        /// Name of the Agent that should get updated.
        /// </summary>
        [DataMember]
        public ATUri AgentName { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ATCallCenterQueueActionUpdateAgent(Guid a_jobId, Guid a_containerID, Guid a_queueID, ATUri a_agentName, int a_queueAgentLevel = 1)
            : base(a_jobId, ATCallCenterQueueChangeAction.UpdateAgent, a_containerID, a_queueID)
        {
            // Only the level can be changed; the position set when the agent was added is not part
            // of this update.
            QueueAgentLevel = a_queueAgentLevel;
            AgentName = a_agentName;
        }

        /// <summary>
        /// Parameterless constructor kept for serialization.
        /// </summary>
        private ATCallCenterQueueActionUpdateAgent()
        {
        }
    }
}
