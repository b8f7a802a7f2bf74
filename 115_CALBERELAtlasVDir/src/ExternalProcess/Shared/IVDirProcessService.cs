/*
 * Callback contract for the admin config process that asks whether the connection is alive.
 */
using System.ServiceModel;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Shared
{
    [ServiceContract()]
    public interface IVDirProcessService
    {
        [OperationContract()]
        bool IsConnectionAlive();
    }
}
