/*
 * Server-side view of search workers: a wrapper connection to the worker process, events that
 * forward serialized results and state changes by worker id, a factory for search principals, and
 * a process alive monitor.
 */
using CALBEREL.Atlas.VDir.ExternalProcess.Shared;
using CALBEREL.Atlas.VDir.Security;
using CALBEREL.Atlas.ExternalProcess.Server;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    public interface IVDAdapterSearchWorkerServerSupport
    {
        IVDSearchWorkerProcessWrapper SearchWorkerConnection { get; }
        event ProcessCallback_SendOnNewResultDelegate SearchWorker_SendOnNewResultEvent;
        event ProcessCallback_SendOnStateChangedDelegate SearchWorker_SendOnStateChangedEvent;
        VDPrincipal CreateNewPrincipalForSearch(VDPrincipal a_principalBase);

        ATProcessAliveMonitor AliveMonitor { get; }

    }
}
