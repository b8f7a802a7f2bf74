/*
 * Gives application code a client for the satellite-management service. The constructor builds an
 * ATContractWrapper around ISMClientContract from the given Unity container and registers this
 * object as its callback target. Each public operation forwards its arguments unchanged to the
 * wrapper's Interface and returns that call's result. State changes pushed by the service surface
 * as the OnSatelliteStateChanged event. Dispose releases the wrapper and sets it to null, so no
 * member that reads the wrapper may be used afterwards.
 */
namespace CALBEREL.Atlas.Satellite
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using CALBEREL.Atlas.Connection;
    using CALBEREL.Atlas.Satellite.StateMachine;
    using Unity;
    using System.Threading.Tasks;

    public class SMClient : IDisposable, ISMClientCallbackContract
    {
        /// <summary>
        /// Set in the constructor and set to null by Dispose. IsConnected, UserLanguage and every
        /// operation dereference it, so they must not be called after Dispose.
        /// </summary>
        private ATContractWrapper<ISMClientContract, ISMClientCallbackContract> m_service;
        /// <summary>
        /// Makes Dispose idempotent: a second call returns at once.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Event that is fired when the state of a satellite changes.
        /// </summary>
        public event EventHandler<StateChangedEventArgs> OnSatelliteStateChanged;

        /// <summary>
        /// Flag indicating if the service connection is established.
        /// </summary>
        public bool IsConnected => m_service.IsConnected;

        /// <summary>
        /// The user language.
        /// </summary>
        public CultureInfo UserLanguage => m_service.UserLanguage;

        /// <summary>
        /// After construction the wrapper exists, but nothing here opens the connection;
        /// IsConnected reports its state.
        /// </summary>
        public SMClient(IUnityContainer a_unity)
        {
            // Passing this as the callback object routes the service's SatelliteStateChanged calls
            // to the method below.
            m_service = ATContractWrapper<ISMClientContract, ISMClientCallbackContract>.Create(a_unity, this);
            // Set right after creation, so it applies before any operation goes through Interface.
            m_service.AutoThrowInterfaceError = true;
        }

        #region Methods

        /// <summary>
        /// In the async forwarding methods, an exception thrown by the proxy call is placed in the
        /// returned task and surfaces only when the caller awaits it.
        /// </summary>
        public async Task<ATOperationResult<int>> GetSatellitesCount()
        {
            return await m_service.Interface.GetSatellitesCount();
        }

        public async Task<ATOperationResult<ATGuid>> GetSatelliteByName(string a_name)
        {
            return await m_service.Interface.GetSatelliteByName(a_name);
        }

        public async Task<ATOperationResult<ATGuid>> GetSatelliteAtHost(string a_host, int a_port)
        {
            return await m_service.Interface.GetSatelliteAtHost(a_host, a_port);
        }

        public async Task<ATOperationResult<bool>> HasSatellite(ATGuid a_satelliteGuid)
        {
            return await m_service.Interface.HasSatellite(a_satelliteGuid);
        }

        public async Task<ATOperationResult<ATGuid>> TryAddSatellite(string a_name, string a_description, string a_host, int a_port)
        {
            return await m_service.Interface.TryAddSatellite(a_name, a_description, a_host, a_port);
        }

        public async Task<ATOperationResult> RemoveSatellite(ATGuid a_satelliteGuid)
        {
            return await m_service.Interface.RemoveSatellite(a_satelliteGuid);
        }

        /// <summary>
        /// Start and Stop return the proxy's task directly without async. An exception thrown while
        /// starting the call reaches the caller immediately instead of through the task, while the
        /// result is otherwise the same.
        /// </summary>
        public Task<ATOperationResult> Start(ATGuid a_satelliteGuid)
        {
            return m_service.Interface.Start(a_satelliteGuid);
        }

        public Task<ATOperationResult> Stop(ATGuid a_satelliteGuid)
        {
            return m_service.Interface.Stop(a_satelliteGuid);
        }

        public async Task<ATOperationResult> StartAssign(ATGuid a_satelliteGuid, string a_rootPassword)
        {
            return await m_service.Interface.StartAssign(a_satelliteGuid, a_rootPassword);
        }

        public async Task<ATOperationResult> StartUnassign(ATGuid a_satelliteGuid)
        {
            return await m_service.Interface.StartUnassign(a_satelliteGuid);
        }

        public async Task<ATOperationResult<SMStatefulSatelliteInfo>> GetSatelliteInfo(ATGuid a_satelliteGuid)
        {
            return await m_service.Interface.GetSatelliteInfo(a_satelliteGuid);
        }

        public async Task<ATOperationResult> Modify(ATGuid a_satelliteGuid, string a_name, string a_description)
        {
            return await m_service.Interface.Modify(a_satelliteGuid, a_name, a_description);
        }

        public async Task<ATOperationResult<IEnumerable<ATGuid>>> GetSatellites()
        {
            return await m_service.Interface.GetSatellites();
        }

        public async Task<ATOperationResult> SetFireWall(ATGuid a_satelliteGuid,
            int a_rtpPortFrom, int a_rtpPortTo, string a_xphoneServerIp,
            IEnumerable<string> a_externalInterfaces, IEnumerable<string> a_internalInterfaces, IEnumerable<int> a_sipPorts)
        {
            return await m_service.Interface.SetFireWall(a_satelliteGuid, a_rtpPortFrom, a_rtpPortTo, 
                a_xphoneServerIp, a_externalInterfaces, a_internalInterfaces, a_sipPorts);
        }

        public async Task<ATOperationResult<List<SMFileInfo>>> GetAllLogFiles(ATGuid a_satelliteGuid)
        {
            return await m_service.Interface.GetAllLogFiles(a_satelliteGuid);
        }

        public async Task<ATOperationResult> DeleteFile(ATGuid a_satelliteGuid, string a_filePath)
        {
            return await m_service.Interface.DeleteFile(a_satelliteGuid, a_filePath);
        }

        public async Task<ATOperationResult> DeleteLogFiles(ATGuid a_satelliteGuid, bool a_deleteAll)
        {
            return await m_service.Interface.DeleteLogFiles(a_satelliteGuid, a_deleteAll);
        }

        public async Task<ATOperationResult<string>> DownloadFile(ATGuid a_satelliteGuid, string a_remotePath)
        {
            return await m_service.Interface.DownloadFile(a_satelliteGuid, a_remotePath);
        }

        public async Task<ATOperationResult> UploadFile(ATGuid a_satelliteGuid, string a_localFilePath, string a_remoteFilePath)
        {
            return await m_service.Interface.UploadFile(a_satelliteGuid, a_localFilePath, a_remoteFilePath);
        }

        public async Task<ATOperationResult> UpdateSipGatewayLogging(ATGuid a_satelliteGuid, int a_logLevel, string a_filePath, string a_commandArguments)
        {
            return await m_service.Interface.UpdateSipGatewayLogging(a_satelliteGuid, a_logLevel, a_filePath, a_commandArguments);
        }

        #endregion

        #region ISMClientCallbackContract implementation

        /// <summary>
        /// Runs on the callback path for every state change of any satellite on this session.
        /// a_guid identifies the satellite, and a_args holds the old state, the new state and a
        /// message.
        /// </summary>
        public void SatelliteStateChanged(ATGuid a_guid, StateChangedEventArgs a_args)
        {
            // The delegate, the guid and the args go to ATCSServices.SaveInvoke rather than the
            // event being invoked here directly.
            ATCSServices.SaveInvoke(OnSatelliteStateChanged, a_guid, a_args);
        }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// a_disposing is true from Dispose() and false from the finalizer. Only the explicit path
        /// touches m_service, because during finalization that managed object may already have been
        /// finalized.
        /// </summary>
        private void Dispose(bool a_disposing)
        {
            if (m_disposed)
            {
                return;
            }

            if (a_disposing)
            {
                m_service.Dispose();
                // Clearing the reference drops the wrapper and makes any later use fail at the
                // first dereference.
                m_service = null;
            }

            // Set on both paths, so a finalizer running after a disposal, or a repeated Dispose,
            // does nothing.
            m_disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            // The wrapper is already released, so the finalizer is suppressed and never runs for
            // an explicitly disposed client.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Reached only when Dispose was never called. It merely marks the object disposed.
        /// </summary>
        ~SMClient()
        {
            Dispose(false);
        }

        #endregion
    }
}
