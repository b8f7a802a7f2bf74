/*
 * Binds the delta-query strategy to a user-independent replication repository. The strategy builds
 * full-scan and delta cycles over that repository and wires each cycle's finish signal back to its
 * own callbacks. The full cycle adds to CurrentScanContactCount as the repository accepts entries.
 * The delta cycle adjusts LastScanContactCount on adds and removes and resets it from the
 * repository's count when it ends.
 */
using System;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.IndexRepository;

namespace CALBEREL.Atlas.VDir
{
    // -------------------------------------------------------------------------

    /// <summary>
    /// Deltaquery index strategy used for replication.
    /// </summary>
    public class VDIndexStrategyDeltaQueryUserIndependentReplication : VDIndexStrategyDeltaQueryBase
    {
        //-----

        protected IVDIndexRepositoryDeltaQueryUserIndependent Repository { get; private set; }

        public VDIndexStrategyDeltaQueryUserIndependentReplication()
        {
            IndexStrategyType = "DeltaQueryUserIndependentReplication";
            // The typed property, which hides the base one, and base.Repository are given the same
            // object, so base-class calls and cycles share one instance. The as-cast leaves both
            // null on a type mismatch.
            Repository = VDIndexRepositoryFactory.CreateIndexRepository(IndexStrategyType, "Lucene") as IVDIndexRepositoryDeltaQueryUserIndependent;
            base.Repository = Repository;
        }
        public override bool ReplicationStrategy { get { return true; } }

        protected override IVDFullCycle CreateFullScanCycle()
        {
            // The cycle gets the same IndexStrategyInfo object the strategy reports from, and the
            // lambda routes its result to OnFullScanCycleFinished.
            return new VDIndexStrategyDeltaQueryFullScanCycleUserIndependentReplication(IndexInfo, Repository, (bool succeeded) => { OnFullScanCycleFinished(succeeded); });
        }

        protected override IVDDeltaCycle CreateDeltaQueryCycle()
        {
            return new VDIndexStrategyDeltaQueryDeltaQueryCycleUserIndependentReplication(IndexInfo, Repository, (bool succeeded) => { OnDeltaQueryFinished(succeeded); });
        }
    }



    internal class VDIndexStrategyDeltaQueryFullScanCycleUserIndependentReplication : VDIndexStrategyDeltaQueryFullScanCycleBase
    {
        protected IVDIndexRepositoryDeltaQueryUserIndependent Repository { get; private set; }

        public VDIndexStrategyDeltaQueryFullScanCycleUserIndependentReplication(IndexStrategyInfo a_strategyInfo, IVDIndexRepositoryDeltaQueryUserIndependent a_repository, Action<bool> a_signalCycleFinished) : base(a_strategyInfo, a_repository, a_signalCycleFinished)
        {
            Repository = a_repository;
        }

        protected override void StartCycleSynced()
        {
            Repository.FullScanPrepare();
        }
        protected override void AddContactSynced(LDAP.Rfc2251.RfcSearchResultEntry a_entry)
        {
            // Only entries the repository reports as added are counted.
            if (Repository.FullScanAddContact(a_entry))
            {
                IndexInfo.CurrentScanContactCount += 1;
            }
        }
        protected override void AbortCycleSynced()
        {
            Repository.FullScanAbort();
        }
        protected override void FinishCycleSynced()
        {
            Repository.FullScanFinish();
        }
    }



    internal class VDIndexStrategyDeltaQueryDeltaQueryCycleUserIndependentReplication : VDIndexStrategyDeltaQueryDeltaQueryCycleBase
    {
        protected IVDIndexRepositoryDeltaQueryUserIndependent Repository { get; private set; }

        public VDIndexStrategyDeltaQueryDeltaQueryCycleUserIndependentReplication(IndexStrategyInfo a_strategyInfo, IVDIndexRepositoryDeltaQueryUserIndependent a_repository, Action<bool> a_signalCycleFinished) : base(a_strategyInfo, a_repository, a_signalCycleFinished)
        {
            Repository = a_repository;
        }

        protected override void StartCycleSynced()
        {
            Repository.DeltaQueryPrepare();
        }

        protected override void AddContactSynced(LDAP.Rfc2251.RfcSearchResultEntry a_entry)
        {
            if (Repository.DeltaQueryAddContact(a_entry))
            {
                // Delta additions raise the count of the last completed scan, not the current one.
                IndexInfo.LastScanContactCount += 1;
            }
        }
        protected override void UpdateContactSynced(LDAP.Rfc2251.RfcSearchResultEntry a_entry)
        {
            Repository.DeltaQueryUpdateContact(a_entry);
        }
        protected override void RemoveContactSynced(string a_entryId)
        {
            // Decrements only when the repository removed something and the count is nonzero, so a
            // count of 0 is never decremented.
            if (Repository.DeltaQueryRemoveContact(a_entryId) && IndexInfo.LastScanContactCount != 0)
            {
                IndexInfo.LastScanContactCount -= 1;
            }
        }
        protected override void AbortCycleSynced()
        {
            Repository.DeltaQueryAbort();
            // After an abort the count is reset to what the repository holds, discarding the
            // running adjustments.
            IndexInfo.LastScanContactCount = Repository.ContactCount;
        }
        protected override void FinishCycleSynced()
        {
            Repository.DeltaQueryFinish();
            // After finishing, the count comes from the repository; the base already persisted the
            // info before this step.
            IndexInfo.LastScanContactCount = Repository.ContactCount;
        }
    }
}
