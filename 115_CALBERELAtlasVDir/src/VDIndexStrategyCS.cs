/*
 * Cyclic full-scan strategy. The constructor picks a CyclicScan repository for the base's
 * full-text engine, and AddContact feeds scanned entries into it under the shared lock. Each entry
 * is counted, and the inserts pause every so many entries to throttle the load.
 */
using System;
using System.Threading;
using CALBEREL.Atlas.VDir.LDAP;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.IndexRepository;

namespace CALBEREL.Atlas.VDir
{
    // -------------------------------------------------------------------------

    public class VDIndexStrategyCS : VDIndexStrategyFullScanBase
    {
        //-----

        public VDIndexStrategyCS()
        {
            IndexStrategyType = "CyclicScan";
            // The as-cast leaves Repository null if the factory returns some other type.
            base.Repository = VDIndexRepositoryFactory.CreateIndexRepository(IndexStrategyType, VDIndexStrategyFullScanBase.FullTextSearchEngine) as IVDIndexRepositoryScanUserIndependent;
        }

        public override bool ReplicationStrategy { get { return false; } }
        private IVDIndexRepositoryScanUserIndependent Repository { get { return (IVDIndexRepositoryScanUserIndependent)base.Repository; } }

        // ---------------------------------------------------------------------
        // Add / Update / Remove

        public void AddContact(RfcSearchResultEntry a_entry)
        {
            if (a_entry == null)
            {
                return;
            }
            try
            {
                lock (SyncRoot)
                {                   
                    // Entries arriving when no scheduled scan is running are dropped without being
                    // counted.
                    if (!ScheduleScanRunning)
                        return;
                    IndexInfo.CurrentScanContactCount++;
                    // Throttle example: with RecordsCountBeforeSleep at 100, calls raise the
                    // counter to 100; the next call sees 100 >= 100, sleeps, resets to 0, then
                    // counts itself as 1. The sleep holds SyncRoot, so other callers wait too.
                    if (m_recordsInserted >= RecordsCountBeforeSleep)
                    {
                        //wait defined milliseconds if the insert operation exceed the specified contact count
                        Thread.Sleep(IndexSleepDuration);
                        m_recordsInserted = 0;
                    }
                    m_recordsInserted += 1;
                    Repository.AddContact(a_entry);
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyCS.AddContact", ex);
            }
        }
    }
}
