// Stand-in for the QueuedTaskScheduler of ParallelExtensionsExtras (not served), written from its callers:
// tasks are queued in prioritised queues (ActivateNewQueue; a lower number runs first) and handed to the
// target scheduler, at most maxConcurrencyLevel of them at a time. Tasks of the same queue run in order.
using System.Collections.Generic;
using System.Linq;

namespace System.Threading.Tasks.Schedulers
{
    public sealed class QueuedTaskScheduler : TaskScheduler, IDisposable
    {
        private readonly TaskScheduler m_target;
        private readonly int m_maxConcurrencyLevel;
        private readonly List<QueueScheduler> m_queues = new List<QueueScheduler>();
        private readonly QueueScheduler m_defaultQueue;
        private int m_running;
        private bool m_disposed;

        public QueuedTaskScheduler(TaskScheduler targetScheduler, int maxConcurrencyLevel)
        {
            m_target = targetScheduler ?? throw new ArgumentNullException(nameof(targetScheduler));
            if (maxConcurrencyLevel <= 0)
                throw new ArgumentOutOfRangeException(nameof(maxConcurrencyLevel));
            m_maxConcurrencyLevel = maxConcurrencyLevel;
            m_defaultQueue = new QueueScheduler(this, int.MaxValue, t => TryExecuteTask(t));
        }

        public override int MaximumConcurrencyLevel => m_maxConcurrencyLevel;

        /// <summary>
        /// A new queue with the given priority; its tasks run before those of queues with a higher number.
        /// </summary>
        public TaskScheduler ActivateNewQueue(int priority)
        {
            var queue = new QueueScheduler(this, priority, null);
            lock (m_queues)
            {
                m_queues.Add(queue);
                // Queues of equal priority are not taken in turns here: Dispatch always empties
                // the first pending one in the sorted list. The library instead rotates
                // round-robin among queues that share a priority.
                m_queues.Sort((a, b) => a.Priority.CompareTo(b.Priority));
            }
            return queue;
        }

        protected override void QueueTask(Task task)
        {
            m_defaultQueue.Enqueue(task);
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // This stub never runs a task inline. The library runs one inline when asked from one
            // of its own processing threads.
            return false;
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (m_queues)
                return m_queues.SelectMany(q => q.Pending).Concat(m_defaultQueue.Pending).ToList();
        }

        /// <summary>
        /// Starts as many waiting tasks as the concurrency level allows.
        /// </summary>
        private void Dispatch()
        {
            lock (m_queues)
            {
                while (!m_disposed && m_running < m_maxConcurrencyLevel)
                {
                    var queue = m_queues.Concat(new[] { m_defaultQueue }).FirstOrDefault(q => q.HasPending);
                    if (queue == null)
                        return;
                    var task = queue.Dequeue();
                    m_running++;
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            queue.Execute(task);
                        }
                        finally
                        {
                            lock (m_queues)
                                m_running--;
                            Dispatch();
                        }
                    }, CancellationToken.None, TaskCreationOptions.None, m_target);
                }
            }
        }

        public void Dispose()
        {
            lock (m_queues)
                m_disposed = true;
        }

        private sealed class QueueScheduler : TaskScheduler
        {
            private readonly QueuedTaskScheduler m_owner;
            private readonly Queue<Task> m_tasks = new Queue<Task>();
            private readonly Func<Task, bool> m_execute;

            /// <summary>
            /// a_execute runs a task queued to another scheduler (the owner's own queue).
            /// </summary>
            public QueueScheduler(QueuedTaskScheduler a_owner, int a_priority, Func<Task, bool> a_execute)
            {
                m_owner = a_owner;
                Priority = a_priority;
                m_execute = a_execute ?? TryExecuteTask;
            }

            public int Priority { get; }

            public override int MaximumConcurrencyLevel => m_owner.m_maxConcurrencyLevel;

            public bool HasPending
            {
                get { lock (m_tasks) return m_tasks.Count > 0; }
            }

            public IEnumerable<Task> Pending
            {
                get { lock (m_tasks) return m_tasks.ToList(); }
            }

            public void Enqueue(Task a_task)
            {
                if (m_owner.m_disposed)
                    throw new ObjectDisposedException(nameof(QueuedTaskScheduler));
                lock (m_tasks)
                    m_tasks.Enqueue(a_task);
                m_owner.Dispatch();
            }

            public Task Dequeue()
            {
                lock (m_tasks)
                    return m_tasks.Dequeue();
            }

            public void Execute(Task a_task)
            {
                m_execute(a_task);
            }

            protected override void QueueTask(Task task)
            {
                Enqueue(task);
            }

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return false;
            }

            protected override IEnumerable<Task> GetScheduledTasks()
            {
                return Pending;
            }
        }
    }
}
