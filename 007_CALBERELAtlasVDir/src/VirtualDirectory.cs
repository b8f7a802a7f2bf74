/*
 * Hosts one named virtual directory that owns an adapter manager, an endpoint manager, a job
 * manager and two LFU result caches, and forwards configuration, lookup and search calls to them.
 * Most directory calls take m_rwLock, for reading on queries and for writing on changes, and throw
 * InvalidOperationException once the state is Deactivating. The usual lifecycle is
 * BeginConfiguration (Stopped to Configuring), then Activate (initialize jobs and the cache timer,
 * activate adapters and endpoints, then Started). Setting ActiveTask to Shutdown or Remove runs
 * BeginShutdown, which queues EndShutdown on the thread pool; EndShutdown polls both managers
 * until they report done, and the state then becomes Stopped and the matching task-done event is
 * raised. Under a separate lock it also spreads adapter index scan start times, and it lazily
 * builds license collectors per product code.
 */
namespace CALBEREL.Atlas.VDir
{
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.ExtensionMethods;
    using CALBEREL.Atlas.License;
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.Resource;
    using CALBEREL.Atlas.Security;
    using CALBEREL.Atlas.VDir.Adapter;
    using CALBEREL.Atlas.VDir.Endpoint;
    using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
    using CALBEREL.Dashboard.Consts;
    using Novell.Directory.Ldap.Asn1;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Xml.Linq;

    public class VirtualDirectory : IVDVirtualDirectory, IVDCacheManager, IVDIndexScanOffsetManager
    {
        private ATGuid m_guid = ATGuid.EmptyGuid();
        private string m_name = string.Empty;
        private RfcLdapDN m_dn;
        /// <summary>
        /// Guards the state, the task and the three managers. ReaderWriterLockSlim created this way
        /// does not allow recursion, so code that already holds it must not call another member
        /// here that takes it again; for that reason BeginShutdown and the State setter take no
        /// lock themselves.
        /// </summary>
        private ReaderWriterLockSlim m_rwLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Only guards m_approximateScanFinishTimes, so GetOffset never waits on directory
        /// operations that hold m_rwLock.
        /// </summary>
        private ReaderWriterLockSlim m_rwLockOffsetManager = new ReaderWriterLockSlim();
        /// <summary>
        /// Tracks the single active task; SetActiveTask asks it whether a requested task is
        /// accepted before acting on it.
        /// </summary>
        private VDTaskManager m_taskManager = new VDTaskManager();
        private AdapterManager m_adapterManager;
        /// <summary>
        /// Reset to false by BeginShutdown and set to true by AdapterManagerShutdownDone;
        /// EndShutdown keeps polling until this and m_endpointManagerIsDown are both true.
        /// </summary>
        private bool m_adapterManagerIsDown;
        private EndpointManager m_endpointManager;
        private bool m_endpointManagerIsDown;
        private JobManager m_jobManager;
        private VDConfigSchema m_schema = new VDConfigSchema();
        /// <summary>
        /// The serial configuration passed to the constructor; Initialize reads the job thread
        /// count from it and GetConfiguration hands out clones of it.
        /// </summary>
        private VDDirectorySerial m_config;
        private VDDirectoryState m_state;

        private LFUIndexCache m_indexCache; // contains search results from index adapters
        private LFUDBCache m_cache; // contains search results from virtual adapters (db providers)

        private readonly Dictionary<string, DateTime> m_approximateScanFinishTimes = new Dictionary<string, DateTime>(); //contains expected finishtime for each adapter and index task execution

        /// <summary>
        /// Created in Initialize and disabled and dropped in BeginShutdown, so each activation
        /// after a shutdown gets a new timer.
        /// </summary>
        private System.Timers.Timer m_cacheTimer;
        /// <summary>
        /// In minutes; Initialize turns it into 1 * 60 * 1000 = 60000 milliseconds between cleanup
        /// runs.
        /// </summary>
        private const int CACHE_CLEANUP_INTERVAL = 1;
        /// <summary>
        /// Overall capacity of the database result cache; it is paired with the per-adapter limit
        /// below in the constructor.
        /// </summary>
        private const int CACHE_DB_OBJECT_COUNT_TOTAL = 10000;
        private const int CACHE_DB_OBJECT_COUNT_PER_ADAPTER = 7000;
        /// <summary>
        /// Capacity of the index result cache, passed to LFUIndexCache in the constructor.
        /// </summary>
        private const int CACHE_INDEX_OBJECT_COUNT_TOTAL = 20000;

        /// <summary>
        /// A concurrent dictionary, so UpdateLicenseWarning and GetLicenseWarnings work without
        /// taking m_rwLock.
        /// </summary>
        private readonly ConcurrentDictionary<string, VDLicenseWarning> m_licenseWarnings = new ConcurrentDictionary<string, VDLicenseWarning>();
        /// <summary>
        /// Built on first request by GetLicenseCollector and reused afterwards;
        /// m_licCollectorAppLinkPlus works the same way.
        /// </summary>
        private ATLicenseClientCollector m_licCollectorAppLink;
        private ATLicenseClientCollector m_licCollectorAppLinkPlus;

        /// <summary>
        /// Raised from the State setter when the state moves from Deactivating to Stopped while the
        /// active task is Shutdown, with this directory's guid.
        /// </summary>
        public event OnShutdownTaskDoneEventHandler ShutdownTaskDone;

        /// <summary>
        /// Raised the same way as ShutdownTaskDone, but only when the active task is Remove.
        /// </summary>
        public event OnRemoveTaskDoneEventHandler RemoveTaskDone;

