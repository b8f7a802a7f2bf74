using CALBEREL.Atlas.Log;
using VALMEBEX.IceLink;
using NAudio.Utils;
using NAudio.Wave;
using System;
using System.Threading;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    // https://github.com/naudio/NAudio/blob/master/NAudio/Wave/WaveProviders/BufferedWaveProvider.cs

    // BufferedWaveProvider provides buffering to match an input to an output
    // allowing you to queue up data from the soundcard and play when enough has been buffered
    // In my opinion it was a mistake to make IWaveProvider the primary interface for NAudio, NAudioPCM (per sample or per frame) would have been easier for many scenarios
    // NAudio APT is mostly optimized for reading "wave file pipeline streaming" data at a high thruput
    // For real-time scenarios where we tap into a windows audio session continuously delivering new data, a thread-safe API for adding and consuming data was missing initially
    // - (byte[]) tapAudioSessionCaptureBufferCallback ... Read() ... byte[]
    // - (RawSourceWaveStream) WaveChannel.Channel (SampleProvider) .. IWaveProvider.Read()

    internal interface INABufferedWaveprovider : IWaveProvider
    {
        int NetworkJitter { set; }
        Action<bool> SilenceChanged { set; }
        bool DiscardOnBufferOverflow { get; set; }
        TimeSpan BufferDuration { get; set; }
        TimeSpan BufferedDuration { get; }
        TimeSpan MinDuration { get; set; }
        TimeSpan SilenceStretchDuration { get; set; }
        TimeSpan SilenceCompressDuration { get; set; }
        float[] JitterWeight { get; set; }
        float MinAudioShrinkFraction { get; set; }
        float MaxAudioShrinkFraction { get; set; }
        int AudioShrinkFlags { get; set; }
        Tuple<long, long, int, int, int> SnapshotStats { get; }
        void AddSamples(byte[] buffer, int offset, int count, AudioFrame frame);
    }

    /// <summary>
    /// Buffer for received audio. Read always hands back the full requested count and pads with
    /// zeros, and silence can be stretched while the queue is below MinLength.
    /// </summary>
    internal sealed class NABufferedWaveProvider : IWaveProvider, INABufferedWaveprovider, IDisposable
    {
        private CircularBuffer circularBuffer;

        private readonly WaveFormat waveFormat;

        private long OverflowCount;
        private int OverflowLogTickCount;

        private long SilenceCount;
        private long LastSilenceCount;

        private readonly IATLog Log;
        private readonly bool m_enableLatencyLogging;
        private int LatencyLogTickCount;

        /// <summary>
        /// Creates a new buffered WaveProvider
        /// </summary>
        /// <param name="waveFormat">WaveFormat</param>
        public NABufferedWaveProvider(WaveFormat waveFormat, bool a_enableLatencyLogging = false, IATLog a_log = null)
        {
            m_enableLatencyLogging = a_enableLatencyLogging;
            Log = ATLogVerifier.Verify(a_log);
            this.waveFormat = waveFormat;
            // Default capacity of 5 seconds. It only takes effect if set before the first
            // AddSamples, because the circular buffer is sized lazily from it.
            BufferLength = waveFormat.AverageBytesPerSecond * 5;
        }

        public void Dispose()
        {
        }

        #region Buffer related

        /// <summary>
        /// Buffer length in bytes
        /// </summary>
        public int BufferLength { get; set; }

        /// <summary>
        /// Buffer duration 
        /// </summary>
        public TimeSpan BufferDuration
        {
            get { return TimeSpan.FromSeconds((double)BufferLength / WaveFormat.AverageBytesPerSecond); }
            // Rounds to an even byte count. At 16000 bytes/s and 0.1 s that gives 1600. This keeps
            // 16-bit samples whole, but it does not align to BlockAlign for wider frames.
            set { BufferLength = 2*Convert.ToInt32(value.TotalSeconds * WaveFormat.AverageBytesPerSecond / 2.0); }
        }

        /// <summary>
        /// if true, when the buffer is full, start throwing away data
        /// if false, AddSamples will throw an exception when buffer is full
        /// </summary>
        public bool DiscardOnBufferOverflow { get; set; }

        private int MinLength { get; set; }

        public TimeSpan MinDuration
        {
            get { return TimeSpan.FromSeconds(MinLength / (double)WaveFormat.AverageBytesPerSecond); }
            // Truncates toward zero. At 16000 bytes/s, 20 ms gives 320 bytes.
            set { MinLength = (int)(value.TotalSeconds * WaveFormat.AverageBytesPerSecond); }
        }

        private int SilenceStretchLength { get; set; }

        public TimeSpan SilenceStretchDuration
        {
            get { return TimeSpan.FromSeconds(SilenceStretchLength / (double)WaveFormat.AverageBytesPerSecond); }
            set { SilenceStretchLength = (int)(value.TotalSeconds * WaveFormat.AverageBytesPerSecond); }
        }

        public TimeSpan SilenceCompressDuration
        {
            get;
            set;
        }

        /// <summary>
        /// Buffered Duration
        /// </summary>
        public int BufferedBytes
        {
            get
            {
                return (circularBuffer != null) ? circularBuffer.Count : 0;
            }
        }

        /// <summary>
        /// Buffered Duration
        /// </summary>
        public TimeSpan BufferedDuration
        {
            get { return TimeSpan.FromSeconds(BufferedBytes / (double)WaveFormat.AverageBytesPerSecond); }
        }

        public int AudioShrinkFlags { get; set; }

        public float MinAudioShrinkFraction { get; set; }

        public float MaxAudioShrinkFraction { get; set; }

        public float[] JitterWeight { get; set; }

        /// <summary>
        /// Gets the WaveFormat
        /// </summary>
        public WaveFormat WaveFormat
        {
            get { return waveFormat; }
        }

        public void AddSamples(byte[] buffer, int offset, int count, AudioFrame frame)
        {
            // allocate circular buffer memory only when samples added
            if (circularBuffer == null)
            {
                // CompareExchange lets only one of two racing first writers install its buffer.
                // The other instance is dropped.
                Interlocked.CompareExchange(ref circularBuffer, new CircularBuffer(BufferLength), null);
            }

            int bytesWritten = circularBuffer.Write(buffer, offset, count);
            // CircularBuffer.Write returns fewer bytes when it is full. The surplus is counted as
            // overflow rather than queued.
            if (bytesWritten < count)
            {
                // circular buffer will discard the rest (NaaudioAdapterCatpure asserts!)
                OverflowCount += count - bytesWritten;

                int tick = Environment.TickCount;
                // Log at most about once per 1.5 s. Subtracting TickCount values stays correct
                // across its wraparound. A zero tick just forces a log line.
                if (OverflowLogTickCount == 0 || tick - OverflowLogTickCount > 1500)
                {
                    OverflowLogTickCount = tick;
                    Log.TRACE(() => $"BufferOverflow, discarding {count - bytesWritten} of total {OverflowCount} bytes (->{1000 * (count - bytesWritten) / WaveFormat.AverageBytesPerSecond} ms)");
                }

                // The overflow is counted and logged first, then the exception follows, so
                // diagnostics survive even when throwing.
                if (!DiscardOnBufferOverflow)
                {
                    throw new InvalidOperationException("Buffer full");
                }
            }
        }

        /// <summary>
        /// Converts overflow and silence byte totals to milliseconds. The jitter slots are always 0
        /// here, and the last value is the current queue in ms.
        /// </summary>
        public Tuple<long, long, int, int /*jitterIn*/, int /*jitterOut*/> SnapshotStats => new Tuple<long, long, int, int, int>(OverflowCount * 1000 / WaveFormat.AverageBytesPerSecond, SilenceCount * 1000 / WaveFormat.AverageBytesPerSecond, 0, 0, (int)BufferedDuration.TotalMilliseconds);
        public int NetworkJitter { get; set; } // approximated instantly from RTP timestamps
        public Action<bool> SilenceChanged { get; set; }

        public int Read(byte[] buffer, int offset, int count)
        {
            int bytesRead = 0;
            if (circularBuffer != null)
            {
                // Stretches silence: when the queue is under MinLength and at least
                // SilenceStretchLength bytes of silence just played, another silent block is
                // emitted. This gives the queue time to refill without cutting into speech.
                if ((MinLength > 0) && (circularBuffer.Count < MinLength) && (LastSilenceCount >= SilenceStretchLength))
                {
                    // Keeps LastSilenceCount at or above the threshold, so stretching continues
                    // until the buffer reaches MinLength.
                    LastSilenceCount += count;
                    SilenceCount += count;

                    // simulate (contiguous silence) packet loss
                    Array.Clear(buffer, offset, count);
                    return count;
                }

                bytesRead = circularBuffer.Read(buffer, offset, count);
            }

            // read fully always returns requested size
            var left = count - bytesRead;
            if (left > 0)
            {
                Array.Clear(buffer, offset + bytesRead, left);
                // An underrun counts as silence of at least SilenceStretchLength. That lets the
                // next Read stretch right away if the queue is still short.
                LastSilenceCount = Math.Max(SilenceStretchLength, left);
                SilenceCount += left;
            }
            else if (MinLength > 0)
            {
                // count the trailing bytes up to the silence stretch length
                var tail = 0;
                left = 0;
                // Scans backward from the end for trailing near-silence, capped at
                // SilenceStretchLength. Up to 10 non-zero bytes are tolerated before the run
                // counts as broken, and those bytes still add to the run length.
                for (var i = offset + count - 1; i >= offset; --i)
                {
                    if (buffer[i] != 0)
                    {
                        ++tail;
                        if (tail > 10)
                            break;
                    }

                    left++;
                    if (left == SilenceStretchLength)
                        break;
                } 

                LastSilenceCount = left;
            }

            int tick = Environment.TickCount;
            if (circularBuffer != null && m_enableLatencyLogging)
            {
                // Throttled to about one line per 1.5 s, using the same wraparound-safe tick
                // difference as the overflow log.
                if (LatencyLogTickCount == 0 || tick - LatencyLogTickCount > 1500)
                {
                    LatencyLogTickCount = tick;
                    int buffered = circularBuffer.Count;
                    Log.TRACE(() => $"Latency, queued {buffered} of minimal {MinLength} bytes (->{1000 * buffered / WaveFormat.AverageBytesPerSecond} ms), TotalSilence(simulated)={SilenceCount} (->{1000L * SilenceCount / WaveFormat.AverageBytesPerSecond} ms), TotalOverflow={OverflowCount} (->{1000L * OverflowCount / WaveFormat.AverageBytesPerSecond} ms)");
                }
            }

            // We always read the whole thing from Naudio since
            // e.g. our 2way capture stream requires exact byte synchronism.
            // If we give it less, it starts headaches...
            return count;
        }

        public void ClearBuffer()
        {
            // Does nothing before the first AddSamples, because the buffer does not exist yet.
            circularBuffer?.Reset();
        }
        #endregion
    }
}
