/*
 * Keeps the main view model's connection, telephony and softphone state in step with server and
 * telephony component events. It also updates the appointments badge count and the missed-call
 * taskbar blinking. Server and telephony handlers recompute the connection flags and error text
 * through RefreshTelephonyState. Device and online changes then call
 * ActivateOrDeactivateSoftphone, which creates, reopens or tears down the softphone client under
 * m_softphoneLock. The softphone's QoS and HID events are routed to conversations through
 * m_softphoneQoSConversationCache, which maps call GUIDs to conversations and is cleared whenever
 * the client is created or discarded.
 */
using System;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.GUI.Windows;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModel.Classes;
using CALBEREL.XPhone.ViewModel.MessengerArgs;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using Newtonsoft.Json;
using Task = System.Threading.Tasks.Task;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    public sealed partial class PrincipalViewModel : ViewModel
    {
        /// <summary>
        /// The result is the badge shown on the appointments navigation item, for example 2 expired
        /// reminders plus 1 active meeting gives 3.
        /// </summary>
        private int CalculateExpiredRemindersAndActiveMeetings()
        {
            return MasterViewModel.Instance.Contacts.Reminder.ExpiredEntriesCount + GetActiveMeetingsCount();
        }
        /// <summary>
        /// Only three property names trigger a recount; all other property changes from the
        /// reminder, journal or meeting components are ignored.
        /// </summary>
        private void ExpiredRemindersAndActiveMeetingsPropertyChanged(object a_sender, PropertyChangedEventArgs a_propertyChangedEventArgs)
        {
            // get updated count for expired reminders or active meetings
            if (a_propertyChangedEventArgs.PropertyName == XPReminder.ExpiredEntriesCountProperty.Name ||
                a_propertyChangedEventArgs.PropertyName == XPComponentJournal.ActiveMeetingsCountProperty.Name ||
                a_propertyChangedEventArgs.PropertyName == XPComponentMeeting.MeetingCounterProperty.Name)
            {
                // The count is assigned through the dispatcher because the change may be raised
                // off the UI thread; CheckBeginInvokeOnUI runs inline when already on it and
                // queues otherwise.
                DispatcherHelper.CheckBeginInvokeOnUI(
                    () => { m_appointmentsNavigationItem.Count = CalculateExpiredRemindersAndActiveMeetings(); });

                Messenger.Default.Send(true, MessengerToken.AppointmentChanged);
            }
        }

        /// <summary>
        /// This is an async void event handler, so anything after the await runs after the raising
        /// code has returned. Change args that are not typed int args are ignored.
        /// </summary>
        private async void MissedCallsJournalBindingBridgeOnPropertyChanged(object a_sender,
            PropertyChangedEventArgs a_propertyChangedEventArgs)
        {
            PropertyChangedEventArgs<int> args = a_propertyChangedEventArgs as PropertyChangedEventArgs<int>;
            if (args == null)
                return;

            // The decision below still uses the old and new values carried by this event, not
            // values read after the one-second wait.
            await Task.Delay(TimeSpan.FromMilliseconds(1000));

            // Blinking starts only when the missed-call count rose to a nonzero value: 2 to 3
            // sends true and plays the sound, while 3 to 0 or 3 to 2 sends false and stops
            // blinking.
            bool blinking = args.OldValue < args.NewValue && args.NewValue != 0;
            Messenger.Default.Send(new MainWindowTaskBarBlinkingArgs(blinking));
            if (blinking)
            {
                NotificationSoundPlayer.PlayNotificationSound(MasterViewModel.Instance.ClientConfiguration
                    .NotificationSound);
            }
        }

        /// <summary>
        /// Exceptions are logged and not rethrown, so the final trace of IsConnected is written
        /// even when refreshing the telephony state fails.
        /// </summary>
        private void ComponentServer_ConnectionStateChanged(XPComponentServer a_server, PropertyChangedEventArgs a_args)
        {
            Logger.TRACE("SERVER CONNECTION STATE CHANGED: {0}", new object[] { a_server.ConnectionState });
            try
            {
                IsConnected = a_server.ConnectionState == ATConnectionState.Connected;
                if (IsConnected)
                {
                    ConnectivityErrorMessage = "";

                    this.RefreshTelephonyState();
                }
                else
                {
                    // The null-conditional leaves the message null when no server component is
                    // available.
                    ConnectivityErrorMessage = this.ComponentServer?.ConnectionStateDescription;
                }
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }

            Logger.TRACE("SERVER CONNECTION STATE IS {0}", new object[] { IsConnected });
        }

        /// <summary>
        /// It returns without changing any flag when the server is disconnected or no telephony
        /// component exists, so earlier values stay in place.
        /// </summary>
        private void RefreshTelephonyState()
        {
            if (!IsConnected)
                return;

            try
            {
                XPComponentTelephony telephony = this.ComponentTelephony;
                if (telephony == null)
                    return;

                // With an active device its own online flag decides; without one, the
                // component-wide online flag is used.
                IsTelephonyConnected = telephony.ActiveDevice != null
                    ? telephony.ActiveDeviceOnline
                    : telephony.IsOnline;

                var devices = telephony.Devices;
                CanUseForwarding = false;

                devices?.Any(d => d.IsAnyDeviceStandalone());

                // A pending device authentication overrides being online: the flag is set back to
                // false and the error text becomes clickable to open the device authentication
                // view.
                if (IsTelephonyConnected)
                {
                    this.CreateConsolidatedForwardingList();

                    var authState = telephony.ActiveDeviceAuthentication;
                    if (authState.HasValue)
                    {
                        IsTelephonyConnected = false;
                        ConnectivityErrorMessage = authState.Value.Item2;
                        // The tooltip falls back to the short message when no longer text (Item3)
                        // is supplied.
                        ConnectivityErrorMessageToolTip = authState.Value.Item3 ?? authState.Value.Item2;
                        ConnectivityErrorMessageCommand = new RelayCommand(() => ShowDeviceAuthentications(true));
                        Logger.TRACE("Telephony connected (AuthenticationMessage)");
                    }
                    else
                    {
                        ConnectivityErrorMessage = string.Empty;
                        Logger.TRACE("Telephony connected");
                    }
                }
                else
                {
                    // Pending and offline states get different texts, so the user can tell a
                    // connection still being made from one that is down.
                    ConnectivityErrorMessage = telephony.IsOnlinePending
                        ? Resource.ErrorMessage_TelephonyOnlinePending
                        : Resource.ErrorMessage_TelephonyIsOffline;

                    Logger.TRACE("Telephony not connected: {0}", new[] { ConnectivityErrorMessage });
                }
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
        }

        /// <summary>
        /// The telephony state is refreshed before the device selection changes, and softphone
        /// activation is re-evaluated for any kind of change args, typed or not.
        /// </summary>
        private void ComponentTelephony_ActiveDeviceChanged
        (XPComponentTelephony a_telephony,
            PropertyChangedEventArgs a_args)
        {
            this.RefreshTelephonyState();

            try
            {
                if (a_args is PropertyChangedEventArgs<IXPDevice> xargs)
                {
                    Logger.TRACE("OnTelephonyActiveDeviceChanged: {0}", new[] { xargs });

                    // The two UI updates are queued separately and run in this order: the new
                    // device is selected first, then the forwarding list is rebuilt.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { SelectedDevice = xargs.NewValue; });

                    DispatcherHelper.CheckBeginInvokeOnUI(this.CreateConsolidatedForwardingList);

                    this.SetConsolidatedDeviceSelection();
                }

                this.ActivateOrDeactivateSoftphone(a_telephony);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }

            Logger.TRACE("Active device is {0}", new[] { a_telephony.ActiveDevice });
        }

        /// <summary>
        /// Going online or offline repeats the refresh and the softphone re-evaluation without
        /// touching the device selection.
        /// </summary>
        private void ComponentTelephony_ActiveDeviceOnlineChanged(XPComponentTelephony a_telephony,
            PropertyChangedEventArgs a_args)
        {
            this.RefreshTelephonyState();

            try
            {
                this.ActivateOrDeactivateSoftphone(a_telephony);
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
        }

        private void ComponentTelephony_AgentStateChanged(XPComponentTelephony a_arg1,
            PropertyChangedEventArgs a_arg2)
        {
            // The ACD status control is visible for every agent state except logged off.
            IsAcdStatusControlVisible = (a_arg1.AgentState != enumAgentStates.AGENTSTATE_LOGGEDOFF);
        }

        private void ComponentTelephony_AgentProviderChanged(XPComponentTelephony a_arg1, PropertyChangedEventArgs a_arg2)
        {
            AgentProvider = a_arg1.AgentProvider;
        }


        /// <summary>
        /// This is async void and is serialised by m_softphoneLock, so overlapping device events
        /// cannot close and create clients at the same time. It runs in three phases: tear down a
        /// stale client, create or reopen the client, then configure HID auto-pause. The audio
        /// device refresh waits until the lock is released in the finally block.
        /// </summary>
        private async void ActivateOrDeactivateSoftphone(XPComponentTelephony a_telephony)
        {
            var refreshAudioDevices = false;

            var unlock = await m_softphoneLock.LockAsync();
            try
            {
                var connection = a_telephony.GetSoftphoneConnection(null);

                // Zero stands for no active device; the value is compared with m_softphoneDeviceID
                // to detect a device switch.
                var activeDeviceID = a_telephony.ActiveDevice?.ID ?? 0;

                // Teardown happens when no softphone connection exists anymore, or when the
                // existing client is bound to a different connection than the current one.
                if (connection == null || (m_softphone != null && m_softphone.Connection != connection))
                {
                    // dispose of old softphone if it exists

                    if (m_softphone != null)
                    {
                        ResetSoftphoneTestCall();

                        // The client is closed before its observer sources, events and config
                        // model are removed and disposed. Its hash code is logged before the
                        // reference is cleared.
                        await m_softphone.CloseAsync();

                        MasterViewModel.Instance.SoftphoneLogger.INFO("Softphone disposed {0}", new object[] { m_softphone.GetHashCode() });

                        m_observer.RemoveSource<ATTSoftphoneClientConfigModel>();
                        m_observer.RemoveSource<ATReadOnlyObservableCollection<ATTAudioDeviceConfig>>();
                        m_observer.RemoveSource(m_softphone);

                        m_softphoneConfig.SafeDispose();
                        m_softphoneConfig = null;

                        m_softphone.OnQoSSnapshot -= _softphone_OnQoSSnapshot;
                        m_softphone.OnHIDCommand -= _softphone_OnHIDCommand;

                        m_softphoneQoSConversationCache.Clear();

                        m_softphone.SafeDispose();
                        m_softphone = null;

                        m_observer.RemoveSource(m_lyncMonitor);
                        m_lyncMonitor.SafeDispose();
                        m_lyncMonitor = null;

                        // Resetting the ID to 0 makes the next created client count as a device
                        // change.
                        m_softphoneDeviceID = 0;

                        m_hidPhoneStateEnabled = false;
                        HIDPhoneState = ATTHIDPhoneState.Closed;

                        Messenger.Default.Send(false, MessengerToken.SoftphoneConfig);
                        Messenger.Default.Send(EvaluatePauseHIDPhone(null), MessengerToken.PauseHIDPhone);

                        // trigger refresh audio devices
                        refreshAudioDevices = true;
                    }
                }

                // An open client on the same connection skips to the else branch; a missing or
                // closed client is created if needed and then opened.
                if (connection != null && (m_softphone == null || !m_softphone.IsOpen))
                {
                    if (m_softphone == null)
                    {
                        m_hidPhoneStateEnabled = false;
                        HIDPhoneState = ATTHIDPhoneState.Closed;

                        ResetPauseHIDNotification();

                        // create a new one

                        m_softphone = ATTSoftphoneClientConfig.CreateClient(MasterViewModel.Instance.SoftphoneLogger, null,
                            "Softphone");

                        m_softphoneQoSConversationCache.Clear();

                        // QoS and HID handlers are attached right after creation, before InitAsync
                        // and OpenAsync.
                        m_softphone.OnQoSSnapshot += _softphone_OnQoSSnapshot;
                        m_softphone.OnHIDCommand += _softphone_OnHIDCommand;

                        var configValues = ATTSoftphoneClientConfig.ReadConfigFromRegistry();

                        m_softphoneConfig = new ATTSoftphoneClientConfigModel(m_softphone, false,
                            SynchronizationContext.Current, MasterViewModel.Instance.SoftphoneLogger);

                        // The audio device config comes from the config model's initial devices
                        // and is assigned before InitAsync runs with the registry values.
                        m_softphone.AudioDeviceConfig = m_softphoneConfig.InitialDevices;

                        await m_softphone.InitAsync(configValues, true);

                        // Config errors are both logged and shown through ErrorMessage.
                        m_softphoneConfig.OnErrorMessage += (a_s, a_a) =>
                        {
                            MasterViewModel.Instance.SoftphoneLogger.ERROR(a_a.Data);

                            ErrorMessage = a_a.Data;
                        };

                        m_observer.AddOrReplaceSource(m_softphoneConfig);
                        m_observer.AddOrReplaceSource(m_softphoneConfig.Devices);
                        m_observer.AddOrReplaceSource(m_softphone);

                        // trigger refresh audio devices
                        refreshAudioDevices = true;

                        MasterViewModel.Instance.SoftphoneLogger.INFO("Softphone created: {0}", new object[] { m_softphone.GetHashCode() });
                    }

                    // For example, reopening an existing client while the device ID moved from 3
                    // to 5 refreshes the audio devices; the same ID with no new client does not.
                    refreshAudioDevices = refreshAudioDevices || m_softphoneDeviceID != activeDeviceID;
                    m_softphoneDeviceID = activeDeviceID;

                    if (m_softphone.EnableVideo)
                    {
                        // A new video panel manager is assigned every time the client is opened
                        // with video enabled.
                        m_softphone.VideoModel = new VideoPanelManager();
                    }

                    MasterViewModel.Instance.SoftphoneLogger.INFO("Softphone opening {0}", new object[] { m_softphone.GetHashCode() });

                    await m_softphone.OpenAsync(connection);

                    // The config model is started only once per client, and only then is
                    // "GetRemoteConfig" broadcast on the softphone config token.
                    if (m_softphoneConfig != null && !m_softphoneConfig.IsStarted)
                    {
                        m_softphoneConfig.Start(false);

                        Messenger.Default.Send("GetRemoteConfig", MessengerToken.SoftphoneConfig);
                    }

                    ResetSoftphoneTestCall();

                    // The same token carries a bool telling listeners whether a test call is
                    // possible.
                    Messenger.Default.Send(m_softphone.CanMakeTestCall,
                        MessengerToken.SoftphoneConfig);

                    var config = MasterViewModel.Instance.Model.GetComponent<XPComponentConfiguration>();

                    // HID auto-pause needs both the client template setting, which defaults to
                    // true and is skipped when no configuration component exists, and the registry
                    // value, which also defaults to true.
                    if (config == null ||
                        config.ClientTemplate.GetBool("Telephony.EnableHIDAutoPause", true))
                    {
                        if (ATTSoftphoneClientConfig.GetConfigValueFromRegistry(
                            "EnableHIDAutoPause", true))
                        {
                            // The monitor is created once and kept across reopenings until the
                            // client is torn down or an error occurs.
                            if (m_lyncMonitor == null)
                            {
                                // The three monitored types are the default. The template value
                                // overrides it, and the registry value is read last, so it wins
                                // over both.
                                var lyncTypes = LyncMonitor.LyncType.Lync |
                                            LyncMonitor.LyncType.Teams |
                                            LyncMonitor.LyncType.TeamsNew;

                                if (config != null)
                                    lyncTypes = (LyncMonitor.LyncType)config.ClientTemplate.GetInt("Telephony.HIDAutoPauseLyncTypes", (int)lyncTypes);

                                lyncTypes =
                                (LyncMonitor.LyncType)ATTSoftphoneClientConfig.GetConfigValueFromRegistry(
                                    "HIDAutoPauseLyncTypes", (int)lyncTypes);

                                m_lyncMonitor = new LyncMonitor(lyncTypes);
                                m_observer.AddSource(m_lyncMonitor);
                            }

                            // The HID phone is paused while a monitored application is running,
                            // and listeners get the evaluated pause state.
                            m_softphone.PauseHIDPhone = m_lyncMonitor.IsLyncRunning;
                            Messenger.Default.Send(EvaluatePauseHIDPhone(m_lyncMonitor),
                                MessengerToken.PauseHIDPhone);

                            m_hidPhoneStateEnabled = true;
                            HIDPhoneState = m_softphone.HIDPhoneState;

                            // Returning here skips the reset below, but the finally block still
                            // releases the lock and refreshes the audio devices.
                            return;
                        }
                    }

                    // When auto-pause is turned off by the template or the registry, the HID phone
                    // is never paused.
                    m_softphone.PauseHIDPhone = false;
                }
                else
                {
                    // No open is needed here, because the client was just torn down or is already
                    // open; the device ID is still tracked so a switch triggers a refresh.
                    refreshAudioDevices = refreshAudioDevices || m_softphoneDeviceID != activeDeviceID;
                    m_softphoneDeviceID = activeDeviceID;
                }
            }
            catch (Exception e)
            {
                // On any failure the client, its config model, the Lync monitor and the QoS cache
                // are all discarded. Listeners receive false and 0 on the config token, and the
                // exception text is shown.
                ResetSoftphoneTestCall();

                if (m_softphone != null)
                {
                    m_observer.RemoveSource(m_softphone);

                    m_softphone.OnQoSSnapshot -= _softphone_OnQoSSnapshot;
                    m_softphone.OnHIDCommand -= _softphone_OnHIDCommand;

                    m_softphoneConfig.SafeDispose();
                    m_softphoneConfig = null;

                    m_softphone.SafeDispose();
                    m_softphone = null;

                    HIDPhoneState = ATTHIDPhoneState.Closed;
                }

                m_softphoneDeviceID = 0;

                m_softphoneQoSConversationCache.Clear();

                m_lyncMonitor.SafeDispose();
                m_lyncMonitor = null;

                Messenger.Default.Send(false, MessengerToken.SoftphoneConfig);
                Messenger.Default.Send(0, MessengerToken.SoftphoneConfig);
                Messenger.Default.Send(EvaluatePauseHIDPhone(null), MessengerToken.PauseHIDPhone);

                ErrorMessage = e.Message;
                MasterViewModel.Instance.SoftphoneLogger.ERROR(e);
            }
            finally
            {
                // The lock is released before the audio device update, so that update runs outside
                // the lock.
                unlock.SafeDispose();

                if (refreshAudioDevices)
                    UpdateConsolidatedDeviceCollection("ActivateOrDeactivateSoftphone");
            }
        }

        /// <summary>
        /// Maps a call GUID to the conversation holding that call and returns it along with a
        /// conversation whose QoS display should end. A null a_disconnected means a plain lookup
        /// that never writes the cache. A value means a QoS snapshot and always forces a new search
        /// and a cache update.
        /// </summary>
        private (XPConversation activeConversation, XPConversation resetConversation) GetCachedCallConversation(
            ATGuid a_callGuid, bool? a_disconnected = null)
        {
            try
            {
                // reset previous conversation (if any)
                XPConversation resetConversation = null;

                // A cached conversation is reused as is only when it is not terminated, no
                // disconnected flag was passed, and its primary member still holds a call with
                // this GUID.
                if (!m_softphoneQoSConversationCache.TryGetValue(a_callGuid, out XPConversation activeConversation) || 
                    activeConversation.State == XPCState.Terminated || 
                    a_disconnected != null ||
                    (activeConversation?.PrimaryMember.FindMediaSource<XPCall>(a_call => a_call.Guid == a_callGuid) == null))
                {
                    // Whatever was cached, possibly null, becomes the candidate to reset.
                    resetConversation = activeConversation;

                    // For a disconnected call there is no active conversation: the snapshot goes
                    // nowhere and the old conversation is only finished.
                    if (a_disconnected == true)
                    {
                        activeConversation = null;
                    }
                    else
                    {
                        // find the new conversation
                        activeConversation = MasterViewModel.Instance.Model.Main.ConversationManager.Conversations
                            .FirstOrDefault(x => x.PrimaryMember?.FindMediaSource<XPCall>(a_call => a_call.Guid == a_callGuid) != null);
                    }

                    if (a_disconnected != null)
                    {
                        if (activeConversation != null)
                        {
                            // If the search finds the same conversation again, for example
                            // snapshot after snapshot for one call, it stays cached and is not
                            // reset.
                            m_softphoneQoSConversationCache[a_callGuid] = activeConversation;

                            if (ReferenceEquals(resetConversation, activeConversation))
                                resetConversation = null;
                        }
                        else
                        {
                            // A disconnect, or a failed search, drops the GUID from the cache.
                            m_softphoneQoSConversationCache.TryRemove(a_callGuid, out _);
                        }
                    }
                }

                return (activeConversation, resetConversation);
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }

            // After a logged exception both results are null, so callers do nothing for this
            // event.
            return (null, null);
        }

        private void _softphone_OnHIDCommand(object a_sender, ATTHIDCommandEventArgs a_e)
        {
            try
            {
                // HID commands without a call GUID are ignored. Failures are swallowed so the
                // softphone's event source sees no exception.
                if (a_e.CallGuid == null)
                    return;

                // This is a lookup without a disconnected flag, so the cache is left unchanged and
                // the reset conversation is discarded.
                var conv = GetCachedCallConversation(a_e.CallGuid.Value).activeConversation;
                if (conv != null)
                {
                    var cvs = ConversationViewState.GetOrAdd(conv);
                    cvs.HIDAddCommand(a_e.CallGuid.Value, a_e.Trace);
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Each snapshot adds a sample to the active conversation's view state and finishes QoS on
        /// the reset one, then updates the quality display on the UI thread.
        /// </summary>
        private void _softphone_OnQoSSnapshot(object a_sender, ATTQoSSnapshotEventArgs a_e)
        {
            XPConversation activeConversation;
            XPConversation resetConversation;

            try
            {
                (activeConversation, resetConversation) = GetCachedCallConversation(a_e.CallGuid, a_e.Disconnected);

                if (activeConversation != null)
                {
                    var cvm = ConversationViewState.GetOrAdd(activeConversation);
                    cvm.QoSAddNextSample(a_e.QoSSnapshot);
                }

                if (resetConversation != null)
                {
                    var cvm = ConversationViewState.GetOrAdd(resetConversation);
                    cvm.QoSFinish();
                }

                // trigger UI update

                if (activeConversation != null || resetConversation != null)
                {
                    // The lambda captures the two locals, which are assigned once before dispatch,
                    // so the queued update sees the same conversations.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        if (activeConversation != null)
                        {
                            // The active conversation gets the new snapshot with the display flag
                            // set; the reset conversation gets null and false.
                            SetSoftphoneQualityInfo(activeConversation, a_e.QoSSnapshot, true);
                        }

                        if (resetConversation != null)
                        {
                            SetSoftphoneQualityInfo(resetConversation, null, false);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
        }
    }
}
