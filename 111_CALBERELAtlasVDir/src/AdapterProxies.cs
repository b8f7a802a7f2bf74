/*
 * Keeps a thread-safe registry of adapter admin proxies for one vdir, keyed by adapter id. Callers
 * register a proxy with one of the Add overloads and later attach its runtime adapter with
 * SetRuntimeAdapter. State queries combine the runtime adapter's state with full-scan index info
 * into AdapterStateInfo objects. State changes reported by hooked VDAdapterBase instances are
 * forwarded through OnAdapterChanged, and Remove and Shutdown dispose the registered config
 * adapters.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.DirectorySearchClient;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Wrapper for all adapters connected to the VDirProcess.
    /// Creates and delivers AdapterState objects.
    /// Shutdown the adapters.
    /// </summary>
    internal class AdapterProxies
    {

        /// <summary>
        /// Raised with this instance as sender when a hooked VDAdapterBase reports a state change;
        /// with no subscriber, the change is only logged as a warning.
        /// </summary>
        public event EventHandler<AdapterStateInfo> OnAdapterChanged;

        /// <summary>
        /// Both Add overloads store only VDClientProcessAdapterAdminConfigProxy values, which is
        /// what the hard casts in SetRuntimeAdapter, Remove and Shutdown rely on.
        /// </summary>
        private readonly ConcurrentDictionary<ATGuid, IVDAdapterAdmin> _adapterIdToAdminProxies;
        /// <summary>
        /// Stamped on every AdapterStateInfo this class builds, including the placeholders.
        /// </summary>
        private readonly ATGuid _vdirId;

        public AdapterProxies(ATGuid vdirId)
        {
            _vdirId = vdirId;
            _adapterIdToAdminProxies = new ConcurrentDictionary<ATGuid, IVDAdapterAdmin>();
        }

        /// <summary>
        /// Get adapter state for all connected adapters
        /// </summary>
        /// <returns></returns>
        public List<AdapterStateInfo> GetAdapterStateInfos()
        {
            // An adapter is skipped if it has no runtime adapter, is not a VDAdapterBase, or has
            // an index strategy that is not a full-scan strategy, so the list can be shorter than
            // the registry or empty.
            var toReturn = new List<AdapterStateInfo>();

            // Any exception ends the loop and is logged, and the entries gathered so far are still
            // returned as a partial list.
            try
            {
                // create a new Adapter state
                foreach (VDClientProcessAdapterAdminConfigProxy adminProxy in _adapterIdToAdminProxies.Values)
                {
                    if (adminProxy.HasRuntimeAdapter)
                    {
                        var state = adminProxy.RuntimeAdapter.State;
                        var vdadapterBase = adminProxy.RuntimeAdapter as VDAdapterBase;
                        if (vdadapterBase != null)
                        {
                            var fullscan = vdadapterBase.IndexStrategy as VDIndexStrategyFullScanBase;
                            if (fullscan != null)
                            {
                                var adapterState = new AdapterStateInfo(_vdirId, vdadapterBase.Guid);
                                // adapter->state
                                adapterState.AddState(state);
                                // index->state
                                adapterState.AddIndexInfo(fullscan.ScheduleScanRunning,
                                                          fullscan.LastIndexUpdate);
                                toReturn.Add(adapterState);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(ex);
            }
            return toReturn;
        }

        /// <summary>
        /// Get specific adapter state for selected adapter
        /// </summary>
        /// <param name="adapterId"></param>
        /// <returns></returns>
        public AdapterStateInfo GetAdapterStateInfo(ATGuid adapterId)
        {
            // The placeholder carries only the vdir id and the requested id, with no state or
            // index info, so callers get a non-null result for unknown or unsuitable adapters.
            Func<AdapterStateInfo> getAdapterDummy = () =>
            {
                return new AdapterStateInfo(_vdirId, adapterId);
            };

            IVDAdapterAdmin adapterAdmin;
            if (!_adapterIdToAdminProxies.TryGetValue(adapterId, out adapterAdmin))
            {
                return getAdapterDummy(); // can not be shown
            }
            var admin = adapterAdmin as VDClientProcessAdapterAdminConfigProxy;
            if (admin == null || !admin.HasRuntimeAdapter)
            {
                return getAdapterDummy();
            }
            // Like GetAdapterStateInfos, this checks HasRuntimeAdapter before reading
            // RuntimeAdapter.State.
            var state = admin.RuntimeAdapter.State;
            var adapter = admin.RuntimeAdapter as VDAdapterBase;
            if (adapter == null)
            {
                return getAdapterDummy();
            }
            var fullscan = adapter.IndexStrategy as VDIndexStrategyFullScanBase;
            if (fullscan == null)
            {
                return getAdapterDummy();
            }

            // The runtime adapter's own Guid is used here, not the adapterId argument.
            var adapterState = new AdapterStateInfo(_vdirId, adapter.Guid);
            // adapter->state
            adapterState.AddState(state);
            // index->state
            adapterState.AddIndexInfo(fullscan.ScheduleScanRunning, fullscan.LastIndexUpdate);
            return adapterState;
        }

        /// <summary>
        /// Add the Adapter
        /// </summary>
        /// <param name="adapterConfig"></param>
        public ATGuid Add(IVDAdapterConfig adapterConfig)
        {
            // No state-change subscription is made on this path; events are hooked only once
            // SetRuntimeAdapter supplies a runtime adapter.
            var adapter = new VDClientProcessAdapterAdminConfigProxy(adapterConfig as IVDAdapterAdminConfig);

            // For a Guid already present, the update delegate returns the new proxy, so the last
            // Add wins and the earlier proxy is dropped without its config adapter being disposed.
            _adapterIdToAdminProxies.AddOrUpdate(
                adapter.Guid,
                guid => { return adapter; },
                (guid, admin) =>
                {
                    admin = adapter;
                    return adapter;
                });

            return adapter.Guid;
        }

        /// <summary>
        /// Add adapter without connecting it. Useful for tests or sandbox.
        /// </summary>
        public IVDAdapterAdmin Add(IVDAdapterAdmin adapter)
        {
            var adapterProxy = new VDClientProcessAdapterAdminConfigProxy(adapter);

            // Keyed by the wrapped admin's Guid, while the config overload keys by the new proxy's
            // Guid.
            _adapterIdToAdminProxies.AddOrUpdate(adapter.Guid,
                guid =>
                {
                    return adapterProxy;
                },
                (guid, admin) =>
                {
                    admin = adapterProxy;
                    return adapterProxy;
                });

            // The wrapped admin itself is hooked, so if it is a VDAdapterBase, its state changes
            // reach OnAdapterChanged even before any runtime adapter is set.
            AttachToAdapterChangedEvent(adapter);
            return adapterProxy;
        }

        private void AttachToAdapterChangedEvent(IVDAdapterAdmin adapter)
        {
            // Only a VDAdapterBase exposes OnAdapterStateChanged, and any other admin type is
            // never observed. Removing the handler before adding it keeps a single subscription,
            // so a repeated SetRuntimeAdapter does not raise OnAdapterChanged twice per change.
            var vao = adapter as VDAdapterBase;
            if (vao != null)
            {
                // cleanup in case of re-attachment
                vao.OnAdapterStateChanged -= AdapterProxies_OnAdapterStateChanged;
                vao.OnAdapterStateChanged += AdapterProxies_OnAdapterStateChanged;
            }
        }

        private void AdapterProxies_OnAdapterStateChanged(AdapterStateInfo stateInfo)
        {
            // Exceptions from subscribers are caught and logged, so they do not propagate back
            // into the adapter raising the state change.
            try
            {
                if (OnAdapterChanged != null)
                {
                    OnAdapterChanged(this, stateInfo);
                }
                else
                {
                    Log.Common.WARNING("AdapterProxies can not notify VDClientConfigProxy about AdapterChange. Observer is missing.");
                }
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(ex);
            }
        }

        /// <summary>
        /// This sets the runtime adapter for configproxy. Both adapters knows each other.
        /// </summary>
        /// <param name="adapterId">Guid of the adapter</param>
        /// <param name="runtimeAdapter">Narrow adapter type</param>
        public void SetRuntimeAdapter(ATGuid adapterId, IVDAdapterAdmin runtimeAdapter)
        {
            IVDAdapterAdmin adapterAdmin;
            // An unknown id is ignored, and the runtime adapter is then neither stored nor hooked,
            // so the adapter must be added before this is called.
            if (_adapterIdToAdminProxies.TryGetValue(adapterId, out adapterAdmin))
            {
                ((VDClientProcessAdapterAdminConfigProxy)adapterAdmin).SetRuntimeAdapter(runtimeAdapter);
                AttachToAdapterChangedEvent(runtimeAdapter);
            }
        }

        /// <summary>
        /// Remove specific adapter by Guid
        /// </summary>
        /// <param name="adapterId"></param>
        public void Remove(ATGuid adapterId)
        {
            IVDAdapterAdmin remove;
            // TryRemove lets only one caller obtain a given entry, so concurrent Remove calls
            // dispose it at most once, and a missing id does nothing.
            if (_adapterIdToAdminProxies.TryRemove(adapterId, out remove))
            {
                var admin = (VDClientProcessAdapterAdminConfigProxy)remove;
                if (admin.HasConfigAdapter)
                {
                    admin.ConfigAdapter.Dispose();
                }
                if (admin.HasRuntimeAdapter)
                {
                    // Only the runtime adapter is unhooked here.
                    DetachFromAdapterChangedEvent(admin.RuntimeAdapter);
                }
            }
        }

        private void DetachFromAdapterChangedEvent(IVDAdapterAdmin adapter)
        {
            var adapterBase = adapter as VDAdapterBase;
            if (adapterBase != null)
            {
                adapterBase.OnAdapterStateChanged -= AdapterProxies_OnAdapterStateChanged;
            }
        }

        /// <summary>
        /// Try to get the adapter
        /// </summary>
        /// <param name="adapterId">The adapterId</param>
        /// <param name="adapterAdmin">The adapter or null</param>
        /// <returns></returns>
        public bool TryGet(ATGuid adapterId, out IVDAdapterAdmin adapterAdmin)
        {
            // The out value is set first so that it is null on the miss path.
            adapterAdmin = null;
            IVDAdapterAdmin adapter;
            var toReturn = _adapterIdToAdminProxies.TryGetValue(adapterId, out adapter);
            if (toReturn)
            {
                adapterAdmin = adapter;
            }
            return toReturn;
        }

        /// <summary>
        /// Clear all adapters
        /// </summary>
        public void Shutdown()
        {
            try
            {
                // Enumerating a ConcurrentDictionary tolerates concurrent changes. However, a
                // Dispose that throws ends the loop and skips Clear, which leaves all entries
                // registered.
                foreach (var item in _adapterIdToAdminProxies)
                {
                    VDClientProcessAdapterAdminConfigProxy admin = (VDClientProcessAdapterAdminConfigProxy)item.Value;
                    if (admin.HasConfigAdapter)
                    {
                        admin.ConfigAdapter.Dispose();
                    }
                }
                // Event subscriptions made by AttachToAdapterChangedEvent are not detached here,
                // unlike in Remove.
                _adapterIdToAdminProxies.Clear();
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(ex);
            }
        }
    }
}
