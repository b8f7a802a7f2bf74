/*
 * Lifecycle contract for an adapter's index repository: initialize it with the adapter, create,
 * activate, deactivate, delete or clear its storage, provide search workers for an index strategy,
 * and read or persist strategy info.
 */
using CALBEREL.Atlas.VDir.Adapter;

namespace CALBEREL.Atlas.VDir.IndexRepository
{
    public interface IVDIndexRepositoryBase
    {
        void Initialize(VDAdapterBase a_adapter);
        void Deinitialize();

        IVDSearchWorker GetSearchWorker(IVDIndexStrategy a_indexStrategy);

        void CreateRepositoryIfNotExistent();
        void ActivateRepository(out bool a_needScan);
        void DeactivateRepository();
        void DeleteRepository();
        void RemoveRepositoryData();

        void ReadIndexStrategyInfo(IndexStrategyInfo a_strategyInfo);
        void PersistIndexStrategyInfo(IndexStrategyInfo a_strategyInfo);
    }
}
