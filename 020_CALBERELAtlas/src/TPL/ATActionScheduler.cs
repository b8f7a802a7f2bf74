/*
 * Holds actions grouped by priority and action id, and runs each priority's batch once the wait
 * supplied by the derived class has elapsed. Priorities are kept sorted ascending, so the smallest
 * is next; _nextDequeue records it and a background task waits for it. Enqueuing a smaller
 * priority cancels that wait's token and starts a new one, while dequeuing recomputes the smallest
 * priority. When a wait ends, the task removes every action under _nextDequeue and hands them to
 * the task queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.TPL
{
    public abstract class ATActionScheduler<TPriority, TActionId>
        where TPriority : IComparable, IEquatable<TPriority>
        where TActionId : struct
    {
        private readonly ATAsyncLock _queueLock = new ATAsyncLock();
        /// <summary>
        /// Receives the actions once their priority is due; ExecuteActions only enqueues into it.
        /// </summary>
        private readonly ATTaskQueueEx _queueEx = new ATTaskQueueEx();
        protected readonly IATLog Log;

        private readonly bool _overwriteAction;
        /// <summary>
        /// Sorted ascending by priority; each entry maps an action id to one wrapped action.
        /// </summary>
        private readonly SortedDictionary<TPriority, IDictionary<TActionId, IATActionWrapper>> _queuedActions = new SortedDictionary<TPriority, IDictionary<TActionId, IATActionWrapper>>();

        /// <summary>
        /// The priority currently waited for; default(TPriority) means nothing is scheduled, which
        /// is why default priorities are rejected.
        /// </summary>
        private TPriority _nextDequeue;
        /// <summary>
        /// Token source of the current wait; cancelled, disposed and replaced whenever a new next
        /// priority is chosen.
        /// </summary>
        private CancellationTokenSource _cancelWaitForDequeue = new CancellationTokenSource();

        protected ATActionScheduler(bool overwriteAction, IATLog log = null)
        {
            Log = ATLogVerifier.Verify(log);
            _overwriteAction = overwriteAction;
        }

        public async Task EnqueueAsync(TPriority priority, Action action, TActionId actionId)
        {
            if (Equals(priority, default(TPriority)))
            {
                throw new ArgumentOutOfRangeException(nameof(priority));
            }
            
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            // The lock covers both storing and rescheduling so _queuedActions and _nextDequeue
            // change together for other callers.
            using (await _queueLock.LockAsync().ContinueWithThreadPool())
            {
                EnqueueAction(priority, new ATActionWithoutResult(action), actionId);
                SetAndWaitForNextDequeue(priority);
            }
        }

        public async Task EnqueueAsync(TPriority priority, Func<Task> action, TActionId actionId)
        {
            if (Equals(priority, default(TPriority)))
            {
                throw new ArgumentOutOfRangeException(nameof(priority));
            }
            
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            using (await _queueLock.LockAsync().ContinueWithThreadPool())
            {
                // Stored as ATActionWithResult<Task> so ExecuteActions passes the function itself,
                // not a void Action, to the task queue.
                EnqueueAction(priority, new ATActionWithResult<Task>(action), actionId);
                SetAndWaitForNextDequeue(priority);
            }
        }

        public async Task<ATOperationResult<IATActionWrapper>> TryDequeueAsync(TPriority priority, TActionId actionId)
        {
            if (Equals(priority, default(TPriority)))
            {        
                return ATOperationResult<IATActionWrapper>.CreateFailed("Invalid default priority.");   
            }

            using (await _queueLock.LockAsync().ContinueWithThreadPool())
            {
                if (TryDequeueActionNoLock(priority, actionId, out var action))
                {
                    // Recomputes the next priority; if the smallest priority is unchanged, the
                    // existing wait is kept.
                    SetAndWaitForNextDequeue();
                    return ATOperationResult<IATActionWrapper>.CreateSucceeded(action);
                }

                return ATOperationResult<IATActionWrapper>.CreateFailed($"Could not dequeue action with priority {priority} and action id {actionId}.");
            }
        }

        public async Task<ATOperationResult<IEnumerable<IATActionWrapper>>> TryDequeueAllAsync(TActionId actionId)
        {
            using (await _queueLock.LockAsync().ContinueWithThreadPool())
            {
                var dequeuedActions = new List<IATActionWrapper>();
                // Iterating Keys is allowed because only the inner dictionaries change; a priority
                // left with no actions stays, and its timer later dequeues an empty batch.
                var priorityList = _queuedActions.Keys;
                foreach (var priority in priorityList)
                {
                    if (TryDequeueActionNoLock(priority, actionId, out var action))
                    {
                        dequeuedActions.Add(action);
                        Log.TRACE($"Dequeued an action for for priority {priority} in queue. ");
                    }
                    else
                    {
                        Log.TRACE($"Nothing to dequeue. Could not get and remove the actions for priority {priority} in queue. ");
                    }
                }

                SetAndWaitForNextDequeue();
                return dequeuedActions.Count == 0
                    ? ATOperationResult<IEnumerable<IATActionWrapper>>.CreateFailed($"Could not dequeue any actions with action id {actionId}.")
                    : ATOperationResult<IEnumerable<IATActionWrapper>>.CreateSucceeded(dequeuedActions);
            }
        }

        public async Task<ATOperationResult<IDictionary<TActionId, IATActionWrapper>>> TryDequeueAsync(TPriority priority)
        {
            if (Equals(priority, default(TPriority)))
            {        
                return ATOperationResult<IDictionary<TActionId, IATActionWrapper>>.CreateFailed("Invalid default priority.");   
            }
            
            using (await _queueLock.LockAsync().ContinueWithThreadPool())
            {
                if (TryDequeueActionsNoLock(priority, out var actions))
                {
                    SetAndWaitForNextDequeue();
                    return ATOperationResult<IDictionary<TActionId, IATActionWrapper>>.CreateSucceeded(actions);
                }

                return ATOperationResult<IDictionary<TActionId, IATActionWrapper>>.CreateFailed($"Could not dequeue actions with priority {priority}.");
            }
        }

        protected abstract TimeSpan GetWaitTimeUntilDequeue(TPriority priority);

        /// <summary>
        /// Called from the wait task after a batch is removed; each action is queued on _queueEx,
        /// not run here, and one failure is logged without stopping the rest.
        /// </summary>
        protected virtual void ExecuteActions(IDictionary<TActionId, IATActionWrapper> actions)
        {
            if (actions == null)
            {
                return;
            }

            foreach (var action in actions)
            {
                try
                {
                    var wrapper = action.Value;
                    switch (wrapper)
                    {
                        case ATActionWithResult<Task> ario:
                            _queueEx.EnqueueFunc(ario.Function);
                            break;
                        case ATActionWithoutResult awor:
                            _queueEx.EnqueueAction(awor.Action);
                            break;
                        default:
                            // Only the two wrapper types that EnqueueAsync creates are recognised;
                            // any other wrapper is logged as an error and skipped.
                            throw new NotSupportedException();
                    }
                }
                catch (Exception exc)
                {
                    Log.ERROR(exc);
                }
            }
        }

        private void EnqueueAction(TPriority priority, IATActionWrapper action, TActionId actionId)
        {
            if (_queuedActions.TryGetValue(priority, out var actions))
            {
                // With overwriteAction false the first action for an id is kept and later ones
                // dropped; with true the latest replaces it.
                if (actions.ContainsKey(actionId) && !_overwriteAction)
                {
                    Log.TRACE($"Skipped duplicate action with priority {priority} and action id {actionId}.");
                    return;
                }

                actions[actionId] = action;
            }
            else
            {
                _queuedActions[priority] = new Dictionary<TActionId, IATActionWrapper> {{actionId, action}};
            }
        }

        private bool TryDequeueActionsNoLock(TPriority priority, out IDictionary<TActionId, IATActionWrapper> actions)
        {
            // Removes the whole batch for the priority; fails when that priority has nothing
            // queued.
            if (_queuedActions.TryGetValue(priority, out actions) && _queuedActions.Remove(priority))
            {
                return true;
            }
            
            var actionIds = string.Join(", ", _queuedActions.Select(queuedActionsKvP => queuedActionsKvP.Key));
            Log.TRACE($"Nothing to dequeue. Could not get and remove the actions for priority {priority} in queue with priorities {actionIds}. ");
            return false;
        }

        private bool TryDequeueActionNoLock(TPriority priority, TActionId actionId, out IATActionWrapper action)
        {
            action = null;

            if (!_queuedActions.TryGetValue(priority, out var actions))
            {
                Log.TRACE($"Nothing to dequeue. Could not remove actions for {actionId}. No actions for priority {priority} found.");
                return false;
            }

            // Removes only this action id; its priority entry stays even if it is now empty.
            if (actions.TryGetValue(actionId, out action) && actions.Remove(actionId))
            {
                return true;
            }
            
            var actionNames = string.Join(", ", actions.Select(actionKvP => actionKvP.Key));
            Log.TRACE($"Nothing to dequeue. Could not get and remove the actions for priority {priority} and action id {actionId} in queue with action ids {actionNames}. ");
            return false;
        }

        private void SetAndWaitForNextDequeue(TPriority priority)
        {
            // If we do not have an action dequeue time then the incoming priority becomes the dequeue time
            // If the incoming priority is less than the upcoming dequeue time then it becomes the dequeue time
            if (Equals(_nextDequeue, default(TPriority)) || priority.CompareTo(_nextDequeue) < 0)
            {
                // Example: while waiting for 10:05, 10:03 arrives, becomes next and cancels the
                // 10:05 wait; a later 10:07 is only stored and picked up after the 10:03 batch is
                // dequeued.
                SetNextDequeue(priority);
                WaitForDequeueAndExecute(priority);
            }
            else
            {
                Log.TRACE($"Action with higher or same dequeue priority {priority} than next action to dequeue priority {_nextDequeue}.");
            }
        }

        private void WaitForDequeueAndExecute(TPriority priority)
        {
            // Captured before Task.Run so this task keeps its own token after SetNextDequeue swaps
            // in a new source.
            var cancelWaitForDequeue = _cancelWaitForDequeue;
            Task.Run(async () =>
            {
                try
                {
                    await WaitForDequeue(priority, cancelWaitForDequeue).ConfigureAwait(false);
                
                    // Reads _nextDequeue when the wait ends rather than the captured priority;
                    // TryDequeueAsync takes the lock, removes the batch and schedules the
                    // following priority.
                    var data = await TryDequeueAsync(_nextDequeue).ConfigureAwait(false);
                    if (data.Success)
                    {
                        ExecuteActions(data.Data);
                    }
                }
                catch(TaskCanceledException)
                {
                    // Expected when a smaller priority replaced this wait and cancelled its token.
                    Log.TRACE("Wait for next dequeue canceled.");
                }
                catch(ObjectDisposedException)
                {
                    // SetNextDequeue may dispose this task's token source while the task still
                    // uses it.
                    Log.TRACE("Wait for next dequeue canceled (token source disposed).");
                }
                catch(Exception exc)
                {
                    Log.ERROR(exc);
                }

            }, cancelWaitForDequeue.Token);
        }

        private async Task WaitForDequeue(TPriority priority, CancellationTokenSource cancelWaitForDequeue)
        {
            var timeout = GetWaitTimeUntilDequeue(priority);
            // A due time already past gives a zero or negative timeout, so the batch is dequeued
            // at once.
            if (timeout > TimeSpan.Zero)
            {
                await Task.Delay(timeout, cancelWaitForDequeue.Token).ConfigureAwait(false);
            }
        }

        private void SetAndWaitForNextDequeue()
        {
            // The first entry of the sorted dictionary is the smallest priority; for an empty
            // dictionary FirstOrDefault gives the default pair, whose key is the default priority.
            var next = _queuedActions.FirstOrDefault();
            var dequeue = default(TPriority);
            var nextDequeue = next.Equals(default(KeyValuePair<TPriority, IDictionary<TActionId, IATActionWrapper>>)) ? dequeue : next.Key;
            if (!Equals(nextDequeue, default(TPriority)))
            {
                // Same as the priority already waited for, so the running wait covers it and no
                // new task starts.
                if (nextDequeue.CompareTo(_nextDequeue) == 0)
                {
                    return;
                }

                SetNextDequeue(nextDequeue);
                WaitForDequeueAndExecute(nextDequeue);
            }
            else
            {
                // Resetting to default lets the next EnqueueAsync schedule its priority whatever
                // its value.
                _nextDequeue = default(TPriority);
                Log.TRACE("Nothing to dequeue next");
            }
        }

        private void SetNextDequeue(TPriority priority)
        {
            Log.TRACE($"SetNextDequeue {priority}");
            var cancelWaitForDequeue = _cancelWaitForDequeue;
            // The new source is installed before the old one is cancelled, so the task started
            // next uses a live token.
            _cancelWaitForDequeue = new CancellationTokenSource();
            _nextDequeue = priority;
            if (cancelWaitForDequeue != null)
            {
                CancelAndDispose(cancelWaitForDequeue);
            }
        }

        private void CancelAndDispose(CancellationTokenSource cancelWaitForDequeue)
        {
            try
            {
                // Cancel can throw from registered callbacks; the error is logged and disposal
                // still follows.
                if (!cancelWaitForDequeue.IsCancellationRequested)
                {
                    cancelWaitForDequeue.Cancel();
                }
            }
            catch(Exception exc)
            {
                Log.ERROR(exc);
            }

            try
            {
                cancelWaitForDequeue.Dispose();
            }
            catch(Exception exc)
            {
                Log.TRACE($"Dispose of replaced CancellationTokenSource failed: {exc.Message}");
            }
        }        
    }
}
