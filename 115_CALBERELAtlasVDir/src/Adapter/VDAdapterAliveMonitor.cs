/*
 * Periodically checks whether a data source is reachable and publishes the result as State,
 * raising an event on each change. A one-shot System.Timers.Timer runs RunCheckState, which calls
 * the derived class's CheckState and records the time, the exception and the new state. The
 * Elapsed handler restarts the timer afterwards while the monitor is running. Start must be called
 * to begin checking: the first check runs after 500 ms, and later ones every configured interval,
 * 60 seconds by default.
 */
using System;
using System.Timers;

namespace CALBEREL.Atlas.VDir.Adapter
{
    public abstract class VDAdapterAliveMonitor : IDisposable
    {
        #region Variables

        private const Int32 Default_CheckTimeInMs = 60 * 1000;

        protected System.Timers.Timer m_timer;

        private VDAdapterAliveMonitorState m_state;

        /// <summary>
        /// Set by Start and cleared by Stop. The Elapsed handler checks it both before running and
        /// before restarting, so a tick that fires after Stop does nothing.
        /// </summary>
        private bool m_isRunning;
        private int m_checkTimeInMs;

        #endregion

        // Mit der Methode wird bei jedem Ausführen der Prüfroutine geprüft,
        // ob die mit diesem Monitor verbundene Datenquelle noch verfügbar ist,
        // und ggf. der State-Wert gesetzt.
        protected abstract void CheckState(out VDAdapterAliveMonitorState a_newState, out Exception a_exception);

        #region Member

        public VDAdapterAliveMonitorState State
        {
            get
            {
                return m_state;
            }
            private set
            {
                // The event fires only when the value actually changes. Exceptions from handlers
                // are swallowed, so a failing subscriber cannot break the check loop.
                var oldState = m_state;
                m_state = value;
                if (oldState != m_state)
                {
                    try
                    {
                        if (AliveStateChanged != null)
                        {
                            AliveStateChanged
                                .Invoke(this, new VDAdapterAliveMonitorStateChangedEventArgs(oldState, m_state));
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        public Exception LastException
        {
            get;
            private set;
        }

        public DateTime LastCheckTime
        {
            get;
            private set;
        }
        #endregion

        #region Events

        /// <summary>
        /// Wird bei jeder Änderung des <see cref="State"/>-Wertes ausgelöst.
        /// </summary>
        public event EventHandler<VDAdapterAliveMonitorStateChangedEventArgs> AliveStateChanged;

        #endregion
        #region Constructoren / Destructoren

        public VDAdapterAliveMonitor(Int32 a_checkTimeInMs)
        {
            InitTimer(a_checkTimeInMs);
        }

        public VDAdapterAliveMonitor()
            : this(VDAdapterAliveMonitor.Default_CheckTimeInMs)
        {
        }

        #endregion

        #region Methods

        private void InitTimer(Int32 a_checkTimeInMs)
        {
            m_checkTimeInMs = a_checkTimeInMs;
            m_timer = new System.Timers.Timer();
            m_timer.Elapsed += new System.Timers.ElapsedEventHandler(m_timer_Elapsed);
            // Because the timer fires only once, a check that runs longer than the interval never
            // overlaps with the next one; the next tick is scheduled only after the check
            // finishes.
            m_timer.AutoReset = false; //only once to prevent faults
        }

        /// <summary>
        /// Runs on a thread-pool thread, so AliveStateChanged handlers are called there too.
        /// </summary>
        private void m_timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                if (this.m_isRunning)
                {
                    this.RunCheckState();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // restarting the timer
                if (m_isRunning)
                {
                    m_timer.Interval = m_checkTimeInMs;
                    m_timer.Start();
                }
            }
        }

        private void RunCheckState()
        {
            VDAdapterAliveMonitorState newState = this.State;
            Exception exception = null;
            try
            {
                // If CheckState throws, the new state is Error and the thrown exception becomes
                // LastException.
                this.CheckState(out newState, out exception);
            }
            catch (Exception Exc)
            {
                exception = Exc;
                newState = VDAdapterAliveMonitorState.Error;
            }
            finally
            {
                // Set in finally so that LastCheckTime, LastException and State are updated after
                // every check, successful or not. LastException returns to null when a check
                // reports no exception.
                this.LastCheckTime = DateTime.Now;
                this.LastException = exception;
                this.State = newState;
            }
        }

        public virtual void Start()
        {
            m_isRunning = true;
            // Assigns the field directly, so resetting to NotChecked raises no AliveStateChanged
            // event; the first event comes from the first check that reports another state.
            m_state = VDAdapterAliveMonitorState.NotChecked;
            // The first check runs after half a second; m_timer_Elapsed then switches the interval
            // to m_checkTimeInMs.
            m_timer.Interval = 500;
            m_timer.Start();
        }

        public virtual void Stop()
        {
            // If a check is still running and reaches its finally block after this, it sees
            // m_isRunning as false and does not restart the timer.
            m_timer.Stop();
            m_isRunning = false;
        }

        public void Dispose()
        {
            try
            {
                // Does not clear m_isRunning, and any exception from stopping or disposing is
                // ignored.
                this.m_timer.Stop();
                this.m_timer.Dispose();
            }
            catch
            {
            }
        }
        #endregion
    }

    /// <summary>
    /// Carries the state before and after a change to AliveStateChanged handlers.
    /// </summary>
    public class VDAdapterAliveMonitorStateChangedEventArgs : EventArgs
    {
        #region properties

        public VDAdapterAliveMonitorState OldState
        {
            get;
            private set;
        }

        public VDAdapterAliveMonitorState NewState
        {
            get;
            private set;
        }

        #endregion

        #region constructoren
        public VDAdapterAliveMonitorStateChangedEventArgs(VDAdapterAliveMonitorState a_oldState, VDAdapterAliveMonitorState a_newState)
        {
            this.OldState = a_oldState;
            this.NewState = a_newState;
        }
        #endregion
    }
}
