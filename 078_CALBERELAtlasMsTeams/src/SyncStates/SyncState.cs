/*
 * Base class for all sync states. It holds the shared context and two pieces of shared behavior: a
 * stop/offline check that each state runs before handling an event, and a cancellable timer for
 * delayed state switches. A delayed switch is started by SwitchDelayedToState. Starting another
 * one, or calling AbortSwitchDelayedToState (which states do in LeaveAsync), cancels the earlier
 * timer. Access to the timer source and the target state is guarded by m_syncSwitchDelayedToState,
 * because the timer continuation runs on another thread.
 */
using CALBEREL.Atlas.Connection;
using System;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.MsTeams.SyncStates
{
    abstract class SyncState : ISyncState
    {
        private readonly object m_syncSwitchDelayedToState = new object();
        private System.Threading.CancellationTokenSource m_cancelSwitchDelayedToState;
        private ISyncState m_stateToSwitch;

        protected SyncState(ISyncContext a_context)
        {
            Context = a_context;
        }

        public ISyncContext Context { get; private set; }

        public string Name => GetType().Name;

        public abstract Task<bool> EnterAsync();

        public abstract Task HandleNextEventAsync(PresenceSyncEventValues a_values);

        public abstract Task LeaveAsync();

        /// <summary>
        /// A stop request is checked first, so an event carrying both a stop and a disconnect leads
        /// to StoppedSyncState. Returns true after switching, and callers then return without
        /// handling the event. The optional callback runs just before either switch.
        /// </summary>
        protected async Task<bool> SwichToStopOrOfflineAsync(PresenceSyncEventValues a_values, Func<Task> a_doBeforeSwitchState = null)
        {
            if (StopSync(a_values))
            {
                if (a_doBeforeSwitchState != null)
                    await a_doBeforeSwitchState();
                await Context.SetStateAsync(new StoppedSyncState(Context), a_values);
                return true;
            }

            if (TeamsWentOffline(a_values) || XPhoneWentOffline(a_values))
            {
                // On a disconnect, only the connection state is stored; the presence values in
                // a_values are not applied before leaving.
                Context.SetCurrentConnectionStateAndClearPendings(a_values);
                if (a_doBeforeSwitchState != null)
                    await a_doBeforeSwitchState();
                await Context.SetStateAsync(new NotConnectedSyncState(Context), a_values);
                return true;
            }

            return false;
        }

        protected void SwitchDelayedToNothingSyncedState(TimeSpan a_delay)
        {
            SwitchDelayedToState(a_delay, new NothingSyncedSyncState(Context));
        }

        /// <summary>
        /// Example: a switch to A is scheduled with a 2s delay, and 1s later a switch to B with 2s.
        /// A's source is cancelled, so its continuation skips the switch, disposes its own source,
        /// and sees that the field now holds B's source, so it leaves it alone. B then fires about
        /// 3s after the first call.
        /// </summary>
        protected void SwitchDelayedToState(TimeSpan a_delay, ISyncState a_stateToSwitch)
        {
            System.Threading.CancellationTokenSource cancelSource;
            lock (m_syncSwitchDelayedToState)
            {
                AbortSwitchDelayedToState();

                m_cancelSwitchDelayedToState = new System.Threading.CancellationTokenSource();
                m_stateToSwitch = a_stateToSwitch;
                cancelSource = m_cancelSwitchDelayedToState;
            }
            // The continuation is not awaited, so this method returns at once. Exceptions raised
            // while switching are logged, not rethrown.
            Task.Delay(a_delay, cancelSource.Token).ContinueWith(async a_t =>
            {
                try
                {
                    if (!a_t.IsCanceled && !a_t.IsFaulted)
                        await Context.SetStateSynchronizedAsync(m_stateToSwitch);
                    lock (m_syncSwitchDelayedToState)
                    {
                        cancelSource.Dispose();

                        // Clears the field only if no newer delayed switch has replaced this
                        // source.
                        if (m_cancelSwitchDelayedToState == cancelSource)
                            m_cancelSwitchDelayedToState = null;
                    }
                 }
                catch (Exception ex)
                {
                    Context.Log.LogException(ex);
                }
            });
        }

        protected void AbortSwitchDelayedToState()
        {
            lock (m_syncSwitchDelayedToState)
            {
                if (m_cancelSwitchDelayedToState != null)
                {
                    // Only cancels the source. The running continuation sees the cancelled delay
                    // and disposes the source itself.
                    m_cancelSwitchDelayedToState.Cancel();
                    m_cancelSwitchDelayedToState = null;
                }
            }
        }

        private bool StopSync(PresenceSyncEventValues a_values)
        {
            return a_values.StopSync;
        }


        private bool TeamsWentOffline(PresenceSyncEventValues a_values)
        {
            return a_values.TeamsConnectionStateEventPending && a_values.TeamsNextConnectionsState != ATConnectionState.Connected;
        }

        private bool XPhoneWentOffline(PresenceSyncEventValues a_values)
        {
            return a_values.XphoneConnectionStateEventPending && a_values.XphoneNextConnectionsState != ATConnectionState.Connected;
        }
    }
}
