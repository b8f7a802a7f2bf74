/*
 * Picks and builds the audio buffer a caller reads from, based on bits in an integer flag set. Bit
 * 1 takes precedence and yields a thin wrapper around NAudio's BufferedWaveProvider. Otherwise bit
 * 2 selects NABufferedWaveProvider, and anything else selects NABufferedWaveProvider2; bit 16 is
 * passed to both of those as a boolean constructor argument. The wrapper forwards buffering,
 * reading and clearing straight to the NAudio provider, so callers can use all three choices
 * through the one INABufferedWaveprovider interface.
 */
using CALBEREL.Atlas.Log;
using VALMEBEX.IceLink;
using NAudio.Wave;
using System;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    internal static class NABufferedWaveProviderFactory
    {
        /// <summary>
        /// The flags are tested in order, so a value with both bit 1 and bit 2 set, such as 3, gets
        /// the NAudio wrapper. A value of 16 alone gets NABufferedWaveProvider2 with the boolean
        /// true, and 0 gets it with false.
        /// </summary>
        public static INABufferedWaveprovider Create(int a_audioBufferFlags, WaveFormat a_waveFormat, IATLog a_log = null)
        {
            if ((a_audioBufferFlags & 1) != 0)
            {
                //NAudio buffered wave provider
                return new BufferedWaveProviderNAudio(a_waveFormat, a_log);
            }
            else if ((a_audioBufferFlags & 2) != 0)
            {
                //NAudio buffered wave provider with silence generation
                return new NABufferedWaveProvider(a_waveFormat, (a_audioBufferFlags & 16) != 0, a_log);
            }
            else
            {
                return new NABufferedWaveProvider2(a_waveFormat, (a_audioBufferFlags & 16) != 0, a_log);
            }
        }

        /// <summary>
        /// Adapts NAudio's BufferedWaveProvider to INABufferedWaveprovider. The sizing, reading and
        /// clearing members forward to the single wrapped instance, so capacity, overflow behaviour
        /// and read semantics are NAudio's own.
        /// </summary>
        sealed class BufferedWaveProviderNAudio : INABufferedWaveprovider
        {
            private readonly BufferedWaveProvider m_waveProvider;

            public BufferedWaveProviderNAudio(WaveFormat a_waveFormat, IATLog a_log = null)
            {
                m_waveProvider = new BufferedWaveProvider(a_waveFormat);
            }
            public void Dispose()
            {
            }
            public int BufferLength
            {
                get
                {
                    return m_waveProvider.BufferLength;
                }
                set
                {
                    m_waveProvider.BufferLength = value;
                }
            }
            public TimeSpan BufferDuration
            {
                get
                {
                    return m_waveProvider.BufferDuration;
                }
                set
                {
                    m_waveProvider.BufferDuration = value;
                }
            }
            public bool DiscardOnBufferOverflow
            {
                get
                {
                    return m_waveProvider.DiscardOnBufferOverflow;
                }
                set
                {
                    m_waveProvider.DiscardOnBufferOverflow = value;
                }
            }

            public int BufferedBytes
            {
                get
                {
                    return m_waveProvider.BufferedBytes;
                }
            }
            public TimeSpan BufferedDuration
            {
                get
                {
                    return m_waveProvider.BufferedDuration;
                }
            }
            public WaveFormat WaveFormat
            {
                get
                {
                    return m_waveProvider.WaveFormat;
                }
            }
            public void AddSamples(byte[] buffer, int offset, int count, AudioFrame frame)
            {
                m_waveProvider.AddSamples(buffer, offset, count);
            }
            public void ClearBuffer()
            {
                m_waveProvider.ClearBuffer();
            }
            public int Read(byte[] buffer, int offset, int count)
            {
                return m_waveProvider.Read(buffer, offset, count);
            }
            public TimeSpan MinDuration { get; set; }
            public TimeSpan SilenceStretchDuration { get; set; }
            public TimeSpan SilenceCompressDuration { get; set; }
            public int AudioShrinkFlags { get; set; }
            public float MinAudioShrinkFraction { get; set; }
            public float MaxAudioShrinkFraction { get; set; }
            public float[] JitterWeight { get; set; }
            /// <summary>
            /// Only the last element carries data: the buffered duration in whole milliseconds,
            /// truncated by the int cast. For example, 0.2509 s buffered gives (0, 0, 0, 0, 250);
            /// the other four elements are fixed at zero.
            /// </summary>
            public Tuple<long, long, int, int, int> SnapshotStats
            {
                get
                {
                    return Tuple.Create(0l, 0l, 0, 0, (int)BufferedDuration.TotalMilliseconds);
                }
            }
            public int NetworkJitter { get; set; }
            public Action<bool> SilenceChanged { get; set; }
        }
    }
}
