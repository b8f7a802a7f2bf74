/*
 * Handler shape that matches SearchWorker_SendOnStateChangedEvent: a worker id and its new state.
 */
using CALBEREL.Atlas.VDir.Adapter;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    public delegate void
        ProcessCallback_SendOnStateChangedDelegate(string a_searchWorkerId, VDSearchWorker_State a_state);
}
