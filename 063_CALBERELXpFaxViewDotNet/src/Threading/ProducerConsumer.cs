using System;
using System.Collections.Generic;
using System.Threading;

namespace CALBEREL.XpFaxViewDotNet.Threading
{
	/// <summary>
	/// A generic wrapper for executing actions asynchronously.
	/// </summary>
	public class ProducerConsumer<T>
	{
		#region Fields

		private Action<T> action;

		private bool enabled;

		private Queue<T> queue;

		private object queueLock;

		private AutoResetEvent queueWaitHandle;

		private Thread thread;
		#endregion
		#region Constructors

		private ProducerConsumer()
		{
			this.action = null;

			this.enabled = true;

			this.queue = new Queue<T>();
			this.queueLock = new object();
			this.queueWaitHandle = new AutoResetEvent(false);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProducerConsumer{T}"/> class.
		/// </summary>
		/// <param name="action">The action.</param>
		public ProducerConsumer(Action<T> action)
			: this()
		{
			if (action == null)
				throw new ArgumentNullException("action");

			this.action = action;

			// Starts one background thread per instance. Dequeue never returns, so the thread
			// lives as long as the process. IsBackground lets the process exit anyway.
			this.thread = new Thread(Dequeue);
			this.thread.IsBackground = true;
			this.thread.Start();
		}
		#endregion
		#region Properties

		/// <summary>
		/// Gets or sets a value indicating whether this process is enabled.
		/// </summary>
		/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
		public bool Enabled
		{
			get { return this.enabled; }
			// Disabling does not stop a running worker from draining items already queued. It only
			// stops Enqueue from waking a worker that is waiting.
			set
			{
				this.enabled = value;
				lock (this.queueLock)
				{
					if (value && this.queue.Count > 0)
						this.queueWaitHandle.Set();
					else
						this.queueWaitHandle.Reset();
				}
			}
		}
		#endregion
		#region Methods

		/// <summary>
		/// Items run one at a time in FIFO order. The action runs outside the lock, so Enqueue is
		/// not blocked while it works. An exception from the action is not caught here.
		/// </summary>
		private void Dequeue()
		{
			while (true)
			{
				T dequeue = default(T);
				bool found = false;

				lock (this.queueLock)
				{
					found = this.queue.Count > 0;
					if (found)
						dequeue = this.queue.Dequeue();
				}

				if (found)
					this.action(dequeue);
				else
					this.queueWaitHandle.WaitOne();
			}
		}

		/// <summary>
		/// Enqueues the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		public virtual void Enqueue(T item)
		{
			lock (this.queueLock)
			{
				this.queue.Enqueue(item);

				// While disabled, items only accumulate. Setting Enabled back to true signals the
				// worker if anything is queued.
				if (this.enabled)
					this.queueWaitHandle.Set();
			}
		}
		#endregion
	}
}
