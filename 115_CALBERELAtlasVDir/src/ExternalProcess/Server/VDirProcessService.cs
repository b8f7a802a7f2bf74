/*
 * Implements IVDirProcessService with a liveness check that always answers true; reaching the
 * method at all is what shows the connection works.
 */
using CALBEREL.Atlas.VDir.ExternalProcess.Shared;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    public class VDirProcessService : IVDirProcessService
    {
        //-----------------------------------------------------------------------
        public bool IsConnectionAlive()
        //-----------------------------------------------------------------------
        {
            return true;
        }
    }
}
