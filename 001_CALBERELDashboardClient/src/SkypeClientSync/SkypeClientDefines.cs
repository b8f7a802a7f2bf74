/*
 * Activity id strings that TransitionStateConverter writes out and matches against Lync presence
 * activity.
 */
namespace CALBEREL.Dashboard.Client.SkypeClientSync
{
  public class SkypeClientDefines
  {
    public const string OnThePhoneActivityId = "on-the-phone";
    public const string InAConferenceActivityId = "in-a-conference";
    public const string InPresentationActivityId = "in-presentation";
  }
}
