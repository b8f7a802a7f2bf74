/*
 * Combines the worker-wrapper callbacks with a way to get a process search worker from an opaque
 * worker info object.
 */
namespace CALBEREL.Atlas.VDir.ExternalProcess.Process
{
    internal interface IVDAdapterSearchWorkerProcessSupport : Shared.IVDSearchWorkerProcessWrapperCallback
    {
        IVDSearchWorkerProcess GetSearchWorker(object a_workerInfo);
    }
}
