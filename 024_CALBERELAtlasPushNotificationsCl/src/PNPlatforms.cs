using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.PushNotifications.Client
{
  /// <summary>
  /// Defines the PN platform (supported by clients).
  /// </summary>
  [DataContract]
  public enum PNPlatforms
  {
    /// <summary>
    /// The platform is unknown (unspecified/unsupported).
    /// </summary>
    [EnumMember]
    Unknown = 0,

    /// <summary>
    /// The platform is Android.
    /// </summary>
    [EnumMember]
    Android = 1,

    /// <summary>
    /// The platform is iOS.
    /// </summary>
    [EnumMember]
    iOS = 2,

    /// <summary>
    /// The platform is WindowsPhone.
    /// </summary>
    [EnumMember]
    WindowsPhone = 3,
  }
}
