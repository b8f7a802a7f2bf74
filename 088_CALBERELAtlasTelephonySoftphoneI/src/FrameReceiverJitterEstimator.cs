/*
 * Estimates receive jitter by comparing how far frame arrivals drift from the summed frame
 * durations since a reference frame, and feeds that drift into FMJitterEstimator. A gap longer
 * than 20 frame times drops the reference, and every 200 frame times the measurement restarts. The
 * estimate from before a restart is blended once into the next value. Per-slot minimum and maximum
 * values are kept for GetStats, so that separate readers can each reset their own slot.
 */
using VALMEBEX.IceLink;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    internal class FrameReceiverJitterEstimator
    {
        int m_currentJitter;
        /// <summary>
        /// Holds the estimate saved at a restart or reset until the next computed value blends it
        /// in, and zero otherwise.
        /// </summary>
        int m_lastJitter;

        /// <summary>
        /// A value of -1 means the slot has had no sample since creation or its last reset.
        /// </summary>
        int[] m_minJitter;  
        int[] m_maxJitter;

        readonly FMJitterEstimator m_jitterEstimator = new FMJitterEstimator();
        
        int m_frameTime;
        /// <summary>
        /// Zero means no reference frame; the next frame then becomes the reference.
        /// </summary>
        long m_firstFrameTime;
        long m_lastFrameTime;
        readonly long m_maxInterFrameTime;
        readonly long m_estimateRestartTime;

        readonly int m_statsCount;
        
        readonly int m_maxJitterEstimate;
        readonly string m_traceName;

        public FrameReceiverJitterEstimator(int a_expectedFrameTime = 20, int a_statsCount = 1, int a_maxJitterEstimate = 1000, string a_traceName = null)
        {
            // With the default of 20 ms, gaps over 400 ms drop the reference and the measurement
            // restarts after 4000 ms.
            m_maxInterFrameTime = a_expectedFrameTime * 20;
            m_estimateRestartTime = a_expectedFrameTime * 200;

            m_statsCount = a_statsCount;
            m_minJitter = new int[m_statsCount];
            m_maxJitter = new int[m_statsCount];

            for (int i = 0; i < m_statsCount; i++) {
                m_minJitter[i] = m_maxJitter[i] = -1;
            }

            m_maxJitterEstimate = a_maxJitterEstimate;
            m_traceName = a_traceName;
        }

        public (int, int) GetStats(int a_index = 0, bool a_reset = true)
        {
            // An index past the slot count returns (0, 0); a negative index throws.
            if (a_index >= m_statsCount) {
                return (0, 0);
            }

            var ret = (m_minJitter[a_index], m_maxJitter[a_index]);
            if (a_reset) {
                m_minJitter[a_index] = m_maxJitter[a_index] = -1;
            }

            return ret;
        }

        public int JitterEstimate => m_currentJitter;

        public void ReceiveFrame(int a_frameTime, long a_currentTimeMilliseconds = 0)
        {
            // Frames with no positive duration are ignored entirely, leaving every timestamp
            // unchanged.
            if (a_frameTime <= 0) {
                return;
            }

            var myTime = a_currentTimeMilliseconds;
            if (myTime == 0) {
                myTime = ManagedStopwatch.GetTimestamp() / Constants.TicksPerMillisecond;
            }

            if (m_lastFrameTime > 0 && myTime - m_lastFrameTime > m_maxInterFrameTime) {
                m_firstFrameTime = 0;
            }

            if (m_firstFrameTime > 0) {
                // For example, with 20 ms frames, a frame arriving 25 ms after the reference gives
                // a drift of 25 minus 20, which is 5 ms.
                long timeDiff = myTime - m_firstFrameTime;
                if (timeDiff > m_estimateRestartTime) {
                    m_lastJitter = m_currentJitter;

                    m_firstFrameTime = myTime;
                    m_frameTime = 0;
                }
                else {
                    m_frameTime += a_frameTime;
                    m_jitterEstimator.UpdateEstimate(timeDiff - m_frameTime, a_frameTime);

                    int current = m_jitterEstimator.JitterEstimate;
                    // Values below 10 pass unchanged, while 14 becomes 4.
                    if (current >= 10) {
                        current -= 10; // remove time stamp approximation error
                    }

                    if (m_maxJitterEstimate > 0 && current > m_maxJitterEstimate) {
                        current = m_maxJitterEstimate; // limit to maximum estimate
                    }

                    if (m_lastJitter > 0) {
                        // For example, a current value of 30 and a saved value of 60 give (60 +
                        // 60) / 3, which is 40.
                        current = ((current * 2) + m_lastJitter) / 3;
                        m_lastJitter = 0;
                    }

                    m_currentJitter = current;

                    for (int i = 0; i < m_statsCount; i++) {
                        if (m_minJitter[i] == -1 || current < m_minJitter[i]) {
                            m_minJitter[i] = current;
                        }

                        if (m_maxJitter[i] == -1 || current > m_maxJitter[i]) {
                            m_maxJitter[i] = current;
                        }
                    }
                }
            }
            else {
                // The reference frame itself yields no estimate; only later frames measure drift
                // against it.
                m_lastJitter = m_currentJitter;

                m_firstFrameTime = myTime;
                m_frameTime = 0;
            }

            m_lastFrameTime = myTime;
        }
    }
}
