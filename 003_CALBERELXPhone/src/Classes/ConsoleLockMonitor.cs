/*
 * Tracks whether the Windows session is locked by subscribing to SystemEvents.SessionSwitch
 * between Start and Stop, and raises ConsoleLockStateChanged when the state really changes.
 * Notifications are enqueued on an ATTaskQueue rather than raised inside the session event.
 */
using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.TPL;
using Microsoft.Win32;

namespace CALBEREL.XPhone.Classes
{
	public sealed class ConsoleLockMonitor : IDisposable
	{
		public event EventHandler<State> ConsoleLockStateChanged;

		public bool IsStarted { get; private set; }

		public enum State
		{
			Unlocked,
			Locked
		}

		private State m_currentState;
		private readonly ATTaskQueue m_taskQueue = new ATTaskQueue(null);
		private readonly object m_sync = new object();

		public void Start()
		{
			lock (m_sync)
			{
				if (IsStarted)
				{
					return;
				}

				SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
				IsStarted = true;
				// Assume Unlocked until any state-changing event occurs.
				m_currentState = State.Unlocked;
			}
		}

		public void Stop()
		{
			lock (m_sync)
			{
				if (!IsStarted)
				{
					return;
				}

				SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
				IsStarted = false;
			}
		}

		private void SystemEvents_SessionSwitch(object a_sender, SessionSwitchEventArgs a_e)
		{
			switch (a_e.Reason)
			{
				// Logon and unlock count as unlocked and logoff and lock as locked; any other
				// reason leaves the state unchanged.
				case SessionSwitchReason.SessionLogon:
				case SessionSwitchReason.SessionUnlock:
					CurrentState = State.Unlocked;
					break;

				case SessionSwitchReason.SessionLogoff:
				case SessionSwitchReason.SessionLock:
					CurrentState = State.Locked;
					break;
			}
		}

		public State CurrentState
		{
			get { return m_currentState; }
			set
			{
				// Compare and set happen under the lock, so two Lock events in a row raise only
				// one notification.
				lock (m_sync)
				{
					if (m_currentState == value)
					{
						return;
					}
					m_currentState = value;

					m_taskQueue.EnqueueAction(() => OnConsoleLockStateChanged(value));
				}
			}
		}

		private void OnConsoleLockStateChanged(State a_state)
		{
			try
			{
				// Exceptions from subscribers are swallowed so they cannot break the queue.
				ConsoleLockStateChanged?.Invoke(this, a_state);
			}
			catch (Exception)
			{
			}
		}

		public void Dispose()
		{
			Stop();
		}
	}
}
