/*
 * Holds each added item until it has waited at least MinimumWaitTime, then raises ExecuteRequested
 * for it on a thread-pool worker, in queue order. Add stamps the item with the UTC time and
 * enqueues it unless a matching item is already waiting. A match is an equal item, or the same
 * duplicate hash code when TItem implements ICheckForDuplicateHashcode. A worker is queued only
 * when none is flagged as running; it blocks until m_runningEvent is signalled, sleeps until the
 * head item is due and exits when the queue empties, after which the next Add queues another. Stop
 * clears the running flag, wakes the worker and waits for it up to MinimumWaitTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace CALBEREL.Atlas.Collection{  
    public class ATTimedAutoQueue<TItem>
    {
        public event EventHandler<ExecuteRequestedArgs> ExecuteRequested;
        public TimeSpan MinimumWaitTime { get; private set; }

        /// <summary>
        /// Set by Start and cleared by Stop; the worker loop tests it on every pass and leaves once
        /// it is false.
        /// </summary>
        private bool m_isRunning;
        /// <summary>
        /// Set and cleared only under m_sync, so an Add that races with a worker finding the queue
        /// empty is either seen by that worker or starts a new one.
        /// </summary>
        private bool m_isThreadRunning;
        /// <summary>
        /// Fixed in the constructor: true makes Add and dequeue track GetDuplicateHashcode values
        /// in m_setHash, false tracks the items themselves in m_setItem.
        /// </summary>
        private bool m_useHashFunction;

        private readonly object m_syncStartStop = new object();
        private readonly object m_sync = new object();
        private readonly Queue<QueueItem> m_queue = new Queue<QueueItem>();
        private readonly HashSet<TItem> m_setItem = new HashSet<TItem>();
        private readonly HashSet<Int32> m_setHash = new HashSet<Int32>();
        /// <summary>
        /// Set by Add and Stop to end a worker's timed wait early, so it re-reads the head item or
        /// the running flag.
        /// </summary>
        private readonly AutoResetEvent m_waitEvent = new AutoResetEvent(false);
        /// <summary>
        /// Gate each worker passes before its loop; Start sets it and each worker sets it again on
        /// exit, and an AutoResetEvent releases one waiter per Set.
        /// </summary>
        private readonly AutoResetEvent m_runningEvent = new AutoResetEvent(false);

        public ATTimedAutoQueue(TimeSpan a_minWaitTime)
        {
            MinimumWaitTime = a_minWaitTime;

            Type desiredType = typeof(TItem);
            // If TItem implements the nested ICheckForDuplicateHashcode interface, Add casts every
            // key to it.
            Type[] foundTypes = desiredType.FindInterfaces(new TypeFilter((a_type, a_criteria) => a_type == typeof(ICheckForDuplicateHashcode)), null);

            if (foundTypes.Any())
                m_useHashFunction = true;
        }

        public void Start()
        {
            lock (m_syncStartStop)
            {
                if (m_isRunning)
                    return;

                m_runningEvent.Set();
                m_isRunning = true;
                StartThreadIfRequired();
            }
        }

        public void Stop()
        {
            lock (m_syncStartStop)
            {
                m_isRunning = false;
                m_waitEvent.Set();
                // Waits at most MinimumWaitTime for a worker's finally block to signal, then
                // returns either way.
                m_runningEvent.WaitOne(MinimumWaitTime);
            }
        }

        public void Clear()
        {
            lock (m_sync)
            {
                m_queue.Clear();
                m_setItem.Clear();
                m_setHash.Clear();
            }
        }

        public void Add(TItem a_key)
        {
            QueueItem item = new QueueItem
            {
                InsertTime = DateTime.UtcNow,
                Item = a_key
            };

            lock (m_sync)
            {
                if (m_useHashFunction)
                {
                    // Two different items with equal duplicate hash codes count as duplicates, so
                    // the second is dropped while the first is queued.
                    item.HashValue = ((ICheckForDuplicateHashcode) a_key).GetDuplicateHashcode();

                    if (m_setHash.Contains(item.HashValue) == false)
                    {
                        m_queue.Enqueue(item);
                        m_setHash.Add(item.HashValue);
                        m_waitEvent.Set();
                    }

                }
                else
                {
                    // An item equal to one still waiting is ignored; once dequeued, the same item
                    // can be added again even before its handler has run.
                    if (m_setItem.Contains(a_key) == false)
                    {
                        m_queue.Enqueue(item);
                        m_setItem.Add(a_key);
                        m_waitEvent.Set();
                    }
                }

                // Monitor locks are reentrant, so this nested lock on m_sync is allowed; a worker
                // queued before Start blocks on m_runningEvent.
                StartThreadIfRequired();

            }
        }

        private void StartThreadIfRequired()
        {
            lock (m_sync)
            {
                if (m_isThreadRunning == false && m_queue.Count > 0)
                {
                    m_isThreadRunning = true;
                    ThreadPool.QueueUserWorkItem(a_state => { Running(); });
                }
            }
        }

        private void Running()
        {
            try
            {
                m_runningEvent.WaitOne();

                while (m_isRunning && m_isThreadRunning)
                {
                    TimeSpan waitTime;
                    QueueItem dequeuedItem;

                    switch (GetNextQueueItem(out waitTime, out dequeuedItem))
                    {
                        case GetNextQueueItemState.EmptyAndCurrentThreadExited:
                            return;
                        case GetNextQueueItemState.WaitRequired:
                            // Example: MinimumWaitTime 5 s and the head added 2 s ago gives a 3 s
                            // sleep, unless Add or Stop sets m_waitEvent first and the loop
                            // recomputes.
                            m_waitEvent.WaitOne(waitTime);
                            break;
                        case GetNextQueueItemState.Dequeued:
                            Execute(dequeuedItem);
                            break;
                    }
                }

                // Reached when the loop condition failed; if the queue is still running,
                // StartThreadIfRequired queues a new worker only when items remain.
                lock (m_sync)
                {
                    m_isThreadRunning = false;
                }

                if (m_isRunning)
                    StartThreadIfRequired();
            }
            catch (Exception exc)
            {
                // Quietly drain the exceptions and log
                Console.WriteLine(exc);
            }
            finally
            {
                // Runs on every exit path, including the empty-queue return, to pass
                // m_runningEvent on to the next waiter or to Stop.
                m_runningEvent.Set();
            }
        }

        private GetNextQueueItemState GetNextQueueItem(out TimeSpan a_waitTime, out QueueItem a_dequeuedItem)
        {
            GetNextQueueItemState state;
            a_waitTime = TimeSpan.Zero;
            a_dequeuedItem = null;

            lock (m_sync)
            {
                if (m_queue.Count == 0)
                {
                    // Cleared in the same lock as the empty check, so any Add after this point
                    // sees no worker and queues one.
                    m_isThreadRunning = false;
                    state = GetNextQueueItemState.EmptyAndCurrentThreadExited;
                }
                else
                {
                    QueueItem peekedItem = m_queue.Peek();
                    if (IsTimeToDequeue(peekedItem))
                    {
                        a_dequeuedItem = m_queue.Dequeue();

                        if (m_useHashFunction)
                        {
                            m_setHash.Remove(a_dequeuedItem.HashValue);
                        }
                        else
                        {
                            m_setItem.Remove(a_dequeuedItem.Item);
                        }

                        state = GetNextQueueItemState.Dequeued;
                    }
                    else
                    {
                        a_waitTime = GetWaitTime(peekedItem);
                        state = GetNextQueueItemState.WaitRequired;
                    }
                }
            }

            return state;
        }

        private bool IsTimeToDequeue(QueueItem a_item)
        {
            // Only the head item is tested; items behind it wait until it has been dequeued.
            return DateTime.UtcNow - a_item.InsertTime >= MinimumWaitTime;
        }

        private TimeSpan GetWaitTime(QueueItem a_item)
        {
            // Positive while the item is not yet due: a 5 s minimum with 1.5 s elapsed gives 3.5
            // s.
            return MinimumWaitTime - (DateTime.UtcNow - a_item.InsertTime);
        }

        private void Execute(QueueItem a_item)
        {
            try
            {
                ExecuteRequested?.Invoke(this, new ExecuteRequestedArgs()
                {
                    InsertTime = a_item.InsertTime,
                    Key = a_item.Item
                });
            }
            catch(Exception exc)
            {
                // Handler exceptions are written to the console and swallowed so the worker goes
                // on to the next item.
                Console.WriteLine(exc);
            }
        }

        private enum GetNextQueueItemState
        {
            EmptyAndCurrentThreadExited,
            Dequeued,
            WaitRequired
        }

        private class QueueItem
        {
            public DateTime InsertTime { get; set; }
            public TItem Item { get; set; }
            public int HashValue { get; set; }
        }
        
        public class ExecuteRequestedArgs : EventArgs
        {
            public DateTime InsertTime { get; set; }
            public TItem Key { get; set; }
        }
        
        public interface ICheckForDuplicateHashcode
        {
            int GetDuplicateHashcode();
        }
    }
}
