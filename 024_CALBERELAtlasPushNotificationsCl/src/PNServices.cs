using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.PushNotifications.Client
{
  /// <summary>
  /// Defines the supported PN services.
  /// </summary>
  [DataContract]
  [Flags]
  public enum PNServices
  {
    /// <summary>
    /// The (native) iOS Push Notification Service.
    /// </summary>
    [EnumMember]
    Apns = 1,

    /// <summary>
    /// The App Visualization Service (triggers fake push notifications).
    /// </summary>
    [EnumMember]
    Avs = 2,

    /// <summary>
    /// The (native) Firebase Cloud Messaging service.
    /// </summary>
    [EnumMember]
    Fcm = 4,

    /// <summary>
    /// The (native) Windows Notification Service.
    /// </summary>
    [EnumMember]
    Wns = 8,

    /// <summary>
    /// None of the above mentioned services is active.
    /// </summary>
    [EnumMember]
    None = 0
  }
}
