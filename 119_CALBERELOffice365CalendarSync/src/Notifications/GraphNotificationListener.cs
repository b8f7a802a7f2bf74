using System;
using System.Net;
using System.IO;
using System.Text;
using System.Threading;

using Newtonsoft.Json;

using CALBEREL.XPGraphAPILibrary.Subscriptions;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Office365.CalendarSync.Notifications
{
	/*
	 * New notifications from Microsoft appear to be POST requests to a notification endpoint.  See here:
	 * https://docs.microsoft.com/en-us/graph/api/resources/change-notifications-overview?view=graph-rest-1.0
	 * https://docs.microsoft.com/en-us/graph/webhooks
	 * 
	 * The Microsoft Graph API one interesting factor for the new POST notifications off of add/update/delete events to a subscribed data resource.  However, the actual POST encodes the ID and timestamp that was subscribed to.  In order to retrieve the corresponding data resource, we will need to then submit an API query to access the corresponding data set.
	 * 
	 * For example: https://docs.microsoft.com/en-us/graph/api/calendar-delta?view=graph-rest-1.0&tabs=csharp
	 * 
	 * For example: https://docs.microsoft.com/en-us/graph/use-the-api#:~:text=To%20get%20a%20collection%2C%20perform,this%20example%2C%20value%20is%20returned.
	 * 
	 * For example: GET /me/messages/?$select=sender,subject
	 * 
	 * 
	 * 
	 * POST /subscriptions
	 * Content-type: application/json
	 * 
	 * {
	 *  "changeType": "created,updated,deleted",
	 *  "notificationUrl": "https://webhook.azurewebsites.net/api/send/myNotifyClient",
	 *  "resource": "me/mailFolders('Inbox')/messages",
	 *  "expirationDateTime": "2016-11-20T18:23:45.9356913Z",
	 *  "clientState": "secretClientValue",
	 *  "latestSupportedTlsVersion": "v1_2",
	 * }
	 * 
	 * See https://docs.microsoft.com/en-us/graph/change-notifications-delivery-webhooks for getting started
	*/

	public class GraphNotificationListener : IDisposable
	{
		private readonly string		m_clientState;
		private readonly IATLog		m_logger;
		private readonly GraphSubscriptionSettings m_settings;

		private bool								m_disposed;
		private bool								m_active;
		private HttpListener						m_listener;
		private Thread								m_listenerThread;
		private Func<string, NotificationValue, bool>	m_fnEnqueueNotifications;
		private readonly object						m_lock = new object();

		public GraphNotificationListener(string a_clientState, GraphSubscriptionSettings a_settings, IATLog a_log)
		{
			m_logger = a_log;
			if (m_logger == null)
				m_logger = Log.Office365CalendarSync;

			m_clientState = a_clientState;
			m_settings = a_settings;
			m_fnEnqueueNotifications = null;
		}

		// IDisposable
		// .NET IDisposable            ... https://msdn.microsoft.com/de-de/library/fs2xkftw(v=vs.110).aspx
		// .NET Destructors            ... https://msdn.microsoft.com/de-de/library/0b97thtf.aspx
		// .NET Object.Finalize Method ... https://msdn.microsoft.com/en-us/library/system.object.finalize(v=vs.110).aspx
		// .NET GC.SuppressFinalize    ... https://msdn.microsoft.com/en-us/library/system.gc.suppressfinalize(v=vs.110).aspx
		#region IDisposable
		// unmanaged objects: which cause a leak, and must be disposed
		// -> we protect these with IDisposable
		private void dispose(bool a_disposing)
		{
			if (m_disposed)
				return;
			m_disposed = true;

			// Closing the listener here aborts the blocked GetContext, which ends the listener
			// thread through the 995 path.
			if (a_disposing)
			{
				m_active = false;
				m_fnEnqueueNotifications = null;
				closeListener();
			}
		} // dispose()

		public void Dispose()
		{
			// the user normally calls this finally to release the object
			dispose(true);
		}

		public void Close()
		{
			dispose(true);
		}

		#endregion

		public string ClientState
		{
			get { return m_clientState; }
		}

		public bool StartListener(Func<string, NotificationValue, bool> a_fnEnqueueNotifications)
		{
			if (m_disposed)          return false;

			m_fnEnqueueNotifications = a_fnEnqueueNotifications;
			if (m_fnEnqueueNotifications == null)
			{
				logger().WARNING(() => "StartListener()  fnEnqueueNotifications == null. shutting down...");
				return false;
			}

			// m_active is set before the thread starts, because the accept loop and the callback
			// wrapper both refuse work while it is false.
			m_active = true;

			if (!initializeListener())
			{
				logger().WARNING(() => "StartListener()  initializeListener failed. shutting down...");
				return false;
			}

			return startListenerThread(null);
		}

		/// <summary>
		/// Only clears the flag; the blocked accept loop keeps running until a request arrives or
		/// Dispose closes the listener.
		/// </summary>
		public bool SignalStop()
		{
			m_active = false;
			// at this point, we know what they want... (active == false)
			return true;
		}

		public bool WaitStop(int a_waitMilliSeconds)
		{
			if (m_disposed)     return false;

			var t = m_listenerThread;
			if (t == null)      return true;

			var nWait = a_waitMilliSeconds;
			// Waits shorter than 100 ms are raised to 100 ms, so a zero or negative value still
			// gives the thread a short chance to finish.
			if (nWait < 100)
			{
				nWait = 100;
			}

			try
			{
				return t.Join(nWait);
			}
			catch (Exception ex)
			{
				logger().ERROR(ex);
			}

			return false;
		}

		public bool Join(int a_milliSeconds)
		{
			var b = SignalStop();
			if (!b)             return b;
			b = WaitStop(a_milliSeconds);
			return b;
		}

		private bool callEnqueueNotificationSafe(string a_notificationId, NotificationValue a_graphNotification)
		{
			// Requests still being handled when the listener stops are dropped here instead of
			// reaching the callback.
			if (!m_active)                      return false;
			var fn = m_fnEnqueueNotifications;
			if (fn == null)
			{
				return false;
			}

			try
			{
				fn(a_notificationId, a_graphNotification);
				return true;
			}
			catch (Exception ex)
			{
				logger().ERROR(ex);
			}

			return false;
		}

		private bool initializeListener()
		{
			try
			{
				m_listener = new HttpListener();
			}
			catch (Exception ex)
			{
				logger().ERROR(ex);
				return false;
			}

			// The listener object is created before the support check and closed again when
			// HttpListener is not available on this system.
			if (!HttpListener.IsSupported)
			{
				logger().WARNING(ResX.Ids_Err_WebhookNotificationListener_NecessaryVersion);
				closeSafe(ref m_listener);
				return false;
			}

			addDefaultPrefixes();

			return true;
		}

		// Each time a client establishes a connection to listen to your application, it is
		//	our good practice to create a new thread
		//	so that the app can avoid blocking requests from your connected clients.

		//The listenThreadMain will be executed in a thread of its own. This way the main thread
		//	will not be blocked while waiting for a connection.
		private bool startListenerThread(object a_arg)
		{
			try
			{
				m_listenerThread = new Thread(listenThreadMain);
				m_listenerThread.IsBackground = true;

				m_listenerThread.Start();
				return true;
			}
			catch (Exception ex)
			{
				logger().ERROR(ex);
			}
			return false;
		}

		private void listenThreadMain(object a_arg)
		{
			if (!startListenerSafe())
			{
				logger().WARNING(() => "listenThreadMain()  startListenerSafe failed. shutting down...");
				return;
			}

			try
			{
				while (m_listener.IsListening)
				{
					// GetContext blocks until a request arrives, so a stop request is only seen
					// after the next request or when closing the listener aborts this call.
					HttpListenerContext context = m_listener.GetContext();
					ThreadPool.QueueUserWorkItem(
						(c) =>
						{
							handleIncomingRequest(c);
						}, context);

					// The context just taken is still handed to a worker before the loop leaves on
					// a stop request.
					if (!m_active)
						break;
				}
			}
			catch (HttpListenerException ex)
			{
				// Error 995 means the pending GetContext was aborted; with m_active false that is
				// the normal shutdown path and is logged as a warning only.
				if (!m_active && ex.ErrorCode == 995)
				{
					// disposing ...
					Log.Office365CalendarSync.WARNING(() => ResX.Ids_Err_WebhookNotificationListener_StopRequested(GetType().Name, ex));
				}
				else
				{
					Log.Office365CalendarSync.ERROR(ex);
					// STOP: 995 ~ The I/O operation has been aborted because of either a thread exit or an application request
				}
			}
			catch (Exception ex)
			{
				Log.Office365CalendarSync.ERROR(ex);
			}
		}

		private bool handleIncomingRequest(object c)
		{
			HttpListenerContext context = c as HttpListenerContext;
			if (context == null)          return false;

			try
			{
				// A request carrying validationToken in its query string is treated as the
				// subscription handshake and its body is not parsed as a notification.
				if (hasValidationToken(context, out string sValidationToken))
				{
					handleValidationToken(context, sValidationToken);
				}
				else
				{
					// The 202 is set before the body is read, so the service gets an accepted
					// answer even when parsing or the sync callback fails; failures are only
					// logged.
					context.Response.StatusCode = 202; // http status code: 2xx ~ Request successful
						//Status code 202: OK, and the request has been accepted for processing
					handleNotification(context.Request);
				}

				return true;
			}
			catch (Exception ex)
			{
				logger().ERROR(ex);
			}
			finally
			{
				// The context is closed on every path, which sends the response; leaving it open
				// would keep the caller waiting.
				closeSafe(ref context);
			}

			return false;
		}

		private void addDefaultPrefixes()
		{
			try
			{
				var ip = m_settings.ListenerIP;
				if (ip == "0.0.0.0" || string.IsNullOrEmpty(ip))
				{
					ip = "*";
				}
				string s = string.Format("http://{0}:{1}/", ip, m_settings.ListenerPort);
				m_listener.Prefixes.Add(s);
			}
			catch (Exception ex)
			{
				logger().ERROR(ex);
			}
		}

		private void handleNotification(HttpListenerRequest a_httpListenerRequest)
		{
			StreamReader rs = null;
			try
			{
				//Write the entire body
				// http://stackoverflow.com/questions/28339745/http-listener-why-is-inputstream-readtimeout-mscorlib-is-not-supported-to-be-u
				Encoding encoding = a_httpListenerRequest.ContentEncoding;
				rs = new StreamReader(a_httpListenerRequest.InputStream, encoding);
				var js = rs.ReadToEnd();

				// One POST may carry several notifications; each is checked on its own. A body
				// without a "value" array yields a null list, and the loop throws into the catch
				// below.
				foreach (var value in JsonConvert.DeserializeObject<Notification>(js).Values)
				{
					tryEnqueueCalendarNotification(value);
				}
			}
			catch (Exception ex)
			{
				logger().ERROR(ex);
			}
			finally
			{
				closeSafe(ref rs);
			}
		}

		private bool hasValidationToken(HttpListenerContext a_context, out string a_validationToken)
		{
			a_validationToken = "";

			//Validation Token
			try
			{
				var sa = a_context.Request.QueryString.AllKeys;
				foreach (var s in sa)
				{
					if (s == "validationToken")
					{
						a_validationToken = a_context.Request.QueryString.Get(s);
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				logger().ERROR(ex);
			}

			return false;
		}

		// https://msdn.microsoft.com/en-us/library/system.net.httplistenerresponse.aspx

		private bool handleValidationToken(HttpListenerContext a_context, string a_validationToken)
		{
			try
			{
				// return the validation token
				// http://developer.microsoft.com/en-us/graph/docs/concepts/webhooks#boot
				var a_buffer = System.Text.Encoding.UTF8.GetBytes(a_validationToken);
				a_context.Response.ContentLength64 = a_buffer.Length;
				a_context.Response.ContentType = "text/plain";
				a_context.Response.StatusCode = 200; // http status code: 2xx ~ Request successful
				a_context.Response.OutputStream.Write(a_buffer, 0, a_buffer.Length);
				return true;
			}
			catch (Exception ex)
			{
				logger().ERROR(ex);
			}

			return false;
		}

		private bool tryEnqueueCalendarNotification(NotificationValue a_notificationValue)
		{
			if (a_notificationValue == null)                            return false;

			// check client state
			if (string.IsNullOrEmpty(a_notificationValue.ClientState))
			{
				Log.Office365CalendarSync.WARNING(() => ResX.Ids_Err_WebhookNotificationListener_ClientStateMissing);
				return false;
			}

			// Only notifications whose clientState equals the secret given to the constructor
			// reach the callback; missing and mismatching values are logged and dropped.
			if (a_notificationValue.ClientState != m_clientState)
			{
				Log.Office365CalendarSync.WARNING(() => ResX.Ids_Err_WebhookNotificationListener_ClientStateInvalid(a_notificationValue.ClientState));
				return false;
			}

			var sSubscriptionId = a_notificationValue.SubscriptionId;
			if (sSubscriptionId == null)
				return false;

			Log.Office365CalendarSync.TRACE(() =>
			{
				var s = ResX.Ids_Log_WebhookNotificationListener_ReceivedNotification(sSubscriptionId);
				// Formatting the whole notification may throw; the trace then falls back to the
				// short message carrying only the subscription id.
				try { s = a_notificationValue.ToString(); }
				catch { }
				return s;
			});

			// The callback's result is ignored, so a notification that passed the checks counts as
			// handled even when the sync rejected it or threw.
			callEnqueueNotificationSafe(sSubscriptionId, a_notificationValue);
			return true;
		}

		private static void closeSafe(ref HttpListenerContext a_context)
		{
			// The caller's reference is cleared first, so a second call with the same variable
			// does nothing.
			var ctx = a_context;
			a_context = null;
			if (ctx == null)                    return;

			try
			{
				if (ctx.Request.InputStream != null)
				{
					ctx.Request.InputStream.Close();
				}
			}
			catch { }

			if (ctx.Response == null)            return;

			try
			{
				if (ctx.Response.OutputStream != null)
				{
					ctx.Response.OutputStream.Close();
				}
			}
			catch { }
			try
			{
				if (ctx.Response != null)
				{
					ctx.Response.Close();
				}
			}
			catch { }
		}

		private static void closeSafe(ref StreamReader a_reader)
		{
			var r = a_reader;
			a_reader = null;
			try { if (r != null) r.Close(); }
			catch { }
		}

		private static void closeSafe(ref HttpListener a_listener)
		{
			var l = a_listener;
			a_listener = null;
			try { if (l != null) l.Close(); }
			catch { }
		}

		private bool startListenerSafe()
		{
			// starts the listener on the prefix built from the subscription settings

			try
			{
				m_listener.Start();
				return true;
			}
			catch (Exception ex)
			{
				logger().ERROR(ex);
			}
			return false;
		}

		private void closeListener()
		{
			m_active = false;

			var l = m_listener;
			m_listener = null;
			closeSafe(ref l);
		}

		private IATLog logger()
		{
			return m_logger;
		}
	}
}
