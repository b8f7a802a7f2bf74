using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.PushNotifications.Client
{
  /// <summary>
  /// Defines the PN days of week.
  /// </summary>
  [DataContract]
  [Flags]
  public enum PNDayOfWeek
  {
    /// <summary>
    /// None day.
    /// </summary>
    [EnumMember]
    None = 0,

    /// <summary>
    /// Monday.
    /// </summary>
    [EnumMember]
    Monday = 1,

    /// <summary>
    /// Tuesday.
    /// </summary>
    [EnumMember]
    Tuesday = 2,

    /// <summary>
    /// Wednesday.
    /// </summary>
    [EnumMember]
    Wednesday = 4,

    /// <summary>
    /// Thursday.
    /// </summary>
    [EnumMember]
    Thursday = 8,

    /// <summary>
    /// Friday.
    /// </summary>
    [EnumMember]
    Friday = 16,

    /// <summary>
    /// Saturday.
    /// </summary>
    [EnumMember]
    Saturday = 32,

    /// <summary>
    /// Sunday.
    /// </summary>
    [EnumMember]
    Sunday = 64,

    /// <summary>
    /// All weekdays.
    /// </summary>
    [EnumMember]
    Weekdays = Monday | Tuesday | Wednesday | Thursday | Friday,

    /// <summary>
    /// Weekend.
    /// </summary>
    [EnumMember]
    Weekend = Saturday | Sunday,

    /// <summary>
    /// All days of the week.
    /// </summary>
    [EnumMember]
    All = Monday | Tuesday | Wednesday | Thursday | Friday | Saturday | Sunday
  }
}
