using VALMEBEX.IceLink;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    /// <summary>
    /// Calculates the delay between consecutive frames.
    /// </summary>
    internal class FMInterFrameDelay
    {
        /// <summary>
        /// The clock rate.
        /// </summary>
        private int _ClockRate;

        /// <summary>
        /// The last timestamp.
        /// </summary>
        private long _LastTimestamp = -1;

        /// <summary>
        /// The last system timestamp.
        /// </summary>
        private long _LastSystemTimestamp = -1;

        /// <summary>
        /// Creates a new inter-frame delay estimator.
        /// </summary>
        /// <param name="clockRate">The clock rate in hertz</param>
        public FMInterFrameDelay(int clockRate = 0)
        {
            // A clock rate of 0 or less leaves the estimator inert: every delay call returns 0
            // until a positive rate is set.
            ClockRate = clockRate;
        }

        /// <summary>
        /// Gets and sets the clock rate in hertz.
        /// </summary>
        public int ClockRate
        {
            get
            {
                return _ClockRate;
            }
            set
            {
                // The clock rate can be set only once; after a positive value is stored, later
                // assignments are ignored, so a stream changing rate needs a new instance.
                if (_ClockRate > 0) return;
                _ClockRate = value;
            }
        }

        /// <summary>
        /// Resets the instance.
        /// </summary>
        public void Reset()
        {
            // Only the previous sample is cleared; the clock rate stays locked, and the next call
            // seeds the baseline again and returns 0.
            _LastTimestamp = -1;
            _LastSystemTimestamp = -1;
        }

        /// <summary>
        /// Calculates the delay in milliseconds.
        /// </summary>
        /// <param name="timestamp">The timestamp since capture start.</param>
        /// <param name="systemTimestamp">The timestamp since epoch.</param>
        /// <returns>Milliseconds</returns>
        public int CalculateDelayMillis(long timestamp, long systemTimestamp)
        {
            // Integer division truncates toward zero, so a delay under one millisecond becomes 0
            // and -1 ticks also becomes 0 milliseconds.
            return (int)(CalculateDelayTicks(timestamp, systemTimestamp) / Constants.TicksPerMillisecond);
        }

        /// <summary>
        /// Calculates the delay in ticks.
        /// </summary>
        /// <param name="timestamp">The timestamp since capture start.</param>
        /// <param name="systemTimestamp">The timestamp since epoch.</param>
        /// <returns>Ticks</returns>
        public long CalculateDelayTicks(long timestamp, long systemTimestamp)
        {
            // Without a clock rate the media-time gap cannot be converted, and a zero rate would
            // divide by zero below.
            if (_ClockRate <= 0) return 0;

            // The first sample only seeds the baseline; with no previous frame there is no gap to
            // compare, so it reports 0.
            if (_LastTimestamp == -1)
            {
                _LastTimestamp = timestamp;
                _LastSystemTimestamp = systemTimestamp;
                return 0;
            }

            // packet is later than previous one - timestamp and receiveTime are monotonic
            if (timestamp < _LastTimestamp)
            {
                // Out-of-order frames return -1 and leave the baseline unchanged, so the next
                // frame is measured against the newest timestamp seen; callers cannot tell this -1
                // from a real delay of -1 tick.
                return -1;
            }

            // Converts the media-clock gap to ticks, e.g. 960 units at 48000 Hz is 960 *
            // 10,000,000 / 48000 = 200,000 ticks (20 ms), assuming the usual 10,000,000 ticks per
            // second; multiplying before dividing keeps sub-unit precision.
            var timestampDiff = (timestamp - _LastTimestamp) * Constants.TicksPerSecond / _ClockRate;
            var systemTimestampDiff = systemTimestamp - _LastSystemTimestamp;
            // difference between receive time and difference of timestamp
            var delay = systemTimestampDiff - timestampDiff;

            _LastTimestamp = timestamp;
            _LastSystemTimestamp = systemTimestamp;
            return delay;
        }
    }
}
