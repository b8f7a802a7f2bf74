using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.CallCenter.API;
namespace CALBEREL.Atlas.CallCenter.Info
{
    /// <summary>
    /// <see cref="DataContractAttribute"/> class provides base class for agent events.
    /// </summary>
	[DataContract]
    public class ATCallCenterAgentInfoEventArgs : EventArgs, IExtensibleDataObject
    {
        /// <summary>
        /// Global identifier of the agent.
        /// </summary>
        [DataMember]
        public ATGuid ID { get; private set; }

        /// <summary>
        /// UTC Time of the event occurence.
        /// </summary>
        [DataMember]
        public DateTime Time { get; private set; }

        /// <summary>
        /// Agent info event type.
        /// </summary>
        [DataMember]
        public ATCallCenterAgentInfoType EventType { get; private set; }

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="a_id">Global identifier of the agent.</param>
        /// <param name="a_time">UTC Time of the event occurence.</param>
        /// <param name="a_eventType">Agent info event type.</param>
        protected ATCallCenterAgentInfoEventArgs(ATGuid a_id, DateTime a_time, ATCallCenterAgentInfoType a_eventType)
        { 
            // Time is stored as given. By the documented contract it is UTC, and it is not
            // converted here.
            this.ID = a_id;
            this.Time = a_time;
            this.EventType = a_eventType;
        }

        /// <summary>
        /// The parameter-less constructor for serialization. Do not use it.
        /// </summary>
        protected ATCallCenterAgentInfoEventArgs()
        { }

        /// <summary>
        /// Gets the string representation of the object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            try
            {
                // The time is formatted with a fixed day-first pattern and no time zone marker, so
                // readers must assume UTC. Subclasses build on this text by adding tab-indented
                // lines.
                return string.Format("{0}\n\tUserGuid:{1}\n\tTime(UTC):{2}",
                                     this.GetType().Name,
                                     this.ID,
                                     this.Time.ToString("dd.MM.yyyy HH:mm:ss")
                                     );
            }
            catch (Exception ex)
            {
                // ToString returns the exception message instead of throwing, so logging can never
                // fail. A caught error replaces the whole text.
                return ex.Message;
            }
        }
        #region IExtensibleDataObject Members

