/*
 * Drives a delta-query index through timers and cycle objects. SetConfiguration supplies the
 * adapter, delta period and two callbacks, and must come before Initialize and Activate, which
 * both use the adapter. Activate arms a one-shot full-scan timer; when it fires, a subclass-built
 * full cycle goes to the full-query callback, and a successful finish arms a one-shot delta timer
 * whose cycles go to the delta callback and which restarts after each delta finishes. This runs
 * under SyncRoot, and m_scanRunning, true while a cycle is out, decides AddToIndexCache. Two
 * abstract cycle bases make abort and finish take effect once and report back through a callback.
 */
using System;
using System.Timers;
using CALBEREL.Atlas.ExtensionMethods;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.IndexRepository;
using CALBEREL.Atlas.VDir.Extensions;

namespace CALBEREL.Atlas.VDir
{
    // -------------------------------------------------------------------------

    public abstract class VDIndexStrategyDeltaQueryBase : VDIndexStrategyBase
    {
        //-----

        protected VDAdapterBase m_adapter;
        protected StartFullQueryCycle m_onStartFullQueryCycle;
        protected StartDeltaQueryCycle m_onStartDeltaQueryCycle;
        protected bool m_active;

        public override VDIndexInfo GetIndexInfo()
        {
            VDIndexInfo info = IndexInfo.GetIndexInfo();
            // TimeSpan.Minutes is the 0 to 59 minute component, so a 1 h 30 min period is reported
            // as 30.
            info.SetInfo("ONGOING_DELTA_ADJUSTMENT_IN_MINUTES", m_deltaQueryPeriod.Minutes);
            return info; 
        }

