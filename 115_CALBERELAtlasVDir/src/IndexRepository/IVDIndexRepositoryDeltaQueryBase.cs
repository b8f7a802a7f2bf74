/*
 * Adds prepare, finish and abort steps for both full scans and delta queries, plus a contact
 * count.
 */
namespace CALBEREL.Atlas.VDir.IndexRepository
{
    public interface IVDIndexRepositoryDeltaQueryBase : IVDIndexRepositoryBase
    {
        void FullScanPrepare();
        void FullScanFinish();
        void FullScanAbort();

        void DeltaQueryPrepare();
        void DeltaQueryFinish();
        void DeltaQueryAbort();

        int ContactCount { get; }
    }
}
