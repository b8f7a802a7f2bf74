/*
 * Stores one web meeting URL that is set by hand. Only real changes raise the change event,
 * through a task queue.
 */
using System;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.ConferenceLib.Services
{
	/// <summary>
	/// Provides a static web meeting url that can be set manually
	/// </summary>
	public class ATCStaticWebMeetingUrlProvider : IATCMeetingWebMeetingUrlProvider
	{
		private readonly ATTaskQueueEx _queue = new ATTaskQueueEx();

		public Uri WebMeetingUrl { get; private set; }

		public event EventHandler OnWebMeetingUrlChanged;

		public ATCStaticWebMeetingUrlProvider(Uri initialUri = null)
		{
			WebMeetingUrl = initialUri;
		}

		public void SetWebMeetingUrl(Uri newUri)
		{
			// Null over null, or an equal Uri, changes nothing and raises no event.
			if ((newUri == null && WebMeetingUrl == null)
				|| (newUri != null && newUri.Equals(WebMeetingUrl)))
			{
				return;
			}

			WebMeetingUrl = newUri;
			_queue.EnqueueAction(() =>
				OnWebMeetingUrlChanged?.SaveInvoke(this, EventArgs.Empty));
		}
	}
}
