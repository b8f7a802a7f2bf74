/*
 * Throttles one repeated log message. Filter counts every occurrence and lets the first through.
 * Later ones within 350 ms of the last passed message are suppressed, and the first one after that
 * passes with a note of how many were collected. GetCount reports the total and can reset it; both
 * methods share one lock.
 */
using System;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    internal class LogInfo
    {
        static TimeSpan CollectTime = TimeSpan.FromMilliseconds(350);

        int m_countCollect;
        int m_count;
        readonly Object m_lock = new object();

        public LogInfo( String a_key = null )
        {
            Key = a_key ?? String.Empty;
            m_lastLogTime = DateTime.MinValue;
            m_countCollect = 0;
        }

        public String Key { get; }

        public int GetCount( bool a_reset = true)
        {
            lock (m_lock)
            {
                var ret = m_count;
                if (a_reset)
                    m_count = 0;
                return ret;
            }
        }

        DateTime m_lastLogTime { get; set; }
        /// <summary>
        /// MinValue means no message has passed yet.
        /// </summary>
        bool IsInitialLog => m_lastLogTime == DateTime.MinValue;

        public bool Filter(DateTime logTimestamp, ref String logMessage)
        {
            lock (m_lock)
            {
                ++m_count;

                if (IsInitialLog)
                {
                    m_lastLogTime = logTimestamp;
                    return false; // first
                }

                // Example: a message passes at 0 ms. Messages at 100 and 200 ms are suppressed,
                // bringing the collected count to 2. At 400 ms the count reaches 3 and 400 ≥ 350,
                // so the message gets "collected 3 messages within the last 400 ms" and the window
                // restarts.
                var ts = logTimestamp - m_lastLogTime;
                ++m_countCollect;

                if (0 < m_countCollect && ts < CollectTime)
                    return true;

                logMessage += $" [LogFilter: collected {m_countCollect} messages within the last {(long)ts.TotalMilliseconds} ms]";
                m_lastLogTime = logTimestamp;
                m_countCollect = 0;

                return false;
            }
        }
    }
}
