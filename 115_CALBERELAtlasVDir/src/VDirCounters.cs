/*
 * Keeps per-tag counter values for the VDir search jobs.
 * PerformanceCounterSystem.RegisterCounters<T> constructs a T such as VDirCounters, which exposes
 * one VDirCounter per measure. Each VDirCounter hands out one VDirCounterValue per tag name and
 * value pair through WithTag. All reads and writes of a value go through Interlocked, so
 * concurrent changes to the same value are atomic.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Performance counters of the VDir search jobs (server process), each kept per tag value
    /// (the instance name).
    /// </summary>
    public sealed class VDirCounters : IDisposable
    {
        public VDirCounter JobsTotal { get; } = new VDirCounter();
        public VDirCounter JobsPerSecAvg { get; } = new VDirCounter();
        public VDirCounter JobDurationAvg { get; } = new VDirCounter();
        public VDirCounter JobDurationMax { get; } = new VDirCounter();
        public VDirCounter JobDurationPerSecAvg { get; } = new VDirCounter();
        public VDirCounter JobAddedPerSecAvg { get; } = new VDirCounter();
        public VDirCounter JobQueueLength { get; } = new VDirCounter();
        public VDirCounter JobQueueLengthMax { get; } = new VDirCounter();

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Creates the counter sets a process registers.
    /// </summary>
    public sealed class PerformanceCounterSystem
    {
        public static PerformanceCounterSystem CreateCounterSystem()
        {
            return new PerformanceCounterSystem();
        }

        public T RegisterCounters<T>() where T : new()
        {
            return new T();
        }
    }

    /// <summary>
    /// One counter, with a value per tag.
    /// </summary>
    public sealed class VDirCounter
    {
        private readonly ConcurrentDictionary<string, VDirCounterValue> m_values = new ConcurrentDictionary<string, VDirCounterValue>();

        public VDirCounterValue WithTag(string a_tagName, string a_tagValue)
        {
            // The key joins the tag name and value with "=": WithTag("instance", "srv1") uses the
            // key "instance=srv1". Every later call with the same pair returns the value object
            // already stored.
            return m_values.GetOrAdd(a_tagName + "=" + a_tagValue, _ => new VDirCounterValue());
        }
    }

    public sealed class VDirCounterValue
    {
        private long m_value;

        public long Value
        {
            // Interlocked.Read gives an atomic 64-bit read even in a 32-bit process.
            get { return Interlocked.Read(ref m_value); }
        }

        public void ChangeBy(int a_delta)
        {
            // The int delta is added to the 64-bit value, and a negative delta lowers it.
            Interlocked.Add(ref m_value, a_delta);
        }

        public void Set(int a_value)
        {
            // Replaces the current value atomically. The int argument is widened to long.
            Interlocked.Exchange(ref m_value, a_value);
        }
    }
}
