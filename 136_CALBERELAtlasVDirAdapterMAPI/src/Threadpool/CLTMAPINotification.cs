/*
 * Holds a notification event and an untyped argument, set field by field or through the
 * two-argument constructor.
 */
using System.Diagnostics.CodeAnalysis;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Threadpool
{
    internal class CLTMAPINotification
    {
        public CLTMAPINotificationEvent Event;
        public object Argument;

        public CLTMAPINotification()
        { }
        public CLTMAPINotification(CLTMAPINotificationEvent a_ev, object a_arg)
        {
            Event = a_ev;
            Argument = a_arg;
        }
    }
}
