/*
 * Adds prepare, finish and abort steps for a scan to the base repository.
 */
namespace CALBEREL.Atlas.VDir.IndexRepository
{
    public interface IVDIndexRepositoryScanBase : IVDIndexRepositoryBase
    {
        void PrepareScan();
        void FinishScan();
        void AbortScan();
    }
}
