using System.Runtime.InteropServices;
using System.Threading;

namespace CALBEREL.XpSyncOutlookOM
{
    [ComVisible(false)]
    public class ReferenceCountedObject
    {
        private static int liveInstances;

        public ReferenceCountedObject()
        {
            Interlocked.Increment(ref liveInstances);
            ExeCOMServer.Instance.Lock();
        }

        /// <summary>
        /// The finalizer of the last live instance closes the shared sync connection before
        /// releasing the server lock, so the server is never unlocked while that connection is
        /// still open.
        /// </summary>
        ~ReferenceCountedObject()
        {
            if (Interlocked.Decrement(ref liveInstances) == 0)
            {
                ModSync.CloseConnection();
            }
            ExeCOMServer.Instance.Unlock();
        }

        private static ModSync ModSync => ModSync.Instance;
    }
}
