/*
 * WCF session contract for an adapter configuration process; the service calls the client back
 * through IVDirProcessService and inherits the alive and log-change operations. Configuration can
 * be sent either as a VDAdapterSerial object or as bytes that are already serialized.
 */
using System.ServiceModel;
using CALBEREL.Atlas.ExternalProcess.Shared;
using CALBEREL.Atlas.VDir.Adapter;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Shared
{
    [ServiceContract(
            SessionMode = SessionMode.Required,
            CallbackContract = typeof(IVDirProcessService))]
    public interface IVDAdapterAdminConfigProcess : IATIsAlive, IATReportLogDataChanged
    {
        [OperationContract(IsInitiating = true, IsOneWay = false)]
        [FaultContract(typeof(VDFaultContract))]
        void Initialize(VDAdapterAdminConfigProcessInitData a_initData);

        [OperationContract()]
        [FaultContract(typeof(VDFaultContract))]
        void SetConfiguration(VDAdapterSerial a_configuration);

        [OperationContract()]
        [FaultContract(typeof(VDFaultContract))]
        void SetConfigurationBytes(byte[] a_configurationSerialized);

        [OperationContract()]
        [FaultContract(typeof(VDFaultContract))]
        bool InitializeSourceDataConnection(string a_mappingKey);

        /// <summary>
        /// One-way and terminating: the session ends after this call, and the caller receives no
        /// reply, which is why no fault contract can be declared.
        /// </summary>
        [OperationContract(IsTerminating = true, IsOneWay = true)]
        void Deinitialize();

        [OperationContract(IsTerminating = true, IsOneWay = true)]
        void CloseProcess();
    }
}
