/*
 * Describes requested changes to an agent, each tagged with a job ID and a container ID. The base
 * class holds these fields and the action type. Its constructors are protected, so only the three
 * subclasses create instances. Each subclass fixes ActionType in its public constructor: SetState,
 * SetContact or SetParams. Each also adds the values that action needs.
 */
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.CallCenter.API;

namespace CALBEREL.Atlas.CallCenter
{
    /// <summary>
    /// Base for every agent change request. JobId identifies the request, ContainerID the container
    /// it applies to, and ActionType is set only by the subclass that is constructed.
    /// </summary>
    [DataContract]
    public class ATCallCenterAgentActionDetail : IExtensibleDataObject
    {
        [DataMember]
        public Guid JobId { get; private set; }

        [DataMember]
        public ATCallCenterAgentChangeAction ActionType { get; private set; }

        [DataMember]
        public Guid ContainerID { get; private set; }

        /// <summary>
        /// Lets the private parameterless constructors of the subclasses chain to the base.
        /// </summary>
        protected ATCallCenterAgentActionDetail()
        { }
        /// <summary>
        /// Only subclasses call this, each passing its own fixed action.
        /// </summary>
        protected ATCallCenterAgentActionDetail(Guid a_jobId, ATCallCenterAgentChangeAction a_actionType, Guid a_containerID)
        {
            this.JobId = a_jobId;
            this.ActionType = a_actionType;
            this.ContainerID = a_containerID;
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
    /// Request to move an agent into a simple state, with an optional cause.
    /// </summary>
    [DataContract]
    public class ATCallCenterAgentActionChangeState : ATCallCenterAgentActionDetail
    {
        [DataMember]
        public ATCallCenterAgentSimpleState State { get; private set; }

        [DataMember]
        public ATCallCenterAgentChangeStateCause ChangeCause { get; private set; }

        private ATCallCenterAgentActionChangeState()
            : base()
        { }

        /// <summary>
        /// If no cause is given, ChangeCause is Unknown.
        /// </summary>
        public ATCallCenterAgentActionChangeState(Guid a_jobId, Guid a_containerID
            , ATCallCenterAgentSimpleState a_state
            , ATCallCenterAgentChangeStateCause a_cause = ATCallCenterAgentChangeStateCause.Unknown)
            : base(a_jobId, ATCallCenterAgentChangeAction.SetState, a_containerID)
        {
            this.State = a_state;
            this.ChangeCause = a_cause;
        }
    }


    /// <summary>
    /// Request to set the agent's contact. The string is stored as given, without checking or
    /// trimming.
    /// </summary>
    [DataContract]
    public class ATCallCenterAgentActionChangeContact : ATCallCenterAgentActionDetail
    {
        [DataMember]
        public String Contact { get; private set; }

        private ATCallCenterAgentActionChangeContact()
            : base()
        { }
        public ATCallCenterAgentActionChangeContact(Guid a_jobId, Guid a_containerID, String a_contact)
            : base(a_jobId, ATCallCenterAgentChangeAction.SetContact, a_containerID)
        {
            this.Contact = a_contact;
        }
    }


    /// <summary>
    /// Request to change four agent timing values, all held as strings. The constructor copies them
    /// unchanged, so a null argument leaves that property null.
    /// </summary>
    [DataContract]
    public class ATCallCenterAgentActionChangeParams : ATCallCenterAgentActionDetail
    {
        /// <summary>
        /// Unlike the other properties, these four have public setters, so they can be changed
        /// after construction.
        /// </summary>
        public String AgentCallTimeout { get; set; }

        public String AgentRejectDelayTime { get; set; }

        public String AgentBusyDelayTime { get; set; }

        public String AgentNoAnswerDelayTime { get; set; }

        private ATCallCenterAgentActionChangeParams()
            : base()
        { }
        public ATCallCenterAgentActionChangeParams(Guid a_jobId, Guid a_containerID,
            String a_callTimeout, String a_rejectDelayTime, String a_busyDelayTime, String a_noAnswerDelayTime)
            : base(a_jobId, ATCallCenterAgentChangeAction.SetParams, a_containerID)
        {
            this.AgentCallTimeout = a_callTimeout;
            this.AgentRejectDelayTime = a_rejectDelayTime;
            this.AgentBusyDelayTime = a_busyDelayTime;
            this.AgentNoAnswerDelayTime = a_noAnswerDelayTime;
        }
    }
}
