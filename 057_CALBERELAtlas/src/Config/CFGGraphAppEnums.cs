using System.Dynamic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Config {
  /// <summary>
  /// Explicit numeric values are what gets stored and sent, so never renumber existing members; add
  /// new purposes with fresh values.
  /// </summary>
  [DataContractAttribute]
  public enum CFGGraphAppPurpose {
    [EnumMember]
    Other = 0, //!< Other
    [EnumMember]
    ClientCalendarSync = 1, //!< Synchronization of ATLAS calendar to clients teams calender
    [EnumMember]
    ServerCalendarSync = 2, //!< Synchronization of ATLAS calendar to server, which serves teams calendars
    [EnumMember]
    ServerContactSync = 3, //!< Synchronization of ATLAS contact directorie to server, which serves contacts in teams

  }

  /// <summary>
  /// Values are fixed explicitly so stored settings keep their meaning; 0 means no permission type
  /// was chosen.
  /// </summary>
  [DataContractAttribute]
  public enum CFGGraphAppPermissionType {
    [EnumMember]
    Undefined = 0, //!< Undefined
    [EnumMember]
    Delegated = 1, //!< Delegated -> In context of the connected user
    [EnumMember]
    Application = 2, //!< Application -> For background services or daemons (e.g. Webjob)
  }
}
