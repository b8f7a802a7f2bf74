/*
 * Describes a call-center container and the events that report changes to it. The container DTO
 * groups queues, supervisors and prospective agents under a name and a GUID. Every event holds the
 * container ID and a type fixed by the subclass constructor. The queue-added event derives from
 * the queue-removed event to reuse QueueID, passing its own type through a protected constructor.
 * Unlike the agent and queue event bases, the event base here does not implement
 * IExtensibleDataObject.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace CALBEREL.Atlas.CallCenter
{
    /// <summary>
    /// Top-level grouping: one name and GUID, plus lists of queues, supervisors and users who may
    /// become agents.
    /// </summary>
    [DataContract]
    public class ATCallCenterContainerDTO : IExtensibleDataObject
    {
        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public List<ATCallCenterQueueDTO> Queues { get; set; }

        [DataMember]
        public List<ATCallCenterSuperVisorDTO> SuperVisors { get; set; }

        [DataMember]
        public List<ATCallCenterBaseUserDTO> ProspectiveAgents { get; set; }

        #region IExtensibleDataObject implementation
        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }
        #endregion
    }

    /// <summary>
    /// Base of the container events. ID is the container's GUID, and Type is chosen only by
    /// subclasses.
    /// </summary>
    [DataContract]
    public class ATCallCenterContainerChangedEventArgs : EventArgs
    {
        [DataMember]
        public Guid ID { get; private set; }

        [DataMember]
        public ATCallCenterContainerEventType Type { get; private set; }

        /// <summary>
        /// Protected, so instances exist only as one of the concrete container events.
        /// </summary>
        protected ATCallCenterContainerChangedEventArgs(Guid a_id, ATCallCenterContainerEventType a_type)
            : base()
        {
            this.ID = a_id;
            this.Type = a_type;
        }

        protected ATCallCenterContainerChangedEventArgs()
            : base()
        { }

        /// <summary>
        /// Produces, for example, "ATCallCenterContainerNameChangedEventArgs Container:&lt;guid&gt;
        /// Type:NameChanged".
        /// </summary>
        public override String ToString()
        {
            return $"{GetType().Name} Container:{ID} Type:{Type}";
        }
    }

    [DataContract]
    public class ATCallCenterContainerRemovedEventArgs : ATCallCenterContainerChangedEventArgs
    {
        /// <summary>
        /// Carries only the container ID, with type Removed.
        /// </summary>
        public ATCallCenterContainerRemovedEventArgs(Guid a_id)
            : base(a_id, ATCallCenterContainerEventType.Removed)
        {
        }

        private ATCallCenterContainerRemovedEventArgs()
            : base()
        { }
    }

    /// <summary>
    /// Sent when a container becomes available. It carries the full container snapshot and the XMPP
    /// address of the receiving user.
    /// </summary>
    [DataContract]
    public class ATCallCenterContainerAddedEventArgs : ATCallCenterContainerChangedEventArgs
    {
        [DataMember]
        public ATCallCenterContainerDTO Container { get; private set; }

        [DataMember]
        public ATUri XmppSelfUser { get; private set; }

        public ATCallCenterContainerAddedEventArgs(Guid a_id, ATUri a_xmppSelfUser, ATCallCenterContainerDTO a_container)
            : base(a_id, ATCallCenterContainerEventType.Added)
        {
            this.Container = a_container;
            this.XmppSelfUser = a_xmppSelfUser;
        }

        private ATCallCenterContainerAddedEventArgs()
            : base()
        { }
    }

    /// <summary>
    /// Carries the container's new name, with type NameChanged.
    /// </summary>
    [DataContract]
    public class ATCallCenterContainerNameChangedEventArgs : ATCallCenterContainerChangedEventArgs
    {
        [DataMember]
        public String Name { get; private set; }

        public ATCallCenterContainerNameChangedEventArgs(Guid a_id, String a_name)
            : base(a_id, ATCallCenterContainerEventType.NameChanged)
        {
            this.Name = a_name;
        }

        private ATCallCenterContainerNameChangedEventArgs()
            : base()
        { }
    }

    /// <summary>
    /// Carries the queue's GUID next to the container ID. The public constructor sets type
    /// QueueRemoved.
    /// </summary>
    [DataContract]
    public class ATCallCenterContainerQueueRemovedEventArgs : ATCallCenterContainerChangedEventArgs
    {
        [DataMember]
        public Guid QueueID { get; private set; }

        public ATCallCenterContainerQueueRemovedEventArgs(Guid a_id, Guid a_queueID)
            : this(a_id, a_queueID, ATCallCenterContainerEventType.QueueRemoved)
        {
        }

        /// <summary>
        /// Lets the queue-added subclass reuse QueueID while reporting type QueueAdded instead.
        /// </summary>
        protected ATCallCenterContainerQueueRemovedEventArgs(Guid a_id, Guid a_queueID, ATCallCenterContainerEventType a_type)
            : base(a_id, a_type)
        {
            this.QueueID = a_queueID;
        }

        protected ATCallCenterContainerQueueRemovedEventArgs()
            : base()
        {
        }
    }

    /// <summary>
    /// Extends the removed event only to share QueueID. It adds the full queue DTO and has type
    /// QueueAdded.
    /// </summary>
    [DataContract]
    public class ATCallCenterContainerQueueAddedEventArgs : ATCallCenterContainerQueueRemovedEventArgs
    {
        [DataMember]
        public ATCallCenterQueueDTO Queue { get; private set; }

        public ATCallCenterContainerQueueAddedEventArgs(Guid a_id, Guid a_queueID, ATCallCenterQueueDTO a_queue)
            : base(a_id, a_queueID, ATCallCenterContainerEventType.QueueAdded)
        {
            this.Queue = a_queue;
        }

        private ATCallCenterContainerQueueAddedEventArgs()
            : base()
        { }
    }
}
