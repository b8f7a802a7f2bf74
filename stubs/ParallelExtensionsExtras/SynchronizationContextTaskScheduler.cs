// Stand-in for the SynchronizationContextTaskScheduler of ParallelExtensionsExtras (not served),
// written from its callers (113_CALBERELXPhoneModel): every task is posted to the given
// synchronization context and run there; tasks run inline only on that context.
using System.Collections.Generic;
using System.Linq;

namespace System.Threading.Tasks.Schedulers
{
    public sealed class SynchronizationContextTaskScheduler : TaskScheduler
    {
        private readonly SynchronizationContext m_context;
        private readonly List<Task> m_tasks = new List<Task>();

        public SynchronizationContextTaskScheduler(SynchronizationContext context)
        {
            m_context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public override int MaximumConcurrencyLevel => 1;

        protected override void QueueTask(Task task)
        {
            lock (m_tasks) m_tasks.Add(task);
            m_context.Post(_ =>
            {
                lock (m_tasks) m_tasks.Remove(task);
                TryExecuteTask(task);
            }, null);
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return SynchronizationContext.Current == m_context && TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (m_tasks) return m_tasks.ToList();
        }
    }
}
