using System.Collections.Concurrent;
using System.Collections.Generic;

namespace System.Threading.Tasks.Schedulers
{
	/// <summary>
	/// Runs the queued tasks one after the other on a single background thread of its own, with the given
	/// priority and apartment state. A task waited for on that thread runs inline.
	/// </summary>
	public sealed class SingleThreadTaskScheduler : TaskScheduler, IDisposable
	{
		private readonly BlockingCollection<Task> m_tasks = new BlockingCollection<Task>();
		private readonly Thread m_thread;

		public SingleThreadTaskScheduler(string a_name = null, ThreadPriority a_priority = ThreadPriority.Normal, ApartmentState a_apartmentState = ApartmentState.MTA)
		{
			m_thread = new Thread(Run)
			{
				Name = a_name ?? nameof(SingleThreadTaskScheduler),
				Priority = a_priority,
				IsBackground = true
			};
			m_thread.SetApartmentState(a_apartmentState);
			m_thread.Start();
		}

		public override int MaximumConcurrencyLevel => 1;

		public void Dispose()
		{
			m_tasks.CompleteAdding();
		}

		protected override void QueueTask(Task a_task)
		{
			m_tasks.Add(a_task);
		}

		protected override bool TryExecuteTaskInline(Task a_task, bool a_taskWasPreviouslyQueued)
		{
			return Thread.CurrentThread == m_thread && TryExecuteTask(a_task);
		}

		protected override IEnumerable<Task> GetScheduledTasks()
		{
			return m_tasks.ToArray();
		}

		private void Run()
		{
			foreach (var task in m_tasks.GetConsumingEnumerable())
				TryExecuteTask(task);
		}
	}
}
