using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.PushNotifications.Client { 
  /// <summary>
  /// The schedule data contract.
  /// </summary>
  [DataContract]
  public class PNSchedule
  {
    /// <summary>
    /// Defines whether the schedule is enabled or disabled.
    /// </summary>
    [DataMember]
    public bool Enabled { get; set; }

    /// <summary>
    /// Defines the *from* time (in minutes).
    /// </summary>
    [DataMember]
    public int ReceiveFromMinutes { get; set; }

    /// <summary>
    /// Defines the *until* time (in minutes).
    /// </summary>
    [DataMember]
    public int ReceiveUntilMinutes { get; set; }

    /// <summary>
    /// Defines the *receive days*.
    /// </summary> 
    [DataMember]
    public PNDayOfWeek ReceiveDays { get; set; }

    /// <summary>
    /// Defines whether to delay notifications until the client
    /// is locked (until the device standby time exceeded).
    /// </summary>
    /// <remarks>
    /// This is useful for Windows Phone which wakes up after a push
    /// message for no visible reason.
    /// </remarks>
    [DataMember]
    public bool SendOnlyWhenConnectClientDisconnected { get; set; }
  }
}
