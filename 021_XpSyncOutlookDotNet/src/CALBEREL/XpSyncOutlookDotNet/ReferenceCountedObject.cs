using System.Runtime.InteropServices;

namespace CALBEREL.XpSyncOutlookDotNet
{
    /*
     * Keeps the COM server alive as long as instances exist
     */
    [ComVisible(false)]
    public class ReferenceCountedObject
    {
        public ReferenceCountedObject()
        {
            // Every instance holds a server lock from construction until finalization.
            ExeCOMServer.Instance.Lock();
        }

        ~ReferenceCountedObject()
        {
            // This runs on the finalizer thread and closes the connector shared through ModSync,
            // not one owned by this instance.
            if (ModSync.ClientConnector != null)
            {
                ModSync.ClientConnector.Close();
            }
            ExeCOMServer.Instance.Unlock();
        }
    }
}
