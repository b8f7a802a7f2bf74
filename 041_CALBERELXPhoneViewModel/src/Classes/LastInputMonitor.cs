/*
 * Watches user input by polling GetLastInputInfo on a thread-pool timer and reports whether the
 * user is idle. Start creates the timer and Stop disposes it, both under m_sync. Each tick
 * computes the time since the last input and passes the resulting state to the CurrentState
 * setter. The setter raises CurrentStateChanged only when the state changes, and does so through
 * m_taskQueue.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    /// <summary>
    /// Polls the time of the last user input every IntervalInMs: with no input during the last
    /// interval the state is Inactive, otherwise Active.
    /// </summary>
    public sealed class LastInputMonitor : IDisposable
    {
        public event EventHandler<State> CurrentStateChanged;

        public enum State
        {
            Active,
            Inactive
        }

        public bool IsStarted { get; private set; }
        public int IntervalInMs { get; }

        /// <summary>
        /// Written under m_sync by Start and by the CurrentState setter.
        /// </summary>
        private State m_currentState;
        private Timer m_timer;
        private readonly ATTaskQueue m_taskQueue = new ATTaskQueue(null);
        private readonly object m_sync = new object();

        public LastInputMonitor(int a_intervalInMs)
        {
            IntervalInMs = a_intervalInMs;
        }

        public void Start()
        {
            lock (m_sync)
            {
                if (IsStarted)
                {
                    return;
                }

                // A restart begins at Active without raising CurrentStateChanged, because the
                // field is set directly and not through the setter.
                m_currentState = State.Active;
                // The first check runs one interval after Start and then every interval.
                // System.Threading.Timer runs the callbacks on thread-pool threads, not the UI
                // thread.
                m_timer = new Timer(_ => CheckLastInput(), null, IntervalInMs, IntervalInMs);
                IsStarted = true;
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

                m_timer.Dispose();
                m_timer = null;
                IsStarted = false;
            }
        }

        public State CurrentState
        {
            get { return m_currentState; }
            private set
            {
                lock (m_sync)
                {
                    // Repeated ticks with the same result raise no event.
                    if (m_currentState == value)
                    {
                        return;
                    }
                    m_currentState = value;

                    // The handler gets the captured value of this change. It is handed to the task
                    // queue instead of being invoked while the lock is held.
                    m_taskQueue.EnqueueAction(() => CurrentStateChanged?.Invoke(this, value));
                }
            }
        }

        private void CheckLastInput()
        {
            var info = new LASTINPUTINFO { cbSize = (uint)Marshal.SizeOf(typeof(LASTINPUTINFO)) };
            if (!GetLastInputInfo(ref info))
            {
                // If the call fails, the state is left as it was until the next tick.
                return;
            }

            // Environment.TickCount wraps, and unchecked uint subtraction still gives the elapsed
            // time. Example: a tick count of 5 as uint and a dwTime of 4294967290 give 11 ms. With
            // an interval of 1000, an input 1500 ms ago yields Inactive.
            uint idleMs = unchecked((uint)Environment.TickCount - info.dwTime);
            CurrentState = idleMs >= IntervalInMs ? State.Inactive : State.Active;
        }

        public void Dispose()
        {
            Stop();
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO a_info);
    }
}
