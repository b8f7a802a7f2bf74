/*
 * Serializable base event data for a queue info event. It identifies the container and queue, the
 * event type and the event time. The internal constructor means only this assembly creates such
 * events, while the protected parameterless one lets derived event types build on it.
 * IExtensibleDataObject keeps unknown data members across serialization.
 */
using System;
using System.Runtime.Serialization;
namespace CALBEREL.Atlas.CallCenter.Info;

[DataContract]
public class ATCallCenterQueueInfoEventArgs : EventArgs, IExtensibleDataObject
{
    [DataMember]
    public Guid               ContainerID    { get; private set; }
    [DataMember]
    public Guid               QueueID        { get; private set; }
    [DataMember]
    public ATCallCenterQueueInfoType EventType      { get; private set; }
    [DataMember]
    public DateTime           Time           { get; private set; }

    public ExtensionDataObject ExtensionData { get; set; }

    internal            ATCallCenterQueueInfoEventArgs(Guid a_containerID, Guid a_queueID, DateTime a_time, ATCallCenterQueueInfoType a_eventType)
    {
        ContainerID   = a_containerID;
        QueueID       = a_queueID;
        EventType     = a_eventType;
        Time          = a_time;
    }

    protected ATCallCenterQueueInfoEventArgs()
    {
    }

    /// <summary>
    /// GetType().Name makes derived events print their own type name. EventType is not printed, and
    /// the time is labeled UTC.
    /// </summary>
    public override string ToString()
    {
        try
        {
            return string.Format("{0}\n\tContainerID:{1}\n\tQueueID:{2}\n\tTime(UTC):{3}",
                GetType().Name,
                ContainerID,
                QueueID,
                Time.ToString("dd.MM.yyyy HH:mm:ss"));
        }
        catch (Exception e)
        {
            return e.Message;
        }
    }
}
