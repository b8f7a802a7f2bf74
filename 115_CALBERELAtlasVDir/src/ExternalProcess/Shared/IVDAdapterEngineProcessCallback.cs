/*
 * Callbacks through which the engine process reports adapter state changes and integer
 * notifications, in addition to the inherited search worker callbacks.
 */
using CALBEREL.Atlas.VDir.Adapter;
using System.ServiceModel;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Shared
{
    [ServiceContract()]
    public interface IVDAdapterEngineProcessCallback : IVDSearchWorkerProcessWrapperCallback
    {
        [OperationContract()]
        void ProcessStateChanged(VDAdapterState a_newState, string a_lastErrorMessage);

        [OperationContract()]
        void ProcessNotification(int a_message, string a_messageDescription);
    }
}
