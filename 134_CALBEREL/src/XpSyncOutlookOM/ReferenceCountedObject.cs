using System.Runtime.InteropServices;

namespace CALBEREL.XpSyncOutlookOM
{
    [ComVisible(false)]
    public class ReferenceCountedObject
    {
        public ReferenceCountedObject()
        {
            ExeCOMServer.Instance.Lock();
        }

        /// <summary>
        /// The finalizer closes the shared sync connection before releasing the server lock, so the
        /// server is never unlocked while that connection is still open.
        /// </summary>
        ~ReferenceCountedObject()
        {
            ModSync.CloseConnection();
            ExeCOMServer.Instance.Unlock();
        }

        private static ModSync ModSync => ModSync.Instance;
    }
}
