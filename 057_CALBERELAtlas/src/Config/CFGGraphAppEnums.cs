using System.Dynamic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Config {
  /// <summary>
  /// Explicit numeric values are what gets stored and sent, so never renumber existing members; add
  /// new purposes with fresh values.
  /// </summary>
  [DataContractAttribute]
  public enum CFGGraphAppPurpose {
    Other = 0, //!< Other
    ClientCalendarSync = 1, //!< Synchronization of ATLAS calendar to clients teams calender
    ServerCalendarSync = 2, //!< Synchronization of ATLAS calendar to server, which serves teams calendars
    ServerContactSync = 3, //!< Synchronization of ATLAS contact directorie to server, which serves contacts in teams

  }

  /// <summary>
  /// Values are fixed explicitly so stored settings keep their meaning; 0 means no permission type
  /// was chosen.
  /// </summary>
  [DataContractAttribute]
  public enum CFGGraphAppPermissionType {
    Undefined = 0, //!< Undefined
    Delegated = 1, //!< Delegated -> In context of the connected user
    Application = 2, //!< Application -> For background services or daemons (e.g. Webjob)
  }
}
