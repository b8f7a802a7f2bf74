/*
 * WCF session contract for an adapter engine process. On top of the search worker operations it
 * inherits, it adds activation, a database liveness check, error reporting, dial parameter updates
 * and integer notifications, and it calls back through IVDAdapterEngineProcessCallback. The
 * ServiceKnownType attributes register schema and resource types so the serializer accepts them in
 * messages.
 */
using System.ServiceModel;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ExternalProcess.Shared;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Shared
{
    [ServiceContract(
            SessionMode = SessionMode.Required,
            CallbackContract = typeof(IVDAdapterEngineProcessCallback))]
    [ServiceKnownType(typeof(AttributeType))]
    [ServiceKnownType(typeof(AttributeFlags))]
    [ServiceKnownType(typeof(VDConfigSchemaAttribute))]
    [ServiceKnownType(typeof(CALBEREL.Atlas.Resource.ATResourceString))]
    public interface IVDAdapterEngineProcess : IATIsAlive, IVDSearchWorkerProcessWrapper, IATReportLogDataChanged
    {
        [OperationContract(IsInitiating = true)]
        [FaultContract(typeof(VDFaultContract))]
        void Activate(VDAdapterEngineProcessInitData a_initData);

        /// <summary>
        /// Terminating but two-way, so the caller waits for this call to complete before the
        /// session closes.
        /// </summary>
        [OperationContract(IsTerminating = true, IsOneWay = false)]
        void Deactivate();

        [OperationContract(IsOneWay = false)]
        [FaultContract(typeof(VDFaultContract))]
        bool IsDatabaseConnectionAlive();

        [OperationContract(IsOneWay = false)]
        string GetLastError();

        [OperationContract(IsOneWay = true)]
        void UpdateDialParameter(ATTDialParamObjectSerialWrapper a_dialParam);

        [OperationContract(IsOneWay = false)]
        int Notify(int a_message, string a_messageDetail);
    }
}
