using System;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace CALBEREL.Atlas.TPL
{
    /// <summary>
    /// Tasks with scheduler 
    /// </summary>
    public class ATTaskSchedulerAwaiter : ICriticalNotifyCompletion
    {
        /// <summary>
        /// The task to execute.
        /// </summary>
        readonly Task m_task;
        /// <summary>
        /// Flag if await will be executed without custom awaiter which means that the SynchronizationContext.Current will be used for continuations.
        /// </summary>
        readonly bool m_useDefaultAwaiter;
        /// <summary>
        /// The scheduler to run the continuation in.
        /// </summary>
        readonly TaskScheduler m_scheduler;
        /// <summary>
        /// the default awaiter.
        /// </summary>
        private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter m_defaultAwaiter;

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="a_task"></param>
        /// <param name="a_scheduler"></param>
        /// <param name="a_exeptWhenSyncContextAvailable"></param>
        internal ATTaskSchedulerAwaiter(Task a_task, TaskScheduler a_scheduler, bool a_exeptWhenSyncContextAvailable)
        {
            m_scheduler = a_scheduler;
            m_useDefaultAwaiter = false;
            if (a_exeptWhenSyncContextAvailable) {
                // The SynchronizationContext is sampled when the awaiter is constructed, not when
                // it is awaited. If a context exists at that point, the plain ConfigureAwait(true)
                // path is used and the scheduler is ignored.
                m_useDefaultAwaiter = SynchronizationContext.Current != null;
            }
            m_task = a_task;
        }

        /// <summary>
        /// Allows awaiting with custom awaiter.
        /// </summary>
        public ATTaskSchedulerAwaiter GetAwaiter()
        {
            if (m_useDefaultAwaiter) {
                // The configured awaiter is captured only on the default path. The other members
                // read it only when m_useDefaultAwaiter is true.
                m_defaultAwaiter = m_task.ConfigureAwait(true).GetAwaiter();
            }

            return this;
        }

        /// <summary>
        /// Flag if task ended.
        /// </summary>
        public bool IsCompleted => m_useDefaultAwaiter ? m_defaultAwaiter.IsCompleted : m_task.IsCompleted;

        /// <summary>
        /// Waits until task is finished.
        /// </summary>
        public void GetResult()
        {
            if (m_useDefaultAwaiter) {
                m_defaultAwaiter.GetResult();
                return;
            }

            // Fast path for a task that completed successfully. Faulted or cancelled tasks fall
            // through so GetAwaiter().GetResult() rethrows the original exception rather than an
            // AggregateException.
            if (System.Threading.Tasks.TaskStatus.RanToCompletion == m_task.Status) {
                return;
            }

            m_task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Callback to handle task result.
        /// </summary>
        /// <param name="a_continuation"></param>
        public void OnCompleted(Action a_continuation)
        {
            if (m_useDefaultAwaiter)
            {
                m_defaultAwaiter.OnCompleted(a_continuation);
                return;
            }

            // The continuation is posted to m_scheduler regardless of how the task ended.
            // GetResult then surfaces any fault.
            m_task.ContinueWith(a_cont => a_continuation(), m_scheduler);
        }

        /// <summary>
        /// Callback to handle task result.
        /// </summary>
        /// <param name="a_continuation"></param>
        public void UnsafeOnCompleted(Action a_continuation)
        {
            if (m_useDefaultAwaiter) {
                m_defaultAwaiter.UnsafeOnCompleted(a_continuation);
                return;
            }

            // If there is no context there is no point in being 'safe'
            if (!ExecutionContext.IsFlowSuppressed()) {
                // Flow is suppressed only while the continuation is registered, so the
                // continuation does not capture the ExecutionContext. Undo restores flow before
                // returning; the await machinery supplies the context itself for unsafe callbacks.
                AsyncFlowControl _flow = ExecutionContext.SuppressFlow();
                m_task.ContinueWith(a_cont => a_continuation(), m_scheduler);
                _flow.Undo();
            }
            else {
                // Flow is already suppressed, and calling SuppressFlow again would throw, so the
                // continuation is registered directly.
                m_task.ContinueWith(a_cont => a_continuation(), m_scheduler);
            }
        }
    }

    /// <summary>
    /// Tasks with scheduler 
    /// </summary>
    public class ATTaskSchedulerAwaiter<T> : ICriticalNotifyCompletion
    {
        /// <summary>
        /// The task to execute.
        /// </summary>
        readonly Task<T> m_task;
        /// <summary>
        /// Flag if await will be executed without custom awaiter which means that the SynchronizationContext.Current will be used for continuations.
        /// </summary>
        readonly bool m_useDefaultAwaiter;
        /// <summary>
        /// The scheduler to run the continuation in.
        /// </summary>
        readonly TaskScheduler m_scheduler;
        /// <summary>
        /// The default awaiter.
        /// </summary>
        private ConfiguredTaskAwaitable<T>.ConfiguredTaskAwaiter m_defaultAwaiter;

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="a_task"></param>
        /// <param name="a_scheduler"></param>
        /// <param name="a_exeptWhenSyncContextAvailable"></param>
        internal ATTaskSchedulerAwaiter(Task<T> a_task, TaskScheduler a_scheduler, bool a_exeptWhenSyncContextAvailable)
        {
            m_scheduler = a_scheduler;
            m_useDefaultAwaiter = false;
            if (a_exeptWhenSyncContextAvailable) {
                // As in the non-generic awaiter, the context is checked once, at construction.
                m_useDefaultAwaiter = SynchronizationContext.Current != null;
            }
            m_task = a_task;
        }

        /// <summary>
        /// Allows awaiting with custom awaiter.
        /// </summary>
        public ATTaskSchedulerAwaiter<T> GetAwaiter()
        {

            if (m_useDefaultAwaiter) {
                m_defaultAwaiter = m_task.ConfigureAwait(true).GetAwaiter();
            }
            return this;
        }

        /// <summary>
        /// Flag if task ended.
        /// </summary>
        public bool IsCompleted => m_useDefaultAwaiter ? m_defaultAwaiter.IsCompleted : m_task.IsCompleted;

        /// <summary>
        /// Gets the result from the task.
        /// </summary>
        public T GetResult()
        {
            if (m_useDefaultAwaiter)
                {
                return m_defaultAwaiter.GetResult();
            }
            
            if (System.Threading.Tasks.TaskStatus.RanToCompletion == m_task.Status) {
                // Reading Result is safe here because the task has already run to completion, so
                // it neither blocks nor wraps an exception.
                return m_task.Result;
            }

            // Rethrows the original exception for faulted tasks and OperationCanceledException for
            // cancelled ones.
            return m_task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Callback to handle task result.
        /// </summary>
        /// <param name="a_continuation"></param>
        public void OnCompleted(Action a_continuation)
        {
            if (m_useDefaultAwaiter) {
                m_defaultAwaiter.OnCompleted(a_continuation);
                return;
            }

            m_task.ContinueWith(a_cont => a_continuation(), m_scheduler);
        }

        /// <summary>
        /// Callback to handle task result.
        /// </summary>
        /// <param name="a_continuation"></param>
        public void UnsafeOnCompleted(Action a_continuation)
        {
            if (m_useDefaultAwaiter) {
                m_defaultAwaiter.UnsafeOnCompleted(a_continuation);
                return;
            }

            // If there is no context there is no point in being 'safe'
            if (!ExecutionContext.IsFlowSuppressed()) {
                // SuppressFlow throws if flow is already suppressed, which is why the branch
                // checks first. Undo must run on the same thread that suppressed it.
                AsyncFlowControl _flow = ExecutionContext.SuppressFlow();
                m_task.ContinueWith(a_cont => a_continuation(), m_scheduler);
                _flow.Undo();
            }
            else {
                m_task.ContinueWith(a_cont => a_continuation(), m_scheduler);
            }
        }
    }
}
