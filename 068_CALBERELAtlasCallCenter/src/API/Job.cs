/*
 * Tracks pending jobs by Guid until a result, a timeout or a reset arrives. Each entry pairs a
 * one-shot timer with a callback. Whichever of FinishJob, the timer or Reset removes the entry
 * first runs the callback, and every later attempt finds nothing. Callbacks are started with
 * Task.Run, so they run after the lock is released. The Task overload wraps the callback so that a
 * success completes the returned task and a failure faults it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.CallCenter.API
{
	class Job
	{
		/// <summary>
		/// Success sets the result, and failure sets an ApplicationException carrying ErrorMsg. The
		/// Try methods ignore every completion after the first.
		/// </summary>
		private class JobCompletionSource : TaskCompletionSource<ATCallCenterResultEventArgs>
		{
			public readonly Action<ATCallCenterResultEventArgs> Callback;

			public JobCompletionSource()
				: base()
			{
				this.Callback = (result) =>
				{
					if (result.Success)
						this.TrySetResult(result);
					else
						this.TrySetException(new ApplicationException(result.ErrorMsg));
				};
			}
		}


		private readonly object m_syncRoot = new object();
		private readonly TimeSpan m_jobTimeout;
		/// <summary>
		/// Maps each job ID to its timeout timer and callback; the callback may be null in the
		/// second AddJob overload.
		/// </summary>
		private readonly ConcurrentDictionary<Guid, Tuple<Timer, Action<ATCallCenterResultEventArgs>>> m_jobs;

		public Job(TimeSpan a_jobTimeout)
		{
			m_jobTimeout = a_jobTimeout;
			this.m_jobs = new ConcurrentDictionary<Guid, Tuple<Timer, Action<ATCallCenterResultEventArgs>>>();
		}

		public Task AddJob(Guid a_jobId)
		{
			lock (m_syncRoot)
			{
				// A period of TimeSpan.Zero makes the timer fire once, after m_jobTimeout. It
				// removes the job itself and reports a failure with "Timeout!", unless FinishJob
				// or Reset has already removed it.
				Timer timer = new System.Threading.Timer(a_obj =>
				{
					try
					{
						lock (m_syncRoot)
						{
							Tuple<Timer, Action<ATCallCenterResultEventArgs>> val;
							if (this.m_jobs.TryRemove(a_jobId, out val))
							{
								val.Item1.Dispose();

								if (val.Item2 != null) //wait for result
								{
									//asynchroner callaback
									Task.Run(() => val.Item2(new ATCallCenterResultEventArgs(a_jobId, false, "Timeout!")));
								}
							}
						}
					}
					catch
					{
						throw;
					}
				}, null, m_jobTimeout,TimeSpan.Zero);

				JobCompletionSource jobCompletion = new JobCompletionSource();
				m_jobs.TryAdd(a_jobId, new Tuple<Timer, Action<ATCallCenterResultEventArgs>>(timer, jobCompletion.Callback));

				// The task ends when the job finishes, times out or is reset; a failure faults it
				// with ApplicationException.
				return jobCompletion.Task;
			}
		}

		public void AddJob(Guid a_jobId, Action<ATCallCenterResultEventArgs> a_jobCallback)
		{
			lock (m_syncRoot)
			{
				Timer timer = new System.Threading.Timer(a_obj =>
				{
					try
					{
						lock (m_syncRoot)
						{
							Tuple<Timer, Action<ATCallCenterResultEventArgs>> val;
							if (this.m_jobs.TryRemove(a_jobId, out val))
							{
								val.Item1.Dispose();

								if (val.Item2 != null) //wait for result
								{
									//asynchroner callaback
									Task.Run(() => val.Item2(new ATCallCenterResultEventArgs(a_jobId, false, "Timeout!")));
								}
							}
						}
					}
					catch
					{
						throw;
					}
				}, null, m_jobTimeout, TimeSpan.Zero);
				// With a null callback, a timeout only drops the entry and disposes the timer.
				m_jobs.TryAdd(a_jobId, new Tuple<Timer, Action<ATCallCenterResultEventArgs>>(timer, a_jobCallback));
			}
		}

		public void FinishJob(ATCallCenterResultEventArgs a_args)
		{
			Tuple<Timer, Action<ATCallCenterResultEventArgs>> val;

			lock (this.m_syncRoot)
			{				
				// An unknown or already timed-out ID is ignored, so a late result after a timeout
				// is dropped.
				if (this.m_jobs.TryRemove(a_args.JobId, out val))
				{
					//stop timer
					val.Item1.Dispose();

					if (val.Item2 != null) //wait for result
					{
						//asynchroner callaback
						Task.Run(() => val.Item2(a_args));
					}                    
				}
			}
		}

		public void RemoveJob(Guid a_jobId)
		{
			lock (this.m_syncRoot)
			{
				Tuple<Timer, Action<ATCallCenterResultEventArgs>> useless;
				// Removes the job without calling its callback, so a waiting task is not completed
				// by this call.
				this.m_jobs.TryRemove(a_jobId, out useless);
			}
		}

		public void Reset()
		{
			lock (this.m_syncRoot)
			{
				// Every pending job gets a failure with "Reset!" and its timer is disposed.
				foreach (KeyValuePair<Guid, Tuple<Timer, Action<ATCallCenterResultEventArgs>>> entry in this.m_jobs)
				{
					entry.Value.Item1.Dispose();

					Action<ATCallCenterResultEventArgs> callback = entry.Value.Item2;
					Guid jobId = entry.Key;
					if (callback != null) //wait for result
					{
						//asynchroner callaback
						Task.Run(() => callback(new ATCallCenterResultEventArgs(jobId, false, "Reset!")));
					}
				}
				this.m_jobs.Clear();
			}
		}
	}
}
