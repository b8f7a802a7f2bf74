using System;
using System.Timers;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.IndexRepository;

namespace CALBEREL.Atlas.VDir
{
    // -------------------------------------------------------------------------

    /// <summary>
    /// Index strategy that rebuilds the whole index in each scan: the schedule (or an empty index)
    /// starts a scan, the adapter delivers its contacts through AddContact and ends the scan with
    /// ScanFinished or ScanAborted.
    /// </summary>
    public abstract class VDIndexStrategyFullScanBase : VDIndexStrategyBase
    {
        //-----

        /// <summary>
        /// The client keeps its index in Lucene.
        /// </summary>
        protected static string FullTextSearchEngine => VDFullTextSearchEngineType.Lucene;

        protected VDAdapterBase m_adapter;
        protected bool m_active;
        protected bool m_scheduleScanRunning;
        protected int m_recordsInserted;

        private VDIndexSchedule m_schedule;
        private Timer m_scheduleTimer;
        private bool m_needScan;

        /// <summary>
        /// Contacts inserted before the inserting thread sleeps IndexSleepDuration milliseconds.
        /// </summary>
        protected int RecordsCountBeforeSleep { get; set; } = 1000;
        protected int IndexSleepDuration { get; set; } = 100;

        private IVDIndexRepositoryScanBase ScanRepository => (IVDIndexRepositoryScanBase)Repository;

        /// <summary>
        /// Fired when the schedule starts a scan; the adapter then delivers its contacts.
        /// </summary>
        public event OnScheduleEventHandler OnSchedule;

        /// <summary>
        /// Fired when a scan starts or ends (index running, last index update, success).
        /// </summary>
        public event Action<AdapterStateInfo> OnAdapterStateChanged;

        public virtual bool ScheduleScanRunning
        {
            get { return m_scheduleScanRunning; }
            protected set { m_scheduleScanRunning = value; }
        }

        /// <summary>
        /// Time of the last finished scan, null before the first one.
        /// </summary>
        public DateTime? LastIndexUpdate
        {
            get { return IndexInfo.LastScanDate == DateTime.MinValue ? (DateTime?)null : IndexInfo.LastScanDate; }
        }

        /// <summary>
        /// A scan is forced (without waiting for the schedule) while the index holds nothing.
        /// </summary>
        protected virtual bool ForceScan
        {
            get { return m_needScan; }
        }

        /// <summary>
        /// set the configuration, only if the adapter is not active
        /// </summary>
        public void SetConfiguration(VDAdapterBase a_adapter, VDIndexSchedule a_schedule)
        {
            lock (SyncRoot)
            {
                m_adapter = a_adapter;
                m_schedule = a_schedule;
            }
        }

