using System.Runtime.Serialization;

namespace CALBEREL.Atlas.PushNotifications.Client
{
  /// <summary>
  /// Defines the PN call types.
  /// </summary>
  [DataContract]
  [System.Flags]
  public enum PNCallTypes
  {
    /// <summary>
    /// This call type is not supported.
    /// </summary>
    [EnumMember]
    Unknown = 0,

    /// <summary>
    /// The call is external.
    /// </summary>
    [EnumMember]
    External = 32,

    /// <summary>
    /// The call is incoming.
    /// </summary>
    [EnumMember]
    Incoming = 64,

    /// <summary>
    /// The call is outgoing.
    /// </summary>
    [EnumMember]
    Outgoing = 128,

    /// <summary>
    /// The call is related to the main line.
    /// </summary>
    [EnumMember]
    Main = 0x10000000,
  }
}
