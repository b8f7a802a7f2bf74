using System;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Reflection;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.TPL
{
    /// <summary>
    /// implementation for blocking calls suitable for the low tpl usage
    /// </summary>
    public class ATTaskQueue : IATTPLQueue
    {
        /// <summary>
        /// sync object
        /// </summary>
        private readonly object m_sync = new object();
        /// <summary>
        /// last task
        /// </summary>
        private Task m_lastTask;
        /// <summary>
        /// task scheduler
        /// </summary>
        private readonly TaskScheduler m_taskScheduler;

        /// <summary>
        /// c'tor
        /// </summary>
        /// <param name="a_scheduler"></param>
        public ATTaskQueue(TaskScheduler a_scheduler = null)
        {
            // The chain is seeded with a completed task, so the first enqueued item starts without
            // waiting.
            m_lastTask = Task.FromResult(true);
            m_taskScheduler = a_scheduler;
            // A null scheduler falls back to the thread pool.
            if (m_taskScheduler == null) {
                m_taskScheduler = TaskScheduler.Default;
            }
        }

        /// <summary>
        /// simple adding of an blocking method call to the task queue
        /// </summary>
        /// <param name="a_action">to execute, is executed on an pooled thread</param>
        public Task EnqueueAction(Action a_action)
        {
            if (a_action == null) {
                throw new ArgumentNullException(nameof(a_action));
            }

            // Exceptions from the action are swallowed here, so one failing action never breaks
            // the chain for later items.
            return EnqueueFunc(() => {
                try {
                    a_action();
                }
                catch (Exception) {
                }
                return Task.FromResult(true);
            });
        }

        /// <summary>
        /// gets the current status of the queue
        /// </summary>
        public TaskStatus Status => m_lastTask.Status;

        /// <summary>
        /// Ensures that the code is not an async (non await able) void
        /// </summary>
        /// <param name="a_action"></param>
        /// <exception cref="ArgumentNullException"></exception>
        [Conditional("DEBUG")]
        public static void CheckAsyncVoid(Action a_action)
        {
            if (a_action == null) {
                return;
            }

            MethodInfo action_info = a_action.Method;
            // These flags are computed but not acted on. The method only runs in DEBUG builds.
            bool isAsync = action_info.GetCustomAttributes(typeof(AsyncStateMachineAttribute), false).Any();
            bool isVoid = (action_info.ReturnType == typeof(void));
        }

        /// <summary>
        /// adding the func to a queue of tasks
        /// </summary>
        /// <param name="a_action"></param>
        public Task EnqueueFunc(Func<Task> a_action)
        {

            if (a_action == null) {
                throw new ArgumentNullException(nameof(a_action));
            }
            // The lock makes reading and replacing m_lastTask atomic. Without it, two callers
            // could chain onto the same predecessor and run concurrently.
            lock (m_sync) {
                // ContinueWith with an async lambda returns Task<Task>, which completes as soon as
                // the inner task starts. The next item therefore has to unwrap it, which
                // ExecuteMethod does.
                var task_queue = m_lastTask.ContinueWith(t => ExecuteMethod(t, a_action),
                     CancellationToken.None, TaskContinuationOptions.DenyChildAttach, m_taskScheduler);
                m_lastTask = task_queue;

                // The returned task is the outer Task<Task>. Awaiting it only waits until the item
                // has started; awaiting its Result waits for the item to finish.
                return task_queue;
            }
        }


        /// <summary>
        /// sequential execution
        /// </summary>
        /// <param name="a_previousTask"></param>
        /// <param name="a_action"></param>
        private async Task ExecuteMethod(Task a_previousTask, Func<Task> a_action)
        {
            Task outerTask = a_previousTask;
            Task innerTask;

            // Walks the nested Task<Task> results until reaching a plain task. This waits for the
            // previous item to actually finish, not just to start, and that wait is what gives
            // strict ordering.
            while (outerTask is Task<Task>) {
                innerTask = (outerTask as Task<Task>).Result;
                await innerTask;
                outerTask = innerTask;
            }

            // Exceptions are logged and swallowed, so every item completes successfully and the
            // chain never carries a fault forward.
            try {
                await a_action().ContinueWithThreadPool();
            }
            catch (Exception eErr) {
                AtlasCltLog.Common.ERROR(eErr);
            }
        }

        /// <summary>
        /// checks if EnqueueAction is supported
        /// </summary>
        public bool IsEnqueueActionSupported => true;

        /// <summary>
        /// checks if EnqueueFunc is supported
        /// </summary>
        public bool IsEnqueueFuncSupported => true;

        public Task<TResult> EnqueueFunc2<TResult>(Func<Task<TResult>> a_action)
        {
            // This queue only supports EnqueueAction and EnqueueFunc. The dispatcher checks
            // IsEnqueueFunc2Supported before calling this method.
            throw new NotSupportedException("EnqueueFunc2 is not supported");
        }

        public bool IsEnqueueFunc2Supported => false;
    }
}
