/*
 * Holds the state of one search request: its progress and action callbacks, the contacts collected
 * so far, the provider messages, the final state and a completion signal. Notifications are queued
 * on a private scheduler that runs at most one task at a time, so callbacks for one request never
 * overlap. Contact notifications are skipped after cancellation, but the completion notice is
 * still queued.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.Atlas.VDir.DirectorySearch
{
  internal class VDSSearchRequestData
  {
    private readonly List<string> _providerMessages;

    /// <summary>
    /// Starts as a Progress with no handler, so reports before AddProgressDispatcher go nowhere.
    /// </summary>
    public IProgress<List<VDCContact>> ProgressDispatcher { get; private set; }
    public Action<List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>>> ActionDispatcher { get; private set; }
    public List<VDCContact> PersistedContacts { get; private set; }
    /// <summary>
    /// CreateCompletedSignal replaces this with the task that callers await.
    /// </summary>
    public TaskCompletionSource<bool> CompletedSignal { get; set; }
    public VDCSearchState SearchState { get; set; }
    public IReadOnlyList<string> ProviderMessages => _providerMessages;

    public CancellationToken Cancellation { get; private set; }
    /// <summary>
    /// A concurrency level of 1 makes the queued notifications run one after another, never in
    /// parallel.
    /// </summary>
    private readonly LimitedConcurrencyLevelTaskScheduler _scheduler = new LimitedConcurrencyLevelTaskScheduler(1);

    public VDSSearchRequestData(CancellationToken? a_cancel)
    {
      Cancellation = a_cancel.ToToken();
      ProgressDispatcher = new Progress<List<VDCContact>>();
      PersistedContacts = new List<VDCContact>();
      CompletedSignal = new TaskCompletionSource<bool>();
      SearchState = VDCSearchState.Pending;
      _providerMessages = new List<string>();
    }

    public void AddProgressDispatcher(IProgress<List<VDCContact>> a_dispatcher)
    {
      ProgressDispatcher = a_dispatcher;
    }

    public void AddActionDispatcher(Action<List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>>> a_dispatcher)
    {
      ActionDispatcher = a_dispatcher;
    }

    public void AddProviderMessages(IEnumerable<string> a_providerMessages)
    {
      if (a_providerMessages != null)
      {
        _providerMessages.AddRange(a_providerMessages);
      }
    }

    public void PersistContacts(IEnumerable<VDCContact> a_contacts)
    {
      PersistedContacts.AddRange(a_contacts);
    }

    /// <summary>
    /// Cancellation is checked before queuing, passed to StartNew so queued tasks that have not
    /// started are dropped, and checked again inside, because it can arrive while a task waits in
    /// the queue.
    /// </summary>
    public void NotifyProgressDispatcher(List<VDCContact> a_contacts)
    {
      if (Cancellation.IsCancellationRequested)
      {
        return;
      }

      if (ProgressDispatcher != null)
      {
        // HideScheduler makes code inside the callback see the default scheduler instead of this
        // single-slot one.
        Task.Factory.StartNew(() =>
        {
          if (!Cancellation.IsCancellationRequested)
          {
            ProgressDispatcher.Report(a_contacts);
          }
        }, Cancellation, TaskCreationOptions.HideScheduler, _scheduler);
      }
    }

    public void NotifyActionDispatcher(List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>> a_contacts)
    {
      if (Cancellation.IsCancellationRequested)
      {
        return;
      }

      if (ActionDispatcher != null)
      {
        Task.Factory.StartNew(() => { ActionDispatcher.Invoke(a_contacts); }, Cancellation, TaskCreationOptions.HideScheduler, _scheduler);
      }
    }

    /// <summary>
    /// Queued with CancellationToken.None so completion is still signalled after cancellation.
    /// TrySetResult ignores a second call, or a signal already cancelled by the timeout.
    /// </summary>
    public void NotifyCompleted()
    {
      if (CompletedSignal != null)
      {
        Task.Factory.StartNew(() => { return CompletedSignal.TrySetResult(true); }, CancellationToken.None, TaskCreationOptions.HideScheduler, _scheduler);
      }
    }
  }
}
