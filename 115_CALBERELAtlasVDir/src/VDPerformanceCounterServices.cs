/*
 * Publishes per-instance job metrics (starts, durations, queue lengths) through one shared
 * instance that registers a counter set in Init and disposes it in Deinit. Every public method
 * returns early in a client process and logs rather than rethrows exceptions; the update methods
 * also ignore a null or empty instance name. Before Init registers counters, the null-conditional
 * calls turn counter updates into no-ops. Averages, maxima and queue totals are kept per instance
 * name and guarded by locking each entry.
 */
#nullable enable
using CALBEREL.Atlas.ExternalProcess;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace CALBEREL.Atlas.VDir
{
	public class VDPerformanceCounterServices
	{
		public static readonly VDPerformanceCounterServices Instance = new();

		private VDirCounters? _counters;
		private VDPerformanceCounterServices() { }
		private readonly PerformanceCounterSystem _system = PerformanceCounterSystem.CreateCounterSystem();
		/// <summary>
		/// Holds one mutable state per instance name, created by GetOrAdd on first use; Deinit
		/// clears it all, so maxima and averages start again from zero.
		/// </summary>
		private ConcurrentDictionary<string, InstanceState> m_instanceStates =
			new ConcurrentDictionary<string, InstanceState>();
		private class InstanceState
		{
			public double Counts;
			public long JobDurationAvgValue;
			public long JobDurationMaxValue;
			public long JobQueueLengthMaxValue;
			public long JobQueueLengthValue;
		}
		public void Init()
		{
			try
			{
				if (ATProcessInfo.IsClientProcess) return;

				_counters = _system.RegisterCounters<VDirCounters>();
			}
			catch (Exception ex) { Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDPerformanceCounterServices.Init", ex); }
		}
		public void Deinit()
		{
			try
			{
				if (ATProcessInfo.IsClientProcess) return;

				m_instanceStates.Clear();
				_counters?.Dispose();
			}
			catch (Exception ex) { Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDPerformanceCounterServices.Deinit", ex); }
		}
		public void IncJobs(string? a_instanceName)
		{
			try
			{
				if (ATProcessInfo.IsClientProcess) return;

				if (string.IsNullOrEmpty(a_instanceName)) return;

				// Job starts
				_counters?.JobsTotal?.WithTag("instance", a_instanceName).ChangeBy(1);
				_counters?.JobsPerSecAvg?.WithTag("instance", a_instanceName).ChangeBy(1);
			}
			catch (Exception ex) { Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDPerformanceCounterServices.IncJobs", ex); }
		}

		/// <summary>
		/// Dauer des Job als Stopwatch-Ticks berechnen(System.Diagnostics.Stopwatch.GetTimestamp())
		/// und übergeben.
		/// </summary>
		public void SetJobDuration(string? a_instanceName, long a_ticks)
		{
			try
			{
				if (ATProcessInfo.IsClientProcess) return;

				if (string.IsNullOrEmpty(a_instanceName)) return;

				var st = m_instanceStates.GetOrAdd(
					a_instanceName,
					_ => new InstanceState());

				long avgMs = 0, maxMs = 0;
				// Locking the per-instance state keeps count, average and maximum consistent when
				// several threads report for the same instance; counters are written after the
				// lock from the captured values.
				lock (st)
				{
					// Integer division truncates to whole milliseconds; the average then folds
					// this into the counter's current value as a running mean: a first job of 300
					// ms gives 300, a second of 100 ms gives 100/2 + 1/2 × 300 = 200.
					var durationMs = a_ticks * 1000 / Stopwatch.Frequency;
					st.Counts += 1;
					var last = _counters?.JobDurationAvg?.WithTag("instance", a_instanceName).Value ?? 0;
					st.JobDurationAvgValue =
						(long)((durationMs / st.Counts) + ((st.Counts - 1.0) / st.Counts) * last);
					st.JobDurationMaxValue = Math.Max(st.JobDurationMaxValue, durationMs);
					avgMs = st.JobDurationAvgValue;
					maxMs = st.JobDurationMaxValue;
				}

				_counters?.JobDurationAvg?.WithTag("instance", a_instanceName).Set((int)avgMs);
				_counters?.JobDurationMax?.WithTag("instance", a_instanceName).Set((int)maxMs);
				_counters?.JobDurationPerSecAvg?.WithTag("instance", a_instanceName).ChangeBy((int)a_ticks);
			}
			catch (Exception ex) { Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDPerformanceCounterServices.SetJobDuration", ex); }
		}

		/// <summary>
		/// Anzahl der Jobs, die sich in der Warteschlange befinden, erhöhen.
		/// Wird das Hinzufüen mehrerer Jobs aggregeirt, diese als a_count übergeben.
		/// </summary>
		public void IncJobQueueLength(string? a_instanceName, int a_count)
		{
			try
			{
				if (ATProcessInfo.IsClientProcess) return;

				if (string.IsNullOrEmpty(a_instanceName)) return;

				// Push count
				if (a_count > 0)
					_counters?.JobAddedPerSecAvg?.WithTag("instance", a_instanceName).ChangeBy(a_count);

				// Maximum queue length
				var st = m_instanceStates.GetOrAdd(
					a_instanceName,
					_ => new InstanceState());
				long maxLen = 0;
				lock (st)
				{
					// The maximum is taken over the running queue length. Negative counts never
					// lower it.
					st.JobQueueLengthValue += a_count;
					// With calls of +3, +2 and -4 the running length goes 3, 5, 1 while the
					// maximum stays 5.
					st.JobQueueLengthMaxValue = Math.Max(st.JobQueueLengthMaxValue, st.JobQueueLengthValue);
					maxLen = st.JobQueueLengthMaxValue;
				}
				// The live queue counter moves by the same signed count, so removals are reported
				// with a negative a_count.
				_counters?.JobQueueLength?.WithTag("instance", a_instanceName).ChangeBy(a_count);
				_counters?.JobQueueLengthMax?.WithTag("instance", a_instanceName).Set((int)maxLen);
			}
			catch (Exception ex) { Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDPerformanceCounterServices.IncJobQueueLength", ex); }
		}
	}
}
