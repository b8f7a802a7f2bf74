/*
 * WCF session contract that runs search workers in another process; the caller names each worker
 * with a string id, and results and state changes arrive through
 * IVDSearchWorkerProcessWrapperCallback. Every operation is two-way, so the caller blocks until
 * each call completes.
 */
using System.ServiceModel;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Shared
{
    [ServiceContract(
        SessionMode = SessionMode.Required,
        CallbackContract = typeof(IVDSearchWorkerProcessWrapperCallback))]
    public interface IVDSearchWorkerProcessWrapper
    {
        /// <summary>
        /// a_userInfo and a_workerInfo are typed as object, so any concrete type sent in them must
        /// be known to the serializer; VDIndexUserInfoCSPA is listed on the attribute.
        /// </summary>
        [OperationContract(IsInitiating = true, IsOneWay = false)]
        [ATWcfDataContractFormat(new[] { typeof(VDIndexUserInfoCSPA)})]
        void SearchWorker_Execute(
                    string a_searchWorkerId, 
                    RfcSearchRequestSerializable a_searchRequest, 
                    object a_userInfo,
                    object a_workerInfo);
      
        [OperationContract(IsOneWay = false)]
        void SearchWorker_CancelOperation(string a_searchWorkerId);

        [OperationContract(IsOneWay = false)]
        string SearchWorker_GetErrorMsg(string a_searchWorkerId);

        [OperationContract(IsOneWay = false)]
        double SearchWorker_GetDurationIndex(string a_searchWorkerId);

        [OperationContract(IsOneWay = false)]
        double SearchWorker_GetDurationDb(string a_searchWorkerId);

        [OperationContract(IsOneWay = false)]
        void SearchWorker_CloseWorker(string a_searchWorkerId);
    }
}
