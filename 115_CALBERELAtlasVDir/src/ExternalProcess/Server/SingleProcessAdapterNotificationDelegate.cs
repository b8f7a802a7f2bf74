/*
 * Handler for adapter notifications: a notification type and an untyped message object.
 */
namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    public delegate void 
        SingleProcessAdapterNotificationDelegate(SingleProcessAdapterNotificationType a_what, object a_msg);
}