        public override void Initialize()
        {
            try
            {
                lock (SyncRoot)
                {
                    // The repository is initialized with whatever adapter SetConfiguration stored,
                    // null if it was never called.
                    Repository.Initialize(m_adapter);
                    Repository.CreateRepositoryIfNotExistent();

                    // Fills IndexInfo from the repository; StartFullScanTimer later reads
                    // LastScanDuration from it.
                    Repository.ReadIndexStrategyInfo(IndexInfo);
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyDeltaQueryBase.Initialize", ex);
            }
        }

        public void SetConfiguration(VDAdapterBase a_adapter, TimeSpan a_deltaQueryPeriod, StartFullQueryCycle a_onStartFullQueryCycle, StartDeltaQueryCycle a_onStartDeltaQueryCycle)
        {
            try
            {
                lock (SyncRoot)
                {
                    m_adapter = a_adapter;
                    m_deltaQueryPeriod = a_deltaQueryPeriod;
                    m_onStartFullQueryCycle = a_onStartFullQueryCycle;
                    m_onStartDeltaQueryCycle = a_onStartDeltaQueryCycle;
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyDeltaQueryBase.Initialize", ex);
            }
        }




        public override void Activate()
        {
            try
            {
                lock (SyncRoot)
                {
                    // A second Activate while active is a no-op, so this path never arms the
                    // timers twice.
                    if (m_active)
                    {
                        return;
                    }
                    m_active = true;
                    // No cycle is out yet, so AddToIndexCache answers true until the first scan
                    // starts.
                    m_scanRunning = false;
                    Repository.ActivateRepository(out bool l_compressed);
                    // Info is read again after activation, so the full-scan offset below sees the
                    // repository's current values.
                    Repository.ReadIndexStrategyInfo(IndexInfo);

                    StartFullScanTimer();
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyDeltaQueryBase.Activate", ex);
            }
        }

        // ---------------------------------------------------------------------
        // Scan timer

        private Timer m_fullScanTimer;

        private void StartFullScanTimer()
        {
            try
            {
                // The adapter turns the last scan duration into the delay before the next full
                // scan.
                TimeSpan l_fullScanOffset = m_adapter.GetIndexScanOffset(IndexInfo.LastScanDuration, DateTime.MaxValue);
                // System.Timers.Timer rejects an interval of zero, so 1 ms is the shortest delay
                // that still arms it.
                if (l_fullScanOffset == TimeSpan.Zero)
                {
                    // Avoid running both timers at the same time
                    l_fullScanOffset = TimeSpan.FromMilliseconds(1);
                }

                m_fullScanTimer = new Timer(l_fullScanOffset.TotalMilliseconds);
                // One-shot: after it fires, a new full scan is scheduled only by Activate,
                // RescanIndex or UpdateIndex.
                m_fullScanTimer.AutoReset = false;
                // Elapsed runs on a thread-pool thread, which is why the handler takes SyncRoot.
                m_fullScanTimer.Elapsed += OnFullScanTimerElapsed;
                m_fullScanTimer.Start();

                if (Log.Common.IsDebugEnabled)
                {
                    Log.Common.LOG_DEBUG("CALBEREL.Atlas.VDir.VDIndexStrategyDeltaQueryBase.StartFullScanTimer", m_adapter.GetConfiguration().GetNameForLog() +
                                                                             " FullScan-interval: " + l_fullScanOffset.GetAsLogTime());
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyDeltaQueryBase.StartFullScanTimer", ex);
            }
        }

        protected abstract IVDFullCycle CreateFullScanCycle();

        private void OnFullScanTimerElapsed(object sender, ElapsedEventArgs args)
        {
            try
            {
                AuthenticationCallContext.DeleteContext();

                lock (SyncRoot)
                {
                    // Deactivate may run between the timer firing and this lock; then no cycle
                    // starts.
                    if (!m_active)
                        return;
                    m_scanRunning = true;

                    m_fullCycle = CreateFullScanCycle();
                    // The callback runs under SyncRoot. Monitor locks are reentrant, so a cycle
                    // that finishes or aborts on this thread can enter OnFullScanCycleFinished
                    // without deadlock. If SetConfiguration was never called, the null delegate
                    // throws and the error is only logged, leaving m_scanRunning true.
                    m_onStartFullQueryCycle(m_fullCycle);
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyDeltaQueryBase.OnFullScanTimerElapsed", ex);
            }
        }

        private void StopFullScanTimer()
        {
            try
            {
                if (m_fullScanTimer == null)
                    return;
                m_fullScanTimer.Stop();
                m_fullScanTimer.Dispose();
                m_fullScanTimer = null;

                // Aborting signals false, which re-enters SyncRoot (held by every caller here) in
                // OnFullScanCycleFinished. That clears m_fullCycle and m_scanRunning and arms no
                // delta timer.
                m_fullCycle?.AbortCycle();
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyDeltaQueryBase.StopFullScanTimer", ex);
            }
        }

        /// <summary>
        /// Called from the full cycle's signal. On failure nothing is rescheduled until Activate,
        /// RescanIndex or UpdateIndex re-arms the full scan.
        /// </summary>
        protected void OnFullScanCycleFinished(bool a_succeeded)
        {
            lock (SyncRoot)
            {
                m_fullCycle = null;
                m_scanRunning = false;

                if (a_succeeded)
                    StartDeltaQueryTimer();
            }
        }






        // ---------------------------------------------------------------------
        // Deltaquery timer

        private TimeSpan m_deltaQueryPeriod;
        /// <summary>
        /// One-shot timer restarted after each delta cycle instead of auto-repeating, so the period
        /// counts from the end of the previous delta cycle.
        /// </summary>
        private Timer m_deltaQueryTimer;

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
                    // Flags are cleared before the timers stop, so a timer callback already
                    // waiting on SyncRoot returns without starting a cycle.
                    m_active = false;
                    m_scanRunning = false;
                    StopFullScanTimer();
                    StopDeltaQueryTimer();
                    // The repository is deactivated last, after the Stop calls have aborted any
                    // running cycle.
                    Repository.DeactivateRepository();
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyDeltaQueryBase.Deactivate", ex);
            }
        }

        public override void Deinitialize()
        {
            try
            {
                lock (SyncRoot)
                {
                    // Timers are not touched here; Deactivate is what stops them.
                    Repository.Deinitialize();
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyDeltaQueryBase.Deinitialize", ex);
            }
        }



        public override void RescanIndex()
        {
            try
            {
                lock (SyncRoot)
                {
                    // Timers stop and running cycles abort before the data is removed, so no cycle
                    // writes into the emptied repository.
                    StopFullScanTimer();
                    StopDeltaQueryTimer();
                    Repository.RemoveRepositoryData();
                    // This re-arms the timer even when inactive; the elapsed handler then sees
                    // m_active false and starts nothing.
                    StartFullScanTimer();
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyDeltaQueryBase.RescanIndex", ex);
            }
        }
        public override void UpdateIndex()
        {
            try
            {
                lock (SyncRoot)
                {
                    StopFullScanTimer();
                    StopDeltaQueryTimer();
                    // Same restart as RescanIndex but keeps the existing data, so the next full
                    // scan runs after the adapter's offset.
                    StartFullScanTimer();
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyDeltaQueryBase.UpdateIndex", ex);
            }
        }
        public override void CleanUp()
        {
            try
            {
                lock (SyncRoot)
                {
                    StopFullScanTimer();
                    StopDeltaQueryTimer();
                    Repository.DeleteRepository();
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyDeltaQueryBase.CleanUp", ex);
            }
        }

        // ---------------------------------------------------------------------
        // DeltaQuery-Cycle

        protected abstract IVDDeltaCycle CreateDeltaQueryCycle();

        private void StartDeltaQueryTimer()
        {
            try
            {
                // A zero or negative period makes the Timer constructor throw; the error is logged
                // and no delta query is scheduled.
                m_deltaQueryTimer = new Timer(m_deltaQueryPeriod.TotalMilliseconds);
                m_deltaQueryTimer.AutoReset = false;
                m_deltaQueryTimer.Elapsed += OnDeltaQueryTimerElapsed;
                m_deltaQueryTimer.Start();
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyDeltaQueryBase.StartDeltaQueryTimer", ex);
            }
        }

        private void OnDeltaQueryTimerElapsed(object sender, ElapsedEventArgs args)
        {
            try
            {
                AuthenticationCallContext.DeleteContext();

                lock (SyncRoot)
                {
                    // Same race guard as the full-scan handler: a deactivation that won the lock
                    // stops the cycle here.
                    if (!m_active)
                    {
                        return;
                    }
                    m_scanRunning = true;

                    m_deltaQueryCycle = CreateDeltaQueryCycle();
                    // Runs under SyncRoot like the full-scan callback; the delta cycle signals
                    // back through OnDeltaQueryFinished.
                    m_onStartDeltaQueryCycle(m_deltaQueryCycle);
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyDeltaQueryBase.OnDeltaQueryTimerElapsed", ex);
            }
        }

        private void StopDeltaQueryTimer()
        {
            try
            {
                if (m_deltaQueryTimer == null)
                {
                    return;
                }
                m_deltaQueryTimer.Stop();
                m_deltaQueryTimer.Dispose();
                m_deltaQueryTimer = null;

                // Aborting signals false to OnDeltaQueryFinished, which re-enters the held
                // SyncRoot; the timer is already null there, so nothing restarts.
                m_deltaQueryCycle?.AbortCycle();
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyDeltaQueryBase.StopDeltaQueryTimer", ex);
            }
        }

        protected void OnDeltaQueryFinished(bool a_succeeded)
        {
            lock (SyncRoot)
            {
                m_fullCycle = null;
                m_scanRunning = false;
                // Start on a one-shot timer schedules one more period, so delta queries repeat
                // whether or not the cycle succeeded. A stopped timer is null and is skipped.
                m_deltaQueryTimer?.Start();
            }
        }

        // ---------------------------------------------------------------------
        // Cycles


        private IVDFullCycle m_fullCycle;
        private IVDDeltaCycle m_deltaQueryCycle;
        /// <summary>
        /// Set when a cycle is handed out, and cleared by the finish callbacks, Activate and
        /// Deactivate.
        /// </summary>
        private bool m_scanRunning;

        /// <summary>
        /// Whatever user id is passed, the answer is false while any cycle is out and true
        /// otherwise; the flag is read without the lock.
        /// </summary>
        public override bool AddToIndexCache(string a_userId)
        {
            return !m_scanRunning;
        }
    }



    /// <summary>
    /// Base of a full-scan cycle. Its own lock and m_active flag make StartCycle, AddContact,
    /// AbortCycle and FinishCycle no-ops once the cycle has ended, and only the first of abort or
    /// finish takes effect.
    /// </summary>
    internal abstract class VDIndexStrategyDeltaQueryFullScanCycleBase : IVDFullCycle
    {
        private Action<bool> m_signalCycleFinished;
        private object SyncRoot { get; } = new object();
        private bool m_active;

        protected IVDIndexRepositoryDeltaQueryBase Repository { get; private set; }
        protected IndexStrategyInfo IndexInfo { get; private set; }

        public VDIndexStrategyDeltaQueryFullScanCycleBase(IndexStrategyInfo a_strategyInfo, IVDIndexRepositoryDeltaQueryBase a_repository, Action<bool> a_signalCycleFinished)
        {
            m_signalCycleFinished = a_signalCycleFinished;
            Repository = a_repository;
            IndexInfo = a_strategyInfo;
            m_active = true;
        }

        public void StartCycle()
        {
            lock (SyncRoot)
            {
                if (!m_active)
                    return;
                // ScanStarted on the shared IndexStrategyInfo runs before the subclass prepares
                // the repository.
                IndexInfo.ScanStarted();
                StartCycleSynced();
            }
        }

        public void AddContact(RfcSearchResultEntry a_entry)
        {
            lock (SyncRoot)
            {
                if (!m_active)
                    return;
                AddContactSynced(a_entry);
            }
        }

        protected abstract void StartCycleSynced();
        protected abstract void AddContactSynced(RfcSearchResultEntry a_entry);

        public virtual void AbortCycle()
        {
            lock (SyncRoot)
            {
                if (!m_active)
                    return;
                m_active = false;
                AbortCycleSynced();
                // The scan is recorded as stopped without success; no contact count or info is
                // persisted on abort.
                IndexInfo.ScanStopped(false);
            }
            // Signalled outside this lock, so the strategy lock the callback takes is not
            // requested while the cycle lock is held; the strategy aborts cycles in the opposite
            // order.
            m_signalCycleFinished(false);
        }

        public virtual void FinishCycle()
        {
            lock (SyncRoot)
            {
                if (!m_active)
                    return;
                m_active = false;
                // The contact count is read before FinishCycleSynced; then the info is marked
                // successful and persisted.
                IndexInfo.LastScanContactCount = Repository.ContactCount;
                FinishCycleSynced();
                IndexInfo.ScanStopped(true);
                Repository.PersistIndexStrategyInfo(IndexInfo);
            }
            m_signalCycleFinished(true);
        }

        protected abstract void AbortCycleSynced();
        protected abstract void FinishCycleSynced();
    }



    /// <summary>
    /// Delta-cycle counterpart with add, update and remove; unlike the full cycle it does not call
    /// ScanStarted or ScanStopped.
    /// </summary>
    internal abstract class VDIndexStrategyDeltaQueryDeltaQueryCycleBase : IVDDeltaCycle
    {
        private Action<bool> m_signalCycleFinished;
        private object SyncRoot { get; } = new object();
        private bool m_active;

        protected IVDIndexRepositoryDeltaQueryBase Repository { get; private set; }
        protected IndexStrategyInfo IndexInfo { get; private set; }

        public VDIndexStrategyDeltaQueryDeltaQueryCycleBase(IndexStrategyInfo a_strategyInfo, IVDIndexRepositoryDeltaQueryBase a_repository, Action<bool> a_signalCycleFinished)
        {
            IndexInfo = a_strategyInfo;
            m_signalCycleFinished = a_signalCycleFinished;
            Repository = a_repository;
            m_active = true;
        }

        public void StartCycle()
        {
            lock (SyncRoot)
            {
                if (!m_active)
                    return;
                StartCycleSynced();
            }
        }

        protected abstract void StartCycleSynced();

        public void AddContact(RfcSearchResultEntry a_entry)
        {
            lock (SyncRoot)
            {
                if (!m_active)
                    return;
                AddContactSynced(a_entry);
            }
        }

        public virtual void UpdateContact(RfcSearchResultEntry a_entry)
        {
            lock (SyncRoot)
            {
                if (!m_active)
                    return;
                UpdateContactSynced(a_entry);
            }
        }

        public virtual void RemoveContact(string a_entryId)
        {
            lock (SyncRoot)
            {
                if (!m_active)
                    return;
                RemoveContactSynced(a_entryId);
            }
        }

        protected abstract void AddContactSynced(RfcSearchResultEntry a_entry);
        protected abstract void UpdateContactSynced(RfcSearchResultEntry a_entry);
        protected abstract void RemoveContactSynced(string a_entryId);

        public virtual void AbortCycle()
        {
            lock (SyncRoot)
            {
                if (!m_active)
                    return;
                m_active = false;
                AbortCycleSynced();
            }
            m_signalCycleFinished(false);
        }

        protected abstract void AbortCycleSynced();

        public virtual void FinishCycle()
        {
            lock (SyncRoot)
            {
                if (!m_active)
                    return;
                m_active = false;
                // Info is persisted before FinishCycleSynced, so a count the subclass sets in its
                // finish step is not in what is saved here.
                Repository.PersistIndexStrategyInfo(IndexInfo);
                FinishCycleSynced();
            }
            m_signalCycleFinished(true);
        }

        protected abstract void FinishCycleSynced();
    }
}
