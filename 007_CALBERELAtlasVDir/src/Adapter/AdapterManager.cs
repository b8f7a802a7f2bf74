/*
 * Keeps the virtual directory's adapters and adapter configuration objects in GUID-keyed maps,
 * plus a type-to-names index, all guarded by one reader-writer lock. Adapters and configs are
 * built through AdapterFactory, wired to their done events and registered. Lifecycle changes are
 * requested by setting an adapter's ActiveTask, and the done handlers later drop the adapter from
 * the maps. Shutdown is two-phase: BeginShutdown stops the expiry timer, disposes configs and
 * gives adapters a Shutdown or Remove task, then CheckShutdownDone reports true once both maps
 * have emptied. Searches pass through GetAdaptersForSearch, which may first rewrite a class=
 * request DN into a classification filter, then picks active adapters by DN, ACL and filter, while
 * an activation hook deactivates adapters beyond the licensed count or type set.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Exceptions;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using static CALBEREL.Atlas.VDir.Log;
using CALBEREL.Atlas.VDir.Security;
using Novell.Directory.Ldap.Utilclass;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using System.Xml.Linq;

namespace CALBEREL.Atlas.VDir.Adapter
{
    /// <summary>
    /// This is an internal class. Users of the VDir module api shouldn't use this class!
    /// </summary>
    class AdapterManager
    {
        /// <summary>
        /// Owning virtual directory; it supplies the directory state, licence mode, adapter limit
        /// and base DN, and is passed to every AdapterFactory call.
        /// </summary>
        private VirtualDirectory m_vd;

        /// <summary>
        /// Expiry-check timer; it is null once StopTimer has run, and StartTimer only builds a new
        /// one while it is null.
        /// </summary>
        private Timer m_timer;
        /// <summary>
        /// Guards all three maps below. It uses the default no-recursion policy, so a member
        /// holding it must not call another member that enters it again; RunningAdapterCount takes
        /// no lock and must only be read while the caller already holds it.
        /// </summary>
        private readonly System.Threading.ReaderWriterLockSlim m_rwLock = new System.Threading.ReaderWriterLockSlim();

        /// <summary>
        /// Registered adapters keyed by their serial GUID; entries leave only in the shutdown and
        /// remove done handlers.
        /// </summary>
        private readonly Dictionary<ATGuid, VDAdapterBase> m_adapters = new Dictionary<ATGuid, VDAdapterBase>();
        /// <summary>
        /// Configuration objects created or imported here, keyed by their own Guid; entries leave
        /// only in adapterConfig_ShutdownTaskDone.
        /// </summary>
        private readonly Dictionary<ATGuid, VDAdapterConfigBase> m_adapterConfigs = new Dictionary<ATGuid, VDAdapterConfigBase>();
        /// <summary>
        /// Adapter type mapped to the distinct names of adapters of that type, updated when an
        /// adapter is added and in each done handler; GetAdapterNames reads it.
        /// </summary>
        private readonly Dictionary<string, List<string>> m_adapterTypeToAdapterName = new Dictionary<string, List<string>>();

        /// <summary>
        /// The expiry timer starts as soon as the manager exists, before any adapter or config is
        /// registered.
        /// </summary>
        public AdapterManager(VirtualDirectory a_vd)
        {
            m_vd = a_vd;

            //Start timer for checking expired configuration objects
            this.StartTimer();
        }

        /// <summary>
        /// Gives every registered adapter the StartUp task under the write lock; adapters created
        /// while the directory is already Started get StartUp in CreateAdapter instead.
        /// </summary>
        public void Activate()
        {
            m_rwLock.EnterWriteLock();
            try
            {
                foreach (ATGuid guid in m_adapters.Keys)
                {
                    m_adapters[guid].ActiveTask = VDTask.StartUp;
                }
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Starts shutdown without waiting for it: a_remove true gives each adapter the Remove
        /// task, false gives Shutdown. Nothing is removed from the maps here; entries leave through
        /// the done handlers, and callers poll CheckShutdownDone until both maps are empty.
        /// </summary>
        public void BeginShutdown(bool a_remove)
        {
            // The timer is stopped before the lock is taken, so no further expiry checks are
            // scheduled once shutdown begins.
            this.StopTimer();
            m_rwLock.EnterWriteLock();
            try
            {
                if (m_adapterConfigs.Count > 0)
                {
                    foreach (VDAdapterConfigBase config in m_adapterConfigs.Values)
                    {
                        // Each dispose, like each task assignment below, is wrapped on its own, so
                        // one failing object is logged and the loop goes on with the rest.
                        try
                        {
                            config.Dispose();
                        }
                        catch (Exception ex)
                        {
                            Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Adapter.AdapterManager.BeginShutdown", ex);
                        }
                    }
                }

                if (m_adapters.Count > 0)
                {
                    foreach (VDAdapterBase adapter in m_adapters.Values)
                    {
                        try
                        {
                            if (a_remove)
                            {
                                adapter.ActiveTask = VDTask.Remove;
                            }
                            else
                            {
                                adapter.ActiveTask = VDTask.Shutdown;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Adapter.AdapterManager.BeginShutdown", ex);
                        }
                    }
                }
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Returns null only when the factory knows no such type. Once a config exists it is
        /// returned even if registering or BeginInitialize throws; the error is only logged, so the
        /// caller may receive a config that is not in m_adapterConfigs, for example when its Guid
        /// is already a key and Dictionary.Add throws.
        /// </summary>
        public VDAdapterConfigBase CreateAdapterConfig(string a_type)
        {
            VDAdapterConfigBase config = AdapterFactory.CreateAdapterConfig(a_type, m_vd);
            if (config == null)
            {
                return null;
            }

            try
            {
                // This handler is what removes the config from m_adapterConfigs once it reports
                // its shutdown as done.
                config.ShutdownTaskDone += new OnShutdownTaskDoneEventHandler(adapterConfig_ShutdownTaskDone);

                m_rwLock.EnterWriteLock();
                try
                {
                    m_adapterConfigs.Add(config.Guid, config);
                }
                finally
                {
                    m_rwLock.ExitWriteLock();
                }

                // Initialization is started after the write lock has been released, so it runs
                // outside the lock.
                config.BeginInitialize();
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Adapter.AdapterManager.CreateAdapterConfig", ex);
            }

            return config;
        }

        /// <summary>
        /// Builds an adapter of a_adapterSerial.AdapterType and registers it under
        /// a_adapterSerial.Guid. Null comes back only when the factory returns null; any later
        /// exception, such as a Guid that is already present, is logged and the adapter is still
        /// returned.
        /// </summary>
        public VDAdapterBase CreateAdapter(VDAdapterSerial a_adapterSerial)
        {
            VDAdapterBase adapter = AdapterFactory.CreateAdapter(a_adapterSerial.AdapterType, m_vd);
            if (adapter == null)
            {
                return null;
            }

            try
            {
                // These three handlers tie the adapter back to this manager: the two done handlers
                // unregister it, and OnActivating applies the licence check.
                adapter.ShutdownTaskDone += new OnShutdownTaskDoneEventHandler(adapter_ShutdownTaskDone);
                adapter.RemoveTaskDone += new OnRemoveTaskDoneEventHandler(adapter_RemoveTaskDone);
                adapter.OnActivating += new OnActivatingEventHandler(adapter_OnActivating);
                // The configuration is applied before registration because the type index below
                // reads GetConfiguration().Name.
                adapter.SetConfiguration(a_adapterSerial);

                m_rwLock.EnterWriteLock();
                try
                {
                    m_adapters.Add(a_adapterSerial.Guid, adapter);
                    string adapterType = adapter.GetAdapterType();
                    string adapterName = adapter.GetConfiguration().Name;

                    List<string> adapterInstances;
                    // Names stay distinct per type: two adapters of type LDAP that are both named
                    // X leave a single X in the list.
                    if (m_adapterTypeToAdapterName.TryGetValue(adapterType, out adapterInstances))
                    {
                        if (!adapterInstances.Contains(adapterName))
                        {
                            m_adapterTypeToAdapterName[adapterType].Add(adapterName);
                        }
                    }
                    else
                    {
                        m_adapterTypeToAdapterName.Add(adapterType, new List<string> { adapterName });
                    }
                }
                finally
                {
                    m_rwLock.ExitWriteLock();
                }

                // In any other directory state the adapter only waits; Activate later gives
                // StartUp to all registered adapters.
                if (m_vd.State == VDDirectoryState.Started)
                {
                    adapter.ActiveTask = VDTask.StartUp;
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Adapter.AdapterManager.CreateAdapter", ex);
            }

            return adapter;
        }

        /// <summary>
        /// Runs when an adapter finishes its Remove task. a_sender must still be a key of
        /// m_adapters, otherwise the indexer throws KeyNotFoundException. The name leaves the type
        /// index first, then the adapter leaves m_adapters, which brings CheckShutdownDone closer
        /// to true.
        /// </summary>
        private void adapter_RemoveTaskDone(ATGuid a_sender)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                string adapterType = m_adapters[a_sender].GetAdapterType();
                string adapterName = m_adapters[a_sender].GetConfiguration().Name;
                if (m_adapterTypeToAdapterName.ContainsKey(adapterType) && m_adapterTypeToAdapterName[adapterType].Contains(adapterName))
                {
                    m_adapterTypeToAdapterName[adapterType].Remove(adapterName);
                }

                m_adapters.Remove(a_sender);
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Does the same cleanup as adapter_RemoveTaskDone, run when an adapter finishes its
        /// Shutdown task.
        /// </summary>
        private void adapter_ShutdownTaskDone(ATGuid a_sender)
        {

            m_rwLock.EnterWriteLock();
            try
            {
                string adapterType = m_adapters[a_sender].GetAdapterType();
                string adapterName = m_adapters[a_sender].GetConfiguration().Name;
                if (m_adapterTypeToAdapterName.ContainsKey(adapterType) && m_adapterTypeToAdapterName[adapterType].Contains(adapterName))
                {
                    m_adapterTypeToAdapterName[adapterType].Remove(adapterName);
                }

                m_adapters.Remove(a_sender);
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }

        }

        /// <summary>
        /// Licence check run when an adapter reports that it is activating. Express and
        /// Professional deactivate it when running adapters exceed MaxAdapterCount or when its type
        /// is in the listed set; the Enterprise case only applies the count; any other mode leaves
        /// the adapter alone.
        /// </summary>
        private void adapter_OnActivating(ATGuid a_sender)
        {
            // The licence values are read from the directory before the write lock is taken.
            var licensedMode = m_vd.LicensedMode;
            var maxAdapterCount = m_vd.MaxAdapterCount;

            m_rwLock.EnterWriteLock();
            try
            {
                VDTask newTask = VDTask.None;
                var adapter = m_adapters[a_sender];

                switch (licensedMode)
                {
                    case VDLicensedMode.Express:
                    case VDLicensedMode.Professional:
                        // Example: with MaxAdapterCount 3 and four adapters counted by
                        // RunningAdapterCount, the activating adapter gets Deactivate; with three
                        // counted it moves on to the type check.
                        if (RunningAdapterCount > maxAdapterCount)
                        {
                            newTask = VDTask.Deactivate;
                        }
                        else
                        {
                            if (adapter.GetAdapterType() == "MSCRM"    //CRM
                                || adapter.GetAdapterType() == "NAVISION"   //Navision
                                || adapter.GetAdapterType() == "MAPICF"   //Outlook
                                || adapter.GetAdapterType() == "AD"   //AD
                                || adapter.GetAdapterType() == "LDAP"   //LDAP
                                || adapter.GetAdapterType() == "GOOGLE_PRIVATE"   //Google (private)
                                || adapter.GetAdapterType() == "NOTES_PUBLIC"   //Notes (public)
                                || adapter.GetAdapterType() == "NOTES_PRIVATE"   //Notes (private)
                                )    // Licensed Adapter for all XPhone lite editions
                            {
                                newTask = VDTask.Deactivate;
                            }
                        }
                        break;
                    case VDLicensedMode.XPhoneEnterprise:
                        if (RunningAdapterCount > maxAdapterCount)
                        {
                            newTask = VDTask.Deactivate;
                        }
                        break;
                }

                // None means the adapter keeps whatever task it already has.
                if (newTask != VDTask.None)
                {
                    adapter.ActiveTask = newTask;
                }
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Counts adapters that are Active and have Deactivate neither as their current nor as
        /// their next task, so adapters already being deactivated no longer use up the limit. It
        /// takes no lock, so read it only while holding m_rwLock.
        /// </summary>
        private int RunningAdapterCount
        {
            get
            {
                int adapterCount = 0;
                foreach(var adapter in m_adapters.Values)
                {
                    if(adapter.State == VDAdapterState.Active
                        && adapter.ActiveTask != VDTask.Deactivate
                        && adapter.NextTask != VDTask.Deactivate)
                    {
                        adapterCount++;
                    }
                }

                return adapterCount;
            }
        }
        /// <summary>
        /// Unregisters a config that reported its shutdown as done and detaches this handler from
        /// it; an unknown a_sender is ignored.
        /// </summary>
        private void adapterConfig_ShutdownTaskDone(ATGuid a_sender)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                VDAdapterConfigBase config;
                if (m_adapterConfigs.TryGetValue(a_sender, out config))
                {
                    m_adapterConfigs.Remove(a_sender);
                    if (config != null)
                    {
                        config.ShutdownTaskDone -= adapterConfig_ShutdownTaskDone;
                    }
                }
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }

        }

        /// <summary>
        /// Lookup under the read lock; an unknown GUID raises VDObjectNotFoundException rather than
        /// returning null.
        /// </summary>
        public VDAdapterBase GetAdapter(ATGuid a_adapterGuid)
        {
            m_rwLock.EnterReadLock();
            try
            {
                if (!m_adapters.ContainsKey(a_adapterGuid))
                {
                    throw new VDObjectNotFoundException("Adapter", a_adapterGuid);
                }


                return m_adapters[a_adapterGuid];
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Gets a list of configured adapter names by adpter type.
        /// </summary>
        /// <param name="a_adapterType">The adapter type.</param>
        /// <returns>The list of adapter names.</returns>
        public List<string> GetAdapterNames(string a_adapterType)
        {
            m_rwLock.EnterReadLock();
            try
            {
                // The list stored in the map itself is returned, not a copy, so the caller sees
                // later adds and removes and reads it after the lock is released.
                if (m_adapterTypeToAdapterName.ContainsKey(a_adapterType))
                {
                    return m_adapterTypeToAdapterName[a_adapterType];
                }

                // Nothing found
                return new List<string>();
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Collects the distinct, non-empty DbApplicaton values of all registered adapters in map
        /// order. Each value comes from a fresh config built by GetUninitializedAdapterConfig, so
        /// no registered config object is consulted.
        /// </summary>
        public List<string> GetConfiguredDbApplicationIds()
        {
            m_rwLock.EnterReadLock();
            List<string> ids = new List<string>();

            try
            {
                m_adapters.Values.ForEach(adapter =>
                {
                    var configuration = GetUninitializedAdapterConfig(adapter);

                    string dbAppId = configuration.DbApplicaton;
                    if (!string.IsNullOrEmpty(dbAppId))
                    {
                        if (!ids.Contains(dbAppId))
                        {
                            ids.Add(dbAppId);
                        }
                    }
                });
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }

            return ids;
        }

        /// <summary>
        /// Wraps an adapter's current configuration in a new admin config of the same type, without
        /// registering it or calling BeginInitialize.
        /// </summary>
        private IVDAdapterAdminConfig GetUninitializedAdapterConfig(VDAdapterBase adapter)
        {
            return AdapterFactory.CreateAdapterConfig(adapter.GetAdapterType(), m_vd, adapter.GetConfiguration());
        }

        /// <summary>
        /// Builds one DashboardAdapterInfo per registered adapter under the read lock, taking the
        /// db application from an uninitialized config as GetConfiguredDbApplicationIds does.
        /// </summary>
        public List<DashboardAdapterInfo> GetAdapterInfos()
        {
            m_rwLock.EnterReadLock();
            List<DashboardAdapterInfo> infos = new List<DashboardAdapterInfo>();

            try
            {
                m_adapters.Values.ForEach(adapter =>
                {
                    var configuration = GetUninitializedAdapterConfig(adapter);

                    DashboardAdapterInfo info = new DashboardAdapterInfo(adapter.DisplayName, adapter.Name, adapter.GetAdapterType(),
                                                configuration.DbApplicaton, adapter.CreateNewData, adapter.Priority);
                    infos.Add(info);
                });
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }

            return infos;
        }

        /// <summary>
        /// Copies the keys into a new collection under the read lock, so callers can iterate it
        /// while adapters are added or removed.
        /// </summary>
        public ATGuidCollection GetAdapterGuids()
        {
            ATGuidCollection guids = new ATGuidCollection();

            m_rwLock.EnterReadLock();
            try
            {
                foreach (ATGuid guid in m_adapters.Keys)
                {
                    guids.Add(guid);
                }
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }

            return guids;
        }

        /// <summary>
        /// Only asks the adapter to remove itself by setting the Remove task; it stays in
        /// m_adapters until adapter_RemoveTaskDone runs. Unknown GUIDs throw
        /// VDObjectNotFoundException, and a failure while setting the task is logged and rethrown.
        /// </summary>
        public void RemoveAdapter(ATGuid a_adapterGuid)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                if (!m_adapters.ContainsKey(a_adapterGuid))
                {
                    throw new VDObjectNotFoundException("Adapter", a_adapterGuid);
                }

                VDAdapterBase adapter = m_adapters[a_adapterGuid];
                if (adapter != null)
                {
                    try
                    {

                        adapter.ActiveTask = VDTask.Remove;
                    }
                    catch (Exception ex)
                    {
                        Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Adapter.AdapterManager.RemoveAdapter", ex);
                        throw;
                    }
                }
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Uses the same lookup, logging and rethrow as RemoveAdapter, but sets the Activate task.
        /// </summary>
        public void ActivateAdapter(ATGuid a_adapterGuid)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                if (!m_adapters.ContainsKey(a_adapterGuid))
                {
                    throw new VDObjectNotFoundException("Adapter", a_adapterGuid);
                }

                VDAdapterBase adapter = m_adapters[a_adapterGuid];
                if (adapter != null)
                {
                    try
                    {
                        adapter.ActiveTask = VDTask.Activate;
                    }
                    catch (Exception ex)
                    {
                        Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Adapter.AdapterManager.ActivateAdapter", ex);
                        throw;
                    }
                }
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }


        /// <summary>
        /// Uses the same lookup, logging and rethrow as RemoveAdapter, but sets the Deactivate
        /// task.
        /// </summary>
        public void DeactivateAdapter(ATGuid a_adapterGuid)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                if (!m_adapters.ContainsKey(a_adapterGuid))
                {
                    throw new VDObjectNotFoundException("Adapter", a_adapterGuid);
                }

                VDAdapterBase adapter = m_adapters[a_adapterGuid];
                if (adapter != null)
                {
                    try
                    {
                        adapter.ActiveTask = VDTask.Deactivate;
                    }
                    catch (Exception ex)
                    {
                        Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Adapter.AdapterManager.Deactivate", ex);
                        throw;
                    }
                }
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Creates a config from exported XML. Null or empty input, a missing or empty type
        /// attribute, an unknown type, or any failure during setup returns null. XML without a
        /// Datasource element throws VDInvalidXmlConfigException, and malformed XML lets the
        /// XmlException from XDocument.Parse through.
        /// </summary>
        public VDAdapterConfigBase ImportAdapterConfig(string a_configXml)
        {
            if (String.IsNullOrEmpty(a_configXml))
            {
                return null;
            }

            XDocument document = XDocument.Parse(a_configXml, LoadOptions.PreserveWhitespace);
            var ds = from element in document.Descendants("Datasource")
                     select element;

            if (ds.Count() == 0)
            {
                throw new VDInvalidXmlConfigException();
            }

            // Only the first Datasource element anywhere in the document is used; for
            // <Root><Datasource type="LDAP">…</Datasource></Root> the type is LDAP.
            var at = ds.FirstOrDefault();

            string type = String.Empty;
            if (at.Attribute("type") != null)
            {
                type = at.Attribute("type").Value;
            }

            if (String.IsNullOrEmpty(type))
            {
                return null;
            }

            VDAdapterConfigBase config = AdapterFactory.CreateAdapterConfig(type, m_vd);
            if (config == null)
            {
                return null;
            }

            try
            {
                config.ShutdownTaskDone += new OnShutdownTaskDoneEventHandler(adapterConfig_ShutdownTaskDone);

                // Settings are applied before registration, so a config that fails to read them is
                // never added to m_adapterConfigs.
                config.SetConfiguration(at);

                m_rwLock.EnterWriteLock();
                try
                {
                    m_adapterConfigs.Add(config.Guid, config);
                }
                finally
                {
                    m_rwLock.ExitWriteLock();
                }

                config.BeginInitialize();
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Adapter.AdapterManager.ImportAdapterConfig", ex);
                // Unlike CreateAdapterConfig, a failure here discards the config, so the caller
                // only ever gets a config that got through setup.
                config = null;
            }

            return config;
        }

        /// <summary>
        /// Rebuilds the adapter's index through its IndexStrategy while holding the write lock, so
        /// every other manager call waits until UpdateIndex returns; an adapter without a strategy
        /// is left untouched.
        /// </summary>
        public void UpdateAdapterIndex(ATGuid a_adapterGuid)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                if (!m_adapters.ContainsKey(a_adapterGuid))
                {
                    throw new VDObjectNotFoundException("Adapter", a_adapterGuid);
                }

                VDAdapterBase adapter = m_adapters[a_adapterGuid];
                if (adapter != null)
                {
                    try
                    {
                        if (adapter.IndexStrategy != null)
                        {
                            adapter.IndexStrategy.UpdateIndex();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Adapter.AdapterManager.UpdateAdapterIndex", ex);
                        throw;
                    }
                }
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Picks the adapters that a search must query. The request is first rewritten by
        /// CheckRequestDN outside the lock. Each Active adapter is then kept when the request DN
        /// IsDescant of the adapter DN, equals it, or, for any scope but 0 (SCOPE_BASE in
        /// LogDebug), the adapter DN IsDescant of the request DN. The principal must also pass the
        /// ReadOnly ACL check, and AdapterManagerFilterParser.NeededForSearch must agree.
        /// </summary>
        internal List<VDAdapterBase> GetAdaptersForSearch(RfcSearchRequest a_request)
        {
            List<VDAdapterBase> needAdapters = new List<VDAdapterBase>();

            // Check if request.DN exists (if not replace with request.DN of the virtual directory.
            CheckRequestDN(a_request);

            m_rwLock.EnterReadLock();

            try
            {
                // Filled only when debug logging is on, because AddLogInformation returns early
                // otherwise, so the ACL log below is then skipped as well.
                List<string> aclFailedAdapters = new List<string>();

                foreach (VDAdapterBase adapter in m_adapters.Values)
                {
                    if (adapter.State != VDAdapterState.Active)
                    {
                        continue;
                    }

                    RfcLdapDN adapterDN = adapter.DN;

                    // Searchbase or parent of searchbase?
                    if (a_request.getRequestDN().IsDescant(adapterDN) || a_request.getRequestDN() == adapterDN ||
                        a_request.scope != 0 && adapterDN.IsDescant(a_request.getRequestDN()))
                    {
                        //RendererRequest is allowed to search below adapter DN
                        if (a_request.Principal.CheckAcl(adapter.Acl, VDAccessRight.ReadOnly))
                        {
                            if(AdapterManagerFilterParser.NeededForSearch(adapter, a_request))
                            {
                                needAdapters.Add(adapter);
                            }
                        }
                        else
                        {
                            AddLogInformation(adapter, aclFailedAdapters);
                            continue;
                        }
                    }
                }

                // Log adapters only if there were any acl check failed adapters.
                if (Exists(aclFailedAdapters))
                {
                    LogAclFailed(a_request, aclFailedAdapters);
                }
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }

            return needAdapters;
        }

        /// <summary>
        /// Adds a display line for an adapter that failed the ACL check. Nothing is added unless
        /// debug logging is enabled, and errors are logged rather than thrown, so the search goes
        /// on.
        /// </summary>
        private void AddLogInformation(VDAdapterBase a_adapter, List<string> a_adapterInfos)
        {
            try
            {
                if (!Log.Common.IsLogEnabled(ATLogLevel.Debug))
                    return;

                var info = "-> Adapter: '" + a_adapter.DisplayName + "' - '" + a_adapter.Name + "'";

                a_adapterInfos.Add(info);
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(ex);
            }
        }

        private bool Exists(List<string> a_adapterInfos)
        {
            return a_adapterInfos.Count > 0;
        }

        /// <summary>
        /// The debug message lists each identity of the request principal by name, type and ID,
        /// then the collected adapter lines.
        /// </summary>
        private void LogAclFailed(RfcSearchRequest a_request, List<string> a_aclFailedAdapters)
        {
            LogDebug(
                    () => "ACL-Check failed",
                    a_request,
                    msg =>
                    {
                        msg.AppendLine("Request.Identites:");
                        a_request.Principal.Identities
                            .ForEach(i =>
                                {
                                    msg.AppendFormat("-> Name: '{0}' - Type: '{1}' - ID: '{2}'", i.Name, i.IdentityType, i.Id);
                                    msg.AppendLine();
                                });

                        msg.AppendLine("ACL-Check failed for the following Adapters:");

                        a_aclFailedAdapters
                            .ForEach(s => msg.AppendLine(s));
                    });
        }

        /// <summary>
        /// Builds and writes a debug entry only when debug logging is on, so a_getTopic and
        /// a_addDetailsToMessage are not evaluated otherwise. Scope 0, 1 and 2 print as SCOPE_BASE,
        /// SCOPE_ONE and SCOPE_SUB, and any other value prints empty. Exceptions while building the
        /// message are logged, not thrown.
        /// </summary>
        private void LogDebug(Func<string> a_getTopic, RfcSearchRequest a_request, Action<StringBuilder> a_addDetailsToMessage)
        {
            try
            {
                if (!Log.Common.IsLogEnabled(ATLogLevel.Debug))
                    return;

                StringBuilder msg = new StringBuilder(a_getTopic());
                msg.AppendLine();
                msg.AppendFormat("Request.DN: {0}", a_request.getRequestDN().DN);
                msg.AppendLine();

                var scopeStr = string.Empty;
                switch (a_request.scope)
                {
                    case 0:
                        scopeStr = "SCOPE_BASE";
                        break;
                    case 1:
                        scopeStr = "SCOPE_ONE";
                        break;
                    case 2:
                        scopeStr = "SCOPE_SUB";
                        break;
                }

                msg.AppendFormat("Request.Scope: {0}", scopeStr);
                msg.AppendLine();
                msg.AppendFormat("Request.Filter: {0}", a_request.filter.filterToString());
                msg.AppendLine();

                a_addDetailsToMessage(msg);

                Log.Common.LOG_DEBUG("AdapterManager.GetAdaptersForSearch", msg.ToString());
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(ex);
            }
        }

        /// <summary>
        /// True once both maps are empty, which means every config and adapter has reported done
        /// and been unregistered by its handler.
        /// </summary>
        internal bool CheckShutdownDone()
        {
            bool shutdownDone = false;

            m_rwLock.EnterReadLock();
            try
            {
                if (m_adapters.Count == 0 && m_adapterConfigs.Count == 0)
                {
                    shutdownDone = true;
                }
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }

            return shutdownDone;
        }

        #region Private methods

        /// <summary>
        /// Creates the repeating timer only if none exists. Because no SynchronizingObject is set,
        /// CheckForExpiredConfigObjects is raised on a thread-pool thread.
        /// </summary>
        private void StartTimer()
        {
            if (m_timer == null)
            {
                m_timer = new Timer();
                m_timer.AutoReset = true;
                m_timer.Elapsed += new ElapsedEventHandler(CheckForExpiredConfigObjects);
                m_timer.Interval = 300000; // 5 minutes
                m_timer.Enabled = true;
            }
        }

        /// <summary>
        /// Disables and drops the timer, so a later StartTimer would build a new one.
        /// </summary>
        private void StopTimer()
        {
            if (m_timer != null)
            {
                m_timer.Enabled = false;
                m_timer = null;
            }
        }

        /// <summary>
        /// Clears the authentication call context for the timer thread, then snapshots the config
        /// GUIDs under the read lock. With no configs it returns at once, and the finally block
        /// still releases the lock.
        /// </summary>
        private void CheckForExpiredConfigObjects(object sender, ElapsedEventArgs e)
        {
            //Switch off session checking for admin user while accessing the WebSecurity component
            AuthenticationCallContext.DeleteContext();

            // Locks
            m_rwLock.EnterReadLock();
            ATGuid[] guids;
            try
            {
                if (m_adapterConfigs.Count == 0)
                {
                    return;
                }

                // Copying the keys into an array lets the read lock be released before the loop
                // that follows.
                guids = new ATGuid[m_adapterConfigs.Count];
                m_adapterConfigs.Keys.CopyTo(guids, 0);
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }

            foreach (ATGuid guid in guids)
            {
                VDAdapterConfigBase config = m_adapterConfigs[guid];
            }
        }

        #endregion Private methods
        #region RequestDN

        /// <summary>
        /// Rewrites a request whose DN sits exactly one RDN below the directory DN and has type
        /// class, compared case-insensitively. The base becomes the directory DN, and the class
        /// values turn into an OR filter on adapterClassification. Any exception is swallowed,
        /// leaving the request with whatever changes were made before it.
        /// </summary>
        private void CheckRequestDN(RfcSearchRequest a_request)
        {
            try
            {
                List<RDN> dnList = a_request.getRequestDN().GetRelativeRDNList(m_vd.DN);
                if (dnList.Count == 1) //Adapter level => dn=class=... 
                {
                    RDN rdn = dnList[0];
                    if (String.Compare(rdn.Type, "class", true) == 0)
                    {
                        a_request.baseObject = m_vd.DN;

                        // Example: the value 'common, private' splits into 'common' and '
                        // private', both trimmed. Values other than common, private and public are
                        // ignored, and matching is case-sensitive.
                        string[] attVals = rdn.Value.Split(new char[] { ',' });

                        bool filterSet = false;
                        RfcFilter filter = new RfcFilter();

                        foreach (string attVal in attVals)
                        {
                            string tmp = attVal.Trim();
                            if (tmp == "common")
                            {
                                if (!filterSet)
                                {
                                    // The OR group is opened only at the first recognised value,
                                    // so all recognised values share one group.
                                    filter.startNestedFilter(1);//OR
                                    filterSet = true;
                                }

                                filter.AppendRfcFilter(new RfcFilter("adapterClassification=common"));
                            }
                            else if (tmp == "private")
                            {
                                if (!filterSet)
                                {
                                    filter.startNestedFilter(1);//OR
                                    filterSet = true;
                                }

                                filter.AppendRfcFilter(new RfcFilter("adapterClassification=private"));
                            }
                            else if (tmp == "public")
                            {
                                if (!filterSet)
                                {
                                    filter.startNestedFilter(1);//OR
                                    filterSet = true;
                                }

                                filter.AppendRfcFilter(new RfcFilter("adapterClassification=public"));
                            }
                        }
                        if (filterSet)
                        {
                            filter.endNestedFilter(1);//OR

                            // Example: with no filter or (objectClass=*), the OR group becomes the
                            // whole filter; with (cn=x), the result is an AND of (cn=x) and the OR
                            // group.
                            if (a_request.filter.IsFilterEmpty() || String.Compare(a_request.filter.filterToString(), "(objectClass=*)", true) == 0)
                            {
                                a_request.filter = filter;
                            }
                            else //Wrap requestFilter with newFilter (AND)
                            {
                                RfcFilter newFilter = new RfcFilter();
                                newFilter.startNestedFilter(0);//AND
                                newFilter.AppendRfcFilter(a_request.filter);
                                newFilter.AppendRfcFilter(filter);
                                newFilter.endNestedFilter(0);//AND
                                a_request.filter = newFilter;
                            }
                        }
                        else
                        {
                            // When no value is recognised, the filter is replaced by a new empty
                            // RfcFilter, dropping any filter the request had.
                            a_request.filter = new RfcFilter();
                        }
                    }
                }
            }
            catch
            {
            }
        }

        #endregion RequestDN
    }
}
