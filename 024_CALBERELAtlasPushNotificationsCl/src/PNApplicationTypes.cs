using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.PushNotifications.Client
{
  /// <summary>
  /// Defines the PN application types.
  /// </summary>
  [DataContract]
  [Flags]
  public enum PNApplicationTypes
  {
    /// <summary>
    /// The unknown application type.
    /// </summary>
    [EnumMember]
    Unknown = 0,

    /// <summary>
    /// The preview application type.
    /// </summary>
    [EnumMember]
    Preview = 1,

    /// <summary>
    /// The xPhone Mobile application type.
    /// </summary>
    [EnumMember]
    XPhoneMobile = 2,

    /// <summary>
    /// The xPhone Mobile Next Gen application type.
    /// </summary>
    [EnumMember]
    XPhoneMobileNextGen = 4,

    /// <summary>
    /// All supported application types.
    /// </summary>
    [EnumMember]
    All = Preview | XPhoneMobile | XPhoneMobileNextGen
  }
}
