/*
 * Defines the event and change kinds exchanged with the call center service. Each enum is a data
 * contract and each value an EnumMember, so values travel by name and renaming a member changes
 * the wire contract. ATCallCenterUserChanges is the only flag enum, and its values combine.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.CallCenter
{
  /// <summary>
  ///   The Atlas CallCenter Agent event types.
  /// </summary>
  [DataContract]
  public enum ATCallCenterAgentEventType
  {
    /// <summary>
    ///   The agent devices state changesd.
    /// </summary>
    [EnumMember]
    StateChange,

    /// <summary>
    ///   The contact devices state changesd.
    /// </summary>
    [EnumMember]
    ContactChange,

    /// <summary>
    ///   The agent object is deleted from the server.
    /// </summary>
    [EnumMember]
    Remove,

    /// <summary>
    ///   The agent object is added to the server.
    /// </summary>
    [EnumMember]
    Add,

  }

  /// <summary>
  /// Kinds of change requested for an agent: state, contact or parameters.
  /// </summary>
  [DataContract]
  public enum ATCallCenterAgentChangeAction
  {
    [EnumMember]
    SetState,
    [EnumMember]
    SetContact,
    [EnumMember]
    SetParams
  }

  /// <summary>
  /// Container events, including queues added to or removed from it.
  /// </summary>
  [DataContract]
  public enum ATCallCenterContainerEventType
  {
    [EnumMember]
    NameChanged,

    [EnumMember]
    Removed,

    [EnumMember]
    Added,

    [EnumMember]
    QueueAdded,

    [EnumMember]
    QueueRemoved
  }

  [DataContract]
  public enum ATCallCenterModuleEventType
  {
    [EnumMember]
    State
  }


  /// <summary>
  /// Kinds of change to a queue's agents, strategy or load state.
  /// </summary>
  [DataContract]
  public enum ATCallCenterQueueChangeAction
  {

    [EnumMember]
    AddAgent,
    [EnumMember]
    AddAgents,
    [EnumMember]
    AddAgentsBehaviour,
    [EnumMember]
    DeleteAgent,
    [EnumMember]
    DeleteAgents,
    [EnumMember]
    ChangeStrategy,
    [EnumMember]
    LoadQueue,
    [EnumMember]
    UnlaodQueue,
    [EnumMember]
    RelaodQueue,
    [EnumMember]
    UpdateAgent,
    [EnumMember]
    UpdateAgents
  }

  /// <summary>
  /// Events raised for a queue, covering its settings, waiting members and agent bridging.
  /// </summary>
  [DataContract]
  public enum ATCallCenterQueueEventType
  {
    [EnumMember]
    StrategyChange,

    [EnumMember]
    AddAgentsBehaviourChange,

    [EnumMember]
    StateChange,

    [EnumMember]
    ScheduledWeekChange,
    [EnumMember]
    CallingNumberChange,
    [EnumMember]
    CallingNumberUpdate,
    [EnumMember]
    WaitingTimeDataChanged,
    [EnumMember]
    NameChanged,

    [EnumMember]
    MemberCount,

    [EnumMember]
    MemberStart,

    [EnumMember]
    MemberEnd,

    [EnumMember]
    MemberUpdate,

    [EnumMember]
    AgentMember,

    [EnumMember]
    AgentOffering,

    [EnumMember]
    AgentBridgeStart,

    [EnumMember]
    AgentBridgeEnd,

    [EnumMember]
    AgentBridgeFail,

    [EnumMember]
    AgentAdded,

    [EnumMember]
    AgentRemoved,

    [EnumMember]
    KpiThresholdChanged,

    [EnumMember]
    AgentsChanged


  }

  /// <summary>
  /// Bits combine: Role with LicenseAdded is 1|2 = 3, and Unknown (0) means no change is set.
  /// </summary>
  [DataContract]
  [Flags]
  public enum ATCallCenterUserChanges
  {
    [EnumMember]
    Unknown = 0,
    [EnumMember]
    Role = 1,
    [EnumMember]
    LicenseAdded = 1 << 1,
    [EnumMember]
    LicenseRemoved = 1 << 2

  }

  /// <summary>
  /// Whether a user was added, removed or changed.
  /// </summary>
  [DataContract]
  public enum ATCallCenterUserEventType
  {
    [EnumMember]
    Added,

    [EnumMember]
    Removed,


    [EnumMember]
    Changed,

  }
}
