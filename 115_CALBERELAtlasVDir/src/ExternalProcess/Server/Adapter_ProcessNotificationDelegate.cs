/*
 * Handler shape for an integer message code and a detail string, matching ProcessNotification.
 */
namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    public delegate void
            Adapter_ProcessNotificationDelegate(int a_message, string a_messageDetail);
}
