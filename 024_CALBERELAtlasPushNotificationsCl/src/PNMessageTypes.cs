using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.PushNotifications.Client
{
  /// <summary>
  /// Defines the PN message types.
  /// </summary>
  [DataContract]
  [Flags]
  public enum PNMessageTypes
  {
    /// <summary>
    /// This message type is not supported.
    /// </summary>
    [EnumMember]
    Unknown = 0,

    /// <summary>
    /// The message is a call (incoming or outgoing).
    /// </summary>
    [EnumMember]
    Call = 1,

    /// <summary>
    /// The message is a fax.
    /// </summary>
    [EnumMember]
    Fax = 2,

    /// <summary>
    /// The message is an instant message.
    /// </summary>
    [EnumMember]
    IM = 4,

    /// <summary>
    /// The message is a voicemail.
    /// </summary>
    [EnumMember]
    Voicemail = 8,

    /// <summary>
    /// The message is a meeting notification.
    /// </summary>
    [EnumMember]
    Meeting = 16,

    /// <summary>
    /// The message is a reminder.
    /// </summary>
    [EnumMember]
    Reminder = 32,

    /// <summary>
    /// All supported message types.
    /// </summary>
    [EnumMember]
    All = Call | Fax | IM | Voicemail | Meeting | Reminder,

    /// <summary>
    /// The message is TeamDesk related.
    /// </summary>
    [EnumMember]
    TeamDesk = 0x40,

    /// <summary>
    /// The message is Call Announcement related.
    /// </summary>
    [EnumMember]
    CallAnnouncement = 0x00010000,

    /// <summary>
    /// The message is Push Notification call signalling related.
    /// </summary>
    [EnumMember]
    CallSignalling = 0x00020000,

    /// <summary>
    /// All supported background message types.
    /// </summary>
    [EnumMember]
    AllBackground = CallAnnouncement | CallSignalling,
  }
}
