/*
 * Each queued task goes into a shared linked list. While fewer pool work items are active than the
 * limit allows, queuing also starts a new work item that drains the list until it is empty.
 * m_delegatesQueuedOrRunning counts those work items and changes only under the list's lock, so no
 * more than MaximumConcurrencyLevel of them drain at once.
 */
using System.Collections.Generic;
using System.Linq;

namespace System.Threading.Tasks.Schedulers
{
	/// <summary>
	/// Runs the queued tasks on the thread pool with at most the given number of them running at once,
	/// in the order they were queued.
	/// </summary>
	public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
	{
		/// <summary>
		/// Set only while ProcessTasks runs, so TryExecuteTaskInline can tell a draining pool
		/// thread from any other thread.
		/// </summary>
		[ThreadStatic]
		private static bool s_currentThreadIsProcessingItems;

		private readonly LinkedList<Task> m_tasks = new LinkedList<Task>();
		private readonly int m_maxDegreeOfParallelism;
		private int m_delegatesQueuedOrRunning;

		public LimitedConcurrencyLevelTaskScheduler(int a_maxDegreeOfParallelism)
		{
			if (a_maxDegreeOfParallelism < 1)
				throw new ArgumentOutOfRangeException(nameof(a_maxDegreeOfParallelism));
			m_maxDegreeOfParallelism = a_maxDegreeOfParallelism;
		}

		public sealed override int MaximumConcurrencyLevel => m_maxDegreeOfParallelism;

		protected sealed override void QueueTask(Task a_task)
		{
			lock (m_tasks)
			{
				m_tasks.AddLast(a_task);
				if (m_delegatesQueuedOrRunning < m_maxDegreeOfParallelism)
				{
					++m_delegatesQueuedOrRunning;
					ThreadPool.UnsafeQueueUserWorkItem(_ => ProcessTasks(), null);
				}
			}
		}

		private void ProcessTasks()
		{
			s_currentThreadIsProcessingItems = true;
			try
			{
				while (true)
				{
					Task item;
					lock (m_tasks)
					{
						if (m_tasks.Count == 0)
						{
							// The decrement happens under the same lock as the empty check, so a
							// task queued just afterwards sees the freed slot and starts a new
							// work item.
							--m_delegatesQueuedOrRunning;
							break;
						}
						item = m_tasks.First.Value;
						m_tasks.RemoveFirst();
					}
					TryExecuteTask(item);
				}
			}
			finally
			{
				s_currentThreadIsProcessingItems = false;
			}
		}

		protected sealed override bool TryExecuteTaskInline(Task a_task, bool a_taskWasPreviouslyQueued)
		{
			// Inline only on a thread that already works for this scheduler.
			if (!s_currentThreadIsProcessingItems)
				return false;
			// A queued task has to be taken out of the list first, or ProcessTasks would run it a
			// second time.
			if (a_taskWasPreviouslyQueued && !TryDequeue(a_task))
				return false;
			return TryExecuteTask(a_task);
		}

		protected sealed override bool TryDequeue(Task a_task)
		{
			lock (m_tasks)
				return m_tasks.Remove(a_task);
		}

		protected sealed override IEnumerable<Task> GetScheduledTasks()
		{
			bool lockTaken = false;
			try
			{
				// The lock is only tried: when it is busy the method throws NotSupportedException
				// instead of blocking.
				Monitor.TryEnter(m_tasks, ref lockTaken);
				if (lockTaken)
					return m_tasks.ToArray();
				throw new NotSupportedException();
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_tasks);
			}
		}
	}
}
