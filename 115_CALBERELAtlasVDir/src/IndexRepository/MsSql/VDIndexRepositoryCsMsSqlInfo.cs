/*
 * Holds settable values describing a scan: its id, its search table name, and the last scan's
 * date, duration and contact count.
 */
using System;

namespace CALBEREL.Atlas.VDir.IndexRepository.MsSql
{
    public class VDIndexRepositoryCsMsSqlInfo
    {
        public Int32 ScanId { get; set; }
        public string SearchTableName { get; set; }
        public DateTime LastScanDate { get; set; }
        public TimeSpan LastScanDuration { get; set; }
        public int LastScanContactCount { get; set; }
    }
}
