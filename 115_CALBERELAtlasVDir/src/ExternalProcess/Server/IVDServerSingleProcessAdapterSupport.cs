/*
 * Drives search workers in a separate process, each identified by a string id. Process_Execute
 * starts a worker with a serializable request, user info and worker info. The other Process_ calls
 * cancel a worker, read its error message or index and database durations, and close it. Results
 * and state changes are exposed as the ProcessCallback events, adapter notifications go through
 * Adapter_NotificationEvent, and index results arrive through ProcessCallback_OnNewIndexResult.
 */
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Security;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    public interface IVDServerSingleProcessAdapterSupport
    {
        event ProcessCallback_SendOnNewResultDelegate ProcessCallbackEvent_SendOnNewResult;
        event ProcessCallback_SendOnStateChangedDelegate ProcessCallbackEvent_SendOnStateChanged;
        event ProcessCallback_OnNewResultDelegate ProcessCallbackEvent_OnNewResult;

        int Process_Execute(
                    string a_searchWorkerId,
                    RfcSearchRequestSerializable a_searchRequest,
                    object a_userInfo,
                    object a_workerInfo);

        void Process_CancelOperation(string a_searchWorkerId);
        string Process_GetErrorMsg(string a_searchWorkerId);
        double Process_GetDurationIndex(string a_searchWorkerId);
        double Process_GetDurationDb(string a_searchWorkerId);
        void Process_CloseWorker(string a_searchWorkerId);

        // creates a principals for the use in the search thread processes
        VDPrincipal CreateNewPrincipalForSearch(VDPrincipal a_principalBase);
        event SingleProcessAdapterNotificationDelegate Adapter_NotificationEvent;
        bool ProcessCallback_OnNewIndexResult(RfcSearchResultEntry a_resultEntry);
     }
}
