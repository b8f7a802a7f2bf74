/*
 * Hands out preview records one at a time from a cache that is filled on first demand. On an empty
 * cache it runs a PreviewDataJob through the virtual directory and waits up to 10 seconds for it.
 * It then cycles round-robin through the cached records. ClearCache empties the list, so the next
 * request starts a new search.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CALBEREL.Atlas.VDir.Mapping;


namespace CALBEREL.Atlas.VDir.Endpoint
{
    class PreviewDataManager
    {
        private readonly IVDVirtualDirectory m_vdir;
        private readonly VDEndpointBase m_endpoint;
        private readonly List<VDRecord> m_results;
        private int m_index;

        public PreviewDataManager(IVDVirtualDirectory a_vdir, VDEndpointBase a_endpoint)
        {
            m_vdir = a_vdir;
            m_endpoint = a_endpoint;
            m_index = 0;
            m_results = new List<VDRecord>();
        }

        /// <summary>
        /// a_sid is used only when the cache is empty, and later calls return cached records
        /// whatever SID they pass. With three cached records, successive calls return the first,
        /// second, third, then the first again.
        /// </summary>
        public VDRecord GetSourceData(string a_sid)
        {
            if (IsCacheFilled())
            {
                return GetRecordFromCache();
            }

            ManualResetEvent jobFinishedEvent = new ManualResetEvent(false);

            PreviewDataJob job = PreviewDataJob.Create(jobFinishedEvent, m_vdir, m_endpoint, a_sid);
            m_vdir.AddJob(job);

            // Waits at most 10 seconds, and whatever the wait returns, the job's Results are read
            // afterwards.
            jobFinishedEvent.WaitOne(10000);
            AddResultsToCache(job);

            return GetRecordFromCache();
        }

        private bool IsCacheFilled()
        {
            return m_results.Count > 0;
        }

        /// <summary>
        /// Returns null when the search yielded no records.
        /// </summary>
        private VDRecord GetRecordFromCache()
        {
            if (IsCacheEmpty())
            {
                return null;
            }
            // Also covers an index left past the end by ClearCache, since that method does not
            // reset it.
            if (IsLastRecordPassed())
            {
                SetIndexOnFirstRecord();
            }
            return GetRecord();
        }

        private bool IsCacheEmpty()
        {
            return (m_results.Count == 0);
        }

        private bool IsLastRecordPassed()
        {
            return (m_index >= m_results.Count);
        }

        private void SetIndexOnFirstRecord()
        {
            m_index = 0;
        }

        /// <summary>
        /// Post-increment, so the index points at the next record for the following call.
        /// </summary>
        private VDRecord GetRecord()
        {
            return m_results[m_index++];
        }

        private void AddResultsToCache(PreviewDataJob a_job)
        {
            if (a_job.Results == null || a_job.Results.Count == 0) { return; }
            m_results.AddRange(a_job.Results);
        }

        public void ClearCache()
        {
            m_results.Clear();
        }
    }
}
