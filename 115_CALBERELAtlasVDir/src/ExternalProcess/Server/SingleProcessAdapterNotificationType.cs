/*
 * Notification kinds; Undefined is zero, so a value that was never set reads as Undefined.
 */
namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    public enum SingleProcessAdapterNotificationType
    {
        Undefined = 0,
        CancelSearchWorker,
        ConnectionStateChanged
    }
}
