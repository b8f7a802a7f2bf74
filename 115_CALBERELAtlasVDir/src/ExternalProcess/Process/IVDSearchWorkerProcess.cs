/*
 * Declares a search worker that runs in a separate process and is identified by a settable string
 * id. Unlike IVDSearchWorker, whose Execute takes a list of requests, each Execute call here takes
 * a single RfcSearchRequest. Results are reported through two events, one carrying
 * RfcSearchResultEntry objects and one carrying serialized bytes.
 */
using System;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Process
{
    public delegate void VDSearchWorkerProc_NewResultDelegate(IVDSearchWorkerProcess a_worker, RfcSearchResultEntry a_resultEntry);
    public delegate void VDSearchWorkerProc_NewSerializedResultDelegate(IVDSearchWorkerProcess a_worker, byte[] a_resultEntry);
    public delegate void VDSearchWorkerProc_StateDelegate(IVDSearchWorkerProcess a_worker, VDSearchWorker_State a_state);

    public interface IVDSearchWorkerProcess
    {
        String SearchWorkerId { get; set; }
        VDSearchWorker_State State { get; }
        void Execute(RfcSearchRequest a_request);
        void CancelOperation();
        string GetErrorMsg();
        double DurationIndex { get; }
        double DurationDB { get; }

        /// <summary>
        /// UserInfo is write-only here, while IVDSearchWorkerSingleProcess can also read it.
        /// </summary>
        object UserInfo { set; }
        event VDSearchWorkerProc_NewResultDelegate OnNewResult;
        event VDSearchWorkerProc_NewSerializedResultDelegate OnNewSerializedResult;
        event VDSearchWorkerProc_StateDelegate OnStateChange;
    }

}
