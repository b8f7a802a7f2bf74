/*
 * Declares two call announcement modes, numbered 0 and 1 implicitly.
 */
using System.Diagnostics.CodeAnalysis;

namespace CALBEREL.Atlas.PushNotifications.Client
{
  public enum PNCallAnnouncementModes
  {
    /// <summary>
    /// As value 0, this is the default for an unset field.
    /// </summary>
    OneStep,

    TwoSteps
  }
}
