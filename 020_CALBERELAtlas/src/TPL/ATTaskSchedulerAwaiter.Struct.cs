using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.TPL
{
    #region Generic class ATTaskSchedulerAwaiter - Launches continuation awaits on TaskSheduler.Default (thread pool)

    /// <summary>
    /// Awaits continuation on configured scheduler. DOES NOT SUPPORT taks.FromResult(value) Tasks which may always run synchronously! 
    /// The intermediate Func<Task<T>> task used in ContinueWith is started <see cref="TaskContinuationOptions.DenyChildAttach"/> on a_scheduler. OnComplete is launched on the Task item's scheduler.
    /// </summary>
    public struct ATTaskSchedulerAwaiter<T> : INotifyCompletion
    {
        /// <summary>
        /// Mutable struct. Copies made by the compiler's await pattern do not share m_sync, so the
        /// flag only reflects calls on the same copy.
        /// </summary>
        TaskAwaiter<T> m_taskAwaiter;
        TaskScheduler m_scheduler;
        bool m_sync;
        bool m_exeptWhenSyncContextAvailable;

        internal ATTaskSchedulerAwaiter(Task<T> task, TaskScheduler a_scheduler, bool a_exeptWhenSyncContextAvailable) // DO NOT USE SynchronizationContext.Current - it's not the same!
        {
            m_taskAwaiter = task.GetAwaiter();
            m_scheduler = a_scheduler;
            m_exeptWhenSyncContextAvailable = a_exeptWhenSyncContextAvailable;
            // Stays false until OnCompleted finds the task already finished and runs the
            // continuation inline.
            m_sync = false;
        }

        public bool IsCompleted => m_taskAwaiter.IsCompleted;

        /// <summary>
        /// Wait for completion of awaited item on a "CLR task continuation thread" and start continuation on a_scheduler.
        /// </summary>
        public void OnCompleted(Action continuation)
        {
            // Sync. execution if already completed.
            if (m_taskAwaiter.IsCompleted)
            {
                // Marks inline execution so GetResult skips its synchronization-context check,
                // since no thread switch happened.
                m_sync = true;
                continuation();
                return;
            }

            // Now we can start our own Task sheduler Task.CompletedTask.ContinueWith(t =>...
            var taskAwaiter = m_taskAwaiter;
            // Copied to locals because a struct's fields cannot be captured by the lambda.
            var scheduler = m_scheduler;
            // The registration is itself scheduled on the target scheduler. The continuation is
            // then started as a new task on that same scheduler, so any captured context of the
            // awaiting code is not used.
            Task.CompletedTask.ContinueWith(t =>
            {
                // Wait (on CLR task continuation thread) until task completes.
                taskAwaiter.OnCompleted(() => Task.Factory.StartNew(() => continuation(), CancellationToken.None, TaskCreationOptions.DenyChildAttach, scheduler));
            }, CancellationToken.None, TaskContinuationOptions.DenyChildAttach, scheduler);
        }

        /// <summary>
        /// Returns awaited item result.
        /// </summary>
        public T GetResult()
        {
            try
            {
                // Throws only after a real asynchronous resume that finds a context on the current
                // thread, when the caller asked for that check.
                if (!m_sync && m_exeptWhenSyncContextAvailable && SynchronizationContext.Current != null)
                    throw new InvalidOperationException("Attempt to execute ATTaskSchedulerAwaiter<T> on SynchronizationContext!");
                return m_taskAwaiter.GetResult();
            }
            finally
            {
                // Reading the result again observes any exception, and the empty catch keeps that
                // second read from replacing the first.
                if (m_taskAwaiter.IsCompleted)
                    try { m_taskAwaiter.GetResult(); } catch { } // Reset the awaiter state.
                // Clears state so reusing this struct value does not carry over scheduler or
                // flags.
                m_scheduler = null;
                m_sync = false;
                m_exeptWhenSyncContextAvailable = false;
            }
        }
    }

    #endregion

    #region Non-generic class ATTaskSchedulerAwaiter - Launches continuation awaits on TaskSheduler.Default (thread pool)

    /// <summary>
    /// Awaits continuation on configured scheduler. DOES NOT SUPPORT taks.FromResult(value) Tasks which may always run synchronously! 
    /// The intermediate Func<Task<T>> task used in ContinueWith is started <see cref="TaskContinuationOptions.DenyChildAttach"/> on a_scheduler. OnComplete is launched on the Task item's scheduler.
    /// </summary>
    public struct ATTaskSchedulerAwaiter : INotifyCompletion
    {
        TaskAwaiter m_taskAwaiter;
        TaskScheduler m_scheduler;
        bool m_sync;
        bool m_exeptWhenSyncContextAvailable;

        internal ATTaskSchedulerAwaiter(Task task, TaskScheduler a_scheduler, bool a_exeptWhenSyncContextAvailable) // DO NOT USE SynchronizationContext.Current - it's not the same!
        {
            m_taskAwaiter = task.GetAwaiter();
            m_scheduler = a_scheduler;
            m_exeptWhenSyncContextAvailable = a_exeptWhenSyncContextAvailable;
            m_sync = false;
        }

        public bool IsCompleted => m_taskAwaiter.IsCompleted;

        /// <summary>
        /// Wait for completion of awaited item on a "CLR task continuation thread" and start continuation on a_scheduler.
        /// </summary>
        public void OnCompleted(Action continuation)
        {
            // Sync. execution if already completed.
            if (m_taskAwaiter.IsCompleted)
            {
                // Same inline path as the generic awaiter: a completed task runs the continuation
                // on the calling thread.
                m_sync = true;
                continuation();
                return;
            }

            // Now we can start our own Task sheduler Task.CompletedTask.ContinueWith(t =>...
            var taskAwaiter = m_taskAwaiter;
            var scheduler = m_scheduler;
            // Same two-step scheduling as the generic awaiter: register on the scheduler, then
            // start the continuation there.
            Task.CompletedTask.ContinueWith(t =>
            {
                // Wait (on CLR task continuation thread) until task completes.
                taskAwaiter.OnCompleted(() => Task.Factory.StartNew(() => continuation(), CancellationToken.None, TaskCreationOptions.DenyChildAttach, scheduler));
            }, CancellationToken.None, TaskContinuationOptions.DenyChildAttach, scheduler);
        }

        public void GetResult()
        {
            try
            {
                // Same opt-in check as the generic version. It is skipped after inline completion.
                if (!m_sync && m_exeptWhenSyncContextAvailable && SynchronizationContext.Current != null)
                    throw new InvalidOperationException("Attempt to execute ATTaskSchedulerAwaiter on SynchronizationContext!");
                m_taskAwaiter.GetResult();
            }
            finally
            {
                if (m_taskAwaiter.IsCompleted)
                    try { m_taskAwaiter.GetResult(); } catch { } // Reset the awaiter state.
                m_scheduler = null;
                m_sync = false;
                m_exeptWhenSyncContextAvailable = false;
            }
        }
    }

    #endregion
}
