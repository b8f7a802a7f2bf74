/*
 * Runs a session around a commander API client, with one background worker thread that reacts to
 * three wait handles: close, shutdown and queued messages. Callbacks such as
 * OnContactFieldsChanged and OnClientPropertiesChanged put messages into a WCFMessageList whose
 * event wakes the worker. The worker takes them off the list and dispatches them, passing contact
 * changes to ContactLibrary, and sends keep-alives when its waits time out. Public operations take
 * m_lock, read the current client and forward the call, turning a missing client or an exception
 * into negative codes. Create runs Startup before OpenConnection. Destroy signals close, joins the
 * worker and then closes the session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using CALBEREL.XPhone.Commander.Api;
using XpMessenger;

namespace XpMessenger
{
	class WCFSession
	{
		/// <summary>
		/// WAIT_CLOSE, WAIT_WCF_SHUTDOWN and WAIT_WCF_MESSAGE are the indexes of the handles in the
		/// array built in threadMain. WAIT_TIMEOUT replaces WaitHandle.WaitTimeout (258), and
		/// WAIT_FAILED marks a wait that threw.
		/// </summary>
		private const int WAIT_FAILED = -1;
		private const int WAIT_TIMEOUT = (-16);
		private const int WAIT_CLOSE = 0;
		private const int WAIT_WCF_SHUTDOWN = 1;
		private const int WAIT_WCF_MESSAGE = 2;

		/// <summary>
		/// A keep-alive is sent only when more than this many seconds have passed since the last
		/// recorded one.
		/// </summary>
		private const int TimeoutSecondsBetweenSendKeepAlive = 120;

        private readonly object m_lock = new object();
        private bool m_disposed = false;
		private bool m_bContinue = false;
		/// <summary>
		/// Wait timeout per loop pass, in milliseconds. Keep-alives are checked only when no handle
		/// is signaled within this time, so while idle they go out roughly 120 to 135 seconds
		/// apart.
		/// </summary>
		private int m_nTimeout = 15000;
		/// <summary>
		/// A manual-reset event stays set once signaled, so every later wait sees the close. The
		/// two auto-reset events below fire once per Set.
		/// </summary>
		private ManualResetEvent m_evClose = null;
		private AutoResetEvent m_evWCFMessage = null;
		private AutoResetEvent m_evWCFShutdown = null;
		private Thread m_thread = null;
		/// <summary>
		/// The queue that feeds the worker. initStart links its MessageEvent to m_evWCFMessage, so
		/// adding a message can wake the worker.
		/// </summary>
		private WCFMessageList m_messages = null;
        DateTime m_lastKeepAlive;
		private WCFCommanderApiClient m_commanderClient = null;

		/// <summary>
		/// Error codes returned by the contact and UI operations further down.
		/// </summary>
		public const int ErrorDisposed = -1001;
		public const int ErrorException = -1002;
		public const int ErrorDisconnected = -1003;


        /// <summary>
        /// Creates fresh events and a fresh queue for each start and always returns 0. m_bContinue
        /// stays false until the worker thread sets it, and Startup uses that to tell whether the
        /// thread is running.
        /// </summary>
        int initStart()
		{
			m_bContinue = false;
			m_evClose = new ManualResetEvent(false);
			m_evWCFMessage = new AutoResetEvent(false);
			m_evWCFShutdown = new AutoResetEvent(false);

			m_messages = new WCFMessageList();
			m_messages.MessageEvent = m_evWCFMessage;

			// GC.KeepAlive keeps this instance reachable up to this point. The same call recurs
			// throughout the class.
			System.GC.KeepAlive(this);
			return 0;
		}

		int startThread()
		{
			int result = initStart();
			if (result != 0)
				return result;

			// The instance goes in as the thread argument because the entry point is static. As a
			// background thread, it does not keep the process alive on exit.
			m_thread = new Thread(startThreadMain);
			m_thread.Name = "WCFSessionUpdaterThread";
			m_thread.SetApartmentState(ApartmentState.MTA);
			m_thread.IsBackground = true;
			m_thread.Start(this);

			return 0;
		}

		/// <summary>
		/// WaitAny returns the lowest index among the signaled handles, so close (index 0) wins
		/// when several are set together. Any exception becomes WAIT_FAILED, for example when
		/// cleanup has already closed a handle, and threadMain treats that as a reason to stop.
		/// </summary>
		int waitEvents(WaitHandle[] hEvents, int nTimeout)
        {
			int result;
			try
			{
				result = WaitHandle.WaitAny(hEvents, nTimeout);

				if (result == 258)
				{
					result = WAIT_TIMEOUT;
				}
			}
			catch (Exception)
			{
				result = WAIT_FAILED;
			}

			System.GC.KeepAlive(this);
			return result;
		}

        static void startThreadMain(object instance)
		{
			WCFSession session = instance as WCFSession;
			if (session != null)
			{
				session.threadMain();
			}
		}

		/// <summary>
		/// Runs the worker loop only if initStart created the events. A timeout leads to a
		/// keep-alive attempt, and a failed attempt ends the loop. A message batch that fails to
		/// dispatch ends it too. Shutdown, close and wait failure all break out.
		/// </summary>
		void threadMain()
        {
			if (m_evClose != null && m_evWCFMessage != null)
			{
				m_bContinue = true;

				WaitHandle[] hEvents = new WaitHandle[3];
				hEvents[0] = m_evClose;
				hEvents[1] = m_evWCFShutdown;
				hEvents[2] = m_evWCFMessage;

				DateTime dt = System.DateTime.Now;
				m_lastKeepAlive = dt;

                do
                {
                    int nWhich = waitEvents(hEvents, m_nTimeout);
                    if (nWhich == WAIT_TIMEOUT)
                    {
                        if (!onWaitTimeout())
                        {
                            m_bContinue = false;
                        }
                    }
                    else if (nWhich == WAIT_WCF_SHUTDOWN)
                    {
                        if (!m_disposed)
                        {
                            // onShutdown as written returns false, so this branch always reaches
                            // the stop below.
                            if (onShutdown())
                                continue;
                        }

                        m_bContinue = false;
                        break;
                    }
                    else if (nWhich == WAIT_WCF_MESSAGE)
                    {
                        if (!onSessionMessageEvent())
                        {
                            m_bContinue = false;
                            break;
                        }
                    }
                    else
                    {
                        if (nWhich == WAIT_CLOSE)
                        {
                            m_bContinue = false;
                        }
                        else
                        {
                            m_bContinue = false;
                        }

                        break;
                    }
                }
                while (m_bContinue);

                // Closes the events and the connection, then marks the session disposed so public
                // calls return early. Close may have run cleanup already; closeEvent and
                // CloseConnection swallow the exceptions a second run raises.
                cleanup();
				m_disposed = true;
			}
		}

		/// <summary>
		/// The steps run in a fixed order: signal close so the worker leaves its loop, wait up to
		/// nTimeout for it, then Close. Close runs even if the join timed out. The result is false
		/// only if one of these steps threw.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		static bool destroy(WCFSession session, int nTimeout)
        {
			if (session == null)
				return true;
			bool result;
			try
			{
				session.SignalClose();
				session.Join(nTimeout);
				session.Close();
				result = true;
			}
			catch (Exception ex)
			{
				result = false;
				WCFLogger.Log("WCFSession::destroy  exception {0}", ex.ToString());
			}
			return result;
		}

		/// <summary>
		/// Closes the client connection and notifies ContactLibrary. It always returns false, so
		/// the callers stop dispatching or looping.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool onShutdown()
		{
			CloseConnection();
			signalEvent(m_evWCFShutdown);

			System.GC.KeepAlive(this);

			ContactLibrary.SignalMessengerShutdown();
			System.GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Closes the three events before the client connection. Each step is tolerant of handles
		/// or a client that are already gone.
		/// </summary>
		void cleanup()
        {
			closeEvent(m_evWCFMessage);
			closeEvent(m_evWCFShutdown);
			closeEvent(m_evClose);
			CloseConnection();
		}

		/// <summary>
		/// Any exception is swallowed, including a null or already closed handle.
		/// </summary>
		static void closeEvent(EventWaitHandle signal)
        {
			try
			{
				signal.Close();
			}
			catch (Exception)
			{
			}
		}

        /// <summary>
        /// Returns the result of Set, or false if Set threw, for example on a closed handle.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
		static bool signalEvent(EventWaitHandle signal)
		{
			bool result;
			try
			{
				result = signal.Set();
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		bool signalWCFShutdown()
		{
			bool result = signalEvent(m_evWCFShutdown);
			System.GC.KeepAlive(this);
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		bool signalWCFMessage()
		{
			bool result = signalEvent(m_evWCFMessage);
			System.GC.KeepAlive(this);
			return result;
		}

		int signalMessengerShutdown()
		{
			int result = ContactLibrary.SignalMessengerShutdown();
			System.GC.KeepAlive(this);
			return result;
		}

        [return: MarshalAs(UnmanagedType.U1)]
		bool splitContacts(List<WCFContact> contactList, ref List<WCFContact> contactUpdates, ref List<WCFContact> contactMerges)
        {
			contactUpdates = null;
			contactMerges = null;
			if (contactList == null)
				return true;
			if (contactList.Count < 1)
			{
				System.GC.KeepAlive(this);
				return true;
			}

			List<WCFContact> updates = new List<WCFContact>();
			List<WCFContact> merges = new List<WCFContact>();

			WCFContact wcfc;
			foreach(var contact in contactList)
			{
				wcfc = contact;
				if (wcfc != null)
				{
					switch (wcfc.ContactType)
					{
						case WCFContactType.ctLocal:
						case WCFContactType.ctAdhoc:
							merges.Add(wcfc);
							break;
						default:
							updates.Add(wcfc);
							break;
					}
				}
			}
			if (0 < updates.Count)
			{
				contactUpdates = updates;
			}
			if (0 < merges.Count)
			{
				contactMerges = merges;
			}

			System.GC.KeepAlive(this);
			return true;
		}


		/// <summary>
		/// Sends a KeepAlive message to the commander.
		/// </summary>
		/// <returns>Returns 0 on success. Otherwise a negative number is returned, which represents an error code.</returns>
		int sendKeepAlive()
		{
			// Returns 0 without sending while 120 seconds or fewer have passed. For example, 119 s
			// since the last send skips and 121 s sends.
			int result = 0;
            DateTime dtNow = DateTime.Now;
			TimeSpan ts = dtNow - m_lastKeepAlive;
			if (ts.TotalSeconds <= TimeoutSecondsBetweenSendKeepAlive)
            {
                System.GC.KeepAlive(this);
                return 0;
            }

            //Save time of this keep-alive call
            m_lastKeepAlive = dtNow;


            WCFCommanderApiClient cli;
            lock (m_lock)
            {
                cli = m_commanderClient;
            }
            if (cli == null)
            {
                System.GC.KeepAlive(this);
                // With no client, -1 goes back to onWaitTimeout, and that ends the worker loop.
                return -1;
            }

			if (!s_bTest_RestartWCFConnectionConducted)
			{
				s_bTest_RestartWCFConnectionConducted = true;
			}

			try
			{
				result = cli.KeepAlive();
			}
			catch (System.AggregateException)
			{
				// -11 is returned for an AggregateException and -12 for any other exception, so
				// the log shows which kind of failure occurred.
				result = -11;
			}
			catch (Exception)
			{
				result = -12;
			}
			if (result == 0)
			{
				WCFLogger.Log("WCFSession::sendKeepAlive() successfull {0}", 0);
			}
			else
			{
				WCFLogger.Log("WCFSession::sendKeepAlive() failed {0}", result);
			}

			System.GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Returns false when the session is disposed or stopping. Otherwise it returns true only
		/// if sendKeepAlive returned 0, so any keep-alive error code stops the worker.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool onWaitTimeout()
		{
			if (m_disposed)
				return false;
			if (!m_bContinue)
				return false;

			bool bResult;
			int result = sendKeepAlive();
			if (result == 0)
			{
				bResult = true;
			}
			else
			{
				WCFLogger.Log("WCFSession::onWaitTimeout() sendKeepAlive() failed {0}", result);
				bResult = false;
			}

			System.GC.KeepAlive(this);
			return bResult;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		bool onSessionMessageEvent()
        {
			WCFMessageList msgList = m_messages;
            if (msgList == null)
                return true;

			var msgs = msgList.PopMessages();
            return dispatchMessages(msgs);
        }

		[return: MarshalAs(UnmanagedType.U1)]
		bool onSessionShutdownEvent()
		{
			if (m_disposed)
				return false;

			return onShutdown();
		}


		/// <summary>
		/// Stops at the first message whose handler returns false, and the rest of that batch is
		/// not dispatched. A null or empty batch counts as success.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool dispatchMessages(List<WCFMessage> messages)
		{
			if (messages == null)
				return true;
			if (messages.Count < 1)
			{
				System.GC.KeepAlive(this);
				return true;
			}

			bool bResult = false;
			foreach (var message in messages)
			{
				bResult = dispatchMessage(message);
				if (!bResult)
					break;
			}

			return bResult;
		}

        [return: MarshalAs(UnmanagedType.U1)]
        bool dispatchMessage(WCFMessage message)
        {
            if (message == null)
                return true;

			bool result;
			WCFMessageType type = message.MessageType;
			switch (type)
			{
				case WCFMessageType.Contact:
				case WCFMessageType.ContactList:
					result = onContactEvent(message);
                    break;

                case WCFMessageType.PropertiesChanged:
                    result = onClientPropertiesChangedEvent(message);
                    break;

                case WCFMessageType.Shutdown:
                    if (!m_disposed)
						onShutdown();
					result = false;
					break;

				case WCFMessageType.WCFRestartRequired:
					onWCFClientRestartRequiredEvent();
					result = true;
					break;

				case WCFMessageType.NOP:
				default:
					result = true;
					break;
			}
			return result;
		}

		/// <summary>
		/// A contact list, when present, takes precedence over the single contact, which is
		/// otherwise wrapped in a one-item list. Each call hands ContactLibrary one update list and
		/// one merge list, and it always returns true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool onContactEvent(WCFMessage msg)
		{
			if (msg == null)
				return true;
			List<WCFContact> clist = null;
			WCFContact wcfc = msg.Contact;
            List<WCFContact> cl = msg.ContactList;
			if (cl == null)
			{
				if (wcfc == null)
				{
					System.GC.KeepAlive(this);
					return true;
                }
				clist = new List<WCFContact>();
				clist.Add(wcfc);
			}
			else
			{
				clist = cl;
			}
			if (clist.Count < 1)
			{
				System.GC.KeepAlive(this);
				return true;
			}

			List<WCFContact> updates = null;
			List<WCFContact> merges = null;
			splitContacts(clist, ref updates, ref merges);
			ContactLibrary.ContactEvent(updates,merges);
			System.GC.KeepAlive(this);
			return true;
		}


        /// <summary>
        /// Only FeatureFlags changes are acted on. The flag fetch is queued to the thread pool so
        /// the worker thread does not wait on the remote call.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
		bool onClientPropertiesChangedEvent(WCFMessage msg)
        {
            if (msg == null)
                return true;

            WCFCommanderApiClient cli;
            WCFClientPropertyType cpt = msg.ClientPropertyType;
            switch (cpt)
            {
                case WCFClientPropertyType.FeatureFlags:
                    cli = m_commanderClient;
                    if (cli == null)
                        return true;
                    try
                    {
                        callGetClientFeatureFlagsAsync(cli);
                    }
                    catch(Exception)
                    { }
                    break;
                default:
                    System.GC.KeepAlive(this);
                    return true;
            }

            return true;
        }

		/// <summary>
		/// Runs on the worker thread when it dispatches a restart message. The client is swapped
		/// under m_lock so public operations never see a half-replaced client. If Create throws,
		/// the client stays null, and the next keep-alive returns -1, which ends the worker loop.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool onWCFClientRestartRequiredEvent()
		{
			WCFCommanderApiClient cliRecreateRequired;
			// The old client is detached from this session before it is closed, so it cannot
			// report back into it. The new client is linked to this session, as in OpenConnection.
			lock (m_lock)
			{
				cliRecreateRequired = m_commanderClient;
				m_commanderClient = null;

				if (cliRecreateRequired != null)
				{
					cliRecreateRequired.Session = null;
					cliRecreateRequired.Close();
				}

				try
				{
					m_commanderClient = WCFCommanderApiClient.Create();
					if (m_commanderClient != null)
						m_commanderClient.Session = this;
				}
				catch (Exception ex)
				{
					m_commanderClient = null;
					WCFLogger.Log(ex);
				}
				System.GC.KeepAlive(this);
			}
			return true;
		}

		/// <summary>
		/// Queues the restart request with AddFront and leaves the reconnect to the worker thread.
		/// It returns false if there is no queue or AddFront refuses the message.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool signalWCFRestartRequired()
        {
			WCFMessageList msgList = m_messages;
			if (msgList == null)
				return false;

			if (msgList.AddFront(new WCFMessage(WCFMessageType.WCFRestartRequired)))
			{
				System.GC.KeepAlive(this);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns 0 once the work item is queued, -1 for a null client and -2 if queueing threw.
		/// </summary>
		int callGetClientFeatureFlagsAsync(WCFCommanderApiClient cli)
		{
			if (cli == null)
				return -1;

			int nResult = -1;
			try
			{
                ThreadPool.QueueUserWorkItem(threadGetClientFeatureFlags, cli);
				nResult = 0;
			}
			catch (Exception ex)
			{
                nResult = -2;
				LogEx(ex);
			}

			System.GC.KeepAlive(this);
			return nResult;
		}

		/// <summary>
		/// Runs on a thread-pool thread. Exceptions from the fetch are swallowed, since nothing
		/// waits on the result.
		/// </summary>
		static void threadGetClientFeatureFlags(object objChannel)
        {
			if (objChannel == null)
				return;

            var cli = objChannel as WCFCommanderApiClient;
            if (cli != null)
            {
                try
                {
                    cli.GetFeatureFlagsAsync();
                }
                catch(Exception)
                { }
			}
		}

        public WCFSession() :
		    base()
		{ }


        /// <summary>
        /// Clears the caller's reference before closing, and detaches the session so the closing
        /// client cannot call back into it.
        /// </summary>
        public static void Close(ref WCFCommanderApiClient commanderClient)
        {
			var cli = commanderClient;

			commanderClient = null;
            if (cli != null)
            {
                cli.Session = null;
                cli.Close();
            }
		}

		/// <summary>
		/// Checks m_disposed twice: once without the lock as a fast path and again under it, so
		/// only one caller runs the shutdown. The worker then wakes on the close event, or fails
		/// its wait if cleanup already closed the handles; either way its loop ends.
		/// </summary>
		public void Close()
		{
			if (!m_disposed)
			{
				lock (m_lock)
				{
					if (!m_disposed)
					{
						m_disposed = true;
						m_bContinue = false;
						signalEvent(m_evClose);
						cleanup();
					}
				}
			}
		}

		/// <summary>
		/// A disposed flag seen without the lock is final, since nothing resets it. Otherwise the
		/// flag is read again under m_lock.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsClosed()
		{
            if (m_disposed)
                return true;

			lock (m_lock)
			{
				System.GC.KeepAlive(this);
				return (m_disposed);
			}
		}

		/// <summary>
		/// Only signals the worker and does not clean up. That is left to the worker thread or to
		/// Close. It returns false if the session is already disposed or was never started.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool SignalClose()
		{
			if (m_disposed)
				return false;

			ManualResetEvent closeSignal = m_evClose;
			if (closeSignal == null)
				return false;

			m_bContinue = false;
			bool bResult = signalEvent(closeSignal);
			System.GC.KeepAlive(this);
			return bResult;
		}

		/// <summary>
		/// Returns true if the session is disposed, no thread was started, or the thread ended
		/// within nTimeout. It returns false on timeout or exception.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Join(int nTimeout)
        {
			if (m_disposed)
				return true;

            Thread thread;
            lock(m_lock)
            {
                thread = m_thread;
            }
			if (thread == null)
			{
				System.GC.KeepAlive(this);
				return true;
			}

            bool bResult;
			try
			{
				bResult = thread.Join(nTimeout);
				if (bResult)
					return true;
			}
			catch (Exception ex)
			{
				bResult = false;
				WCFLogger.Log("WCFSession::Join  exception {0}", ex.ToString());
			}

			System.GC.KeepAlive(this);
			return bResult;
		}

        /// <summary>
        /// With nMillisec &gt; 0 it sleeps and then reports m_bContinue. That flag is true only if
        /// the worker reached its loop and has not stopped. With 0 or less, it reports success as
        /// soon as the thread is started.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
		public bool Startup(int nMillisec)
        {
			bool bResult = false;
			try
			{
				int result = startThread();
				if (result == 0)
				{
					if (nMillisec > 0)
					{
						Thread.Sleep(nMillisec);
						bResult = m_bContinue;
					}
					else
						bResult = true;
				}
				else
				{
					WCFLogger.Log("WCFSession::Startup startThread({0}) failed", result);
				}
			}
			catch (Exception ex)
			{
				bResult = false;
				WCFLogger.Log("WCFSession::Startup exception {0}", ex.ToString());
			}

			System.GC.KeepAlive(this);
			return bResult;
		}


        /// <summary>
        /// Queues the contact for the worker instead of handling it on the caller's thread.
        /// Contacts that arrive after disposal are dropped.
        /// </summary>
        public void OnContactFieldsChanged(WCFContact wcfc)
        {
			if (wcfc != null)
            {
				if (!m_disposed)
				{
					WCFMessageList messages;
					lock (m_lock)
					{
						if (!m_disposed)
						{
							messages = m_messages;
						}
						else
							messages = null;
					}
					if (messages != null)
					{
						try
						{
							messages.Add(wcfc);
						}
						catch (Exception ex)
						{
							LogEx(ex);
						}
					}

					System.GC.KeepAlive(this);
				}
            }
        }

		/// <summary>
		/// Prefers to queue a shutdown for the worker. If there is no queue or queueing throws, it
		/// runs onShutdown directly. The lock is reentrant, so CloseConnection inside onShutdown
		/// can take m_lock again.
		/// </summary>
		public void OnConnectionShutdown()
        {
			if (!m_disposed)
			{
				lock (m_lock)
                {
					if (!m_disposed)
					{
                        bool bResult;
                        var messages = m_messages;
						if (messages != null)
						{
							try
							{
								messages.AddShutdown();
								bResult = true;
							}
							catch (Exception)
							{
								bResult = false;
							}
							if (!bResult)
								onShutdown();
						}
						else
							onShutdown();
					}
				}
			}
		}


		/// <summary>
		/// Unknown property types and calls made after disposal are dropped. Failures while
		/// queueing are ignored.
		/// </summary>
		public void OnClientPropertiesChanged(WCFClientPropertyType cpt)
        {
			if (!m_disposed)
			{
				WCFMessageList messages;
				lock (m_lock)
				{
					if ((!m_disposed) && (cpt != WCFClientPropertyType.Unknown))
					{
						messages = m_messages;
					}
					else
						messages = null;
				}
				if (messages != null)
				{
					try
					{
						messages.AddPropertiesChanged(cpt);
					}
					catch (Exception)
					{
					}

					System.GC.KeepAlive(this);
				}
			}
		}


        static bool s_bTest_RestartWCFConnectionConducted = false;


		/// <summary>
		/// Startup blocks the caller for 2 seconds to confirm that the worker runs. With bOpen
		/// false, the running session is returned with no client. Any failure destroys the session
		/// and returns null.
		/// </summary>
		public static WCFSession Create([MarshalAs(UnmanagedType.U1)] bool bOpen)
        {
			var session = new WCFSession();

			if (!session.Startup(2000))
			{
				WCFLogger.Log("session.Startup(2000) failed.");

				destroy(session, 2000);
				return null;
			}

			if (!bOpen)
				return session;

            if (!session.OpenConnection(false))
            {
				WCFLogger.Log("session.OpenConnection() failed.");

				destroy(session, 2000);
				return null;
			}

			return session;
		}


		/// <summary>
		/// Always returns true. It gives the worker up to 4 seconds to exit before closing.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool Destroy(WCFSession session)
        {
			if (session == null)
				return true;
			destroy(session, 4000);
			return true;
		}



        [return: MarshalAs(UnmanagedType.U1)]
		public bool OpenConnection()
        {
			return OpenConnection(false);
		}

		/// <summary>
		/// Keeps a client that is still connected. A disconnected client is an error unless bReopen
		/// is set, in which case it is detached, closed and replaced. If Create returns null,
		/// m_commanderClient ends up null and the result is false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool OpenConnection([MarshalAs(UnmanagedType.U1)] bool bReopen)
		{
            bool bResult;
			lock (m_lock)
			{
				var cli = m_commanderClient;
				if (cli != null)
				{
					if (cli.IsConnected())
                    {
						System.GC.KeepAlive(this);
						return true;
					}
					if (!bReopen)
					{
						WCFLogger.Log(WCFLogLevel.Error, "WCFApiClient not connected.");

						System.GC.KeepAlive(this);
						return false;
					}
				}

                m_commanderClient = null;
                if (cli != null)
                {
                    cli.Session = null;
                    cli.Close();
                }
                try
                {
                    cli = WCFCommanderApiClient.Create();
                    m_commanderClient = cli;
                    if (cli == null)
                    {
                        WCFLogger.Log(WCFLogLevel.Error, "WCFApiClient::Create() failed.");

                        System.GC.KeepAlive(this);
                        return false;
                    }
                    cli.Session = this;
                    bResult = true;
                }
                catch (Exception ex)
                {
                    bResult = false;
                    m_commanderClient = null;
                    WCFLogger.Log(ex);
                }

                System.GC.KeepAlive(this);
			}
			return bResult;
		}

        /// <summary>
        /// Always returns true. Exceptions from detaching or closing are swallowed, including the
        /// case where no client is set.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
		public bool CloseConnection()
        {
			lock (m_lock)
			{
				var cli = m_commanderClient;
				m_commanderClient = null;
                try
                {
                    cli.Session = null;
                    cli.Close();
				}
				catch(Exception)
				{ }
				System.GC.KeepAlive(this);
			}
			return true;
		}

		/// <summary>
		/// Reports false when the session is disposed, has no client, or the client's check throws.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsConnected()
		{
            if (m_disposed)
				return false;

			bool bResult;
			lock (m_lock)
			{
				if (m_disposed)
					return false;

				var cli = m_commanderClient;
				if (cli == null)
				{
					System.GC.KeepAlive(this);
					return false;
				}

				try
				{
					bResult = cli.IsConnected();
				}
				catch (Exception ex)
				{
					bResult = false;
					WCFLogger.Log("WCFSession::IsConnected  exception {0}", ex.ToString());
				}

				System.GC.KeepAlive(this);
			}
			return bResult;
		}

		/// <summary>
		/// Returns -1 when disposed, when sNumber is null or when there is no client, and -2 if the
		/// call throws. Disposal found only under the lock returns 0. The lock is held across the
		/// remote call, so calls are serialized with connection changes.
		/// </summary>
		public int MakeCall(string sNumber)
        {
			if (m_disposed)
				return -1;

			if (sNumber == null)
            {
				System.GC.KeepAlive(this);
				return -1;
			}

			int nResult;
			lock (m_lock)
			{
				if (m_disposed)
					return 0;

				var cli = m_commanderClient;
				if (cli == null)
				{
					System.GC.KeepAlive(this);
					return -1;
				}

                try
                {
                    nResult = cli.MakeCall(sNumber);
                }
                catch (Exception)
                {
                    nResult = -2;
                }

                System.GC.KeepAlive(this);
			}
			return nResult;
		}

		/// <summary>
		/// Uses the same return codes and locking as MakeCall, but forwards to the client's
		/// asynchronous variant.
		/// </summary>
		public int MakeCallAsync(string sNumber)
		{
			if (m_disposed)
				return -1;

			if (sNumber == null)
			{
				System.GC.KeepAlive(this);
				return -1;
			}

			int result;
			lock (m_lock)
			{
				if (m_disposed)
					return 0;

				var cli = m_commanderClient;
				if (cli == null)
				{
					System.GC.KeepAlive(this);
					return -1;
				}

				try
				{
					result = cli.MakeCallAsync(sNumber);
				}
				catch (Exception)
				{
					result = -2;
				}

				System.GC.KeepAlive(this);
			}
			return result;
		}


        /// <summary>
        /// Returns ErrorDisposed, ErrorDisconnected or ErrorException. Otherwise it returns the
        /// client's own result for removing the given ids.
        /// </summary>
        public int RemoveContacts(List<string> refIds)
        {
			if (m_disposed)
				return ErrorDisposed;

			int result;
			lock (m_lock)
			{
				if (m_disposed)
					return ErrorDisposed;

				var cli = m_commanderClient;
				if (cli == null)
				{
					System.GC.KeepAlive(this);
					return ErrorDisconnected;
				}

                try
                {
                    result = cli.RemoveContacts(refIds);
                }
                catch (Exception ex)
                {
                    result = ErrorException;
                    WCFLogger.Log("WCFSession::RemoveContacts(ids) exception {0}", ex.ToString());
                }

                System.GC.KeepAlive(this);
			}
			return result;
		}

		/// <summary>
		/// Follows the same error mapping as the overload above, but calls the client's
		/// parameterless RemoveContacts.
		/// </summary>
		public int RemoveContacts()
        {
			if (m_disposed)
				return ErrorDisposed;

			int result;
			lock (m_lock)
			{
				if (m_disposed)
					return ErrorDisposed;

				var cli = m_commanderClient;
				if (cli == null)
				{
					System.GC.KeepAlive(this);
					return ErrorDisconnected;
				}

                try
                {
                    result = cli.RemoveContacts();
                }
                catch (Exception ex)
                {
                    result = ErrorException;
                    WCFLogger.Log("WCFSession::RemoveContacts  exception {0}", ex.ToString());
                }

                System.GC.KeepAlive(this);
			}
			return result;
		}

		/// <summary>
		/// Returns null when disposed, when there is no client, when the call throws, or when the
		/// client returns null. Each of the last three cases is logged first.
		/// </summary>
		public WCFContact AddContact(string refId, int nIdType, int nFlags)
        {
			if (m_disposed)
				return null;

			WCFContact wcfc;
			lock (m_lock)
			{
				if (m_disposed)
					return null;

				var cli = m_commanderClient;
				if (cli == null)
				{
					var strId = ((refId == null) ? "id==null" : refId);
					WCFLogger.Log(WCFLogLevel.Error, "(WCFSession) WCFCommanderApiClient == null. Unable to continue.", strId);
					System.GC.KeepAlive(this);
					return null;
				}

                try
                {
                    wcfc = cli.AddContact(refId, nIdType, nFlags);
                    string strId;
                    if (wcfc == null)
                    {
                        strId = ((refId == null) ? "no id" : refId);
                        WCFLogger.Log(WCFLogLevel.Warning, "(WCFSession) WCFCommanderApiClient.AddContact({0}) result == null.", strId);
                    }
                    System.GC.KeepAlive(this);
                }
                catch (Exception ex)
                {
                    WCFLogger.Log(ex);
                    System.GC.KeepAlive(this);
                    return null;
                }
			}
			return wcfc;
		}

		/// <summary>
		/// Forwards the address list and mode to the client and maps failures to the shared error
		/// codes.
		/// </summary>
		public int ShowContacts(
            List<WCFAddressData> refIds,
            int nMode,
            string refOptions)
		{
			if (m_disposed)
				return ErrorDisposed;

			int result;
			lock (m_lock)
			{
				if (m_disposed)
					return ErrorDisposed;

				var cli = m_commanderClient;
				if (cli == null)
				{
					System.GC.KeepAlive(this);
					return ErrorDisconnected;
				}
				try
				{
					result = cli.ShowContacts(refIds, nMode);
				}
				catch (Exception ex)
				{
					result = ErrorException;
					WCFLogger.Log("WCFSession::ShowContacts exception {0}", ex.ToString());
				}
				System.GC.KeepAlive(this);
			}
			return result;
		}

		/// <summary>
		/// Starts the session through the client's asynchronous call and returns its code, or one
		/// of the shared error codes.
		/// </summary>
		public int StartIMSession(
            List<WCFAddressData> refIds,
            string refOptions)
		{
			if (m_disposed)
				return ErrorDisposed;

			int result;
			lock (m_lock)
			{
				if (m_disposed)
					return ErrorDisposed;

				var cli = m_commanderClient;
				if (cli == null)
				{
					System.GC.KeepAlive(this);
					return ErrorDisconnected;
				}

				try
				{
                    result = cli.StartIMSessionAsync(refIds);
				}
				catch (Exception ex)
				{
					result = ErrorException;
					WCFLogger.Log("WCFSession::StartIMSession exception {0}", ex.ToString());
				}

				System.GC.KeepAlive(this);
			}
			return result;
		}

		/// <summary>
		/// Forwards to NewConversationAsync under the lock, with the same disposed, no-client and
		/// exception codes.
		/// </summary>
		public int NewConversation(List<WCFAddressData> refIds)
        {
			if (m_disposed)
				return ErrorDisposed;

			int result;
			lock (m_lock)
			{
				if (m_disposed)
					return ErrorDisposed;

				var cli = m_commanderClient;
				if (cli == null)
				{
					System.GC.KeepAlive(this);
					return ErrorDisconnected;
				}

                try
                {
                    result = cli.NewConversationAsync(refIds);
                }
                catch (Exception ex)
                {
                    result = ErrorException;
                    WCFLogger.Log("WCFSession::NewConversation exception {0}", ex.ToString());
                }

                System.GC.KeepAlive(this);
			}
			return result;
		}

		/// <summary>
		/// Opens the requested UI element through the client and maps failures to the shared error
		/// codes.
		/// </summary>
		public int OpenUIAutomation(CommanderUIElements uiElem, string args)
        {
			if (m_disposed)
				return ErrorDisposed;

			int result;
			lock (m_lock)
			{
				if (m_disposed)
					return ErrorDisposed;

				var cli = m_commanderClient;
				if (cli == null)
				{
					System.GC.KeepAlive(this);
					return ErrorDisconnected;
				}

				try
				{
                    result = cli.OpenUIAutomationAsync(uiElem, args);
				}
				catch (Exception ex)
				{
					result = ErrorException;
					WCFLogger.Log("WCFSession::OpenUIAutomation exception {0}", ex.ToString());
				}

				System.GC.KeepAlive(this);
			}
			return result;
		}

		/// <summary>
		/// Routes through OpenUIAutomation with ActivateMainWindow, passing the arguments
		/// unchanged.
		/// </summary>
		public int OpenUIDialOrSearch(string args)
		{
			return OpenUIAutomation(CommanderUIElements.ActivateMainWindow, args);
		}

        /// <summary>
        /// Logs at error level with a fixed prefix. A null exception writes nothing.
        /// </summary>
        public static void LogEx(Exception ex)
        {
			if (ex != null)
            {
				var strMsg = string.Format("WCFSession: {0}", ex.ToString());
				WCFLogger.Log(WCFLogLevel.Error, strMsg);
            }
        }

        /// <summary>
        /// Static entry for requesting a client restart. It returns false for a null instance or
        /// when the request could not be queued.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool SignalWCFRestartRequired(WCFSession instance)
        {
			if (instance != null)
				return instance.signalWCFRestartRequired();
			return false;
		}

    }
}
