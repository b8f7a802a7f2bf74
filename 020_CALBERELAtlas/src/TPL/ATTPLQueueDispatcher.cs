using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System;

namespace CALBEREL.Atlas.TPL
{
    /// <summary>
    /// Spreads task queue executions into multiple tasks, the executions itself are sequenetial -> so task queue behaviour
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    public sealed class ATTPLQueueDispatcher<TKey> : IDisposable
    {
        /// <summary>
        /// Time intervall
        /// </summary>
        private static readonly TimeSpan TimerIntervall = TimeSpan.FromSeconds(87);
        /// <summary>
        /// timer disabled
        /// </summary>
        private static readonly TimeSpan TimerOff = TimeSpan.FromMilliseconds(-1);
        /// <summary>
        /// Creator
        /// </summary>
        private readonly Func<IATTPLQueue> m_queueFactory;
        /// <summary>
        /// Dispatcher
        /// </summary>
        private readonly ConcurrentDictionary<TKey, QueueItem> m_dispatcher;
        /// <summary>
        /// Cleanup timer
        /// </summary>
        private readonly Timer m_timer;
        /// <summary>
        /// Flag if timer is started
        /// </summary>
        private int m_timerStarted;
        /// <summary>
        /// Rw Lock
        /// </summary>
        private readonly ReaderWriterLockSlim m_lock = new ReaderWriterLockSlim();
        /// <summary>
        /// Flag if disposed
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// c'tor
        /// </summary>
        /// <param name="a_queueFactory"></param>
        /// <param name="a_comparer"></param>
        public ATTPLQueueDispatcher(Func<IATTPLQueue> a_queueFactory, IEqualityComparer<TKey> a_comparer = null)
        {
            if (a_queueFactory == null) {
                throw new ArgumentNullException(nameof(a_queueFactory));
            }
            m_queueFactory = a_queueFactory;
            if (a_comparer == null) {
                m_dispatcher = new ConcurrentDictionary<TKey, QueueItem>();
            }
            else {
                m_dispatcher = new ConcurrentDictionary<TKey, QueueItem>(a_comparer);
            }

            // The timer is created stopped. It is armed by the first enqueue through StartTimer.
            m_timer = new Timer(OnTimer);
        }

        /// <summary>
        /// Timer to recycle unused queues
        /// </summary>
        /// <param name="state"></param>
        private void OnTimer(object state)
        {
            try {
                if (m_disposed) {
                    return;
                }

                // The write lock excludes every enqueue, which runs under the read lock. No queue
                // can be handed work while it is being removed.
                m_lock.EnterWriteLock();
                try {
                    foreach (var item in m_dispatcher) {
                        // Eviction takes two sweeps. A used queue whose last task has finished is
                        // marked unused on one tick and removed on the next tick if it saw no new
                        // work. That gives it roughly 87 to 174 seconds of idleness before
                        // removal.
                        if (!item.Value.IsUsed) {
                            m_dispatcher.TryRemove(item.Key, out _);
                        }
                        else if (TaskStatus.RanToCompletion == item.Value.Status) {
                            item.Value.ResetUsed();
                        }
                    }
                    // With nothing left to watch, the timer stops, and the next enqueue restarts
                    // it via the CompareExchange in StartTimer.
                    if (m_dispatcher.IsEmpty) {
                        m_timer.Change(TimerOff, TimerOff);
                        m_timerStarted = 0;
                    }
                }
                finally {
                    m_lock.ExitWriteLock();
                }
            }
            catch { }
        }


        /// <summary>
        /// Starts the cleanup timer if not done yet
        /// </summary>
        private void StartTimer()
        {
            try {
                // CompareExchange ensures only one caller arms the timer until OnTimer resets the
                // flag to 0.
                if (!m_disposed && Interlocked.CompareExchange(ref m_timerStarted, 1, 0) == 0) {
                    m_timer.Change(TimerIntervall, TimerIntervall);
                }
            }
            catch { }
        }


        /// <summary>
        /// Entry for action processing
        /// </summary>
        /// <param name="a_key"></param>
        /// <param name="a_action"></param>
        public Task EnqueueAction(TKey a_key, System.Action a_action)
        {
            if (a_action == null) {
                throw new ArgumentNullException(nameof(a_action));
            }
            if (m_disposed) {
                throw new ObjectDisposedException("ATTaskQueueDispatcher");
            }

            Task ret = null;

            // Many enqueues may share the read lock at once. ConcurrentDictionary handles their
            // races, while the read lock only keeps them apart from cleanup.
            m_lock.EnterReadLock();
            try {
                // ConcurrentDictionary may run the add factory more than once for the same key
                // under contention. A losing run has only created a queue, which is then dropped.
                // The action is enqueued once, on the queue that is stored for the key.
                var item = m_dispatcher.GetOrAdd(a_key,
                    (k) => {
                        var newQueue = m_queueFactory();
                        if (!newQueue.IsEnqueueActionSupported) {
                            // The factory throws from inside GetOrAdd, so no entry is added and
                            // the exception reaches the caller.
                            throw new InvalidOperationException("EnqueueAction not supported");
                        }
                        return new QueueItem(newQueue);
                    });
                ret = item.EnqueueAction(a_action);
            }
            finally {
                // StartTimer runs while the read lock is still held, so cleanup cannot run between
                // the enqueue and the arming of the timer.
                StartTimer();
                m_lock.ExitReadLock();
            }

            return ret;
        }

        /// <summary>
        /// Entry for func processing
        /// </summary>
        /// <param name="a_key"></param>
        /// <param name="a_action"></param>
        public Task EnqueueFunc(TKey a_key, Func<Task> a_action)
        {
            if (a_action == null) {
                throw new ArgumentNullException(nameof(a_action));
            }
            if (m_disposed) {
                throw new ObjectDisposedException("ATTaskQueueDispatcher");
            }

            Task ret = null;

            m_lock.EnterReadLock();
            try {
                // The same GetOrAdd pattern as EnqueueAction. Work is enqueued once, under the
                // read lock, on the queue that is stored for the key.
                var item = m_dispatcher.GetOrAdd(a_key,
                    (k) => {
                        var newQueue = m_queueFactory();
                        if (!newQueue.IsEnqueueFuncSupported) {
                            throw new InvalidOperationException("EnqueueFunc not supported");
                        }
                        return new QueueItem(newQueue);
                    });
                ret = item.EnqueueFunc(a_action);
            }
            finally {
                StartTimer();
                m_lock.ExitReadLock();
            }

            return ret;
        }

        /// <summary>
        /// Entry for action processing
        /// </summary>
        /// <param name="a_key"></param>
        /// <param name="a_action"></param>
        public Task<TResult> EnqueueFunc2<TResult>(TKey a_key, Func<Task<TResult>> a_action)
        {
            if (a_action == null) {
                throw new ArgumentNullException(nameof(a_action));
            }
            if (m_disposed) {
                throw new ObjectDisposedException("ATTaskQueueDispatcher");
            }

            Task<TResult> ret = null;

            m_lock.EnterReadLock();

            try {
                // The queue kind comes from the factory, so the factory must produce a queue that
                // reports IsEnqueueFunc2Supported. ATTaskQueue does not, and the add factory
                // throws for it.
                var item = m_dispatcher.GetOrAdd(a_key,
                    (k) => {

                        var newQueue = m_queueFactory();
                        if (!newQueue.IsEnqueueFunc2Supported) {
                            throw new InvalidOperationException("EnqueueFunc<TResult> not supported");
                        }
                        return new QueueItem(newQueue);
                    });
                ret = item.EnqueueFunc2<TResult>(a_action);
            }
            finally {
                StartTimer();
                m_lock.ExitReadLock();
            }

            return ret;
        }


        /// <summary>
        /// Queue entry
        /// </summary>
        private class QueueItem
        {
            /// <summary>
            /// Dispatched Queue
            /// </summary>
            private readonly IATTPLQueue m_queue;
            /// <summary>
            /// Flag it task status can be reset
            /// </summary>
            private bool m_used;

            /// <summary>
            /// Creator
            /// </summary>
            /// <param name="a_queue"></param>
            public QueueItem(IATTPLQueue a_queue)
            {
                if (a_queue == null) {
                    throw new ArgumentNullException(nameof(a_queue));
                }

                m_queue = a_queue;
            }

            /// <summary>
            /// <see cref="ATTaskQueue.EnqueueAction(Action)"/>
            /// </summary>
            /// <param name="a_action"></param>
            public Task EnqueueAction(System.Action a_action)
            {
                // Setting the flag here, under the dispatcher's read lock, keeps the next cleanup
                // sweep from evicting this queue.
                m_used = true;
                return m_queue.EnqueueAction(a_action);
            }

            /// <summary>
            /// <see cref="ATTaskQueue.EnqueueFunc(Func{Task})"/>
            /// </summary>
            /// <param name="a_action"></param>
            public Task EnqueueFunc(Func<Task> a_action)
            {

                m_used = true;
                return m_queue.EnqueueFunc(a_action);
            }

            /// <summary>
            /// <see cref="IATTPLQueue.EnqueueFunc2{TResult}(Func{Task{TResult}})"/>
            /// </summary>
            /// <param name="a_action"></param>
            public Task<TResult> EnqueueFunc2<TResult>(Func<Task<TResult>> a_action)
            {
                m_used = true;
                return m_queue.EnqueueFunc2<TResult>(a_action);
            }

            /// <summary>
            /// Flag if queue was used since the last time queue was reset
            /// </summary>
            /// <returns></returns>
            public bool IsUsed => m_used;
            /// <summary>
            /// Reset the queue as inactive
            /// </summary>
            public void ResetUsed()
            {
                m_used = false;
            }

            /// <summary>
            /// <see cref="ATTaskQueue.Status"/>
            /// </summary>
            public TaskStatus Status => m_queue.Status;
        }

        /// <summary>
        /// <see cref="IDisposable.Dispose" />
        /// </summary>
        public void Dispose()
        {
            // The flag is set first, so a timer callback or enqueue that starts after this point
            // returns or throws instead of using the disposed lock.
            m_disposed = true;
            m_lock.SafeDispose();
            m_timer.SafeDispose();
        }
    }
}
