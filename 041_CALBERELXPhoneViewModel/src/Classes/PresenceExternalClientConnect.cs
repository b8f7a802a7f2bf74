/*
 * Drives an external status-light controller program from the client's presence, telephone and
 * journal state. Init reads the light setting and remembers the own contact. It registers property
 * handlers on the contacts, the presence component, the own contact and the new-journal-entries
 * counter, plus a call-change handler, and these handlers end in UpdateExternalPresence. That
 * method turns the light setting into flags and reads the own contact's presence icon and
 * telephone state. It builds a command string from these and the new-entries count, then launches
 * the controller executable with it. Configuration handlers notice when the light gets switched
 * off, and stopping or Cleanup sends off and quit commands.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserService;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    /// <summary>
    /// The private constructor does no wiring, so the property handlers and the call-change hook
    /// exist only after Init has run; Cleanup removes them again.
    /// </summary>
    public sealed class PresenceExternalClientConnect
    {
        #region Singleton

        /// <summary>
        /// Backing field for Instance; null until the first access.
        /// </summary>
        private static PresenceExternalClientConnect _instance;

        /// <summary>
        /// Starts uninitialised with the light setting taken as Deactivated until Init reads the
        /// stored value.
        /// </summary>
        private PresenceExternalClientConnect()
        {
            this.Initialized = false;
            this.BusylightSettingsSwitchedOff = false;
            this.BusylightSettingsLast = (int) BusylightUsage.Deactivated;

            // The controller executable is expected next to the application's own files;
            // StartExternalProcess sends nothing when it is not there.
            this.m_busylightCtrlExePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XPhoneBusylightCtrl.exe");
        }

        /// <summary>
        /// Created on first access and reused from then on.
        /// </summary>
        public static PresenceExternalClientConnect Instance => _instance ?? (_instance = new PresenceExternalClientConnect());

        #endregion Singleton

        #region Members

        /// <summary>
        /// Executable paths whose launch has already thrown, so a launch that keeps failing is
        /// logged only the first time.
        /// </summary>
        private readonly HashSet<string> m_hashSetLogging = new HashSet<string>();
        /// <summary>
        /// Dispatches property changes from the sources added in Init to the handlers registered
        /// there; it is given the synchronisation context current when the singleton is first
        /// created.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, SynchronizationContext.Current, true, true);
        /// <summary>
        /// Tracks calls from call-change events and calls back into UpdateExternalPresence;
        /// IsSoftphoneRinging reads its ActiveCalls count.
        /// </summary>
        private readonly CallChangeStateMachine m_callChangeStateMachine = new CallChangeStateMachine();

        #endregion Members

        #region Properties

        /// <summary>
        /// Guards Init so a second call returns at once.
        /// </summary>
        private bool Initialized { get; set; }
        /// <summary>
        /// The own contact currently added as an observer source; OnSelfChanged swaps it for a new
        /// one.
        /// </summary>
        private XPContact Self { get; set; }

        /// <summary>
        /// Set when the light setting moves from any other value to Deactivated;
        /// UpdateExternalPresence clears it after sending off and quit.
        /// </summary>
        private bool BusylightSettingsSwitchedOff { get; set; }
        /// <summary>
        /// Setting seen at the last check, compared with the new value to detect a switch to
        /// Deactivated.
        /// </summary>
        private int BusylightSettingsLast { get; set; }
        /// <summary>
        /// Raw tune value from the roaming configuration, refreshed only in OnDataRoamingChanged,
        /// so it stays 0 until that has run.
        /// </summary>
        private int BusylightSignalTune { get; set; }
        /// <summary>
        /// Raw volume: in GetBusylightArgs a positive value sounds only while the softphone rings,
        /// a negative one always sounds at its absolute value, and 0 is silent.
        /// </summary>
        private int BusylightVolume { get; set; }
        private readonly string m_busylightCtrlExePath;
        #endregion Properties

        #region Methods - Others

        /// <summary>
        /// Initialized is set before any other step, so if a later step throws, the error is logged
        /// and a second call still returns without retrying. Nothing is awaited, so the work is
        /// done before the task is returned.
        /// </summary>
        public async Task Init()
        {
            try
            {
                if (this.Initialized)
                {
                    return;
                }

                this.Initialized = true;

                // Server settings are read before the state machine is cleared, the same order
                // OnSelfChanged uses.
                this.m_callChangeStateMachine.ReadServerSettings();
                this.m_callChangeStateMachine.Clear();

                MasterViewModel.Instance.Logger.TRACE("BusylightCtrlExePath is set to '{0}'", new[] { this.m_busylightCtrlExePath });

                var currentBusylightSetting = MasterViewModel.Instance.Configuration.AppDataRoaming.BusylightPresence;
                MasterViewModel.Instance.Logger.TRACE("BusylightPresence in AppDataRoaming is set to {0}", new[] { currentBusylightSetting.ToString() });
                // Seeds the last-seen value so OnDataRoamingChanged only flags a switch-off made
                // after startup.
                this.BusylightSettingsLast = currentBusylightSetting;
                this.BusylightSettingsSwitchedOff = false;

                // Self is dereferenced just below for logging; if it is null, the exception is
                // caught at the end of Init and the registrations below are skipped.
                this.Self = MasterViewModel.Instance.Contacts.Self;
                MasterViewModel.Instance.Logger.TRACE("Self is set to {0}", new[] { this.Self.ToString() });

                // Handlers are keyed by type and property and fire for whichever added source
                // raises that property.
                this.m_observer.RegisterHandler<XPComponentContacts>(XPComponentContacts.SelfProperty, (contact, args) =>
                {
                    this.OnSelfChanged();
                });

                this.m_observer.RegisterHandler<XPComponentPresence>(XPComponentPresence.UserPresenceProperty, (componentPresence, args) =>
                {
                    this.OnUserPresenceChanged(componentPresence, args);
                });

                // A presence status change reaches the light only in presence-and-phone mode,
                // while telephone state and journal count changes trigger an update in either
                // light mode.
                this.m_observer.RegisterHandler<XPContact>(XPContact.PresenceStatusProperty, (contact, args) =>
                {
                    this.OnUserPresenceStatusChanged();
                });

                this.m_observer.RegisterHandler<XPContact>(XPContact.PresenceTelephoneProperty, (contact, args) =>
                {
                    this.OnUserPresenceTelephoneChanged(contact, args);
                });

                this.m_observer.RegisterHandler<XPJournalNewEntriesCounter>(XPJournalNewEntriesCounter.NewEntriesCountProperty, (counter, args) =>
                {
                    this.OnJournalCountInTaskbarChanged();
                });

                this.m_observer.AddSource(MasterViewModel.Instance.Contacts.Self, ATPropertyObserver.SourceReference.Strong);
                this.m_observer.AddSource(MasterViewModel.Instance.Contacts, ATPropertyObserver.SourceReference.Strong);
                this.m_observer.AddSource(MasterViewModel.Instance.Presence, ATPropertyObserver.SourceReference.Strong);
                this.m_observer.AddSource(MasterViewModel.Instance.Journal.NewEntriesCounter, ATPropertyObserver.SourceReference.Strong);
                this.m_observer.TryAddSource(MasterViewModel.Instance.Configuration, ATPropertyObserver.SourceReference.Strong);

                // Call changes come from telephony directly, not through the observer.
                MasterViewModel.Instance.Telephony.OnCallChange += this.Telephony_OnCallChange;
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Turns the light off and quits the controller first, then stops observing and unhooks the
        /// call handler; each step has its own catch, so a failure in one does not skip the others.
        /// </summary>
        public void Cleanup()
        {
            this.UpdateExternalPresenceOnStopping();

            try
            {
                this.m_observer.SafeDispose();
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }

            try
            {
                MasterViewModel.Instance.Telephony.OnCallChange -= this.Telephony_OnCallChange;
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Only this method refreshes tune and volume. Example: a setting going from Phone to
        /// Deactivated sets BusylightSettingsSwitchedOff, while Deactivated to Deactivated leaves
        /// the flag unchanged.
        /// </summary>
        public void OnDataRoamingChanged()
        {
            try
            {
                var currentBusylightSetting = MasterViewModel.Instance.Configuration.AppDataRoaming.BusylightPresence;
                this.BusylightSignalTune = MasterViewModel.Instance.Configuration.AppDataRoaming.BusylightSignalTune;
                this.BusylightVolume = MasterViewModel.Instance.Configuration.AppDataRoaming.BusylightVolume;

                if (currentBusylightSetting == (int) BusylightUsage.Deactivated && this.BusylightSettingsLast != (int) BusylightUsage.Deactivated)
                {
                    this.BusylightSettingsSwitchedOff = true;
                }

                // Stored after the comparison, so the next change is compared against this value.
                this.BusylightSettingsLast = currentBusylightSetting;

                MasterViewModel.Instance.Logger.TRACE("BusylightPresence in AppDataRoaming is set to {0}, switched off={1}", new[] { currentBusylightSetting.ToString(), this.BusylightSettingsSwitchedOff.ToString() });

                this.UpdateExternalPresence();
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Rereads server settings for the state machine and repeats the switch-off detection of
        /// OnDataRoamingChanged, but leaves tune and volume unchanged.
        /// </summary>
        public void OnClientTemplateChanged()
        {
            try
            {
                this.m_callChangeStateMachine.ReadServerSettings();
                var currentBusylightSetting = MasterViewModel.Instance.Configuration.AppDataRoaming.BusylightPresence;
                if (currentBusylightSetting == (int) BusylightUsage.Deactivated && this.BusylightSettingsLast != (int) BusylightUsage.Deactivated)
                {
                    this.BusylightSettingsSwitchedOff = true;
                }

                this.BusylightSettingsLast = currentBusylightSetting;

                MasterViewModel.Instance.Logger.TRACE("BusylightPresence in AppDataRoaming is set to {0}, switched off={1}", new[] { currentBusylightSetting.ToString(), this.BusylightSettingsSwitchedOff.ToString() });

                this.UpdateExternalPresence();
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Passes a caller-built command straight to the controller; an empty command or a missing
        /// executable sends nothing.
        /// </summary>
        public void PlayBusyLight(string BusyLightArgs)
        {
            StartExternalProcess(this.m_busylightCtrlExePath, BusyLightArgs);
        }

        #endregion Methods - Others

        #region Methods - External Client Connect

        /// <summary>
        /// PhoneAndPresence gives both BusylightTelephony and BusylightPresence, Phone gives
        /// BusylightTelephony alone, and any other value, Deactivated included, gives Unknown, on
        /// which every caller returns without sending.
        /// </summary>
        private static ExternalClientStatusUpdate GetCurrentPresenceStatusSettings()
        {
            var externalClientStatus = ExternalClientStatusUpdate.Unknown;
            var busyLightPresence = MasterViewModel.Instance.Configuration.AppDataRoaming.BusylightPresence;

            if (busyLightPresence == (int) BusylightUsage.PhoneAndPresence)
            {
                externalClientStatus |= ExternalClientStatusUpdate.BusylightTelephony | ExternalClientStatusUpdate.BusylightPresence;
            }
            else if (busyLightPresence == (int) BusylightUsage.Phone)
            {
                externalClientStatus |= ExternalClientStatusUpdate.BusylightTelephony;
            }

            return externalClientStatus;
        }

        /// <summary>
        /// Later assignments win: presence colour first, then red for the first two telephone
        /// flags, then bl_red for the ringing flags. An icon outside the switch leaves the
        /// string empty, and no command is sent.
        /// </summary>
        private string GetBusylightArgs(ExternalClientStatusUpdate externalUpdate, AUPStatusIcon status, USMDataTelephoneState statusTelephone, int journalEntriesCount)
        {
            if (ExternalClientStatusUpdate.Unknown == externalUpdate)
            {
                return string.Empty;
            }

            var busylightArgs = string.Empty;

            // Presence-and-phone mode: the presence icon picks a base colour that telephone states
            // then override.
            if (externalUpdate.HasFlag(ExternalClientStatusUpdate.BusylightTelephony) &&
                externalUpdate.HasFlag(ExternalClientStatusUpdate.BusylightPresence))
            {
                // Busy and DoNotDisturb produce the same blue, flashing while there are new journal
                // entries.
                switch (status)
                {
                    case AUPStatusIcon.Offline:
                        busylightArgs = "BUSYLIGHT=off;";
                        break;

                    case AUPStatusIcon.Online:
                        busylightArgs = "BUSYLIGHT=green;";
                        if (journalEntriesCount > 0)
                            busylightArgs = "BUSYLIGHT=flash_green;";
                        break;

                    case AUPStatusIcon.Busy:
                        busylightArgs = "BUSYLIGHT=blue;";
                        if (journalEntriesCount > 0)
                            busylightArgs = "BUSYLIGHT=flash_blue;";
                        break;

                    case AUPStatusIcon.DoNotDisturb:
                        busylightArgs = "BUSYLIGHT=blue;";
                        if (journalEntriesCount > 0)
                            busylightArgs = "BUSYLIGHT=flash_blue;";
                        break;

                    case AUPStatusIcon.Away:
                        busylightArgs = "BUSYLIGHT=yellow;";
                        if (journalEntriesCount > 0)
                            busylightArgs = "BUSYLIGHT=flash_yellow;";
                        break;
                }

                // An ongoing call turns the light red whatever the presence colour, e.g. Online
                // with two new entries becomes red instead of flash_green.
                if (statusTelephone.HasFlag(USMDataTelephoneState.Busy) || statusTelephone.HasFlag(USMDataTelephoneState.BusyExternal))
                {
                    busylightArgs = "BUSYLIGHT=red;";
                }

                // Ringing of any kind overrides both the presence colour and an ongoing call; both
                // branches give the same command.
                if (statusTelephone.HasFlag(USMDataTelephoneState.Ringing))
                {
                    busylightArgs = "BUSYLIGHT=bl_red;";
                }
                else if (statusTelephone.HasFlag(USMDataTelephoneState.RingingMultible) || statusTelephone.HasFlag(USMDataTelephoneState.RingingExternal))
                {
                    busylightArgs = "BUSYLIGHT=bl_red;";
                }
            }
            else if (externalUpdate.HasFlag(ExternalClientStatusUpdate.BusylightTelephony))
            {
                // Phone-only mode ignores presence and the journal count: red during a call, off
                // otherwise, blinking red while ringing.
                if (statusTelephone.HasFlag(USMDataTelephoneState.Busy) || statusTelephone.HasFlag(USMDataTelephoneState.BusyExternal))
                {
                    busylightArgs = "BUSYLIGHT=red;";
                }
                else
                {
                    busylightArgs = "BUSYLIGHT=off;";
                }

                if (statusTelephone.HasFlag(USMDataTelephoneState.Ringing))
                {
                    busylightArgs = "BUSYLIGHT=bl_red;";
                }
                else if (statusTelephone.HasFlag(USMDataTelephoneState.RingingMultible) || statusTelephone.HasFlag(USMDataTelephoneState.RingingExternal))
                {
                    busylightArgs = "BUSYLIGHT=bl_red;";
                }
            }

            // Sound is added only in a phone mode, only while a ringing flag is set, and only when
            // a colour command was built. Example: Ringing with volume 5 and a ringing softphone
            // gives BUSYLIGHT=bl_red; followed by SND=tune name; VOL=5;.
            if (externalUpdate.HasFlag(ExternalClientStatusUpdate.BusylightTelephony) &&
                (statusTelephone & (USMDataTelephoneState.RingingMultible | USMDataTelephoneState.RingingExternal | USMDataTelephoneState.Ringing)) != 0 &&
                busylightArgs.Length > 0)
            {
                string strBusyLightSignalTune = GetBusyLightSignalTune();

                if (!string.IsNullOrWhiteSpace(strBusyLightSignalTune))
                {
                    // Worked values: volume 5 stays 5 only while IsSoftphoneRinging is true and
                    // becomes 0 otherwise; volume -3 becomes 3 regardless of the softphone; volume
                    // 0 stays 0. Only a result above 0 adds sound.
                    int nBusyLightVolume = this.BusylightVolume;
                    if (nBusyLightVolume > 0)
                    {
                        if (!this.IsSoftphoneRinging())
                        {
                            nBusyLightVolume = 0;
                        }
                    }
                    else
                    {
                        nBusyLightVolume = -nBusyLightVolume;
                    }

                    if (nBusyLightVolume > 0)
                    {
                        busylightArgs += string.Format(@"SND={0}; VOL={1};", strBusyLightSignalTune, nBusyLightVolume);
                    }
                }
            }

            return busylightArgs;
        }

        /// <summary>
        /// The stored int is cast to byte before the enum, so only its low eight bits count, e.g.
        /// 258 becomes 2; a value with no enum member prints as its number.
        /// </summary>
        private string GetBusyLightSignalTune()
        {
            return ((BusylightSignalTune)(byte)this.BusylightSignalTune).ToString();
        }

        /// <summary>
        /// True only when the active device is the softphone, its line implements IATTLine and the
        /// state machine holds at least one active call; a null count compares as false, and an
        /// exception is logged and gives false.
        /// </summary>
        private bool IsSoftphoneRinging()
        {
            try
            {
                var activeDevice = MasterViewModel.Instance.Telephony.ActiveDevice;
                if (activeDevice?.ID == XPDevice.WellknownID_Softphone && activeDevice?.Line is IATTLine)
                {
                    var nActiveCalls = this.m_callChangeStateMachine?.ActiveCalls?.Count;
                    var bSoftPhoneIsRinging = (nActiveCalls > 0);

                    return bSoftPhoneIsRinging;
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }

            return false;
        }
        #endregion Methods - External Client Connect

        #region Methods - Handler

        /// <summary>
        /// Fails and logs why when the contacts component or its Self is null; on failure a_self is
        /// null.
        /// </summary>
        public bool TryGetSelf(out XPContact a_self)
        {
            a_self = null;

            if (MasterViewModel.Instance.Contacts == null)
            {
                MasterViewModel.Instance.Logger.TRACE("Instance.Contacts is null");
                return false;
            }

            a_self = MasterViewModel.Instance.Contacts.Self;
            if (a_self == null)
            {
                MasterViewModel.Instance.Logger.TRACE("Contacts.Self is null");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Packs the contact's presence icon, telephone state and period. When PresenceStatus is
        /// null it fails with default values, so callers send nothing until presence data exists.
        /// </summary>
        public bool TryGetXPhoneStatusInfo(XPContact a_contact, out (AUPStatusIcon a_status, USMDataTelephoneState a_statusTelephone, IAUPPeriod a_period) a_statusInfo)
        {
            a_statusInfo = default;

            if (a_contact.PresenceStatus == null)
            {
                MasterViewModel.Instance.Logger.TRACE("PresenceStatus is null");
                return false;
            }

            a_statusInfo = (a_contact.PresenceStatus.Icon, a_contact.PresenceTelephone, a_contact.PresencePeriod);
            return true;
        }

        /// <summary>
        /// Acts only when both the remembered and the current Self are non-null and differ; then
        /// the observer source is moved, the light is updated for the new contact, and the call
        /// state machine is reset.
        /// </summary>
        private void OnSelfChanged()
        {
            try
            {
                var self = MasterViewModel.Instance.Contacts.Self;

                if (this.Self == null)
                {
                    return;
                }

                if (self == null)
                {
                    return;
                }

                if (this.Self != self)
                {
                    MasterViewModel.Instance.Logger.TRACE("Self changed to {0}", new[] { self.ToString() });
                    // Removing the old contact as a source stops its property changes from still
                    // driving the light.
                    this.m_observer.RemoveSource(this.Self);
                    this.m_observer.AddSource(self, ATPropertyObserver.SourceReference.Strong);
                    this.Self = self;
                    this.UpdateExternalPresence();
                    this.m_callChangeStateMachine.ReadServerSettings();
                    this.m_callChangeStateMachine.Clear();
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Only the Stopping state does anything, turning the light off as the presence component
        /// goes down; other state changes are only logged.
        /// </summary>
        private void OnUserPresenceChanged(XPComponentPresence a_componentPresence, PropertyChangedEventArgs a_args)
        {
            try
            {
                MasterViewModel.Instance.Logger.INFO("XPhone presence state changed.");

                if (a_componentPresence.State == XPComponentState.Stopping)
                {
                    this.UpdateExternalPresenceOnStopping();
                    return;
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Reached both on presence Stopping and from Cleanup, so off and quit can be sent more
        /// than once.
        /// </summary>
        private void UpdateExternalPresenceOnStopping()
        {
            try
            {
                var externalUpdate = GetCurrentPresenceStatusSettings();
                if (ExternalClientStatusUpdate.Unknown == externalUpdate)
                {
                    return;
                }

                MasterViewModel.Instance.Logger.TRACE("Update external presence {0} on stopping", new[] { externalUpdate.ToString() });

                // externalUpdate is not Unknown here, so at least one of the two flags is set and
                // both commands get filled.
                var offCommand = string.Empty;
                var quitCommand = string.Empty;
                if (externalUpdate.HasFlag(ExternalClientStatusUpdate.BusylightPresence) ||
                    externalUpdate.HasFlag(ExternalClientStatusUpdate.BusylightTelephony))
                {
                    offCommand = "BUSYLIGHT=off;";
                    quitCommand = "BUSYLIGHT=quit;";
                }

                // Off is launched before quit, each as its own process that is not waited for.
                StartExternalProcess(this.m_busylightCtrlExePath, offCommand);
                StartExternalProcess(this.m_busylightCtrlExePath, quitCommand);
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Does nothing in phone-only mode, where presence has no colour.
        /// </summary>
        private void OnUserPresenceStatusChanged()
        {
            try
            {
                MasterViewModel.Instance.Logger.TRACE("OnUserPresenceStatusChanged");

                var externalUpdate = GetCurrentPresenceStatusSettings();
                if (externalUpdate.HasFlag(ExternalClientStatusUpdate.BusylightPresence))
                {
                    this.UpdateExternalPresence();
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        private void OnJournalCountInTaskbarChanged()
        {
            try
            {
                this.UpdateExternalPresence();
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        private void OnUserPresenceTelephoneChanged(XPContact a_contact, PropertyChangedEventArgs a_args)
        {
            try
            {
                this.UpdateExternalPresence();
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Gathers the setting, the own contact's status and the new-entries count for the overload
        /// below; nothing is sent without a light mode, an own contact or a presence status.
        /// </summary>
        private void UpdateExternalPresence()
        {
            try
            {
                var externalUpdate = GetCurrentPresenceStatusSettings();
                if (ExternalClientStatusUpdate.Unknown == externalUpdate)
                {
                    return;
                }

                XPContact self;
                if (this.TryGetSelf(out self) &&
                    this.TryGetXPhoneStatusInfo(self, out var statusInfo))
                {
                    var journalEntriesCount = MasterViewModel.Instance.Journal.NewEntriesCounter.NewEntriesCount;
                    MasterViewModel.Instance.Logger.TRACE("Update external presence {0} (BusylightSettingsSwitched={1}), status {2} / {3} / {4}, self {5}",
                                          new[] { externalUpdate.ToString(), this.BusylightSettingsSwitchedOff.ToString(), statusInfo.a_status.ToString(), statusInfo.a_statusTelephone.ToString(), journalEntriesCount.ToString(), self.ToString() });
                    this.UpdateExternalPresence(externalUpdate, statusInfo.a_status, statusInfo.a_statusTelephone, journalEntriesCount);
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Sends the command from GetBusylightArgs. When that command is empty and a switch-off is
        /// flagged, the flag is cleared and off then quit are sent once.
        /// </summary>
        private void UpdateExternalPresence(ExternalClientStatusUpdate externalUpdate, AUPStatusIcon status, USMDataTelephoneState statusTelephone, int journalEntriesCount)
        {
            try
            {
                if (ExternalClientStatusUpdate.Unknown == externalUpdate)
                {
                    return;
                }

                var busylightArgs = this.GetBusylightArgs(externalUpdate, status, statusTelephone, journalEntriesCount);
                if (string.IsNullOrEmpty(busylightArgs))
                {
                    if (this.BusylightSettingsSwitchedOff)
                    {
                        this.BusylightSettingsSwitchedOff = false;
                        StartExternalProcess(this.m_busylightCtrlExePath, "BUSYLIGHT=off;");
                        StartExternalProcess(this.m_busylightCtrlExePath, "BUSYLIGHT=quit;");
                    }
                    return;
                }

                StartExternalProcess(this.m_busylightCtrlExePath, busylightArgs);
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }
        #endregion Methods - Handler

        #region Methods - Telephonie Changed

        /// <summary>
        /// Call changes reach the state machine only when both the licence and the workplace have
        /// the light features; the state machine calls back UpdateExternalPresence.
        /// </summary>
        private void Telephony_OnCallChange(object a_sender, XPCallChangeEventArgs a_xpCallChangeEventArgs)
        {
            try
            {
                if (!MasterViewModel.Instance.Configuration.License.HasFeature(ATFeature.BusyLight))
                {
                    return;
                }

                if (!MasterViewModel.Instance.Configuration.Workplace.HasFeature(ATFeature.UseBusylight))
                {
                    return;
                }

                this.m_callChangeStateMachine.AddOrUpdate(a_xpCallChangeEventArgs, this.UpdateExternalPresence);
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        #endregion Methods - Telephonie Changed

        #region Methods - External Client Connect (Others)

        /// <summary>
        /// Starts the controller with one command and returns without waiting; an empty path, an
        /// empty command or a missing file sends nothing.
        /// </summary>
        private void StartExternalProcess(string exePath, string args)
        {
            try
            {
                if (string.IsNullOrEmpty(exePath))
                {
                    return;
                }

                if (string.IsNullOrEmpty(args))
                {
                    return;
                }

                if (!System.IO.File.Exists(exePath))
                {
                    return;
                }

                MasterViewModel.Instance.Logger.TRACE("Update external presence: {0} {1}", new[] { exePath, args });

                var psi = new ProcessStartInfo(exePath, args);
                // With UseShellExecute false the executable is started directly, not through the
                // shell.
                psi.UseShellExecute = false;

                var process = Process.Start(psi);
                // Disposing frees only this side's process handle; the started controller keeps
                // running.
                process.SafeDispose();
            }
            catch (Exception ex)
            {
                // A failure is logged once per executable path; later failures for the same path
                // are dropped silently.
                if (this.m_hashSetLogging.Contains(exePath))
                {
                    return;
                }

                this.m_hashSetLogging.Add(exePath);
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }
        #endregion Methods - External Client Connect (Others)
    }
}
