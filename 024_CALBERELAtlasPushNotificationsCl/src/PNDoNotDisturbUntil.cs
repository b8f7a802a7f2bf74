using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.PushNotifications.Client
{
  /// <summary>
  /// The push notification *do not disturb* until data contract.
  /// </summary>
  [DataContract]
  public class PNDoNotDisturbUntil
  {
    /// <summary>
    /// When set by a client, defines when the *do not disturb until* setting was created.
    /// </summary>
    [DataMember]
    public DateTime? FromTimestamp { get; set; }

    /// <summary>
    /// Defines the date and time when the user disabled or will disable
    /// the push notifications delivery until.
    /// </summary>
    [DataMember]
    public DateTime UntilTimestamp { get; set; }
  }
}
