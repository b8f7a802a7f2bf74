namespace CALBEREL.Atlas.VDir
{
    using System;
    using CALBEREL.Atlas.VDir;

    /// <summary>
    /// Delta Range when rescanning the index
    /// </summary>
    public interface IVDIndexScanOffsetManager
    {
        /// <summary>
        /// Gets a database read/scan offset for searching a delta to prevent permanent loss of data record changes while the whole scan.
        /// </summary>
        /// <param name="a_adapterName">The adapter name to calculate the offset.</param>
        /// <param name="a_lastScanDuration">The last scan duration time period.</param>
        /// <param name="a_latestScanFinishTime">The latest scan finish time.</param>
        /// <returns>The TimeSpan to use as offset for the new rescan.</returns>
        TimeSpan GetOffset(string a_adapterName, TimeSpan a_lastScanDuration, DateTime a_latestScanFinishTime);
    }
}
