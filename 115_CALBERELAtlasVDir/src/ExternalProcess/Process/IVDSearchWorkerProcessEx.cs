/*
 * Adds a state-change event whose handler receives the a_notifyServer flag along with the worker
 * and its new state.
 */
using System;
using CALBEREL.Atlas.VDir.Adapter;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Process
{
    public delegate void VDSearchWorkerProcessEx_StateChangeDelegate(IVDSearchWorkerProcess a_worker, VDSearchWorker_State a_state, Boolean a_notifyServer);

    public interface IVDSearchWorkerProcessEx : IVDSearchWorkerProcess
    {
        event VDSearchWorkerProcessEx_StateChangeDelegate OnStateChangeEx;
    }

}
