/*
 * Builds one index shared by all users. During a scheduled scan the adapter pushes each contact
 * through AddContact, which hands it to the user-independent repository with the same throttling
 * as the per-user strategy.
 */
using System;
using System.Threading;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.IndexRepository;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Index strategy, the adapter fetches all addresses each scan run
    /// This index strategy creates one index for all users with a scan strategy
    /// </summary>
    public class VDIndexStrategyCSR : VDIndexStrategyFullScanBase
    {
        #region implementation VDIndexStrategyBase

        public VDIndexStrategyCSR()
        {
            IndexStrategyType = "CyclicScanWithReplication";
            // The factory is keyed by the type set on the previous line, so the order matters.
            base.Repository = VDIndexRepositoryFactory.CreateIndexRepository(IndexStrategyType, FullTextSearchEngine) as IVDIndexRepositoryScanUserIndependent;
        }

        public override bool ReplicationStrategy => true;

        private IVDIndexRepositoryScanUserIndependent Repository
        {
            get { return (IVDIndexRepositoryScanUserIndependent)base.Repository; }
        }

        #endregion

        #region implementation VDIndexStrategy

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
                    // Contacts arriving outside a scheduled scan are dropped without being
                    // counted.
                    if (!ScheduleScanRunning)
                    {
                        return;
                    }
                    IndexInfo.CurrentScanContactCount++;

                    // The sleep holds SyncRoot, pausing every caller until the counter restarts at
                    // 1.
                    if (m_recordsInserted >= RecordsCountBeforeSleep)
                    {
                        // prevent signalr resp. lucene full disk error
                        Thread.Sleep(IndexSleepDuration);
                        m_recordsInserted = 0;
                    }

                    m_recordsInserted++;
                    Repository.AddContact(a_entry);
                }
            }
            catch (Exception exc)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDIndexStrategyCSR.AddContact", exc);
            }
        }
        #endregion
    }
}
