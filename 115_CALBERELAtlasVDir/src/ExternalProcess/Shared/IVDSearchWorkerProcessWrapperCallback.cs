/*
 * Callbacks from a worker process to its caller: serialized results and state changes for each
 * worker id, and index results for each search job.
 */
using System.ServiceModel;
using CALBEREL.Atlas.VDir.Adapter;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Shared
{
    [ServiceContract()]
    public interface IVDSearchWorkerProcessWrapperCallback
    {
        /// <summary>
        /// Two-way, so the worker process waits until the caller has handled each result.
        /// </summary>
        [OperationContract(IsOneWay = false)]
        void SearchWorker_SendOnNewResultEvent(string a_searchWorkerId, byte[] a_resultEntry);

        [OperationContract(IsOneWay = false)]
        void SearchWorker_SendOnStateChangedEvent(string a_searchWorkerId, VDSearchWorker_State a_state);

        // indexer callback on new result
        [OperationContract(IsOneWay = false)]
        int OnNewResultCallback(string a_searchjobId, int a_searchJobState, byte[] a_resultEntry);
    }
}
