/*
 * Runs incoming actions in the order set by their sync order numbers, separately for each session
 * and sync context name. For each session and context it keeps a container with a default task
 * queue, the next number expected and the actions that arrived early; an action can go to a named
 * execution queue instead of the default one. Actions with no context name skip ordering and run
 * on the thread pool. The session comes from the current WCF OperationContext, so Run needs an
 * operation context, and ConnectionClosed drops a session's state. Dictionary access is under one
 * lock, and ordering uses each container's own lock.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Connection.WcfExtensions
{
  #region ATClientTaskSchedulerCache

  internal class ATClientTaskSchedulerCache
  {
    #region private static
    // key = session Id
    // value = container
    private readonly Dictionary<string, Dictionary<string, SchedulerContainer>> m_cache;
    /// <summary>
    /// Named execution queues per session, created on demand. All sync contexts of a session share
    /// them, so actions naming the same queue run through one queue.
    /// </summary>
    private readonly Dictionary<string, Dictionary<string, ATTaskQueue>> m_executionQueues;
    private readonly object m_syncCache = new object();

    #endregion

    #region public static

    /// <summary>
    /// Ordering state for one session and context. ActionsToRun is keyed by order number and holds
    /// each early action together with the queue it must go to.
    /// </summary>
    private class SchedulerContainer
    {
      #region public properties

      public object Sync { get; private set; }
      public ATTaskQueue TaskQueue { get; private set; }
      public SortedList<uint, KeyValuePair<Action, ATTaskQueue>> ActionsToRun { get; private set; }
      public uint NextSyncOrderNrToRun { get; set; }

      #endregion

      #region initialisation and destruction

      public SchedulerContainer(ATTaskQueue a_queue)
      {
        TaskQueue = a_queue;
        ActionsToRun = new SortedList<uint, KeyValuePair<Action, ATTaskQueue>>();
        Sync = new object();
        NextSyncOrderNrToRun = 0;
      }

      #endregion

      #region public instance methods

      /// <summary>
      /// Wraps from uint.MaxValue to 0, like the counter in ATSendOrderNumberCache, so ordering
      /// continues past the maximum.
      /// </summary>
      public void Increment()
      {
        if (NextSyncOrderNrToRun == uint.MaxValue)
          NextSyncOrderNrToRun = 0;
        else
          NextSyncOrderNrToRun++;
      }

      #endregion
    }

    /// <summary>
    /// Inits the cache.
    /// </summary>
    internal ATClientTaskSchedulerCache()
    {
      m_cache = new Dictionary<string, Dictionary<string, SchedulerContainer>>();
      m_executionQueues = new Dictionary<string, Dictionary<string, ATTaskQueue>>();
    }

    #endregion

    #region public properties

    /// <summary>
    /// Returns the instance of the <see cref="ATClientTaskSchedulerCache"/>.
    /// </summary>
    public static ATClientTaskSchedulerCache Instance = new ATClientTaskSchedulerCache();

    #endregion

    #region public instance methods

    /// <summary>
    /// Any exception, such as a missing OperationContext, is only traced, and the action is then
    /// not run.
    /// </summary>
    public void Run(Action a_action, string a_syncContextName, string a_executionQueueName, uint a_syncOrderNr)
    {
      try
      {
        DoRun(a_action, a_syncContextName, a_executionQueueName, a_syncOrderNr);
      }
      catch (Exception ex)
      {
        AtlasCltLog.Connection.TRACE(ex);
      }
    }

    private void DoRun(Action a_action, string a_syncContextName, string a_executionQueueName, uint a_syncOrderNr)
    {
      var sessionId = GetCurrentSessionId();
      // False only when the context name is null or empty; such actions run on the thread pool
      // with no ordering.
      if (TryGetCurrentTaskScheduler(sessionId, a_syncContextName, out var schedulerContainer))
      {
        var queue        = GetTargetQueue(sessionId, a_executionQueueName, schedulerContainer);

        RunMethodWithSyncContext(a_action, a_syncOrderNr, schedulerContainer, queue);
      }
      else
      {
        Task.Run(a_action, CancellationToken.None);
      }
    }

    private ATTaskQueue GetTargetQueue(string a_sessionId, string a_executionQueueName,
      SchedulerContainer a_schedulerContainer)
    {
      // With no queue name, the context's default queue is used.
      if (string.IsNullOrEmpty(a_executionQueueName))
        return a_schedulerContainer.TaskQueue;
      lock (m_syncCache)
      {
        if (!m_executionQueues.TryGetValue(a_sessionId, out var dict))
        {
          dict = new Dictionary<string, ATTaskQueue>();
          m_executionQueues.Add(a_sessionId, dict);
        }

        if (!dict.TryGetValue(a_executionQueueName, out var queue))
        {
          queue = CreateNewTaskQueue();
          dict.Add(a_executionQueueName, queue);
        }

        return queue;
      }
    }

    internal bool TryGetTaskQueue(string a_sessionId, string a_syncContextName, out ATTaskQueue a_taskQueue)
    {
      a_taskQueue = null;
      // Returns the default queue of the context and creates the container if it is missing; false
      // for an empty name.
      if (string.IsNullOrEmpty(a_syncContextName))
        return false;
      if (!TryGetCurrentTaskScheduler(a_sessionId, a_syncContextName, out var queue))
      {
        return false;
      }

      a_taskQueue = queue.TaskQueue;
      return a_taskQueue != null;
    }

    private bool TryGetCurrentTaskScheduler(string a_sessionId, string a_syncContextName,
      out SchedulerContainer a_schedulerContainer)
    {
      a_schedulerContainer = null;
      if (string.IsNullOrEmpty(a_syncContextName))
        return false;

      a_schedulerContainer = GetTaskScheduler(a_sessionId, a_syncContextName);

      return true;
    }

    private SchedulerContainer GetTaskScheduler(string a_sessionId, string a_syncContextName)
    {
      lock (m_syncCache)
      {
        if (!m_cache.TryGetValue(a_sessionId, out var dictScheduler))
        {
          dictScheduler = new Dictionary<string, SchedulerContainer>();
          m_cache.Add(a_sessionId, dictScheduler);
        }

        // The key comes from SyncContextKeyGenerator_V2, matching the keys that
        // ATSendOrderNumberCache uses for V2 sessions. The container and its queue are created on
        // first use.
        var key = ATSendOrderNumberCache.SyncContextKeyGenerator_V2(a_syncContextName);
        if (!dictScheduler.TryGetValue(key, out var taskScheduler))
        {
          var queue = CreateNewTaskQueue();
          taskScheduler = new SchedulerContainer(queue);
          dictScheduler.Add(key, taskScheduler);
        }

        return taskScheduler;
      }
    }

    private ATTaskQueue CreateNewTaskQueue()
    {
      return new ATTaskQueue();
    }

    #endregion

    #region internal instance methods

    /// <summary>
    /// Removes both the containers and the named queues of the session, so later actions under the
    /// same session id would start again at number 0.
    /// </summary>
    public void ConnectionClosed(string a_sessionId)
    {
      lock (m_syncCache)
      {
        if (m_cache.ContainsKey(a_sessionId))
          m_cache.Remove(a_sessionId);
        if (m_executionQueues.ContainsKey(a_sessionId))
          m_executionQueues.Remove(a_sessionId);
      }
    }

    #endregion

    private string GetCurrentSessionId()
    {
      var c = OperationContext.Current;
      if (c != null)
        return c.SessionId;

      // Run catches this and only traces it.
      throw new Exception("No Session Id found!");
    }

    /// <summary>
    /// Example: with NextSyncOrderNrToRun at 0, action 2 arrives and is stored. Action 0 arrives,
    /// is queued, and the counter moves to 1; nothing is stored under 1, so the loop stops. When
    /// action 1 arrives it is queued and the counter moves to 2, then the loop queues the stored
    /// action 2 and moves the counter to 3.
    /// </summary>
    private void RunMethodWithSyncContext(Action a_newAction, uint a_syncOrderNr, SchedulerContainer a_schedulerContainer, ATTaskQueue a_targetQueue)
    {
      // It is important to lock the container. Otherwise it is possible that
      // a side send is executed in an out of order
      lock (a_schedulerContainer.Sync)
      {
        // If the Sync-Nr is the next one to run, execute the action
        if (a_syncOrderNr == a_schedulerContainer.NextSyncOrderNrToRun)
        {
          a_targetQueue.EnqueueAction(a_newAction);
          a_schedulerContainer.Increment();
        }
        // Otherwise save the action for later execution
        else if (!a_schedulerContainer.ActionsToRun.ContainsKey(a_syncOrderNr))
        {
          // An action whose number is already waiting is dropped. A number behind the counter is
          // stored as well and runs only when the counter wraps around to it.
          a_schedulerContainer.ActionsToRun.Add(a_syncOrderNr, new KeyValuePair<Action, ATTaskQueue>(a_newAction, a_targetQueue));
        }

        // Now the next actions in order that are possible to execute should be executed
        KeyValuePair<Action, ATTaskQueue> savedAction;
        // Drains stored actions while they form a consecutive run from the counter, sending each
        // one to the queue it was saved with.
        while (a_schedulerContainer.ActionsToRun.TryGetValue(a_schedulerContainer.NextSyncOrderNrToRun, out savedAction))
        {
          savedAction.Value.EnqueueAction(savedAction.Key);
          a_schedulerContainer.ActionsToRun.Remove(a_schedulerContainer.NextSyncOrderNrToRun);
          a_schedulerContainer.Increment();
        }
      }
    }
  }

  #endregion
}
