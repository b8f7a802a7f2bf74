using System.Diagnostics.CodeAnalysis;

namespace CALBEREL.Atlas.PushNotifications.Client
{
  /// <summary>
  /// Defines the PN module specific Application Service module Ids.
  /// </summary>
  public static class PNModule
  {
    /// <summary>
    /// The PN module ID.
    /// </summary>
    public const string ModuleId = "PushNotificationsModule";
  }
}
