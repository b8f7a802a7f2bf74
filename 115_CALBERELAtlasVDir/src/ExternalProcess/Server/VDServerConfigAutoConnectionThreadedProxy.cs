/*
 * Abstract proxy that runs a background monitor thread. The thread calls OnMonitorStartup, then
 * waits on a connection-monitor event object with the check interval as timeout and calls
 * OnMonitorTask or OnMonitorTimeout. It stops when close is signalled, a hook returns false or the
 * object is disposed. StartMonitor starts the thread; Dispose and Close mark the object disposed
 * under m_lock, signal close and dispose the events. Suspend and resume only flip m_monitorActive,
 * which the wait loop does not consult.
 */
using System;
using System.Threading;

using CALBEREL.Atlas.ExternalProcess;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
	public abstract class VDServerConfigAutoConnectionThreadedProxy : VDServerConfigAutoConnectionProxyBase
	{
		public const string LogClass = "VDServerConfigAutoConnectionThreadedProxy";
		#region Constants
		//default connection check after 60s
		protected const int DefaultCheckTimeInMs = 60 * 1000;
		#endregion

		#region Members
		protected readonly int m_checkTimeInMs;
		protected readonly int m_checkTimeWhileErrorStateInMs;
		readonly ATWcfConnectionMonitorEvents m_events = new ATWcfConnectionMonitorEvents();
		protected bool m_monitorActive = false;
		Thread m_thread = null;
		#endregion

		public abstract bool IsMonitoringActive { get; set; }

		#region Error Codes
		public int ErrorDisposed = - 10001;
		public int ErrorException = - 10002;
		#endregion

		#region Constructor
		protected VDServerConfigAutoConnectionThreadedProxy(IATLog a_logger, int a_checkTimeInMs)
			: base(a_logger)
		{
			// The interval is the wait timeout of the monitor loop, so it sets how long the thread
			// waits between OnMonitorTimeout calls.
			m_checkTimeInMs = a_checkTimeInMs;
		}
		protected VDServerConfigAutoConnectionThreadedProxy(IATLog a_logger)
			: base(a_logger)
		{
			m_checkTimeInMs = DefaultCheckTimeInMs;
		}
		#endregion

		#region Methods
		#region Open/ Close

		public virtual void Dispose()
		{
			DisposeMonitorSafe(true);
		}
		public void Close()
		{
			this.Dispose();
		}
		#endregion
		public bool IsDisposedSynchronized()
		{
			// Fast path on the volatile flag; otherwise the lock makes the caller wait for a
			// Dispose already in progress.
			if (this.m_disposed)
			{
				return true;
			}
			lock (m_lock)
			{
				return m_disposed;
			}
		}
		public bool IfNotDisposedSynchronized(Action a_evalFunc)
		{
			// The action runs under the lock, so Dispose cannot interleave with it. Returns true
			// without running it when already disposed; exceptions from the action are swallowed.
			lock (m_lock)
			{
				if (this.m_disposed)
				{
					return true;
				}
				Action action = a_evalFunc;
				if (action != null)
				{
					try
					{
						action();
					}
					catch { }
				}
				return false;
			}
		}
		public Exception LastException { get; private set; }
		public DateTime LastCheckTime { get; private set; }
		public virtual bool StartMonitor()
		{
			lock (m_lock)
			{
				m_monitorActive = true;
				// StartupMonitor returns 0 on success, -1 when already disposed, or
				// ErrorException.
				int rcode = StartupMonitor();
				if (0 == rcode)
				{
					return true;
				}
			}
			return false;
		}
		public bool ResumeMonitor()
		{
			lock (m_lock)
			{
				if (this.m_disposed)
				{
					return false;
				}
				return ResumeMonitoring();
			}
		}
		public bool SuspendMonitor()
		{
			lock (m_lock)
			{
				if (this.m_disposed)
				{
					return false;
				}
				return SuspendMonitoring();
			}
		}
		public bool IsMonitorSuspended()
		{
			lock (m_lock)
			{
				return (!m_monitorActive);
			}

		}
		public bool MonitorActive
		{
			get
			{
				lock (m_lock)
				{
					return m_monitorActive;
				}
			}
			set
			{
				lock (m_lock)
				{
					m_monitorActive = value;
				}
				// Resume and Suspend take the lock again and set the same flag; when disposed they
				// return false, but the flag has already been written.
				if (value)
				{
					ResumeMonitor();
					return;
				}
				SuspendMonitor();
			}
		}
		public bool IsMonitorAlive()
		{
			try
			{
				// Local copy because ShutdownMonitor may set m_thread to null concurrently.
				Thread thread = m_thread;
				if (null == thread)
				{
					return false;
				}
				return thread.IsAlive;
			}
			catch (Exception ex)
			{
				Logger.WARNING(ex, null, ATLogLevel.Warning);
			}
			return false;
		}
		#endregion

		protected void DisposeMonitorSafe(bool a_disposing)
		{
			// Double-checked: the unlocked read skips the lock on repeat calls, and the locked
			// read makes sure only one caller closes the monitor.
			if (m_disposed)
			{
				return;
			}
			lock (m_lock)
			{
				if (this.m_disposed)
				{
					return;
				}
				m_disposed = true;
				m_monitorActive = false;

				this.CloseMonitorSafe();
			}
		}

		protected void CloseMonitorSafe()
		{
			m_monitorActive = false;

			// Close is signalled before the events are disposed, so a waiting monitor thread wakes
			// with code 0 and leaves its loop.
			this.SignalCloseSafe();

			this.CloseEventsSave();
		}
		protected void SignalCloseSafe()
		{
			try
			{
				ATWcfConnectionMonitorEvents events = m_events;
				if (null != events)
				{
					events.SignalClose();
				}
			}
			catch
			{
			}
		}
		protected void CloseEventsSave()
		{
			try
			{
				ATWcfConnectionMonitorEvents events = m_events;
				if (null != events)
				{
					events.Dispose();
				}
			}
			catch { }
		}
		void initMonitorIfNecessary()
		{
		}
		protected bool SuspendMonitoring()
		{
			try
			{
				m_monitorActive = false;
				return true;
			}
			catch (Exception ex)
			{
				Logger.ERROR(ex);
			}
			return false;
		}
		protected bool ResumeMonitoring()
		{
			try
			{
				m_monitorActive = true;
				return true;
			}
			catch (Exception ex)
			{
				Logger.ERROR(ex);
			}
			return false;
		}

		void closeMonitor()
		{
			CloseMonitorSafe();
		}
		#region Monitor Thread/ Process handling
		protected int StartupMonitor()
		{
			if (this.m_disposed)
			{
				return -1;
			}
			int rcode = 0;
			try
			{
				initMonitorIfNecessary();
			}
			catch (Exception ex)
			{
				rcode = ErrorException;
				Logger.ERROR(ex);
			}
			if (0 != rcode)
			{
				return rcode;
			}
			m_thread = new Thread(this.threadMain);
			// Background thread, so a running monitor does not keep the process alive.
			m_thread.SetApartmentState(ApartmentState.MTA);
			m_thread.IsBackground = true;
			m_thread.Start();
			return rcode;
		}

		protected int ShutdownMonitor()
		{
			// Setting the flag without signalling close means Join can wait up to one check
			// interval: the next timeout hook sees m_disposed, returns false and ends the loop.
			m_disposed = true;
			Thread th = m_thread;
			m_thread = null;
			if (null != th)
			{
				try
				{
					th.Join();
				}
				catch
				{
				}
			}
			this.closeMonitor();
			return 0;
		}

		void threadMain()
		{
			try
			{
				threadMainImpl();
			}
			catch (ThreadAbortException)
			{
				// ResetAbort stops the abort from being raised again at the end of this handler.
				Thread.ResetAbort();
			}
			catch (Exception ex)
			{
				string msg = ex.Message;
				Logger.ERROR(ex);
			}
		}
		void threadMainImpl()
		{
			bool bContinue = true;

			int timeOutInMs = m_checkTimeInMs;
			//do initialization and respond to sucessful init

			bContinue = CallOnMonitorStartupSafe();

			while (bContinue)
			{
				//wait until close or timeout
				int rcode = m_events.Wait(timeOutInMs);

				// Wait codes: 0 close, 1 task, 258 timeout; any other value ends the loop.
				if (0 == rcode)
				{
					//termination event
					bContinue = false;
					break;
				}
				else if (1 == rcode)
				{
					//task event
					bContinue = this.CallOnMonitorTaskSafe();
				}
				else if (258 == rcode)
				{
					//timeout event
					bContinue = CallOnMonitorTimeoutSafe();
				}
				else
				{
					//trouble
					bContinue = false;
					break;
				}

				if (m_disposed)
				{
					bContinue = false;
					break;
				}
			}

			try
			{
				this.closeMonitor();
			}
			catch (Exception ex)
			{
				Logger.ERROR(ex);
			}
			// When the loop ended because of disposal, m_disposed is already true, so
			// CallOnMonitorShutdownSafe skips OnMonitorShutdown; the hook runs only when the loop
			// ended while the object was not disposed.
			this.CallOnMonitorShutdownSafe();
			m_disposed = true;
		}
		#endregion
		protected bool CallOnMonitorStartupSafe()
		{
			if (m_disposed)
			{
				return false;
			}
			try
			{
				return this.OnMonitorStartup();
			}
			catch (Exception ex)
			{
				Logger.ERROR(ex);
			}
			return false;
		}
		protected bool CallOnMonitorShutdownSafe()
		{
			if (m_disposed)
			{
				return false;
			}
			try
			{
				return this.OnMonitorShutdown();
			}
			catch (Exception ex)
			{
				Logger.ERROR(ex);
			}
			return false;
		}
		protected bool CallOnMonitorTimeoutSafe()
		{
			if (m_disposed)
			{
				return false;
			}
			try
			{
				return this.OnMonitorTimeout();
			}
			catch (Exception ex)
			{
				// A failing timeout hook is only logged as a warning and the loop continues,
				// unlike the other hooks, where an exception stops it.
				Logger.WARNING(ex);
			}
			//ignore error
			return true;
		}
		protected bool CallOnMonitorTaskSafe()
		{
			if (m_disposed)
			{
				return false;
			}
			try
			{
				// The hook always receives a null task.
				IWcfConnectionTask task = null;
				return this.OnMonitorTask(task);
			}
			catch (Exception ex)
			{
				Logger.ERROR(ex);
			}
			return false;
		}

		protected virtual bool OnMonitorStartup()
		{
			return true;
		}
		protected virtual bool OnMonitorShutdown()
		{
			return true;
		}
		protected virtual bool OnMonitorTimeout()
		{
			return true;
		}
		protected virtual bool OnMonitorTask(IWcfConnectionTask a_task)
		{
			return true;
		}


		#region Virtual Functions
		protected virtual string getLogClass()
		{
			return LogClass;
		}

		#endregion
	}
}