        /// <summary>
        /// The managers receive this instance, the guid is taken before the name, and the state
        /// starts as Stopped, so BeginConfiguration is the first lifecycle call the State setter
        /// accepts.
        /// </summary>
        public VirtualDirectory(VDDirectorySerial a_vdSerial)
        {
            m_adapterManager = new AdapterManager(this);
            m_endpointManager = new EndpointManager(this);
            m_jobManager = new JobManager(this);
            m_guid = a_vdSerial.Guid;
            // Goes through the Name setter rather than m_name so that m_dn is built as well.
            this.Name = a_vdSerial.Name;
            m_config = a_vdSerial;

            m_indexCache = new LFUIndexCache(CACHE_INDEX_OBJECT_COUNT_TOTAL);
            // The database cache gets both a per-adapter limit of 7000 and a total limit of 10000
            // entries.
            m_cache = new LFUDBCache(CACHE_DB_OBJECT_COUNT_PER_ADAPTER, CACHE_DB_OBJECT_COUNT_TOTAL);

            m_state = VDDirectoryState.Stopped;
        }

        public ATGuid Guid => m_guid;

        public string Name
        {
            get { return m_name; }
            // Every assignment rebuilds m_dn from the "vdir" label and the new name, so DN always
            // matches Name.
            set
            {
                m_name = value;
                m_dn = new RfcLdapDN("vdir", m_name, true);
            }
        }

        public RfcLdapDN DN => m_dn;

        public VDConfigSchema Schema => m_schema;

