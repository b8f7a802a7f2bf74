using System;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.Events
{
	/// <summary>
	/// Provides the default implementation for an <see cref="IATEventObserver" />
	/// </summary>
	public abstract class ATEventObserver : IATEventObserver, IDisposable
	{
		/// <summary>
		/// Occurs when the client receives a server notification that the session will be terminated by exceeding the server-session-timeout
		/// </summary>
		public event ConnectionClosingByServerReceivedHandler ConnectionClosingByServerReceived;

		/// <summary>
		/// Occurs when notification from server received about event
		/// </summary>
		public event OnSignalReceivedHandler OnSignalReceived;

		/// <summary>
		/// Initializes a new instance of the <see cref="ATEventObserver" /> class.
		/// </summary>
		protected ATEventObserver()
		{
			// A derived class sets this to true only after its server-side initialization
			// succeeds.
			Initialized = false;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance has been initialized.
		/// </summary>
		public bool Initialized { get; protected set; }

		/// <summary>
		/// Gets the user guid.
		/// </summary>
		/// <value>
		/// The user guid.
		/// </value>
		public abstract string UserGuid { get; }

		/// <summary>
		/// Gets the name of the user language.
		/// </summary>
		/// <value>
		/// The name of the user language.
		/// </value>
		public abstract string UserLanguageName { get; }

		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public abstract void Initialize();

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting resources.
		/// </summary>
		public abstract void Dispose();

		/// <summary>
		/// Client receives a server notification that the session will be terminated by exceeding the server-session-timeout.
		/// </summary>
		/// <param name="connectionClosingByServerData">
		/// The connection Closing By Server Data.
		/// </param>
		public void ConnectionClosingByServer(ConnectionClosingByServerData connectionClosingByServerData)
		{
			// Dispatch the event to eventually available subscribers, but make a prior copy to prevent race condition in case of unsubscribing
			ConnectionClosingByServerReceivedHandler localCopy;

			// Reading the delegate into a local first means a handler removed on another thread
			// cannot turn the field null between the check and the call.
			if ((localCopy = ConnectionClosingByServerReceived) != null)
			{
				// Handlers run on the caller's thread. An exception thrown by one stops the rest
				// and goes back to the caller.
				localCopy(connectionClosingByServerData);
			}
		}

		/// <summary>
		/// Client receives a notification from the server about an event
		/// </summary>
		public void OnSignal(ATEventTypes eventType, string eventData)
		{
			// Dispatch the event to eventually available subscribers, but make a prior copy to prevent race condition in case of unsubscribing
			OnSignalReceivedHandler localCopy;

			if ((localCopy = OnSignalReceived) != null)
			{
				// This runs synchronously in list order, with no catch, unlike the queue's dequeue
				// dispatch.
				localCopy(eventType, eventData);
			}
		}

		/// <summary>
		/// Clears all subscribed event handlers.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Delegate[] dellist;

					// Handlers are removed one by one from a snapshot of the list, so each removal
					// in the loop changes only the field and not the array being walked.
					if (OnSignalReceived != null)
					{
						dellist = OnSignalReceived.GetInvocationList();

						if (dellist != null)
						{
							foreach (OnSignalReceivedHandler d in dellist)
							{
								OnSignalReceived -= d;
							}
						}
					}

					if (ConnectionClosingByServerReceived != null)
					{
						dellist = ConnectionClosingByServerReceived.GetInvocationList();

						if (dellist != null)
						{
							foreach (ConnectionClosingByServerReceivedHandler d in dellist)
							{
								ConnectionClosingByServerReceived -= d;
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
}
