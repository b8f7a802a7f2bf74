using CALBEREL.XpSyncNotesDotNet.COM_Server;
using System.Runtime.InteropServices;

namespace CALBEREL.XpSyncNotesDotNet
{
    /// <summary>
    /// Ties the server's lock count to object lifetime. Each construction locks and finalization
    /// unlocks. The unlock therefore waits for garbage collection, not for the COM release.
    /// </summary>
    [ComVisible(false)]
    public class ReferenceCountedObject
    {
        public ReferenceCountedObject()
        {
            //increment the lock count only when a non-static object is created
            ExeCOMServer.Instance.Lock();
        }

        ~ReferenceCountedObject()
        {
            ExeCOMServer.Instance.Unlock();
        }
    }
}
