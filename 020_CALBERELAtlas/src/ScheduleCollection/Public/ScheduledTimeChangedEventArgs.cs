/*
 * Event argument types sent when the schedule state flips: a base holding the event type and
 * sender, an in-schedule variant, and an out-of-schedule variant that adds the exclusion ID. Each
 * is a data contract, and ToString builds a tab-aligned, multi-line summary.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ScheduleCollection.Public
{
  [DataContract]
  public class ATScheduledTimeChangedEventArgs: EventArgs, IExtensibleDataObject
  {
    protected ATScheduledTimeChangedEventArgs(ATScheduleEventType a_eventType, object a_sender)
    {
      EventType = a_eventType;
      Sender = a_sender;
    }

    protected ATScheduledTimeChangedEventArgs() { }

    /// <summary>
    /// The private setter limits EventType to the constructor and deserialization.
    /// </summary>
    [DataMember]
    public ATScheduleEventType EventType { get; private set; }

    public ExtensionDataObject ExtensionData
    {
      get;
      set;
    }

    [DataMember]
    public object Sender { get; private set; }

    public override string ToString()
    {
      return $"Type:\t\t{EventType}\nSender:\t\t{Sender}";
    }
  }

  [DataContract]
  public class ATScheduledTimeChangedToInScheduleEventArgs: ATScheduledTimeChangedEventArgs
  {
    public ATScheduledTimeChangedToInScheduleEventArgs(object a_sender) : base(ATScheduleEventType.InSchedule, a_sender) { }

    private ATScheduledTimeChangedToInScheduleEventArgs() { }
  }

  [DataContract]
  public class ATScheduledTimeChangedToOutOfScheduleEventArgs: ATScheduledTimeChangedEventArgs
  {
    /// <summary>
    /// Receives Guid.Empty when no exclusion caused the closed state.
    /// </summary>
    public ATScheduledTimeChangedToOutOfScheduleEventArgs(object a_sender, Guid a_exclusionID) : base(ATScheduleEventType.OutOfSchedule, a_sender)
    {
      ExclusionID = a_exclusionID;
    }

    private ATScheduledTimeChangedToOutOfScheduleEventArgs() { }

    [DataMember]
    public Guid ExclusionID { get; private set; }

    public override string ToString()
    {
      return $"{base.ToString()}\nExclusion:\t{ExclusionID}";
    }
  }
}
