using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Events
{
	/// <summary>
	/// Provides an queue for all desired data, that should provided by a special event, with an configurable waiting function for additional events of the same kind
	/// </summary>
	public class ATEventQueue<T> : IDisposable
	{
		/// <summary>
		/// Default-Constructor
		/// </summary>
		public ATEventQueue()
		{
			this.disposed = false;
			this.enabled = true;
			// -1 means no wait for more events. The dequeue task then delivers right away.
			this.eventCollectionTime = -1;
			this.hashSet = new HashSet<T>();
			this.queue = new Queue<T>();
			this.task = null;
			// Unloading the domain disposes the queue, which cancels a pending dequeue task. The
			// handler is removed again in Dispose.
			AppDomain.CurrentDomain.DomainUnload += this.CurrentDomain_DomainUnload;
		}

		/// <summary>
		/// Represents the method, that will handle the <see cref="OnDequeueEvents"/>-event
		/// </summary>
		/// <param name="eventDatas">The event datas.</param>
		public delegate void DequeueEventsDelegate(List<T> eventDatas);

		/// <summary>
		/// Represents the method, that will provide all queued event-datas
		/// </summary>
		public event DequeueEventsDelegate OnDequeueEvents;

		/// <summary>
		/// Enables, or disables the queue. A disabled queue will not fire the <see cref="OnDequeueEvents"/>-event and has to be enabled manually or clear the queue
		/// </summary>
		public bool Enabled
		{
			get
			{
				return this.enabled;
			}

			set
			{
				this.enabled = value;
			}
		}

		/// <summary>
		/// Defines the time for waiting for another event, after one event has been inserted into the queue
		/// </summary>
		/// <value>
		/// The event collection time.
		/// </value>
		public int EventCollectionTime
		{
			get
			{
				return this.eventCollectionTime;
			}
			set
			{
				// Zero or a negative value means no collection delay and is stored as -1, which
				// the dequeue loop checks for.
				if (value <= 0)
				{
					this.eventCollectionTime = -1;
				}
				else
				{
					this.eventCollectionTime = value;
				}
			}
		}

		/// <summary>
		/// Clears the queue of all current enqueued event-datas
		/// </summary>
		/// <param name="resetOnDequeueEvents">If set to <c>true</c> then the dequeue-task will be canceled. Otherwise the queued event-datas will be fired to <see cref="OnDequeueEvents"/> if applicable</param>
		public void Clear(bool resetOnDequeueEvents = false)
		{
			if (!this.disposed)
			{
				// The queue object is the single lock for queue, hashSet and task. Every access
				// must take it.
				lock (this.queue)
				{
					this.hashSet.Clear();
					this.queue.Clear();

					if (resetOnDequeueEvents)
					{
						Task localTask;

						if ((localTask = this.task) != null)
						{
							if (!localTask.IsCompleted)
							{
								CancellationTokenSource localToken;

								// The task was created with its CancellationTokenSource as
								// AsyncState, so the source can be recovered here to cancel it.
								if ((localToken = (CancellationTokenSource)localTask.AsyncState) != null && !localToken.IsCancellationRequested)
								{
									localToken.Cancel();
								}
							}

							// Setting task to null lets the next Enqueue start a new dequeue task,
							// even if the cancelled one has not finished yet.
							this.task = null;
						}
					}
				}
			}
		}


		// Implement IDisposable.
		// Do not make this method virtual.
		// A derived class should not be able to override this method.
		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}

		// If disposing equals true, the method has been called directly
		// or indirectly by a user's code. Managed and unmanaged resources
		// can be disposed.
		// If disposing equals false, the method has been called by the
		// runtime from inside the finalizer and you should not reference
		// other objects. Only unmanaged resources can be disposed.
		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		private void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if (!this.disposed)
			{
				// The flag is set before cleanup, so a second call or a call from DomainUnload
				// does nothing.
				this.disposed = true;
				// If disposing equals true, dispose all managed 
				// and unmanaged resources.
				if (disposing)
				{
					try
					{
						AppDomain.CurrentDomain.DomainUnload -= this.CurrentDomain_DomainUnload;
					}
					catch
					{
					}

					try
					{
						Delegate[] dellist;

						if (this.OnDequeueEvents != null)
						{
							dellist = this.OnDequeueEvents.GetInvocationList();

							if (dellist != null)
							{
								foreach (DequeueEventsDelegate d in dellist)
								{
									this.OnDequeueEvents -= d;
								}
							}
						};
					}
					catch
					{
					}

					try
					{
						Task localTask;

						if ((localTask = this.task) != null)
						{
							if (!localTask.IsCompleted)
							{
								CancellationTokenSource localToken;

								if ((localToken = (CancellationTokenSource)localTask.AsyncState) != null && !localToken.IsCancellationRequested)
								{
									localToken.Cancel();
								}
							}
						}
					}
					catch
					{
					}

				}
			}
		}

		/// <summary>
		/// Enqueue the specified event data for later dequeue operation.
		/// </summary>
		/// <param name="eventData">The event data.</param>
		/// <param name="replaceExistingEventData">If true then the event-data is only enqueued, when it is not already part of the dequeue-list. Otherwise it is always enqueued</param>
		public void Enqueue(T eventData, bool replaceExistingEventData = false)
		{
			if (!this.disposed)
			{
				lock (this.queue)
				{
					// When replaceExistingEventData is true, an item equal to one already queued
					// is skipped. When false, duplicates go into the queue, but the set holds the
					// item only once.
					if (!replaceExistingEventData || !this.hashSet.Contains(eventData))
					{
						this.hashSet.Add(eventData);
						this.queue.Enqueue(eventData);
					}

					// Only one dequeue task runs at a time. When the queue is disabled, items pile
					// up until it is enabled and another item is enqueued.
					if (this.enabled && (this.task == null))
					{
						var cancelationTokenSource = new CancellationTokenSource();
						// The token source goes in as state, so Clear and Dispose can cancel it
						// later. LongRunning is used only when the task will block on the
						// collection wait.
						this.task = new Task((obj) => this.RaiseOnDequeueEvent(((CancellationTokenSource)obj).Token), cancelationTokenSource, cancelationTokenSource.Token, this.EventCollectionTime.Equals(-1) ? TaskCreationOptions.DenyChildAttach : TaskCreationOptions.DenyChildAttach | TaskCreationOptions.LongRunning);
						// This disposes the token source once the task ends, whether it finished,
						// faulted or was cancelled.
						this.task.ContinueWith((t) => ((CancellationTokenSource)t.AsyncState).Dispose(), CancellationToken.None, TaskContinuationOptions.DenyChildAttach, TaskScheduler.Default);
						this.task.Start(TaskScheduler.Default);
					}
				}
			}
		}

		/// <summary>
		/// Enqueue the specified event data for later dequeue operation, after clearing the eventqueue before.
		/// </summary>
		/// <param name="eventData">The event data.</param>
		public void ClearAndEnqueue(T eventData)
		{
			if (!this.disposed)
			{
				lock (this.queue)
				{
					// The lock is re-entrant, so the nested Clear and Enqueue run atomically with
					// this call and no other item can slip in between.
					this.Clear();
					this.Enqueue(eventData);
				}
			}
		}

		/// <summary>
		/// Gets the amount of currently queued event-datas
		/// </summary>
		public int Count
		{
			get
			{
				lock (this.queue)
				{
					return this.queue.Count;
				}
			}
		}

		/// <summary>
		/// Instantly fires the <see cref="OnDequeueEvents"/>-event and outputs all enqueued event-datas
		/// </summary>
		public void Force()
		{
			if (!this.disposed && this.enabled)
			{
				lock (this.queue)
				{
					// Delivery happens on a pool thread after the lock is released. It can run
					// alongside the regular dequeue task, and whichever takes the lock first gets
					// the items.
					var t = Task.Run(() => this.RaiseOnDequeueEvent(CancellationToken.None));
				}
			}
		}

		/// <summary>
		/// Raises the <see cref="OnDequeueEvents"/>-event
		/// </summary>
		private void RaiseOnDequeueEvent(CancellationToken cancellationToken)
		{
			List<T> dequeuedData = null;

			do
			{
				// Force passes CancellationToken.None, which skips the wait and delivers in one
				// pass.
				if (!cancellationToken.Equals(CancellationToken.None))
				{
					if (!cancellationToken.IsCancellationRequested)
					{
						if (!this.EventCollectionTime.Equals(-1))
						{
							// This waits the collection time so more events can gather.
							// Cancellation ends the wait early.
							cancellationToken.WaitHandle.WaitOne(this.EventCollectionTime);
						}
					}
				}

				if (cancellationToken.Equals(CancellationToken.None) || !cancellationToken.IsCancellationRequested)
				{
					lock (this.queue)
					{
						if (this.queue.Count.Equals(0))
						{
							// The task clears itself under the lock when nothing is left, so the
							// next Enqueue starts a new one.
							this.task = null;

							break;
						}

						// A copy is taken so handlers run outside the lock and new Enqueue calls
						// are not blocked.
						dequeuedData = new List<T>(this.queue);

						this.hashSet.Clear();
						this.queue.Clear();
					}

					if (dequeuedData.Count > 0)
					{
						Delegate[] dellist;

						if (this.OnDequeueEvents != null)
						{
							dellist = this.OnDequeueEvents.GetInvocationList();

							if (dellist != null)
							{
								foreach (DequeueEventsDelegate d in dellist)
								{
									// After cancellation, the handlers not yet called never see
									// this batch, and the data is already removed from the queue.
									if (cancellationToken.IsCancellationRequested)
									{
										break;
									}

									try
									{
										d(dequeuedData);
									}
									catch
									{
									}
								}
							}
						};
					}
				}
			} while (!cancellationToken.Equals(CancellationToken.None) && !cancellationToken.IsCancellationRequested && dequeuedData.Count > 0);
		}

		/// <summary>
		/// Handles the <see cref="AppDomain.DomainUnload" /> event of the CurrentDomain control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
		private void CurrentDomain_DomainUnload(object sender, EventArgs e)
		{
			this.Dispose();
		}

		/// <summary>
		/// Indicates whether this instance has been disposed
		/// </summary>
		private bool disposed;

		/// <summary>
		/// Indicates whether the queue is enabled
		/// </summary>
		private volatile bool enabled;

		/// <summary>
		/// The time for waiting for further events
		/// </summary>
		private volatile int eventCollectionTime;

		/// <summary>
		/// The currently queued event-datas for fast lookup
		/// </summary>
		private HashSet<T> hashSet;

		/// <summary>
		/// The queue of event-datas
		/// </summary>
		private Queue<T> queue;

		/// <summary>
		/// The current dequeue-task
		/// </summary>
		private Task task;
	}
}
