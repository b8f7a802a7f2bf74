/*
 * Queue info event reporting a queue's new state. Its constructor fixes the event type to
 * StateChanged and stores the state.
 */
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.CallCenter.API;

namespace CALBEREL.Atlas.CallCenter.Info;

[DataContract]
public class ATCallCenterQueueInfoStateChangedEventArgs : ATCallCenterQueueInfoEventArgs
{
    [DataMember]
    public ATCallCenterQueueState State { get; private set; }

    public ATCallCenterQueueInfoStateChangedEventArgs(Guid a_containerID, Guid a_queueID, DateTime a_time, ATCallCenterQueueState a_state)
        : base(a_containerID, a_queueID, a_time, ATCallCenterQueueInfoType.StateChanged)
    {
        State = a_state;
    }

    private ATCallCenterQueueInfoStateChangedEventArgs()
    {
    }

    /// <summary>
    /// Appends the state after the base text, so the output starts with this type's name and the
    /// shared identifiers.
    /// </summary>
    public override string ToString()
    {
        try
        {
            return string.Format("{0}\n\tState:{1}\n", base.ToString(), State);
        }
        catch (Exception e)
        {
            return e.Message;
        }
    }
}
