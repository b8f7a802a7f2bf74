/*
 * Event data for call center configuration changes, built as a data-contract class tree. Each
 * concrete class passes a fixed ATCallCenterConfigChangedType to a protected base constructor, so
 * ChangedType always matches the concrete class. Container-level classes add ContainerID. The
 * Changed and Removed variants for users and queues derive from the matching Added class and reuse
 * its fields through its protected constructor. ToString chains through the bases, each level
 * appending its own tab-indented lines.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.CallCenter.Info;

/// <summary>
/// Base of the configuration change info events; ChangedType tells which of the classes below
/// arrived.
/// </summary>
[DataContract]
public class ATCallCenterConfigChangedInfoEventArgs : EventArgs, IExtensibleDataObject
{
    /// <summary>
    /// The setter is private: the constructor sets it, and the data contract serializer fills it on
    /// deserialization.
    /// </summary>
    [DataMember]
    public ATCallCenterConfigChangedType ChangedType { get; private set; }
    /// <summary>
    /// Stored as passed with no conversion. ToString prints it day first with a 24-hour clock, to
    /// the second.
    /// </summary>
    [DataMember]
    public DateTime Time { get; private set; }

    /// <summary>
    /// Keeps members this contract version does not know, so they survive a deserialize and
    /// reserialize round trip.
    /// </summary>
    public ExtensionDataObject ExtensionData { get; set; }

    /// <summary>
    /// Protected, so only subclasses create instances, and each supplies its own change type.
    /// </summary>
    protected ATCallCenterConfigChangedInfoEventArgs(ATCallCenterConfigChangedType a_changedType, DateTime a_time)
    {
        ChangedType = a_changedType;
        Time = a_time;
    }

    public override string ToString()
    {
        // Starts with the concrete type's name because GetType is virtual in effect; overrides add
        // further "\n\t" lines after this text.
        return string.Format("{0}\n\tChangedType:{1}\n\tTime(UTC):{2}", GetType().Name, ChangedType, Time.ToString("dd.MM.yyyy HH:mm:ss"));
    }
}

[DataContract]
public class ATCallCenterConfigSnapshotInfoEventArgs : ATCallCenterConfigChangedInfoEventArgs
{
    /// <summary>
    /// A snapshot names no container; it carries only the change type and the time.
    /// </summary>
    public ATCallCenterConfigSnapshotInfoEventArgs(DateTime a_time) : base(ATCallCenterConfigChangedType.Snapshot, a_time) { }
}

/// <summary>
/// Base of the changes that concern one call center (container).
/// </summary>
[DataContract]
public class ATCallCenterConfigContainerChangedBaseInfoEventArgs : ATCallCenterConfigChangedInfoEventArgs
{
    [DataMember]
    public Guid ContainerID { get; private set; }

    /// <summary>
    /// Protected like the root constructor; subclasses fix the change type and add the container.
    /// </summary>
    protected ATCallCenterConfigContainerChangedBaseInfoEventArgs(ATCallCenterConfigChangedType a_changedType, DateTime a_time, Guid a_containerID)
        : base(a_changedType, a_time)
    {
        ContainerID = a_containerID;
    }

    /// <summary>
    /// Adds the container line to whatever the root printed.
    /// </summary>
    public override string ToString() => base.ToString() + "\n\tContainerID:" + ContainerID;
}

[DataContract]
public class ATCallCenterConfigContainerAddedInfoEventArgs : ATCallCenterConfigContainerChangedBaseInfoEventArgs
{
    [DataMember]
    public string Name { get; private set; }

    /// <summary>
    /// No ToString override, so Name does not appear in the text form.
    /// </summary>
    public ATCallCenterConfigContainerAddedInfoEventArgs(DateTime a_time, Guid a_containerID, string a_name)
        : base(ATCallCenterConfigChangedType.ContainerAdded, a_time, a_containerID) { Name = a_name; }
}

[DataContract]
public class ATCallCenterConfigContainerChangedInfoEventArgs : ATCallCenterConfigContainerChangedBaseInfoEventArgs
{
    [DataMember]
    public ATCallCenterContainerChanges Changes { get; private set; }
    [DataMember]
    public string Name { get; private set; }

    /// <summary>
    /// Neither Changes nor Name is printed by the inherited ToString.
    /// </summary>
    public ATCallCenterConfigContainerChangedInfoEventArgs(DateTime a_time, Guid a_containerID, ATCallCenterContainerChanges a_changes, string a_name)
        : base(ATCallCenterConfigChangedType.ContainerChanged, a_time, a_containerID) { Changes = a_changes; Name = a_name; }
}

[DataContract]
public class ATCallCenterConfigContainerRemovedInfoEventArgs : ATCallCenterConfigContainerChangedBaseInfoEventArgs
{
    /// <summary>
    /// A removal carries only the container ID beyond the base fields.
    /// </summary>
    public ATCallCenterConfigContainerRemovedInfoEventArgs(DateTime a_time, Guid a_containerID)
        : base(ATCallCenterConfigChangedType.ContainerRemoved, a_time, a_containerID) { }
}

[DataContract]
public class ATCallCenterConfigUserAddedInfoEventArgs : ATCallCenterConfigContainerChangedBaseInfoEventArgs
{
    [DataMember]
    public ATGuid UserID { get; private set; }
    [DataMember]
    public ATCallCenterContainerUserRole Role { get; private set; }

    /// <summary>
    /// The public form fixes UserAdded and delegates to the protected constructor.
    /// </summary>
    public ATCallCenterConfigUserAddedInfoEventArgs(DateTime a_time, Guid a_containerID, ATGuid a_userID, ATCallCenterContainerUserRole a_role)
        : this(ATCallCenterConfigChangedType.UserAdded, a_time, a_containerID, a_userID, a_role) { }

    /// <summary>
    /// Lets UserChanged and UserRemoved reuse UserID and Role with their own change type.
    /// </summary>
    protected ATCallCenterConfigUserAddedInfoEventArgs(ATCallCenterConfigChangedType a_changedType, DateTime a_time, Guid a_containerID, ATGuid a_userID, ATCallCenterContainerUserRole a_role)
        : base(a_changedType, a_time, a_containerID) { UserID = a_userID; Role = a_role; }

    /// <summary>
    /// Shared by all three user classes, so the text of a removal shows Role as Unknown.
    /// </summary>
    public override string ToString() => base.ToString() + "\n\tUserID:" + UserID + "\n\tRole:" + Role;
}

[DataContract]
public class ATCallCenterConfigUserChangedInfoEventArgs : ATCallCenterConfigUserAddedInfoEventArgs
{
    public ATCallCenterConfigUserChangedInfoEventArgs(DateTime a_time, Guid a_containerID, ATGuid a_userID, ATCallCenterContainerUserRole a_role)
        : base(ATCallCenterConfigChangedType.UserChanged, a_time, a_containerID, a_userID, a_role) { }
}

[DataContract]
public class ATCallCenterConfigUserRemovedInfoEventArgs : ATCallCenterConfigUserAddedInfoEventArgs
{
    /// <summary>
    /// No role is passed on removal, so Role is set to Unknown.
    /// </summary>
    public ATCallCenterConfigUserRemovedInfoEventArgs(DateTime a_time, Guid a_containerID, ATGuid a_userID)
        : base(ATCallCenterConfigChangedType.UserRemoved, a_time, a_containerID, a_userID, ATCallCenterContainerUserRole.Unknown) { }
}

[DataContract]
public class ATCallCenterConfigQueueAddedInfoEventArgs : ATCallCenterConfigContainerChangedBaseInfoEventArgs
{
    [DataMember]
    public Guid QueueID { get; private set; }

    /// <summary>
    /// Fixes QueueAdded; the changed and removed queue classes go through the protected constructor
    /// instead.
    /// </summary>
    public ATCallCenterConfigQueueAddedInfoEventArgs(DateTime a_time, Guid a_containerID, Guid a_queueID)
        : this(ATCallCenterConfigChangedType.QueueAdded, a_time, a_containerID, a_queueID) { }

    protected ATCallCenterConfigQueueAddedInfoEventArgs(ATCallCenterConfigChangedType a_changedType, DateTime a_time, Guid a_containerID, Guid a_queueID)
        : base(a_changedType, a_time, a_containerID) { QueueID = a_queueID; }

    /// <summary>
    /// Used unchanged by the queue changed and removed classes.
    /// </summary>
    public override string ToString() => base.ToString() + "\n\tQueueID:" + QueueID;
}

[DataContract]
public class ATCallCenterConfigQueueChangedInfoEventArgs : ATCallCenterConfigQueueAddedInfoEventArgs
{
    public ATCallCenterConfigQueueChangedInfoEventArgs(DateTime a_time, Guid a_containerID, Guid a_queueID)
        : base(ATCallCenterConfigChangedType.QueueChanged, a_time, a_containerID, a_queueID) { }
}

[DataContract]
public class ATCallCenterConfigQueueRemovedInfoEventArgs : ATCallCenterConfigQueueAddedInfoEventArgs
{
    /// <summary>
    /// Holds the same fields as an added queue and differs only in ChangedType.
    /// </summary>
    public ATCallCenterConfigQueueRemovedInfoEventArgs(DateTime a_time, Guid a_containerID, Guid a_queueID)
        : base(ATCallCenterConfigChangedType.QueueRemoved, a_time, a_containerID, a_queueID) { }
}
