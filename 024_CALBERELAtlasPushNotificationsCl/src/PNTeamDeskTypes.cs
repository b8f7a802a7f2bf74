using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.PushNotifications.Client
{
  /// <summary>
  /// Defines the PN teamdesk types.
  /// </summary>
  [DataContract]
  [Flags]
  public enum PNTeamDeskTypes
  {
    /// <summary>
    /// This teamdesk type is not supported.
    /// </summary>
    [EnumMember]
    Unknown = 0,

    /// <summary>
    /// The TeamDesk event is Agent Assigned.
    /// </summary>
    [EnumMember]
    AgentAssigned = 1,

    /// <summary>
    /// The TeamDesk event is Agent Unassigned.
    /// </summary>
    [EnumMember]
    AgentUnassigned = 2,

    /// <summary>
    /// The TeamDesk event is Call Distribution change.
    /// </summary>
    [EnumMember]
    CallDistributionChange = 4,

    /// <summary>
    /// The TeamDesk event is Availability change.
    /// </summary>
    [EnumMember]
    AvailabilityChange = 8,

    /// <summary>
    /// The TeamDesk event is Available agent count limit exceeded.
    /// </summary>
    [EnumMember]
    AvailableAgentCountLimitExceeded = 16,

    /// <summary>
    /// The TeamDesk event is Caller count limit exceeded.
    /// </summary>
    [EnumMember]
    CallerCountLimitExceeded = 32,

    /// <summary>
    /// The TeamDesk event is Waiting time limit exceeded.
    /// </summary>
    [EnumMember]
    WaitingTimeLimitExceeded = 64,
  }
}
