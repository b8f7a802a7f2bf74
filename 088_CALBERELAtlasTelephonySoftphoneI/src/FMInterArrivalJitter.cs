/*
 * Samples the receiver jitter of a connection's audio stream and reports the average in
 * milliseconds. Update binds to the audio stream of the first connection that has one, then
 * appends the current jitter value on every call. AverageJitter converts the collected samples
 * using the stream's clock rate and starts a new list, so each read covers only the samples
 * gathered since the previous read.
 */
using VALMEBEX.IceLink;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    class FMInterArrivalJitter
    {
        VALMEBEX.IceLink.AudioStream m_audioStream;
        List<int> m_jitterList = new List<int>();

        public FMInterArrivalJitter()
        {
        }

        public int AverageJitter
        {
            get
            {
                var clockRate = m_audioStream?.Config?.ClockRate;
                // Without a stream or a positive clock rate this returns 0 and keeps the collected
                // samples for a later read.
                if (clockRate == null || clockRate <= 0)
                    return 0;

                var interArrivalJitterList = m_jitterList;
                // The new list is swapped in before averaging, so reading this property empties
                // the window. For example, samples 80 and 160 at clock rate 8000 average 120, and
                // 120 * 1000 / 8000 gives 15 ms.
                m_jitterList = new List<int>();

                if (interArrivalJitterList?.Count > 0)
                    return (int)VALMEBEX.IceLink.MathAssistant.Ceil(interArrivalJitterList.Average() * VALMEBEX.IceLink.Constants.MillisecondsPerSecond / clockRate.Value);

                return 0;

            }
        }

        public int InterArrivalJitter
        {
            get
            {
                var jitter = m_audioStream?.GetCurrentReceiverJitter();
                return jitter?.FirstOrDefault() ?? 0;
            }
        }

        internal void Update(VALMEBEX.IceLink.Connection a_connection)
        {
            if (m_audioStream == null)
            {
                m_audioStream = a_connection?.AudioStream;
                if (m_audioStream == null)
                    return;
            }

            m_jitterList.Add(this.InterArrivalJitter);

        }

    }

}
