using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.TPL
{
    public static class TaskExtensions
    {
        #region Awaiters custom implementation

        /// <summary>
        /// Discards current SyncrhonizationContext, if any, ant lounches continuation on TaskScheduler.Default (thread pool).
        /// </summary>
        public static ATTaskSchedulerAwaiter<T> ContinueWithThreadPool<T>(this Task<T> a_task, bool a_exeptWhenSyncContextAvailable = false)
        {
            // Use as "await task.ContinueWithThreadPool()". The result or exception is that of the
            // original task.
            return new ATTaskSchedulerAwaiter<T>(a_task, TaskScheduler.Default, a_exeptWhenSyncContextAvailable);
        }

        /// <summary>
        /// Discards current SyncrhonizationContext, if any, ant lounches continuation on provided TaskScheduler.
        /// </summary>
        public static ATTaskSchedulerAwaiter<T> ContinueWithTaskScheduler<T>(this Task<T> a_task, TaskScheduler a_scheduler, bool a_exeptWhenSyncContextAvailable = false)
        {
            return new ATTaskSchedulerAwaiter<T>(a_task, a_scheduler, a_exeptWhenSyncContextAvailable);
        }

        /// <summary>
        /// Discards current SyncrhonizationContext, if any, ant lounches continuation on TaskScheduler.Default (thread pool).
        /// </summary>
        public static ATTaskSchedulerAwaiter ContinueWithThreadPool(this Task a_task, bool a_exeptWhenSyncContextAvailable = false)
        {
            return new ATTaskSchedulerAwaiter(a_task, TaskScheduler.Default, a_exeptWhenSyncContextAvailable);
        }

        /// <summary>
        /// Discards current SyncrhonizationContext, if any, ant lounches continuation on provided TaskScheduler.
        /// </summary>
        public static ATTaskSchedulerAwaiter ContinueWithTaskScheduler(this Task a_task, TaskScheduler a_scheduler, bool a_exeptWhenSyncContextAvailable = false)
        {
            return new ATTaskSchedulerAwaiter(a_task, a_scheduler, a_exeptWhenSyncContextAvailable);
        }

        #endregion

        // It (shortened for clarity) will do as follows:
        // * Use TaskCompletionSource<TNewResult> to create a new task for the chain.
        // * Return the new task immediately from the chaining method.
        // * Start a new task to: 
        //    * Notice when the source task is complete, by using task.ContinueWith. 
        //    * Produce a new task by calling the function-parameter passed to the chaining method. 
        //    * Continue the chained task by adding another ContinueWith to the produced task.
        //    * Notice that task is complete and transfer the result/exception/status to the new task.

        public static Task<TNewResult> ContinueWithTaskRun<T, TNewResult>(this Task<T> a_task, 
                                                                          Func<Task<T>, Task<TNewResult>> a_continuationFunction,
                                                                          CancellationToken? a_cancellationToken = null, 
                                                                          TaskScheduler a_scheduler = null)
        {
            if (a_scheduler is null)
                a_scheduler = TaskScheduler.Default;
            // The returned task tracks the task produced by the continuation function, not the
            // wrapper ContinueWith task, so callers await the inner work.
            var tcs = new TaskCompletionSource<TNewResult>(TaskContinuationOptions.DenyChildAttach);
            a_task.ContinueWith(t =>
            {
                // Once the result is cancelled this returns, and the continuation function
                // does not run.
                if (a_cancellationToken.HasValue && a_cancellationToken.Value.IsCancellationRequested)
                {
                    tcs.SetCanceled();
                    return;
                }
                try
                {
                    // The inner ContinueWith has no scheduler argument, so it runs on the
                    // scheduler current at that point. If the function returns null, this throws
                    // and the catch faults the result.
                    a_continuationFunction(t).ContinueWith(t2 =>
                    {
                        // Try-setters are used so a result that is already set is left as it is.
                        if ((a_cancellationToken.HasValue && a_cancellationToken.Value.IsCancellationRequested) || t2.IsCanceled)
                            tcs.TrySetCanceled();
                        else if (t2.IsFaulted)
                            tcs.TrySetException(t2.Exception.Flatten().SingleOrDefault());
                        else
                            tcs.TrySetResult(t2.Result);
                    });
                }
                catch (Exception ex)
                {
                    // Covers a synchronous throw from the continuation function before it returns
                    // a task.
                    tcs.TrySetException(ex);
                }

            }, CancellationToken.None, TaskContinuationOptions.DenyChildAttach, a_scheduler);
            return tcs.Task;
        }

        public static Task<TNewResult> ContinueWithTaskRun<TNewResult>(this Task a_task,
                                                                       Func<Task, Task<TNewResult>> a_continuationFunction,
                                                                       CancellationToken? a_cancellationToken = null,
                                                                       TaskScheduler a_scheduler = null)
        {
            if (a_scheduler is null)
                a_scheduler = TaskScheduler.Default;
            var tcs = new TaskCompletionSource<TNewResult>(TaskContinuationOptions.DenyChildAttach);
            a_task.ContinueWith(t =>
            {
                // Same cancellation handling as the generic overload.
                if (a_cancellationToken.HasValue && a_cancellationToken.Value.IsCancellationRequested)
                {
                    tcs.SetCanceled();
                    return;
                }
                try
                {
                    a_continuationFunction(t).ContinueWith(t2 =>
                    {
                        if ((a_cancellationToken.HasValue && a_cancellationToken.Value.IsCancellationRequested) || t2.IsCanceled)
                            tcs.TrySetCanceled();
                        else if (t2.IsFaulted)
                            tcs.TrySetException(t2.Exception.Flatten().SingleOrDefault());
                        else
                            tcs.TrySetResult(t2.Result);
                    });
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }

            }, CancellationToken.None, TaskContinuationOptions.DenyChildAttach, a_scheduler);
            return tcs.Task;
        }

        public static Task ContinueWithTaskRun(this Task a_task,
                                               Func<Task, Task> a_continuationFunction,
                                               CancellationToken? a_cancellationToken = null,
                                               TaskScheduler a_scheduler = null)
        {
            if (a_scheduler is null)
                a_scheduler = TaskScheduler.Default;
            // A bool source stands in for a non-generic completion source. Its result value is
            // never read by callers of the returned Task.
            var tcs = new TaskCompletionSource<bool>(TaskContinuationOptions.DenyChildAttach);
            a_task.ContinueWith(t =>
            {
                if (a_cancellationToken.HasValue && a_cancellationToken.Value.IsCancellationRequested)
                {
                    tcs.SetCanceled();
                    return;
                }
                try
                {
                    a_continuationFunction(t).ContinueWith(t2 =>
                    {
                        if ((a_cancellationToken.HasValue && a_cancellationToken.Value.IsCancellationRequested) || t2.IsCanceled)
                            tcs.TrySetCanceled();
                        else if (t2.IsFaulted)
                            tcs.TrySetException(t2.Exception.Flatten().SingleOrDefault());
                        else
                            tcs.TrySetResult(true);
                    });
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }

            }, CancellationToken.None, TaskContinuationOptions.DenyChildAttach, a_scheduler);
            return tcs.Task;
        }

        /// <summary>
        /// Returns the single inner exception, or the aggregate itself if it holds more than one.
        /// </summary>
        public static Exception SingleOrDefault(this AggregateException a_exception)
        {
            if (a_exception is null)
                return null;
            // With several inner exceptions the aggregate is returned whole so none are lost.
            return a_exception.InnerExceptions.Count == 1 ? a_exception.InnerExceptions[0] : a_exception;
        }
    }
}