        /// <summary>
        /// Takes the write lock because adding a job changes the job manager. If the directory is
        /// shutting down or the job manager throws, a search job is marked refused before the
        /// exception is rethrown, so whoever waits on that job learns it will not run.
        /// </summary>
        public void AddJob(IVDJob a_job)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                // Same guard as in the other directory calls: once shutdown has begun, callers get
                // InvalidOperationException instead of reaching managers that are being shut down.
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                m_jobManager.AddJob(a_job);
            }
            catch
            {
                (a_job as VDJobSearch)?.SetRefused();
                // Rethrows the original exception unchanged after the job has been marked refused.
                throw;
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Read under the read lock, so the count reflects a job manager that no writer is changing
        /// at that moment.
        /// </summary>
        public Int32 JobCount
        {
            get
            {
                m_rwLock.EnterReadLock();
                try
                {
                    if (this.State == VDDirectoryState.Deactivating)
                    {
                        throw new InvalidOperationException();
                    }
                    return m_jobManager.JobCount;
                }
                finally
                {
                    m_rwLock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Forwards to the adapter manager under the read lock, so the adapter set cannot change
        /// while the matching adapters are chosen.
        /// </summary>
        public List<VDAdapterBase> GetAdaptersForSearch(RfcSearchRequest a_request)
        {
            m_rwLock.EnterReadLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                return m_adapterManager.GetAdaptersForSearch(a_request);
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Read-only lookup; whatever the adapter manager returns for an unknown guid is passed
        /// through unchanged.
        /// </summary>
        public VDAdapterBase GetAdapter(ATGuid a_adapterGuid)
        {
            m_rwLock.EnterReadLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                return m_adapterManager.GetAdapter(a_adapterGuid);
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Forwards the type filter to the adapter manager and returns its list of names.
        /// </summary>
        public List<string> GetAdapterNames(string a_adapterType)
        {
            m_rwLock.EnterReadLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                return m_adapterManager.GetAdapterNames(a_adapterType);
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns the application ids of the configured dbproviders.
        /// If a vdirectory database is configured, it is placed first in the list.
        /// </summary>
        /// <returns>A list of application ids.</returns>
        public IReadOnlyList<string> GetConfiguredDbApplicationIds()
        {
            m_rwLock.EnterReadLock();
            try
            {

                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                return m_adapterManager.GetConfiguredDbApplicationIds();
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Internal dashboard query that follows the same read-lock and state pattern as the public
        /// lookups.
        /// </summary>
        internal List<DashboardAdapterInfo> GetAdapterInfos()
        {
            m_rwLock.EnterReadLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                return m_adapterManager.GetAdapterInfos();
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Takes no lock and does not check the state; it returns the fixed ApplicationIds.All list
        /// regardless of which providers are configured.
        /// </summary>
        public IReadOnlyList<string> GetDefaultDbApplicationIds()
        {
            return ApplicationIds.All;
        }

        /// <summary>
        /// Endpoint counterpart of GetAdapter, under the read lock.
        /// </summary>
        public VDEndpointBase GetEndpoint(ATGuid a_endpointGuid)
        {
            m_rwLock.EnterReadLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                return m_endpointManager.GetEndpoint(a_endpointGuid);
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Builds a search result entry describing the directory itself when the filter parser
        /// decides the request should include it, otherwise returns null. For typesOnly requests
        /// each attribute carries a single empty string value; otherwise the values are the DN
        /// string, the directory name and the object classes "top" and "vdir".
        /// </summary>
        public RfcSearchResultEntry GenerateInfrastructureResult(RfcSearchRequest a_request, List<VDAdapterBase> a_adapterList)
        {
            if (VirtualDirectoryFilterParser.AddInfrastructureResult(this, a_request))
            {
                // Capacity 3 matches the three attributes added in either branch.
                RfcPartialAttributeList attrs = new RfcPartialAttributeList(3);
                string[] emptyValue = new string[] { string.Empty };
                if (a_request.typesOnly)
                {
                    attrs.add(new RfcPartialAttribute("distinguishedName", emptyValue));
                    attrs.add(new RfcPartialAttribute("vdir", emptyValue));
                    attrs.add(new RfcPartialAttribute("objectClass", emptyValue));
                }
                else
                {
                    attrs.add(new RfcPartialAttribute("distinguishedName", new string[] { this.DN.stringValue() }));
                    attrs.add(new RfcPartialAttribute("vdir", new string[] { this.Name }));
                    attrs.add(new RfcPartialAttribute("objectClass", new string[] { "top", "vdir" }));
                }

                return new RfcSearchResultEntry(this.DN, attrs);
            }
            return null;
        }

        /// <summary>
        /// Set by BeginConfiguration or SetLicenseMode; nothing in this class reads it.
        /// </summary>
        public VDLicensedMode LicensedMode { get; private set; }

        public void SetLicenseMode(VDLicensedMode newLicenseMode)
        {
            LicensedMode = newLicenseMode;
        }

        /// <summary>
        /// Set together with the licensed mode in BeginConfiguration, or on its own through
        /// SetMaxAdapterCount.
        /// </summary>
        public int MaxAdapterCount { get; private set; }

        public void SetMaxAdapterCount(int maxAdapterCount)
        {
            MaxAdapterCount = maxAdapterCount;
        }


        /// <summary>
        /// Returns m_config.Clone() rather than the held instance.
        /// </summary>
        public VDDirectorySerial GetConfiguration()
        {
            return m_config.Clone();
        }

        /// <summary>
        /// Called only from Activate, which already holds the write lock. It throws when
        /// Deactivating, then starts the job manager with the configured thread count.
        /// </summary>
        private void Initialize()
        {
            if (this.State == VDDirectoryState.Deactivating)
            {
                throw new InvalidOperationException();
            }
            m_jobManager.Initialize(m_config.JobManagerThreadCount);

            #region timer for cache cleanup
            // The null check means the timer is created once per activation; BeginShutdown sets
            // the field back to null so the next Activate creates a fresh one.
            if (m_cacheTimer == null)
            {
                m_cacheTimer = new System.Timers.Timer();
                // AutoReset makes the timer fire every interval instead of once, so cleanup
                // repeats each minute.
                m_cacheTimer.AutoReset = true;
                m_cacheTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.RemoveExpiredCacheElements);
                m_cacheTimer.Interval = VirtualDirectory.CACHE_CLEANUP_INTERVAL * 60 * 1000;
                m_cacheTimer.Enabled = true;
            }
            #endregion
        }

        /// <summary>
        /// Sets Configuring under the write lock. The State setter only accepts this from Stopped,
        /// so from any other state it throws and the mode and adapter count keep their old values.
        /// </summary>
        public void BeginConfiguration(VDLicensedMode a_licensedMode, int a_maxAdapterCount)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                this.State = VDDirectoryState.Configuring;
                this.LicensedMode = a_licensedMode;
                this.MaxAdapterCount = a_maxAdapterCount;
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Steps run in order: Initialize, adapters, endpoints, and Started last. The State setter
        /// accepts Started only from Configuring, so BeginConfiguration must run before Activate;
        /// without it the managers are activated and then the state change throws.
        /// </summary>
        public void Activate()
        {
            m_rwLock.EnterWriteLock();
            try
            {
                Initialize();
                m_adapterManager.Activate();
                m_endpointManager.Activate();
                this.State = VDDirectoryState.Started;
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Runs from SetActiveTask with the write lock already held. A second request while
        /// Deactivating returns at once, and the State setter allows Deactivating only from
        /// Started, so shutting down a stopped directory throws here.
        /// </summary>
        private void BeginShutdown(bool a_remove)
        {
            if (this.State == VDDirectoryState.Deactivating)
            {
                return;
            }

            this.State = VDDirectoryState.Deactivating;
            // Both flags are cleared before the managers start shutting down, so EndShutdown waits
            // for fresh confirmations from this shutdown.
            m_adapterManagerIsDown = false;
            m_endpointManagerIsDown = false;
            try
            {
                // Logs the job manager moving from Started to Deactivating, and after Shutdown
                // returns, from Deactivating to Stopped.
                Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.VirtualDirectory.BeginShutdown", ResXEngine.Ids_VDValidStateChangeLog("JobManager", Name, Enum.GetName(typeof(VDDirectoryState), VDDirectoryState.Started), Enum.GetName(typeof(VDDirectoryState), VDDirectoryState.Deactivating)));
                m_jobManager.Shutdown();
                Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.VirtualDirectory.BeginShutdown", ResXEngine.Ids_VDValidStateChangeLog("JobManager", Name, Enum.GetName(typeof(VDDirectoryState), VDDirectoryState.Deactivating), Enum.GetName(typeof(VDDirectoryState), VDDirectoryState.Stopped)));
            }
            catch (Exception c)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VirtualDirectory.BeginShutdown", c);
            }

            // Each manager step has its own try block, so a failing job manager or adapter manager
            // does not keep the later managers from being asked to shut down.
            try
            {
                // a_remove is true for the Remove task and false for Shutdown, and is passed on to
                // both managers unchanged.
                m_adapterManager.BeginShutdown(a_remove);
            }
            catch (Exception c)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VirtualDirectory.BeginShutdown", c);
            }

            try
            {
                m_endpointManager.BeginShutdown(a_remove);
            }
            catch (Exception c)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VirtualDirectory.BeginShutdown", c);
            }

            if (m_cacheTimer != null)
            {
                // Disables the timer before dropping the reference so no further cache cleanups
                // run after shutdown begins.
                m_cacheTimer.Enabled = false;
                m_cacheTimer = null;
            }

            // Both caches are emptied immediately, so no cached search results survive into a
            // later activation.
            m_indexCache.Clear();
            m_cache.Clear();

            //don't block shutdown, check remaining adapters / endpoints in check shutdown worker
            ThreadPool.QueueUserWorkItem(new WaitCallback(EndShutdown));
        }

        /// <summary>
        /// Runs on a thread-pool thread with no lock held and clears the authentication call
        /// context for that thread first. It polls each manager once per second and calls its done
        /// handler once; whichever handler runs second sets Stopped, which raises the task-done
        /// event.
        /// </summary>
        private void EndShutdown(object a_obj)
        {
            AuthenticationCallContext.DeleteContext();
            // Ends only when both flags are true; a manager that never reports done keeps this
            // thread polling.
            while (!m_adapterManagerIsDown || !m_endpointManagerIsDown)
            {
                // The flag check keeps AdapterManagerShutdownDone from running again after it has
                // already marked the adapter manager as down.
                if (!m_adapterManagerIsDown && m_adapterManager.CheckShutdownDone())
                {
                    AdapterManagerShutdownDone();
                }
                if (!m_endpointManagerIsDown && m_endpointManager.CheckShutdownDone())
                {
                    EndpointManagerShutdownDone();
                }
                // ApplicationShutdown erwartet, dass der letzte Funktionsaufruf kommt, bevor der Prozess beendet wird.
                // Nach dem erfolgreichen Shutdown wäre es denkbar, dass der Thread und danach der Prozess 
                // terminiert. Allerdings ist nicht sichergestellt (unserer Sicht), dass der Callbackaufruf auch beim 
                // Aufrufer ankommt. Deshalb hier eine kleine Pause einlegen.. Partiell kommen auch die Log-Messages nicht an).
                Thread.Sleep(TimeSpan.FromSeconds(1));
            }
        }

        #region Computed properties
        /// <summary>
        /// Reads are not locked; writes come only from methods that hold the write lock or, in
        /// BeginShutdown, run beneath a caller that holds it.
        /// </summary>
        public VDDirectoryState State
        {
            get
            {
                return m_state;
            }

            private set
            {
                try
                {
                    // Assigning the current state is a silent no-op, so a second
                    // BeginConfiguration while Configuring does not throw and logs nothing.
                    if (value == m_state)
                    {
                        return;
                    }

                    // Allowed state changes:
                    //  -> Stopped : ByRules
                    //  -> Configuring : Stopped
                    //  -> Started : Configuring
                    //  -> Deactivating : Started

                    if (value == VDDirectoryState.Stopped)
                    {
                        // Stopped is accepted from Deactivating, which is the normal end of a
                        // shutdown, and from Configuring; any other source state throws.
                        if (m_state != VDDirectoryState.Deactivating
                            && m_state != VDDirectoryState.Configuring)
                        {
                            throw new InvalidOperationException();
                        }
                    }
                    else if (value == VDDirectoryState.Configuring)
                    {
                        if (m_state != VDDirectoryState.Stopped)
                        {
                            throw new InvalidOperationException();
                        }
                    }
                    else if (value == VDDirectoryState.Started)
                    {
                        if (m_state != VDDirectoryState.Configuring)
                        {
                            throw new InvalidOperationException();
                        }
                    }
                    else if (value == VDDirectoryState.Deactivating)
                    {
                        if (m_state != VDDirectoryState.Started)
                        {
                            throw new InvalidOperationException();
                        }
                    }

                    // The old state is kept so the log entry and the completion check below can
                    // both see the transition.
                    VDDirectoryState oldState = m_state;
                    m_state = value;
                    Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.VirtualDirectory.State", ResXEngine.Ids_VDValidStateChangeLog("VirtualDirectory", Name, Enum.GetName(typeof(VDDirectoryState), oldState), Enum.GetName(typeof(VDDirectoryState), m_state)));

                    // Only the Deactivating to Stopped transition completes a task; Configuring to
                    // Stopped raises no event.
                    if (oldState == VDDirectoryState.Deactivating && m_state == VDDirectoryState.Stopped)
                    {
                        // Which event is raised depends on the active task: Shutdown raises
                        // ShutdownTaskDone, and Remove raises RemoveTaskDone. Either way the task
                        // is reset to None, so a later task can be accepted.
                        if (GetActiveTask() == VDTask.Shutdown && ShutdownTaskDone != null)
                        {
                            Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.VirtualDirectory.State", (ATFormatString)ResXEngine.Ids_VDDirectoryStopFinishedObj(Name));
                            ShutdownTaskDone(m_guid);
                        }
                        if (GetActiveTask() == VDTask.Remove && RemoveTaskDone != null)
                        {
                            Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.VirtualDirectory.State", (ATFormatString)ResXEngine.Ids_VDDirectoryDeleteFinishedObj(Name));
                            RemoveTaskDone(m_guid);
                        }
                        SetActiveTask(VDTask.None);
                    }
                }
                catch (InvalidOperationException)
                {
                    // The inner InvalidOperationException carries no message; it is logged here
                    // and replaced by one naming the directory and the current and requested
                    // states. For example, Started to Configuring ends here.
                    Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VirtualDirectory.State", (ATFormatString)ResXEngine.Ids_VDInvalidStateChangeExceptionObj("VirtualDirectory", Name, Enum.GetName(typeof(VDDirectoryState), m_state), Enum.GetName(typeof(VDDirectoryState), value)));
                    throw new InvalidOperationException(ResXEngine.Ids_VDInvalidStateChangeException("VirtualDirectory", Name, Enum.GetName(typeof(VDDirectoryState), m_state), Enum.GetName(typeof(VDDirectoryState), value)));
                }
            }
        }
        #endregion

        #region routing
        /// <summary>
        /// Takes the write lock, like every other adapter change in this region, so none of them
        /// overlaps a reader.
        /// </summary>
        public VDAdapterConfigBase CreateAdapterConfig(String a_type)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                return m_adapterManager.CreateAdapterConfig(a_type);
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// A change-log entry with the adapter's display name and autostart flag is written only
        /// when the manager returns an adapter; a null result returns without one.
        /// </summary>
        public VDAdapterBase CreateAdapter(VDAdapterSerial a_adapterSerial)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                VDAdapterBase adapter = m_adapterManager.CreateAdapter(a_adapterSerial);
                if (adapter != null)
                {
                    ChangeLogServices.WriteToChangeLog(
                        ChangeLogActionId.Create,
                        ChangeLogComponent.Adapter,
                        adapter.DisplayName,
                        adapter.Autostart);
                }
                return adapter;
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        public ATGuidCollection GetAdapterGuids()
        {
            m_rwLock.EnterReadLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                return m_adapterManager.GetAdapterGuids();
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// The adapter is looked up first so its display name can go into the change log before the
        /// manager removes it.
        /// </summary>
        public void RemoveAdapter(ATGuid a_adapterGuid)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                VDAdapterBase adapter = m_adapterManager.GetAdapter(a_adapterGuid);
                ChangeLogServices.WriteToChangeLog(
                    ChangeLogActionId.Remove,
                    ChangeLogComponent.Adapter,
                    adapter.DisplayName,
                    false);
                m_adapterManager.RemoveAdapter(a_adapterGuid);
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Same order as RemoveAdapter: look up, write the change-log entry, then activate through
        /// the manager.
        /// </summary>
        public void ActivateAdapter(ATGuid a_adapterGuid)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                VDAdapterBase adapter = m_adapterManager.GetAdapter(a_adapterGuid);
                ChangeLogServices.WriteToChangeLog(
                    ChangeLogActionId.Activate,
                    ChangeLogComponent.Adapter,
                    adapter.DisplayName,
                    false);
                m_adapterManager.ActivateAdapter(a_adapterGuid);
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Writes the change-log entry before the manager deactivates the adapter, with false as
        /// the last argument, as in the other non-create entries.
        /// </summary>
        public void DeactivateAdapter(ATGuid a_adapterGuid)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                VDAdapterBase adapter = m_adapterManager.GetAdapter(a_adapterGuid);
                ChangeLogServices.WriteToChangeLog(
                    ChangeLogActionId.Deactivate,
                    ChangeLogComponent.Adapter,
                    adapter.DisplayName,
                    false);
                m_adapterManager.DeactivateAdapter(a_adapterGuid);
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// The change-log entry is written whether or not the import returns a config. When it
        /// returns null, the entry is named after the type read from the XML, which may be an empty
        /// string.
        /// </summary>
        public VDAdapterConfigBase ImportAdapterConfig(String a_configXml)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                VDAdapterConfigBase adapter = m_adapterManager.ImportAdapterConfig(a_configXml);
                string adapterName = adapter != null ? adapter.DisplayName : GetAdapterType(a_configXml);
                ChangeLogServices.WriteToChangeLog(
                    ChangeLogActionId.Change,
                    ChangeLogComponent.Adapter,
                    adapterName,
                    false);
                return adapter;
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Returns the "type" attribute of the first Datasource element anywhere in the document,
        /// or an empty string. For example &lt;Config&gt;&lt;Datasource
        /// type="X"/&gt;&lt;/Config&gt; yields "X". A missing element, a missing or empty attribute
        /// and unparsable XML all give an empty string; parse errors are logged rather than thrown.
        /// </summary>
        private string GetAdapterType(string a_configXml)
        {
            try
            {
                var datasourceElements =  XDocument.Parse(a_configXml, LoadOptions.PreserveWhitespace).Descendants("Datasource");
                if (datasourceElements.Count() == 0)
                {
                    // nothing found
                    return string.Empty;
                }

                XElement dataSourceElement = datasourceElements.First();
                string adapterTypeName = string.Empty;

                var typeAttribute = dataSourceElement.Attribute("type");
                if (typeAttribute != null)
                {
                    adapterTypeName = typeAttribute.Value;
                }
                if (string.IsNullOrEmpty(adapterTypeName))
                {
                    return string.Empty;
                }
                return adapterTypeName;
            }
            catch (Exception e)
            {
                Log.Common.ERROR(e);
            }
            return string.Empty;
        }

        /// <summary>
        /// Asks the adapter manager to update that adapter's index under the write lock; no
        /// change-log entry is written.
        /// </summary>
        public void UpdateAdapterIndex(ATGuid a_adapterGuid)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                m_adapterManager.UpdateAdapterIndex(a_adapterGuid);
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }
        #endregion

        #region Endpoints
        /// <summary>
        /// Endpoint counterpart of CreateAdapterConfig, under the write lock.
        /// </summary>
        public VDEndpointConfigBase CreateEndpointConfig(String a_type)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                return m_endpointManager.CreateEndpointConfig(a_type);
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// As with adapters, the change-log entry uses the endpoint's name and autostart flag and
        /// is written only when an endpoint is returned.
        /// </summary>
        public VDEndpointBase CreateEndpoint(VDEndpointSerial a_endpointSerial)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                VDEndpointBase endpoint = m_endpointManager.CreateEndpoint(a_endpointSerial);
                if (endpoint != null)
                {
                    ChangeLogServices.WriteToChangeLog(
                        ChangeLogActionId.Create,
                        ChangeLogComponent.Endpoint,
                        endpoint.Name,
                        endpoint.Autostart);
                }
                return endpoint;
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        public ATGuidCollection GetEndpointGuids()
        {
            m_rwLock.EnterReadLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                return m_endpointManager.GetEndpointGuids();
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Looks up the endpoint first so its name can be logged before the manager removes it.
        /// </summary>
        public void RemoveEndpoint(ATGuid a_endpointGuid)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                VDEndpointBase endpoint = m_endpointManager.GetEndpoint(a_endpointGuid);
                ChangeLogServices.WriteToChangeLog(
                    ChangeLogActionId.Remove,
                    ChangeLogComponent.Endpoint,
                    endpoint.Name,
                    false);
                m_endpointManager.RemoveEndpoint(a_endpointGuid);
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Same pattern as ActivateAdapter, using the endpoint's Name instead of a display name.
        /// </summary>
        public void ActivateEndpoint(ATGuid a_endpointGuid)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                VDEndpointBase endpoint = m_endpointManager.GetEndpoint(a_endpointGuid);
                ChangeLogServices.WriteToChangeLog(
                    ChangeLogActionId.Activate,
                    ChangeLogComponent.Endpoint,
                    endpoint.Name,
                    false);
                m_endpointManager.ActivateEndpoint(a_endpointGuid);
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Writes the change-log entry and then deactivates the endpoint through the manager.
        /// </summary>
        public void DeactivateEndpoint(ATGuid a_endpointGuid)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                VDEndpointBase endpoint = m_endpointManager.GetEndpoint(a_endpointGuid);
                ChangeLogServices.WriteToChangeLog(
                    ChangeLogActionId.Deactivate,
                    ChangeLogComponent.Endpoint,
                    endpoint.Name,
                    false);
                m_endpointManager.DeactivateEndpoint(a_endpointGuid);
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Unlike ImportAdapterConfig, no name is derived from the XML here; the entry always uses
        /// the Name of the returned endpoint config.
        /// </summary>
        public VDEndpointConfigBase ImportEndpointConfig(String a_configXml)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                if (this.State == VDDirectoryState.Deactivating)
                {
                    throw new InvalidOperationException();
                }
                VDEndpointConfigBase endpoint = m_endpointManager.ImportEndpointConfig(a_configXml);
                ChangeLogServices.WriteToChangeLog(
                    ChangeLogActionId.Change,
                    ChangeLogComponent.Endpoint,
                    endpoint.Name,
                    false);
                return endpoint;
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }
        #endregion

        #region manager stuff
        /// <summary>
        /// Called from EndShutdown. The write lock keeps it from interleaving with
        /// EndpointManagerShutdownDone, so exactly the second of the two sees the other flag
        /// already set and moves the state to Stopped.
        /// </summary>
        private void AdapterManagerShutdownDone()
        {
            m_rwLock.EnterWriteLock();
            try
            {
                Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.VirtualDirectory.AdapterManagerShutdownDone", new ATFormatString("AdapterManager in '{0}' is shutted down.", m_name));
                m_adapterManagerIsDown = true;
                if (m_endpointManagerIsDown)
                {
                    this.State = VDDirectoryState.Stopped;
                }
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Mirror of AdapterManagerShutdownDone for endpoints; either one may finish first.
        /// </summary>
        private void EndpointManagerShutdownDone()
        {
            m_rwLock.EnterWriteLock();
            try
            {
                Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.VirtualDirectory.EndpointManagerShutdownDone", new ATFormatString("EndpointManager in '{0}' is shutted down.", m_name));
                m_endpointManagerIsDown = true;
                if (m_adapterManagerIsDown)
                {
                    this.State = VDDirectoryState.Stopped;
                }
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }
        #endregion

        #region Tasks
        /// <summary>
        /// Called with the write lock held. When the task manager returns false nothing else
        /// happens; when it throws InvalidOperationException, the error is logged and rethrown with
        /// a message naming the current and requested tasks. Otherwise it acts on the task that is
        /// now active.
        /// </summary>
        private void SetActiveTask(VDTask a_task)
        {
            try
            {
                if (!m_taskManager.SetActiveTask(a_task))
                {
                    return;
                }
            }
            catch (InvalidOperationException)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VirtualDirectory.ActiveTask", (ATFormatString)ResXEngine.Ids_VDInvalidActiveTaskExceptionObj("VirtualDirectory", Name, Enum.GetName(typeof(VDTask), m_taskManager.GetActiveTask()), Enum.GetName(typeof(VDTask), a_task)));
                throw new InvalidOperationException(ResXEngine.Ids_VDInvalidActiveTaskException("VirtualDirectory", Name, Enum.GetName(typeof(VDTask), m_taskManager.GetActiveTask()), Enum.GetName(typeof(VDTask), a_task)));
            }


           
            // None, StartUp and Activate are reset to None at once, so only Shutdown and Remove
            // stay active; they are cleared by the State setter once the directory reaches
            // Stopped.
            switch (m_taskManager.GetActiveTask())
            {
                case VDTask.None:
                case VDTask.StartUp:
                case VDTask.Activate:
                {
                    // The return value is ignored here; the reset to None is not checked.
                    m_taskManager.SetActiveTask(VDTask.None);
                    break;
                }
                case VDTask.Shutdown:
                {
                    Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.VirtualDirectory.ActiveTask", (ATFormatString)ResXEngine.Ids_VDDirectoryStopStartedObj(Name));

                    // BeginShutdown returns after queuing EndShutdown, so this call and the
                    // caller's write lock end before the managers have finished.
                    BeginShutdown(false);
                    //don't block shutdown, check remaining adapters / endpoints in check shutdown worker
                    break;
                }
                case VDTask.Remove:
                {
                    Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.VirtualDirectory.ActiveTask", (ATFormatString)ResXEngine.Ids_VDDirectoryDeleteStartedObj(Name));

                    // Same as Shutdown, except true tells the managers to remove their adapters
                    // and endpoints rather than only stop them.
                    BeginShutdown(true);
                    //don't block shutdown, check remaining adapters / endpoints in check shutdown worker
                    break;
                }
            }
        }

        private VDTask GetActiveTask()
        {
            return m_taskManager.GetActiveTask();
        }

        /// <summary>
        /// Set-only; the write lock is taken here because SetActiveTask and BeginShutdown expect it
        /// to be held.
        /// </summary>
        public VDTask ActiveTask
        {
            set
            {
                m_rwLock.EnterWriteLock();
                try
                {
                    SetActiveTask(value);
                }
                finally
                {
                    m_rwLock.ExitWriteLock();
                }
            }
        }
        #endregion

        #region special stuff for isapi
        /// <summary>
        /// No state check, so endpoints can still be looked up while the directory is shutting
        /// down.
        /// </summary>
        internal bool HasEndpoint(string a_epName, out VDEndpointBase a_endPoint)
        {
            m_rwLock.EnterReadLock();
            try
            {
                return m_endpointManager.HasEndpoint(a_epName, out a_endPoint);
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// AddRange enumerates the lazy Select and Where inside the try block, so every lookup and
        /// every predicate call runs while the read lock is held. The predicate must therefore not
        /// take this directory's write lock.
        /// </summary>
        internal List<VDEndpointBase> GetEndpoints(Predicate<VDEndpointBase> a_predicate)
        {
            m_rwLock.EnterReadLock();
            // Created before the try so it can be returned after the lock is released; it stays
            // empty if nothing matches.
            List<VDEndpointBase> retVal = new List<VDEndpointBase>();
            try
            {
                var endpointGuids = m_endpointManager.GetEndpointGuids();
                retVal.AddRange(endpointGuids.Cast<ATGuid>().Select((endpointGuid) =>
                {
                    return m_endpointManager.GetEndpoint(endpointGuid);
                }).Where((endpoint) =>
                {
                    return a_predicate(endpoint);
                }));
            }
            finally
            {
                m_rwLock.ExitReadLock();
            }
            return retVal;
        }
        #endregion

        #region CacheManager
        /// <summary>
        /// Entries without an adapter name or key are dropped silently. None of the cache methods
        /// take m_rwLock or check the state.
        /// </summary>
        public void AddIndexCacheElement(String a_adapterName, String a_userID, Int32 a_expirationInterval, String a_key, List<RfcSearchResultEntry> a_results)
        {
            if (string.IsNullOrEmpty(a_adapterName) || string.IsNullOrEmpty(a_key))
            {
                return;
            }

            m_indexCache.Add(a_adapterName, a_userID, a_expirationInterval, a_key, a_results);
        }

        /// <summary>
        /// Unlike the index cache, the adapter name is not checked here; only a missing key or a
        /// null result is skipped.
        /// </summary>
        public void AddDBCacheElement(String a_adapterName, String a_userID, Int32 a_expirationInterval, String[] a_attributes, string a_key, RfcSearchResultEntry a_result)
        {
            if (string.IsNullOrEmpty(a_key) || a_result == null)
            {
                return;
            }
            m_cache.Add(a_adapterName, a_userID, a_expirationInterval, a_attributes, a_key, a_result);
        }

        /// <summary>
        /// The user id takes part in the lookup, so one user's cached results are looked up
        /// separately from another's.
        /// </summary>
        public bool TryGetFromIndexCache(String a_userID, String a_key, out List<RfcSearchResultEntry> a_results)
        {
            return m_indexCache.TryGet(a_userID, a_key, out a_results);
        }

        public bool TryGetFromDBCache(String a_userID, String[] a_attributes, String a_key, out RfcSearchResultEntry a_result)
        {
            return m_cache.TryGet(a_userID, a_attributes, a_key, out a_result);
        }

        /// <summary>
        /// Drops one adapter's entries from both caches.
        /// </summary>
        public void ClearAdapterCache(String a_adapterName)
        {
            m_indexCache.RemoveAdapterElements(a_adapterName);
            m_cache.RemoveAdapterElements(a_adapterName);
        }

        /// <summary>
        /// Drops one user's entries from both caches.
        /// </summary>
        public void ClearUserCache(String a_userID)
        {
            m_indexCache.RemoveUserElements(a_userID);
            m_cache.RemoveUserElements(a_userID);
        }

        /// <summary>
        /// Timer callback on a thread-pool thread. It clears that thread's authentication call
        /// context first, and logs any error instead of letting it escape the timer.
        /// </summary>
        private void RemoveExpiredCacheElements(object sender, System.Timers.ElapsedEventArgs e)
        {
            AuthenticationCallContext.DeleteContext();
            try
            {
                m_indexCache.RemoveExpiredElements();
                m_cache.RemoveExpiredElements();
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VirtualDirectory.RemoveExpiredCacheElements", ex);
            }
        }
        #endregion

        #region IndexScanOffsetManager
        /// <summary>
        /// Determine an optimal start time for an adapter index task invocation.
        /// Start time is computed from expected end date from the last executions and to have a strong tendency to a
        /// offset smaller than zero, because it is definetely better to execute the adapter index task earlier than to late
        /// Starts in the past will be immediately executed.
        /// </summary>
        /// <param name="a_adapterName">Name of the adapter</param>
        /// <param name="a_lastScanDuration">Duration of the last execution</param>
        /// <param name="a_latestScanFinishTime">Expected execution time if started immediately (finish time of the last execution)</param>
        /// <returns>computed offset</returns>
        public TimeSpan GetOffset(string a_adapterName, TimeSpan a_lastScanDuration, DateTime a_latestScanFinishTime)
        {
            TimeSpan offset = TimeSpan.Zero;

            // A missing name or a predicted finish time already in the past means starting now, so
            // zero is returned without touching the recorded finish times.
            if (string.IsNullOrEmpty(a_adapterName) || a_latestScanFinishTime < DateTime.Now)
            {
                Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.VirtualDirectory.GetOffset", $"IndexScanOffset for adapter '{a_adapterName ?? "null"}' set to '{offset.Milliseconds}' milliseconds.");
                return offset;
            }

            #region preconditions
            // last Scan may be 0
            if (a_lastScanDuration <= TimeSpan.Zero)
            {
                // A zero or negative duration, as after a first run, is treated as one minute so
                // the calculations below have a positive span.
                a_lastScanDuration = TimeSpan.FromMinutes(1);
            }
            #endregion

            var now = DateTime.Now;
            DateTime startTimestamp;
            m_rwLockOffsetManager.EnterWriteLock();
            try
            {
                // The adapter's own old prediction is removed so it does not delay itself, and so
                // the Add further down cannot hit a duplicate key.
                if (m_approximateScanFinishTimes.ContainsKey(a_adapterName))
                {
                    m_approximateScanFinishTimes.Remove(a_adapterName);
                }
                // ToList copies the keys first, because removing from a Dictionary while
                // enumerating it throws.
                foreach (var orphan in m_approximateScanFinishTimes.Where(kvp => kvp.Value <= now).Select(kvp => kvp.Key).ToList())
                {
                    m_approximateScanFinishTimes.Remove(orphan);
                }
                // The offset becomes the latest predicted finish among the other adapters. For
                // example, at 10:00 with another scan expected to end at 10:20 the offset is 20
                // minutes; with none left it stays zero.
                foreach (var scanEndTimes in m_approximateScanFinishTimes.Values)
                {
                    if (scanEndTimes - now >= offset)
                    {
                        offset = scanEndTimes - now;
                    }
                }
                //makes no sence to schedule adapters index tasks to far in the future so lets just adjust it to a max value e.g. 60 minutes
                TimeSpan maxOffsetValue = TimeSpan.FromMinutes(60);
                // Any offset above 60 minutes is capped at 60 minutes, so a long queue of
                // predicted scans cannot push this one further out.
                if (offset > maxOffsetValue)
                {
                    if (Log.Common.IsLogEnabled(ATLogLevel.Debug))
                    {
                        Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.VirtualDirectory.GetOffset", "IndexScanOffset for adapter '" + a_adapterName + "' was '" + offset.GetAsLogTime() + "'. Max value exceeded => set to max value " + maxOffsetValue.GetAsLogTime() + ".");
                    }
                    offset = maxOffsetValue;
                }

                startTimestamp = now.Add(offset);
                // Example with the offset at 20 minutes and a 5 minute duration: if the latest
                // finish is 10:30, then 10:25 is before it and the 20 minutes stand; if it is
                // 10:22, the inner check decides.
                if (startTimestamp.Add(a_lastScanDuration) >= a_latestScanFinishTime)//since we dont know how long the adapter scan will take, make shure its half way after the last task finished at earliest (though we cant guarantee that no two task are running at the same time, if the last time for this adapter was underestimated, further runs may collide)
                {
                    // With a latest finish of 10:03, now plus 5 minutes is 10:05, which is already
                    // later, so the scan starts at once.
                    if (now.Add(a_lastScanDuration) >= a_latestScanFinishTime)//task must immediately start
                    {
                        offset = TimeSpan.Zero;
                    }
                    else//find a time where it is shure that our task will not collide
                    {
                        // With a latest finish of 10:22, the room is 22 minus 5 = 17 minutes, and
                        // a random offset below 17 minutes is chosen so that scans in this case do
                        // not all start together.
                        var timespanForOffset = a_latestScanFinishTime.Subtract(now);
                        offset = timespanForOffset.Subtract(a_lastScanDuration);
                        offset = TimeSpan.FromMilliseconds(new Random().Next((int)offset.TotalMilliseconds));
                    }
                }

                // The 10 percent reserve applies only to the recorded finish time, not to the
                // returned offset; 5 minutes becomes 5.5 minutes.
                a_lastScanDuration = TimeSpan.FromMilliseconds(a_lastScanDuration.TotalMilliseconds * 1.1);//little reserve

                // The recorded finish, for example 10:20 plus 5.5 minutes = 10:25:30, is what
                // other adapters wait for on their next call, until it passes and is cleaned up.
                m_approximateScanFinishTimes.Add(a_adapterName, now.Add(offset).Add(a_lastScanDuration));//add new expected finish time

                if (Log.Common.IsLogEnabled(ATLogLevel.Debug))
                {
                    Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.VirtualDirectory.GetOffset", "IndexScanOffset for adapter '" + a_adapterName + "' was set to '" + offset.GetAsLogTime() + "'.");
                }

            }
            finally
            {
                m_rwLockOffsetManager.ExitWriteLock();
            }

            return offset;
        }
        #endregion

        #region license handling
        /// <summary>
        /// Stored as is; nothing in this class reads LicenseInfo.
        /// </summary>
        internal void SetLicenseInfo(VDLicenseInfo a_licenseInfo)
        {
            LicenseInfo = a_licenseInfo;
        }

        public VDLicenseInfo LicenseInfo { get; private set; }

        /// <summary>
        /// An existing warning for the key is replaced by the new one. A null warning is stored
        /// too, which hides the key from GetLicenseWarnings.
        /// </summary>
        public void UpdateLicenseWarning(string a_key, VDLicenseWarning a_warning)
        {
            m_licenseWarnings.AddOrUpdate(a_key, a_warning, (a_s, a_licenseWarning) => a_warning);
        }

        /// <summary>
        /// Returns a new dictionary holding only the non-null warnings at the time of the call, so
        /// later updates do not change it.
        /// </summary>
        internal Dictionary<string, VDLicenseWarning> GetLicenseWarnings()
        {
            return m_licenseWarnings
                .Where(a_warning => a_warning.Value != null)
                .ToDictionary(a_warning => a_warning.Key, a_warning => a_warning.Value);
        }

        /// <summary>
        /// Returns a collector for the two product codes handled here and null for any other. Each
        /// collector is built on its first request and the same instance is returned afterwards;
        /// the collector for 47 requests both 45 and 47.
        /// </summary>
        public ATLicenseClientCollector GetLicenseCollector(int a_productCode)
        {

            switch (a_productCode)
            {
                case 45:
                    if (m_licCollectorAppLink == null)
                    {
                        var licRequest = new ATLicenseRequest[]
                        {
                            new ATLicenseRequest() 
                            {
                                ProductCode = 45,
                                Edition = 1,
                                Version = 10
                            }
                        };
                        m_licCollectorAppLink = new ATLicenseClientCollector(licRequest);
                    }

                    return m_licCollectorAppLink;
                case 47:
                    if (m_licCollectorAppLinkPlus == null)
                    {
                        var licRequest = new ATLicenseRequest[]
                        {
                            new ATLicenseRequest()
                            {
                                ProductCode = 45,
                                Edition = 1,
                                Version = 10
                            },
                            new ATLicenseRequest()
                            {
                                ProductCode = 47,
                                Edition = 1,
                                Version = 10
                            }
                        };
                        m_licCollectorAppLinkPlus = new ATLicenseClientCollector(licRequest);
                    }

                    return m_licCollectorAppLinkPlus;
                default:
                    return null;
            }
        }
        #endregion
    }
}
