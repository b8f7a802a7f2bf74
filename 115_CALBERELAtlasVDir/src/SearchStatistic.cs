/*
 * Keeps counts of searches, results and cache results, plus a sum of durations, all behind one
 * lock, and hands them out as a VDSearchStatistic snapshot. Activate and Deactivate switch a flag
 * that Add checks, so only searches reported while active are counted. Reset zeroes the counters
 * but leaves that flag and CacheEnabled as they are.
 */
using System;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Search statistic of an adapter or endpoint: counts the searches, their results and their
    /// duration while the owner is active.
    /// </summary>
    internal class SearchStatistic
    {
        private readonly object m_sync = new object();
        /// <summary>
        /// Starts false, so Add ignores every search until Activate is called.
        /// </summary>
        private bool m_active;
        private long m_searchCount;
        private long m_resultCount;
        private long m_cacheResultCount;
        /// <summary>
        /// Sum of all counted durations: searches of 10, 20 and 30 leave 60 here, which with a
        /// count of 3 gives an average of 20.
        /// </summary>
        private long m_durationTotal;

        public bool CacheEnabled { get; set; }

        public void Activate()
        {
            lock (m_sync)
            {
                m_active = true;
            }
        }

        public void Deactivate()
        {
            lock (m_sync)
            {
                m_active = false;
            }
        }

        public void Reset()
        {
            lock (m_sync)
            {
                m_searchCount = 0;
                m_resultCount = 0;
                m_cacheResultCount = 0;
                m_durationTotal = 0;
            }
        }

        /// <summary>
        /// Searches that end while the owner is not active are not counted.
        /// </summary>
        public void Add(uint a_duration, uint a_resultCount, uint a_cacheResultCount)
        {
            lock (m_sync)
            {
                if (!m_active)
                {
                    return;
                }
                m_searchCount++;
                // Each uint argument widens to long, so one addition cannot truncate.
                m_resultCount += a_resultCount;
                m_cacheResultCount += a_cacheResultCount;
                m_durationTotal += a_duration;
            }
        }

        public VDSearchStatistic GetSearchStatistic()
        {
            lock (m_sync)
            {
                // Built inside the lock that Add also takes, so the counters always match each
                // other.
                return new VDSearchStatistic
                {
                    CacheEnabled = CacheEnabled,
                    SearchCount = m_searchCount,
                    ResultCount = m_resultCount,
                    CacheResultCount = m_cacheResultCount,
                    DurationTotal = m_durationTotal
                };
            }
        }
    }
}
