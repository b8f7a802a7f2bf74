/*
 * Keeps one set of writable Windows performance counters per named instance and fills them from
 * snapshot, bandwidth and web request events. The shared Instance holds a concurrent dictionary
 * that maps an instance name to a nested PerfCounters object. CreateInstance must run first: every
 * setter looks the name up and does nothing when it is absent. Setters either overwrite a counter
 * through RawValue or add to it through IncrementBy, and each setter swallows every exception.
 * DestroyInstance and DestroyAllInstances remove dictionary entries and then reset and remove the
 * matching counter instances in the category by name.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.RdpProxy
{
    // ReSharper disable InconsistentNaming

    public class CounterServicesWebMeeting
    {
        #region Fields
        /// <summary>
        /// Maps an instance name to its counter set. Setters read it with TryGetValue and take no
        /// lock. CreateInstance, DestroyInstance and DestroyAllInstances lock the dictionary object
        /// itself, so a check-then-add and a remove-then-reset cannot interleave with one another.
        /// </summary>
        private readonly ConcurrentDictionary<string, PerfCounters> m_instanceCollection = new ConcurrentDictionary<string, PerfCounters>();

        /// <summary>
        /// Single shared registry. The constructor is private, so every caller goes through this
        /// object and sees the same dictionary of instances.
        /// </summary>
        public static readonly CounterServicesWebMeeting Instance = new CounterServicesWebMeeting();
        #endregion

        #region Constructors
        private CounterServicesWebMeeting()
        {
        }   
        #endregion

        #region Init
        public void Init()
        {
        }
        #endregion

        #region SetupCategory
        public static void SetupCategory()
        {

        }
        #endregion

        #region Instance
        /// <summary>
        /// Returns true only after a new counter set has been built and stored under the name. It
        /// returns false for a null or empty name or a name already present, and also when building
        /// the counters throws; that exception is logged first. Example: a first call with "A"
        /// returns true, and a second call with "A" returns false and leaves the existing counters
        /// and their values untouched.
        /// </summary>
        public bool CreateInstance(string a_instanceName)
        {
            try
            {
                // Rejecting empty names here keeps the PerfCounters constructor's own
                // ArgumentNullException from being reached through this path, and keeps a null key
                // away from the dictionary.
                if (string.IsNullOrEmpty(a_instanceName))
                {
                    return false;
                }

                // Holding the lock makes the ContainsKey test and the add one step with respect to
                // the destroy methods, so a name cannot be removed or re-added between the check
                // and the GetOrAdd.
                lock (m_instanceCollection)
                {
                    // An existing entry is not rebuilt. Its counters keep their accumulated values
                    // instead of being zeroed by a second constructor run.
                    if (m_instanceCollection.ContainsKey(a_instanceName))
                    {
                        return false;
                    }

                    // The factory runs the PerfCounters constructor, which opens every counter and
                    // sets it to zero. If that throws, for example because the category is not
                    // registered on the machine, nothing is stored and the catch below makes the
                    // method return false.
                    m_instanceCollection.GetOrAdd(a_instanceName, (a_name) =>
                    {
                        return new PerfCounters(this, a_name);
                    });
                }

                return true;
            }
            catch (Exception e)
            {
                Log.Common.ERROR(() =>
                {
                    return string.Format("CounterServicesWebMeeting.CreateInstance: Exception\n[{0}]", e);
                }, ATLogLevel.Error);
            }

            // Reached only after an exception has been caught and logged.
            return false;
        }

        /// <summary>
        /// Removes one instance. An empty or unknown name is a no-op. A known name first leaves the
        /// dictionary, so later setters for it find nothing, and then its counters in the category
        /// are zeroed and removed. Exceptions are logged, not rethrown.
        /// </summary>
        public void DestroyInstance(string a_instanceName)
        {
            try
            {
                if (string.IsNullOrEmpty(a_instanceName))
                {
                    return;
                }

                lock (m_instanceCollection)
                {
                    PerfCounters perfCounters;
                    // TryRemove succeeds only for the caller that actually removed the entry, so a
                    // second DestroyInstance with the same name does not repeat the counter
                    // cleanup.
                    if (m_instanceCollection.TryRemove(a_instanceName, out perfCounters))
                    {
                        // DestroyCounters opens fresh counters by name for the cleanup rather than
                        // using the fields of the removed object.
                        perfCounters.DestroyCounters(a_instanceName);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Common.ERROR(() =>
                {
                    return string.Format("CounterServicesWebMeeting.DestroyInstance: Exception\n[{0}]", e);
                }, ATLogLevel.Error);
            }
        }

        /// <summary>
        /// Resets and removes every instance the category currently lists, including names that are
        /// not in this dictionary. It then empties the dictionary. If anything throws, the error is
        /// logged and the dictionary is left as it was at that point.
        /// </summary>
        public void DestroyAllInstances()
        {
            try
            {
                // These names must match the counter names opened in the PerfCounters constructor
                // and the list in DestroyCounters character for character. A counter created there
                // but missing here keeps its instance after this method runs.
                string[] counters = new string[]
                {
                    "Available bandwidth (kbit/s)",
                    "Average bandwidth (kbit/s)",
                    "Latency (ms)",
                    "Frame processing time BMP to JPEG (average in ticks)",
                    "Frame processing time - base",
                    "Frame count (per second)",
                    "Frame count",
                    "Frame size (average in kbit)",
                    "Frame size - base",
                    "Frame size (in kbit/s)",
                    "DirtyRect processing time BMP to JPEG (average in ticks)",
                    "DirtyRect processing time - base",
                    "DirtyRect count (per second)",
                    "DirtyRect count",
                    "RDP DirtyRect count (per second)",
                    "RDP DirtyRect count",
                    "DirtyRect size (average in kbit)",
                    "DirtyRectmage size - base",
                    "DirtyRect size (in kbit/s)",
                    "Web request data count",
                    "Web request data count (per second)",
                    "Web request without data count",
                    "Web request without data count (per second)",
                    "Snapshot size (average in kbit)",
                    "Snapshot size (average in kbit) - base",
                    "Snapshot size (JPEG in kbit/s)",
                    "Snapshot size incl. metadata (JPEG in kbit/s)",
                    "JPEG count (per second)",
                    "JPEG quality",
                    "Snapshot processing time BMP to JPEG (average in ticks)",
                    "Snapshot processing time - base",
                    "Snapshot waiting time on semaphore (average in ticks)",
                    "Snapshot waiting time on semaphore - base",
                    "Counter lost connection",
                    "Counter to slow",
                    "Counter to fast",
                    "Counter trigger frame",
                    "Counter force send frame",
                    "Counter stop",
                    "Counter continue",
                    "Sending stopped",
                    "Snapshot count (per second)",
                    "Snapshot count",
                    "Snapshot index sent",
                    "Snapshot locked count",
                    "Snapshot locked count (per second)",
                    "Session number",
                    "Tile count (per second)",
                    "Tile count",
                    "On new snapshot count (per second)"
                };

                // The lock is held across the whole loop and the Clear, so no CreateInstance can
                // add a name that the loop then wipes out, or that Clear drops afterwards without
                // resetting it.
                lock (m_instanceCollection)
                {
                    // The category is opened by name. If it does not exist, GetInstanceNames
                    // throws, the catch logs the error, and the dictionary is not cleared.
                    PerformanceCounterCategory category = new PerformanceCounterCategory("XPhone Server Web Meeting Instances");
                    string[] instanceNames = category.GetInstanceNames();

                    // Every listed instance is paired with every counter name. For example, 3
                    // instances and the 50 names above give 150 counter objects, each opened,
                    // zeroed and closed in turn.
                    foreach (string instanceName in instanceNames)
                    {
                        foreach (string counter in counters)
                        {
                            PerformanceCounter Pc = new PerformanceCounter(
                                category.CategoryName,
                                counter,
                                instanceName,
                                readOnly: false);

                            // The value is zeroed before RemoveInstance, so a reader that still
                            // holds the instance sees 0 rather than the last reported value.
                            Pc.RawValue = 0;
                            Pc.RemoveInstance();
                            // Close and Dispose release this temporary counter object; the
                            // category data has already been handled by the two calls above.
                            Pc.Close();
                            Pc.Dispose();
                        }
                    }

                    // All entries are dropped. Later setters for these names do nothing until
                    // CreateInstance registers the name again.
                    m_instanceCollection.Clear();
                }
            }
            catch (Exception e)
            {
                Log.Common.ERROR(() =>
                {
                    return string.Format("CounterServicesWebMeeting.DestroyAllInstances: Exception\n[{0}]", e);
                }, ATLogLevel.Error);
            }
        }
        #endregion

        #region Set value
        /// <summary>
        /// Sets two gauges at once. Each value is optional: a negative argument leaves its counter
        /// unchanged. Example: a_bandwidth 2,048,000 and a_latency -1 set available bandwidth to
        /// 2000 and keep the previous latency.
        /// </summary>
        public void Bandwith_SetValue(string a_instanceName, int a_bandwidth, int a_latency)
        {
            // The empty catch below swallows every exception. A failed counter write never reaches
            // the caller and leaves no log entry, and the same holds for every setter in this
            // region.
            try
            {
                //Bandwidth and Latency from TsMuxtream
                if (string.IsNullOrEmpty(a_instanceName))
                {
                    return;
                }
                // The lookup is lock-free. An unknown name, or one removed by a destroy method in
                // the meantime, makes the call a silent no-op.
                if (m_instanceCollection.TryGetValue(a_instanceName, out var perfCounters) && perfCounters != null)
                {
                    if (a_bandwidth >= 0)
                    {
                        // Integer division by 1024 truncates. For example, 1,500 gives 1 and any
                        // value below 1024 gives 0.
                        int bandwidthKBitSec = a_bandwidth / 1024;
                        perfCounters.m_AvailableBandwidth.RawValue = bandwidthKBitSec;
                    }
                    if (a_latency >= 0)
                    {
                        perfCounters.m_Latency.RawValue = a_latency;
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Overwrites only the average bandwidth gauge, using the same division by 1024 as above.
        /// Snapshot_SetValue and SnapshotEmpty_SetValue write the same counter, so the last of
        /// these calls determines what a reader sees.
        /// </summary>
        public void AverageBandwith_SetValue(string a_instanceName, int a_bandwidth)
        {
            try
            {
                //Average Bandwidth from TsMuxtream and Bandwith controller
                if (string.IsNullOrEmpty(a_instanceName))
                {
                    return;
                }
                if (m_instanceCollection.TryGetValue(a_instanceName, out var perfCounters) && perfCounters != null)
                {
                    if (a_bandwidth >= 0)
                    {
                        int bandwidthKBitSec = a_bandwidth / 1024;
                        perfCounters.m_AverageBandwidth.RawValue = bandwidthKBitSec;
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Records one finished snapshot. Every call bumps the snapshot-level counters. The
        /// IsFullFrame flag then sends the same elapsed ticks and size into either the frame group
        /// or the dirty-rect group, never both. A null snapshot throws inside the try and is
        /// silently ignored.
        /// </summary>
        public void Snapshot_SetValue(string a_instanceName, Snapshot a_snapshot)
        {
            try
            {
                if (string.IsNullOrEmpty(a_instanceName))
                {
                    return;
                }
                if (m_instanceCollection.TryGetValue(a_instanceName, out var perfCounters) && perfCounters != null)
                {
                    perfCounters.m_SnapshotIndex.RawValue = a_snapshot.Id;

                    // Bytes become kilobits by multiplying by 8 and dividing by 1024. For example,
                    // 64,000 bytes give 512,000 bits and 500 kbit.
                    long snapshotSizeKBit = a_snapshot.JpgDataLength * 8 / 1024;
                    // The cast truncates the scaled value. With 500 kbit the result is 650, and
                    // with 3 kbit it is 3.9, stored as 3.
                    long snapshotSizeInclMetadataKBit = (long)(snapshotSizeKBit*1.3); // Add 30% for meta data
                    // The image count feeds the JPEG rate below and, for partial snapshots, the
                    // dirty-rect count and the size base.
                    int images = a_snapshot.Images.Count;

                    // The per-second counter and the running total receive the same increment on
                    // each call.
                    perfCounters.m_SnapshotCountPerSecond.IncrementBy(1);
                    perfCounters.m_SnapshotCount.IncrementBy(1);
                    perfCounters.m_SnapshotIndex.RawValue = a_snapshot.Id;                   
                    // Processing time is added to a sum whose base grows by one per snapshot. This
                    // pair covers full frames and dirty rects together, while the branch below
                    // also feeds the split per-kind pairs.
                    perfCounters.m_SnapshotProcessingTime.IncrementBy(a_snapshot.ElapsedTicks);
                    perfCounters.m_SnapshotProcessingTimeBase.IncrementBy(1);    
                    // Size follows the same pattern: the kilobits go into the sum and one goes
                    // into the base for each snapshot.
                    perfCounters.m_SnapshotSize.IncrementBy(snapshotSizeKBit);
                    perfCounters.m_SnapshotSizeBase.IncrementBy(1);
                    perfCounters.m_SnapshotSizePerSecond.IncrementBy(snapshotSizeKBit);
                    perfCounters.m_SnapshotSizeInclMetadataPerSecond.IncrementBy(snapshotSizeInclMetadataKBit);

                    // A negative average bandwidth on the snapshot means the gauge set earlier by
                    // the other bandwidth setters stays as it is.
                    if (a_snapshot.AverageBandwidth >= 0)
                    {
                        perfCounters.m_AverageBandwidth.RawValue = a_snapshot.AverageBandwidth / 1024;
                    }

                    perfCounters.m_JpegCountPerSecond.IncrementBy(images);
                    // Quality is a gauge and is overwritten with the latest snapshot's value, not
                    // accumulated.
                    perfCounters.m_JpegQuality.RawValue = a_snapshot.Quality;
                    // The RDP dirty-rect and tile counts come from the snapshot and are added even
                    // when no image changed, so they can grow without the dirty-rect counts below.
                    perfCounters.m_FreeRdpDirtyRectCountPerSecond.IncrementBy(a_snapshot.FreeRdpDirtyRectCount);
                    perfCounters.m_FreeRdpDirtyRectCount.IncrementBy(a_snapshot.FreeRdpDirtyRectCount);
                    perfCounters.m_TileCountPerSecond.IncrementBy(a_snapshot.DirtyTileTotalCount);
                    perfCounters.m_TileCount.IncrementBy(a_snapshot.DirtyTileTotalCount);
                    // Full frames count one frame each. Partial snapshots count their images as
                    // dirty rects instead.
                    if (a_snapshot.IsFullFrame)
                    {
                        perfCounters.m_FrameProcessingTime.IncrementBy(a_snapshot.ElapsedTicks);
                        // Increment has the same effect as IncrementBy(1) on the paired sum
                        // counter's base.
                        perfCounters.m_FrameProcessingTimeBase.Increment();                        
                        perfCounters.m_FrameSize.IncrementBy(snapshotSizeKBit);
                        perfCounters.m_FrameSizeBase.IncrementBy(1);
                        perfCounters.m_FrameSizePerSecond.IncrementBy(snapshotSizeKBit);  
                        perfCounters.m_FrameCountPerSecond.IncrementBy(1);
                        perfCounters.m_FrameCount.IncrementBy(1);
                        // Force-sent frames are counted only inside the full-frame branch. The
                        // flag on a partial snapshot has no effect here.
                        if (a_snapshot.ForceSendFrame)
                        {
                            perfCounters.m_CounterForceSendFrame.IncrementBy(1);
                        }
                    }
                    else 
                    {
                        // Here the processing-time base still grows by one per snapshot, but the
                        // size base and the counts grow by the number of images.
                        perfCounters.m_DirtyRectProcessingTime.IncrementBy(a_snapshot.ElapsedTicks);
                        perfCounters.m_DirtyRectProcessingTimeBase.Increment();
                        perfCounters.m_DirtyRectSize.IncrementBy(snapshotSizeKBit);
                        // The size base uses the image count, so the size sum is spread over
                        // images. Example: 600 kbit with 3 images adds 600 to the sum and 3 to the
                        // base, which averages to 200 kbit per image.
                        perfCounters.m_DirtyRectSizeBase.IncrementBy(images);
                        perfCounters.m_DirtyRectSizePerSecond.IncrementBy(snapshotSizeKBit);                       
                        perfCounters.m_DirtyRectCountPerSecond.IncrementBy(images);
                        perfCounters.m_DirtyRectCount.IncrementBy(images);   
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Adds one measured wait, in the caller's ticks, to a sum and increments its base by one,
        /// so the pair describes the average wait per call.
        /// </summary>
        public void SnapshotWaitingTime_SetValue(string a_instanceName, long a_elapsedTicks)
        {
            try
            {
                //When a lock on the snapshot is fighted to exclusive access, data is waited for
                if (string.IsNullOrEmpty(a_instanceName))
                {
                    return;
                }
                if (m_instanceCollection.TryGetValue(a_instanceName, out var perfCounters) && perfCounters != null)
                {
                    perfCounters.m_SnapshotWaitingTime.IncrementBy(a_elapsedTicks);
                    perfCounters.m_SnapshotWaitingTimeBase.IncrementBy(1);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Records a pass that produced no new snapshot. Only the timing, the average bandwidth and
        /// the RDP and tile counts are updated. Snapshot, frame, dirty-rect and size counts stay as
        /// they are, while the processing-time bases still grow by one, which pulls averages toward
        /// these passes' durations.
        /// </summary>
        public void SnapshotEmpty_SetValue(string a_instanceName, bool a_isFullFrame, long a_elapsedTicks, int a_freeRdpDirtyRectCount, int a_dirtyTileTotalCount, int a_averageBandwidth)
        {
            try
            {
                //No new snapshot could be taken, but some statistic values could be calculated
                if (string.IsNullOrEmpty(a_instanceName))
                {
                    return;
                }
                if (m_instanceCollection.TryGetValue(a_instanceName, out var perfCounters) && perfCounters != null)
                {
                    perfCounters.m_SnapshotProcessingTime.IncrementBy(a_elapsedTicks);
                    perfCounters.m_SnapshotProcessingTimeBase.IncrementBy(1);

                    // Same rule as in Snapshot_SetValue: a negative value leaves the shared
                    // average bandwidth gauge unchanged. Otherwise it is divided by 1024, for
                    // example 51,200 to 50.
                    if (a_averageBandwidth >= 0)
                    {
                        perfCounters.m_AverageBandwidth.RawValue = a_averageBandwidth / 1024;
                    }

                    perfCounters.m_FreeRdpDirtyRectCountPerSecond.IncrementBy(a_freeRdpDirtyRectCount);
                    perfCounters.m_FreeRdpDirtyRectCount.IncrementBy(a_freeRdpDirtyRectCount);
                    perfCounters.m_TileCountPerSecond.IncrementBy(a_dirtyTileTotalCount);
                    perfCounters.m_TileCount.IncrementBy(a_dirtyTileTotalCount);

                    // The elapsed ticks go to the frame or dirty-rect pair according to the
                    // caller's flag, in addition to the snapshot-level pair above.
                    if (a_isFullFrame)
                    {
                        perfCounters.m_FrameProcessingTime.IncrementBy(a_elapsedTicks);
                        perfCounters.m_FrameProcessingTimeBase.Increment();
                    }
                    else
                    {
                        perfCounters.m_DirtyRectProcessingTime.IncrementBy(a_elapsedTicks);
                        perfCounters.m_DirtyRectProcessingTimeBase.Increment();
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// RawValue overwrites the counter, so the caller must pass the running total it wants
        /// shown. Passing a delta would replace the previous figure instead of adding to it.
        /// </summary>
        public void CounterToSlow_SetValue(string a_instanceName, long a_value)
        {
            try
            {
                if (string.IsNullOrEmpty(a_instanceName))
                {
                    return;
                }
                if (m_instanceCollection.TryGetValue(a_instanceName, out var perfCounters) && perfCounters != null)
                {
                    perfCounters.m_CounterToSlow.RawValue = a_value;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Same overwrite rule as the slow counter: the argument becomes the displayed value as is.
        /// </summary>
        public void CounterToFast_SetValue(string a_instanceName, long a_value)
        {
            try
            {
                if (string.IsNullOrEmpty(a_instanceName))
                {
                    return;
                }
                if (m_instanceCollection.TryGetValue(a_instanceName, out var perfCounters) && perfCounters != null)
                {
                    perfCounters.m_CounterToFast.RawValue = a_value;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// The boolean becomes a 0 or 1 gauge. The stop and continue figures are overwritten with
        /// the caller's totals in the same call, so the three counters change together.
        /// </summary>
        public void CounterStopContinue_SetValue(string a_instanceName, bool a_sendingStopped, long a_counterStop, long a_counterContinue)
        {
            try
            {
                if (string.IsNullOrEmpty(a_instanceName))
                {
                    return;
                }
                if (m_instanceCollection.TryGetValue(a_instanceName, out var perfCounters) && perfCounters != null)
                {
                    if (a_sendingStopped)
                    {
                        perfCounters.m_SendingStopped.RawValue = 1;
                    }
                    else
                    {
                        perfCounters.m_SendingStopped.RawValue = 0;
                    }

                    perfCounters.m_CounterStop.RawValue = a_counterStop;
                    perfCounters.m_CounterContinue.RawValue = a_counterContinue;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Overwrites the trigger-frame counter with the caller's value. It is not incremented.
        /// </summary>
        public void CounterTriggerFrame_SetValue(string a_instanceName, long a_value)
        {
            try
            {
                if (string.IsNullOrEmpty(a_instanceName))
                {
                    return;
                }
                if (m_instanceCollection.TryGetValue(a_instanceName, out var perfCounters) && perfCounters != null)
                {
                    perfCounters.m_CounterTriggerFrame.RawValue = a_value;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Counts one web request answered with new data. The total and the per-second counter both
        /// grow by one on each call.
        /// </summary>
        public void WebRequestData_Increment(string a_instanceName)
        {
            try
            {
                if (string.IsNullOrEmpty(a_instanceName))
                {
                    return;
                }
                if (m_instanceCollection.TryGetValue(a_instanceName, out var perfCounters) && perfCounters != null)
                {
                    //Web Requests with new snapshot data
                    perfCounters.m_WebRequestDataCount.Increment();
                    perfCounters.m_WebRequestDataCountPerSecond.IncrementBy(1);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Counterpart of WebRequestData_Increment for requests that carried no new data. Both
        /// counters grow by one.
        /// </summary>
        public void WebRequestWithoutData_Increment(string a_instanceName)
        {
            try
            {
                if (string.IsNullOrEmpty(a_instanceName))
                {
                    return;
                }
                if (m_instanceCollection.TryGetValue(a_instanceName, out var perfCounters) && perfCounters != null)
                {
                    //Web Requests without new snapshot data
                    perfCounters.m_WebRequestWithoutDataCount.Increment();
                    perfCounters.m_WebRequestWithoutDataCountPerSecond.IncrementBy(1);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Counts one use of the previous snapshot when no new one was available. The total and the
        /// per-second counter are incremented together.
        /// </summary>
        public void SnapshotLocked_Increment(string a_instanceName)
        {
            try
            {
                if (string.IsNullOrEmpty(a_instanceName))
                {
                    return;
                }
                if (m_instanceCollection.TryGetValue(a_instanceName, out var perfCounters) && perfCounters != null)
                {
                    //When no new Snapshot is available and the old one is used
                    perfCounters.m_SnapshotLocked.Increment();
                    perfCounters.m_SnapshotLockedPerSecond.IncrementBy(1);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Overwrites the session number gauge with the given value.
        /// </summary>
        public void SessionNumber_SetValue(string a_instanceName, long a_value)
        {
            try
            {
                if (string.IsNullOrEmpty(a_instanceName))
                {
                    return;
                }
                if (m_instanceCollection.TryGetValue(a_instanceName, out var perfCounters) && perfCounters != null)
                {
                    perfCounters.m_SessionNumber.RawValue = a_value;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Adds one to the per-second counter only. There is no matching total counter for this
        /// event.
        /// </summary>
        public void OnNewSnapshotCountPerSecond_Increment(string a_instanceName)
        {
            try
            {
                if (string.IsNullOrEmpty(a_instanceName))
                {
                    return;
                }
                if (m_instanceCollection.TryGetValue(a_instanceName, out var perfCounters) && perfCounters != null)
                {
                    perfCounters.m_OnNewSnapshotCountPerSecond.IncrementBy(1);
                }
            }
            catch
            {

            }
        }
        #endregion

        #region PerfCounters
        /// <summary>
        /// Holds the open, writable counter objects for one instance name. All of them are created
        /// and zeroed in the constructor, and the setters of the outer class write the fields
        /// directly.
        /// </summary>
        internal class PerfCounters
        {
            /// <summary>
            /// Gauges written through RawValue by the bandwidth setters and the snapshot setters.
            /// </summary>
            internal PerformanceCounter m_AvailableBandwidth;
            internal PerformanceCounter m_AverageBandwidth;
            internal PerformanceCounter m_Latency;

            /// <summary>
            /// Frame and dirty-rect groups. Each processing-time and size sum has a base field that
            /// the setters increment alongside it.
            /// </summary>
            internal PerformanceCounter m_FrameProcessingTime;
            internal PerformanceCounter m_FrameProcessingTimeBase;
            internal PerformanceCounter m_FrameCountPerSecond;
            internal PerformanceCounter m_FrameCount;
            internal PerformanceCounter m_FrameSize;
            internal PerformanceCounter m_FrameSizeBase;
            internal PerformanceCounter m_FrameSizePerSecond;
            internal PerformanceCounter m_DirtyRectProcessingTime;
            internal PerformanceCounter m_DirtyRectProcessingTimeBase;
            internal PerformanceCounter m_DirtyRectCountPerSecond;
            internal PerformanceCounter m_DirtyRectCount;
            internal PerformanceCounter m_FreeRdpDirtyRectCountPerSecond;
            internal PerformanceCounter m_FreeRdpDirtyRectCount;
            internal PerformanceCounter m_DirtyRectSize;
            internal PerformanceCounter m_DirtyRectSizeBase;
            internal PerformanceCounter m_DirtyRectSizePerSecond;

            /// <summary>
            /// Web request counters, each a running total with a per-second partner that receives
            /// the same increments.
            /// </summary>
            internal PerformanceCounter m_WebRequestDataCount;
            internal PerformanceCounter m_WebRequestDataCountPerSecond;
            internal PerformanceCounter m_WebRequestWithoutDataCount;
            internal PerformanceCounter m_WebRequestWithoutDataCountPerSecond;

            /// <summary>
            /// Snapshot-level counters. These are fed by every snapshot, whatever its kind, plus
            /// the waiting-time pair and the locked-snapshot counts.
            /// </summary>
            internal PerformanceCounter m_SnapshotSize;
            internal PerformanceCounter m_SnapshotSizeBase;
            internal PerformanceCounter m_SnapshotSizePerSecond;
            internal PerformanceCounter m_SnapshotSizeInclMetadataPerSecond;          
            internal PerformanceCounter m_JpegCountPerSecond;
            internal PerformanceCounter m_JpegQuality;
            internal PerformanceCounter m_SnapshotProcessingTime;
            internal PerformanceCounter m_SnapshotProcessingTimeBase;
            internal PerformanceCounter m_SnapshotWaitingTime;
            internal PerformanceCounter m_SnapshotWaitingTimeBase;
            internal PerformanceCounter m_SnapshotCountPerSecond;
            internal PerformanceCounter m_SnapshotCount;
            internal PerformanceCounter m_SnapshotIndex;
            internal PerformanceCounter m_SnapshotLocked;
            internal PerformanceCounter m_SnapshotLockedPerSecond;

            /// <summary>
            /// Control gauges, mostly overwritten with caller-supplied values, plus the tile and
            /// new-snapshot counts.
            /// </summary>
            internal PerformanceCounter m_CounterLostConnection;
            internal PerformanceCounter m_CounterToSlow;
            internal PerformanceCounter m_CounterToFast;
            internal PerformanceCounter m_CounterTriggerFrame;
            internal PerformanceCounter m_CounterForceSendFrame;
            internal PerformanceCounter m_CounterStop;
            internal PerformanceCounter m_CounterContinue;
            internal PerformanceCounter m_SendingStopped;
            internal PerformanceCounter m_SessionNumber;
            internal PerformanceCounter m_TileCountPerSecond;
            internal PerformanceCounter m_TileCount;
            internal PerformanceCounter m_OnNewSnapshotCountPerSecond;    

            private readonly CounterServicesWebMeeting m_Parent;

            /// <summary>
            /// Opens each of the 50 counters for the given instance name in writable mode and sets
            /// it to zero. Construction either finishes completely or throws, and CreateInstance
            /// catches that exception and stores nothing.
            /// </summary>
            internal PerfCounters(CounterServicesWebMeeting a_parent, string a_instanceName)
            {
                // A null parent or an empty name throws before any counter is opened, so no
                // partial instance is created for these cases.
                if (a_parent == null)
                {
                    throw new ArgumentNullException(nameof(a_parent));
                }

                if (string.IsNullOrEmpty(a_instanceName))
                {
                    throw new ArgumentNullException(nameof(a_instanceName));
                }

                m_Parent = a_parent;

                // ====================================================================================
                m_AvailableBandwidth = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Available bandwidth (kbit/s)",
                    a_instanceName,
                    readOnly: false);
                // Zeroing right after opening clears any value that an instance of the same name
                // still held in the category, so each counter starts from 0.
                m_AvailableBandwidth.RawValue = 0;

                // ====================================================================================
                m_AverageBandwidth = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Average bandwidth (kbit/s)",
                    a_instanceName,
                    readOnly: false);
                m_AverageBandwidth.RawValue = 0;

                // ====================================================================================
                m_Latency = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Latency (ms)",
                    a_instanceName,
                    readOnly: false);
                m_Latency.RawValue = 0;

                // ====================================================================================
                m_FrameProcessingTime = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Frame processing time BMP to JPEG (average in ticks)",
                    a_instanceName,
                    readOnly: false);
                m_FrameProcessingTime.RawValue = 0;

                // The base counter is opened and zeroed with its sum, so the pair starts in step
                // at 0 and 0.
                m_FrameProcessingTimeBase = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Frame processing time - base",
                    a_instanceName,
                    readOnly: false);
                m_FrameProcessingTimeBase.RawValue = 0;

                m_FrameCountPerSecond = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Frame count (per second)",
                    a_instanceName,
                    readOnly: false);
                m_FrameCountPerSecond.RawValue = 0;

                m_FrameCount = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Frame count",
                    a_instanceName,
                    readOnly: false);
                m_FrameCount.RawValue = 0;

                m_FrameSize = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Frame size (average in kbit)",
                    a_instanceName,
                    readOnly: false);
                m_FrameSize.RawValue = 0;

                m_FrameSizeBase = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Frame size - base",
                    a_instanceName,
                    readOnly: false);
                m_FrameSizeBase.RawValue = 0;

                m_FrameSizePerSecond = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Frame size (in kbit/s)",
                    a_instanceName,
                    readOnly: false);
                m_FrameSizePerSecond.RawValue = 0;

                // ====================================================================================
                m_DirtyRectProcessingTime = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "DirtyRect processing time BMP to JPEG (average in ticks)",
                    a_instanceName,
                    readOnly: false);
                m_DirtyRectProcessingTime.RawValue = 0;

                m_DirtyRectProcessingTimeBase = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "DirtyRect processing time - base",
                    a_instanceName,
                    readOnly: false);
                m_DirtyRectProcessingTimeBase.RawValue = 0;

                m_DirtyRectCountPerSecond = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "DirtyRect count (per second)",
                    a_instanceName,
                    readOnly: false);
                m_DirtyRectCountPerSecond.RawValue = 0;

                m_DirtyRectCount = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "DirtyRect count",
                    a_instanceName,
                    readOnly: false);
                m_DirtyRectCount.RawValue = 0;

                m_FreeRdpDirtyRectCountPerSecond = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "RDP DirtyRect count (per second)",
                    a_instanceName,
                    readOnly: false);
                m_FreeRdpDirtyRectCountPerSecond.RawValue = 0;

                m_FreeRdpDirtyRectCount = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "RDP DirtyRect count",
                    a_instanceName,
                    readOnly: false);
                m_FreeRdpDirtyRectCount.RawValue = 0;

                m_DirtyRectSize = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "DirtyRect size (average in kbit)",
                    a_instanceName,
                    readOnly: false);
                m_DirtyRectSize.RawValue = 0;

                // The name string here must match the entries in both removal lists exactly. A
                // mismatch means the removal loops open a different counter and leave this one
                // behind.
                m_DirtyRectSizeBase = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "DirtyRectmage size - base",
                    a_instanceName,
                    readOnly: false);
                m_DirtyRectSizeBase.RawValue = 0;

                m_DirtyRectSizePerSecond = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "DirtyRect size (in kbit/s)",
                    a_instanceName,
                    readOnly: false);
                m_DirtyRectSizePerSecond.RawValue = 0;

                // ====================================================================================
                m_WebRequestDataCount = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Web request data count",
                    a_instanceName,
                    readOnly: false);
                m_WebRequestDataCount.RawValue = 0;

                m_WebRequestDataCountPerSecond = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Web request data count (per second)",
                    a_instanceName,
                    readOnly: false);
                m_WebRequestDataCountPerSecond.RawValue = 0;

                m_WebRequestWithoutDataCount = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Web request without data count",
                    a_instanceName,
                    readOnly: false);
                m_WebRequestWithoutDataCount.RawValue = 0;

                m_WebRequestWithoutDataCountPerSecond = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Web request without data count (per second)",
                    a_instanceName,
                    readOnly: false);
                m_WebRequestWithoutDataCountPerSecond.RawValue = 0;

                // ====================================================================================
                m_SnapshotSize = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Snapshot size (average in kbit)",
                    a_instanceName,
                    readOnly: false);
                m_SnapshotSize.RawValue = 0;

                m_SnapshotSizeBase = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Snapshot size (average in kbit) - base",
                    a_instanceName,
                    readOnly: false);
                m_SnapshotSizeBase.RawValue = 0;

                m_SnapshotSizePerSecond = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Snapshot size (JPEG in kbit/s)",
                    a_instanceName,
                    readOnly: false);
                m_SnapshotSizePerSecond.RawValue = 0;

                m_SnapshotSizeInclMetadataPerSecond = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Snapshot size incl. metadata (JPEG in kbit/s)",
                    a_instanceName,
                    readOnly: false);
                m_SnapshotSizeInclMetadataPerSecond.RawValue = 0;

                m_JpegCountPerSecond = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "JPEG count (per second)",
                    a_instanceName,
                    readOnly: false);
                m_JpegCountPerSecond.RawValue = 0;

                m_JpegQuality = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "JPEG quality",
                    a_instanceName,
                    readOnly: false);
                m_JpegQuality.RawValue = 0;

                m_SnapshotProcessingTime = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Snapshot processing time BMP to JPEG (average in ticks)",
                    a_instanceName,
                    readOnly: false);
                m_SnapshotProcessingTime.RawValue = 0;

                m_SnapshotProcessingTimeBase = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Snapshot processing time - base",
                    a_instanceName,
                    readOnly: false);
                m_SnapshotProcessingTimeBase.RawValue = 0;

                m_SnapshotWaitingTime = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Snapshot waiting time on semaphore (average in ticks)",
                    a_instanceName,
                    readOnly: false);
                m_SnapshotWaitingTime.RawValue = 0;

                m_SnapshotWaitingTimeBase = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Snapshot waiting time on semaphore - base",
                    a_instanceName,
                    readOnly: false);
                m_SnapshotWaitingTimeBase.RawValue = 0;

                m_CounterLostConnection = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Counter lost connection",
                    a_instanceName,
                    readOnly: false);
                m_CounterLostConnection.RawValue = 0;

                m_CounterToSlow = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Counter to slow",
                    a_instanceName,
                    readOnly: false);
                m_CounterToSlow.RawValue = 0;

                m_CounterToFast = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Counter to fast",
                    a_instanceName,
                    readOnly: false);
                m_CounterToFast.RawValue = 0;

                m_CounterTriggerFrame = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Counter trigger frame",
                    a_instanceName,
                    readOnly: false);
                m_CounterTriggerFrame.RawValue = 0;

                m_CounterForceSendFrame = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Counter force send frame",
                    a_instanceName,
                    readOnly: false);
                m_CounterForceSendFrame.RawValue = 0;

                m_CounterStop = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Counter stop",
                    a_instanceName,
                    readOnly: false);
                m_CounterStop.RawValue = 0;

                m_CounterContinue = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Counter continue",
                    a_instanceName,
                    readOnly: false);
                m_CounterContinue.RawValue = 0;

                m_SendingStopped = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Sending stopped",
                    a_instanceName,
                    readOnly: false);
                m_SendingStopped.RawValue = 0;

                m_SnapshotCountPerSecond = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Snapshot count (per second)",
                    a_instanceName,
                    readOnly: false);
                m_SnapshotCountPerSecond.RawValue = 0;

                m_SnapshotCount = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Snapshot count",
                    a_instanceName,
                    readOnly: false);
                m_SnapshotCount.RawValue = 0;

                m_SnapshotIndex = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Snapshot index sent",
                    a_instanceName,
                    readOnly: false);
                m_SnapshotIndex.RawValue = 0;

                m_SnapshotLocked = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Snapshot locked count",
                    a_instanceName,
                    readOnly: false);
                m_SnapshotLocked.RawValue = 0;

                m_SnapshotLockedPerSecond = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Snapshot locked count (per second)",
                    a_instanceName,
                    readOnly: false);
                m_SnapshotLockedPerSecond.RawValue = 0;

                m_SessionNumber = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Session number",
                    a_instanceName,
                    readOnly: false);
                m_SessionNumber.RawValue = 0;

                m_TileCountPerSecond = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Tile count (per second)",
                    a_instanceName,
                    readOnly: false);
                m_TileCountPerSecond.RawValue = 0;

                m_TileCount = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "Tile count",
                    a_instanceName,
                    readOnly: false);
                m_TileCount.RawValue = 0;

                m_OnNewSnapshotCountPerSecond = new PerformanceCounter(
                    "XPhone Server Web Meeting Instances",
                    "On new snapshot count (per second)",
                    a_instanceName,
                    readOnly: false);
                m_OnNewSnapshotCountPerSecond.RawValue = 0;
            }

            /// <summary>
            /// Zeroes and removes this instance's counters by name. It opens new counter objects
            /// instead of using the fields, so it depends only on the name. An empty name returns
            /// at once, and exceptions are logged.
            /// </summary>
            internal void DestroyCounters(string a_instanceName)
            {
                try
                {
                    if (string.IsNullOrEmpty(a_instanceName))
                    {
                        return;
                    }

                    // This list must stay identical to the counter names used in the constructor.
                    // The same 50 names appear in DestroyAllInstances.
                    string[] counters = new string[]
                    {
                        "Available bandwidth (kbit/s)",
                        "Average bandwidth (kbit/s)",
                        "Latency (ms)",

                        "Frame processing time BMP to JPEG (average in ticks)",
                        "Frame processing time - base",
                        "Frame count (per second)",
                        "Frame count",
                        "Frame size (average in kbit)",
                        "Frame size - base",
                        "Frame size (in kbit/s)",

                        "DirtyRect processing time BMP to JPEG (average in ticks)",
                        "DirtyRect processing time - base",
                        "DirtyRect count (per second)",
                        "DirtyRect count",
                        "RDP DirtyRect count (per second)",
                        "RDP DirtyRect count",
                        "DirtyRect size (average in kbit)",
                        "DirtyRectmage size - base",
                        "DirtyRect size (in kbit/s)",

                        "Web request data count",
                        "Web request data count (per second)",
                        "Web request without data count",
                        "Web request without data count (per second)",

                        "Snapshot size (average in kbit)",
                        "Snapshot size (average in kbit) - base",
                        "Snapshot size (JPEG in kbit/s)",
                        "Snapshot size incl. metadata (JPEG in kbit/s)",
                        "JPEG count (per second)",
                        "JPEG quality",
                        "Snapshot processing time BMP to JPEG (average in ticks)",
                        "Snapshot processing time - base",
                        "Snapshot waiting time on semaphore (average in ticks)",
                        "Snapshot waiting time on semaphore - base",
                        "Counter lost connection",
                        "Counter to slow",
                        "Counter to fast",
                        "Counter trigger frame",
                        "Counter force send frame",
                        "Counter stop",
                        "Counter continue",
                        "Sending stopped",
                        "Snapshot count (per second)",
                        "Snapshot count",
                        "Snapshot index sent",
                        "Snapshot locked count",
                        "Snapshot locked count (per second)",
                        "Session number",
                        "Tile count (per second)",
                        "Tile count",
                        "On new snapshot count (per second)"
                    };

                    // The category object is used only to supply its name to each counter below.
                    PerformanceCounterCategory category = new PerformanceCounterCategory("XPhone Server Web Meeting Instances");

                    foreach (string counter in counters)
                    {
                        // A fresh writable counter is opened per name for the given instance,
                        // independent of the fields of this object.
                        PerformanceCounter Pc = new PerformanceCounter(
                            category.CategoryName,
                            counter,
                            a_instanceName,
                            readOnly: false);

                        // The value is zeroed before removal so a reader still attached sees 0.
                        // Close then releases this temporary object.
                        Pc.RawValue = 0;
                        Pc.RemoveInstance();
                        Pc.Close();
                    }
                }
                catch (Exception e)
                {
                    // The first failing counter stops the loop. Counters later in the list keep
                    // their instance, and the error is only logged.
                    Log.Common.ERROR(() =>
                    {
                        return string.Format("CounterServicesWebMeeting.PerfCounters.DestroyCounters: Exception\n[{0}]", e);
                    }, ATLogLevel.Error);
                }
            }
        }
        #endregion
    }

    // ReSharper restore InconsistentNaming
}
