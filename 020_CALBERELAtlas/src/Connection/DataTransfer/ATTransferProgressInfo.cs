/*
 * Holds one progress snapshot: bytes so far, a percent from 0 to 100, a bytes-per-second rate and
 * a finished flag. The constructor computes the percent, then an optional callback computes the
 * rate with timing state the caller keeps. ATTransferProgressReporter keeps that state itself,
 * recomputes both values on each report and forwards the snapshot to a callback, logging any
 * exception.
 */
using System;

namespace CALBEREL.Atlas.Connection.DataTransfer
{
    public class ATTransferProgressInfo
    {
        public ATTransferProgressInfo(long a_transferedBytes, bool a_finished = false, long a_maximumBytes = 0, Action<ATTransferProgressInfo> a_calculate = null)
        {
            TotalTransferedBytes = a_transferedBytes;
            // Negative counts are clamped to zero.
            if (TotalTransferedBytes < 0)
                TotalTransferedBytes = 0;
            Finished = a_finished;
            CalculateTransferedPercent(a_maximumBytes);
            a_calculate?.Invoke(this);
        }

        public long TotalTransferedBytes { get; private set; }

        public int TransferedPercent { get; private set; }
        public int BytesPerSecond { get; private set; }

        public bool Finished { get; private set; }

        public override string ToString()
        {
            return $"ATTransferProgressInfo: {TransferedPercent} %, Total={TotalTransferedBytes} bytes, Rate={BytesPerSecond} bytes/s, Finished={Finished}";
        }

        /// <summary>
        /// Finished forces 100. A maximum of zero or less, or one below the bytes so far, leaves
        /// the percent as it is. Example: 4096 of 8192 bytes gives (100.0 / 8192) * 4096 = 50.
        /// </summary>
        internal void CalculateTransferedPercent(long a_maximumBytes)
        {
            if (Finished)
            {
                TransferedPercent = 100;
                return;
            }
            if (a_maximumBytes <= 0)
                return;
            if (a_maximumBytes < TotalTransferedBytes)
                return;
            int result = (int)((100.0 / a_maximumBytes) * TotalTransferedBytes);
            if (result < 0)
                result = 0;
            if (result > 100)
                result = 100;
            TransferedPercent = result;
        }

        /// <summary>
        /// The first call (time 0) gives rate 0 and starts the clock. After more than a second, the
        /// rate is the byte difference over the elapsed time: (3,000,000 - 1,000,000) bytes over
        /// 1500 ms gives 1,333,333. Within a second, the previous rate and pair are kept, so the
        /// baseline does not move.
        /// </summary>
        internal Tuple<long, int> CalculateBytesPerSecond(ref long a_lastCalculateLocalTime, Tuple<long, int> a_lastCalculateValue = null)
        {
            var now = DateTime.Now;
            if (a_lastCalculateLocalTime == 0)
            {
                BytesPerSecond = 0;
                a_lastCalculateLocalTime = now.ToBinary();
                return Tuple.Create(TotalTransferedBytes, BytesPerSecond);
            }

            var lastTime = DateTime.FromBinary(a_lastCalculateLocalTime);
            var diff = (now - lastTime);
            if (diff.TotalMilliseconds > 1000)
            {
                // With no previous pair, the whole total counts as transferred since the last
                // time.
                if (a_lastCalculateValue == null)
                    a_lastCalculateValue = Tuple.Create(0L, 0);
                long transferDiffBytes = TotalTransferedBytes - a_lastCalculateValue.Item1;
                BytesPerSecond = (int)((transferDiffBytes / diff.TotalMilliseconds) * 1000);
                a_lastCalculateLocalTime = now.ToBinary();
                return Tuple.Create(TotalTransferedBytes, BytesPerSecond);
            }

            if (a_lastCalculateValue != null)
                BytesPerSecond = a_lastCalculateValue.Item2;
            else
                BytesPerSecond = 0;

            return a_lastCalculateValue;
        }
    }

    public class ATTransferProgressReporter : IProgress<ATTransferProgressInfo>
    {
        // callback
        private readonly Action<ATTransferProgressInfo, object> m_progressAction;

        // user defined argument
        private readonly object m_state;

        // Source stream length
        private readonly long m_maximumBytes;

        // Used for calculate BPS
        private long m_lastBpsTime;

        // Used for calculate BPS
        private Tuple<long, int> m_lastBpsValue;

        public ATTransferProgressReporter(Action<ATTransferProgressInfo, object> a_progressAction, object a_state, long a_maximumBytes = 0)
        {
            m_progressAction = a_progressAction;
            m_state = a_state;

            m_maximumBytes = a_maximumBytes;
        }

        public void Report(ATTransferProgressInfo a_progressInfo)
        {
            try
            {
                if (a_progressInfo == null)
                    return;

                // A maximum of 0 keeps the percent that the constructor set.
                a_progressInfo.CalculateTransferedPercent(m_maximumBytes);
                // This recomputes the rate from the reporter's own timing state and replaces any
                // rate the snapshot already carried.
                m_lastBpsValue = a_progressInfo.CalculateBytesPerSecond(ref m_lastBpsTime, m_lastBpsValue);

                m_progressAction?.Invoke(a_progressInfo, m_state);
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.WARNING(ex);
            }
        }
    }
}
