/*
 * Runs submitted actions and task-returning functions one at a time on a chosen scheduler by
 * chaining each new item as a continuation of the last queued one, so items start in the order
 * they were enqueued. The chain tail is swapped under m_sync, while the pending count changes
 * through Interlocked because items decrement it from scheduler threads. The nested LimitLogger
 * listens to the length and timing events and logs warnings when its thresholds are crossed.
 */
using CALBEREL.Atlas.Log;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.TPL
{
    public class ATTaskQueueEx : IATTPLQueue
    {
        /// <summary>
        /// Tail of the chain; it starts as a completed task so the first item runs at once, and Id
        /// and Status report this last queued item.
        /// </summary>
        private Task m_activeTask;
        /// <summary>
        /// Counts items enqueued whose delegate has not yet returned or thrown; for EnqueueFunc
        /// items it drops once the delegate hands back its task, even while that task is still
        /// running.
        /// </summary>
        private int m_queueLength;

        private readonly object m_sync = new object();
        private readonly TaskScheduler m_taskScheduler;

        public ATTaskQueueEx(TaskScheduler a_scheduler = null)
        {
            m_activeTask = Task.FromResult(true);
            m_taskScheduler = a_scheduler;
            if (m_taskScheduler is null)
                m_taskScheduler = TaskScheduler.Default;
        }

        public int? Id => m_activeTask.Id;

        public TaskStatus Status => m_activeTask.Status;

        public bool IsEnqueueActionSupported => true;

        public bool IsEnqueueFuncSupported => true;

        public bool IsEnqueueFunc2Supported => true;

        public Task EnqueueAction(Action a_action)
        {
            Stopwatch sw;
            if (a_action is null)
                throw new ArgumentNullException(nameof(a_action));
            lock (m_sync)
            {
                sw = Increment();
                try
                {
                    // No continuation options filter on the previous outcome, so this item runs
                    // whether the earlier one completed, faulted or was cancelled; a failure only
                    // faults this item's own task.
                    var result = m_activeTask.ContinueWith(t =>
                    {
                        try
                        {
                            RaiseTiming(sw);
                            a_action();
                        }
                        finally
                        {
                            Decrement();
                        }
                    }, CancellationToken.None, TaskContinuationOptions.DenyChildAttach, m_taskScheduler);
                    // Replacing the tail inside the lock makes the next enqueue wait for this
                    // item; otherwise two enqueues could chain onto the same tail and run
                    // concurrently.
                    m_activeTask = result;
                    return result;
                }
                catch
                {
                    // Undoes the increment when the continuation could not be created.
                    Decrement(sw);
                    throw;
                }
            }
        }

        public Task EnqueueFunc(Func<Task> a_action)
        {
            Stopwatch sw;
            if (a_action is null)
                throw new ArgumentNullException(nameof(a_action));
            lock (m_sync)
            {
                sw = Increment();
                try
                {
                    // The returned task completes only after the task produced by a_action
                    // completes, so the next queued item waits for the whole async operation, not
                    // just its synchronous start.
                    var result = m_activeTask.ContinueWithTaskRun(t =>
                    {
                        try
                        {
                            RaiseTiming(sw);
                            return a_action();
                        }
                        finally
                        {
                            Decrement();
                        }
                    }, null, m_taskScheduler);
                    m_activeTask = result;
                    return result;
                }
                catch
                {
                    Decrement(sw);
                    throw;
                }
            }
        }

        public Task<TResult> EnqueueFunc2<TResult>(Func<Task<TResult>> a_action)
        {
            Stopwatch sw;
            if (a_action is null)
                throw new ArgumentNullException(nameof(a_action));
            lock (m_sync)
            {
                sw = Increment();
                try
                {
                    var result = m_activeTask.ContinueWithTaskRun(t =>
                    {
                        try
                        {
                            RaiseTiming(sw);
                            return a_action();
                        }
                        finally
                        {
                            Decrement();
                        }
                    }, null, m_taskScheduler);
                    m_activeTask = result;
                    return result;
                }
                catch
                {
                    Decrement(sw);
                    throw;
                }
            }
        }

        /// <summary>
        /// Logs debug-level warnings about one queue; it subscribes only to the events whose limits
        /// are set, and Dispose unsubscribes them.
        /// </summary>
        public sealed class LimitLogger : IDisposable
        {
            private readonly ATTaskQueueEx m_queue;
            private readonly string m_queueName;
            private readonly int m_lengthLimit;
            private readonly TimeSpan m_taskTimingLimit = TimeSpan.Zero;
            private readonly IATLog Log;

            public LimitLogger(ATTaskQueueEx a_queue, string a_queueName, IATLog a_log, int? a_lengthLimit = null, TimeSpan? a_taskTimingLimit = null)
            {
                m_queue = a_queue ?? throw new ArgumentNullException(nameof(a_queue));
                m_queueName = a_queueName ?? nameof(ATTaskQueueEx);
                Log = ATLogVerifier.Verify(a_log);

                // A null limit or one of 1 or less leaves length warnings off; a null or
                // non-positive timing limit leaves timing warnings off.
                if (a_lengthLimit > 1)
                {
                    m_lengthLimit = a_lengthLimit.Value;
                    a_queue.LengthChanged += LengthChanged;
                }
                if (a_taskTimingLimit > TimeSpan.Zero)
                {
                    m_taskTimingLimit = a_taskTimingLimit.Value;
                    a_queue.TaskTiming += TaskTiming;
                }
            }

            private void LengthChanged((int length, bool increment) a_change)
            {
                if (m_lengthLimit > 0)
                {
                    if (a_change.increment)
                    {
                        // Warns at each multiple of the limit while growing: with limit 10 it
                        // warns at lengths 10, 20 and 30 but not at 15.
                        if ((a_change.length / m_lengthLimit) > 0 && (a_change.length % m_lengthLimit) == 0)
                            Log.WARNING($"{m_queueName} length over warning limit {m_lengthLimit}: {a_change.length}.", a_level: ATLogLevel.Debug);
                    }
                    else
                    {
                        // Warns when shrinking drops the length just under the limit, e.g. to 9
                        // with limit 10; falling below 20 or 30 logs nothing.
                        if (a_change.length == (m_lengthLimit - 1))
                            Log.WARNING($"{m_queueName} length below warning limit: {a_change.length}.", a_level: ATLogLevel.Debug);
                    }
                }
            }

            private void TaskTiming(TimeSpan a_duration)
            {
                // The duration comes from the item's stopwatch, which runs from enqueue until the
                // item starts.
                if (a_duration >= m_taskTimingLimit)
                    Log.WARNING($"{m_queueName} task duration over warning limit {m_taskTimingLimit.TotalSeconds} seconds: {a_duration.TotalSeconds} seconds.", a_level: ATLogLevel.Debug);
            }

            public void Dispose()
            {
                if (m_queue != null)
                {
                    if (m_lengthLimit > 0)
                        m_queue.LengthChanged -= LengthChanged;
                    if (m_taskTimingLimit > TimeSpan.Zero)
                        m_queue.TaskTiming -= TaskTiming;
                }
            }
        }

        /// <summary>
        /// Raised with the new length and whether it grew; increments fire under m_sync on the
        /// enqueuing thread, decrements fire on scheduler threads without the lock, so handlers may
        /// run concurrently.
        /// </summary>
        public event Action<(int length, bool increment)> LengthChanged;

        public int Length => m_queueLength;

        public event Action<TimeSpan> TaskTiming;

        private Stopwatch Increment()
        {
            int length = Interlocked.Increment(ref m_queueLength);
            LengthChanged?.Invoke((length, true));
            // The stopwatch is created only if someone listens now, so items queued before a
            // TaskTiming subscription never report timing.
            return TaskTiming != null ? Stopwatch.StartNew() : null;
        }

        private void Decrement(Stopwatch a_timing = null)
        {
            RaiseTiming(a_timing);
            int length = Interlocked.Decrement(ref m_queueLength);
            // Clamps the count at zero so an extra decrement cannot leave a negative length.
            if (length < 0)
            {
                Interlocked.Exchange(ref m_queueLength, 0);
                length = 0;
            }
            LengthChanged?.Invoke((length, false));
        }

        private void RaiseTiming(Stopwatch a_timing)
        {
            if (a_timing != null)
            {
                a_timing.Stop();
                TaskTiming?.Invoke(a_timing.Elapsed);
            }
        }
    }
}
