/*
 * Defines the sessionful WCF contract a client uses to manage satellites. Through it the client
 * can look them up by name, by host and port, or by identifier, and can add, remove, modify, start
 * and stop them. It also runs assign and unassign, pushes firewall settings, and lists, deletes,
 * downloads and uploads files. Every operation returns a task of ATOperationResult, and satellites
 * are addressed by the ATGuid that TryAddSatellite and the lookups return. State changes come back
 * on the same session through ISMClientCallbackContract.
 */
namespace CALBEREL.Atlas.Satellite
{
    using System.Collections.Generic;
    using System.ServiceModel;
    using Connection;
    using Satellite.StateMachine;
    using System.Threading.Tasks;

    /// <summary>
    /// SessionMode.Required gives every channel a session, which the duplex callback needs.
    /// ServiceKnownType registers List&lt;SMFileInfo&gt; so the result of GetAllLogFiles can be
    /// serialized.
    /// </summary>
    [ATContract(typeof(ISMClientContract), CallbackContract = typeof(ISMClientCallbackContract)),
    ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(ISMClientCallbackContract)),
    ServiceKnownType(typeof(List<SMFileInfo>)),
    ATWcfShieldExceptions(true, true)]
    public interface ISMClientContract
    {
        #region General

        void Connect();

        /// <summary>
        /// Each Name is the operation name used on the wire. Because it is set explicitly, renaming
        /// the C# method leaves it unchanged, and client and service must use the same string.
        /// </summary>
        [OperationContract(Name = "ISMClientContract.GetSatellitesCount")]
        Task<ATOperationResult<int>> GetSatellitesCount();

        [OperationContract(Name = "ISMClientContract.GetSatelliteByName")]
        Task<ATOperationResult<ATGuid>> GetSatelliteByName(string a_name);

        [OperationContract(Name = "ISMClientContract.GetSatelliteAtHost")]
        Task<ATOperationResult<ATGuid>> GetSatelliteAtHost(string a_host, int a_port);

        [OperationContract(Name = "ISMClientContract.HasSatellite")]
        Task<ATOperationResult<bool>> HasSatellite(ATGuid a_satelliteGuid);

        /// <summary>
        /// The returned ATGuid is the a_satelliteGuid value that the per-satellite operations below
        /// expect.
        /// </summary>
        [OperationContract(Name = "ISMClientContract.TryAddSatellite")]
        Task<ATOperationResult<ATGuid>> TryAddSatellite(string a_name, string a_description, string a_host, int a_port);

        [OperationContract(Name = "ISMClientContract.RemoveSatellite")]
        Task<ATOperationResult> RemoveSatellite(ATGuid a_satelliteGuid);

        [OperationContract(Name = "ISMClientContract.Start")]
        Task<ATOperationResult> Start(ATGuid a_satelliteGuid);

        [OperationContract(Name = "ISMClientContract.Stop")]
        Task<ATOperationResult> Stop(ATGuid a_satelliteGuid);

        [OperationContract(Name = "ISMClientContract.StartAssign")]
        Task<ATOperationResult> StartAssign(ATGuid a_satelliteGuid, string a_rootPassword);

        [OperationContract(Name = "ISMClientContract.StartUnassign")]
        Task<ATOperationResult> StartUnassign(ATGuid a_satelliteGuid);

        [OperationContract(Name = "ISMClientContract.GetSatelliteInfo")]
        Task<ATOperationResult<SMStatefulSatelliteInfo>> GetSatelliteInfo(ATGuid a_satelliteGuid);

        [OperationContract(Name = "ISMClientContract.Modify")]
        Task<ATOperationResult> Modify(ATGuid a_satelliteGuid, string a_newName, string a_newDescription);

        [OperationContract(Name = "ISMClientContract.GetSatellites")]
        Task<ATOperationResult<IEnumerable<ATGuid>>> GetSatellites();

        /// <summary>
        /// a_rtpPortRangeFrom and a_rtpPortRangeTo bound one RTP port range. The interface names
        /// and SIP ports travel as serialized sequences.
        /// </summary>
        [OperationContract(Name = "ISMClientContract.SetFireWall")]
        Task<ATOperationResult> SetFireWall(ATGuid a_satelliteGuid, int a_rtpPortRangeFrom, int a_rtpPortRangeTo, string a_xphoneServerIp,
            IEnumerable<string> a_externalInterfaces, IEnumerable<string> a_internalInterfaces, IEnumerable<int> a_sipPorts);

        /// <summary>
        /// The list element type relies on the ServiceKnownType declared on the contract.
        /// </summary>
        [OperationContract(Name = "ISMClientContract.GetAllLogFiles")]
        Task<ATOperationResult<List<SMFileInfo>>> GetAllLogFiles(ATGuid a_satelliteGuid);

        [OperationContract(Name = "ISMClientContract.DeleteFile")]
        Task<ATOperationResult> DeleteFile(ATGuid a_satelliteGuid, string a_filePath);

        [OperationContract(Name = "ISMClientContract.DeleteLogFiles")]
        Task<ATOperationResult> DeleteLogFiles(ATGuid a_satelliteGuid, bool a_deleteAll);

        [OperationContract(Name = "ISMClientContract.DownloadFile")]
        Task<ATOperationResult<string>> DownloadFile(ATGuid a_satelliteGuid, string a_remotePath);

        [OperationContract(Name = "ISMClientContract.UploadFile")]
        Task<ATOperationResult> UploadFile(ATGuid a_satelliteGuid, string a_localFilePath, string a_remoteFilePath);

        [OperationContract(Name = "ISMClientContract.UpdateSipGatewayLogging")]
        Task<ATOperationResult> UpdateSipGatewayLogging(ATGuid a_satelliteGuid, int a_logLevel, string a_filePath, string a_commandArguments);

        #endregion // General
    }
}
