/*
 * Keeps the user's XPhone presence and a Skype (Lync) client's presence in step, in both
 * directions. Initialize checks a registry feature flag, loads a synchronizer type from an adapter
 * assembly by reflection, and starts it when the settings enable client sync. XPhone-side changes,
 * either telephone state or the current presence appointment, are converted into a TransitionState
 * and pushed to Skype one at a time through UpdateLyncStateAsync. Skype-side changes arrive
 * through OnLyncPresenceReceived and become XPhone appointments whose origin names are "Skype",
 * "Skype:Telephony" or "Skype:Idle", which are replaced or deleted later. The previous
 * appointment, the previous telephone state and the before/after-idle states are shared between
 * these paths, guarded by two lock objects and one async lock.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserService;
using CALBEREL.Dashboard.SkypeClientSync;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    /// <summary>
    /// Only reachable through Instance. Initialize must finish before ToggleSkypePresenceSync or
    /// DeinitAndStopSync do anything, since both return early until m_initialized is set.
    /// </summary>
    public class SkypeClientSync
    {
        /// <summary>
        /// Raised after every start or stop. Initialize subscribes this class's own handler, so
        /// each toggle also triggers a full sync pass of the current XPhone state.
        /// </summary>
        public event EventHandler<EventArgs> OnPresenceSyncStateChanged;

        /// <summary>
        /// Created by reflection in InitLyncPresenceSynchronizer and null while sync is stopped.
        /// Reads and writes are guarded by m_lyncPresenceSynchronizerSync.
        /// </summary>
        private ILyncPresenceSynchronizer m_lyncPresenceSynchronizer;
        /// <summary>
        /// Stays empty until Initialize finds the integration installed. While it is empty,
        /// InitLyncPresenceSynchronizer creates nothing.
        /// </summary>
        private string m_appLinkAdapterSkypePath = "";
        /// <summary>
        /// Monitor locks are reentrant, so methods already holding this lock can call
        /// IsLyncPresenceSynchronizerRunning, GiveSynchronizerSettings or UpdateCyclesRecognition,
        /// which take it again.
        /// </summary>
        private readonly object m_lyncPresenceSynchronizerSync = new object();

        /// <summary>
        /// Last state pushed toward Skype. The finally block of UpdateLyncStateAsync and the
        /// idle-deletion path on a dropped call write it. IsStateBeforeSkypeIdleDifferent copies it
        /// when XPhone enters Skype idle.
        /// </summary>
        private TransitionState m_previousXPhoneTransitionState;
        /// <summary>
        /// Set in LyncPresenceSynchronizer_OnLyncPresenceReceived when Skype reports a non-idle
        /// state while a "Skype:Idle" appointment is current. IsStateBeforeSkypeIdleDifferent
        /// compares it with the saved before-idle state and then clears both.
        /// </summary>
        private TransitionState m_transitionStateAfterSkypeIdle;
        private TransitionState m_transitionStateBeforeSkypeIdle;

        /// <summary>
        /// Telephone state seen on the previous relevant update. DroppedXPhoneCall compares against
        /// it to detect the end of a call.
        /// </summary>
        private USMDataTelephoneState m_previousXPhoneTelephoneState;
        /// <summary>
        /// Passed by ref into the converter on every XPhone update, and overwritten with each phone
        /// state that Skype reports.
        /// </summary>
        private PhoneTransitionState m_currentSkypeCallState;

        /// <summary>
        /// Written only while m_currentXPhoneAppointmentSync is held. Code that awaits works on a
        /// clone taken inside the lock.
        /// </summary>
        private AUPAppointment m_currentXPhoneAppointment;
        /// <summary>
        /// Clone of the appointment from the last presence sync, written in that method's finally
        /// block. Resetting it to null on communication resume makes the next pass skip the
        /// origin-change and idle-exit checks.
        /// </summary>
        private IAUPAppointment m_previousXPhoneAppointment;
        private readonly object m_currentXPhoneAppointmentSync = new object();

        private SkypeSyncSettingsHandler m_skypeSyncSettingsHandler;

        private bool m_initialized;

        /// <summary>
        /// Serializes UpdateLyncStateAsync across its awaits, which a lock statement cannot span.
        /// </summary>
        private readonly ATAsyncLock m_setLyncPresenceSync = new ATAsyncLock();

        private SkypeClientSync()
        {
        }

        private static SkypeClientSync m_instance;

        /// <summary>
        /// Creates the single instance on first access. The private constructor keeps other code
        /// from creating more.
        /// </summary>
        public static SkypeClientSync Instance => m_instance ?? (m_instance = new SkypeClientSync());

        /// <summary>
        /// False until Initialize has created the settings handler.
        /// </summary>
        public bool IsClientSyncActivated => m_skypeSyncSettingsHandler?.IsClientSyncActivated ?? false;

        /// <summary>
        /// Does nothing but trace when the integration flag is missing or a previous call already
        /// succeeded. Settings are awaited before m_initialized is set, so ToggleSkypePresenceSync
        /// sees loaded settings on its first run.
        /// </summary>
        public async Task Initialize()
        {
            if (IsSkypeIntegrationInstalled() && !m_initialized)
            {
                // The adapter is expected in the 32-bit common program files folder. Only the path
                // is stored here; loading happens in InitLyncPresenceSynchronizer.
                m_appLinkAdapterSkypePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86), "CALBEREL", "AppLink", "AppLinkAdapterSkype.dll");

                // Because this handler is subscribed, RaiseOnPresenceSyncStateChanged in
                // ToggleSkypePresenceSync leads to SyncPresenceOrTelephoneStateWithLyncAsync.
                OnPresenceSyncStateChanged += PresenceExternalClientConnect_OnPresenceSyncStateChanged;

                m_skypeSyncSettingsHandler = new SkypeSyncSettingsHandler();
                await m_skypeSyncSettingsHandler.UpdateAndObserveSettingsAsync();

                m_initialized = true;

                ToggleSkypePresenceSync();
            }
            MasterViewModel.Instance.Logger.TRACE($"SkypeClientSync initialized: {m_initialized}.");
        }

        /// <summary>
        /// Reads the flag from the Wow6432Node key used by 32-bit programs on 64-bit Windows, then
        /// from the native key. Only a value whose string form is exactly "1" counts. A stored 1
        /// gives true; a stored 0, an empty value or a missing value gives false. The registry is
        /// read on every call, including from the toggle and stop methods.
        /// </summary>
        private static bool IsSkypeIntegrationInstalled()
        {
            string isInstalled = "";

            bool isInstalled6432 = false;

            if (RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\Wow6432Node\CALBEREL\Xphone50", "FEATURE_SKYPEINTEGRATION") != null)
            {
                isInstalled = RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\Wow6432Node\CALBEREL\Xphone50", "FEATURE_SKYPEINTEGRATION").ToString();
            }

            // The native key is consulted only when the 32-bit view returned nothing or an empty
            // string.
            if (string.IsNullOrEmpty(isInstalled))
            {
                if (RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\CALBEREL\Xphone50", "FEATURE_SKYPEINTEGRATION") != null)
                {
                    isInstalled = RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\CALBEREL\Xphone50", "FEATURE_SKYPEINTEGRATION").ToString();
                }
            }

            if (!string.IsNullOrEmpty(isInstalled) && isInstalled.Equals("1"))
            {
                isInstalled6432 = true;
            }

            MasterViewModel.Instance.Logger.TRACE($"IsSkypeIntegrationInstalled: {isInstalled6432}");
            return isInstalled6432;
        }

        /// <summary>
        /// Starts or stops according to the current setting, then raises the event so a sync pass
        /// follows. After a stop, that pass finds no running synchronizer and pushes nothing to
        /// Skype.
        /// </summary>
        public void ToggleSkypePresenceSync()
        {
            if (!IsSkypeIntegrationInstalled() || !m_initialized)
                return;

            if (m_skypeSyncSettingsHandler.IsClientSyncActivated)
            {
                InitAndStartSync();
            }
            else
            {
                DeinitAndStopSync();
            }
            RaiseOnPresenceSyncStateChanged(new EventArgs());
        }

        /// <summary>
        /// Events are removed before Stop(false) so no handler runs during or after stopping.
        /// Nulling the field lets a later InitAndStartSync create a fresh instance from the
        /// assembly. Unlike the communication-lost path, this also removes the resumed handler.
        /// </summary>
        public void DeinitAndStopSync()
        {
            if (!IsSkypeIntegrationInstalled() || !m_initialized)
                return;

            lock (m_lyncPresenceSynchronizerSync)
            {
                if (m_lyncPresenceSynchronizer != null)
                {
                    UnsubscribeFromSynchronizerEvents();

                    m_lyncPresenceSynchronizer.Stop(false);
                    m_lyncPresenceSynchronizer = null;
                }
                MasterViewModel.Instance.Logger.TRACE($"DeinitAndStopLyncPresenceSynchronizer");
            }
        }

        /// <summary>
        /// Settings are dropped while no synchronizer exists. InitAndStartSync calls this right
        /// after creation, so settings are in place before Start.
        /// </summary>
        public void GiveSynchronizerSettings(SkypeSyncSettings a_skypeSyncSettings)
        {
            lock (m_lyncPresenceSynchronizerSync)
            {
                if (m_lyncPresenceSynchronizer != null)
                {
                    m_lyncPresenceSynchronizer.CurrentSkypeSyncSettings = a_skypeSyncSettings;
                }
            }
        }

        /// <summary>
        /// Acts only for the user's own contact, and only when the telephone state means "in a
        /// call" or "call just dropped". Example: the previous state was Speaking and the new state
        /// is Undefined, which gives QuitCall. Returning early for an irrelevant state leaves
        /// m_previousXPhoneTelephoneState untouched; otherwise it is updated at the end, after
        /// DroppedXPhoneCall has already compared against the old value.
        /// </summary>
        public async Task SyncTelephoneStateWithLyncAsync(XPContact a_contact)
        {
            if (!a_contact.IsSelf)
                return;

            MasterViewModel.Instance.Logger.TRACE("XPhone telephone state changed.");

            if (!TryGetOnThePhoneOrQuitCall(a_contact.PresenceTelephone, out var phoneTransitionState))
            {
                return;
            }

            if (IsLyncPresenceSynchronizerRunning())
            {
                AUPAppointment currentXPhoneAppointmentCopy;
                TransitionState newStateForLync;

                lock (m_lyncPresenceSynchronizerSync)
                {
                    // The synchronizer learns the XPhone call state before the converted state is
                    // sent.
                    m_lyncPresenceSynchronizer.CurrentXPhoneCallState = phoneTransitionState;
                }
                lock (m_currentXPhoneAppointmentSync)
                {
                    // Presence details that are not an AUPAppointment end the method here, also
                    // without updating the previous telephone state.
                    if (!(MasterViewModel.Instance.Presence.UserPresenceDetails is AUPAppointment appointment))
                    {
                        return;
                    }
                    m_currentXPhoneAppointment = appointment;
                    // The clone lets the code after the lock read the appointment without holding
                    // the lock across awaits.
                    currentXPhoneAppointmentCopy = m_currentXPhoneAppointment.Clone();

                    // m_currentSkypeCallState goes in by ref, so the converter combines the XPhone
                    // appointment, the telephone state and Skype's own call state.
                    newStateForLync = TransitionStateConverter.ConvertToTransitionState(m_currentXPhoneAppointment, a_contact.PresenceTelephone, isTelephoneStateUpdate: true, ref m_currentSkypeCallState);
                }

                // When an XPhone call ends while a Skype idle appointment is current, that
                // appointment is deleted instead of pushing a state to Skype. The state is still
                // recorded as the last pushed one for the idle bookkeeping.
                if (newStateForLync.PhoneTS == PhoneTransitionState.QuitCall && currentXPhoneAppointmentCopy.OriginName == "Skype:Idle")
                {
                    MasterViewModel.Instance.Logger.TRACE($"Delete XPhone appointment with origin name {currentXPhoneAppointmentCopy.OriginName} on dropped XPhone Call.");

                    m_previousXPhoneTransitionState = newStateForLync;
                    await MasterViewModel.Instance.Presence.DeleteAsync(currentXPhoneAppointmentCopy);
                    return;
                }

                // Passing true marks this as a telephone update, so UpdateLyncStateAsync does not
                // delete Skype-origin appointments afterwards.
                await UpdateLyncStateAsync(newStateForLync, true);
            }
            m_previousXPhoneTelephoneState = a_contact.PresenceTelephone;
        }

        /// <summary>
        /// The finally block records the clone as the previous appointment even on an early return
        /// or an exception. Presence details that are not an AUPAppointment therefore reset the
        /// previous appointment to null.
        /// </summary>
        public async Task SyncPresenceStateWithLyncAsync(IAUPAppointment a_userPresenceDetails)
        {
            if (IsLyncPresenceSynchronizerRunning())
            {
                AUPAppointment currentXPhoneAppointmentClone = null;
                Task createSkypeAppointmentAfterLeavingIdleToDeleteTask = null;
                try
                {
                    TransitionState newStateForLync;
                    lock (m_currentXPhoneAppointmentSync)
                    {
                        if (!(a_userPresenceDetails is AUPAppointment appointment))
                        {
                            return;
                        }
                        m_currentXPhoneAppointment = appointment;

                        currentXPhoneAppointmentClone = m_currentXPhoneAppointment.Clone();
                        // Must run before the finally block overwrites
                        // m_previousXPhoneAppointment, because it compares the previous and
                        // current origins. On entering idle it also saves the before-idle state.
                        if (IsStateBeforeSkypeIdleDifferent(currentXPhoneAppointmentClone, out TransitionState stateToSet))
                        {
                            // Applies the state that Skype reported during idle to XPhone. Its
                            // synchronous part runs while the lock is held; the task is awaited
                            // after the lock is released.
                            createSkypeAppointmentAfterLeavingIdleToDeleteTask = ProcessStateFromSkypeAsync(stateToSet, false, currentXPhoneAppointmentClone);
                        }

                        // The self contact's telephone state is included so an ongoing call stays
                        // reflected in the converted state.
                        var telephoneState = MasterViewModel.Instance.Model.Self.PresenceTelephone;
                        newStateForLync =
                         TransitionStateConverter.ConvertToTransitionState(m_currentXPhoneAppointment, telephoneState,
                                                                           isTelephoneStateUpdate: false, ref m_currentSkypeCallState);
                    }

                    // When a post-idle Skype state was applied, nothing is pushed to Skype on this
                    // pass.
                    if (createSkypeAppointmentAfterLeavingIdleToDeleteTask != null)
                    {
                        await createSkypeAppointmentAfterLeavingIdleToDeleteTask;
                        return;
                    }
                    var brk = Environment.NewLine;
                    MasterViewModel.Instance.Logger.TRACE($"Current XPhone Appointment: {currentXPhoneAppointmentClone}{brk}" +
                                                          $"Previous XPhone Appointment: {m_previousXPhoneAppointment}{brk}" +
                                                          $"New State for Lync = \"{newStateForLync}\"{brk}" +
                                                          $"Skype Call State = \"{m_currentSkypeCallState}\"");
                    MasterViewModel.Instance.Logger.TRACE($"Current List of appointments = \"{await GetAllAppointmentsNameAndOriginAsync()}\"");
                    // When the current appointment moves from a Skype-origin one to a non-Skype
                    // one, all Skype-origin appointments are removed before the new state is
                    // pushed.
                    if (m_previousXPhoneAppointment != null
                     && currentXPhoneAppointmentClone != null
                     && PresenceSyncSkypeDefines.IsSkypeOrigin(m_previousXPhoneAppointment.OriginName) &&
                        !PresenceSyncSkypeDefines.IsSkypeOrigin(currentXPhoneAppointmentClone.OriginName))
                    {
                        MasterViewModel.Instance.Logger.TRACE("Changed current XPhone appointment from Appointment with Skype origin to XPhone Appointment without Skype origin.");
                        await DeleteLastSetSkypeAppointmentsAsync();
                    }
                    // Passing false means Skype-origin appointments are deleted again once Skype
                    // accepts the state.
                    await UpdateLyncStateAsync(newStateForLync, false);
                }
                catch (Exception ex)
                {
                    MasterViewModel.Instance.Logger.ERROR(ex);
                }
                finally
                {
                    m_previousXPhoneAppointment = currentXPhoneAppointmentClone;
                }
            }
            return;
        }

        /// <summary>
        /// Chooses the telephone path while the user is in a call or has just dropped one, and the
        /// presence path otherwise. Used after toggling and after Skype communication resumes.
        /// </summary>
        private async Task SyncPresenceOrTelephoneStateWithLyncAsync()
        {
            var usPresence = MasterViewModel.Instance.Contacts?.Self;
            if (usPresence is XPContact self && (IsInXPhoneCall(self.PresenceTelephone) ||
                                                   DroppedXPhoneCall(self.PresenceTelephone)))
            {
                await SyncTelephoneStateWithLyncAsync(self);
            }
            else
            {
                if (MasterViewModel.Instance.Presence == null)
                    return;
                await SyncPresenceStateWithLyncAsync(MasterViewModel.Instance.Presence.UserPresenceDetails);
            }
        }
        /// <summary>
        /// Creation is skipped when an instance already exists. The presence and communication-lost
        /// handlers are attached only when Start returns true, which also puts them back after a
        /// communication loss removed them. The resumed handler is attached at creation instead, so
        /// it survives that loss.
        /// </summary>
        private void InitAndStartSync()
        {
            lock (m_lyncPresenceSynchronizerSync)
            {
                 InitLyncPresenceSynchronizer();

                if (m_lyncPresenceSynchronizer != null)
                {
                    GiveSynchronizerSettings(m_skypeSyncSettingsHandler.CurrentSkypeSyncSettings);
                    if (m_lyncPresenceSynchronizer.Start())
                    {
                        m_lyncPresenceSynchronizer.OnLyncPresenceReceived += LyncPresenceSynchronizer_OnLyncPresenceReceived;
                        m_lyncPresenceSynchronizer.LyncClientHandler.OnLyncCommunicationLost += LyncClientHandler_OnLyncCommunicationLost;
                    }
                }
                MasterViewModel.Instance.Logger.TRACE($"InitAndStartLyncPresenceSynchronizer: initialized = {m_lyncPresenceSynchronizer != null}, " + $"started = {m_lyncPresenceSynchronizer?.IsStarted ?? false}.");
            }
        }

        /// <summary>
        /// Loads the adapter by path, looks up the type by its full name and creates it with its
        /// parameterless constructor. The as-cast yields null when the type does not implement the
        /// interface. Load or creation exceptions are only logged, leaving the field null, so
        /// InitAndStartSync reports initialized = false.
        /// </summary>
        private void InitLyncPresenceSynchronizer()
        {
            try
            {
                lock (m_lyncPresenceSynchronizerSync)
                {
                    if (string.IsNullOrEmpty(m_appLinkAdapterSkypePath))
                    {
                        return;
                    }

                    if (m_lyncPresenceSynchronizer != null)
                    {
                        return;
                    }

                    var synchronizerType = Assembly.LoadFrom(m_appLinkAdapterSkypePath).GetType("CALBEREL.Dashboard.Client.SkypeClientSync.LyncPresenceSynchronizer");
                    if (synchronizerType == null)
                    {
                        return;
                    }

                    m_lyncPresenceSynchronizer = Activator.CreateInstance(synchronizerType) as ILyncPresenceSynchronizer;

                    if (m_lyncPresenceSynchronizer != null)
                    {
                        m_lyncPresenceSynchronizer.LyncClientHandler.OnLyncCommunicationResumed += LyncClientHandler_OnLyncCommunicationResumed;
                    }
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Expects a non-null synchronizer; DeinitAndStopSync checks that before calling.
        /// </summary>
        private void UnsubscribeFromSynchronizerEvents()
        {
            lock (m_lyncPresenceSynchronizerSync)
            {
                m_lyncPresenceSynchronizer.OnLyncPresenceReceived -= LyncPresenceSynchronizer_OnLyncPresenceReceived;
                m_lyncPresenceSynchronizer.LyncClientHandler.OnLyncCommunicationResumed -= LyncClientHandler_OnLyncCommunicationResumed;
                m_lyncPresenceSynchronizer.LyncClientHandler.OnLyncCommunicationLost -= LyncClientHandler_OnLyncCommunicationLost;
            }
        }

        /// <summary>
        /// Running means both created and started. A created but unstarted instance counts as not
        /// running, so XPhone changes are not pushed.
        /// </summary>
        private bool IsLyncPresenceSynchronizerRunning()
        {
            lock (m_lyncPresenceSynchronizerSync)
            {
                var isRunning = (m_lyncPresenceSynchronizer != null) && m_lyncPresenceSynchronizer.IsStarted;
                MasterViewModel.Instance.Logger.TRACE($"IsLyncPresenceSynchronizerRunning: {isRunning} ");
                return isRunning;
            }
        }

        /// <summary>
        /// In a call maps to IncomingOrOutgoingCall, a just-dropped call maps to QuitCall, and
        /// anything else maps to None and returns false. Example: Speaking gives true with
        /// IncomingOrOutgoingCall.
        /// </summary>
        private bool TryGetOnThePhoneOrQuitCall(USMDataTelephoneState a_telephoneState, out PhoneTransitionState a_phoneTransitionState)
        {
            var isInXPhoneCall = IsInXPhoneCall(a_telephoneState);
            var droppedXPhoneCall = DroppedXPhoneCall(a_telephoneState);
            if (isInXPhoneCall)
            {
                a_phoneTransitionState = PhoneTransitionState.IncomingOrOutgoingCall;
            }
            else if (droppedXPhoneCall)
            {
                a_phoneTransitionState = PhoneTransitionState.QuitCall;
            }
            else
            {
                a_phoneTransitionState = PhoneTransitionState.None;
            }

            var isPhoneStateRelevant = isInXPhoneCall || droppedXPhoneCall;
            MasterViewModel.Instance.Logger.TRACE($"IsOnThePhoneOrQuitCall = {isPhoneStateRelevant}: isInXPhoneCall = {isInXPhoneCall}, droppedXPhoneCall = {droppedXPhoneCall}, telephoneState = {a_telephoneState}");

            return isPhoneStateRelevant;
        }

        /// <summary>
        /// The state is a flag set. Any value containing the Speaking or BusyOnDialOut bit counts
        /// as being in a call.
        /// </summary>
        private bool IsInXPhoneCall(USMDataTelephoneState a_telephoneState)
        {
            return a_telephoneState.HasFlag(USMDataTelephoneState.Speaking) || a_telephoneState.HasFlag(USMDataTelephoneState.BusyOnDialOut);
        }

        /// <summary>
        /// True only when the Undefined flag follows a previous in-call state. A second Undefined
        /// update returns false, because SyncTelephoneStateWithLyncAsync stored the first Undefined
        /// as the previous state.
        /// </summary>
        private bool DroppedXPhoneCall(USMDataTelephoneState a_telephoneState)
        {
            return a_telephoneState.HasFlag(USMDataTelephoneState.Undefined) && IsInXPhoneCall(m_previousXPhoneTelephoneState);
        }

        /// <summary>
        /// The new appointment inherits the rest of the previous appointment's validity, running
        /// from now to its end time. Example: if the previous one ends two hours from now, the new
        /// one lasts two hours. It gets 24 hours instead when there is no previous period, the
        /// period is unlimited or unspecified, or the origin is idle or telephony. Team status text
        /// is attached only when non-empty.
        /// </summary>
        private AUPAppointment CreateAppointmentWithValidityPeriod(string a_teamStatusText, ATGuid a_appointmentStatusGuid, string a_originName = "Skype")
        {
            IAUPPeriod usedPeriod = null;
            if (m_previousXPhoneAppointment != null)
            {
                usedPeriod = m_previousXPhoneAppointment.ValidityPeriod;
            }

            IAUPPeriod validityPeriod;
            if (usedPeriod == null || usedPeriod.Equals(AUPPeriod.NewPeriodUnlimited) || usedPeriod.Equals(AUPPeriod.NewPeriodUnspecified) ||
                a_originName == "Skype:Idle" || a_originName == "Skype:Telephony")
            {
                validityPeriod = AUPPeriod.NewPeriod(AUPStatusDurations.Hours_24);
            }
            else
            {
                validityPeriod = new AUPPeriod(DateTime.UtcNow, usedPeriod.EndTime);
            }

            var appointment = new AUPAppointment()
            {
                StatusGuid = a_appointmentStatusGuid,
                OriginName = a_originName,
                Priority = AUPAppointmentPriority.Skype,
                ValidityPeriod = validityPeriod
            };

            if (!string.IsNullOrEmpty(a_teamStatusText))
            {
                appointment.SetData(new AUPTeamStatusText() { Value = a_teamStatusText, Enabled = true });
            }
            return appointment;
        }

        private AUPAppointment CreateAppointment(IAUPAppointmentPattern a_appointmentPattern, string a_originName = "Skype",
                                                 AUPStatusDurations a_duration = AUPStatusDurations.Hours_24)
        {
            // Only the concrete pattern type can seed an appointment; any other implementation
            // yields null.
            if (a_appointmentPattern is AUPAppointmentPattern pattern)
            {
                return new AUPAppointment(pattern, AUPPeriod.NewPeriod(a_duration))
                {
                    OriginName = a_originName,
                    Priority = AUPAppointmentPriority.Skype
                };
            }
            MasterViewModel.Instance.Logger.TRACE("a_appointmentPattern is not of Type AUPAppointmentPattern");
            return null;
        }

        /// <summary>
        /// A match on status and origin counts as already set only when the synchronizer is running
        /// and was told through UpdateCyclesRecognition. Otherwise it returns false and the caller
        /// applies the appointment anyway.
        /// </summary>
        private bool OnNewStatusAlreadySet(TransitionState a_newTransitionState, AUPAppointment a_newXPhoneAppointment, AUPAppointment a_currentXPhoneAppointment)
        {
            var isNewStatusAlreadySet = (a_currentXPhoneAppointment.StatusGuid == a_newXPhoneAppointment.StatusGuid) && a_currentXPhoneAppointment.OriginName.Equals(a_newXPhoneAppointment.OriginName);
            if (isNewStatusAlreadySet)
            {
                var reason = $"Can not set XPhone Presence. isNewStatusAlreadySet = {isNewStatusAlreadySet}";
                return UpdateCyclesRecognition(a_newTransitionState, reason);
            }
            return false;
        }

        /// <summary>
        /// Passes the state to the synchronizer's cycle recognition with nextStateWillBeIgnored
        /// set. Returns true only when the synchronizer was running and received it.
        /// </summary>
        private bool UpdateCyclesRecognition(TransitionState a_transitionState, string a_reason)
        {
            lock (m_lyncPresenceSynchronizerSync)
            {
                MasterViewModel.Instance.Logger.TRACE($"UpdateCyclesRecognition. Reason: {a_reason}");
                if (IsLyncPresenceSynchronizerRunning())
                {
                    m_lyncPresenceSynchronizer.LyncSyncCycleRecognition.IsStateFromSkype(a_transitionState, nextStateWillBeIgnored: true);
                    return true;
                }
            }
            return false;
        }

        private void RaiseOnPresenceSyncStateChanged(EventArgs a_eventArgs)
        {
            OnPresenceSyncStateChanged?.Invoke(this, a_eventArgs);
        }

        /// <summary>
        /// The SetLyncPresenceAsync task is obtained under the synchronizer lock but awaited
        /// outside it, while the async lock keeps pushes one at a time. The finally block records
        /// the state as the last pushed one even when the synchronizer was not running or the call
        /// failed.
        /// </summary>
        private async Task UpdateLyncStateAsync(TransitionState a_newStateForLync, bool a_isXPhoneTelephoneStateUpdate)
        {
            using (await m_setLyncPresenceSync.LockAsync().ContinueWithThreadPool(false))
            {
                try
                {
                    MasterViewModel.Instance.Logger.TRACE($"UpdateLyncStateAsync: TransitionState = {a_newStateForLync}, IsTelephoneStateUpdate = {a_isXPhoneTelephoneStateUpdate}");

                    Task<bool> setLyncStateTask = null;
                    lock (m_lyncPresenceSynchronizerSync)
                    {
                        if (IsLyncPresenceSynchronizerRunning())
                        {
                            setLyncStateTask = m_lyncPresenceSynchronizer.SetLyncPresenceAsync(a_newStateForLync, a_isXPhoneTelephoneStateUpdate);
                        }
                    }
                    var successfullySetLyncState = false;
                    if (setLyncStateTask != null)
                    {
                        successfullySetLyncState = await setLyncStateTask;
                    }
                    // Only a presence update that Skype accepted clears the Skype-origin
                    // appointments. Telephone updates leave them in place.
                    if (successfullySetLyncState && !a_isXPhoneTelephoneStateUpdate)
                    {
                        MasterViewModel.Instance.Logger.TRACE("Delete last set skype appointments after successfully setting Lync Presence.");
                        await DeleteLastSetSkypeAppointmentsAsync();
                    }
                }
                catch (Exception ex)
                {
                    MasterViewModel.Instance.Logger.ERROR(ex);
                }
                finally
                {
                    m_previousXPhoneTransitionState = a_newStateForLync;
                }
            }
        }

        /// <summary>
        /// Example: the previous origin is "Skype", the current one is "Skype:Idle" and no
        /// before-idle state is saved yet, so the last pushed state, say Available, is saved. Skype
        /// then reports Busy while idle, which is stored as the after-idle state. When the current
        /// origin leaves idle, Busy differs from Available, so Busy is returned with true. If the
        /// after-idle state is missing or equal, the method returns false. Both stored states are
        /// cleared either way.
        /// </summary>
        private bool IsStateBeforeSkypeIdleDifferent(AUPAppointment a_currentXPhoneAppointment, out TransitionState a_stateToSet)
        {
            a_stateToSet = null;
            bool stateHasChanged = false;

            // A null previous appointment also counts as not having been in idle.
            var wasNotInSkypeIdle = m_previousXPhoneAppointment?.OriginName != "Skype:Idle";
            var isInSkypeIdle = a_currentXPhoneAppointment.OriginName == "Skype:Idle";
            var leftSkypeIdle = m_previousXPhoneAppointment != null && m_previousXPhoneAppointment.OriginName == "Skype:Idle" && a_currentXPhoneAppointment.OriginName != "Skype:Idle";

            if (m_transitionStateBeforeSkypeIdle == null && isInSkypeIdle && wasNotInSkypeIdle)
            {
                m_transitionStateBeforeSkypeIdle = m_previousXPhoneTransitionState;
                MasterViewModel.Instance.Logger.TRACE($"Saving {m_previousXPhoneTransitionState} as transition state before skype idle.");
            }
            if (m_transitionStateBeforeSkypeIdle != null && leftSkypeIdle)
            {
                MasterViewModel.Instance.Logger.TRACE($"Left skype idle state. State before skype idle = {m_transitionStateBeforeSkypeIdle}, State after skype idle = {m_transitionStateAfterSkypeIdle}.");
                if (m_transitionStateAfterSkypeIdle != null && !m_transitionStateBeforeSkypeIdle.Equals(m_transitionStateAfterSkypeIdle))
                {
                    a_stateToSet = m_transitionStateAfterSkypeIdle;
                    stateHasChanged = true;
                    MasterViewModel.Instance.Logger.TRACE($"State to set after skype idle {a_stateToSet}");
                }
                m_transitionStateAfterSkypeIdle = null;
                m_transitionStateBeforeSkypeIdle = null;

            }
            return stateHasChanged;
        }

        /// <summary>
        /// Refreshes first, then collects every appointment with the same origin but a different
        /// guid. Example: a new "Skype" appointment G with existing "Skype" appointments A and B
        /// gives [A, B]; "Skype:Idle" appointments are untouched.
        /// </summary>
        private async Task<List<ATGuid>> GetAppointmentGuidsToDeleteAsync(AUPAppointment a_newAppointment)
        {
            var toDelete = new List<ATGuid>();
            await MasterViewModel.Instance.Presence.RefreshAppointmentsAsync();
            foreach (var appointment in MasterViewModel.Instance.Presence.Appointments.ToList())
            {
                if (appointment.OriginName == a_newAppointment.OriginName && appointment.Guid != a_newAppointment.Guid)
                {
                    toDelete.Add(appointment.Guid);
                }
            }
            return toDelete;
        }

        /// <summary>
        /// Deletes appointments of all three Skype origins, except the one whose guid matches
        /// a_appointmentGuidToSkip. The ToList snapshot keeps iteration stable while deleting. An
        /// exception is logged and leaves any later appointments in place.
        /// </summary>
        public async Task DeleteLastSetSkypeAppointmentsAsync(ATGuid a_appointmentGuidToSkip = default)
        {
            try
            {
                await MasterViewModel.Instance.Presence.RefreshAppointmentsAsync();
                foreach (var appointment in MasterViewModel.Instance.Presence.Appointments.ToList())
                {
                    if (appointment.OriginName == "Skype" || appointment.OriginName == "Skype:Telephony" || appointment.OriginName == "Skype:Idle")
                    {
                        if (appointment.Guid != a_appointmentGuidToSkip)
                        {
                            await MasterViewModel.Instance.Presence.DeleteAsync(appointment);
                            MasterViewModel.Instance.Logger.TRACE($"Deleted appointment with pattern name \"{appointment.PatternName}\", and origin name \"{appointment.OriginName}\".");
                        }
                    }
                }
                await MasterViewModel.Instance.Presence.RefreshAppointmentsAsync();
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Builds a comma-joined trace string of each appointment's team status text and origin.
        /// </summary>
        private async Task<string> GetAllAppointmentsNameAndOriginAsync()
        {
            await MasterViewModel.Instance.Presence.RefreshAppointmentsAsync();
            return string.Join(",", MasterViewModel.Instance.Presence.Appointments.ToList().Select(appointment =>
                   $"TeamStatusText = {appointment.TeamStatusText} (origin = {appointment.OriginName})").ToList());
        }
        private async Task SetScreenSharingAppointmentAsync(TransitionState a_newTransitionState, AUPAppointment a_currentXPhoneAppointment)
        {
            try
            {
                // Uses the status of the first pattern with the screen-sharing icon, with no text
                // and the telephony origin, so it competes with Skype call appointments.
                var statusGuid = MasterViewModel.Instance.Presence.Patterns.FirstOrDefault(item => item.Status.Icon == AUPStatusIcon.PhoneScreenSharing).StatusGuid;
                var screenSharingAppointment = CreateAppointmentWithValidityPeriod("", statusGuid, "Skype:Telephony");
                await SetSkypeTelephonyAppointment(screenSharingAppointment, a_newTransitionState, a_currentXPhoneAppointment);
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        private async Task SetSkypeCallAppointmentAsync(TransitionState a_newTransitionState, AUPAppointment a_currentXPhoneAppointment)
        {
            try
            {
                // A null result from CreateSkypeCallAppointment is passed on;
                // SetSkypeTelephonyAppointment logs the failure.
                var skypeCallAppointment = CreateSkypeCallAppointment();
                await SetSkypeTelephonyAppointment(skypeCallAppointment, a_newTransitionState, a_currentXPhoneAppointment);
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
            return;
        }

        /// <summary>
        /// When the current appointment already has telephony origin, it is replaced through
        /// UpdateAppointmentAsync, which drops the other telephony appointments in the same call.
        /// Otherwise the new one is added with SetPresenceAsync.
        /// </summary>
        private async Task SetSkypeTelephonyAppointment(AUPAppointment skypeTelephonyAppointment, TransitionState a_newTransitionState, AUPAppointment a_currentXPhoneAppointment)
        {
            try
            {
                if (OnNewStatusAlreadySet(a_newTransitionState, skypeTelephonyAppointment, a_currentXPhoneAppointment))
                {
                    return;
                }

                if (skypeTelephonyAppointment == null)
                {
                    throw new ArgumentException("appointment is null");
                }

                if (a_currentXPhoneAppointment.OriginName == "Skype:Telephony")
                {
                    await UpdateAppointmentAsync(skypeTelephonyAppointment);
                    return;
                }
                await MasterViewModel.Instance.Presence.SetPresenceAsync(skypeTelephonyAppointment);
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Deleting the old same-origin appointments and adding the new one are handed to the
        /// presence service in one UpdateAppointmentsAsync call.
        /// </summary>
        private async Task UpdateAppointmentAsync(AUPAppointment a_newAppointment)
        {
            var appointmentsToDelete = await GetAppointmentGuidsToDeleteAsync(a_newAppointment);
            MasterViewModel.Instance.Logger.TRACE($"Update XPhone appointments. new Appointment: Team Status Text = \"{a_newAppointment.TeamStatusText}\" and Guid = \"{a_newAppointment.Guid}\". Appointments to delete = \"{string.Join(",", appointmentsToDelete)}\" ");
            await MasterViewModel.Instance.Presence.UpdateAppointmentsAsync(appointmentsToDelete, a_newAppointment);
        }

        /// <summary>
        /// Prefers a pattern named "Skype Call". Without one, it builds an appointment from the
        /// first status with the incoming-call icon. Errors are logged and give null.
        /// </summary>
        private AUPAppointment CreateSkypeCallAppointment()
        {
            AUPAppointment skypeCallAppointment = null;
            try
            {
                var patterns = MasterViewModel.Instance.Presence.Patterns;
                var skypeCallPattern = patterns.FirstOrDefault(pattern => pattern.Name == "Skype Call");
                var statusOriginName = "Skype:Telephony";
                if (skypeCallPattern == null)
                {
                    var statusGuid = patterns.FirstOrDefault(item => item.Status.Icon == AUPStatusIcon.PhoneBusyIncomingCall).StatusGuid;
                    skypeCallAppointment = CreateAppointmentWithValidityPeriod("", statusGuid, statusOriginName);
                }
                else
                {
                    skypeCallAppointment = CreateAppointment(skypeCallPattern, statusOriginName, AUPStatusDurations.Hours_24);
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
            return skypeCallAppointment;
        }

        /// <summary>
        /// Idle appointments are added alongside existing ones, while other Skype states replace
        /// earlier "Skype"-origin appointments. Returns null when the status was already set. After
        /// an error it still returns the created appointment, though ProcessStateFromSkypeAsync
        /// ignores the result.
        /// </summary>
        private async Task<AUPAppointment> UpdateXPhoneClientPresenceAsync(TransitionState a_newTransitionState, AUPAppointment a_currentXPhoneAppointment)
        {
            AUPAppointment newAppointment = null;
            try
            {
                newAppointment = CreateSkypePresenceAppointment(a_newTransitionState);
                if (newAppointment == null)
                {
                    throw new ArgumentException("appointment is null");
                }

                if (OnNewStatusAlreadySet(a_newTransitionState, newAppointment, a_currentXPhoneAppointment))
                {
                    return null;
                }

                if (newAppointment.OriginName == "Skype:Idle")
                {
                    await MasterViewModel.Instance.Presence.SetPresenceAsync(newAppointment);
                }
                else
                {
                    await UpdateAppointmentAsync(newAppointment);
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
            return newAppointment;
        }

        /// <summary>
        /// The converter yields an icon and a team status text. The status comes from the first
        /// pattern with that icon, and the origin becomes "Skype:Idle" for idle states. Returns
        /// null when the state cannot be converted.
        /// </summary>
        private AUPAppointment CreateSkypePresenceAppointment(TransitionState a_newTransitionState)
        {
            if (!TransitionStateConverter.TryConvertFromPresenceTransitionState(a_newTransitionState.PresenceTS, out (AUPStatusIcon, string) status))
            {
                MasterViewModel.Instance.Logger.TRACE($"Could not convert PresenceTransitionState: {a_newTransitionState.PresenceTS}");
                return null;
            }
            var statusGuid = MasterViewModel.Instance.Presence.Patterns.FirstOrDefault(item => item.Status.Icon == status.Item1).StatusGuid;

            var originName = "Skype";
            if (a_newTransitionState.IsIdleState)
            {
                originName = "Skype:Idle";
            }
            return CreateAppointmentWithValidityPeriod(status.Item2, statusGuid, originName);
        }

        /// <summary>
        /// Creates and saves a pattern named "Skype Call", the name CreateSkypeCallAppointment
        /// looks up, then disposes the configuration session.
        /// </summary>
        private async Task<AUPAppointmentPattern> CreateSkypeCallPatternAsync()
        {
            var clientConfig = await MasterViewModel.Instance.Configuration.Presence.CreateConfigSessionAsync();

            var weekOptions = clientConfig.Options;

            var skypeCallPattern = clientConfig.CreatePattern("Skype Call", -1);

            clientConfig.Save();
            clientConfig.Dispose();

            return skypeCallPattern;
        }

        /// <summary>
        /// Deletes only the first telephony-origin appointment it finds. When there is none,
        /// nothing changes on the XPhone side, and the state is passed to UpdateCyclesRecognition
        /// instead.
        /// </summary>
        private async Task DeleteSkypeTelephonyAppointmentAsync(TransitionState a_transitionState)
        {
            await MasterViewModel.Instance.Presence.RefreshAppointmentsAsync();
            foreach (var appointment in MasterViewModel.Instance.Presence.Appointments.ToList())
            {
                if (appointment.OriginName == "Skype:Telephony")
                {
                    await MasterViewModel.Instance.Presence.DeleteAsync(appointment);
                    return;
                }
            }
            
            UpdateCyclesRecognition(a_transitionState, "No skype call appointment to delete.");
            return;
        }

        /// <summary>
        /// Exceptions from an async void method would surface on the synchronization context, so
        /// every handler here catches and logs them.
        /// </summary>
        private async void PresenceExternalClientConnect_OnPresenceSyncStateChanged(object a_sender, EventArgs a_e)
        {
            try
            {
                await SyncPresenceOrTelephoneStateWithLyncAsync();
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Skype's call state is stored first so later XPhone conversions use it. If the current
        /// appointment is a Skype idle one and Skype reports a non-idle state, that state is saved
        /// as the after-idle state for IsStateBeforeSkypeIdleDifferent.
        /// </summary>
        private async void LyncPresenceSynchronizer_OnLyncPresenceReceived(object a_sender, LyncPresenceChangedEventArgs a_e)
        {
            try
            {
                MasterViewModel.Instance.Logger.TRACE($"Received TransitionState = {a_e.TransitionState} from LyncPresenceSynchronizer");
                m_currentSkypeCallState = a_e.TransitionState.PhoneTS;
                var isLeavingSkypeIdle = false;
                AUPAppointment currentAppointmentCopy = null;
                lock (m_currentXPhoneAppointmentSync)
                {
                    if (!(MasterViewModel.Instance.Presence.UserPresenceDetails is AUPAppointment appointment))
                    {
                        return;
                    }
                    m_currentXPhoneAppointment = appointment;

                    isLeavingSkypeIdle = m_currentXPhoneAppointment?.OriginName == "Skype:Idle" && !a_e.TransitionState.IsIdleState;
                    if (isLeavingSkypeIdle)
                    {
                        m_transitionStateAfterSkypeIdle = a_e.TransitionState;
                    }

                    currentAppointmentCopy = m_currentXPhoneAppointment.Clone();
                }
                await ProcessStateFromSkypeAsync(a_e.TransitionState, isLeavingSkypeIdle, currentAppointmentCopy);
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Phone states take precedence. Example: an incoming call reported while leaving idle
        /// takes the call branch, so the idle appointment is not deleted here. Only without a call,
        /// screen-sharing, quit or idle-call state does leaving idle delete the current
        /// appointment. Everything else becomes an ordinary Skype presence appointment.
        /// </summary>
        private async Task ProcessStateFromSkypeAsync(TransitionState a_transitionState, bool a_skypeLeftIdle, AUPAppointment a_currentXPhoneAppointment)
        {
            if (a_transitionState.PhoneTS == PhoneTransitionState.IncomingOrOutgoingCall)
            {
                await SetSkypeCallAppointmentAsync(a_transitionState, a_currentXPhoneAppointment);
            }
            else if (a_transitionState.PhoneTS == PhoneTransitionState.ScreenSharing)
            {
                await SetScreenSharingAppointmentAsync(a_transitionState, a_currentXPhoneAppointment);
            }
            else if (a_transitionState.PhoneTS == PhoneTransitionState.QuitCall || a_transitionState.PhoneTS == PhoneTransitionState.OnPhoneAndIdle)
            {
                await DeleteSkypeTelephonyAppointmentAsync(a_transitionState);
            }
            else if (a_skypeLeftIdle && a_currentXPhoneAppointment != null)
            {
                await MasterViewModel.Instance.Presence.DeleteAsync(a_currentXPhoneAppointment);
                UpdateCyclesRecognition(a_transitionState, "UpdateCyclesRecognition after leaving idle.");
            }
            else
            {
                await UpdateXPhoneClientPresenceAsync(a_transitionState, a_currentXPhoneAppointment);
            }
        }

        /// <summary>
        /// Clearing the previous appointment makes the next pass skip the origin-change and
        /// idle-exit checks, and gives 24-hour validity to new Skype appointments. The existing
        /// synchronizer is kept and started again, its handlers are attached again, and a full sync
        /// follows.
        /// </summary>
        private async void LyncClientHandler_OnLyncCommunicationResumed(object a_sender, EventArgs a_e)
        {
            try
            {
                m_previousXPhoneAppointment = null;
                InitAndStartSync();
                await SyncPresenceOrTelephoneStateWithLyncAsync();
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Only the presence and communication-lost handlers are removed; the resumed handler stays
        /// so a reconnect can restart sync. The synchronizer object is kept, and every Skype-origin
        /// appointment is deleted.
        /// </summary>
        private async void LyncClientHandler_OnLyncCommunicationLost(object a_sender, LyncCommunicationLostEventArgs a_e)
        {
            try
            {
                lock (m_lyncPresenceSynchronizerSync)
                {
                    if (m_lyncPresenceSynchronizer != null)
                    {
                        m_lyncPresenceSynchronizer.OnLyncPresenceReceived -= LyncPresenceSynchronizer_OnLyncPresenceReceived;
                        m_lyncPresenceSynchronizer.LyncClientHandler.OnLyncCommunicationLost -= LyncClientHandler_OnLyncCommunicationLost;
                    }
                }
                await DeleteLastSetSkypeAppointmentsAsync();
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }
    }
}
