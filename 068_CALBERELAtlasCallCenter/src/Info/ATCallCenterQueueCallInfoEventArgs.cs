/*
 * Event data for one call of a queue: where it ran, who called, when it started and ended, why it
 * ended, and which agents it reached. The constructor sets every field once, and the setters are
 * private apart from ExtensionData, so after construction only deserialization changes them.
 * ToString gives a short multi-line summary for logs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.CallCenter.Info;

/// <summary>
/// Info event about one call of a queue: who called, when it was offered to which agents, and how
/// it ended.
/// </summary>
[DataContract]
public class ATCallCenterQueueCallInfoEventArgs : EventArgs, IExtensibleDataObject
{
    [DataMember]
    public Guid ContainerID { get; private set; }
    [DataMember]
    public Guid QueueID { get; private set; }
    [DataMember]
    public string CallID { get; private set; }
    [DataMember]
    public ATCallCenterCallType CallType { get; private set; }
    [DataMember]
    public string CallerNumber { get; private set; }
    [DataMember]
    public DateTime Start { get; private set; }
    [DataMember]
    public DateTime End { get; private set; }
    [DataMember]
    public ATCallCenterQueueEndCause EndCause { get; private set; }
    [DataMember]
    public ATCallCenterAftermathCause AftermathCause { get; private set; }
    [DataMember]
    public List<ATCallCenterQueueCallToAgentInfoData> Agents { get; private set; }
    [DataMember]
    public ATCallCenterInfoEventChangedFlags ChangedFlags { get; private set; }
    [DataMember]
    public ATCallCenterJournalInfoControl JournalInfoControl { get; private set; }

    /// <summary>
    /// Holds members unknown to this contract so a round trip through serialization keeps them.
    /// </summary>
    public ExtensionDataObject ExtensionData { get; set; }

    public ATCallCenterQueueCallInfoEventArgs(Guid a_containerID, Guid a_queueID, string a_callID, ATCallCenterCallType a_callType, string a_callerNumber,
        DateTime a_start, DateTime a_end, ATCallCenterQueueEndCause a_endCause, ATCallCenterAftermathCause a_aftermathCause,
        List<ATCallCenterQueueCallToAgentInfoData> a_agents, ATCallCenterInfoEventChangedFlags a_changedFlags, ATCallCenterJournalInfoControl a_journalInfoControl)
    {
        ContainerID = a_containerID;
        QueueID = a_queueID;
        CallID = a_callID;
        CallType = a_callType;
        CallerNumber = a_callerNumber;
        Start = a_start;
        End = a_end;
        EndCause = a_endCause;
        AftermathCause = a_aftermathCause;
        // The caller's list object is stored itself, so later changes to that list show here; it
        // may be null.
        Agents = a_agents;
        ChangedFlags = a_changedFlags;
        JournalInfoControl = a_journalInfoControl;
    }

    public override string ToString()
    {
        // Prints a subset of the fields: CallType, Start, End, AftermathCause and
        // JournalInfoControl are left out. Agents are joined by each element's ToString with "; ",
        // so two agents give "first; second". A null list prints as empty.
        return string.Format("{0}\n\tContainerID:{1}\n\tQueueID:{2}\n\tCallID:{3}\n\tCaller:{4}\n\tEndCause:{5}\n\tFlags:{6}\n\tAgents:{7}",
            GetType().Name, ContainerID, QueueID, CallID, CallerNumber, EndCause, ChangedFlags, Agents == null ? "" : string.Join("; ", Agents));
    }
}
