/*
 * Serves as a configuration front end for a single virtual directory. The constructor configures
 * and activates the shared engine, and AddVDir creates the one VDir and its adapter proxy cache.
 * Later calls pass adapter creation, saving, activation and removal to the engine and keep adapter
 * files on disk in step. Every adapter state change raised by the proxy cache goes through one
 * handler, which logs it, forwards it to OnAdapterChanged, writes adapter XML when a scan finishes
 * or an adapter turns active, deletes index data when a queued removal is confirmed, and raises
 * OnAdaptersChanged for active, deactivated or initializing states. AddVDir must run first,
 * because the VDir and proxy-cache fields start out null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.Security;

namespace CALBEREL.Atlas.VDir
{
    using DirectorySearchClient;

    internal class VDClientConfigProxy : IVDClientProcessConfig
    {
        /// <summary>
        /// Starts as the VDEngine singleton. The constructor configures and activates that
        /// instance, so anything assigned later through VdEngine replaces it only after that has
        /// happened.
        /// </summary>
        private IVDEngine _vdEngine = VDEngine.Instance;

        /// <summary>
        /// Null until AddVDir runs.
        /// </summary>
        private VDDirectorySerial _vdDirectorySerial;

        /// <summary>
        /// Null until AddVDir runs. CheckInitializedVDirAndThrowException guards against this for
        /// the methods that call it.
        /// </summary>
        private VirtualDirectory _vDir;

        /// <summary>
        /// Caches adapter proxies for the current VDir and raises the state events handled below.
        /// Null until AddVDir runs.
        /// </summary>
        private AdapterProxies _adapterProxies;

        /// <summary>
        /// Holds ids queued by RemoveAdapter. Each Uninitialized state event takes any one entry,
        /// so removals are paired with notifications by count, not by matching id.
        /// </summary>
        private readonly BlockingCollection<ATGuid> _removedAdapterIds = new BlockingCollection<ATGuid>();

        internal IVDEngine VdEngine
        {
            get { return _vdEngine; }
            set { _vdEngine = value; }
        }

        /// <summary>
        /// Setting this replaces only the VDir object; the serial and the proxy cache stay as they
        /// were.
        /// </summary>
        public VirtualDirectory VDir
        {
            get { return _vDir; }
            set { _vDir = value; }
        }

        /// <summary>
        /// Raised with empty EventArgs whenever an adapter reaches the Active, Deactivated or
        /// Initializing state.
        /// </summary>
        public event EventHandler<EventArgs> OnAdaptersChanged;
        /// <summary>
        /// Receives every adapter state change unchanged, before any persistence work is done.
        /// </summary>
        public event EventHandler<AdapterStateInfo> OnAdapterChanged;

        public VDClientConfigProxy()
        {
            // Configuration begins before Activate, so the engine is running before any VDir is
            // added to it.
            _vdEngine.BeginConfiguration(ATProductCALBEREL.UC, VDLicensedMode.Basic, 200);
            _vdEngine.Activate();
        }

        public IReadOnlyList<AdapterStateInfo> GetAdapterStateInfos()
        {
            // Requires AddVDir to have run first, since the proxy cache is null before that.
            return _adapterProxies.GetAdapterStateInfos();
        }

        public AdapterStateInfo GetAdapterStateInfo(ATGuid vdirId, ATGuid adapterId)
        {
            // The lookup uses only adapterId; vdirId is not consulted.
            return _adapterProxies.GetAdapterStateInfo(adapterId);
        }

        public ATGuid AddVDir(string name)
        {
            // A second call replaces the serial, the VDir and the proxy cache, and every other
            // method then works only on the newest VDir.
            _vdDirectorySerial = new VDDirectorySerial(name);
            _vDir = new VirtualDirectory(_vdDirectorySerial);
            _adapterProxies = new AdapterProxies(_vDir.Guid);
            // The state handler is attached before the serial is registered with the engine.
            _adapterProxies.OnAdapterChanged += _adapterProxies_OnAdapterChanged;
            _vdEngine.AddVDir(_vdDirectorySerial);
            return _vDir.Guid;
        }

        /// <summary>
        /// Runs for every adapter state event in this order: log, forward to subscribers, persist
        /// the config, clean up a removal, then notify. An exception in the guarded part is logged
        /// and swallowed, so a failed disk write also skips the removal and notification steps for
        /// that same event.
        /// </summary>
        private void _adapterProxies_OnAdapterChanged(object sender, AdapterStateInfo stateInfo)
        {
            LogAdapterStateInfos(stateInfo);
			NotifyAdressBookViewModelAboutAdapterChange(stateInfo);
			try
            {
                // Either case triggers a write. Example: WasLastScanSuccessful = true with
                // IsIndexRunning = false counts as a finished scan, and State = Active alone is
                // also enough.
                if (IsIndexScanFinished(stateInfo) || IsAdapterActivated(stateInfo))
                {
                    // GetAdapter may load the adapter from the engine into the cache. The as-cast
                    // gives null for any other proxy type, and the write below would then fail
                    // inside this try.
                    var adapterProxy = GetAdapter(_vDir.Guid, stateInfo.AdapterId) as VDClientProcessAdapterAdminConfigProxy;
                    WriteXmlAdapterConfigToHardDisc(adapterProxy);
                }

                if (IsAdapterRemoved(stateInfo))
                {
                    // The index directory is deleted before the proxy is dropped from the cache.
                    ConfigFileServices.RemoveLuceneIndexDirectory(stateInfo.AdapterId);
                    _adapterProxies.Remove(stateInfo.AdapterId);
                }

				if (IsContactLibraryNotificationRequired(stateInfo))
				{
					NotifyContactLibraryAboutAdapterChange();
				}
            }
            catch (Exception e)
            {
                Log.Common.ERROR(e);
            }
        }

		private void NotifyAdressBookViewModelAboutAdapterChange(AdapterStateInfo stateInfo)
		{
			try
			{
				// Copying the event to a local first means an unsubscribe between the null check
				// and the call cannot leave a null delegate to invoke.
				var handler = OnAdapterChanged;
				if (handler != null)
				{
					// Returning here skips the info line, which is logged only when nobody
					// subscribes.
					handler(this, stateInfo);
					return;
				}

				Log.Common.INFO("AdressbookViewModel does not observe OnAdapterChanged");
			}
			catch (Exception e)
			{
				// Exceptions from subscribers are logged here and never reach the state handler,
				// so persistence still runs.
				Log.Common.ERROR(e);
			}
		}

        private void LogAdapterStateInfos(AdapterStateInfo stateInfo)
        {
            // Example result: "OnAdapterChanged - AdapterId: <id>" followed by lines such as "->
            // State: 'Active'". Fields without a value are left out.
            StringBuilder msg = new StringBuilder("OnAdapterChanged - AdapterId: ");
            msg.Append(stateInfo.AdapterId);
            AppendInfoIfExists(stateInfo.State, msg, "State");
            AppendInfoIfExists(stateInfo.IsIndexRunning, msg, "IsIndexRunning");
            AppendInfoIfExists(stateInfo.LastIndexUpdate, msg, "LastIndexUpdate");
            AppendInfoIfExists(stateInfo.WasLastScanSuccessful, msg, "WasLastScanSuccessful");
            Log.Common.INFO(msg);
        }

        /// <summary>
        /// One generic helper covers all the nullable value-type fields of the state info. A field
        /// with no value adds nothing to the message.
        /// </summary>
        private void AppendInfoIfExists<T>(T? optionalValue, StringBuilder msg, string description) where T : struct
        {
            if (!optionalValue.HasValue)
                return;

            msg.AppendLine();
            msg.AppendFormat("-> {0}: '{1}'", description, optionalValue.Value);
        }

        private bool IsIndexScanFinished(AdapterStateInfo stateInfo)
        {
            // All four parts must hold. Example: successful = true with running = true gives false
            // because the scan is still running, and a null in either field also gives false.
            return stateInfo.WasLastScanSuccessful != null && stateInfo.WasLastScanSuccessful.Value && stateInfo.IsIndexRunning != null && !stateInfo.IsIndexRunning.Value;
        }

        private bool IsAdapterActivated(AdapterStateInfo stateInfo)
        {
            // A missing state counts as not activated.
            return stateInfo.State.HasValue && stateInfo.State.Value == VDAdapterState.Active;
        }

        private void WriteXmlAdapterConfigToHardDisc(VDClientProcessAdapterAdminConfigProxy adapterProxy)
        {
            // The adapter's XML passes through ModifyAdapterStateToCheckIndex before it is written
            // under the adapter guid. The success flag is only logged, so a failed write does not
            // throw here.
            bool success = ConfigFileServices.WriteAdapterConfig(ConfigFileServices.ModifyAdapterStateToCheckIndex(adapterProxy.GetAdapterConfigXml()), adapterProxy.Guid);
            Log.Common.INFO("WriteXmlAdapterConfigToHardDisc - Adapter: '{0}' - Succeeded: '{1}'", adapterProxy.Guid, success);
        }

        private bool IsAdapterRemoved(AdapterStateInfo stateInfo)
        {
            // Short-circuiting means TryTake runs only for Uninitialized states, so other states
            // never use up queued ids. TryTake does not block and returns false when the queue is
            // empty. Example: two RemoveAdapter calls queue two ids, and the next two
            // Uninitialized events each take one.
            return stateInfo.State.HasValue && stateInfo.State.Value == VDAdapterState.Unitialized && _removedAdapterIds.TryTake(out var _);
        }

        private bool IsContactLibraryNotificationRequired(AdapterStateInfo info)
        {
            // A missing state never triggers a notification; of the known states, only the three
            // checked below do.
            if (!info.State.HasValue)
			{
				return false;
			}
			if (info.State.Value == VDAdapterState.Active)
			{
				return true;
			}
			if (info.State.Value == VDAdapterState.Deactivated)
			{
				return true;
			}
			if (info.State.Value == VDAdapterState.Initializing)
			{
				return true;
			}

			return false;
        }

        private void NotifyContactLibraryAboutAdapterChange()
        {
            try
            {
                var handler = OnAdaptersChanged;
                if (handler != null)
                {
                    // A new EventArgs instance is created for each notification, and exceptions
                    // from subscribers are caught below.
                    handler(this, new EventArgs());
                    return;
                }

                Log.Common.INFO("VDClientConfigProxy can not notify VDClientVDirConfiguration about AdapterChange. Observer is missing.");
            }
            catch (Exception e)
            {
                Log.Common.ERROR(e);
            }
        }

        #region IVDConfig implementation

        public void RemoveVDir(ATGuid vdirId)
        {
            throw new NotImplementedException();
        }

        public ATGuidCollection GetVDirGuids()
        {
            // The result always holds exactly one guid, the current VDir's, and needs AddVDir to
            // have run.
            var guids = new ATGuidCollection();
            guids.Add(_vDir.Guid);
            return guids;
        }

        public StringCollection GetVDirNames()
        {
            // A one-element collection holding the current VDir's name.
            return new StringCollection {_vDir.Name};
        }

        public ATGuid GetVDirGuid(string name)
        {
            // Null or empty names are rejected before the initialization check, so they get this
            // exception even when no VDir exists yet.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("Argument 'name' is null or empty.");
            }

            CheckInitializedVDirAndThrowException();
            // Uses ordinal, case-sensitive string comparison, so a name that differs only in case
            // is not found.
            if (_vDir.Name != name)
            {
                throw new ArgumentOutOfRangeException("No matching VDir found.");
            }

            return _vDir.Guid;
        }

        private void CheckInitializedVDirAndThrowException()
        {
            if (_vDir == null)
            {
                throw new InvalidOperationException("VDir is not initialized.");
            }
        }

        public string GetVDirName(ATGuid vdirId)
        {
            // The initialization check must come first so that the guid comparison does not
            // dereference a null VDir.
            CheckInitializedVDirAndThrowException();
            CheckExistingVDirAndThrowException(vdirId);

            return _vDir.Name;
        }

        private void CheckExistingVDirAndThrowException(ATGuid vdirId)
        {
            if (_vDir.Guid != vdirId)
            {
                throw new ArgumentOutOfRangeException("No matching VDir found");
            }
        }

        private void CheckExistingAdapterAndThrowException(ATGuid vdirId, ATGuid adapterId)
        {
            // Checks the engine's adapter list for the VDir, not the local proxy cache.
            var adapterGuids = _vdEngine.GetAdapterGuids(vdirId);

            if (!adapterGuids.Contains(adapterId))
            {
                throw new ArgumentOutOfRangeException("No matching Adapter found");
            }
        }

        public void ActivateAdapter(VDAdapterSerial adapterSerial)
        {
            // An empty guid is replaced with a new one on the passed serial itself, so the
            // caller's object carries the id afterward.
            if (adapterSerial.Guid.Guid == Guid.Empty)
                adapterSerial.Guid = ATGuid.NewGuid();
            _vdEngine.CreateAdapter(_vDir.Guid, adapterSerial);
            // The adapter is read back from the engine by guid and added to the proxy cache. This
            // overload has no VDir initialization check.
            var adapter = (VDAdapterBase)_vdEngine.GetAdapter(_vDir.Guid, adapterSerial.Guid);
            _adapterProxies.Add((IVDAdapterAdmin)adapter);
        }

        public ATGuid CreateAdapter(ATGuid vdGuid, string type)
        {
            CheckInitializedVDirAndThrowException();
            // Creates a config-only adapter in the engine. The cache wraps it, and the id returned
            // by Add goes back to the caller.
            IVDAdapterConfig adapterConfig = _vdEngine.CreateAdapterConfig(vdGuid, type);
            return _adapterProxies.Add(adapterConfig);
        }

        public void SaveAdapter(ATGuid vdirId, ATGuid adapterId)
        {
            CheckInitializedVDirAndThrowException();
            CheckExistingVDirAndThrowException(vdirId);
            try
            {
                // Exceptions from the VDir checks above reach the caller, while any failure from
                // here on is only logged.
                var adapter = GetAdapter(vdirId, adapterId) as VDClientProcessAdapterAdminConfigProxy;
                // A proxy that already has a runtime adapter is modified through its config
                // object. Otherwise a runtime adapter is created from the config.
                if (IsModifyExistingAdapter(adapter))
                {
                    var configAdapter = adapter.GetAdapterConfig() as IVDAdapterConfig;
                    configAdapter.ModifyAdapter();
                    Log.Common.INFO("Modify adapter '{0}' - '{1}'", adapter.Name, adapter.Guid);
                }
                else
                {
                    CreateRuntimeAdapter(adapter);
                    // Dropping the config proxy after creation means the next GetAdapter call
                    // loads a fresh one from the engine.
                    _adapterProxies.Remove(adapterId);
                    Log.Common.INFO("New adapter created '{0}' - '{1}'", adapter.Name, adapter.Guid);
                }
            }
            catch (Exception e)
            {
                Log.Common.ERROR(e);
            }
        }

        private bool IsModifyExistingAdapter(VDClientProcessAdapterAdminConfigProxy adapter)
        {
            return adapter.HasRuntimeAdapter;
        }

        private void CreateRuntimeAdapter(VDClientProcessAdapterAdminConfigProxy adapter)
        {
            // The serial comes from the proxy's config adapter. The engine builds the runtime
            // adapter, which is attached to the cached proxy before the engine activates it.
            var adapterSerial = ((VDAdapterConfigBase)adapter.ConfigAdapter).GetConfiguration();
            var createdAdapter = (IVDAdapterAdmin)_vdEngine.CreateAdapter(_vDir.Guid, adapterSerial);
            _adapterProxies.SetRuntimeAdapter(adapterSerial.Guid, createdAdapter);

            _vdEngine.ActivateAdapter(_vDir.Guid, adapterSerial.Guid);
        }

        public void RemoveAdapter(ATGuid vdirId, ATGuid adapterId)
        {
            CheckInitializedVDirAndThrowException();
            CheckExistingVDirAndThrowException(vdirId);
            // All three checks throw to the caller; failures in the removal steps are only logged.
            CheckExistingAdapterAndThrowException(vdirId, adapterId);
            try
            {
                _vdEngine.RemoveAdapter(vdirId, adapterId);
                ConfigFileServices.RemoveAdapterConfig(adapterId);
                ConfigFileServices.RemoveDeactivatedAdapter(adapterId);
                // The id is queued only after the engine removal and both file deletions succeed,
                // so if any of them throws, nothing is queued.
                _removedAdapterIds.Add(adapterId);
                Log.Common.ASSERT("Adapter '{0}' removed from VDir successfully", adapterId);
            }
            catch (Exception e)
            {
                Log.Common.ERROR(e);
            }
        }

        public IVDAdapterAdmin GetAdapter(ATGuid vdirId, ATGuid adapterId)
        {
            // Cached proxies are returned first. On a miss the engine adapter is fetched and
            // cached through Add, and the result of Add is returned.
            if (_adapterProxies.TryGet(adapterId, out IVDAdapterAdmin cachedProxy))
            {
                return cachedProxy;
            }

            var runtimeAdapter = _vdEngine.GetAdapter(vdirId, adapterId);
            return _adapterProxies.Add((IVDAdapterAdmin)runtimeAdapter);
        }

        public ATGuidCollection GetAdapterGuids(ATGuid vdirId)
        {
            // Passed straight through to the engine with no initialization check.
            return _vdEngine.GetAdapterGuids(vdirId);
        }

        public System.Collections.ArrayList GetAdapterTypes()
        {
            return AdapterFactory.GetAdapterTypes(Product);
        }

        public void ActivateAdapter(ATGuid vdirId, ATGuid adapterId)
        {
            CheckInitializedVDirAndThrowException();
            CheckExistingVDirAndThrowException(vdirId);
            _vdEngine.ActivateAdapter(vdirId, adapterId);

            // The deactivated marker is removed only after the engine activation returns.
            // Exceptions are not caught here, so a failed activation leaves the marker in place.
            ConfigFileServices.RemoveDeactivatedAdapter(adapterId);
        }

        public void DeactivateAdapter(ATGuid vdirId, ATGuid adapterId)
        {
            CheckInitializedVDirAndThrowException();
            CheckExistingVDirAndThrowException(vdirId);
            _vdEngine.DeactivateAdapter(vdirId, adapterId);

            // Mirrors ActivateAdapter: the marker is written only after the engine deactivation
            // succeeds, and exceptions reach the caller.
            ConfigFileServices.WriteDeactivatedAdapter(adapterId);
        }

        public ATGuid ImportAdapterConfig(ATGuid vdirId, string configXml)
        {
            // Returns the guid from the imported configuration's serial. The proxy cache is not
            // updated here.
            return _vdEngine.ImportAdapterConfig(vdirId, configXml).GetConfiguration().Guid;
        }

        public void Shutdown()
        {
            try
            {
                // Cached proxies are shut down before the engine begins its shutdown. If either
                // step throws, the exception is logged and the assert line is skipped.
                _adapterProxies.Shutdown();
                _vdEngine.BeginShutdown();
                Log.Common.ASSERT("ConfigProxy shut down");
            }
            catch (Exception e)
            {
                Log.Common.ERROR(e);
            }
        }

        public void UpdateAdapterIndex(ATGuid vdirId, ATGuid adapterId)
        {
            try
            {
                // Engine errors are logged and not rethrown, so the caller gets no signal that the
                // index update failed.
                _vdEngine.UpdateAdapterIndex(vdirId, adapterId);
            }
            catch (Exception e)
            {
                Log.Common.ERROR(e);
            }
        }

        public ATGuid CreateEndpoint(ATGuid a_vdGuid, string a_type)
        {
            throw new NotImplementedException();
        }

        public void ActivateEndpoint(ATGuid a_vdGuid, ATGuid a_endpointGuid)
        {
            throw new NotImplementedException();
        }

        public void DeactivateEndpoint(ATGuid a_vdGuid, ATGuid a_endpointGuid)
        {
            throw new NotImplementedException();
        }

        public ATGuid ImportEndpointConfig(ATGuid a_vdGuid, string a_configXml)
        {
            throw new NotImplementedException();
        }

        public int GetInterfaceVersion()
        {
            throw new NotImplementedException();
        }

        public VDLicensedMode LicensedMode
        {
            get { throw new NotImplementedException(); }
        }

        public ATProductCALBEREL Product
        {
            get { throw new NotImplementedException(); }
        }

        public VDConfigSchema GetVDirSchema(ATGuid a_vdGuid)
        {
            throw new NotImplementedException();
        }

        public VDResult<string, VDResultError> TryRegisterTenant(string accessToken, string companyName, string companyAddress,
            string adminName, string adminEmail)
        {
            throw new NotImplementedException();
        }

        public VDResult<string, VDResultError> TryUnregisterTenant(string accessToken)
        {
            throw new NotImplementedException();
        }

        public VDResult<VDTenantRegistrationState> GetRegistrationState()
        {
            return null;
        }

        public VDResult<VDCloudLicenseInfo> GetCloudLicenseInfo(bool forceRefresh)
        {
            throw new NotImplementedException();
        }

        public VDResult<string, VDResultError> GetCloudConnectionState()
        {
            return null;
        }

        public VDResult<VDTenantAuthUrls> GetTenantAuthUrls(string language)
        {
            throw new NotImplementedException();
        }

        public VDM365AppConfig GetVDirM365Config(ATGuid a_vdGuid)
        {
            throw new NotImplementedException();
        }

        public void SetVDirM365Config(ATGuid a_vdGuid, VDM365AppConfig a_appConfig)
        {
            throw new NotImplementedException();
        }

        public ATOperationResult<VDM365AppPermissions> GetM365AppPermissions(VDM365AppConfig a_appConfig)
        {
            throw new NotImplementedException();
        }

        public VDResult<string, VDResultError> GetVDirLicenseUrl()
        {
            return null;
        }

        public void ReportVDirInfo()
        {
            throw new NotImplementedException();
        }

        public bool MayReadVDir
        {
            get { throw new NotImplementedException(); }
        }

        public bool MayCreateVDir
        {
            get { throw new NotImplementedException(); }
        }

        public bool MayModifyVDir
        {
            get { throw new NotImplementedException(); }
        }

        public bool MayDeleteVDir
        {
            get { throw new NotImplementedException(); }
        }

        public void RenameVDir(ATGuid a_vdGuid, string a_newName)
        {
            throw new NotImplementedException();
        }

        public bool MayReadAdapter
        {
            get { throw new NotImplementedException(); }
        }

        public bool MayCreateAdapter
        {
            get { throw new NotImplementedException(); }
        }

        public bool MayModifyAdapter
        {
            get { throw new NotImplementedException(); }
        }

        public bool MayDeleteAdapter
        {
            get { throw new NotImplementedException(); }
        }

        public System.Collections.ArrayList GetAdapterLicenseInfos()
        {
            throw new NotImplementedException();
        }

        public void SaveEndpoint(ATGuid a_vdGuid, ATGuid a_endpointGuid)
        {
            throw new NotImplementedException();
        }

        public void RemoveEndpoint(ATGuid a_vdGuid, ATGuid a_endpointGuid)
        {
            throw new NotImplementedException();
        }

        public IVDEndpointAdmin GetEndpoint(ATGuid a_vdGuid, ATGuid a_endpointGuid)
        {
            throw new NotImplementedException();
        }

        public ATGuidCollection GetEndpointGuids(ATGuid a_vdGuid)
        {
            throw new NotImplementedException();
        }

        public System.Collections.ArrayList GetEndpointTypes()
        {
            throw new NotImplementedException();
        }

        public bool MayReadEndpoint
        {
            get { throw new NotImplementedException(); }
        }

        public bool MayCreateEndpoint
        {
            get { throw new NotImplementedException(); }
        }

        public bool MayModifyEndpoint
        {
            get { throw new NotImplementedException(); }
        }

        public bool MayDeleteEndpoint
        {
            get { throw new NotImplementedException(); }
        }

        public System.Collections.ArrayList GetEndpointLicenseInfos()
        {
            throw new NotImplementedException();
        }

        public ATTDialParamObjectSerial GetNewDialParam()
        {
            throw new NotImplementedException();
        }

        public void ModifyDialParam(ref ATTDialParamObjectSerial a_dialParam)
        {
            throw new NotImplementedException();
        }

        public void CreateDialParam(ref ATTDialParamObjectSerial a_dialParam)
        {
            throw new NotImplementedException();
        }

        public void RemoveDialParam(ATGuid a_dialParamGuid)
        {
            throw new NotImplementedException();
        }

        public ATTDialParamObjectSerial GetDialParam(ATGuid a_dialParamGuid)
        {
            throw new NotImplementedException();
        }

        public System.Collections.ArrayList GetAllDialParams()
        {
            throw new NotImplementedException();
        }

        public void AddLicensePackage(string a_fileName, string a_licenseString)
        {
            throw new NotImplementedException();
        }

        public void RemoveLicensePackage(string a_licenseNumber)
        {
            throw new NotImplementedException();
        }

        public System.Collections.ArrayList GetInstalledLicensePackages()
        {
            throw new NotImplementedException();
        }

        public string GetHardwareId()
        {
            throw new NotImplementedException();
        }

        public System.Collections.ArrayList GetProductLicensesInfoList()
        {
            throw new NotImplementedException();
        }

        public System.Collections.ArrayList GetAccessPathObjects(IVDAccessPath a_basePath)
        {
            throw new NotImplementedException();
        }

        public VDWebHelpInfo GetWebHelpInfo()
        {
            throw new NotImplementedException();
        }

        public bool IsMapiEnabled()
        {
            throw new NotImplementedException();
        }

        public Dictionary<ATGuid, Dictionary<string, VDLicenseWarning>> GetLicenseWarning()
        {
            throw new NotImplementedException();
        }

        public VDAppLinkConfigInfo GetAppLinkConfigInfo()
        {
            throw new NotImplementedException();
        }

        public VDLicensedMode CheckLicensedMode()
        {
            throw new NotImplementedException();
        }

        public VDLicensePackageNorroDor GetInstalledLicensePackageNorroDor()
        {
            throw new NotImplementedException();
        }

        public bool VDirEngineRestarted
        {
            get { throw new NotImplementedException(); }
        }

        public bool VDirEngineActivated
        {
            get { throw new NotImplementedException(); }
        }

        #endregion IVDConfig implementation
    }
}