        /// <summary>
        /// Container for extra(custom) members of the object contract
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        #endregion
    }

    /// <summary>
    /// <see cref="DataContractAttribute"/> class that provides base class for agent statistics change events.
    /// </summary>
	[DataContract]
    public class ATCallCenterAgentChangedBaseEventArgs : ATCallCenterAgentInfoEventArgs
    {
        /// <summary>
        /// Agent simple state after the event occured.
        /// </summary>
        [DataMember]
        public ATCallCenterAgentSimpleState State { get; private set; }

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="a_id">Global identifier of the agent.</param>
        /// <param name="a_time">UTC Time of the event occurence.</param>
        /// <param name="a_state">Agent simple state after the event occured.</param>
        /// <param name="a_eventType">Agent info event type.</param>
        protected ATCallCenterAgentChangedBaseEventArgs(ATGuid a_id, DateTime a_time, ATCallCenterAgentSimpleState a_state, ATCallCenterAgentInfoType a_eventType)
            : base(a_id, a_time, a_eventType)
        {
            // State is the state after the event, not before it.
            this.State = a_state;
        }

        /// <summary>
        /// The parameter-less constructor for serialization. Do not use it.
        /// </summary>
        protected ATCallCenterAgentChangedBaseEventArgs() : base()
        { }

        /// <summary>
        /// Gets the string representation of the object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            try
            {
                // Chains onto the base text, so the output lists base fields first and then State.
                return string.Format("{0}\n\tState:{1}",
                                     base.ToString(),
                                     this.State);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }

    /// <summary>
    /// <see cref="DataContractAttribute"/> provides contract for agent added event.
    /// </summary>
	[DataContract]
    public class ATCallCenterAgentInfoAddedEventArgs : ATCallCenterAgentChangedBaseEventArgs
    {
        /// <summary>
        /// Global identifier of the queue to add the agent to.
        /// </summary>
        [DataMember]
        public Guid QueueID { get; private set; }

        /// <summary>
        /// Global identifier of the Call Center to add the queue to.
        /// </summary>
        [DataMember]
        public Guid ContainerID { get; private set; }

        /// <summary>
        /// Flag that indicated whether agent will be added to queue with this event occured.
        /// </summary>
        [DataMember]
        public Nullable<bool> FirstAgentQueue { get; private set; }

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="a_id">Global identifier of the agent.</param>
        /// <param name="a_time">UTC Time of the event occurence.</param>
        /// <param name="a_state">Agent simple state after the event occured.</param>
        /// <param name="a_queueID">Global identifier of the queue to add the agent to.</param>
        /// <param name="a_containerID">Global identifier of the Call Center to add the queue to.</param>
        /// <param name="a_firstAgentQueue"> Flag that indicated whether agent will be added to queue with this event occured. </param>
        public ATCallCenterAgentInfoAddedEventArgs(ATGuid a_id, DateTime a_time, ATCallCenterAgentSimpleState a_state, Guid a_queueID, Guid a_containerID,
                                                    Nullable<bool> a_firstAgentQueue = null)
            : this(a_id, a_time, a_state, a_queueID, a_containerID, ATCallCenterAgentInfoType.Added)
        {
            // Null means the flag was not supplied, which is distinct from false. The Removed
            // subclass never sets it, so it stays null there.
            this.FirstAgentQueue = a_firstAgentQueue;
        }
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="a_id">Global identifier of the agent.</param>
        /// <param name="a_time">UTC Time of the event occurence.</param>
        /// <param name="a_state">Agent simple state after the event occured.</param>
        /// <param name="a_queueID">Global identifier of the queue to add the agent to.</param>
        /// <param name="a_containerID">Global identifier of the Call Center to add the queue to.</param>
        /// <param name="a_eventType">Agent info event type.</param>
        protected ATCallCenterAgentInfoAddedEventArgs(ATGuid a_id, DateTime a_time, ATCallCenterAgentSimpleState a_state, Guid a_queueID, Guid a_containerID,
                                                    ATCallCenterAgentInfoType a_eventType)
            : base(a_id, a_time, a_state, a_eventType)
        {
            // This chained constructor lets subclasses reuse the queue and container fields with a
            // different event type, as the Removed event does.
            this.QueueID = a_queueID;

            this.ContainerID = a_containerID;
        }

        /// <summary>
        /// The parameter-less constructor for serialization. Do not use it.
        /// </summary>
        protected ATCallCenterAgentInfoAddedEventArgs() : base()
        { }

        /// <summary>
        /// Gets the string representation of the object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            try
            {
                // FirstAgentQueue prints as an empty value when it is null.
                return string.Format("{0}\n\tQueueID:{1}\n\tContainerID:{2}\n\tFirstAgentQueue:{3}",
                                     base.ToString(),
                                     this.QueueID,
                                     this.ContainerID,
                                     this.FirstAgentQueue);
            }
            catch (Exception ex)
            {
                // Same fallback as the base class: the exception message replaces the whole
                // description.
                return ex.Message;
            }
        }
    }

    /// <summary>
    /// <see cref="DataContractAttribute"/> provides contract for agent removal event.
    /// </summary>
	[DataContract]
    public class ATCallCenterAgentInfoRemovedEventArgs : ATCallCenterAgentInfoAddedEventArgs
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="a_id">Global identifier of the agent.</param>
        /// <param name="a_time">UTC Time of the event occurence.</param>
        /// <param name="a_state">Agent simple state after the event occured.</param>
        /// <param name="a_queueID">Global identifier of the queue to remove the agent from.</param>
        /// <param name="a_containerID">Global identifier of the Call Center to remove the agent from.</param>
        public ATCallCenterAgentInfoRemovedEventArgs(ATGuid a_id, DateTime a_time, ATCallCenterAgentSimpleState a_state, Guid a_queueID, Guid a_containerID)
            : base(a_id, a_time, a_state, a_queueID, a_containerID, ATCallCenterAgentInfoType.Removed)
        { }

        /// <summary>
        /// The parameter-less constructor for serialization. Do not use it.
        /// </summary>
        private ATCallCenterAgentInfoRemovedEventArgs() : base()
        { }

    }

    /// <summary>
    /// <see cref="DataContractAttribute"/> provides contract for agent state changed event.
    /// </summary>
	[DataContract]
    public class ATCallCenterAgentInfoStateChangedEventArgs : ATCallCenterAgentChangedBaseEventArgs
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="a_id">Global identifier of the agent.</param>
        /// <param name="a_time">UTC Time of the event occurence.</param>
        /// <param name="a_state">Agent simple state after the event occured.</param>
        public ATCallCenterAgentInfoStateChangedEventArgs(ATGuid a_id, DateTime a_time, ATCallCenterAgentSimpleState a_state)
            : base(a_id, a_time, a_state, ATCallCenterAgentInfoType.StateChanged)
        { }
        /// <summary>
        /// The parameter-less constructor for serialization. Do not use it.
        /// </summary>
        private ATCallCenterAgentInfoStateChangedEventArgs() : base()
        { }
    }
    /// <summary>
    /// <see cref="DataContractAttribute"/> provides base class for call state change events.
    /// </summary>
	[DataContract]
    public class ATCallCenterAgentInfoCallStateEventArgs : ATCallCenterAgentInfoEventArgs
    {
        /// <summary>
        /// Identifier of the call.
        /// </summary>
        [DataMember]
        public string CallID { get; private set; }

        /// <summary>
        /// Global identifier of the Call Center the call associated with.
        /// </summary>
        [DataMember]
        public Guid ContainerID { get; private set; }

        /// <summary>
        /// Name of the Call Center the call associated with.
        /// </summary>
        [DataMember]
        public string ContainerName { get; private set; }

        /// <summary>
        /// Global identifier of the queue the call associated with.
        /// </summary>
        [DataMember]
        public Guid QueueID { get; private set; }

        /// <summary>
        /// Name of the queue the call associated with.
        /// </summary>
        [DataMember]
        public string QueueName { get; private set; }

        /// <summary>
        /// Caller number
        /// </summary>
        [DataMember]
        public string CallerNumber { get; private set; }

        /// <summary>
        /// Called Queue number
        /// </summary>
        [DataMember]
        public string CalledQueueNumber { get; private set; }

        /// <summary>
        /// Global Cno (call center) service identifier
        /// </summary>
        [DataMember]
        public ATGuid CnoServiceGuid { get; private set; }

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="a_id">Global identifier of the agent.</param>
        /// <param name="a_time">UTC Time of the event occurence.</param>
        /// <param name="a_callID">Identifier of the call.</param>
        /// <param name="a_containerID">Global identifier of the Call Center the call associated with.</param>
        /// <param name="a_containerName">Name of the Call Center the call associated with.</param>
        /// <param name="a_queueID">Global identifier of the queue the call associated with.</param>
        /// <param name="a_queueName">Name of the queue the call associated with.</param>
        /// <param name="a_callerNumber">Caller number</param>
        /// <param name="a_calledQueueNumber">Called Queue number</param>
        /// <param name="a_cnoServiceGuid">Global Cno (call center) service identifier</param>
        /// <param name="a_eventType">Agent info event type.</param>
        protected ATCallCenterAgentInfoCallStateEventArgs(ATGuid a_id, DateTime a_time, string a_callID, Guid a_containerID, string a_containerName, Guid a_queueID, string a_queueName, string a_callerNumber, string a_calledQueueNumber, ATGuid a_cnoServiceGuid, ATCallCenterAgentInfoType a_eventType)
            : base(a_id, a_time, a_eventType)
        {
            // CallID is kept as a string, and this type does not validate it.
            this.CallID = a_callID;

            this.ContainerID = a_containerID;

            this.ContainerName = a_containerName;

            this.QueueID = a_queueID;

            this.QueueName = a_queueName;

            this.CallerNumber = a_callerNumber;

            this.CalledQueueNumber = a_calledQueueNumber;

            this.CnoServiceGuid = a_cnoServiceGuid;

        }

        /// <summary>
        /// The parameter-less constructor for serialization. Do not use it.
        /// </summary>
        protected ATCallCenterAgentInfoCallStateEventArgs() : base()
        { }

        /// <summary>
        /// Gets the string representation of the object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            try
            {
                // ContainerName, QueueName, CalledQueueNumber and CnoServiceGuid are left out of
                // this text on purpose, to keep log lines short. Add them here if they are needed
                // when diagnosing.
                return string.Format("{0}\n\tCallID:{1}\n\tQueueID:{2}\n\tContainerID:{3}\n\tCallerNumber:{4}",
                                     base.ToString(),
                                     this.CallID,
                                     this.QueueID,
                                     this.ContainerID,
                                     this.CallerNumber);
            }
            catch (Exception ex)
            {
                // Falls back to the exception message so a faulty member cannot break logging.
                return ex.Message;
            }
        }
    }

    /// <summary>
    /// <see cref="DataContractAttribute"/> provides contract for call originated event.
    /// </summary>
	[DataContract]
    public class ATCallCenterAgentOriginateInfoEventArgs : ATCallCenterAgentInfoCallStateEventArgs
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="a_id">Global identifier of the agent.</param>
        /// <param name="a_time">UTC Time of the event occurence.</param>
        /// <param name="a_callID">Identifier of the call.</param>
        /// <param name="a_containerID">Global identifier of the Call Center the call associated with.</param>
        /// <param name="a_containerName">Name of the Call Center the call associated with.</param>
        /// <param name="a_queueID">Global identifier of the queue the call associated with.</param>
        /// <param name="a_queueName">Name of the queue the call associated with.</param>
        /// <param name="a_callerNumber">Caller number</param>
        /// <param name="a_calledQueueNumber">Called Queue number</param>
        /// <param name="a_cnoServiceGuid">Global Cno (call center) service identifier</param>
        public ATCallCenterAgentOriginateInfoEventArgs(ATGuid a_id, DateTime a_time, string a_callID, Guid a_containerID, string a_containerName, Guid a_queueID, string a_queueName, string a_callerNumber, string a_calledQueueNumber, ATGuid a_cnoServiceGuid)
            : base(a_id, a_time, a_callID, a_containerID, a_containerName, a_queueID, a_queueName,
                   a_callerNumber, a_calledQueueNumber, a_cnoServiceGuid, ATCallCenterAgentInfoType.Originate)
        { }
        /// <summary>
        /// The parameter-less constructor for serialization. Do not use it.
        /// </summary>
        private ATCallCenterAgentOriginateInfoEventArgs() : base()
        { }
    }

}
