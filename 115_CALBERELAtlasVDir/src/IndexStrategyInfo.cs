using System;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Scan statistics of an index strategy: the last finished scan (persisted by the repository) and the
    /// scan that is running.
    /// </summary>
    public class IndexStrategyInfo
    {
        private DateTime m_currentScanStart = DateTime.MinValue;

        public DateTime LastScanDate { get; set; }
        public TimeSpan LastScanDuration { get; set; }
        public int LastScanContactCount { get; set; }
        public int CurrentScanContactCount { get; set; }

        public bool ScanRunning
        {
            get { return m_currentScanStart != DateTime.MinValue; }
        }

        public void ScanStarted()
        {
            m_currentScanStart = DateTime.Now;
            CurrentScanContactCount = 0;
        }

        /// <summary>
        /// A finished scan becomes the last scan; an aborted one leaves the last scan as it was.
        /// </summary>
        public void ScanStopped(bool a_finished)
        {
            if (a_finished && ScanRunning)
            {
                LastScanDate = m_currentScanStart;
                LastScanDuration = DateTime.Now - m_currentScanStart;
            }
            m_currentScanStart = DateTime.MinValue;
        }

        public VDIndexInfo GetIndexInfo()
        {
            VDIndexInfo info = new VDIndexInfo();
            info.SetInfo(VDIndexInfo.LAST_SCAN_DATE, LastScanDate);
            info.SetInfo(VDIndexInfo.LAST_SCAN_DURATION, LastScanDuration);
            info.SetInfo(VDIndexInfo.LAST_SCAN_CONTACT_COUNT, LastScanContactCount);
            if (ScanRunning)
            {
                info.SetInfo(VDIndexInfo.CURRENT_SCAN_DATE, m_currentScanStart);
                info.SetInfo(VDIndexInfo.CURRENT_SCAN_DURATION, DateTime.Now - m_currentScanStart);
                info.SetInfo(VDIndexInfo.CURRENT_SCAN_CONTACT_COUNT, CurrentScanContactCount);
            }
            return info;
        }
    }
}
