/*
 * Collects connection, presence and telephony changes from a Teams connection and an XPhone
 * connection into one pending PresenceSyncEventValues batch, and hands the batches one at a time
 * to the current ISyncState. Event handlers merge into m_pendingEventValues under m_eventLock.
 * TriggerEventHandling then takes the batch, drops values equal to the current ones, and runs the
 * state's HandleNextEventAsync on a pool task under m_stateChangeLock. Afterwards it triggers
 * itself again to drain anything merged in the meantime. States switch through SetStateAsync:
 * leave the old state, enter the new one, merge carried values, trigger. StopAsync waits for a
 * StoppedSyncState before stopping both connections, and a work counter lets tests wait for
 * background tasks.
 */
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.MsTeams.Log;
using CALBEREL.Atlas.MsTeams.SyncStates;
using CALBEREL.Atlas.UserService;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.MsTeams
{
    internal class PresenceSync : ISyncContext
    {
        public static readonly TimeSpan TeamsResetReactionTime = TimeSpan.FromSeconds(5);
        public static readonly TimeSpan TeamsSetPresenceReactionTime = TimeSpan.FromSeconds(5);
        public static readonly TimeSpan XPhoneCreateAppointmentReactionTime = TimeSpan.FromSeconds(5);
        public static readonly TimeSpan XPhoneDeleteAppointmentReactionTime = TimeSpan.FromSeconds(5);

        public const string ORIGIN = "MS Teams";

        /// <summary>
        /// Changes merged from events but not yet handed to a state. The whole instance is swapped
        /// for a fresh one when a batch is taken, and it is guarded by m_eventLock.
        /// </summary>
        private PresenceSyncEventValues m_pendingEventValues;
        /// <summary>
        /// True from the moment a batch is taken until its handling has finished. While it is set,
        /// further triggers only leave their values merged and return, so at most one batch is in
        /// flight.
        /// </summary>
        private bool m_eventHandlingActive;
        private readonly Object m_eventLock = new Object();
        /// <summary>
        /// Single-slot async lock that keeps event handling and SetStateSynchronizedAsync from
        /// running state code at the same time. SemaphoreSlim is not reentrant.
        /// </summary>
        private readonly SemaphoreSlim m_stateChangeLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Records that a forced trigger arrived while a batch was running, so the round after that
        /// batch runs even with nothing pending.
        /// </summary>
        private bool m_forceEvent;
        private ISyncState m_syncState;
        /// <summary>
        /// Created unsignaled by Start and set once a StoppedSyncState becomes current. The test
        /// factory never creates it, so StopStateMachineAndWaitAsync skips the wait there.
        /// </summary>
        private ManualResetEvent m_syncStopStateEntered;

        /// <summary>
        /// Count of work units in flight: TriggerEventHandling calls, their handling tasks and
        /// SetStateAsync calls.
        /// </summary>
        private int m_worksCount;
        /// <summary>
        /// Reset while m_worksCount is above zero and set when it returns to zero. Only
        /// CreateInstanceForTests creates it; while it is null, counting is a no-op.
        /// </summary>
        private ManualResetEvent m_signalWorkIsDone;

        public PresenceSync(ILog a_log, ITeamsConnection a_teams, IXPhoneConnection a_xphone)
        {
            Log = a_log;
            Teams = a_teams;
            XPhone = a_xphone;
        }

        /// <summary>
        /// Builds an instance without a log and with the work-done event already signaled. It loads
        /// a_initialCurrentValues as current values before entering the initial state, so
        /// RemoveUnchangedValuesFromEvents filters events equal to them. The state factory receives
        /// the instance so the state can hold its context.
        /// </summary>
        public static PresenceSync CreateInstanceForTests(ITeamsConnection a_teams, IXPhoneConnection a_xphone,
                                                          Func<ISyncContext, ISyncState> a_initialState,
                                                          PresenceSyncEventValues a_initialCurrentValues)
        {
            PresenceSync sync = new PresenceSync(null, a_teams, a_xphone)
            {
                m_signalWorkIsDone = new ManualResetEvent(initialState: true),
                m_worksCount = 0,
                SyncFlags = XP4TeamsSyncModel.SyncFlags.SyncAll,
                CurrentTeamsConnectionState = ATConnectionState.ConnectionPending,
                CurrentXPhoneConnectionState = ATConnectionState.ConnectionPending,
                CurrentTeamsPresence = null
            };
            // Order matters: current values first, then entering the state (which already triggers
            // one round), then subscribing to the connections' events.
            sync.SetAllCurrentValuesAndClearPendings(a_initialCurrentValues);
            sync.SetInitialState(a_initialState(sync));
            sync.StartListenToEvents();
            return sync;
        }

        /// <summary>
        /// To prevent the asynchonous working tasks from finishing before the tests ends, the events 
        /// will increment that counter when somebody starts working an the working time is prolonged.
        /// Only long working events are counted. The access to the counter 
        /// is protected with "Interlocked.XXX"
        /// </summary>
        private void IncrementWorksCount()
        {
            // No event exists outside test instances, so the whole counting is skipped.
            if (m_signalWorkIsDone == null) return;

            // Only the step from zero to one resets the event, so nested counts do not reset it
            // again. Example: 0→1 resets, 1→2, 2→1, 1→0 sets.
            if (Interlocked.Increment(ref m_worksCount) == 1) m_signalWorkIsDone.Reset();
        }

        private void DecrementWorksCount()
        {
            if (m_signalWorkIsDone == null) return;

            // Only the step back to zero signals that all counted work is done.
            if (Interlocked.Decrement(ref m_worksCount) == 0) m_signalWorkIsDone.Set();
        }

        /// <summary>
        /// Waits for working tasks to be finished.
        /// </summary>
        public void WaitAllDoneForTests()
        {
            // The default wait is 100 ms.
            WaitAllDoneForTests(TimeSpan.FromMilliseconds(100));
        }

        /// <summary>
        /// Waits for working tasks to be finished.
        /// </summary>
        /// <param name="a_timeToWait">Time to wait for tasks to finish. <see cref="TimeoutException"/> will be thrown if time passes</param>
        public void WaitAllDoneForTests(TimeSpan a_timeToWait)
        {
            // Waits on a pool thread while the caller blocks. The TimeoutException thrown inside
            // the task reaches the caller wrapped in an AggregateException by Wait. This needs
            // m_signalWorkIsDone, which only the test factory creates.
            Task.Run(() =>
            {
                if (!m_signalWorkIsDone.WaitOne(a_timeToWait)) throw new TimeoutException();
            }).Wait();
        }

        /// <summary>
        /// Resets the current connection states to ConnectionPending and the presence to null, then
        /// enters NotConnectedSyncState and subscribes. Only after that does it start XPhone and
        /// then Teams, so events raised while starting already reach the queue.
        /// </summary>
        public void Start(nint a_mainWindowHandle, byte[] a_teamsUserToken, XP4TeamsSyncModel.SyncFlags a_flags)
        {
            // Only the token's length, or "<null>", is logged, never its bytes.
            Log?.LogInfo($"Start presence synchronisation Flags = '{a_flags}' Token length = '{(a_teamsUserToken == null ? "<null>" : a_teamsUserToken.Length.ToString())}'");

            SyncFlags = a_flags;
            // A fresh unsignaled event on each start, so StopAsync waits for this run's stopped
            // state and not an earlier one.
            m_syncStopStateEntered = new ManualResetEvent(initialState: false);
            CurrentTeamsConnectionState = ATConnectionState.ConnectionPending;
            CurrentXPhoneConnectionState = ATConnectionState.ConnectionPending;
            CurrentTeamsPresence = null;
            SetInitialState(new NotConnectedSyncState(this));
            StartListenToEvents();

            XPhone.Start();
            Teams.Start(a_mainWindowHandle, a_teamsUserToken);
        }

        public async Task StopAsync()
        {
            // The state machine is stopped first, so the connections are stopped only after a
            // StoppedSyncState is current and after their events have been unsubscribed.
            await StopStateMachineAndWaitAsync();
            Log?.LogInfo("Presence synchronisation stopped");
            await Teams.StopAsync();
            await XPhone.StopAsync();
        }

        private void SetInitialState(ISyncState a_initialState)
        {
            // Blocks on the asynchronous switch. Empty values mean no changes are carried into the
            // first state.
            SetStateAsync(a_initialState, new PresenceSyncEventValues()).Wait();
        }

        private async Task StopStateMachineAndWaitAsync()
        {
            StopListenToEvents();
            ActualizePendingEvents(new PresenceSyncEventValues { StopSync = true }); // this also fires an event if no itmes are pending in queue
            // Nothing is awaited if Start was never called. Otherwise this completes once
            // SetStateAsync sets the event on entering a StoppedSyncState.
            if (m_syncStopStateEntered != null) await m_syncStopStateEntered;
        }

        /// <summary>
        /// Idle variants fold into their base status, and any unlisted value becomes
        /// PresenceUnknown. Example: BusyIdle gives Busy and AvailableIdle gives Available.
        /// </summary>
        internal static XPhoneAvailabilityStatus GetEquivalent(TeamsConnection.Availabilities a_teamsAvailability)
        {
            switch (a_teamsAvailability)
            {
                case TeamsConnection.Availabilities.Offline:
                    return XPhoneAvailabilityStatus.Offline;
                case TeamsConnection.Availabilities.AvailableIdle:
                case TeamsConnection.Availabilities.Available:
                    return XPhoneAvailabilityStatus.Available;
                case TeamsConnection.Availabilities.BusyIdle:
                case TeamsConnection.Availabilities.Busy:
                    return XPhoneAvailabilityStatus.Busy;
                case TeamsConnection.Availabilities.Away:
                    return XPhoneAvailabilityStatus.Away;
                case TeamsConnection.Availabilities.DoNotDisturb:
                    return XPhoneAvailabilityStatus.DoNotDisturb;
                case TeamsConnection.Availabilities.BeRightBack:
                    return XPhoneAvailabilityStatus.BeRightBack;
                case TeamsConnection.Availabilities.PresenceUnknown:
                    return XPhoneAvailabilityStatus.PresenceUnknown;
                default:
                    return XPhoneAvailabilityStatus.PresenceUnknown;
            }
        }

        /// <summary>
        /// Idle variants keep their Teams availability but get the base activity, e.g. BusyIdle
        /// gives (BusyIdle, Busy). PresenceUnknown and unlisted values give (PresenceUnknown,
        /// PresenceUnknown). A round trip therefore loses idle: Teams BusyIdle → Busy → (Busy,
        /// Busy).
        /// </summary>
        internal static (TeamsConnection.Availabilities, TeamsConnection.Activities) GetEquivalent(XPhoneAvailabilityStatus a_xPhoneAvailability)
        {
            switch (a_xPhoneAvailability)
            {
                case XPhoneAvailabilityStatus.Available:
                    return (TeamsConnection.Availabilities.Available, TeamsConnection.Activities.Available);
                case XPhoneAvailabilityStatus.Busy:
                    return (TeamsConnection.Availabilities.Busy, TeamsConnection.Activities.Busy);
                case XPhoneAvailabilityStatus.DoNotDisturb:
                    return (TeamsConnection.Availabilities.DoNotDisturb, TeamsConnection.Activities.DoNotDisturb);
                case XPhoneAvailabilityStatus.BeRightBack:
                    return (TeamsConnection.Availabilities.BeRightBack, TeamsConnection.Activities.BeRightBack);
                case XPhoneAvailabilityStatus.Away:
                    return (TeamsConnection.Availabilities.Away, TeamsConnection.Activities.Away);
                case XPhoneAvailabilityStatus.BusyIdle:
                    return (TeamsConnection.Availabilities.BusyIdle, TeamsConnection.Activities.Busy);
                case XPhoneAvailabilityStatus.AvailableIdle:
                    return (TeamsConnection.Availabilities.AvailableIdle, TeamsConnection.Activities.Available);
                case XPhoneAvailabilityStatus.Offline:
                    return (TeamsConnection.Availabilities.Offline, TeamsConnection.Activities.Offline);
                default:
                    return (TeamsConnection.Availabilities.PresenceUnknown, TeamsConnection.Activities.PresenceUnknown);
            }
        }

        private void StartListenToEvents()
        {
            // Drops any leftover pending values and clears the active flag before subscribing.
            lock (m_eventLock) { m_pendingEventValues = new PresenceSyncEventValues(); m_eventHandlingActive = false; }
            Teams.ConnectionStateChanged += Teams_ConnectionStateChanged;
            Teams.PresenceStateChanged += Teams_PresenceStateChanged;
            XPhone.ConnectionStateChanged += XPhone_ConnectionStateChanged;
            XPhone.PresenceStateChanged += XPhone_PresenceStateChanged;
            XPhone.TelephonyStateChanged += XPhone_TelephonyStateChanged;
        }

        private void StopListenToEvents()
        {
            Teams.ConnectionStateChanged -= Teams_ConnectionStateChanged;
            Teams.PresenceStateChanged -= Teams_PresenceStateChanged;
            XPhone.ConnectionStateChanged -= XPhone_ConnectionStateChanged;
            XPhone.PresenceStateChanged -= XPhone_PresenceStateChanged;
            XPhone.TelephonyStateChanged -= XPhone_TelephonyStateChanged;
        }

        /// <summary>
        /// Each handler sets exactly one field, which also marks that field pending, and merges it.
        /// An unhandled earlier value of the same kind is overwritten by the newer one.
        /// </summary>
        private void XPhone_TelephonyStateChanged(object a_sender, ATEventArg<USMDataTelephoneState> a_e)
        {
            ActualizePendingEvents(new PresenceSyncEventValues { XPhoneNextTelephoneState = a_e.Data });
        }

        private void XPhone_PresenceStateChanged(object a_sender, ATEventArg<XPhoneAvailabilityStatus> a_e)
        {
            ActualizePendingEvents(new PresenceSyncEventValues { XPhoneNextPresence = a_e.Data });
        }

        private void XPhone_ConnectionStateChanged(object a_sender, ATEventArg<ATConnectionState> a_e)
        {
            ActualizePendingEvents(new PresenceSyncEventValues { XphoneNextConnectionsState = a_e.Data });
        }

        private void Teams_PresenceStateChanged(object a_sender, ATEventArg<TeamsPresence?> a_e)
        {
            ActualizePendingEvents(new PresenceSyncEventValues { TeamsNextPresence = a_e.Data });
        }

        private void Teams_ConnectionStateChanged(object a_sender, ATEventArg<ATConnectionState> a_e)
        {
            ActualizePendingEvents(new PresenceSyncEventValues { TeamsNextConnectionsState = a_e.Data });
        }

        /// <summary>
        /// Merges under m_eventLock, then triggers handling outside it. TriggerEventHandling takes
        /// the lock itself.
        /// </summary>
        private void ActualizePendingEvents(PresenceSyncEventValues a_newEventValues)
        {
            lock (m_eventLock)
            {
                m_pendingEventValues.Merge(a_newEventValues);
            }
            TriggerEventHandling();
        }

        private void TriggerEventHandling(bool a_forceEvent = false)
        {
            // The call itself counts as work, so a test wait cannot see zero between taking a
            // batch and starting its task.
            IncrementWorksCount();
            try
            {

                PresenceSyncEventValues nextValues;
                lock (m_eventLock)
                {
                    if (m_eventHandlingActive)
                    {
                        // A forced request cannot run now, so it is stored. The running task picks
                        // it up when it finishes, and the merged values stay pending for that
                        // round.
                        if (!m_forceEvent && a_forceEvent)
                        {
                            // handling of last event will force 
                            // handling of next one when it finishes
                            m_forceEvent = true;
                        }
                        return;
                    }

                    // Nothing to do, and the active flag is still false, so the next event
                    // triggers normally.
                    if (!m_pendingEventValues.AnyPending && !a_forceEvent)
                    {
                        return;
                    }

                    // Takes ownership of the batch and swaps in a fresh one, so events arriving
                    // during handling collect separately.
                    m_eventHandlingActive = true;
                    nextValues = m_pendingEventValues;
                    m_pendingEventValues = new PresenceSyncEventValues();
                }

                // Filters outside the lock while the active flag keeps other triggers out.
                // Example: current Teams connection Connected and batch Connected: the flag is
                // cleared, and with nothing else pending and no force, no task runs.
                RemoveUnchangedValuesFromEvents(nextValues);
                if (nextValues.AnyPending || a_forceEvent)
                {
                    // The task holds its own count, because the outer finally decrements as soon
                    // as this method returns, long before the task completes.
                    IncrementWorksCount();
                    Task.Run(async () =>
                    {
                        await m_stateChangeLock.WaitAsync(); // prevents possible waiting events from teams or from xphone
                        try
                        {   // long running tasks to be counted, so don't remove
                            Log?.LogInfo(m_syncState.Name + " is handling next event: " + nextValues.LogString);
                            // Exceptions from the state are logged and swallowed, so the loop goes
                            // on with the next batch.
                            await m_syncState.HandleNextEventAsync(nextValues);
                        }
                        catch (Exception e)
                        {
                            Log?.LogException(e);
                        }
                        finally
                        {
                            m_stateChangeLock.Release();
                        }

                        bool forceEvent;
                        lock (m_eventLock)
                        {
                            // Clears the active flag and takes the stored force request under the
                            // same lock, so a force recorded just before is not lost.
                            m_eventHandlingActive = false;
                            forceEvent = m_forceEvent;
                            m_forceEvent = false;
                        }

                        // Drains values merged while the batch ran. The recursion ends when
                        // nothing is pending and nothing is forced.
                        TriggerEventHandling(forceEvent);
                        // Decremented only after the re-trigger has counted itself, so the count
                        // stays above zero between batches.
                        DecrementWorksCount();
                    });
                }
                else
                {
                    bool forceEvent;
                    lock (m_eventLock)
                    {
                        // Here a_forceEvent is false and nothing survived filtering, so the flag
                        // is released directly instead of by a task.
                        m_eventHandlingActive = false;
                        forceEvent = m_forceEvent;
                        m_forceEvent = false;
                    }

                    // Events queued while the copy was filtered found the flag set and returned,
                    // so they are picked up here.
                    TriggerEventHandling(forceEvent);
                }
            }
            finally
            {
                DecrementWorksCount();
            }
        }

        /// <summary>
        /// Clears each pending flag whose value equals the current one; the values themselves stay.
        /// Teams presence is compared with TeamsConnection.IsEqual because it is a nullable struct.
        /// StopSync is never cleared here, so a stop request always reaches the state.
        /// </summary>
        private void RemoveUnchangedValuesFromEvents(PresenceSyncEventValues a_values)
        {
            if (a_values.TeamsConnectionStateEventPending
                && CurrentTeamsConnectionState == a_values.TeamsNextConnectionsState)
            {
                a_values.ClearTeamsConnectionStateEvent();
            }

            if (a_values.TeamsPresenceEventPending
                && TeamsConnection.IsEqual(CurrentTeamsPresence, a_values.TeamsNextPresence))
            {
                a_values.ClearTeamsPresenceEvent();
            }

            if (a_values.XphoneConnectionStateEventPending
                && CurrentXPhoneConnectionState == a_values.XphoneNextConnectionsState)
            {
                a_values.ClearXphoneConnectionStateEvent();
            }

            if (a_values.XPhonePresenceEventPending
                && CurrentXPhonePresence == a_values.XPhoneNextPresence)
            {
                a_values.ClearXPhonePresenceEvent();
            }

            if (a_values.XPhoneTelephoneStateEventPending
                && CurrentXPhoneTelephoneState == a_values.XPhoneNextTelephoneState)
            {
                a_values.ClearXPhoneTelephoneStateEvent();
            }
        }

        #region Implementation of ISyncContext

        /// <inheritdoc cref="ISyncContext.Log"/>
        public ILog Log { get; set; }

        /// <inheritdoc cref="ISyncContext.Teams"/>
        public ITeamsConnection Teams { get; private set; }

        /// <inheritdoc cref="ISyncContext.XPhone"/>
        public IXPhoneConnection XPhone { get; private set; }

        /// <summary>
        /// Set by Start or the test factory.
        /// </summary>
        public XP4TeamsSyncModel.SyncFlags SyncFlags { get; private set; }

        /// <summary>
        /// Latched true by SetCurrentConnectionStateAndClearPendings when a batch carries StopSync.
        /// Nothing in this class clears it.
        /// </summary>
        public bool StopSync { get; set; }

        /// <inheritdoc cref="ISyncContext.CurrentTeamsConnectionState"/>
        public ATConnectionState CurrentTeamsConnectionState { get; private set; }

        /// <inheritdoc cref="ISyncContext.CurrentTeamsPresence"/>
        public TeamsPresence? CurrentTeamsPresence { get; private set; }

        /// <inheritdoc cref="ISyncContext.CurrentXPhoneConnectionState"/>
        public ATConnectionState CurrentXPhoneConnectionState { get; private set; }

        /// <inheritdoc cref="ISyncContext.CurrentXPhonePresence"/>
        public XPhoneAvailabilityStatus CurrentXPhonePresence { get; private set; }

        /// <summary>
        /// Holds its type's default until a pending telephony value is applied through
        /// SetAllCurrentValuesAndClearPendings.
        /// </summary>
        public USMDataTelephoneState CurrentXPhoneTelephoneState { get; private set; }

        /// <summary>
        /// Leaves the old state, swaps, enters the new one, merges a_values in front of pending
        /// events, then triggers with EnterAsync's result as the force flag. It takes no lock
        /// itself; SetStateSynchronizedAsync is the variant that holds m_stateChangeLock.
        /// </summary>
        public async Task SetStateAsync(ISyncState a_state, PresenceSyncEventValues a_values)
        {
            IncrementWorksCount();
            try
            {
                Log?.LogInfo("Leaving sync state " + (m_syncState == null ? "<none>" : m_syncState.Name));
                if (m_syncState != null) await m_syncState.LeaveAsync();

                m_syncState = a_state;
                Log?.LogInfo("Entering sync state " + (m_syncState == null ? "<none>" : m_syncState.Name));

                bool activateEvent = false;
                if (m_syncState != null)
                {
                    // A true result forces one handling round even with nothing pending.
                    activateEvent = await m_syncState.EnterAsync();
                }

                // Not assigned again after EnterAsync, so a state switch made during EnterAsync is
                // kept.
                MergeWithWaitingEventValues(a_values);
                // If a batch is running, for example when a state switches from within
                // HandleNextEventAsync, this only stores the force request. The running task then
                // re-triggers with it.
                TriggerEventHandling(activateEvent);
                if (m_syncState is StoppedSyncState) m_syncStopStateEntered?.Set();
            }
            finally
            {
                DecrementWorksCount();
            }
        }

        /// <summary>
        /// Must not be called from code already holding m_stateChangeLock, such as a state's
        /// HandleNextEventAsync. The semaphore is not reentrant, so it would wait on itself.
        /// </summary>
        public async Task SetStateSynchronizedAsync(ISyncState a_state)
        {
            await m_stateChangeLock.WaitAsync(); // prevents possible waiting events from teams or from xphone
            try
            {
                await SetStateAsync(a_state, new PresenceSyncEventValues());
            }
            finally
            {
                m_stateChangeLock.Release();
            }
        }

        /// <summary>
        /// The carried values form the base and pending event values are merged on top, so newer
        /// events win. Example: carried Teams connection Connected, pending Disconnected gives
        /// Disconnected. StopSync from either side is kept.
        /// </summary>
        private void MergeWithWaitingEventValues(PresenceSyncEventValues a_values)
        {
            lock (m_eventLock)
            {
                PresenceSyncEventValues values = new PresenceSyncEventValues(a_values);
                values.Merge(m_pendingEventValues);
                m_pendingEventValues = values;
            }
        }

        /// <inheritdoc cref="ISyncContext.SetAllCurrentValuesAndClearPendings"/>
        public void SetAllCurrentValuesAndClearPendings(PresenceSyncEventValues a_values)
        {
            // Each pending value becomes the current one and its flag is cleared in the caller's
            // own instance. Fields that are not pending leave the current values untouched.
            if (a_values.TeamsPresenceEventPending)
            {
                CurrentTeamsPresence = a_values.TeamsNextPresence;
                a_values.ClearTeamsPresenceEvent();
            }

            if (a_values.XPhonePresenceEventPending)
            {
                CurrentXPhonePresence = a_values.XPhoneNextPresence;
                a_values.ClearXPhonePresenceEvent();
            }

            if (a_values.XPhoneTelephoneStateEventPending)
            {
                CurrentXPhoneTelephoneState = a_values.XPhoneNextTelephoneState;
                a_values.ClearXPhoneTelephoneStateEvent();
            }

            SetCurrentConnectionStateAndClearPendings(a_values);
        }

        /// <summary>
        /// Applies only StopSync and the two connection states, clearing their flags. StopSync is
        /// latched on this instance, not cleared in a_values.
        /// </summary>
        public void SetCurrentConnectionStateAndClearPendings(PresenceSyncEventValues a_values)
        {
            if (a_values.StopSync) StopSync = true;

            if (a_values.TeamsConnectionStateEventPending)
            {
                CurrentTeamsConnectionState = a_values.TeamsNextConnectionsState;
                a_values.ClearTeamsConnectionStateEvent();
            }
            if (a_values.XphoneConnectionStateEventPending)
            {
                CurrentXPhoneConnectionState = a_values.XphoneNextConnectionsState;
                a_values.ClearXphoneConnectionStateEvent();
            }
        }
        #endregion
    }
}
