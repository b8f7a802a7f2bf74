using System.Runtime.InteropServices;
using System.Threading;

namespace CALBEREL.XpSyncOutlookDotNet
{
    /*
     * Keeps the COM server alive as long as instances exist
     */
    [ComVisible(false)]
    public class ReferenceCountedObject
    {
        private static int liveInstances;

        public ReferenceCountedObject()
        {
            // Every instance holds a server lock from construction until finalization.
            Interlocked.Increment(ref liveInstances);
            ExeCOMServer.Instance.Lock();
        }

        ~ReferenceCountedObject()
        {
            // This runs on the finalizer thread; the connector shared through ModSync, not one
            // owned by this instance, is closed only when the last instance is finalized.
            if (Interlocked.Decrement(ref liveInstances) == 0 && ModSync.ClientConnector != null)
            {
                ModSync.ClientConnector.Close();
            }
            ExeCOMServer.Instance.Unlock();
        }
    }
}
