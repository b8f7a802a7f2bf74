/*
 * Combines a console-lock monitor and a last-input monitor into three outputs: the presence
 * component's enabled away triggers, the model's client user state, and the IsActive flag. The
 * constructor subscribes to both monitors and observes the presence component's State and
 * AwayTriggersWanted. Start and Stop toggle the monitors and then recompute, because whether each
 * monitor is started feeds every output. The enabled trigger set is recomputed on the thread pool
 * whenever presence or wanted triggers change. A monitor event can report away through the
 * presence component if its trigger is enabled, and in every case it refreshes user state,
 * IsActive and client info.
 */
using System;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    /// <summary>
    /// Helper class for triggering away on different events.
    /// </summary>
    public sealed class InactivityMonitor : IDisposable
    {
        public event EventHandler IsActiveChanged;
        public bool IsActive { get; private set; }

        /// <summary>
        /// m_sync serialises background trigger refreshes. m_syncCheckAliveState makes the read and
        /// write of IsActive one step.
        /// </summary>
        private readonly object m_sync = new object();

        private readonly object m_syncCheckAliveState = new object();


        private readonly LastInputMonitor m_lastInputMonitor;
        private readonly XPhoneClient m_model;
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);
        
        /// <summary>
        /// The interval goes to LastInputMonitor and is reused as the away delay when input goes
        /// idle.
        /// </summary>
        public InactivityMonitor(XPhoneClient a_model, int a_intervallInMs = 5000)
        {
            m_model = a_model;
            ConsoleLockMonitor = new ConsoleLockMonitor();
            m_lastInputMonitor = new LastInputMonitor(a_intervallInMs);

            ConsoleLockMonitor.ConsoleLockStateChanged += ConsoleLockStateOnConsoleLockStateChanged;
            m_lastInputMonitor.CurrentStateChanged += LastInputMonitorCurrentStateChanged;
            m_observer.RegisterHandler<XPComponentPresence>(XPComponent.StateProperty, HandlePresenceStateChanged);
            m_observer.RegisterHandler<XPComponentPresence>(XPComponentPresence.AwayTriggersWantedProperty, HandlerAwayTriggersWantedChanged);
            m_observer.CompleteRegistration();
            // Only the presence component present at construction time is observed.
            m_observer.AddSource(GetComponentPresence());
        }

        public ConsoleLockMonitor ConsoleLockMonitor { get; }

        /// <summary>
        /// Only monitors not yet started are started, so calling Start again is harmless.
        /// </summary>
        public void Start()
        {
            if (!ConsoleLockMonitor.IsStarted)
            {
                ConsoleLockMonitor.Start();
            }

            if (!m_lastInputMonitor.IsStarted)
            {
                m_lastInputMonitor.Start();
            }
            UpdateClientUserState();
            RefreshAwayTrigger();
        }

        /// <summary>
        /// Once the monitors are stopped, the refresh drops their triggers from the enabled set and
        /// the user state falls back, reaching Unknown if neither monitor runs.
        /// </summary>
        public void Stop()
        {
            if (ConsoleLockMonitor.IsStarted)
            {
                ConsoleLockMonitor.Stop();
            }

            if (m_lastInputMonitor.IsStarted)
            {
                m_lastInputMonitor.Stop();
            }
            UpdateClientUserState();
            RefreshAwayTrigger();
        }

        /// <summary>
        /// Handlers are detached before the monitors are disposed, so no event fires into a
        /// half-disposed instance. Any exception during teardown is swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                ConsoleLockMonitor.ConsoleLockStateChanged -= ConsoleLockStateOnConsoleLockStateChanged;
                m_lastInputMonitor.CurrentStateChanged -= LastInputMonitorCurrentStateChanged;
                ConsoleLockMonitor.Dispose();
                m_lastInputMonitor.Dispose();
                ATCSServices.SafeDispose(m_observer);
            }
            // ReSharper disable once CatchAllClause
            catch (Exception)
            {
                // ignored
            }
        }

        private void HandlePresenceStateChanged(XPComponentPresence a_xpComponentPresence, System.ComponentModel.PropertyChangedEventArgs a_propertyChangedEventArgs)
        {
            RefreshAwayTrigger();
        }

        private void HandlerAwayTriggersWantedChanged(XPComponentPresence a_xpComponentPresence, System.ComponentModel.PropertyChangedEventArgs a_propertyChangedEventArgs)
        {
            RefreshAwayTrigger();
        }

        private void RefreshAwayTrigger()
        {
            // Fire-and-forget: callers return before the refresh runs. The lock makes overlapping
            // refreshes run one after another.
            _ = Task.Run(() =>
             {
                 lock (m_sync)
                 {
                     UpdateAwayTriggersEnabled();
                 }
             });
        }

        private void UpdateAwayTriggersEnabled()
        {
            XPComponentPresence pres = GetComponentPresence();
            // Triggers are only changed while the component is running; otherwise the previous
            // value stays.
            if (pres == null || pres.State != XPComponentState.Running)
            {
                return;
            }
            // A configuration value of exactly 1 forces no triggers; the default 0 or any other
            // value leaves them on.
            if (IsAwayTriggersDisabled())
            {
                pres.AwayTriggersEnabled = XPComponentPresence.AwayTrigger.None;
                return;
            }
            // Enabled is the wanted set limited to started monitors. For example, if ConsoleLock
            // and LastInput are wanted but only the lock monitor runs, the result is ConsoleLock.
            XPComponentPresence.AwayTrigger triggersEnabled = XPComponentPresence.AwayTrigger.None;
            XPComponentPresence.AwayTrigger triggersWanted = pres.AwayTriggersWanted;

            // Console lock
            if (triggersWanted.HasFlag(XPComponentPresence.AwayTrigger.ConsoleLock) &&
                ConsoleLockMonitor.IsStarted)
            {
                triggersEnabled = triggersEnabled | XPComponentPresence.AwayTrigger.ConsoleLock;
            }

            // Last input
            if (triggersWanted.HasFlag(XPComponentPresence.AwayTrigger.LastInput) &&
                m_lastInputMonitor.IsStarted)
            {
                triggersEnabled = triggersEnabled | XPComponentPresence.AwayTrigger.LastInput;
            }

            pres.AwayTriggersEnabled = triggersEnabled;
        }

        private bool IsAwayTriggersDisabled()
        {
            return MasterViewModel.Instance.Configuration.ClientTemplate.Get("Lync.XPhoneAwayTriggersDisabled", 0) == 1;
        }

        private void ConsoleLockStateOnConsoleLockStateChanged(object a_sender, ConsoleLockMonitor.State a_state)
        {
            // Lock and unlock are reported with no delay.
            UpdateStates(XPComponentPresence.AwayTrigger.ConsoleLock, a_state == ConsoleLockMonitor.State.Locked, 0);
        }

        private void LastInputMonitorCurrentStateChanged(object a_sender, LastInputMonitor.State a_state)
        {
            var isAway = a_state == LastInputMonitor.State.Inactive;
            // With the default 5000 ms interval, going idle triggers away with a 5 s delay, and
            // returning input clears it immediately.
            var ms = isAway ? m_lastInputMonitor.IntervalInMs : 0;
            UpdateStates(XPComponentPresence.AwayTrigger.LastInput, isAway, ms);
        }

        private void UpdateStates(XPComponentPresence.AwayTrigger a_awayTrigger, bool a_isAway, double a_delayMs)
        {
            XPComponentPresence pres = GetComponentPresence();
            // Away is only reported for enabled triggers, but the steps that follow run for every
            // monitor event.
            if (pres != null && pres.AwayTriggersEnabled.HasFlag(a_awayTrigger))
            {
                pres.TriggerAway(a_isAway, a_awayTrigger, TimeSpan.FromMilliseconds(a_delayMs));
            }
            UpdateClientUserState();
            SetIsActive();
            MasterViewModel.Instance.UpdateClientInfo();
        }

        private void UpdateClientUserState()
        {
            var clientUserState = XPClientUserState.Unknown;
            // A lock takes precedence over input activity, but only while the lock monitor is
            // started.
            if (ConsoleLockMonitor.IsStarted &&
                ConsoleLockMonitor.CurrentState == ConsoleLockMonitor.State.Locked)
            {
                clientUserState = XPClientUserState.Inactive_ScreenSaver;
            }
            else if (m_lastInputMonitor.IsStarted)
            {
                clientUserState = m_lastInputMonitor.CurrentState == LastInputMonitor.State.Active ? XPClientUserState.Active : XPClientUserState.Inactive;
            }
            m_model.ClientUserState = clientUserState;
        }

        private void SetIsActive()
        {
            // Uses the monitors' current states even when they are stopped.
            var isInputActive = m_lastInputMonitor.CurrentState == LastInputMonitor.State.Active;
            var isNotLocked = ConsoleLockMonitor.CurrentState == ConsoleLockMonitor.State.Unlocked;
            var isActive = isInputActive && isNotLocked;

            bool prevIsActive;
            lock (m_syncCheckAliveState)
            {
                prevIsActive = IsActive;
                IsActive = isActive;
            }

            // The event fires outside the lock and only on a real change of the flag.
            if (prevIsActive != isActive)
            {
                IsActiveChanged?.SaveInvoke(this, EventArgs.Empty);
            }
        }

        private XPComponentPresence GetComponentPresence()
        {
            return m_model.GetComponent<XPComponentPresence>();
        }
    }

}
