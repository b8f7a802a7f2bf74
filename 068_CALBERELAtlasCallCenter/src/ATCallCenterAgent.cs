/*
 * Defines the data-contract types exchanged about call-center agents: a base user record, an agent
 * snapshot that extends it, a queue-agent level record, and a family of agent event arguments.
 * Every event carries the agent's XMPP address, the container ID and an event type. Each concrete
 * subclass fixes that type through its constructor and adds its own payload, such as the full
 * agent, its capabilities, its state and cause, or its contact. Event properties have private
 * setters, so after construction only serialization or UpdateCause can change them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CALBEREL.Atlas.CallCenter.API;

namespace CALBEREL.Atlas.CallCenter
{
    /// <summary>
    /// Common identity of a call-center user: XMPP address, GUID and display name. The agent DTO
    /// and the queue DTO extend it, and a container lists prospective agents directly in this form.
    /// </summary>
    [DataContract]
    public class ATCallCenterBaseUserDTO : IExtensibleDataObject
    {
        [DataMember]
        public ATUri XmppAddress { get; set; }

        [DataMember]
        public ATGuid UserGuid { get; set; }

        [DataMember]
        public String DisplayName { get; set; }

        #region IExtensibleDataObject implementation
        /// <summary>
        /// Required by IExtensibleDataObject: the serializer stores members it does not recognise
        /// here, so they survive a read-modify-write round trip.
        /// </summary>
        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }
        #endregion
    }


    /// <summary>
    /// Root of the agent event hierarchy. Type is never chosen by the caller of a public
    /// constructor; each subclass passes its own value.
    /// </summary>
    [DataContract]
    public class ATCallCenterAgentChangedEventArgs : EventArgs, IExtensibleDataObject
    {
        [DataMember]
        public ATUri XmppAddress { get; private set; }

        [DataMember]
        public Guid ContainerID { get; private set; }

        [DataMember]
        public ATCallCenterAgentEventType Type { get; private set; }

        /// <summary>
        /// Because it is private, subclasses cannot chain to it and must go through the protected
        /// constructor, so every instance gets an address, container and type.
        /// </summary>
        private ATCallCenterAgentChangedEventArgs()
        { }
        /// <summary>
        /// Protected, so the base class is only created as one of its subclasses.
        /// </summary>
        protected ATCallCenterAgentChangedEventArgs(ATUri a_xmppAddress, Guid a_containerID, ATCallCenterAgentEventType a_type)
        {
            this.XmppAddress = a_xmppAddress;
            this.ContainerID = a_containerID;
            this.Type = a_type;
        }

        /// <summary>
        /// Produces, for example, "ATCallCenterAgentRemovedEventArgs Agent:&lt;address&gt;
        /// Type:Remove"; ContainerID is not part of the text.
        /// </summary>
        public override String ToString()
        {
            return $"{GetType().Name} Agent:{XmppAddress} Type:{Type}";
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
    /// Reports an agent added to a container, with type Add and the full agent snapshot.
    /// </summary>
    [DataContract]
    public class ATCallCenterAgentNewEventArgs : ATCallCenterAgentChangedEventArgs
    {
        [DataMember]
        public ATCallCenterAgentDTO Agent { get; private set; }

        public ATCallCenterAgentNewEventArgs(ATUri a_xmppAddress, Guid a_containerID, ATCallCenterAgentDTO a_agent)
            : base(a_xmppAddress, a_containerID, ATCallCenterAgentEventType.Add)
        {
            this.Agent = a_agent;
        }
    }

    /// <summary>
    /// Carries no data beyond the base fields; the type is Remove.
    /// </summary>
    [DataContract]
    public class ATCallCenterAgentRemovedEventArgs : ATCallCenterAgentChangedEventArgs
    {
        public ATCallCenterAgentRemovedEventArgs(ATUri a_xmppAddress, Guid a_containerID)
            : base(a_xmppAddress, a_containerID, ATCallCenterAgentEventType.Remove)
        {
        }
    }

    /// <summary>
    /// Adds the agent's capabilities to the base fields. The public constructor reports type
    /// StateChange. The protected one lets subclasses pass their own type while reusing
    /// Capabilities.
    /// </summary>
    [DataContract]
    public class ATCallCenterAgentCapabilitiesChangedEventArgs : ATCallCenterAgentChangedEventArgs
    {
        [DataMember]
        public ATCallCenterAgentCaps Capabilities { get; private set; }

        /// <summary>
        /// Both this event and ATCallCenterAgentStateChangedEventArgs use type StateChange, so a
        /// consumer must check the runtime class to tell them apart.
        /// </summary>
        public ATCallCenterAgentCapabilitiesChangedEventArgs(ATUri a_xmpp, Guid a_containerID, ATCallCenterAgentCaps a_caps)
            : this(a_xmpp, a_containerID, a_caps, ATCallCenterAgentEventType.StateChange)
        {
        }

        protected ATCallCenterAgentCapabilitiesChangedEventArgs(ATUri a_xmpp, Guid a_containerID,
            ATCallCenterAgentCaps a_caps, ATCallCenterAgentEventType a_type)
            : base(a_xmpp, a_containerID, a_type)
        {
            Capabilities = a_caps;
        }
    }

    [DataContract]
    public class ATCallCenterAgentStateChangedEventArgs : ATCallCenterAgentCapabilitiesChangedEventArgs
    {
        [DataMember]
        public ATCallCenterAgentSimpleState State { get; private set; }

        [DataMember]
        public ATCallCenterAgentChangeStateCause Cause { get; private set; }

        /// <summary>
        /// The cause is optional and defaults to Unknown. Capabilities are sent with every state
        /// change.
        /// </summary>
        public ATCallCenterAgentStateChangedEventArgs(ATUri a_xmpp, Guid a_containerID,
            ATCallCenterAgentSimpleState a_state, ATCallCenterAgentCaps a_caps, 
            ATCallCenterAgentChangeStateCause a_cause = ATCallCenterAgentChangeStateCause.Unknown)
            : base(a_xmpp, a_containerID, a_caps, ATCallCenterAgentEventType.StateChange)
        {
            State = a_state;
            Cause = a_cause;
        }

        /// <summary>
        /// Cause changes only in one combination. For example, State LoggedOut with cause
        /// NoAnyDeviceLine sets Cause. State LoggedOut with any other cause, or any other State,
        /// leaves Cause as it was.
        /// </summary>
        public void UpdateCause(ATCallCenterAgentChangeStateCause a_cause)
        {
            // Aktualisiere nur wenn Login gelöscht
            if (State == ATCallCenterAgentSimpleState.LoggedOut && a_cause == ATCallCenterAgentChangeStateCause.NoAnyDeviceLine)
            {
                Cause = a_cause;
            }
        }
    }


    /// <summary>
    /// Reports a new contact together with the current capabilities, using type ContactChange
    /// through the protected base constructor.
    /// </summary>
    [DataContract]
    public class ATCallCenterAgentContactChangedEventArgs : ATCallCenterAgentCapabilitiesChangedEventArgs
    {
        [DataMember]
        public String Contact { get; private set; }

        public ATCallCenterAgentContactChangedEventArgs(ATUri a_xmpp, Guid a_containerID, String a_contact, ATCallCenterAgentCaps a_caps)
            : base(a_xmpp, a_containerID, a_caps, ATCallCenterAgentEventType.ContactChange)
        {
            Contact = a_contact;
        }
    }

    /// <summary>
    /// Full snapshot of one agent: its current and maximum capabilities, simple state, contact,
    /// partner, queue names, the current call, and per-queue entries in QueueAgents.
    /// </summary>
    [DataContract]
    public class ATCallCenterAgentDTO : ATCallCenterBaseUserDTO
    {
        [DataMember]
        public ATCallCenterAgentCaps Capabilities { get; set; }

        [DataMember]
        public ATCallCenterAgentCaps MaxCapabilities { get; set; }

        [DataMember]
        public ATCallCenterAgentSimpleState State { get; set; }

        [DataMember]
        public String Contact { get; set; }

        [DataMember]
        public String Partner { get; set; }

        [DataMember]
        public List<String> Queues { get; set; }

        [DataMember]
        public ATCallCenterCallDTO Call { get; set; }

        [DataMember]
        public List<(Guid, Int32, Int32)> QueueAgents { get; set; }
    }

    /// <summary>
    /// Pairs an agent's XMPP address with an integer Level. The class stands alone and does not
    /// extend the base user DTO.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueAgentChangedDTO : IExtensibleDataObject
    {
        [DataMember]
        public ATUri XmppAddress { get; set; }

        [DataMember]
        public Int32 Level { get; set; }

        #region IExtensibleDataObject implementation
        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }
        #endregion
    }
}