        public override void Initialize()
        {
            try
            {
                lock (SyncRoot)
                {
                    Repository.Initialize(m_adapter);
                    Repository.CreateRepositoryIfNotExistent();
                    Repository.ReadIndexStrategyInfo(IndexInfo);
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyFullScanBase.Initialize", ex);
            }
        }

        public override void Activate()
        {
            try
            {
                lock (SyncRoot)
                {
                    if (m_active)
                    {
                        return;
                    }
                    m_active = true;
                    Repository.ActivateRepository(out m_needScan);
                    Repository.ReadIndexStrategyInfo(IndexInfo);
                    StartScheduleTimer(ForceScan);
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyFullScanBase.Activate", ex);
            }
        }

        public override void Deactivate()
        {
            try
            {
                lock (SyncRoot)
                {
                    if (!m_active)
                    {
                        return;
                    }
                    m_active = false;
                    StopScheduleTimer();
                    if (ScheduleScanRunning)
                    {
                        ScanAborted();
                    }
                    Repository.DeactivateRepository();
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyFullScanBase.Deactivate", ex);
            }
        }

        public override void Deinitialize()
        {
            try
            {
                lock (SyncRoot)
                {
                    Repository.Deinitialize();
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyFullScanBase.Deinitialize", ex);
            }
        }

        public override void CleanUp()
        {
            try
            {
                lock (SyncRoot)
                {
                    StopScheduleTimer();
                    Repository.DeleteRepository();
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyFullScanBase.CleanUp", ex);
            }
        }

        /// <summary>
        /// Removes the indexed data and scans again at once.
        /// </summary>
        public override void RescanIndex()
        {
            try
            {
                lock (SyncRoot)
                {
                    StopScheduleTimer();
                    Repository.RemoveRepositoryData();
                    if (m_active)
                    {
                        StartScheduleTimer(true);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyFullScanBase.RescanIndex", ex);
            }
        }

        /// <summary>
        /// Scans at once; the new scan replaces the indexed data when it finishes.
        /// </summary>
        public override void UpdateIndex()
        {
            try
            {
                lock (SyncRoot)
                {
                    StopScheduleTimer();
                    if (m_active)
                    {
                        StartScheduleTimer(true);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyFullScanBase.UpdateIndex", ex);
            }
        }

        public override VDIndexInfo GetIndexInfo()
        {
            VDIndexInfo info = IndexInfo.GetIndexInfo();
            if (m_schedule != null)
            {
                info.SetInfo(VDIndexInfo.NEXT_SCAN_DATE, m_schedule.NextRunTime);
            }
            return info;
        }

        /// <summary>
        /// While a scan is running, callers are told not to add to the cache.
        /// </summary>
        public override bool AddToIndexCache(string a_userId)
        {
            return !ScheduleScanRunning;
        }

        // ---------------------------------------------------------------------
        // Scan

        /// <summary>
        /// Hands the scan to the adapter.
        /// </summary>
        protected virtual void FireOnScheduleEvent()
        {
            OnSchedule?.Invoke();
        }

        public void ScanFinished()
        {
            lock (SyncRoot)
            {
                if (!ScheduleScanRunning)
                {
                    return;
                }
                ScanRepository.FinishScan();
                IndexInfo.LastScanContactCount = IndexInfo.CurrentScanContactCount;
                IndexInfo.ScanStopped(true);
                Repository.PersistIndexStrategyInfo(IndexInfo);
                if (m_schedule != null)
                {
                    m_schedule.LastIndexUpdate = IndexInfo.LastScanDate;
                }
                m_needScan = false;
                ScheduleScanRunning = false;
                if (m_active)
                {
                    StartScheduleTimer(false);
                }
            }
            FireAdapterStateChanged(true);
        }

        public void ScanAborted()
        {
            lock (SyncRoot)
            {
                if (!ScheduleScanRunning)
                {
                    return;
                }
                ScanRepository.AbortScan();
                IndexInfo.ScanStopped(false);
                ScheduleScanRunning = false;
                if (m_active)
                {
                    StartScheduleTimer(false);
                }
            }
            FireAdapterStateChanged(false);
        }

        private void StartScheduleTimer(bool a_now)
        {
            StopScheduleTimer();

            // A scan without a schedule is only started on demand.
            if (!a_now && m_schedule == null)
            {
                return;
            }

            // System.Timers.Timer does not accept a zero interval.
            double interval = a_now ? 1 : Math.Max(1, (m_schedule.NextRunTime - DateTime.Now).TotalMilliseconds);
            m_scheduleTimer = new Timer(interval);
            m_scheduleTimer.AutoReset = false;
            m_scheduleTimer.Elapsed += OnScheduleTimerElapsed;
            m_scheduleTimer.Start();
        }

        private void StopScheduleTimer()
        {
            if (m_scheduleTimer == null)
            {
                return;
            }
            m_scheduleTimer.Stop();
            m_scheduleTimer.Dispose();
            m_scheduleTimer = null;
        }

        /// <summary>
        /// Runs on a thread pool thread, so it clears any authentication context left on that
        /// thread before starting the scan.
        /// </summary>
        private void OnScheduleTimerElapsed(object sender, ElapsedEventArgs args)
        {
            try
            {
                AuthenticationCallContext.DeleteContext();

                lock (SyncRoot)
                {
                    if (!m_active || ScheduleScanRunning)
                    {
                        return;
                    }
                    m_recordsInserted = 0;
                    ScanRepository.PrepareScan();
                    IndexInfo.ScanStarted();
                    ScheduleScanRunning = true;
                }
                FireAdapterStateChanged(null);
                FireOnScheduleEvent();
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyFullScanBase.OnScheduleTimerElapsed", ex);
            }
        }

        private void FireAdapterStateChanged(bool? a_succeeded)
        {
            try
            {
                var handler = OnAdapterStateChanged;
                if (handler == null || m_adapter == null)
                {
                    return;
                }
                var stateInfo = new AdapterStateInfo(m_adapter.VDirGuid, m_adapter.Guid);
                stateInfo.AddIndexInfo(ScheduleScanRunning, LastIndexUpdate, a_succeeded);
                handler(stateInfo);
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(ex);
            }
        }

        protected VDIndexStrategyFullScanBase() { }
    }
}
