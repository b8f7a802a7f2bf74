// Stand-in for the SoundTouch wrapper (native audio tempo/pitch library, not served). No native library is
// loaded and no tempo or rate change is made: the samples put in are received back unchanged, in order.
using System;
using System.Collections.Generic;

namespace soundtouch
{
    public sealed class SoundTouch : IDisposable
    {
        public enum Setting { UseAntiAliasFilter }

        private readonly Queue<short> m_samples = new Queue<short>();
        private readonly Dictionary<Setting, int> m_settings = new Dictionary<Setting, int>();

        /// <summary>True once InitLibrary has run.</summary>
        public static bool IsAvailable { get; private set; }

        /// <summary>The real wrapper unpacks the native library image given by a_getLibrary; the stand-in needs none.</summary>
        public static bool InitLibrary(string a_version, Func<object> a_getLibrary)
        {
            IsAvailable = true;
            return true;
        }

        public uint Channels { get; set; } = 1;

        public uint SampleRate { get; set; }

        /// <summary>Rate change in percent (kept, not applied).</summary>
        public float RateChange { get; set; }

        /// <summary>Tempo change in percent (kept, not applied).</summary>
        public float TempoChange { get; set; }

        public int this[Setting a_setting]
        {
            get { m_settings.TryGetValue(a_setting, out int value); return value; }
            set { m_settings[a_setting] = value; }
        }

        /// <summary>Takes a_numSamples samples per channel from a_samples.</summary>
        public void PutSamplesI16(short[] a_samples, uint a_numSamples)
        {
            long count = Math.Min(a_samples.LongLength, a_numSamples * Channels);
            for (long i = 0; i < count; i++)
                m_samples.Enqueue(a_samples[i]);
        }

        public void Flush()
        {
        }

        /// <summary>Copies up to a_maxSamples samples per channel into a_outBuffer; returns the samples per channel copied.</summary>
        public uint ReceiveSamplesI16(short[] a_outBuffer, uint a_maxSamples)
        {
            long count = Math.Min(Math.Min(a_outBuffer.LongLength, a_maxSamples * Channels), m_samples.Count);
            count -= count % Channels;
            for (long i = 0; i < count; i++)
                a_outBuffer[i] = m_samples.Dequeue();
            return (uint)(count / Channels);
        }

        public void Clear() => m_samples.Clear();

        public void Dispose() => m_samples.Clear();
    }
}
