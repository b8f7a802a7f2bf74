using System.Threading;

namespace CALBEREL.Office365.ClientSync.Calendar
{
    /// <summary>
    /// Shutdown signal of the sync process: the service and the command line host signal it when
    /// the sync ends or fails to start; the hosting loops wait for it.
    /// </summary>
    public class Office365CalendarProcessHelper
    {
        public static Office365CalendarProcessHelper Instance { get; } = new Office365CalendarProcessHelper();

        public EventWaitHandle ShutdownEvent { get; } = new ManualResetEvent(false);

        public void SignalShutdown()
        {
            ShutdownEvent.Set();
        }

        public bool IsShutdownSignalled(int a_millisecondsTimeout)
        {
            return ShutdownEvent.WaitOne(a_millisecondsTimeout);
        }
    }
}
