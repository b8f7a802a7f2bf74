/*
 * Reasons a Graph task is issued; Udef, value 0, means unset.
 */
namespace CALBEREL.XPGraphAPILibrary.Tasks
{
    public enum GraphTaskReasonForIssuing
    {
        Udef = 0,
        NotificationEvent = 1,
        Retry = 2,
        UserPresenceJob = 3,
        ForceUpdate = 4,
    }
}
