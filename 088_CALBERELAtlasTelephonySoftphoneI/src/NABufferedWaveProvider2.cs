using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Telephony.Softphone.IceLinkV3.Resources;
using VALMEBEX.IceLink;
using NAudio.Utils;
using NAudio.Wave;
using soundtouch;
using System;
using System.Collections.Generic;
using System.Diagnostics;

// NABufferedWaveProvider2: (optional) NetworkJitter changes results in buffer length changes (calculated on packet received instantly)
// - Silence can now additionally be inserted without recognition (so we do not need to generate faked silence packets)
// - No need to regenerate fake silence loss for audio sources. The 50 margin introduced 100 ms more unneeded latency to the transmitter -> should no longer be used!

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    // Latest code from
    // https://github.com/naudio/NAudio/blob/master/NAudio/Wave/WaveProviders/BufferedWaveProvider.cs

    // BufferedWaveProvider provides buffering to match an input to an output
    // allowing you to queue up data from the soundcard and play when enough has been buffered
    // In my opinion it was a mistake to make IWaveProvider the primary interface for NAudio, NAudioPCM (per sample or per frame) would have been easier for many scenarios
    // NAudio APT is mostly optimized for reading "wave file pipeline streaming" data at a high thruput
    // For real-time scenarios where we tap into a windows audio session continuously delivering new data, a thread-safe API for adding and consuming data was missing initially
    // - (byte[]) tapAudioSessionCaptureBufferCallback ... Read() ... byte[]
    // - (RawSourceWaveStream) WaveChannel.Channel (SampleProvider) .. IWaveProvider.Read()

    // C++ Counterpart: ATAudioChannelBase::Buffer, CircularBuffer.cs !!!!

    internal sealed class NABufferedWaveProvider2 : IWaveProvider, INABufferedWaveprovider, IDisposable
    {
        /// <summary>
        /// Capacity is fixed at 5 seconds. BufferLength and jitter only change how much of it may
        /// be filled.
        /// </summary>
        private readonly NACircularBuffer m_circularBuffer;   // controls BufferLength

        private readonly WaveFormat m_waveFormat;

        private int m_silenceCount;
        private bool m_silence;

        // diagnostics
        private long m_waveShrinkMilliseconds;
        private long m_overflowCount;
        private long m_overflowLogTime;
        private long m_latencyLogTime;
        private const long LogCycleTime = 1500;

        // additional diagnostics
        private long m_silenceCompressionCount;
        private long m_silenceStretchCount;
        private int m_silenceLastRead;
        private long m_simulateSilenceCount;
        private int m_simulateSilencePeak;
        private long m_audioShrinkCount;

        private readonly NABufferedWaveProvider2.SilenceDetector m_silenceDetector;

        /// <summary>
        /// The two estimators measure read-side and write-side arrival jitter. With JitterWeight
        /// they set the target buffer size.
        /// </summary>
        private readonly FrameReceiverJitterEstimator m_jitterEstimatorOut = new FrameReceiverJitterEstimator(20, 2, 1000, "SinkOut");
        private readonly FrameReceiverJitterEstimator m_jitterEstimatorIn = new FrameReceiverJitterEstimator(20, 2, 1000, "SinkIn");
        private readonly IATLog Log;

        private readonly int m_bytesPerMillisecond;

        /// <summary>
        /// Default weights {0, 1, 1} ignore the RTP NetworkJitter value and add both measured
        /// jitters in full.
        /// </summary>
        private static readonly float[] s_jitterWeightDefault = new float[] { 0.0f, 1.0f, 1.0f };

        private float[] m_jitterWeight = s_jitterWeightDefault;

        private readonly bool m_enableLatencyLogging;

        /// <summary>
        /// Creates a new instance of <see cref="BufferedWaveProvider"/>.
        /// </summary>
        /// <param name="waveFormat">WaveFormat - dependency from NAudio</param>
        /// <param name="a_enableLatencyLogging">Logs diagnostics / latency</param>
        /// <param name="a_log">The logger.</param>
        public NABufferedWaveProvider2(WaveFormat waveFormat, bool a_enableLatencyLogging = false, IATLog a_log = null)
        {
            m_enableLatencyLogging = a_enableLatencyLogging;
            Log = ATLogVerifier.Verify(a_log);

            // A failed init is only logged. Construction goes on, and SoundTouch.IsAvailable is
            // reported in the first Read log.
            if (!SoundTouch.InitLibrary(TelephonySoftphoneIceLinkV3.SoundTouchVersion, () => TelephonySoftphoneIceLinkV3.SoundTouch))
            {
                Log.ERROR(() => "SoundTouch.InitLibrary failed");
            }

            m_waveFormat = waveFormat;
            BufferLength = waveFormat.AverageBytesPerSecond * 5;
            m_circularBuffer = new NACircularBuffer(WaveFormat.AverageBytesPerSecond * 5);
            m_silenceDetector = new NABufferedWaveProvider2.SilenceDetector(waveFormat);

            // Integer division, so formats under 1000 bytes/s give 0 and every BytesToMilliseconds
            // call would divide by zero. At 8 kHz 16-bit mono it is 16.
            m_bytesPerMillisecond = WaveFormat.AverageBytesPerSecond / 1000;

            MinAudioShrinkFraction = 0.06f;
            MaxAudioShrinkFraction = 0.12f;
        }

        public void Dispose()
        {
            m_circularBuffer.Dispose();
        }

        #region Buffer related

        // Ensure that queued length is a multiple of the wave format's block alignment. This is needed by WaveBufferedProvider UNDERLYING!
        private int AlignBufferSize(int a_size)
        {
            // Rounds down to whole frames. With BlockAlign 4, 1603 becomes 1600.
            return WaveFormat.BlockAlign * (a_size / WaveFormat.BlockAlign);
        }

        private int AlignBufferSize(double a_size)
        {
            // Rounds to the nearest whole frame instead of down. With BlockAlign 4, 1602.0 becomes
            // 1604.
            return WaveFormat.BlockAlign * Convert.ToInt32(a_size / WaveFormat.BlockAlign);
        }

        /// <summary>Buffer length in bytes</summary>
        public int BufferLength { get; set; }

        /// <summary>Buffer duration</summary>
        public TimeSpan BufferDuration
        {
            get { return TimeSpan.FromSeconds((double)BufferLength / WaveFormat.AverageBytesPerSecond); }
            set { BufferLength = AlignBufferSize(value.TotalSeconds * WaveFormat.AverageBytesPerSecond); }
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
            set { MinLength = AlignBufferSize(value.TotalSeconds * WaveFormat.AverageBytesPerSecond); }
        }

        private int SilenceStretchLength { get; set; }

        public TimeSpan SilenceStretchDuration
        {
            get { return TimeSpan.FromSeconds(SilenceStretchLength / (double)WaveFormat.AverageBytesPerSecond); }
            set { SilenceStretchLength = AlignBufferSize(value.TotalSeconds * WaveFormat.AverageBytesPerSecond); }
        }

        private int SilenceCompressLength { get; set; }

        public TimeSpan SilenceCompressDuration
        {
            get { return TimeSpan.FromSeconds(SilenceCompressLength / (double)WaveFormat.AverageBytesPerSecond); }
            set { SilenceCompressLength = AlignBufferSize(value.TotalSeconds * WaveFormat.AverageBytesPerSecond); }
        }

        /// <summary>
        /// Buffered Duration
        /// </summary>
        public int BufferedBytes
        {
            get
            {
                return (m_circularBuffer != null) ? m_circularBuffer.Count : 0;
            }
        }

        /// <summary>
        /// Buffered Duration
        /// </summary>
        public TimeSpan BufferedDuration
        {
            get { return TimeSpan.FromSeconds(BufferedBytes / (double)WaveFormat.AverageBytesPerSecond); }
        }

        /// <summary>Gets the WaveFormat</summary>
        public WaveFormat WaveFormat => m_waveFormat;

        public int NetworkJitter { get; set; } // approximated instantly from RTP timestamps
        public Action<bool> SilenceChanged { get; set; }

        public Tuple<long, long, int, int/*jitterIn*/, int/*jitterOut*/> SnapshotStats
        {
            get
            {
                // Takes half of the min/max spread of queue level in slot 1, then resets slot 1.
                // Each snapshot therefore covers only the time since the previous one.
                var bufferLengthMidpoint = (m_lastBufferMax[1] - m_lastBufferMin[1]) / 2;
                m_lastBufferMax[1] = m_lastBufferMin[1] = -1;

                // remark: provides the last 1.5 seconds of stats (and resets them for any new snapshot)
                var jin = m_jitterEstimatorIn.GetStats(1, true);
                var jout = m_jitterEstimatorOut.GetStats(1, true);

                return new Tuple<long, long, int, int, int>(BytesToMilliseconds(m_overflowCount), BytesToMilliseconds(m_simulateSilenceCount), jin.Item2, jout.Item2, BytesToMilliseconds(bufferLengthMidpoint));
            }
        }

        public int AudioShrinkFlags { get; set; }

        public float MinAudioShrinkFraction { get; set; }

        public float MaxAudioShrinkFraction { get; set; }

        public float[] JitterWeight
        {
            get { return m_jitterWeight; }
            // Arrays shorter than three entries fall back to the defaults, so GetBufferLength can
            // always index 0 to 2.
            set { m_jitterWeight = (value != null) && (value.Length >= s_jitterWeightDefault.Length) ? value : s_jitterWeightDefault; }
        }

        private long BytesToMilliseconds(long a_bytes)
        {
            return a_bytes / m_bytesPerMillisecond;
        }

        private int BytesToMilliseconds(int a_bytes)
        {
            return a_bytes / m_bytesPerMillisecond;
        }

        private long MillisecondsToBytes(long a_milliseconds)
        {
            return a_milliseconds * m_bytesPerMillisecond;
        }

        private int MillisecondsToBytes(int a_milliseconds)
        {
            return a_milliseconds * m_bytesPerMillisecond;
        }

        /// <summary>
        /// Returns (min, max) target fill in bytes. Max is BufferLength plus the weighted jitter.
        /// Min scales MinLength by the same ratio and adds it to MinLength. Example: MinLength 800,
        /// BufferLength 3200, jitter 1600 gives jitterMin 1200, so min is 2000 and max is 4800.
        /// </summary>
        private (int, int) GetBufferLength()
        {
            int jin = NetworkJitter;
            // RTP jitter up to 10 ms is used as is. Above that, 10 ms is removed first.
            if (jin >= 10)
                jin -= 10;
            var totalBufferDurationMilliseconds = (int)(JitterWeight[0] * jin + JitterWeight[1] * m_jitterEstimatorIn.JitterEstimate + JitterWeight[2] * m_jitterEstimatorOut.JitterEstimate);
            var bufferLengthJitter = MillisecondsToBytes(totalBufferDurationMilliseconds);

            // correct MinLength in relation to BufferLength
            if (MinLength == 0)
                return (0, BufferLength + bufferLengthJitter);
            var jitterMinLength = AlignBufferSize((double)MinLength * (BufferLength + bufferLengthJitter) / BufferLength);

            return (MinLength + jitterMinLength, BufferLength + bufferLengthJitter);
        }

        public void AddSamples(byte[] buffer, int offset, int count, AudioFrame frame)
        {
            if (count <= 0)
                return;

            m_rtpSequenceNumber = frame.RtpSequenceNumber;

            m_jitterEstimatorIn.ReceiveFrame(BytesToMilliseconds((int)count), 0);
            (var min, var max) = GetBufferLength();

            var written = 0;
            long waveShrinkDurationMilliseconds = 0;

            // remark: synchronized race conditions impact!
            lock (m_circularBuffer)
            {
                var count2 = m_circularBuffer.Count;
                // Room left under the jitter-adjusted max. It may be negative when max shrinks,
                // and is then clamped to 0.
                written = max - count2;
                if (written < 0)
                    written = 0;

                // dequeue simulated contiguous silence packets to buffer (jitterless)
                while ((written < count) && ((m_simulateSilence.Count > 0) || (m_simulateSilencePeak > 0)))
                {
                    if (m_simulateSilencePeak > 0)
                    {
                        written += m_simulateSilencePeak;
                        m_simulateSilencePeak = 0;
                    }
                    else
                        written += m_simulateSilence.Dequeue();
                    if (written > count)
                    {
                        m_simulateSilencePeak = written - count;
                        break;
                    }
                }
                if (written > count)
                    written = count;

                var silenceDetected = m_silenceDetector.IsSilence(buffer, offset, count);

                // drops frames that have no effect (because the receiver would stretch anyway)
                if (((AudioShrinkFlags & 0x100) != 0) && silenceDetected && (m_silenceStart != -1) && (m_silenceCount != 0) && m_silence && (m_silenceCount > Math.Max(SilenceCompressLength, min)))
                {
                    m_silenceCompressionCount += count;
                    return;
                }

                // discard surplus audio (compensate possible delay caused by network jitter and / or playback trigger time)
                // possibly try to be smart if the replica is out of sync (e.g. happens after long call waits / hold) - maybe add SilenceChanged(silence) here as well
                if (written < count || ((ConfigInternal.TestFlags & 8) != 0))
                {
                    var stp = Stopwatch.StartNew();

                    // Shrinks between MinAudioShrinkFraction and MaxAudioShrinkFraction of the
                    // queue, aiming at the overflow amount. With 3200 queued and fractions
                    // 0.06/0.12, it removes at least 192 and at most 384 bytes.
                    var bytesShrinked = m_circularBuffer.WaveShrink(Math.Min(AlignBufferSize(m_circularBuffer.Count * MaxAudioShrinkFraction),
                        Math.Max(count - written, AlignBufferSize(m_circularBuffer.Count * MinAudioShrinkFraction))), m_waveFormat, AudioShrinkFlags);

                    stp.Stop();

                    waveShrinkDurationMilliseconds = stp.ElapsedMilliseconds;

                    // compatible sliding window / net effect: discard oldest first, so new frame is possibly discarded completely or partially, mostly wave phase independent
                    if (bytesShrinked > 0)
                    {
                        // Shrinking moves the queued audio, so the tracked silence run is no
                        // longer valid.
                        m_silenceStart = -1;
                        m_silenceCount = 0;
                        m_audioShrinkCount += bytesShrinked;
                        // Flag 0x200 ends the frame at its natural length. The freed space is not
                        // used to push the tail of this frame in.
                        if ((AudioShrinkFlags & 0x200) != 0)
                        {
                            // discard newest, with ramp down => preLine transceiver is out-of-sync and the answering party talks / hanging up => DON'T ADD FRAMES, and just let the hanging up party adapt, unless it makes sense
                            // fall through means count = written (so the code is the same as in --testShrink mode)
                            written = count;
                        }                        
                        else
                        {
                            // write back (sliding window, skipping oldest data)
                            // happens also if jitter buffer length changed in positive direction and no audio is added: written == 0
                            written += bytesShrinked;
                            if (written > count)
                                written = count;
                        }
                    }
                }

                // getting silent ? set silence to use
                if (written > 0)
                {
                    if (silenceDetected)
                    {
                        // A new silent run begins at the current queue end (count2), measured from
                        // the read position.
                        if ((m_silenceStart == -1) || (m_silenceCount == 0))
                        {
                            SetSilence(true);
                            m_silenceStart = count2;
                            m_silenceCount = written;
                        }
                        else if (m_silence)
                        {
                            // happens if framed silence is detected multiple times
                            m_silenceCount += written;
                        }
                    }
                    else
                    {
                        // breaks silence contiguity detection once real audio is queued (on frame base)
                        if (m_silence)
                            SetSilence(false);
                    }

                    // Only the first written bytes of the frame are queued. Anything beyond is
                    // counted as overflow below.
                    m_circularBuffer.Write(buffer, offset, written);
                }
            }

            // diagnostics

            if ((written == count) && (waveShrinkDurationMilliseconds == 0))
                return;

            m_overflowCount += (count - written);
            m_waveShrinkMilliseconds += waveShrinkDurationMilliseconds;

            var tick = ManagedStopwatch.GetTimestamp() / Constants.TicksPerMillisecond;
            if (m_overflowLogTime == 0 || tick - m_overflowLogTime > LogCycleTime)
            {
                m_overflowLogTime = tick;
                Log.TRACE(() => $"{nameof(NABufferedWaveProvider2)}.{nameof(AddSamples)} (max={BytesToMilliseconds(max)} ms): BufferOverflow, discarding {BytesToMilliseconds(count - written)} ms of total {BytesToMilliseconds(m_overflowCount)} ms, queued {BytesToMilliseconds(m_circularBuffer.Count)} ms, waveshrink {m_waveShrinkMilliseconds} ms");
            }

            if (!DiscardOnBufferOverflow && (written < count))
            {
                // Thrown after the lock is released and logging is done, so the buffer state stays
                // consistent.
                throw new InvalidOperationException("Buffer full");
            }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            var tick = ManagedStopwatch.GetTimestamp() / Constants.TicksPerMillisecond;

            m_jitterEstimatorOut.ReceiveFrame(BytesToMilliseconds(count), tick);
            (var min, var max) = GetBufferLength();

            // remark: synchronized race conditions impact!
            lock (m_circularBuffer)
            {
                // jitter statistics: min/max bytes queued
                for (var i = 0; i < 2; i++)
                {
                    if ((m_lastBufferMax[i] == -1) || (m_lastBufferMax[i] < m_circularBuffer.Count))
                        m_lastBufferMax[i] = m_circularBuffer.Count;
                }

                var bytesRead = 0;
                // Reads nothing and leaves the whole block silent when taking it would drop the
                // queue under min and silence already played for the stretch length. The zero fill
                // comes from the underrun branch below.
                if (min > 0 && (m_circularBuffer.Count - count < min) && (m_silenceLastRead >= SilenceStretchLength))
                {// silence packet loss compensation: Can arise from a network jitter drop in playback latency like Wireshark or system load (open VPN connection problems, etc.)
                    m_silenceStretchCount += count;
                }
                else
                    bytesRead = m_circularBuffer.Read(buffer, offset, count);

                // jitter statistics: min/max bytes queued (in/out)
                for (var i = 0; i < 2; i++)
                {
                    if ((m_lastBufferMin[i] == -1) || (m_lastBufferMin[i] > m_circularBuffer.Count))
                        m_lastBufferMin[i] = m_circularBuffer.Count;
                }

                // crossfade (that is actually implemented in the capture stream)
                if (bytesRead > 0)
                {
                    if (m_silenceStart >= 0)
                    {
                        // m_silenceStart counts bytes from the read position to the start of the
                        // silent run. Bytes read past it are taken from the run, which adds them
                        // to the silence-played length.
                        var crossFade = bytesRead - m_silenceStart;
                        if (crossFade > 0)
                        {
                            m_silenceStart = 0;
                            m_silenceCount -= crossFade;
                            // When more bytes are read than the run holds, the run has been played
                            // out and tracking is reset.
                            if (m_silenceCount < 0)
                            {
                                m_silenceStart = -1;
                                m_silenceCount = 0;
                                m_silenceLastRead = 0;
                            }
                            else
                            {
                                // remark: that value could actually also be used if silence count becomes 0 here
                                m_silenceLastRead += crossFade;
                            }
                        }
                        else
                        {
                            // The read ended before the run, so it moves closer and the audio just
                            // played was not silence.
                            m_silenceStart -= bytesRead;
                            m_silenceLastRead = 0;
                        }
                    }
                    else
                    {
                        m_silenceLastRead = 0;
                    }
                }

                // diagnostics: counts buffer under runs in milliseconds
                var left = count - bytesRead;
                if (left > 0)
                {
                    // silence will be untouchably added (simulated packet loss) //
                    Array.Clear(buffer, offset + bytesRead, left);
                    m_simulateSilenceCount += left;
                    m_silenceLastRead += left;
                }

                // silence packet loss compensation (avoids simulated packet loss caused by network jitter reset)
                m_simulateSilence.Enqueue(left);
                if (m_simulateSilence.Count > 300) // arbitrary limit of max. 6 seconds silence 
                    m_simulateSilence.Dequeue();
            }

            // remark: provides the last 1.5 seconds of stats (and resets them for any new report)
            if ((m_latencyLogTime == 0) || (tick - m_latencyLogTime > LogCycleTime))
            {
                // The first pass only logs the configuration, then it sets the time so the regular
                // cycle starts.
                if (m_latencyLogTime == 0)
                {
                    Log.TRACE(() => $"{nameof(NABufferedWaveProvider2)}.{nameof(Read)}(Init): duration={(int)MinDuration.TotalMilliseconds}/{(int)BufferDuration.TotalMilliseconds} ms, audioShrinkFlags=0x{AudioShrinkFlags:X}, audioShrinkFraction={MinAudioShrinkFraction}/{MaxAudioShrinkFraction}, jitterWeight={JitterWeight}, silenceStretchDuration={(int)SilenceStretchDuration.TotalMilliseconds} ms, silenceCompressDuration={(int)SilenceCompressDuration.TotalMilliseconds} ms, soundTouchAvailable={SoundTouch.IsAvailable}, enableLatencyLogging={m_enableLatencyLogging}");
                }

                m_latencyLogTime = tick;
                if (m_enableLatencyLogging)
                {
                    var jin = m_jitterEstimatorIn.GetStats(0, true);
                    var jout = m_jitterEstimatorOut.GetStats(0, true);

                    Log.TRACE(() => $"{nameof(NABufferedWaveProvider2)}.{nameof(Read)}({BytesToMilliseconds(min)}...{BytesToMilliseconds(max)} ms, jitter(in/out)={jin.Item1}/{jout.Item1}...{jin.Item2}/{jout.Item2} ms): Latency, queued {BytesToMilliseconds(m_lastBufferMin[0])} - {BytesToMilliseconds(m_lastBufferMax[0])} ms, TotalSilence(simulated)={BytesToMilliseconds(m_simulateSilenceCount)} ms, TotalOverflow={BytesToMilliseconds(m_overflowCount)} ms, SilenceCompression={BytesToMilliseconds(m_silenceCompressionCount)} ms, SilenceStretch={BytesToMilliseconds(m_silenceStretchCount)} ms, AudioShrink={BytesToMilliseconds(m_audioShrinkCount)} ms");
                    // Resets slot 0 so each latency line shows min/max for its own interval. Slot
                    // 1 belongs to SnapshotStats.
                    m_lastBufferMin[0] = m_lastBufferMax[0] = -1;
                }
            }

            // We always read the whole thing from Naudio since
            // e.g. our 2way capture stream requires exact byte synchronism.
            // If we give it less, it starts headaches...
            return count;
        }

        public void ClearBuffer()
        {
            // lock for resolving race condition
            lock (m_circularBuffer)
            {
                m_circularBuffer.Reset();
                m_simulateSilence.Clear();
                m_simulateSilencePeak = 0;
                m_silenceStart = -1;
                m_silenceCount = 0;
                m_silence = false;
                // After a clear, the next silence state is taken over quietly, without firing
                // SilenceChanged.
                m_silenceChangedInit = true;
                m_silenceLastRead = 0;
            }
        }

        private bool m_silenceChangedInit = true;

        private int m_silenceStart = -1;

        /// <summary>
        /// The first call only sets the state. Later calls fire SilenceChanged only on a real
        /// change, and they do so while the buffer lock is held.
        /// </summary>
        private void SetSilence(bool a_silence)
        {
            if (m_silenceChangedInit)
            {
                m_silenceChangedInit = false;
                m_silence = a_silence;
                return;
            }

            if (m_silence != a_silence)
            {
                m_silence = a_silence;
                SilenceChanged?.Invoke(a_silence);
            }
        }

        #endregion

        /// <summary>
        /// Slot 0 is for the latency log and slot 1 for SnapshotStats. -1 means no sample yet.
        /// </summary>
        private int[] m_lastBufferMin = new int[] { -1, -1 };
        private int[] m_lastBufferMax = new int[] { -1, -1 };

        private readonly Queue<int> m_simulateSilence = new Queue<int>();

        private int m_rtpSequenceNumber;

        public class SilenceDetector
        {
            private readonly BufferedWaveProvider m_wave;
            private readonly ISampleProvider m_sample;
            private readonly float[] m_buf = new float[1];
            public SilenceDetector(WaveFormat waveFormat)
            {
                if (waveFormat == null)
                    throw new ArgumentNullException();
                m_wave = new BufferedWaveProvider(waveFormat);
                m_wave.ReadFully = false;       // default
                m_wave.DiscardOnBufferOverflow = false;
                m_wave.BufferLength = waveFormat.AverageBytesPerSecond * 5;
                m_sample = m_wave.ToSampleProvider();
            }

            /// <summary>
            /// Feeds the frame through NAudio to get float samples, then tests the RMS level. An
            /// empty result or an exception counts as not silent.
            /// </summary>
            public bool IsSilence(byte[] buffer, int offset, int count)
            {
                try
                {
                    m_wave.AddSamples(buffer, offset, count);
                    var rms = 0.0;
                    var samples = 0;
                    // Drains everything just added, so the internal buffer is left empty after
                    // each call.
                    while (m_sample.Read(m_buf, 0, 1) == 1)
                    {
                        rms += m_buf[0] * m_buf[0];     // ^2
                        samples++;
                    }
                    if (samples > 0)
                    {
                        return IsSilence(Math.Sqrt(rms / samples));
                    }
                }
                catch
                {
                    // memory overflow, if silence > ~5 sec
                    m_wave.ClearBuffer();
                }
                return false;
            }

            private static bool IsSilence(double amplitude, sbyte threshold = -40)
            {
                // The RMS level is converted to dBFS. Below -40 counts as silence. Zero amplitude
                // gives negative infinity, which also counts as silence.
                return Decibels.LinearToDecibels(amplitude) < threshold;
            }
        }
    }
}
